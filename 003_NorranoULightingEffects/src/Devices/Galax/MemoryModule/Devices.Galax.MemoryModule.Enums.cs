using System;
using System.Security;
using System.Runtime.InteropServices;

namespace Norrano.ULightingEffects.Devices.Galax.MemoryModule
{
    /// <summary>
    /// The values are passed as the LedMode byte of the native effect calls, so each one must fit
    /// in a byte.
    /// </summary>
    enum GalaxLedMode
    {
        OFF = 0x00,
        Static = 0x01,
        Breathing = 0x02,
        Flash = 0x03,
        DoubleFlash = 0x04,
        Rainbow = 0x05,
        Aurora = 0x06,
        Meteor = 0x07,
        Marquee = 0x08,
        Twinkling = 0x09,
        ColorCycle = 0x0a,

        Unspecified = 0xFF
    }

    /// <summary>
    /// Suppressing the security stack walk makes every call into the native driver skip the
    /// unmanaged-code permission check.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    public static class GalaxNativeMethods
    {
        /// <summary>
        /// The name of the DLL
        /// </summary>
        [NonSerialized]
        public const string ModuleName = "MsIo32_Galax.dll";

        /// <summary>
        /// Initialize SMBus Driver
        /// </summary>
        /// <param name="hwnd">The current hwnd.</param>
        [DllImport(ModuleName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError = false)]
        public static extern bool InitializeSMB(IntPtr hwnd);

        /// <summary>
        /// Sets the galax effect.
        /// </summary>
        [DllImport(ModuleName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError = false)]
        public static extern void SetGAEffect(
            byte Reserve0,
            byte LedMode,
            byte MaxBrightness,
            byte MinBrightness,
            uint dwColor,
            ushort wTime0,
            ushort wTime1,
            ushort wTime2,
            byte CtrlVal0,
            byte CtrlVal1);

        /// <param name="para_1">The para_1.</param>
        /// <param name="para_2">The para_2.</param>
        /// <param name="para_3">The para_3.</param>
        /// <param name="para_4">The para_4.</param>
        [DllImport(ModuleName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError = false)]
        public static extern void RGBSMBCMD(
            byte para_1,
            byte para_2,
            byte para_3,
            byte para_4);


        /// <summary>
        /// Sets the galax effect.
        /// </summary>
        /// <param name="LedMode">The LED mode.</param>
        /// <param name="Speed">The speed.</param>
        /// <param name="ColorIndex">Index of the color.</param>
        /// <param name="dwColor">Color of the dw.</param>
        [DllImport(ModuleName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError = false)]
        public static extern void SetGalaxEffect(byte LedMode, ushort Speed, byte ColorIndex, uint dwColor);

        /// <summary>
        /// Shut down the SMBus driver
        /// </summary>
        [DllImport(ModuleName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError = false)]
        public static extern void ShutdownSMB();
    }
}
