// Stand-in for the USB HID wrapper (LedLib2.IT8297.InvkGHidApi) whose native library the code does
// not name: simulated HID devices by VID/PID. A device keeps every report written to it and the
// last report per command (byte 1); a read answers with the report stored for the command the
// caller puts in byte 1. A save (0x5E) keeps the calibration last written (0x33) in the info
// report (0x60), as the controller does. Default: no device attached.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LedLib2.IT8297
{
    public class SimHidDevice
    {
        public ushort Vid { get; private set; }
        public ushort Pid { get; private set; }
        public ushort UsagePage { get; private set; }
        public byte ReportId { get; private set; }
        public McuOnDevice Product { get; set; }
        public HID_ReportByteLengt ReportLength { get; set; }
        public bool Connected { get; internal set; }
        public List<byte[]> Written { get; private set; } = new List<byte[]>();
        public Dictionary<byte, byte[]> Reports { get; private set; } = new Dictionary<byte, byte[]>();

        public SimHidDevice(ushort _vid, ushort _pid, ushort _usagePage, byte _reportId, McuOnDevice _product)
        {
            Vid = _vid;
            Pid = _pid;
            UsagePage = _usagePage;
            ReportId = _reportId;
            Product = _product;
            ReportLength = new HID_ReportByteLengt { FeatureLength = 64, InputReportLength = 64, OutputReportLength = 64 };
        }

        /// <summary>
        /// An IT8297 controller (048D:8297, usage page FF89, report id CC) whose info report
        /// (command 0x60) carries the product, firmware version, LED count, calibration and chip id.
        /// </summary>
        public static SimHidDevice IT8297(McuOnDevice _product, uint _fwVer, uint _chipId, byte _totalLed = 0, uint _calStrip0 = 0x00020100, uint _calStrip1 = 0x00020100, string _productString = "IT8297")
        {
            SimHidDevice dev = new SimHidDevice(0x048D, 0x8297, 0xFF89, 0xCC, _product);
            byte[] info = new byte[64];
            info[0] = 0xCC;
            info[1] = (byte)_product;
            info[3] = _totalLed;
            BitConverter.GetBytes(_fwVer).CopyTo(info, 4);
            byte[] name = System.Text.Encoding.ASCII.GetBytes(_productString);
            Array.Copy(name, 0, info, 12, Math.Min(name.Length, 28));
            BitConverter.GetBytes(_calStrip0).CopyTo(info, 44);
            BitConverter.GetBytes(_calStrip1).CopyTo(info, 48);
            BitConverter.GetBytes(_chipId).CopyTo(info, 56);
            dev.Reports[0x60] = info;
            return dev;
        }
    }

    public static class InvkGHidApi
    {
        private static readonly object lockObj = new object();
        private static List<SimHidDevice> devices = new List<SimHidDevice>();

        public static SimHidDevice Attach(SimHidDevice dev)
        {
            lock (lockObj)
            {
                devices.Add(dev);
            }
            return dev;
        }

        public static void Reset()
        {
            lock (lockObj)
            {
                devices = new List<SimHidDevice>();
            }
        }

        public static List<SimHidDevice> Devices
        {
            get { lock (lockObj) { return devices.ToList(); } }
        }

        /// <summary>
        /// Opens every attached device of this VID/PID, usage page and report id; their report
        /// lengths go to lengths in handle order. Returns the number opened.
        /// </summary>
        public static int ConnectDevice(ushort vid, ushort pid, ushort usagePage, byte reportId, HID_ReportByteLengt[] lengths)
        {
            lock (lockObj)
            {
                List<SimHidDevice> found = devices.Where(d => d.Vid == vid && d.Pid == pid && d.UsagePage == usagePage && d.ReportId == reportId).ToList();
                for (int i = 0; i < found.Count; i++)
                {
                    found[i].Connected = true;
                    if (lengths != null && i < lengths.Length)
                    {
                        lengths[i] = found[i].ReportLength;
                    }
                }
                return found.Count;
            }
        }

        public static void GetConnectedList(ushort vid, ushort pid, Connected_Devices[] list)
        {
            List<SimHidDevice> opened = Opened(vid, pid);
            for (int i = 0; i < list.Length && i < opened.Count; i++)
            {
                list[i].devNum = i;
                list[i].device = opened[i].Product;
            }
        }

        /// <summary>
        /// Returns 1 when the report went to the device, 0 when no such device is open.
        /// </summary>
        public static int WriteDataToDevice(ushort vid, ushort pid, byte handle, byte[] data, int length)
        {
            SimHidDevice dev = Find(vid, pid, handle);
            if (dev == null || data == null)
            {
                return 0;
            }
            byte[] report = new byte[Math.Min(length, data.Length)];
            Array.Copy(data, report, report.Length);
            lock (dev)
            {
                dev.Written.Add(report);
                if (report.Length > 1)
                {
                    dev.Reports[report[1]] = report;
                    // a save: the two strip calibrations (0x33 bytes 2..9) go to the info report at 44..51
                    if (report[1] == 0x5E && dev.Reports.ContainsKey(0x33) && dev.Reports.ContainsKey(0x60))
                    {
                        Array.Copy(dev.Reports[0x33], 2, dev.Reports[0x60], 44, 8);
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Fills data with the device's report for the command in data[1]; returns 1 when read (as
        /// WriteDataToDevice), 0 when the device is not open or has no such report.
        /// </summary>
        public static int ReadDataFromDevice(ushort vid, ushort pid, byte handle, byte[] data, int length)
        {
            SimHidDevice dev = Find(vid, pid, handle);
            if (dev == null || data == null || data.Length < 2)
            {
                return 0;
            }
            lock (dev)
            {
                byte[] report;
                if (!dev.Reports.TryGetValue(data[1], out report))
                {
                    return 0;
                }
                int n = Math.Min(Math.Min(length, data.Length), report.Length);
                Array.Copy(report, data, n);
                return 1;
            }
        }

        public static int DisconnectDevice(ushort vid, ushort pid, byte handle)
        {
            SimHidDevice dev = Find(vid, pid, handle);
            if (dev == null)
            {
                return 0;
            }
            dev.Connected = false;
            return 1;
        }

        private static List<SimHidDevice> Opened(ushort vid, ushort pid)
        {
            lock (lockObj)
            {
                return devices.Where(d => d.Vid == vid && d.Pid == pid && d.Connected).ToList();
            }
        }

        private static SimHidDevice Find(ushort vid, ushort pid, byte handle)
        {
            List<SimHidDevice> opened = Opened(vid, pid);
            return handle < opened.Count ? opened[handle] : null;
        }
    }
}
