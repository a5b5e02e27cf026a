/*
 * Declares the native LED calls imported from SDKDLL.dll with the cdecl convention, plus a helper
 * that splits a packed color into bytes. The calls after SetControlDevice take no device argument,
 * so callers must select a device first.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace LedLib2.GarleLixLedDevice
{
    public static class Lib_fun
    {
        public enum LAYOUT_KEYBOARD
        {
            LAYOUT_UNINIT,
            LAYOUT_US,
            LAYOUT_EU
        };

        private const string ModuleName = "SDKDLL.dll";

        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetControlDevice(
            CM_LED_Device devIndex
        );

        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte IsDevicePlug();

        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte EnableLedControl(
            bool bEnable
        );

        /// <summary>
        /// By default, the bool return is marshaled as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetFullLedColor(
            byte r,
            byte g,
            byte b
        );

        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte SwitchLedEffect(
            EFF_INDEX iEffectIndex
        );

        /// <summary>
        /// BitConverter uses machine byte order. On little-endian machines, 0x11223344 gives {0x44,
        /// 0x33, 0x22, 0x11}, which is why callers read blue from index 0 and red from index 2.
        /// </summary>
        public static byte[] Int_To_Color(uint Argb)
        {
            return BitConverter.GetBytes(Argb);

        }
    }
}
