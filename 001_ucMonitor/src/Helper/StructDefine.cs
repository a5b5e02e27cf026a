/*
 * Shared definitions: a two-value call mode and flag values named after the Win32 CDS_
 * display-settings constants. It also holds a sequential-layout point struct with two 64-bit
 * fields, and the registry path and value names used elsewhere, such as DbgLevel, which LOGGER
 * reads.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ucMonitor.Helper
{
	public enum CallType
	{
		Check,
		Set
	}

	/// <summary>
	/// Flags lets values combine bitwise. For example, CDS_UPDATEREGISTRY | CDS_SET_PRIMARY is
	/// 0x11.
	/// </summary>
	[Flags]
	internal enum DisplaySettingsFlags : int
	{
	    CDS_NONE = 0,
	    CDS_UPDATEREGISTRY = 0x00000001,
	    CDS_TEST = 0x00000002,
	    CDS_FULLSCREEN = 0x00000004,
	    CDS_GLOBAL = 0x00000008,
	    CDS_SET_PRIMARY = 0x00000010,
	    CDS_VIDEOPARAMETERS = 0x00000020,
	    CDS_ENABLE_UNSAFE_MODES = 0x00000100,
	    CDS_DISABLE_UNSAFE_MODES = 0x00000200,
	    CDS_RESET = 0x40000000,
	    CDS_RESET_EX = 0x20000000,
	    CDS_NORESET = 0x10000000,
	}

    /// <summary>
    /// Sequential layout keeps x before y in memory, so the struct can be marshalled field by
    /// field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct POINTL
    {
        private Int64 x;
        private Int64 y;
    }

    public static class GDefine
    {
        public const string RegistryPath = @"Software\norrano\gcc\sidekick";
        public const string APLinkVisable = "APLinkVisable";
        public const string APLinkState = "APLinkState";
        public const string DbgLevel = "DbgLevel";
        public const string AppName = "Sidekick";
        public const string OSD_Pivot_Support = "OSDPivotSupport";
        public const string OSD_Pivot_Auto = "OSDPivotAuto";
        public const string OSD_Pivot_Screens = "Screens";
        public const string OSD_Pivot_Counts = "OSD_Counts";
    }

}
