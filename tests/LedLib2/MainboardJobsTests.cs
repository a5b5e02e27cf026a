/*
 * Drives LedObject, and the MCU classes it uses, on a simulated board, then checks what each
 * controller received: IT7236 registers and page-1 colour tables, IT8295 command blocks and its
 * apply word, IT8297 HID reports, the BIOS store, the beat GPIO and the GPIO strip controller.
 * Tests set the board ids and add the controllers before constructing LedObject, so the object is
 * built on a board that already has them. The Collection attribute puts every test here in one
 * xUnit collection, whose tests xUnit runs one at a time; InvkSMBCtrl and the other simulated
 * devices keep their state in static members. Reflection helpers reach private fields, timers and
 * tick handlers, so a timer-driven mode can be checked with one direct call. Some tests change
 * other static values and restore them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using LedLib2;
using LedLib2.condition;
using LedLib2.H2Ram;
using LedLib2.IT8295;
using LedLib2.IT8297;
using LedLib2.LED_V4;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock;
using Norrano.Engine.EasyTune.Overclock;
using Norrano.Engine.EnvironmentControl.HardwareMonitor;
using Norrano.Engine.ServiceProcess;
using Norrano.EnvironmentControl.Common.HardwareMonitor;
using Xunit;

namespace LedLib2.Tests
{
    // The mainboard LED jobs of LedObject on the simulated board: IT7236 and IT8295 over SMBus,
    // IT8297 over USB HID, the BIOS store, the beat light and the condition modes.
    [Collection("SimulatedBoard")]
    public class MainboardJobsTests
    {
        #region boards
        /// <summary>
        /// The SIV pid goes into the top four bits of SIVId, and LEDId is passed whole. The engine
        /// service is marked installed here. The one test that needs it missing sets Installed to
        /// false after calling Board, because Board would otherwise put it back.
        /// </summary>
        private static void Board(MBIdentify mb, uint sivPid, uint ledId)
        {
            SimulatedBoard.Empty();
            InvkSMBCtrl.MBId = (uint)mb;
            // Worked: pid 2 gives 2 << 28 = 0x20000000.
            InvkSMBCtrl.SIVId = sivPid << 28;
            // The helpers build LEDId as function type << 20 | mode bits. For example, 5u << 20 |
            // 0x3F gives 0x0050003F for the IT7236 board.
            InvkSMBCtrl.LEDId = ledId;
            EasyTuneEngineServiceAsynchronizeManagement.Installed = true;
        }

        // siv pid 1, function type 5: one IT7236 at 0x50 with one pin header; low id bits = modes
        private static LedObject IT7236(out SimSmbDevice mcu)
        {
            Board(MBIdentify.I_B360, 1, 5u << 20 | 0x3F);
            // AddIT7236 gives the slave page register 0xF0, so colour tables written while page 1
            // is selected land in mcu.Pages[1]. It also drops the request bits (register 0x02 bit
            // 1, registers 0x00 and 0x10 bit 7) from every page-0 write, so the asserts read the
            // registers without them.
            mcu = InvkSMBCtrl.AddIT7236(0x50);
            return new LedObject();
        }

        // siv pid 2, function type 1: the IT8295 at 0xD0; firmware 2.2.1 gives 9 divisions (sent
        // as 10) and the LED array
        private static LedObject IT8295(out SimSmbDevice mcu)
        {
            Board(MBIdentify.I_B360, 2, 1u << 20 | 0x7F);
            mcu = InvkSMBCtrl.AddDevice(0xD0);
            // Block command 0x30 holds the four bytes that a block read of it returns. Without
            // this entry, IT8295_Block_RW answers that read with ERROR_INVALID_OPERATION.
            mcu.Blocks[0x30] = new byte[] { 0x00, 0x02, 0x02, 0x01 };
            return new LedObject();
        }

        // siv pid 4, function type 7 on Z390: the IT8297 motherboard controller over HID
        private static LedObject IT8297(out SimHidDevice dev, uint chipId = 0x8297)
        {
            Board(MBIdentify.I_Z390, 4, 7u << 20 | 0x1FF);
            dev = InvkGHidApi.Attach(SimHidDevice.IT8297(McuOnDevice.Motherboard, 0x00020001, chipId, 0, 0x00010200));
            return new LedObject();
        }

        // the 16 bytes of one IT8295 division: two divisions per block from command 0x20
        private static byte[] Div8295(SimSmbDevice mcu, int div)
        {
            // Worked: division 5 reads block 0x20 + 5 / 2 * 2 = 0x24 and skips 5 % 2 * 16 = 16
            // bytes, so it takes that block's second half. Division 9 is the second half of block
            // 0x28. Indexing Blocks throws KeyNotFoundException if the block was never written.
            return mcu.Blocks[(byte)(0x20 + div / 2 * 2)].Skip(div % 2 * 16).Take(16).ToArray();
        }

        // the colour of the last IT8297 effect (division 0 report, B G R at 14..16) as 0xRRGGBB
        private static int Colour8297(SimHidDevice dev)
        {
            byte[] r = dev.Reports[0x20];
            // Worked: a colour of 0x123456 is reported as r[14] = 0x56, r[15] = 0x34 and r[16] =
            // 0x12, and the shifts put it back together as 0x123456.
            return r[16] << 16 | r[15] << 8 | r[14];
        }

        private static object Call(object o, string method, params object[] args)
        {
            // GetMethod returns null when no non-public instance method has that name, so a
            // renamed handler fails here with NullReferenceException rather than as an assert.
            // Tick handlers are called with null as sender and EventArgs.Empty.
            return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        private static object Field(object o, string name)
        {
            // The same lookup for private instance fields, used to take LedObject's inner
            // controllers and timers. A missing field gives NullReferenceException.
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }
        #endregion

        #region IT7236
        [Fact]
        public void IT7236StillColourIsWrittenToTheColourTableAndStarted()
        {
            SimSmbDevice mcu;
            LedObject led = IT7236(out mcu);

            // true with -1, -1 addresses every division. Compare the division test's false, 0, 1
            // call, after which only division 1 shows the mode.
            Assert.True(led.SetLedMode_v4(true, -1, -1, LedMode.StillMode));
            Assert.Equal(0, led.esy_SetColor_v4(Color.FromArgb(0x12, 0x34, 0x56)));
            led.ApplyAll_v4();

            Assert.True(led.bUseIT7236);
            // page 1: R G B time of division 0, then of division 1 at 8
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 1, 0, 0, 0, 0, 0x12, 0x34, 0x56, 1 }, mcu.Pages[1].Take(12).ToArray());
            // Both LEDxFE1R registers (0x03 for division 0, 0x13 for division 1) hold 0x10, the
            // colour bit alone: still mode adds no effect bit.
            Assert.Equal(new byte[] { 0x10, 0x10 }, new[] { mcu.Registers[0x03], mcu.Registers[0x13] });
            // Register 0x02 self-clears under mask 0x02, so a write of 0x0B would read back as
            // 0x09. The assert therefore sees only the bits that stay set.
            Assert.Equal(0x09, mcu.Registers[0x02]);    // all start
        }

        // LEDxFE1R of both divisions: 0x10 colour, 1 breath, 2 flash, 4 blending, 8 sync (division 0)
        [Theory]
        [InlineData(LedMode.BreathMode, 0x19, 0x11)]
        [InlineData(LedMode.FlashMode, 0x1A, 0x12)]
        [InlineData(LedMode.AutoMode, 0x1C, 0x14)]
        public void IT7236ModesSetTheEffectBitsOfBothDivisions(LedMode mode, byte fe1r0, byte fe1r1)
        {
            SimSmbDevice mcu;
            LedObject led = IT7236(out mcu);

            Assert.True(led.SetLedMode_v4(true, -1, -1, mode));

            // Worked for breath: division 0 gets 0x10 colour | 0x08 sync | 0x01 breath = 0x19, and
            // division 1 gets the same without sync, 0x11. Flash and auto replace 0x01 with 0x02
            // and 0x04.
            Assert.Equal(new[] { fe1r0, fe1r1 }, new[] { mcu.Registers[0x03], mcu.Registers[0x13] });
        }

        [Fact]
        public void IT7236DivisionJobsReachOnlyTheirDivision()
        {
            SimSmbDevice mcu;
            LedObject led = IT7236(out mcu);

            Assert.True(led.SetLedMode_v4(false, 0, 1, LedMode.BeatMode));
            led.ApplyDivs_v4();
            Assert.Equal(0u, led.SetDivColor(1, Color.FromArgb(7, 8, 9)));
            Assert.Equal(0u, led.SetDivColor(2, Color.Red));    // past the MCUs: the graphics card, none here
            led.WhiteLightSwitch(1, true);
            // The register is read between the jobs, so both the start value (0x01) and the value
            // TurnOffAll leaves (0x04) can be checked.
            byte running = mcu.Registers[0x02];
            led.TurnOffAll();

            // With 0 in 0x01 and 2 in 0x11, only division 1 took beat mode.
            Assert.Equal(new byte[] { 0, 2 }, new[] { mcu.Registers[0x01], mcu.Registers[0x11] });   // beat on division 1
            Assert.Equal(new byte[] { 0x01, 0x04 }, new[] { running, mcu.Registers[0x02] });       // started, then off
            // Division 0's colour slot at page-1 offset 0 stays 0, while division 1's slot at
            // offset 8 gets 7, 8, 9 from SetDivColor(1).
            Assert.Equal(new byte[] { 0, 0, 0, 7, 8, 9 }, mcu.Pages[1].Take(3).Concat(mcu.Pages[1].Skip(8).Take(3)).ToArray());
            // The white LED bit 0x80 of register 0x03 is still set after TurnOffAll.
            Assert.Equal(0x80, mcu.Registers[0x03] & 0x80);                                         // white LED
        }

        [Fact]
        public void IT7236CustomMixFillsTheBlendingPatternOfTheDivision()
        {
            SimSmbDevice mcu;
            LedObject led = IT7236(out mcu);
            List<Color_Sceenes_class> scenes = new List<Color_Sceenes_class>
            {
                new Color_Sceenes_class { Color = 0xFF102030 },
                new Color_Sceenes_class { Color = 0xFF403010 },
            };

            led.SetLedCustomMix(0, 1, scenes, 9);

            // division 1 starts at the first colour and blends R +0x30, G +0x10, B -0x20 over 9 * 3
            Assert.Equal(new byte[] { 0x10, 0x20, 0x30 }, mcu.Pages[1].Skip(8).Take(3).ToArray());
            // Worked from the two scenes: 0xFF102030 gives R 0x10, G 0x20, B 0x30, and 0xFF403010
            // gives 0x40, 0x30, 0x10, so the changes are +0x30, +0x10 and -0x20. The pattern at
            // page-1 offset 0x48 holds 1, 1, 2 (the 2 where the change falls), then the magnitudes
            // 0x30, 0x10, 0x20, then 0 and 27 = 9 × 3. The alpha byte 0xFF appears nowhere.
            Assert.Equal(new byte[] { 1, 1, 2, 0x30, 0x10, 0x20, 0, 27 }, mcu.Pages[1].Skip(0x48).Take(8).ToArray());
            Assert.Equal(0x12, mcu.Registers[0x14]);
            Assert.Equal(0x34, mcu.Registers[0x13]);
            // 0x01 is the start value the division test also reads right after its jobs.
            Assert.Equal(0x01, mcu.Registers[0x02]);
        }

        // level 0..3 is written inverted to DATA0; a level past 3 is refused and writes nothing
        [Theory]
        [InlineData(0, 3)]
        [InlineData(4, 0xEE)]
        public void IT7236BrightnessIsWrittenInvertedAndTheMcuRestarted(int level, byte data0)
        {
            SimSmbDevice mcu;
            LedObject led = IT7236(out mcu);
            // 0xEE is preset so that a refused level, which leaves DATA0 alone, can be told apart
            // from a written 0.
            mcu.Registers[0x05] = 0xEE;

            // The call returns 0 even for level 4; only the registers show the refusal.
            Assert.Equal(0u, led.SetLedBrightness(level));

            // Level 0 is written as 3 - 0 = 3, so level 3 would write 0.
            Assert.Equal(data0, mcu.Registers[0x05]);
            // A refused level does not restart the MCU either: register 0x02 stays 0 instead of
            // 0x09.
            Assert.Equal(level <= 3 ? 0x09 : 0x00, mcu.Registers[0x02]);
        }

        [Fact]
        public void IT7236SpeedWritesTheBreathAndFlashTimingOfTheLevel()
        {
            SimSmbDevice mcu;
            LedObject led = IT7236(out mcu);
            // MCU.BreathSpeed and MCU.FlashSpeed are static tables shared by every test. They are
            // filled only here, and they are put back in finally together with MCU.m_LedSpeed,
            // even if the setter throws.
            MCU.BreathSpeed = new[] { 120, 240, 480 };
            MCU.FlashSpeed = new[] { 4096, 8192, 16384 };
            try
            {
                led.LedSpeed = LED_SPEED.Slow;
            }
            finally
            {
                MCU.BreathSpeed = new int[3];
                MCU.FlashSpeed = new int[3];
                MCU.m_LedSpeed = LED_SPEED.Normal;
            }

            // Slow takes the third entry of each table: 480 = 0x01E0 and 16384 = 0x4000. Each is
            // written high byte first, into 0x06, 0x07 and 0x08, 0x09 for division 0, and into
            // 0x16..0x19 for division 1.
            Assert.Equal(new byte[] { 0x01, 0xE0, 0x40, 0x00 }, new[] { mcu.Registers[0x06], mcu.Registers[0x07], mcu.Registers[0x08], mcu.Registers[0x09] });
            Assert.Equal(new byte[] { 0x01, 0xE0, 0x40, 0x00 }, new[] { mcu.Registers[0x16], mcu.Registers[0x17], mcu.Registers[0x18], mcu.Registers[0x19] });
            Assert.Equal(0x09, mcu.Registers[0x02]);
        }

        [Fact]
        public void IT7236CalibrationSetsThePinOrderOfTheDivision()
        {
            SimSmbDevice mcu;
            LedObject led = IT7236(out mcu);

            led.RGB_Calibration_Step_1(1);
            // Step 1 lights division 1's slot (page-1 offset 8) with red 0xFF. The slot is read
            // now, before later steps overwrite it.
            byte red = mcu.Pages[1][0x08];
            led.GetStep1Value(2);               // red showed on pin 2: R = default G pin (1)
            led.RGB_Calibration_Step_2();
            led.GetStep2Value(1);               // green on pin 1: G = default R pin (0)
            led.RGB_Calibration_Step_3();
            led.GetStep3Value(3);               // blue on pin 3: B = default B pin (2)
            led.RGB_Calibration_Step_4();
            // Register 0x03 is read after step 4 so the white LED bit can be checked before
            // Calibration_Finish.
            byte white = mcu.Registers[0x03];
            led.Calibration_Finish(true);

            Assert.Equal(0xFF, red);
            Assert.Equal(new byte[] { 0, 0, 0xFF }, mcu.Pages[1].Skip(8).Take(3).ToArray());
            Assert.Equal(0x80, white & 0x80);
            // Worked: R took pin 1 and G took pin 0, so 0x1C = 0 << 4 | 1 = 0x01. B took pin 2, so
            // 0x1D = 0x02.
            Assert.Equal(new byte[] { 0x01, 0x02 }, new[] { mcu.Registers[0x1C], mcu.Registers[0x1D] });   // G << 4 | R, B
            // 0x04 in register 0x02 is the value TurnOffAll leaves in the division test.
            Assert.Equal(0x04, mcu.Registers[0x02]);
        }
        #endregion

        #region mono-colour board (GPIO strip)
        [Fact]
        public void MonoBoardStripFollowsTheCalibratedPinOrder()
        {
            // Function type 2 with mode bits 0x03, and no IT7236 is added: the strip is reached
            // through MncLedCtrl.
            Board(MBIdentify.I_B360, 1, 2u << 20 | 0x03);
            LedObject led = new LedObject();
            // Last() takes the newest controller in the static MncLedCtrl.Instances list, which is
            // shared across tests.
            monocled.MncLedCtrl gpio = monocled.MncLedCtrl.Instances.Last();

            Assert.Equal(0u, led.SetRGBStrip(1, 0, 5));
            // GPIO_Ctrl replaces Gpio with a new array on each call, so this reference keeps the
            // state from before calibration.
            int[] plain = gpio.Gpio;
            led.RGB_Calibration_Step_1(0);
            led.GetStep1Value(2);               // pin 0 showed green
            led.RGB_Calibration_Step_2();
            led.GetStep2Value(3);               // pin 1 blue
            led.RGB_Calibration_Step_3();
            led.GetStep3Value(1);               // pin 2 red
            led.Calibration_Finish(false);
            led.SetRGBStrip(1, 0, 0);

            // Before calibration, the SetRGBStrip call with 5 set pins 0 and 2.
            Assert.Equal(new[] { 1, 0, 1 }, plain);
            Assert.Equal(new[] { 0, 0, 1 }, gpio.Gpio);         // red now drives pin 2
        }
        #endregion

        #region IT8295
        // division bytes: mode, max brightness, colour B G R, time bases, control value
        [Theory]
        [InlineData(LedMode.StillMode, 3, 4, 4, 50, 0, 0, 0, 0)]
        [InlineData(LedMode.StillMode, 3, 12, 4, 100, 0, 0, 0, 0)]          // brightness past 9: 9
        [InlineData(LedMode.BreathMode, 3, 4, 1, 90, 1000, 1000, 0, 0)]     // pulse peaks at 90
        [InlineData(LedMode.FlashMode, 3, 4, 5, 50, 100, 200, 1800, 1)]
        [InlineData(LedMode.FlashMode, -7, 4, 5, 50, 60, 90, 240, 1)]       // speed out of range: 9
        [InlineData(LedMode.DFlashMode, 3, 4, 5, 50, 100, 200, 2000, 2)]
        [InlineData(LedMode.AutoMode, 0, 4, 3, 100, 2400, 0, 0, 7)]
        public void IT8295EffectsWriteEveryDivision(LedMode mode, int speed, int bright, byte modeSel, byte maxBri, int t0, int t1, int t2, byte ctrl)
        {
            SimSmbDevice mcu;
            LedObject led = IT8295(out mcu);

            // Below, colour 0x123456 appears as B G R 0x56, 0x34, 0x12 in bytes 4..6 of each
            // division. Byte 1 is the mode selector and byte 2 the maximum brightness: for example
            // 50 at brightness 4, and 100 at 12.
            Assert.Equal(0u, led.SetLedEffect_IT8295(mode, 0x123456, speed, bright));

            // Ten divisions are checked, two per block, in blocks 0x20 to 0x28.
            for (int div = 0; div < 10; div++)
            {
                byte[] d = Div8295(mcu, div);
                Assert.Equal(new byte[] { modeSel, maxBri, 0, 0x56, 0x34, 0x12, 0 }, d.Skip(1).Take(7).ToArray());
                // The three time bases are little-endian 16-bit values at bytes 8, 10 and 12. For
                // example, flash at speed 3 gives 100, 200 and 1800.
                Assert.Equal(new[] { t0, t1, t2 }, new int[] { BitConverter.ToUInt16(d, 8), BitConverter.ToUInt16(d, 10), BitConverter.ToUInt16(d, 12) });
                Assert.Equal(ctrl, d[14]);
            }
            // The apply word is little-endian in registers 0x17 (low) and 0x18 (high). 0x01FF sets
            // bits 0 to 8, one bit for each of nine divisions.
            Assert.Equal(0x01FF, mcu.Registers[0x17] | mcu.Registers[0x18] << 8);
        }

        [Fact]
        public void IT8295AllWaveSpeedPastNineFallsBackToNine()
        {
            Board(MBIdentify.I_B360, 2, 1u << 20 | 0x7F);
            SimSmbDevice mcu = InvkSMBCtrl.AddDevice(0xD0);
            // This block replaces the firmware bytes the IT8295 helper sets, which is why this
            // board is built by hand.
            mcu.Blocks[0x30] = new byte[] { 0x00, 0x03, 0x01, 0x00 };     // firmware 3.1: all-wave
            try
            {
                Assert.Equal(0u, new LedObject().SetLedEffect_IT8295(LedMode.WaveMode, 0x123456, 12, 4));
            }
            finally
            {
                // MCU_8295.bNeedPatchFlash is a static flag. It is cleared in finally whatever
                // this board left in it, so later tests start with it false.
                MCU_8295.bNeedPatchFlash = false;
            }

            // Speed 12 is past nine and falls back to level 9, whose first time base is 30 in
            // every one of the ten divisions.
            Assert.All(Enumerable.Range(0, 10), d => Assert.Equal(30, BitConverter.ToUInt16(Div8295(mcu, d), 8)));
        }

        // the divisions lit in the last frame applied (5 blocks, then the apply word)
        private static byte[][] LastFrame8295(SimSmbDevice mcu)
        {
            List<string> w;
            // The log is copied under the same lock SimSmbDevice.Log takes, because an effect task
            // may add entries from another thread.
            lock (mcu.Writes) { w = mcu.Writes.ToList(); }
            // The last word write to 0x17 is the apply word. The five block writes just before it
            // are taken as the frame it applied.
            int k = w.FindLastIndex(x => x.StartsWith("word 0x17"));
            // A log entry reads "block 0x20 <- " followed by BitConverter.ToString output. The
            // prefix is 14 characters, so splitting the rest on '-' and parsing each pair as hex
            // gives back the bytes: 5 × 32 = 160 in all.
            byte[] frame = w.Skip(k - 5).Take(5).SelectMany(x => x.Substring(14).Split('-').Select(h => Convert.ToByte(h, 16))).ToArray();
            // The 160 bytes are cut into ten 16-byte divisions, and only those with a non-zero
            // colour byte at 4, 5 or 6 are kept.
            return Enumerable.Range(0, frame.Length / 16).Select(d => frame.Skip(d * 16).Take(16).ToArray()).Where(d => (d[4] | d[5] | d[6]) != 0).ToArray();
        }

        [Fact]
        public void IT8295RandomLightsOneDivisionAtATimeOnceTheSpdIsRead()
        {
            SimSmbDevice mcu;
            LedObject led = IT8295(out mcu);

            Assert.Equal(0u, led.SetLedEffect_IT8295(LedMode.RandomMode, -1, -1, -1));
            // Polls every 10 ms for up to 300 rounds, about 3 s, until an applied frame has a lit
            // division.
            for (int i = 0; i < 300 && LastFrame8295(mcu).Length == 0; i++) System.Threading.Thread.Sleep(10);
            byte[][] lit = LastFrame8295(mcu);
            led.esy_SetColor_v4(Color.Black);      // stops the random task

            Assert.Single(lit);
            // Byte 2 of the one lit division is its maximum brightness, 100.
            Assert.Equal(100, lit[0][2]);
        }

        [Fact]
        public void IT8295LeaveUnchangedKeepsColourAndTimingAndSpeedRetimesThePulse()
        {
            SimSmbDevice mcu;
            LedObject led = IT8295(out mcu);

            led.SetLedEffect_IT8295(LedMode.BreathMode, 0x123456, 3, 4);
            // All -1 arguments keep colour, speed and brightness from the first call. Division 4
            // is read before SetSpeed changes it.
            led.SetLedEffect_IT8295(LedMode.BreathMode, -1, -1, -1);
            byte[] kept = Div8295(mcu, 4);
            Assert.Equal(0u, led.SetSpeed(0));

            Assert.Equal(new byte[] { 0x56, 0x34, 0x12 }, kept.Skip(4).Take(3).ToArray());
            // 1000 is the breath time base at speed 3, as in the effects theory. SetSpeed(0)
            // rewrites it to 1600.
            Assert.Equal(new[] { 1000, 1600 }, new int[] { BitConverter.ToUInt16(kept, 8), BitConverter.ToUInt16(Div8295(mcu, 4), 8) });
        }

        [Fact]
        public void IT8295BrightnessColourAndWhiteLightKeepTheOtherFields()
        {
            SimSmbDevice mcu;
            LedObject led = IT8295(out mcu);
            led.SetLedEffect_IT8295(LedMode.StillMode, 0x123456, 3, 9);

            Assert.Equal(0u, led.SetLedBrightNess_IT8295(2));
            Assert.Equal(0, led.esy_SetColor_v4(Color.FromArgb(1, 2, 3)));
            led.WhiteLightSwitch(3, true);
            // The write count is taken so the refused brightness call can be shown to add no log
            // entry.
            int writes = mcu.Writes.Count;
            led.SetLedBrightNess_IT8295(10);    // past 9: refused, nothing written

            Assert.Equal(writes, mcu.Writes.Count);
            byte[] div3 = Div8295(mcu, 3);
            // Division 3, bytes 1..7: still selector 4, brightness 30 from level 2, 0, the colour
            // 1, 2, 3 as B G R 3, 2, 1, and 0xFF in byte 7 from the white light switch.
            Assert.Equal(new byte[] { 4, 30, 0, 3, 2, 1, 0xFF }, div3.Skip(1).Take(7).ToArray());
            Assert.Equal(0, Div8295(mcu, 2)[7]);
            // 0x0008 has only bit 3 set: the last apply, made by WhiteLightSwitch(3), reached
            // division 3 alone.
            Assert.Equal(0x0008, mcu.Registers[0x17] | mcu.Registers[0x18] << 8);     // apply division 3 only
        }

        [Fact]
        public void IT8295ControllerCommandsReachTheirRegisters()
        {
            SimSmbDevice mcu;
            LedObject led = IT8295(out mcu);
            // 0xEE is preset so the assert can show that one of the commands wrote 0 to register
            // 0x36.
            mcu.Registers[0x36] = 0xEE;

            Assert.Equal(0u, led.Reset_IT8295());
            Assert.Equal(0u, led.SaveSettingToMcu());
            Assert.Equal(0u, led.Disable_DLED_Strip(true));
            Assert.Equal(0u, led.SetLedArray(LedArrayMode.Still, ArrayPattern.Pattern2, Color.Red, Color.Blue, 0));

            Assert.Equal(new[] { "byte 0x1D <- 0x00", "byte 0x1E <- 0x00" }, mcu.Writes.Take(2));
            Assert.Equal(0, mcu.Registers[0x36]);
            Assert.Equal(new byte[] { 0xFF, 0, 0 }, new[] { Div8295(mcu, 6)[6], Div8295(mcu, 7)[6], Div8295(mcu, 8)[6] });   // strips 7, 8 dark
            // Colours go as B G R: Color.Red is 0, 0, 0xFF in block 0x33, Color.Blue is 0xFF, 0, 0
            // in block 0x34, each padded to four bytes. Register 0x35 takes 2 for Pattern2.
            Assert.Equal(new byte[] { 0, 0, 0xFF, 0 }, mcu.Blocks[0x33]);
            Assert.Equal(new byte[] { 0xFF, 0, 0, 0 }, mcu.Blocks[0x34]);
            Assert.Equal(2, mcu.Registers[0x35]);
            Assert.Equal(1, InvkSMBCtrl.BeatGpio);
        }

        [Fact]
        public void IT8295CalibrationWritesThePinTable()
        {
            SimSmbDevice mcu;
            LedObject led = IT8295(out mcu);

            led.RGB_Calibration_Step_1(5);
            // Division 5 is copied right after step 1, before later steps overwrite it.
            byte[] red = Div8295(mcu, 5);
            led.GetStep1Value(2);
            led.RGB_Calibration_Step_2();
            led.GetStep2Value(1);
            led.RGB_Calibration_Step_3();
            led.GetStep3Value(3);
            led.RGB_Calibration_Step_4();
            led.Calibration_Finish(true);

            // Byte 1 (selector 4, as for still) and bytes 4..7: red as B G R 0, 0, 0xFF, with
            // white 0.
            Assert.Equal(new byte[] { 4, 0, 0, 0xFF, 0 }, red.Skip(1).Take(1).Concat(red.Skip(4).Take(4)).ToArray());
            Assert.Equal(0xFF, Div8295(mcu, 5)[7]);                                 // white light shown
            Assert.Equal(new byte[] { 2, 1, 0, 3, 2, 0, 1, 3 }, mcu.Blocks[0x19].Take(8).ToArray());
            // Calibration ends with the same write of 0x00 to 0x1E that Reset_IT8295 makes in the
            // command test.
            Assert.Equal("byte 0x1E <- 0x00", mcu.Writes.Last());
        }
        #endregion

        #region IT8297
        // report: mode at 11, max brightness at 12, colour at 14..16, time bases from 22
        [Theory]
        [InlineData(LedMode.StillMode, 3, 4, 1, 50, 0, 0)]
        [InlineData(LedMode.StillMode, 3, 12, 1, 70, 0, 0)]         // brightness past 9: 6
        [InlineData(LedMode.BreathMode, 3, 4, 2, 90, 1000, 200)]
        [InlineData(LedMode.FlashMode, 3, 4, 3, 50, 100, 1800)]
        [InlineData(LedMode.FlashMode, 12, 4, 3, 50, 100, 1400)]    // speed past 9: the level before (5)
        [InlineData(LedMode.AutoMode, 3, -1, 4, 0, 900, 0)]         // brightness -1: not set
        public void IT8297EffectsAreWrittenAndApplied(LedMode mode, int speed, int bright, byte modeSel, byte maxBri, int t0, int t2)
        {
            SimHidDevice dev;
            LedObject led = IT8297(out dev);

            // From the rows: brightness 12 gives 70 here, where the IT8295 gives 100, and
            // brightness -1 leaves byte 12 at 0.
            Assert.Equal(0u, led.SetIT8297LedMode(mode, 0x123456, speed, bright));

            byte[] r = dev.Reports[0x20];
            Assert.Equal(new[] { modeSel, maxBri }, new[] { r[11], r[12] });
            Assert.Equal(0x123456, Colour8297(dev));
            Assert.Equal(new[] { t0, t2 }, new int[] { BitConverter.ToUInt16(r, 22), BitConverter.ToUInt16(r, 26) });
            // The report sent last starts 0xCC 0x28 0xFF. The condition tests check the same 0x28
            // at index 1.
            Assert.Equal(new byte[] { 0xCC, 0x28, 0xFF }, dev.Written.Last().Take(3).ToArray());
        }

        [Fact]
        public void IT8297BasicModeIsSavedAndV1KeepsTwentyFourBitColour()
        {
            SimHidDevice dev;
            LedObject led = IT8297(out dev);

            Assert.Equal(0u, led.SetBasicModeToMcu(LedMode.StillMode, 0x123456, -1, 9));
            // Index 1 of the report sent by SetBasicModeToMcu is kept and compared with what
            // SaveSettingToMcu sends at the end.
            byte save = dev.Written.Last()[1];
            // unchecked is needed because 0xFF654321 is past int.MaxValue. The expected colour
            // 0x654321 shows the top byte is dropped.
            Assert.Equal(0u, led.SetLedEffect_v1(LedMode.StillMode, unchecked((int)0xFF654321), -1, 9));
            Assert.Equal(0u, led.SetLedBrightNess_IT8297(2));
            int writes = dev.Written.Count;
            led.SetLedBrightNess_IT8297(10);    // past 9: refused, nothing written
            Assert.Equal(writes, dev.Written.Count);
            Assert.Equal(0u, led.SaveSettingToMcu());

            Assert.Equal(0x5E, save);
            Assert.Equal(0x654321, Colour8297(dev));
            // Level 2 gives maximum brightness 30, as on the IT8295.
            Assert.Equal(30, dev.Reports[0x20][12]);
            Assert.Equal(0x5E, dev.Written.Last()[1]);
        }

        [Fact]
        public void IT8297SpeedRetimesOnlyAPulse()
        {
            SimHidDevice dev;
            LedObject led = IT8297(out dev);
            led.SetIT8297LedMode(LedMode.BreathMode, 0x123456, 3, 4);

            Assert.Equal(0u, led.SetSpeed(0));
            // Read right after SetSpeed(0): the breath time base goes from 1000 to 1600.
            int pulse = BitConverter.ToUInt16(dev.Reports[0x20], 22);
            led.SetIT8297LedMode(LedMode.StillMode, 0x123456, 3, 4);
            // In still mode SetSpeed(0) sends nothing, which the unchanged count shows.
            int writes = dev.Written.Count;
            led.SetSpeed(0);

            Assert.Equal(1600, pulse);
            Assert.Equal(writes, dev.Written.Count);
        }

        [Fact]
        public void IT8297StripDirectControlSendsTheFramesOfBothStrips()
        {
            SimHidDevice dev;
            // Chip id 0x82970100 is passed instead of the default 0x8297.
            LedObject led = IT8297(out dev, 0x82970100);    // BX: two strips

            Assert.True(led.InitDStripDirectCtrl(3, 2));
            Assert.True(led.DStripDirectControlStart(1));
            Assert.True(led.DStripDirectControlStart(2));
            // The count skips the setup reports, so only the frames sent by UpdateDDCBuffer are
            // taken.
            int start = dev.Written.Count;
            led.UpdateDDCBuffer(3, new byte[] { 1, 2, 3, 4, 5, 6 });
            Assert.Equal(0u, led.Disable_DLED_Strip(true));

            List<byte[]> frames = dev.Written.Skip(start).Take(2).ToList();
            // Both frames carry 0, 0, the length 6 and the same six data bytes. They differ only
            // in the second byte, 0x58 and 0x59.
            Assert.Equal(new byte[] { 0xCC, 0x58, 0, 0, 6, 1, 2, 3, 4, 5, 6 }, frames[0].Take(11).ToArray());
            Assert.Equal(new byte[] { 0xCC, 0x59, 0, 0, 6, 1, 2, 3, 4, 5, 6 }, frames[1].Take(11).ToArray());
            Assert.Equal(new byte[] { 0xCC, 0x28, 0x60 }, dev.Written.Last().Take(3).ToArray());   // strips 5 and 6 off
            int sent = dev.Written.Count;
            led.Disable_DLED_Strip(false);
            Assert.Equal(sent, dev.Written.Count);   // enabling does not blank them
        }

        [Fact]
        public void IT8297CalibrationSavesThePinOrderTheStripUses()
        {
            Board(MBIdentify.I_Z390, 4, 7u << 20 | 0x1FF);
            // The last two arguments of SimHidDevice.IT8297 are left at their defaults here,
            // unlike in the IT8297 helper.
            SimHidDevice dev = InvkGHidApi.Attach(SimHidDevice.IT8297(McuOnDevice.Motherboard, 0x00020001, 0x8297));   // shipped pin order
            LedObject led = new LedObject();
            // cal starts as zeros, so the -1 entries read back are written by GetDStripCalVal.
            int[] cal = new int[6];

            led.RGB_Calibration_Step_1(5);
            led.GetStep1Value(2);               // blue seen: G slot takes the default B pin
            led.RGB_Calibration_Step_2();
            led.GetStep2Value(1);               // green seen: B slot takes the default G pin
            led.RGB_Calibration_Step_3();
            led.GetStep3Value(3);
            led.Calibration_Finish(false);

            // The pin order is in bytes 3..5 of report 0x33.
            Assert.Equal(new byte[] { 0xCC, 0x33, 0, 2, 1, 0 }, dev.Reports[0x33].Take(6).ToArray());
            Assert.Equal(0x5E, dev.Written.Last()[1]);
            Assert.True(new LedObject().GetDStripCalVal(ref cal));     // read back from the controller
            Assert.Equal(new[] { 1, 2, 0, -1, -1, -1 }, cal);
        }
        #endregion

        #region BIOS and H2Ram
        private static uint LpcRegister(uint reg)
        {
            // PCI configuration mechanism: the address of bus 0, device 31, function 0, register
            // reg goes to port 0xCF8, and the dword is read from port 0xCFC.
            NativeYccV2Methods.gb_outpd(0xCF8, PciFunctionAddress.ToAddress(0, 31, 0, reg));
            return NativeYccV2Methods.gb_inpd(0xCFC);
        }

        [Fact]
        public void BiosSettingsAreSavedThroughTheClosedShareMemory()
        {
            SimSmbDevice mcu;
            Board(MBIdentify.I_B360, 2, 1u << 20 | 0x7F);
            // SetBios and SaveToBios refuse anything while EzSetupSupported is false.
            InvkSMBCtrl.EzSetupSupported = true;
            InvkSMBCtrl.LedPwrStateSetupData = "S3";
            InvkSMBCtrl.LedPwrOnStateSetupData = "S0";
            mcu = InvkSMBCtrl.AddDevice(0xD0);
            LedObject led = new LedObject();
            bool prev;

            Assert.Equal(0u, led.SetLedModeToBios(3));
            Assert.Equal(0u, led.SetColorToBios(0xAB123456));
            Assert.Equal(0u, led.Set_IT8295_LedPwrStateToBios(1));
            Assert.Equal(0u, led.Set_LedPwrOnStateToBios(0));
            // The Set calls only fill BiosPending, while GetBios reads BiosSaved, which has no
            // entry yet. So the mode reads -1 until SaveToBios commits.
            Assert.Equal(-1, led.GetLedModeCurrentSetting());
            // The share memory is opened here. The LPC register asserts below check how it was
            // left after the save.
            Assert.True(ISABridgeManagement.Instance.EnableShareMemory(true, out prev));
            Assert.Equal(0u, led.SaveSettingToBios());
            led.RefreshSMBInfo();

            Assert.Equal(0u, led.ReadEzSetup());
            // The colour was set as 0xAB123456 and reads back as 0x123456, without its top byte.
            Assert.Equal(new[] { 3, 0x123456, 1, 0 }, new[] { led.GetLedModeCurrentSetting(), led.GetBiosColorSetting(), led.GetLedPwrStateInBios(), led.GetLedPwrOnStateInBios() });
            Assert.Equal(1u, LpcRegister(0xD8) & 1);     // BIOS decode back on
            Assert.Equal(0u, LpcRegister(0x98) & 1);     // memory range off
            // ReGetSMBusInfo calls are counted, and the expected total is one.
            Assert.Equal(1, InvkSMBCtrl.SMBusInfoReads);
        }

        [Fact]
        public void WithoutEasySetupTheBiosRefusesAndPowerStatesAreUnsupported()
        {
            Board(MBIdentify.I_B360, 2, 1u << 20 | 0x7F);
            LedObject led = new LedObject();

            // 4317 is InvkSMBCtrl.ERROR_INVALID_OPERATION. ChkEzSetupSupport, SetBios and
            // SaveToBios return it while EzSetupSupported is false, as it is here.
            Assert.Equal(4317u, led.ReadEzSetup());
            Assert.Equal(4317u, led.SetLedModeToBios(3));
            Assert.Equal(4317u, led.Set_IT8295_LedPwrStateToBios(1));
            Assert.Equal(4317u, led.SaveSettingToBios());
            // Every Set was refused before reaching BiosPending, so SaveToBios had nothing to
            // commit.
            Assert.Empty(InvkSMBCtrl.BiosSaved);
        }
        #endregion

        #region beat
        [Fact]
        public void BeatLightIsSwitchedAndGoesOutWithoutAnAudioLevel()
        {
            SimSmbDevice mcu;
            LedObject led = IT8295(out mcu);

            // BeatCtrl(1) sets the simulated BeatGpio to 1. Its value is taken before the effect
            // can change it.
            led.BeatCtrl(1);
            int on = InvkSMBCtrl.BeatGpio;
            Assert.Equal(0u, led.SetLedEffect_IT8295(LedMode.BeatMode, 0x123456, -1, -1));
            // no playback endpoint here: the level reads 0 and the light goes out after 4 samples
            for (int i = 0; i < 100 && InvkSMBCtrl.BeatGpio != 0; i++) System.Threading.Thread.Sleep(10);
            // Read after the wait above, which gives the beat task up to 100 × 10 ms.
            int silent = InvkSMBCtrl.BeatGpio;
            led.BeatCtrl(0);

            Assert.Equal(new[] { 1, 0 }, new[] { on, silent });
            Assert.Equal(2, Div8295(mcu, 0)[1]);     // music mode
        }
        #endregion

        #region condition modes
        private static void SetSensor(string title, SensorTypes type, float value)
        {
            // Sensors is a shared static list. It is cleared so the one reading added is the only
            // one present.
            HardwareMonitorControlModule.Sensors.Clear();
            HardwareMonitorControlModule.Sensors.Add(new HardwareMonitoredData { Title = title, Type = type, Value = value });
        }

        // starts at green, then one sample of the hardware monitor picks the band
        [Theory]
        [InlineData(ConditionMode.CpuTemp, "CPU", SensorTypes.temperatures, 30, 0x00FF00)]
        [InlineData(ConditionMode.CpuTemp, "CPU", SensorTypes.temperatures, 31, 0xB4A800)]
        [InlineData(ConditionMode.CpuTemp, "CPU", SensorTypes.temperatures, 61, 0xF64000)]
        [InlineData(ConditionMode.SysTemp, "PCH", SensorTypes.temperatures, 60, 0xB4A800)]
        [InlineData(ConditionMode.CpuFanSpeed, "CPU", SensorTypes.fans, 1500, 0x00FF00)]
        [InlineData(ConditionMode.CpuFanSpeed, "CPU", SensorTypes.fans, 2000, 0xB4A800)]
        [InlineData(ConditionMode.CpuFanSpeed, "CPU", SensorTypes.fans, 2001, 0xF64000)]
        public void HardwareMonitorReadingPicksTheColourBand(ConditionMode mode, string title, SensorTypes type, float value, int colour)
        {
            SimHidDevice dev;
            LedObject led = IT8297(out dev);
            SetSensor(title, type, value);
            int start, band;
            try
            {
                Assert.Equal(0u, led.SetConditionMode((int)mode));
                start = Colour8297(dev);
                // Both private tick handlers are called directly, first the condition object's
                // alert tick and then LedObject's hwm tick, so one sample is taken without waiting
                // for either timer.
                Call(Field(led, "condiObj"), "SystemAlertDispatcherTimer_Tick", null, EventArgs.Empty);
                Call(led, "hwmTimer_Tick", null, EventArgs.Empty);
                band = Colour8297(dev);
                // 0x28 at index 1 matches the report the effects theory sees sent after each
                // effect.
                Assert.Equal(0x28, dev.Written.Last()[1]);
            }
            finally
            {
                led.SetConditionMode(0);    // stops the condition timers
            }

            // The rows show the band edges. A CPU temperature of 30 stays green, 31 moves to
            // 0xB4A800 and 61 reaches 0xF64000. For the CPU fan, 2000 rpm is still the middle band
            // and 2001 the top one.
            Assert.Equal(new[] { 0x00FF00, colour }, new[] { start, band });
        }

        [Theory]
        [InlineData(20, 0x00FF00)]
        [InlineData(40, 0xB4A800)]
        [InlineData(41, 0xF64000)]
        public void CpuLoadPicksTheColourBand(int load, int colour)
        {
            SimHidDevice dev;
            LedObject led = IT8297(out dev);
            object condi = Field(led, "condiObj");
            try
            {
                Assert.Equal(0u, led.SetConditionMode((int)ConditionMode.CpuUsage));
                // the load comes from WMI, which is Windows-only: the reading is set here
                typeof(ConditionClass).GetProperty("iCpuUsage").SetValue(condi, load);
                // The private cpuusage tick runs directly after the load is set. The rows show 20
                // staying green, 40 in the middle band and 41 in the top band.
                Call(led, "cpuusageTimer_Tick", null, EventArgs.Empty);
                Assert.Equal(colour, Colour8297(dev));
                Assert.Equal(0x28, dev.Written.Last()[1]);
            }
            finally
            {
                led.SetConditionMode(0);
            }
        }

        [Fact]
        public void WithoutTheMonitorEngineConditionModeStaysAtTheStartColour()
        {
            SimHidDevice dev;
            Board(MBIdentify.I_Z390, 4, 7u << 20 | 0x1FF);
            // Set after Board, which marks the engine installed.
            EasyTuneEngineServiceAsynchronizeManagement.Installed = false;
            dev = InvkGHidApi.Attach(SimHidDevice.IT8297(McuOnDevice.Motherboard, 0x00020001, 0x8297));
            LedObject led = new LedObject();

            Assert.Equal(0u, led.SetConditionMode((int)ConditionMode.CpuTemp));
            Assert.Equal(0x00FF00, Colour8297(dev));
            Assert.Equal(4317u, led.SetConditionMode(0));   // unknown mode: all stopped and off
            Assert.Equal(0, Colour8297(dev));
        }

        // memory tuning values of the engine: id low byte 9 = tuned, 10 = XMP
        [Theory]
        [InlineData(9, 1, 1, 0x00, 0x80, 0x00)]     // normal: green
        [InlineData(9, 2, 1, 0xF6, 0x40, 0x00)]     // overclock
        [InlineData(10, 2, 1, 0x00, 0x00, 0xFF)]    // XMP on: blue
        public void MemoryStatePicksTheColour(int appId, int current, int def, byte r, byte g, byte b)
        {
            Board(MBIdentify.I_B360, 1, 5u << 20 | 0x3F);
            // Data is static engine data, set before the mode reads it. 0x100 | appId gives 0x109
            // or 0x10A. The two tuned rows differ only in CurrentValue (1 or 2) against
            // DefaultValue 1.
            OverclockAdvancedControlModule.Data[OverClockControlTypes.Memory] = new List<TuningConfigData> { new TuningConfigData { ApplicationId = 0x100 | appId, CurrentValue = current, DefaultValue = def } };
            SimSmbDevice mcu = InvkSMBCtrl.AddIT7236(0x50);
            LedObject led = new LedObject();

            Assert.Equal(0u, led.SetConditionMode((int)ConditionMode.MemoryState));

            // The expected colour is read from division 0's page-1 slot, in R G B order.
            Assert.Equal(new[] { r, g, b }, mcu.Pages[1].Take(3).ToArray());
            Assert.Equal(0x09, mcu.Registers[0x02]);
        }

        // the SATA mode of the chipset: AHCI green, RAID blue, anything else purple
        [Theory]
        [InlineData("ahci", 0x00, 0x80, 0x00)]
        [InlineData("RAID", 0x00, 0x00, 0xFF)]
        [InlineData(null, 0x80, 0x00, 0x80)]
        public void SataModePicksTheColour(string sata, byte r, byte g, byte b)
        {
            SimSmbDevice mcu;
            LedObject led = IT7236(out mcu);
            // The environment variable is process-wide, and SetEnvironmentVariable with null
            // removes it, which is the case expected as purple. "ahci" in lower case is still
            // green.
            Environment.SetEnvironmentVariable("PPCH_SATA_MODE", sata);

            Assert.Equal(0u, led.SetConditionMode((int)ConditionMode.SataState));

            Assert.Equal(new[] { r, g, b }, mcu.Pages[1].Take(3).ToArray());
            Assert.Equal(0x09, mcu.Registers[0x02]);
        }

        // both ends of the day-light window count as day; a window past midnight is always night
        [Theory]
        [InlineData("00:00:00", "23:59:59", 0xFFFFFF)]
        [InlineData("23:59:59", "00:00:00", 0x000000)]
        [InlineData(null, null, 0x000000)]
        public void DayLightWindowPicksDayOrNightColour(string start, string end, int colour)
        {
            SimHidDevice dev;
            LedObject led = IT8297(out dev);
            if (start != null)
            {
                // DateTime.Parse of a time alone gives that time on the current date.
                led.SetDayLightTime(DateTime.Parse(start), DateTime.Parse(end));
            }
            byte[] r;
            try
            {
                Assert.Equal(0u, led.SetConditionMode((int)ConditionMode.TimeState));
                r = dev.Reports[0x20];
            }
            finally
            {
                led.SetConditionMode(0);
            }

            Assert.Equal(colour, r[16] << 16 | r[15] << 8 | r[14]);
            // Byte 12, the maximum brightness, is 80 when a window was set and 100 without one.
            Assert.Equal(start != null ? 80 : 100, r[12]);
        }
        #endregion

        #region IT8295 beat flash, ten divisions and scenes; IT7236 wave
        [Fact]
        public void IT8295OffStopsTheBeatFlashTimer()
        {
            Board(MBIdentify.I_B360, 2, 1u << 20 | 0x7F);
            SimSmbDevice mcu = InvkSMBCtrl.AddDevice(0xD0);
            mcu.Blocks[0x30] = new byte[] { 0x00, 0x03, 0x01, 0x00 };     // firmware 3.1: flash on the beat GPIO
            LedObject led = new LedObject();
            // The FlashTimer of the inner MCU_8295 is taken by reflection before any mode is set.
            System.Timers.Timer beat = (System.Timers.Timer)Field(Field(led, "mcu8295"), "FlashTimer");
            try
            {
                led.SetLedEffect_IT8295(LedMode.FlashMode, 0x123456, 3, 9);
                // Flash mode on this firmware 3.1 board runs the timer; the Off call below must
                // stop it.
                Assert.True(beat.Enabled);
                led.SetLedMode_v4(true, -1, -1, LedMode.Off);
            }
            finally
            {
                MCU_8295.bNeedPatchFlash = false;
            }

            Assert.False(beat.Enabled);
        }

        [Fact]
        public void IT8295TenDivisionsApplyDivisionsEightAndNine()
        {
            Board(MBIdentify.I_B360, 2, 1u << 20 | 0x7F);
            SimSmbDevice mcu = InvkSMBCtrl.AddDevice(0xD0);
            // The MCU_8295 is built directly with 10 divisions, and no firmware block at 0x30.
            MCU_8295 m = new MCU_8295(1u << 20, 10, MBIdentify.I_B360, "");

            Assert.Equal(0u, m.SetLedMode(LMode_8295.Static, 0x123456, true, -1, true));
            int all = mcu.Registers[0x17] | mcu.Registers[0x18] << 8;
            m.TurnOffLed(9);

            // 0x3FF sets bits 0..9, one per division of ten, compared with 0x1FF for nine.
            // TurnOffLed(9) applies bit 9 alone, 0x200.
            Assert.Equal(new[] { 0x3FF, 0x200 }, new[] { all, mcu.Registers[0x17] | mcu.Registers[0x18] << 8 });
        }

        [Fact]
        public void IT8295ScenePlaysItsLastStep()
        {
            Board(MBIdentify.I_B360, 2, 1u << 20 | 0x7F);
            SimSmbDevice mcu = InvkSMBCtrl.AddDevice(0xD0);
            MCU_8295 m = new MCU_8295(1u << 20, 8, MBIdentify.I_B360, "");
            // still, still, breath: no hold and a one-second fade after each step
            List<Color_Sceenes_class> steps = new[] { SceneType.Still, SceneType.Still, SceneType.Breath }
                .Select(t => new Color_Sceenes_class { Color = 0xFF102030, Scenes_type = (int)t, Bri = 9 }).ToList();

            Assert.Equal(0u, m.Set_AdvSceneMode(0, steps));
            m.StartSceneTasks();
            bool last = false;
            // Polls every 10 ms for up to 500 rounds, about 5 s.
            for (int i = 0; i < 500 && !last; i++)
            {
                System.Threading.Thread.Sleep(10);
                // "block 0x20 <- 00-01-" matches a write to block 0x20 whose first two bytes,
                // division 0's bytes 0 and 1, are 00 and 01.
                lock (mcu.Writes) last = mcu.Writes.Any(w => w.StartsWith("block 0x20 <- 00-01-"));    // division 0 in Pulse
            }
            // The scene task is stopped before the assert, so it does not outlive the test.
            m.StopSceneTask();

            Assert.True(last);
        }

        [Fact]
        public void IT7236WaveKeepsTheWhiteLedsOn()
        {
            Board(MBIdentify.I_B360, 1, 8u << 20 | 0x3F);
            // Five controllers at 0x50, 0x52, ..., 0x58: the MCU index times two, added to 0x50.
            SimSmbDevice[] mcus = Enumerable.Range(0, 5).Select(i => InvkSMBCtrl.AddIT7236((byte)(0x50 + 2 * i))).ToArray();
            LedObject led = new LedObject();
            // Worked: switch index 4 = 2 × 2 + 0 and 7 = 3 × 2 + 1, which gives the MCU and
            // division in the comments.
            led.WhiteLightSwitch(4, true);      // MCU 2, division 0
            led.WhiteLightSwitch(7, true);      // MCU 3, division 1

            // Worked: 0xD0 = wave 0x50 | white 0x80, and 0x90 = 0x10 | 0x80.
            Assert.True(led.SetLedMode_v4(true, -1, -1, LedMode.WaveMode));

            // wave (0x50 on division 0, 0x10 on division 1) with the white-LED bit kept
            Assert.Equal(new byte[] { 0xD0, 0x90 }, new[] { mcus[2].Registers[0x03], mcus[3].Registers[0x13] });
        }
        #endregion

        #region IT8297 digital strips
        // an LED box IT8297 opened as handle 0, with or without its info report
        private static SimHidDevice LedBox(bool info = true)
        {
            // Empty is used without Board, so no board ids are set for the LED box.
            SimulatedBoard.Empty();
            SimHidDevice dev = InvkGHidApi.Attach(SimHidDevice.IT8297(McuOnDevice.LEDBox, 0x00010200, 0x8297));
            if (!info)
            {
                // Removing report 0x60 leaves the box without its info report.
                dev.Reports.Remove(0x60);
            }
            InvkGHidApi.ConnectDevice(0x048D, 0x8297, 0xFF89, 0xCC, null);
            return dev;
        }

        [Fact]
        public void DLedStaticColourFillsTheSlotOfItsStrip()
        {
            DLEDObject dled = new DLEDObject(LED_Strip.Strip_0, 0, new RGBCalibration());
            // DLEDObject is used here with no device attached, and only its display buffer is
            // checked.
            dled.InitDLEDeffect(SeletStrip.strip1, LMode_8297.StarSlide, 3, 9, 0x123456, 0, new LEDTime(100, 0, 0, 0));

            dled.Init_DGStaticMode(SeletStrip.strip1);

            byte[] frame = (byte[])Field(dled, "g_display_buffer");
            Assert.Equal(new byte[60], frame.Take(60).ToArray());     // strip 0 untouched
            // Strip 1 starts at byte 60 and holds 20 LEDs of three bytes, here in R G B order 0x12
            // 0x34 0x56, unlike the B G R order of the IT8297 effect report.
            Assert.Equal(Enumerable.Repeat(new byte[] { 0x12, 0x34, 0x56 }, 20).SelectMany(c => c).ToArray(), frame.Skip(60).Take(60).ToArray());
        }

        [Fact]
        public void DLedPulseReplacesTheEarlierEffectAndPlays()
        {
            SimHidDevice dev = LedBox();
            DLEDObject dled = new DLEDObject(LED_Strip.Strip_0, 0, new RGBCalibration());
            dled.InitDLEDeffect(SeletStrip.strip1, LMode_8297.StarSlide, 3, 9, 0xFF0000, 0, new LEDTime(10, 0, 0, 0));
            dled.Init_DGPulseMode(SeletStrip.strip1);

            // The effect runs for 300 ms before it is stopped.
            dled.StartLEDeffect(0x02);
            System.Threading.Thread.Sleep(300);
            dled.StopLEDeffect();

            // the first report of strip 1 (offset 60): its 19 LEDs one shade of red, no star-slide frame
            List<byte[]> sent;
            // A report with 60 in byte 2 belongs to strip 1.
            lock (dev) { sent = dev.Written.Where(r => r[2] == 60).ToList(); }
            Assert.Contains(sent, r => r[5] != 0);
            // Each such report carries 19 × 3 = 57 colour bytes from byte 5. Every LED equals the
            // first LED's red, with green and blue zero.
            Assert.All(sent, r => Assert.Equal(Enumerable.Repeat(new byte[] { r[5], 0, 0 }, 19).SelectMany(c => c).ToArray(), r.Skip(5).Take(57).ToArray()));
        }

        [Fact]
        public void LedBoxWithoutItsInfoRefusesAdvancedModes()
        {
            LedBox(false);
            LEDBox_8297 box = new LEDBox_8297(0, 64, 0, MBIdentify.I_Z390, "");
            List<Color_Sceenes_class> scene = new List<Color_Sceenes_class> { new Color_Sceenes_class { Color = 0xFF0000, Speed = 3, Bri = 9 } };

            // With report 0x60 removed, AdvancedSetMode answers 4317.
            Assert.Equal(4317u, box.AdvancedSetMode(12, LMode_8297.StarSlide, scene));
        }

        [Fact]
        public void IT8297BeatFlashStopsWithTheNextMode()
        {
            SimHidDevice dev;
            MCU_8297 mcu = (MCU_8297)Field(IT8297(out dev), "mcu8297");
            // Flash on the beat, then static straight after.
            mcu.SetLedEffect(LMode_8297.DFlashUseBeatMode, 0x123456, 9, 9, -1, true);
            mcu.SetLedEffect(LMode_8297.Static, 0x123456, 9, 9, -1, true);
            // BeatGpio is set to 0 so that any later write of 1 by a beat flash would show.
            InvkSMBCtrl.BeatGpioCtrl(0);

            bool lit = false;
            // Polls every 10 ms for up to 80 rounds, about 0.8 s.
            for (int i = 0; i < 80 && !lit; i++)
            {
                System.Threading.Thread.Sleep(10);
                lit = InvkSMBCtrl.BeatGpio == 1;
            }

            Assert.False(lit);
        }
        #endregion

        #region boards without the controller a job reaches
        // an IT8297 board has no IT7236 in lstMcu: the state is shown and the job succeeds
        [Theory]
        [InlineData(ConditionMode.SataState)]
        [InlineData(ConditionMode.MemoryState)]
        public void StateConditionOnABoardWithoutIT7236Succeeds(ConditionMode mode)
        {
            SimHidDevice dev;
            LedObject led = IT8297(out dev);

            Assert.Equal(0u, led.SetConditionMode((int)mode));
        }

        // siv pid 3, A_B450, function type 2: the LEDs are GPIO driven and there is no IT8295
        [Fact]
        public void MonoBoardEffectGoesToTheGpioWithoutAnIT8295()
        {
            // A_B450, pid 3, function type 2, and no IT8295 device added.
            Board(MBIdentify.A_B450, 3, 2u << 20 | 0x07);
            LedObject led = new LedObject();
            monocled.MncLedCtrl gpio = monocled.MncLedCtrl.Instances.Last();

            Assert.Equal(0u, led.SetLedEffect_IT8295(LedMode.StillMode, 0x123456, 3, 9));
            // MonoLedMode holds the last mode the mono controller was given.
            Assert.Equal((int)LedMode.StillMode, gpio.MonoLedMode);
        }
        #endregion
    }
}
