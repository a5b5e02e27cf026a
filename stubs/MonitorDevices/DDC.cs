// Stand-in for the maker's DDC/CI and USB-hub monitor library (namespace Norrano_DDC): DDC/CI over
// the Windows monitor API and OSD registers over the hubs' I2C. Here every call reaches the
// simulated monitor (SimMonitor) that the handle names and reads or writes its value store,
// keyed by the item code OSDSidekick uses.
using MonitorControl;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norrano_DDC
{
    public static class DDC
    {
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_INVALID_OPERATION = 4317;

        public struct Monitor_Handle
        {
            public int index;
            public IntPtr VIA;
            public IntPtr MTK;
            public int Realtek;
            public int Genesys;
            public IntPtr MS;
        }

        /// <summary>The monitor's settings as the UI shows them.</summary>
        public class UI_Value
        {
            public int CurrentBrightness, CurrentContrast, CurrentSharpness, CurrentBlackEQ, CurrentColorTemperature;
            public int CurrentGamma, CurrentColorVibrance, CurrentOverDriver, CurrentAimstabilizer, CurrentLowBlueLight;
            public int CurrentFreeSync, CurrentSuperResolution, CurrentPIP_PBP_ON_OFF, CurrentPBPSouce, CurrentPIPSize;
            public int CurrentPIPLocation, CurrentDASHOn, CurrentDASHLocation, CurrentRefreshOn, CurrentGameTimer_On;
            public int CurrentCounter_value, CurrentGameTimer, CurrentCounter_OnOff, CurrentSelteviaLocation, CurrentInput;
            public int CurrentAudioInput, CurrentTrans, CurrentOSDDisplayTime, CurrentLEDIndicator, CurrentQuickSWUp;
            public int CurrentQuickSWDown, CurrentQuickSWRight, CurrentQuickSWLeft, CurrentCrosshair, CurrentMouseDPI;
            public int CurrentCPUTemp, CurrentCPUFreq, CurrentCPUFan, CurrentCPUUsage, CurrentGPUTemp;
            public int CurrentGPUFreq, CurrentGPUFan, CurrentGPUUsage, CurrentFirmwareVer, CurrentPivot, CurrentLocalDimming;
        }

        internal static SimMonitor Find(Monitor_Handle h)
        {
            return SimMonitor.Find(h.index, h.VIA, h.MTK, h.Realtek, h.Genesys, h.MS);
        }

        private static int Read(Monitor_Handle h, int code)
        {
            SimMonitor m = Find(h);
            return m == null ? 0 : m.Get(code);
        }

        public static bool DLL_init()
        {
            return true;
        }

        public static int RTK_Get_MultiHID(int vid, int pid)
        {
            return (vid == 0x0BDA && pid == 0x1100) ? SimMonitor.OnBus(SimBus.Realtek).Count : 0;
        }

        public static int VIA_find_Device()
        {
            return SimMonitor.OnBus(SimBus.VIA).Count + SimMonitor.OnBus(SimBus.MTK).Count;
        }

        public static List<IntPtr> GET_VIA_USB_Device(int vid, int pid)
        {
            if (vid != 0x2109)
            {
                return new List<IntPtr>();
            }
            SimBus bus = (pid == 0x8886) ? SimBus.MTK : SimBus.VIA;
            return (pid == 0x8883 || pid == 0x8886) ? SimMonitor.OnBus(bus).Select(m => m.Handle).ToList() : new List<IntPtr>();
        }

        /// <summary>The scaler's model name read over the hub; empty when nothing answers.</summary>
        public static string GetSocModel(Monitor_Handle h)
        {
            SimMonitor m = Find(h);
            return (m == null || m.Bus == SimBus.Windows) ? "" : m.Name;
        }

        public static bool IGO_Check()
        {
            return SimMonitor.Attached.Any(m => m.HasAnc);
        }

        public static int dllexp_LibInitial()
        {
            return SimMonitor.Attached.Any(m => m.HasAnc) ? 0 : -1;
        }

        public static int SetVCPFeature(Monitor_Handle h, int code, int value)
        {
            SimMonitor m = Find(h);
            if (m == null)
            {
                return ERROR_INVALID_OPERATION;
            }
            m.Values[code] = value;
            return ERROR_SUCCESS;
        }

        public static int GetVCPFeature(Monitor_Handle h, int code)
        {
            return Read(h, code);
        }

        public static int SetBrightness(Monitor_Handle h, byte value)
        {
            return SetVCPFeature(h, 160, value);
        }

        public static int GetPictureMode(Monitor_Handle h) { return Read(h, 44); }
        public static int GetRotate(Monitor_Handle h) { return Read(h, 132); }
        public static int GetLocalDimming(Monitor_Handle h) { return Read(h, 110); }
        public static int GetKVM_BC(Monitor_Handle h) { return Read(h, 105); }
        public static int GetKVMB_Input(Monitor_Handle h) { return Read(h, 107); }
        public static int GetKVMC_Input(Monitor_Handle h) { return Read(h, 108); }
        public static int GetGameTimerPauseContinue(Monitor_Handle h) { return Read(h, 39); }

        public static UI_Value AssignValues(Monitor_Handle h)
        {
            SimMonitor m = Find(h) ?? new SimMonitor();
            return new UI_Value
            {
                CurrentBrightness = m.Get(160), CurrentContrast = m.Get(161), CurrentSharpness = m.Get(162),
                CurrentBlackEQ = m.Get(2), CurrentColorTemperature = m.Get(3), CurrentGamma = m.Get(7),
                CurrentColorVibrance = m.Get(8), CurrentOverDriver = m.Get(9), CurrentAimstabilizer = m.Get(10),
                CurrentLowBlueLight = m.Get(11), CurrentFreeSync = m.Get(12), CurrentSuperResolution = m.Get(13),
                CurrentPIP_PBP_ON_OFF = m.Get(14), CurrentPBPSouce = m.Get(15), CurrentPIPSize = m.Get(20),
                CurrentPIPLocation = m.Get(21), CurrentDASHOn = m.Get(24), CurrentDASHLocation = m.Get(25),
                CurrentRefreshOn = m.Get(34), CurrentGameTimer_On = m.Get(35), CurrentCounter_value = m.Get(36),
                CurrentGameTimer = m.Get(38), CurrentCounter_OnOff = m.Get(40), CurrentSelteviaLocation = m.Get(43),
                CurrentInput = m.Get(45), CurrentAudioInput = m.Get(46), CurrentTrans = m.Get(47),
                CurrentOSDDisplayTime = m.Get(48), CurrentLEDIndicator = m.Get(49), CurrentQuickSWUp = m.Get(50),
                CurrentQuickSWDown = m.Get(51), CurrentQuickSWRight = m.Get(52), CurrentQuickSWLeft = m.Get(53),
                CurrentCrosshair = m.Get(55), CurrentMouseDPI = m.Get(64), CurrentCPUTemp = m.Get(65),
                CurrentCPUFreq = m.Get(66), CurrentCPUFan = m.Get(67), CurrentCPUUsage = m.Get(68),
                CurrentGPUTemp = m.Get(69), CurrentGPUFreq = m.Get(70), CurrentGPUFan = m.Get(71),
                CurrentGPUUsage = m.Get(72), CurrentFirmwareVer = m.Get(200), CurrentPivot = m.Get(132),
                CurrentLocalDimming = m.Get(110)
            };
        }

        /// <summary>Re-reads the settings a picture-mode change alters.</summary>
        public static UI_Value AssignValues5051(Monitor_Handle h)
        {
            return AssignValues(h);
        }

        /// <summary>Uploads a 72 x 72 crosshair image into slot index.</summary>
        public static int SetCrosshairImage(Monitor_Handle h, int index, int color, byte[] cells)
        {
            SimMonitor m = Find(h);
            if (m == null || cells == null)
            {
                return ERROR_INVALID_OPERATION;
            }
            m.Crosshairs[index] = new SimCrosshair { Color = color, Cells = (byte[])cells.Clone() };
            return ERROR_SUCCESS;
        }

        /// <summary>Writes a firmware image into the monitor, block by block, updating FlashProgress.</summary>
        public static int FW_Update(Monitor_Handle h, byte[] image)
        {
            SimMonitor m = Find(h);
            if (m == null || image == null || image.Length == 0)
            {
                return ERROR_INVALID_OPERATION;
            }
            byte[] flash = new byte[image.Length];
            const int block = 256;
            for (int i = 0; i < image.Length; i += block)
            {
                Array.Copy(image, i, flash, i, Math.Min(block, image.Length - i));
                m.FlashProgress = (int)((long)Math.Min(i + block, image.Length) * 100 / image.Length);
            }
            m.Firmware = flash;
            return ERROR_SUCCESS;
        }
    }

    /// <summary>Stand-in for the Realtek USB HID hub library.</summary>
    public static class RTK_HUB
    {
        /// <summary>Index of the Realtek device last opened, -1 when none is open.</summary>
        public static int Opened = -1;

        public static int RTK_Open_mutiHID(int index)
        {
            if (index < 0 || index >= SimMonitor.OnBus(SimBus.Realtek).Count)
            {
                return DDC.ERROR_INVALID_OPERATION;
            }
            Opened = index;
            return DDC.ERROR_SUCCESS;
        }

        public static void RTK_HND_Release()
        {
            Opened = -1;
        }

        public static void RTK_HID_Close()
        {
            Opened = -1;
        }
    }

    /// <summary>Stand-in for the VIA/MTK hub library (libusb).</summary>
    public static class VIA_HUB
    {
        public static void VIA_Close(IntPtr dev)
        {
        }
    }

    /// <summary>Stand-in for the Genesys hub library.</summary>
    public static class Gen_HUB
    {
        /// <summary>Opens the Genesys hubs and returns how many there are.</summary>
        public static int Gen_init()
        {
            return SimMonitor.OnBus(SimBus.Genesys).Count;
        }
    }
}
