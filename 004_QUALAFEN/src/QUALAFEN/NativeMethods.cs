using System;
using System.Runtime.InteropServices;
using OSDSidekick;

namespace QUALAFEN
{
    /// <summary>
    /// user32 display calls used to list the monitors and their modes and to change the mode.
    /// DISPLAY_DEVICE, DisplayDeviceStateFlags and DEVMODE are OSDSidekick's.
    /// </summary>
    public static class NativeMethods
    {
        public const int ENUM_CURRENT_SETTINGS = -1;

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern int EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern int ChangeDisplaySettingsEx(string lpszDeviceName, ref DEVMODE lpDevMode, IntPtr hwnd, DisplaySettingsFlags dwflags, IntPtr lParam);
    }

    [Flags]
    public enum DisplaySettingsFlags : int
    {
        CDS_UPDATEREGISTRY = 0x00000001,
        CDS_TEST = 0x00000002,
        CDS_FULLSCREEN = 0x00000004,
        CDS_GLOBAL = 0x00000008,
        CDS_SET_PRIMARY = 0x00000010,
        CDS_RESET = 0x40000000,
        CDS_NORESET = 0x10000000
    }
}
