using System;
using System.Security;
using System.Runtime.InteropServices;

namespace Norrano.ULightingEffects.Devices.Patriot.MemoryModule
{
    /// <summary>
    /// The values must fit in a byte, because they are passed as the P_Sel byte of SetPattern.
    /// </summary>
    enum PatriotLedMode
    {
        Clean = 0,
        Breath = 1,
        Viper = 2,
        Heartbeat = 3,
        Marquee = 4,
        Raindrop = 5,
        Aurora = 6,
        Static = 7,
        ColorCycle = 8,
        DarkOff = 100,
        McuSlefControl = 0xFA
    }

    /// <summary>
    /// This loads a different DLL from the Galax methods even though the entry-point names are the
    /// same, so the two classes must not be merged.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    public static class PatriotNativeMethods
    {
        /// <summary>
        /// The name of the DLL
        /// </summary>
        [NonSerialized]
        public const string ModuleName = "MSIO32.dll";

        /// <summary>
        /// Initialize SMBus Driver
        /// </summary>
        /// <param name="hwnd">The current hwnd.</param>
        [DllImport(ModuleName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError = false)]
        public static extern bool InitializeSMB(IntPtr hwnd);

        /// <summary>
        /// Sets the pattern.
        /// </summary>
        /// <param name="P_Sel">The p_ sel.</param>
        /// <param name="P_Intelval">The p_ intelval.</param>
        [DllImport(ModuleName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError = false)]
        public static extern void SetPattern(byte P_Sel, byte P_Intelval);

        /// <summary>
        /// Sets the RGB value.
        /// </summary>
        /// <param name="Channel_Cnt">The channel_ cnt.</param>
        /// <param name="value_R">The value_R.</param>
        /// <param name="value_G">The value_G.</param>
        /// <param name="value_B">The value_B.</param>
        [DllImport(ModuleName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError = false)]
        public static extern void SetRGB(byte Channel_Cnt, byte value_R, byte value_G, byte value_B);

        /// <param name="Data0">The data0.</param>
        /// <param name="Data1">The data1.</param>
        /// <param name="Data2">The data2.</param>
        /// <param name="Data3">The data3.</param>
        [DllImport(ModuleName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError = false)]
        public static extern void RGBI2CMode(byte Data0, byte Data1, byte Data2, byte Data3);

        /// <summary>
        /// Shuts down the SMBus driver.
        /// </summary>
        [DllImport(ModuleName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError = false)]
        public static extern void ShutdownSMB();

    }
}
