/*
 * Main picks a path from the first argument, writes the board identity into InvkSMBCtrl and
 * attaches exactly one simulated device: HID for it8297, SMBus otherwise. SetMode sends each mode
 * through that path's LedObject calls. Count and Print share mark, a running write count, so each
 * step prints only the writes it caused. Count and Print rely on exactly one of hid and smb being
 * non-null, which every non-default case of the switch ensures.
 */
using System;
using System.Drawing;
using System.Linq;
using LedLib2;
using LedLib2.IT8297;
using LedLib2.LED_V4;

namespace LedLib2.Example
{
    /// <summary>
    /// Attaches a simulated board whose ids select one LED controller path (IT8297 over USB HID by
    /// default, or IT8295 / IT7236 over SMBus), creates LedObject, sets a static colour and then a
    /// breathing mode, and prints what the simulated controller received.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The argument is lower-cased, so "IT8297" also matches. With no argument the HID path
            // runs.
            string path = args.Length > 0 ? args[0].ToLower() : "it8297";
            SimHidDevice hid = null;
            SimSmbDevice smb = null;

            // The identity values are set before LedObject is constructed, and its bUse flags are
            // printed right after construction.
            InvkSMBCtrl.ModelName = "Z390 Simulated Board";
            switch (path)
            {
                case "it8297":
                    InvkSMBCtrl.MBId = (uint)MBIdentify.I_Z390;
                    InvkSMBCtrl.SIVId = 4u << 28;           // siv pid 4: the controller is chosen by the LED id
                    InvkSMBCtrl.LEDId = 7u << 20;           // LED function type 7: IT8297
                    hid = InvkGHidApi.Attach(SimHidDevice.IT8297(McuOnDevice.Motherboard, 0x00020001, 0x8297));
                    break;
                case "it8295":
                    InvkSMBCtrl.MBId = (uint)MBIdentify.I_B360;
                    InvkSMBCtrl.SIVId = 2u << 28;           // siv pid 2: IT8295
                    InvkSMBCtrl.LEDId = 1u << 20;           // LED function type 1: one IT8295
                    smb = InvkSMBCtrl.AddDevice(0xD0);
                    smb.Blocks[0x30] = new byte[] { 0x00, 0x02, 0x01, 0x00 };   // firmware 2.1.0
                    break;
                case "it7236":
                    InvkSMBCtrl.MBId = (uint)MBIdentify.I_B360;
                    InvkSMBCtrl.SIVId = 1u << 28;           // siv pid 1: IT7236
                    InvkSMBCtrl.LEDId = 5u << 20;           // LED function type 5: one IT7236 MCU
                    smb = InvkSMBCtrl.AddIT7236(0x50);    // the IT7236 at 0x50
                    break;
                default:
                    Console.WriteLine("usage: LedLib2.Example.exe [it8297|it8295|it7236]");
                    return 1;
            }

            LedObject led = new LedObject();
            Console.WriteLine("board: {0}, IT7236 {1}, IT8295 {2}, IT8297 {3}", path, led.bUseIT7236, led.bUseIT8295, led.bUseIT8297);
            int red = Color.FromArgb(255, 0, 0).ToArgb();
            // The count before the first mode becomes the baseline, so writes made earlier are
            // never printed.
            int mark = Count(hid, smb);

            Console.WriteLine("== static red");
            Console.WriteLine("result {0}", SetMode(led, path, LedMode.StillMode, red));
            Print(hid, smb, ref mark);

            Console.WriteLine("== breathing red, speed 5, brightness 9");
            Console.WriteLine("result {0}", SetMode(led, path, LedMode.BreathMode, red));
            Print(hid, smb, ref mark);
            return 0;
        }

        private static uint SetMode(LedObject led, string path, LedMode mode, int color)
        {
            switch (path)
            {
                case "it8297":
                    return led.SetIT8297LedMode(mode, color, 5, 9);
                case "it8295":
                    return led.SetLedEffect_IT8295(mode, color, 5, 9);
                default:
                    // On the IT7236 path the mode, colour and apply are three separate calls. Only
                    // SetLedMode_v4 decides the returned code: 0 on success, 4317 on failure.
                    bool ok = led.SetLedMode_v4(true, -1, -1, mode);
                    led.esy_SetColor_v4(Color.FromArgb(color));
                    led.ApplyAll_v4();
                    return ok ? 0u : 4317u;
            }
        }

        private static int Count(SimHidDevice hid, SimSmbDevice smb)
        {
            // When hid is set it takes precedence; otherwise smb is used and must not be null.
            return hid != null ? hid.Written.Count : smb.Writes.Count;
        }

        private static void Print(SimHidDevice hid, SimSmbDevice smb, ref int mark)
        {
            int n = Count(hid, smb);
            for (int i = mark; i < n; i++)
            {
                if (hid != null)
                {
                    byte[] r = hid.Written[i];
                    int len = r.Length;
                    while (len > 2 && r[len - 1] == 0) len--;
                    Console.WriteLine("  HID report: {0}", BitConverter.ToString(r, 0, len));
                }
                else
                {
                    Console.WriteLine("  SMBus 0x{0:X2} {1}", smb.Address, smb.Writes[i]);
                }
            }
            // Moving mark to the current count makes the next Print start after the writes shown
            // here.
            mark = n;
        }
    }
}
