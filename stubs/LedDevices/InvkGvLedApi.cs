// Stand-in for the peripherals/graphics LED SDK wrapper LedLib2.GBPeripheralsLedAPI.InvkGvLedApi.
// Simulated devices by GB_LED_PERIPHERALS id; every Set/Save/Apply keeps the config per device,
// the VGA sensor values and model name are state. Returns GVLED_RESULT codes (0 ok, 1 fail,
// 2 device not available). Default: no device. Plug/Unplug change the attached devices and tell
// the SDK's device-state callback (the native stand-in stubs/native/GvLedLib.c holds it).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace LedLib2.GBPeripheralsLedAPI
{
    public static class InvkGvLedApi
    {
        private static readonly object lockObj = new object();
        public static List<int> Devices { get; private set; } = new List<int>();
        public static Dictionary<int, object> Configs { get; private set; } = new Dictionary<int, object>();
        public static Dictionary<int, object> Saved { get; private set; } = new Dictionary<int, object>();
        public static int MajorVer { get; set; } = 1;
        public static int MinorVer { get; set; }
        public static int GpuTemp { get; set; }
        public static int GpuUsage { get; set; }
        public static int FanSpeed { get; set; }
        public static Dictionary<int, int> VgaInfo { get; private set; } = new Dictionary<int, int>();
        public static string VgaModelName { get; set; } = "";
        public static int[] AIOPanel { get; private set; }
        public static int[] ATC800Monitor { get; private set; }

        public static void Reset()
        {
            lock (lockObj)
            {
                Devices = new List<int>();
                Configs = new Dictionary<int, object>();
                Saved = new Dictionary<int, object>();
                VgaInfo = new Dictionary<int, int>();
                MajorVer = 1;
                MinorVer = GpuTemp = GpuUsage = FanSpeed = 0;
                VgaModelName = "";
                AIOPanel = ATC800Monitor = null;
            }
            try
            {
                dllexp_GvLedSetDeviceStateChangeCallbackFunc(IntPtr.Zero);
            }
            catch (Exception)
            {
                // no native SDK stand-in beside this program: nothing registered
            }
        }

        public static void Plug(int dev)
        {
            lock (lockObj) { Devices.Add(dev); }
            GvLedSimDeviceStateChanged((int)CONNECT_STATE.Connected, dev);
        }

        public static void Unplug(int dev)
        {
            lock (lockObj) { Devices.Remove(dev); }
            GvLedSimDeviceStateChanged((int)CONNECT_STATE.Disconnected, dev);
        }

        [DllImport("GvLedLib.dll")]
        private static extern void GvLedSimDeviceStateChanged(int iConntState, int iDeviceID);

        [DllImport("GvLedLib.dll")]
        private static extern UInt32 dllexp_GvLedSetDeviceStateChangeCallbackFunc(IntPtr cb);

        public static int GvLedInitial(ref int iDevCount, int[] devList, int iReserved)
        {
            return GvLedGetDevicies(ref iDevCount, devList);
        }

        public static int GvLedGetDevicies(ref int iDevCount, int[] devList)
        {
            lock (lockObj)
            {
                iDevCount = Math.Min(Devices.Count, devList.Length);
                for (int i = 0; i < iDevCount; i++) devList[i] = Devices[i];
                return iDevCount > 0 ? 0 : 2;
            }
        }

        public static int GvLedGetVersion(ref int major, ref int minor)
        {
            major = MajorVer;
            minor = MinorVer;
            return 0;
        }

        public static UInt32 GvLedGetVgaInfo(ref int temp, ref int usage, ref int fan)
        {
            lock (lockObj) { if (!Devices.Exists(d => d >> 12 == 1)) return 2; }
            temp = GpuTemp;
            usage = GpuUsage;
            fan = FanSpeed;
            return 0;
        }

        public static UInt32 GvLedGetVgaInfo2(int iInfoType, ref int iInfo)
        {
            lock (lockObj)
            {
                int v;
                if (!VgaInfo.TryGetValue(iInfoType, out v)) return 1;
                iInfo = v;
                return 0;
            }
        }

        public static int GvLedGetVgaModelName(byte[] buf)
        {
            if (String.IsNullOrEmpty(VgaModelName)) return 2;
            byte[] name = Encoding.Unicode.GetBytes(VgaModelName);
            Array.Clear(buf, 0, buf.Length);
            Array.Copy(name, buf, Math.Min(name.Length, buf.Length));
            return 0;
        }

        public static int GvVGAN20FWVer(int dev, ref int major, ref int minor)
        {
            if (!Has(dev)) return 2;
            major = MajorVer;
            minor = MinorVer;
            return 0;
        }

        public static int GvLedSet(int dev, GVLED_CFG_V1 cfg) { return Set(dev, cfg); }
        public static int GvLedSave(int dev, GVLED_CFG_V1 cfg)
        {
            int r = Set(dev, cfg);
            if (r == 0) lock (lockObj) { Saved[dev] = cfg; }
            return r;
        }
        public static int GvVGAN20LedSet(int dev, GVLED_VCFG_N20 cfg) { return Set(dev, cfg); }
        public static int GvATC800LedSet(int dev, GVLED_ATC800CFG cfg) { return Set(dev, cfg); }
        public static int GvAIOLedSet(int dev, GVLED_ATC800CFG cfg) { return Set(dev, cfg); }
        public static int Gv208TIXEBLedSet(int dev, GVLED_ATC800CFG cfg) { return Set(dev, cfg); }
        public static int GvKKBLedSet(int dev, GVLED_KCFG2 cfg) { return Set(dev, cfg); }
        public static int GvKKBLedApply(int dev, GVLED_KCFG2 cfg) { return Set(dev, cfg); }
        public static int GvM5LedSet(int dev, GVLED_M5CFG cfg) { return Set(dev, cfg); }
        public static int GvM5LedApply(int dev, GVLED_M5CFG cfg) { return Has(dev) ? 0 : 2; }

        public static UInt32 GvAIOPanelSet(int index, int mode, int sp, int bri, UInt32 color1, UInt32 color2)
        {
            if (!Has((int)GB_LED_PERIPHERALS.DEVICE_X_AIO)) return 2;
            AIOPanel = new int[] { index, mode, sp, bri, (int)color1, (int)color2 };
            return 0;
        }

        public static int GvATC800Monitor(int dev, int iOn, int iRange, int iLedCount)
        {
            if (!Has(dev)) return 2;
            ATC800Monitor = new int[] { iOn, iRange, iLedCount };
            return 0;
        }

        private static bool Has(int dev)
        {
            lock (lockObj) { return Devices.Contains(dev); }
        }

        // -1 addresses every attached device
        private static int Set(int dev, object cfg)
        {
            lock (lockObj)
            {
                if (dev == -1)
                {
                    if (Devices.Count == 0) return 2;
                    foreach (int d in Devices) Configs[d] = cfg;
                    return 0;
                }
                if (!Devices.Contains(dev)) return 2;
                Configs[dev] = cfg;
                return 0;
            }
        }
    }
}
