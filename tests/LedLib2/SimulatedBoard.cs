using System;
using System.Runtime.InteropServices;
using LedLib2.GBPeripheralsLedAPI;
using LedLib2.IT8297;
using LedLib2.LED_V4;
using LedLib2.TalmeLin;
using Norrano.Engine.EasyTune.Overclock;
using Norrano.Engine.EnvironmentControl.HardwareMonitor;
using Norrano.Engine.EnvironmentControl.Mainboard;
using Norrano.Engine.ServiceProcess;
using Norrano.ULightingEffects.Devices.ENE.MemoryModule;

namespace LedLib2.Tests
{
    // The simulated machine (stubs/) is process-wide state: every LED test class joins the
    // collection "SimulatedBoard", so they run one at a time, and each test starts from Empty().
    internal static class SimulatedBoard
    {
        // simulation calls of the native stand-ins (stubs/native)
        [DllImport("SDKDLL.dll")] internal static extern void SdkSimPlug(int dev, int bPlugged);
        [DllImport("CRtive.dll")] internal static extern void CrSimAttach(int dev, int bAttached);
        [DllImport("MSIO32.dll")] internal static extern void PatriotSimAttach(int bPresent);
        [DllImport("MsIo32_Galax.dll")] internal static extern void GalaxSimAttach(int bPresent);

        // Every LedObject keeps polling its external devices on pool threads that wait for a
        // scan task; the objects of earlier tests stay alive, so the pool is kept wide enough that
        // a connect poll is not held up by theirs.
        static SimulatedBoard()
        {
            System.Threading.ThreadPool.SetMinThreads(64, 64);
        }

        // no device anywhere, the engine not installed
        internal static void Empty()
        {
            InvkSMBCtrl.Reset();
            InvkGHidApi.Reset();
            InvkGvLedApi.Reset();
            InvkGvLedLib.Reset();
            LedUsbDongle.LedUsbDongle.Reset();
            monocled.MncLedCtrl.Instances.Clear();
            MODAPI.Motherboard.Reset();
            EneNativeMethods.Reset();
            for (int i = 0; i < 10; i++) SdkSimPlug(i, 0);
            CrSimAttach(0, 0);
            CrSimAttach(1, 0);
            PatriotSimAttach(0);
            GalaxSimAttach(0);
            Environment.SetEnvironmentVariable("PPCH_SATA_MODE", null);
            EasyTuneEngineServiceAsynchronizeManagement.Installed = false;
            new EasyTuneEngineServiceAsynchronizeManagement().Stop();
            HardwareMonitorControlModule.Sensors.Clear();
            SystemInfoControlModule.Memories.Clear();
            OverclockAdvancedControlModule.Data.Clear();
            InvkSMBCtrl.ModelName = "test board";
        }

        // an empty machine but for an IT8295 board: siv pid 2, LED function type 1, firmware 2.1.0
        internal static SimSmbDevice IT8295()
        {
            Empty();
            InvkSMBCtrl.MBId = (uint)MBIdentify.I_B360;
            InvkSMBCtrl.SIVId = 2u << 28;
            InvkSMBCtrl.LEDId = 1u << 20;
            SimSmbDevice mcu = InvkSMBCtrl.AddDevice(0xD0);
            mcu.Blocks[0x30] = new byte[] { 0x00, 0x02, 0x01, 0x00 };
            return mcu;
        }
    }
}
