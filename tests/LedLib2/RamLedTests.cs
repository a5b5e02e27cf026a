/*
 * Tests that drive RAM module lighting from the board-level LedObject calls and from
 * PeripheralDeviceManagement. Each test builds a machine through SimulatedBoard.IT8295, which
 * clears every simulated device first, and writes an SPD dump for the modules it picks. It then
 * adds the simulated SMBus devices or driver attachments the vendor needs and reads back
 * registers, blocks, write logs or driver state. The same "manufacturer|part number|SPD bytes"
 * strings feed both the dump and the module list given to RAM_LED_Object. Dispose deletes the dump
 * so a later class does not detect these modules.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;
using LedLib2;
using LedLib2.LED_V4;
using LedLib2.IT8297;
using Norrano.ULightingEffects.Devices;
using Norrano.ULightingEffects.Devices.ENE.MemoryModule;
using Xunit;

namespace LedLib2.Tests
{
    // RAM LEDs: LedObject reads spddump's SPD_Dump.XML (written here for the modules a test picks)
    // and drives the memory modules through PeripheralDeviceManagement on the simulated devices.
    [Collection("SimulatedBoard")]
    public class RamLedTests : IDisposable
    {
        /// <summary>
        /// Readback entry points of the simulated Patriot and Galax drivers, used to see which
        /// mode, interval and colour the library last sent through them.
        /// </summary>
        [DllImport("MSIO32.dll")] private static extern int PatriotSimMode();
        [DllImport("MSIO32.dll")] private static extern int PatriotSimInterval();
        [DllImport("MSIO32.dll")] private static extern uint PatriotSimColor();
        [DllImport("MsIo32_Galax.dll")] private static extern int GalaxSimMode();
        [DllImport("MsIo32_Galax.dll")] private static extern uint GalaxSimColor();

        /// <summary>
        /// Red 0x12, green 0x34, blue 0x56. The assertions find it in different byte orders: 56 34
        /// 12 in the IT8295 DIMM block, 0x123456 at the Patriot driver, and 0xFF123456 with full
        /// alpha at the Galax driver.
        /// </summary>
        private static readonly Color C = Color.FromArgb(0x12, 0x34, 0x56);
        // LedObject reads "SPD_Dump.XML" from the working directory, the 003 devices beside the library
        private static readonly string[] DumpPaths =
        {
            Path.GetFullPath("SPD_Dump.XML"),
            Path.Combine(Path.GetDirectoryName(typeof(LedObject).Assembly.Location), "SPD_Dump.XML"),
        };

        // an empty machine but for an IT8295 board (so SetLedMode_v4 and SetLedEffect_IT8295 run)
        private static void Machine(params string[] dimms)
        {
            // Empty() runs inside IT8295(), so the board is reset before the dump is written and
            // nothing from the previous test remains.
            SimulatedBoard.IT8295();
            WriteSpdDump(dimms);
        }

        // what spddump.exe writes: one MemorySPDInfo per module, "manufacturer|part number|X168=16 ..."
        private static void WriteSpdDump(string[] dimms)
        {
            // Both locations are cleared first, so a test with no modules leaves no dump at all.
            // File.Delete does not throw on a missing file.
            foreach (string path in DumpPaths) File.Delete(path);
            if (dimms.Length == 0) return;
            // Splits each string on '|'. Each "name=value" word of the optional third field
            // becomes a child element with that name, and a null child (two fields only) adds
            // nothing.
            XElement root = new XElement("MemorySPDInfos", dimms.Select(d => d.Split('|')).Select(f =>
                new XElement("MemorySPDInfo", new XElement("Manufacture", f[0]), new XElement("PartNumber", f[1]),
                    f.Length < 3 ? null : f[2].Split(' ').Select(b => new XElement(b.Split('=')[0], b.Split('=')[1])))));
            // Distinct skips the second save when the working directory is the assembly's
            // directory and both paths are the same.
            foreach (string path in DumpPaths.Distinct()) root.Save(path);
        }

        // no dump is left behind for the next test class
        public void Dispose()
        {
            // With no modules this only deletes the dumps and returns before writing.
            WriteSpdDump(new string[0]);
        }

        private static LedObject StartWithRam()
        {
            LedObject led = new LedObject();
            // Polls up to 150 times at 20 ms, about 3 s, because support can be reported some time
            // after LedObject is created. The assert then fails the test if it never was.
            for (int i = 0; i < 150 && !led.RamLedSupported(); i++) Thread.Sleep(20);
            Assert.True(led.RamLedSupported());
            return led;
        }

        private static List<UleRamModuleInformation> Modules(string[] dimms)
        {
            // Reads only the first two fields, so the SPD byte field in the test strings goes into
            // the dump alone.
            return dimms.Select(d => d.Split('|')).Select(f => new UleRamModuleInformation(f[0], f[1])).ToList();
        }

        // the bytes streamed into register 0x20 after the last frame start (0x21) of a Corsair V2 module
        private static byte[] LastFrame(SimSmbDevice dev)
        {
            List<string> w;
            // Copies the write log while holding a lock on it, so the search below works on a
            // fixed snapshot.
            lock (dev.Writes) w = dev.Writes.ToList();
            // If no 0x21 write exists the index is -1, and Skip(0) reads from the start of the
            // log.
            int start = w.FindLastIndex(s => s.StartsWith("byte 0x21"));
            // Each write line ends in a four-character hex value such as "0x56". Convert.ToByte
            // with base 16 accepts the 0x prefix.
            return w.Skip(start + 1).TakeWhile(s => s.StartsWith("byte 0x20")).Select(s => Convert.ToByte(s.Substring(s.Length - 4), 16)).ToArray();
        }

        [Fact]
        public void It8295DimmKeepsItsColourOnPatternOnlyCallsAndTakesBrightnessAndOff()
        {
            Machine("Norrano|GP-ARS16G32|XC8=130 XC9=149 XCA=1 XCB=5", "Norrano|GP-ARS16G32|XC8=130 XC9=149 XCA=1 XCB=5");
            // Adds the DDR device whose 0x20 block the assertions below read.
            SimSmbDevice dimm = InvkSMBCtrl.AddDevice((byte)Peripheral_Device.DDR);
            dimm.Blocks[0x30] = new byte[] { 0, 1, 0, 5 };
            LedObject led = StartWithRam();

            led.esy_SetColor_v4(C);
            // Speed and brightness of -1 make this a pattern-only call. The block must still hold
            // the colour set just before.
            led.SetLedMode_v4(true, -1, -1, LedMode.BreathMode);
            // Byte 9 of the 0x20 block holds the mode, and bytes 12 to 14 hold the colour in blue,
            // green, red order.
            byte[] block = dimm.Blocks[0x20];
            Assert.Equal((byte)Peripheral_LedMode.Pulse, block[9]);
            Assert.Equal(new byte[] { 0x56, 0x34, 0x12 }, block.Skip(12).Take(3).ToArray());

            led.SetLedBrightNess_IT8295(4);
            // Brightness level 4 is written as 50. The Kingston test expects the same value at its
            // register 0xDD.
            Assert.Equal(50, dimm.Blocks[0x20][10]);
            led.SetLedMode_v4(true, -1, -1, LedMode.Off);
            Assert.Equal((byte)Peripheral_LedMode.Null, dimm.Blocks[0x20][9]);
        }

        [Fact]
        public void EneModuleRunsCycleAndBreathOnPatternOnlyCallsAndGoesDarkOnOff()
        {
            Machine("Team Group Inc|TF10D48G3200HC16C01", "Team Group Inc|TF10D48G3200HC16C01");
            // Marks ENE type 1 as present so a module of that type is found.
            EneNativeMethods.SupportedTypes.Add(1);
            LedObject led = StartWithRam();

            led.esy_SetColor_v4(C);
            // LastMode holds mode, red, green, blue, speed and brightness. Only the first four are
            // checked here.
            Assert.Equal(new[] { 1, 0x12, 0x34, 0x56 }, EneNativeMethods.LastMode.Take(4));
            // pattern-only calls (speed -1) run their effect threads on the stored speed level
            foreach (LedMode m in new[] { LedMode.AutoMode, LedMode.BreathMode })
            {
                led.SetLedMode_v4(true, -1, -1, m);
                // The first wait lets the effect thread start. A changed LastMode 100 ms later
                // shows it is still stepping.
                Thread.Sleep(600);
                int[] first = EneNativeMethods.LastMode;
                Thread.Sleep(100);
                Assert.NotEqual(first, EneNativeMethods.LastMode);
            }

            led.SetLedMode_v4(true, -1, -1, LedMode.Off);
            Thread.Sleep(100);
            // Off is sent as mode 1 with black colour, zero speed and zero brightness.
            Assert.Equal(new[] { 1, 0, 0, 0, 0, 0 }, EneNativeMethods.LastMode);
        }

        [Fact]
        public void BallistixModulesKeepTheirColourOnPatternOnlyCall()
        {
            Machine("Crucial Technology|BLS8G4D32AESBK", "Crucial Technology|BLS8G4D32AESBK");
            MODAPI.Module m = new MODAPI.Module { HasLeds = true };
            // A MODAPI module with LEDs is what the Ballistix path drives. The checks read its
            // fields after the pattern-only call.
            MODAPI.Motherboard.Instance.Modules.Add(m);
            LedObject led = StartWithRam();

            led.esy_SetColor_v4(C);
            led.SetLedMode_v4(true, -1, -1, LedMode.BreathMode);
            Assert.Equal(MODAPI.Leds.PatternMode.Manual, m.PatternMode);
            Assert.Equal(C.ToArgb(), m.Color.ToArgb());
            Assert.Equal(0x67, m.UserPattern);
            // The colour survives the breath call, together with the pattern and speed values the
            // library chose.
            Assert.Equal(2, m.Speed);
        }

        [Fact]
        public void PatriotModulesTakeEffectAndOffThroughMsio32()
        {
            Machine("Patriot Memory (PDP Systems)|PVS416G320C6K|X140=133 X141=2 X161=77 X162=73 X168=68");
            // Attaches one simulated Patriot module behind the MSIO32 driver.
            SimulatedBoard.PatriotSimAttach(1);
            LedObject led = StartWithRam();

            led.SetLedEffect_IT8295(LedMode.AutoMode, C.ToArgb(), 4, 9);
            Assert.Equal(8, PatriotSimMode());
            // The interval follows from speed: level 4 gives 180 - 20 × 4 = 100.
            Assert.Equal(180 - 20 * 4, PatriotSimInterval());
            led.SetLedEffect_IT8295(LedMode.StillMode, C.ToArgb(), 4, 9);
            Assert.Equal(7, PatriotSimMode());
            Assert.Equal(0x123456u, PatriotSimColor());
            led.SetLedMode_v4(true, -1, -1, LedMode.Off);
            // A pattern-only Off clears the colour at the driver to 0.
            Assert.Equal(0u, PatriotSimColor());
        }

        [Fact]
        public void PatriotModulesGoDarkOnTheOffEffect()
        {
            string dimm = "Patriot Memory (PDP Systems)|PVS416G320C6K|X140=133 X141=2 X161=77 X162=73 X168=68";
            Machine(dimm);
            SimulatedBoard.PatriotSimAttach(1);
            PeripheralDeviceManagement pdm = new PeripheralDeviceManagement();
            // The relative dump name resolves to the working-directory copy that WriteSpdDump
            // saved.
            pdm.RAM_LED_Object("", "SPD_Dump.XML", Modules(new[] { dimm }), UleMcuTypes.Mcu_IT8295, 0, UleMBIdentifyNumber.I_B360);

            pdm.SetLEDEffect2((int)UleLightingEffectModes.Still, C.ToArgb(), 4, 9);
            Assert.Equal(0x123456u, PatriotSimColor());
            // The Off effect is passed colour -1. The driver colour must still drop to 0, not keep
            // the earlier 0x123456.
            pdm.SetLEDEffect2((int)UleLightingEffectModes.Off, -1, 4, 9);

            Assert.Equal(0u, PatriotSimColor());
        }

        [Fact]
        public void EneModuleTakesAColourAndAPatternGivenTogether()
        {
            string[] dimms = { "Apacer Technology|AH4U16G32C28YNBAA-1" };
            Machine(dimms);
            EneNativeMethods.SupportedTypes.UnionWith(new[] { 7, 8 });
            PeripheralDeviceManagement pdm = new PeripheralDeviceManagement();
            pdm.RAM_LED_Object("", "SPD_Dump.XML", Modules(dimms), UleMcuTypes.Mcu_IT8295, 0, UleMBIdentifyNumber.I_B360);

            // Passes red, green and blue separately, with speed 3 and the Still mode, in one call.
            pdm.SetLEDEffect(0x12, 0x34, 0x56, 3, (int)UleLightingEffectModes.Still);

            // The brightness 50 is not passed in this call. LastMode shows it next to the colour
            // and speed.
            Assert.Equal(new[] { 1, 0x12, 0x34, 0x56, 3, 50 }, EneNativeMethods.LastMode);
        }

        [Fact]
        public void KingstonModulesTakeColourBrightnessAndCycleOverSMBus()
        {
            Machine("Kingston|KHX3200C16D4/8GX|X168=16", "Kingston|KHX3200C16D4/8GX|X168=16");
            // The Kingston module answers at SMBus address 0x4E. Its register array is checked
            // below.
            SimSmbDevice mcu = InvkSMBCtrl.AddDevice(0x4E);
            LedObject led = StartWithRam();

            led.esy_SetColor_v4(C);
            Assert.Equal(9, mcu.Registers[0xE4]);
            // Registers 0xEC to 0xEE take red, green and blue in that order.
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, mcu.Registers.Skip(0xEC).Take(3).ToArray());
            led.SetLedBrightNess_IT8295(4);
            Assert.Equal(50, mcu.Registers[0xDD]);
            // Returns 0 for the flash effect. The next Still call stops the timer the flash
            // starts, so it cannot write over the Auto checks below.
            Assert.Equal(0u, led.SetLedEffect_IT8295(LedMode.FlashMode, C.ToArgb(), 6, 9));   // board speed 6 of 0-9
            led.SetLedEffect_IT8295(LedMode.StillMode, C.ToArgb(), 6, 9);                      // ends the flash's resync timer
            led.SetLedMode_v4(true, -1, -1, LedMode.AutoMode);
            Assert.Equal(4, mcu.Registers[0xE3]);
            Assert.Equal(3, mcu.Registers[0xE1]);
        }

        [Fact]
        public void KingstonBlinkWithColourAndBrightnessMinusOneKeepsThem()
        {
            Machine("Kingston|KHX3200C16D4/8GX|X168=16");
            SimSmbDevice mcu = InvkSMBCtrl.AddDevice(0x4E);
            // Builds the Kingston object directly on the working-directory dump, bypassing
            // LedObject.
            LedLib2.RAMLed.KingstonRamLedObject ram = new LedLib2.RAMLed.KingstonRamLedObject("", DumpPaths[0],
                new List<RamModuleInfo> { new RamModuleInfo("Kingston", "KHX3200C16D4/8GX") }, McuOnMB.Mcu_Unknown, 0, false);

            // Snapshot of the write log under its lock, so the background blink thread cannot
            // change it during a read.
            Func<string[]> writes = () => { lock (mcu.Writes) return mcu.Writes.ToArray(); };

            // a breath at the default speed level (6)
            Assert.Equal(0u, ram.SetLedEffect(LedLib2.RAMLed.KingstonLedMode.Breath, 0x12, 0x34, 0x56, -1, -1));
            ram.SetLedEffect(LedLib2.RAMLed.KingstonLedMode.Static, 0x12, 0x34, 0x56, -1, -1);
            // Clearing the log after the Static call leaves only the blink's writes to inspect.
            lock (mcu.Writes) mcu.Writes.Clear();
            // The -1 values ask the blink to reuse the colour and level already stored.
            ram.SetLedEffect(LedLib2.RAMLed.KingstonLedMode.Blink, -1, -1, -1, -1, 2);
            // Waits up to 100 × 20 ms, about 2 s, for the blink thread's first brightness write.
            for (int i = 0; i < 100 && !writes().Any(w => w.Contains("0xDD <-")); i++) Thread.Sleep(20);
            string[] first = writes();
            ram.SetLedEffect(LedLib2.RAMLed.KingstonLedMode.Static, -1, -1, -1, -1, -1);   // ends the blink thread
            // the blink's first lit step: the kept colour and the kept level 9 (register value 100)
            Assert.Equal(new[] { "0x12", "0x34", "0x56", "0x64" }, new[] { "0xEC", "0xED", "0xEE", "0xDD" }
                .Select(r => first.First(w => w.Contains(r + " <-")).Split(' ').Last()).ToArray());
        }

        [Fact]
        public void CorsairModulesTakeColourStillPatternAndBrightness()
        {
            Machine("Corsair|CMR16GX4M2C3000C15", "Corsair|CMR16GX4M2C3000C15");
            // Two Corsair modules at 0xB0 and 0xB2. Each must receive the same settings.
            SimSmbDevice[] dimms = { InvkSMBCtrl.AddDevice(0xB0), InvkSMBCtrl.AddDevice(0xB2) };
            LedObject led = StartWithRam();

            led.esy_SetColor_v4(C);
            led.SetLedMode_v4(true, -1, -1, LedMode.StillMode);
            led.SetLedBrightNess_IT8295(4);
            foreach (SimSmbDevice d in dimms)
            {
                // Six registers from 0xB0 hold the colour twice over, red, green, blue each time.
                Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x12, 0x34, 0x56 }, d.Registers.Skip(0xB0).Take(6).ToArray());
                Assert.Equal(0, d.Registers[0xA6]);   // CorsairLedMode.Static
                // On Corsair, brightness level 4 becomes 5, not the 50 seen on Kingston and
                // IT8295.
                Assert.Equal(5, d.Registers[0xA9]);
            }
        }

        [Fact]
        public void CorsairV2ModulesCycleWithTheColourKept()
        {
            Machine("Corsair|CMW16GX4M2C3200C16");
            SimSmbDevice dimm = InvkSMBCtrl.AddDevice(0xB0);
            // Register 0x44 is set before LedObject starts, so detection can read it.
            dimm.Registers[0x44] = 2;
            LedObject led = StartWithRam();

            led.esy_SetColor_v4(C);
            // LastFrame holds the bytes of the most recent frame. The colour sits at positions 4
            // to 6 after the first four bytes.
            Assert.Equal(new byte[] { 0x10, 0, 1, 0, 0x12, 0x34, 0x56 }, LastFrame(dimm).Take(7).ToArray());
            led.SetLedMode_v4(true, -1, -1, LedMode.AutoMode);
            // After the cycle pattern the first four bytes change, but the colour at 4 to 6 is
            // kept.
            Assert.Equal(new byte[] { 8, 1, 0, 1, 0x12, 0x34, 0x56 }, LastFrame(dimm).Take(7).ToArray());
        }

        [Fact]
        public void GalaxModulesTakeColourCycleAndOffThroughTheGalaxDriver()
        {
            Machine("Galaxy Microsystems|GALAX-HOF-8G|X140=136 X141=146 X161=77 X162=73 X168=69");
            SimulatedBoard.GalaxSimAttach(1);
            LedObject led = StartWithRam();

            led.esy_SetColor_v4(C);
            Assert.Equal(1, GalaxSimMode());
            Assert.Equal(0xFF123456u, GalaxSimColor());
            led.SetLedMode_v4(true, -1, -1, LedMode.AutoMode);
            // 100 ms lets the cycle start. A different colour 300 ms later shows it keeps moving.
            Thread.Sleep(100);
            uint first = GalaxSimColor();
            Thread.Sleep(300);
            Assert.NotEqual(first, GalaxSimColor());           // the colours cycle
            led.SetLedMode_v4(true, -1, -1, LedMode.Off);
            Assert.Equal(0, GalaxSimMode());
        }

        [Fact]
        public void EneSsdFollowsTheBoardEffect()
        {
            // No modules, so no dump is written. The 0x80 ENE device is the only RAM-side device.
            Machine();
            EneNativeMethods.SupportedTypes.Add(0x80);
            LedObject led = new LedObject();
            // Re-sends the effect every 20 ms, up to 150 times, until the ENE device has been
            // found and has taken a mode.
            for (int i = 0; i < 150 && EneNativeMethods.LastMode == null; i++)
            {
                Thread.Sleep(20);
                led.SetLedEffect_IT8295(LedMode.AutoMode, C.ToArgb(), 4, 9);
            }
            // EneLedMode.Auto with the caller's colour, speed and brightness
            Assert.Equal(new[] { 4, 0x12, 0x34, 0x56, 4, 9 }, EneNativeMethods.LastMode);
        }

        // SPD detection: the manufacturer picks the vendor, the part number or SPD bytes confirm it
        [Theory]
        [InlineData(UleDeviceVendor.Corsair, "Corsair|CMR16GX4M2C3000C15")]
        [InlineData(UleDeviceVendor.CorsairV2, "Corsair|CMW16GX4M2C3200C16")]
        [InlineData(UleDeviceVendor.Unknown, "Corsair|CMK16GX4M2B3200C16")]
        [InlineData(UleDeviceVendor.Kingston, "Kingston|KHX3200C16D4/8GX|X168=16")]
        [InlineData(UleDeviceVendor.Unknown, "Kingston|KHX3200C16D4/8GX|X168=0")]
        [InlineData(UleDeviceVendor.Seltevia, "Norrano|GP-ARS16G32|XC8=130 XC9=149 XCA=1 XCB=5")]
        [InlineData(UleDeviceVendor.SelteviaV2, "Norrano|GP-ARS16G32|XC8=130 XC9=50 XCA=2 XCB=8")]
        [InlineData(UleDeviceVendor.ENE, "Apacer Technology|AH4U16G32C28YNBAA-1")]
        [InlineData(UleDeviceVendor.ENE, "0|Anacomda ET")]
        [InlineData(UleDeviceVendor.Unknown, "Acme|X1")]
        [InlineData(UleDeviceVendor.Unknown, "Kingston|KHX3200C16D4/8GX|X168=16", "Corsair|CMR16GX4M2C3000C15")]
        public void SpdDumpPicksTheVendor(UleDeviceVendor expected, params string[] dimms)
        {
            Machine(dimms);
            // Types 7 and 8 make the ENE-backed modules in the data present. Other vendors ignore
            // them.
            EneNativeMethods.SupportedTypes.UnionWith(new[] { 7, 8 });
            PeripheralDeviceManagement pdm = new PeripheralDeviceManagement();
            pdm.RAM_LED_Object("", "SPD_Dump.XML", Modules(dimms), UleMcuTypes.Mcu_IT8295, 0, UleMBIdentifyNumber.I_B360);

            Assert.Equal(expected, pdm.Manufacturer);
            // IsSupported must be true exactly when a vendor was picked. The mixed Kingston and
            // Corsair pair expects Unknown.
            Assert.Equal(expected != UleDeviceVendor.Unknown, pdm.IsSupported);
        }

        [Fact]
        public void WithoutSpdDumpNoModuleIsSupported()
        {
            // With no modules given, Machine leaves no dump, so each part below is checked without
            // SPD data.
            Machine();
            EneNativeMethods.SupportedTypes.Add(7);
            foreach (string dimm in new[] { "Kingston|KHX3200C16D4/8GX", "Apacer Technology|AH4U16G32C28YNBAA-1", "Norrano|GP-ARS16G32" })
            {
                PeripheralDeviceManagement pdm = new PeripheralDeviceManagement();
                pdm.RAM_LED_Object("", "SPD_Dump.XML", Modules(new[] { dimm }), UleMcuTypes.Mcu_IT8295, 0, UleMBIdentifyNumber.I_B360);
                // The module string is passed as the assert message, so a failure names the
                // module.
                Assert.False(pdm.IsSupported, dimm);
            }
        }

        [Fact]
        public void EneAutoHueWrapsPastFullTurns()
        {
            HSLObject hsl = new HSLObject();
            hsl.Init_Obj(0, 9, 7);
            Color c = Color.Empty;
            // The loop makes 104 calls, so the last colour is 103 steps past the first, as the
            // comment counts.
            for (int i = 0; i <= 103; i++) c = hsl.GetColor();   // 103 steps of 7 degrees: 721 = 1 degree
            hsl.Init_Obj(1, 9, 7);
            Assert.Equal(hsl.GetColor(), c);
        }

        [Fact]
        public void HslBluePatchRisesAndFallsTheSameEachTurn()
        {
            HSLObject hsl = new HSLObject();
            hsl.Init_Obj(0, 9, 1);
            // One call per degree at step 1 makes 360 calls, one full turn.
            Func<Color[]> turn = () => Enumerable.Range(0, 360).Select(i => hsl.GetColor(true)).ToArray();
            Color[] first = turn();
            // Sixty more turns must repeat the first turn colour for colour.
            for (int i = 0; i < 60; i++) Assert.Equal(first, turn());
        }
    }
}
