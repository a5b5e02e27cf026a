using System.Drawing;
using System.Linq;
using LedLib2;
using LedLib2.IT8297;
using LedLib2.LED_V4;
using Xunit;

namespace LedLib2.Tests
{
    // The simulated board is static state: every LED test class joins this collection so they run one at a time.
    [Collection("SimulatedBoard")]
    public class LedObjectBoardTests
    {
        private static void EmptyMachine()
        {
            InvkSMBCtrl.Reset();
            InvkGHidApi.Reset();
            InvkSMBCtrl.ModelName = "test board";
        }

        [Fact]
        public void StaticColourOnIT8297BoardReachesTheHidController()
        {
            EmptyMachine();
            InvkSMBCtrl.MBId = (uint)MBIdentify.I_Z390;
            InvkSMBCtrl.SIVId = 4u << 28;
            InvkSMBCtrl.LEDId = 7u << 20;
            SimHidDevice dev = InvkGHidApi.Attach(SimHidDevice.IT8297(McuOnDevice.Motherboard, 0x00020001, 0x8297));

            LedObject led = new LedObject();
            uint rc = led.SetIT8297LedMode(LedMode.StillMode, Color.FromArgb(0x12, 0x34, 0x56).ToArgb(), 5, 9);

            Assert.True(led.bUseIT8297);
            Assert.Equal(0u, rc);
            // division 0's effect report: mode Static (1) and the colour as B G R
            byte[] div0 = dev.Reports[0x20];
            Assert.Equal(1, div0[11]);
            Assert.Equal(new byte[] { 0x56, 0x34, 0x12 }, div0.Skip(14).Take(3).ToArray());
            Assert.Equal(0x28, dev.Written.Last()[1]);
        }

        [Fact]
        public void BreathingOnIT8295BoardWritesPulseBlocksOverSMBus()
        {
            EmptyMachine();
            InvkSMBCtrl.MBId = (uint)MBIdentify.I_B360;
            InvkSMBCtrl.SIVId = 2u << 28;
            InvkSMBCtrl.LEDId = 1u << 20;
            SimSmbDevice mcu = InvkSMBCtrl.AddDevice(0xD0);
            mcu.Blocks[0x30] = new byte[] { 0x00, 0x02, 0x01, 0x00 };

            LedObject led = new LedObject();
            uint rc = led.SetLedEffect_IT8295(LedMode.BreathMode, Color.Red.ToArgb(), 5, 9);

            Assert.True(led.bUseIT8295);
            Assert.Equal(0u, rc);
            byte[] block = mcu.Blocks[0x20];
            // two 16-byte divisions, each Pulse (1) in red
            Assert.Equal(new byte[] { 1, 1 }, new[] { block[1], block[17] });
            Assert.Equal(0xFF, block[6]);
            Assert.Equal(0x01FF, mcu.Registers[0x17] | mcu.Registers[0x18] << 8);
        }
    }
}
