using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using LedLib2;
using LedLib2.BrinoNo;
using LedLib2.GBPeripheralsLedAPI;
using LedLib2.IT8297;
using LedLib2.LED_V4;
using LedLib2.TalmeLin;
using Xunit;

namespace LedLib2.Tests
{
    // External LED devices that LedObject finds in its peripheral scan, each on its stand-in.
    [Collection("SimulatedBoard")]
    public class ExternalDevicesTests
    {
        // jobs that hand the devices over to a pool task
        private static void Until(Func<bool> done)
        {
            // Polls every 20 ms and gives up after 10 s without throwing. A device that never
            // answers then fails at the assertion that follows, rather than hanging the run.
            Stopwatch sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < 10000) Thread.Sleep(20);
        }

        // simulation calls of the native SDK stand-ins (stubs/native)
        [DllImport("SDKDLL.dll")] private static extern uint SdkSimColor(int dev);
        [DllImport("CRtive.dll")] private static extern uint CrSimColor(int dev);

        [Fact]
        public void VgaSyncReachesTheCard()
        {
            // The peripheral must be in InvkGvLedApi.Devices before the LedObject is built,
            // because construction runs the scan that finds it.
            SimulatedBoard.IT8295();
            InvkGvLedApi.Devices.Add((int)GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN);
            GvLedServices.Start(VLED_TYPE.TrueColor_V2, 2);
            try
            {
                LedObject led = new LedObject();

                // wave on the board turns the synced card off
                led.bSyncVGA = true;
                Assert.True(led.SetLedMode_v4(true, -1, -1, LedMode.WaveMode));
                // Applied is filled from a pool task, so the test waits for an entry before
                // reading the last one.
                Until(() => GvLedServices.Applied.Count > 0);
                Assert.False(GvLedServices.Applied.Last().bOn);
            }
            finally
            {
                GvLedServices.Stop();
            }
        }

        [Fact]
        public void VgaColourGoesToTheChosenCard()
        {
            SimulatedBoard.Empty();
            GvLedServices.Start(VLED_TYPE.TrueColor_V2, 2);
            try
            {
                VgaLedCtrlObject vga = new VgaLedCtrlObject();
                // A return of 0 is success, and the card index 1 passed here must come back as
                // nSelectCard in the last applied entry.
                Assert.Equal(0u, vga.SetVLedColor(1, System.Drawing.Color.Red, true));
                Until(() => GvLedServices.Applied.Count > 0);
                Assert.Equal(1, GvLedServices.Applied.Last().nSelectCard);
            }
            finally
            {
                GvLedServices.Stop();
                // its finalizer kills every GvLedServices process: let it run before another test starts one
                GC.Collect();
                // WaitForPendingFinalizers blocks until the collected objects' finalizers have
                // finished.
                GC.WaitForPendingFinalizers();
            }
        }

        [Fact]
        public void PeripheralsKeepTheSpeedSetBeforeAModeChange()
        {
            SimulatedBoard.IT8295();
            InvkGvLedApi.Devices.Add((int)GB_LED_PERIPHERALS.DEVICE_X_XH300);
            LedObject led = new LedObject();

            // The speed is set before the mode change. The breath config written for the
            // peripheral must take its dwTime1 from row 3 of PluseTiming, which shows the earlier
            // speed was carried into the new mode.
            led.IT8295_Speed = 3;
            Assert.True(led.SetLedMode_v4(true, -1, -1, LedMode.BreathMode));
            // Configs keeps the last config written per peripheral id; this device's entry is a
            // GVLED_CFG_V1.
            GVLED_CFG_V1 cfg = (GVLED_CFG_V1)InvkGvLedApi.Configs[(int)GB_LED_PERIPHERALS.DEVICE_X_XH300];
            Assert.Equal((uint)LEDTiming.PluseTiming[3, 0], cfg.dwTime1);
        }

        [Fact]
        public void EasyColourReachesTheVendorPeripherals()
        {
            SimulatedBoard.Empty();
            InvkGvLedApi.Devices.Add((int)GB_LED_PERIPHERALS.DEVICE_X_XH300);
            // Both vendor devices are plugged before construction so the first scan lists them
            // alongside the GvLed peripheral.
            SimulatedBoard.SdkSimPlug(0, 1);
            SimulatedBoard.CrSimAttach(0, 1);
            LedObject led = new LedObject();

            Assert.Equal(0, led.esy_SetColor_v4(System.Drawing.Color.FromArgb(0x12, 0x34, 0x56)));
            GVLED_CFG_V1 cfg = (GVLED_CFG_V1)InvkGvLedApi.Configs[(int)GB_LED_PERIPHERALS.DEVICE_X_XH300];
            Assert.Equal(0x123456u, cfg.dwColor);
            Assert.Equal(0x123456u, SdkSimColor(0));
            Assert.Equal(0x123456FFu, CrSimColor(0));
            Assert.Contains(led.lstExtLedDev, d => d.extLDev == ExtLedDev.GarleLix_DEV_MKeys_L);
            Assert.Contains(led.lstExtLedDev, d => d.extLDev == ExtLedDev.Creative_K08);
            Assert.Contains(led.lstExtLedDev, d => d.extLDev == ExtLedDev.Headphone_XH300);

            // with the vendor groups out of sync, only the board follows
            led.SyncAllExtLedDevs(false);
            led.esy_SetColor_v4(System.Drawing.Color.Red);
            Assert.Equal(0x123456u, SdkSimColor(0));
            Assert.Equal(0x123456FFu, CrSimColor(0));
        }

        [Fact]
        public void PeripheralsColourReachesMonitorDongleAndSsd()
        {
            SimulatedBoard.Empty();
            SimHidDevice monitor = InvkGHidApi.Attach(new SimHidDevice(0x048D, 0x8295, 0xFF89, 0xCC, McuOnDevice.Monitor));
            monitor.Reports[0x60] = SimHidDevice.IT8297(McuOnDevice.Monitor, 0x00010000, 0).Reports[0x60];
            // One dongle is attached, and it appears as Instances[0].
            LedUsbDongle.LedUsbDongle.Attached = 1;
            // The SSD answers at SMBus address 0xCA with two registers preset before the scan
            // reads them.
            SimSmbDevice ssd = InvkSMBCtrl.AddDevice(0xCA);
            ssd.Registers[237] = 0x82;
            ssd.Registers[238] = 0x32;
            LedObject led = new LedObject();

            led.SetPeripheralsColor(0x123456, 9);
            // The monitor report and the dongle effect are written asynchronously, so the test
            // waits for both before checking either.
            Until(() => monitor.Reports.ContainsKey(0x21) && LedUsbDongle.LedUsbDongle.Instances[0].Effects.Count > 0);
            // Bytes 11 to 16 of report 0x21 are mode 1, brightness 100, a zero, then the colour
            // low byte first: 0x56, 0x34, 0x12.
            Assert.Equal(new byte[] { 1, 100, 0, 0x56, 0x34, 0x12 }, monitor.Reports[0x21].Skip(11).Take(6).ToArray());
            // The dongle records the colour and the second argument, 9, unchanged in its first
            // effect entry.
            Assert.Equal(new[] { 1, 0x123456, -1, 9, 1 }, LedUsbDongle.LedUsbDongle.Instances[0].Effects[0]);
            // the M.2 SSD's IT8232: Static block (mode 1, brightness 100, colour B G R), then apply
            Assert.Equal(new byte[] { 1, 100 }, ssd.Blocks[32].Skip(9).Take(2).ToArray());
            // ToUInt32 reads offset 12 little-endian, so the stored bytes 56 34 12 00 give back
            // 0x123456.
            Assert.Equal(0x123456u, BitConverter.ToUInt32(ssd.Blocks[32], 12));
            Assert.Equal(1, ssd.Registers[40]);
            // The exact order is asserted, so a change in the order the scan adds devices fails
            // this test.
            Assert.Equal(new[] { ExtLedDev.SELTEVIA_Monitor_Model_0, ExtLedDev.SELTEVIA_MDot2_SSD, ExtLedDev.GB_LedDongle }, led.lstExtLedDev.Select(d => d.extLDev).ToArray());
        }

        [Fact]
        public void PcieMDot2CardTakesTheEasyColour()
        {
            SimulatedBoard.Empty();
            SimSmbDevice card = InvkSMBCtrl.AddDevice(0xCC);
            // Block 0x30 is preset so the scan finds and identifies the card at address 0xCC.
            card.Blocks[0x30] = new byte[] { 0x00, 0x01, 0x00, 0x02 };
            LedObject led = new LedObject();

            led.esy_SetColor_v4(System.Drawing.Color.FromArgb(0x12, 0x34, 0x56));
            // The easy colour must land in block 0x20 at offset 12, little-endian, with register
            // 0x17 then set to 0xFF.
            Assert.Equal(0x123456u, BitConverter.ToUInt32(card.Blocks[0x20], 12));
            Assert.Equal(0xFF, card.Registers[0x17]);
            Assert.Contains(led.lstExtLedDev, d => d.extLDev == ExtLedDev.LiteOn_PCIeSSD);
        }

        [Fact]
        public void AioPanelAndAtc800MonitorReachTheCoolers()
        {
            SimulatedBoard.Empty();
            InvkGvLedApi.Devices.Add((int)GB_LED_PERIPHERALS.DEVICE_X_ATC800);
            InvkGvLedApi.Devices.Add((int)GB_LED_PERIPHERALS.DEVICE_X_AIO);
            LedObject led = new LedObject();

            Assert.Equal(0u, led.SetAIOPanel(1, 2, 3, 4, 0xFF0000, 0x00FF00));
            Assert.Equal(new[] { 1, 2, 3, 4, 0xFF0000, 0x00FF00 }, InvkGvLedApi.AIOPanel);
            Assert.Equal(0u, led.Call_GvATC800Monitor(1, 50, 9));
            Assert.Equal(new[] { 1, 50, 9 }, InvkGvLedApi.ATC800Monitor);
            // the cooler takes 9 external divisions, the AIO panel the next 8
            Assert.Equal(new[] { 0, 9 }, new[] { led.AOR_X_ATC800_StartIdx, led.AOR_X_AIO_StartIdx });
        }

        [Fact]
        public void DongleCalibrationGoesToTheChosenDongle()
        {
            SimulatedBoard.Empty();
            // Two dongles are attached. Calibration names dongle 1, while the checks read
            // Instances[0].
            LedUsbDongle.LedUsbDongle.Attached = 2;
            LedObject led = new LedObject();

            led.Dongle_Calib_Step_1(1);
            led.GetDongleCalibStep1Value(10);
            led.Dongle_Calib_Step_2();
            led.GetDongleCalibStep2Value(20);
            led.Dongle_Calib_Step_3();
            led.GetDongleCalibStep3Value(30);
            LedUsbDongle.LedUsbDongle dongle = LedUsbDongle.LedUsbDongle.Instances[0];
            // Each step value lands under the chosen index 1. CalibFinished holds that index
            // exactly once after step 3.
            Assert.Equal(new[] { 10, 20, 30 }, dongle.CalibSteps[1]);
            Assert.Equal(new[] { 1 }, dongle.CalibFinished.ToArray());
        }

        [Fact]
        public void GbPeripheralPlugAndUnplugAreNotified()
        {
            SimulatedBoard.Empty();
            InvkGvLedApi.Devices.Add((int)GB_LED_PERIPHERALS.DEVICE_X_XH300);
            LedObject led = new LedObject();
            int notified = 0;
            // Only notifications with bScanDone are counted, so each plug or unplug should add
            // exactly one.
            led.ScanPeripheralNotify += (s, e) => { if (e.bScanDone) notified++; };

            InvkGvLedApi.Plug((int)GB_LED_PERIPHERALS.DEVICE_M_M4);
            // The count is checked with no wait, so a plug event must rescan and notify before
            // Plug returns.
            Assert.Equal(1, notified);
            Assert.Contains(led.lstExtLedDev, d => d.extLDev == ExtLedDev.Mouse_SELTEVIA_M4);
            InvkGvLedApi.Unplug((int)GB_LED_PERIPHERALS.DEVICE_M_M4);
            Assert.Equal(2, notified);
            Assert.DoesNotContain(led.lstExtLedDev, d => d.extLDev == ExtLedDev.Mouse_SELTEVIA_M4);

            // a device the SDK did not report shows up on a rescan
            InvkGvLedApi.Devices.Add((int)GB_LED_PERIPHERALS.DEVICE_X_XC300W);
            // Adding to Devices raises no event, so only the explicit rescan brings the new device
            // into the list.
            led.RescanGBLedPeripherals();
            Assert.Contains(led.lstExtLedDev, d => d.extLDev == ExtLedDev.Case_XC300W);
        }

        [Fact]
        public void GbLedDeviceIsDarkenedAndItsUnplugSeen()
        {
            SimulatedBoard.IT8295();
            InvkGvLedLib.Attach(4164, 31265);
            InvkGvLedLib.Attach(4164, 31268);
            LedObject led = new LedObject();
            // The connect state is a bit mask with one flag per attached library device, here the
            // two flags ORed together.
            Assert.Equal((uint)(GbLDevID.LDEV_XC300W | GbLDevID.LDEV_XH300), led.GBLedDevConnectState());

            Assert.True(led.SetLedMode_v4(true, -1, -1, LedMode.Off));
            // Config 0 belongs to the first attached device and is written from a pool task, so
            // the test waits for it.
            Until(() => InvkGvLedLib.Configs.ContainsKey(0));
            GVLED_XCFG cfg = (GVLED_XCFG)InvkGvLedLib.Configs[0];
            // Off mode is written as nType 1 with a colour array of 0.
            Assert.Equal(new uint[] { 1, 0 }, new uint[] { (uint)cfg.nType, cfg.clrArray });

            // the polling sees the headset go
            InvkGvLedLib.Detach(4164, 31268);
            // The connect state is re-read by polling, so the test waits until only the remaining
            // device's flag is set.
            Until(() => led.GBLedDevConnectState() == (uint)GbLDevID.LDEV_XC300W);
            Assert.Equal((uint)GbLDevID.LDEV_XC300W, led.GBLedDevConnectState());
        }

        [Fact]
        public void GbLedPadIsFoundAndTurnOffAllBlanksTheCase()
        {
            SimulatedBoard.Empty();
            InvkGvLedLib.Attach(4164, 31280);   // AC300W, index 0
            InvkGvLedLib.Attach(4164, 31282);   // LED pad, index 1
            GBLedDevCtrlObject gb = new GBLedDevCtrlObject();
            Assert.Equal((uint)(GbLDevID.LDEV_AC300W | GbLDevID.LDEV_LEDPAD), gb.ldevConnectState);

            gb.TurnOffAll();
            // Both entries, index 0 and index 1, must hold a colour array of 0 after TurnOffAll.
            Assert.Equal(new uint[] { 0, 0 }, new[] { ((GVLED_XCFG)InvkGvLedLib.Configs[0]).clrArray, ((GVLED_XCFG)InvkGvLedLib.Configs[1]).clrArray });
        }

        [Fact]
        public void CreativeModeSucceedsAndPlugsKeepBeingSeenAfterItAndAfterTurnOff()
        {
            SimulatedBoard.Empty();
            SimulatedBoard.CrSimAttach(0, 1);
            CRLedDevCtrlObject cr = new CRLedDevCtrlObject();
            uint state = 0;
            // The handler keeps the latest state mask from the connect notification.
            cr.CrLDevConntNotify += (s, e) => state = e.conntState;

            Assert.True(cr.SetLedMode(CR_LED_Device.DEV_K08, CR_LED_Mode.Still, 0x123456, true));
            SimulatedBoard.CrSimAttach(1, 1);
            // With devices 0 and 1 attached the mask is 3 (bit 0 | bit 1). Detaching device 1
            // leaves 1.
            Until(() => state == 3);
            Assert.Equal(3u, state);
            SimulatedBoard.CrSimAttach(1, 0);
            Until(() => state == 1);
            Assert.Equal(1u, state);
            cr.TurnOffAll();
            // Re-attaching after TurnOffAll must still be noticed, so turning off must not stop
            // the connect polling.
            SimulatedBoard.CrSimAttach(1, 1);
            Until(() => state == 3);
            Assert.Equal(3u, state);
        }

        [Fact]
        public void VendorKeyboardConnectAndDisconnectAreNotified()
        {
            SimulatedBoard.Empty();
            LedObject led = new LedObject();

            SimulatedBoard.SdkSimPlug(0, 1);
            // ToArray takes a snapshot, so Any does not enumerate the list while the polling task
            // may be changing it.
            Until(() => led.lstExtLedDev.ToArray().Any(d => d.extLDev == ExtLedDev.GarleLix_DEV_MKeys_L));
            Assert.Contains(led.lstExtLedDev, d => d.extLDev == ExtLedDev.GarleLix_DEV_MKeys_L);
            SimulatedBoard.SdkSimPlug(0, 0);
            // The keyboard was the only device, so an unplug leaves the list empty.
            Until(() => led.lstExtLedDev.ToArray().Length == 0);
            Assert.Empty(led.lstExtLedDev);
        }

        [Fact]
        public void FanBoxTakesEffectSavesAndTurnsOff()
        {
            SimulatedBoard.Empty();
            SimHidDevice box = InvkGHidApi.Attach(SimHidDevice.IT8297(McuOnDevice.LEDBox, 0x00010002, 0x8297));
            LedObject led = new LedObject();

            // A return of 0 is success. Report 0x20 is zone 0: byte 11 is the mode and bytes 14 to
            // 16 the colour low byte first.
            Assert.Equal(0u, led.SetFanbox(LedMode.StillMode, 0x123456, 5, 9));
            byte[] zone0 = box.Reports[0x20];
            Assert.Equal(1, zone0[11]);
            Assert.Equal(new byte[] { 0x56, 0x34, 0x12 }, zone0.Skip(14).Take(3).ToArray());
            Assert.Equal(0u, led.SaveToFanbox());
            // The save shows as the last buffer written to the box, with 0x5E in byte 1.
            Assert.Equal(0x5E, box.Written.Last()[1]);
            led.TurnOff_Fanbox();
            // Turning off must write a zero colour into report 0x47.
            Assert.Equal(new byte[] { 0, 0, 0 }, box.Reports[0x47].Skip(14).Take(3).ToArray());
        }
    }
}
