using System;
using System.Runtime.InteropServices;

namespace LedLib2.TalmeLin
{
    // Configurations handed to InvkGvLedLib: X = cases/coolers/headset (one colour),
    // M = mice, K = keyboards (colour per key).

    [StructLayout(LayoutKind.Sequential)]
    public struct GVLED_XCFG
    {
        /// <summary>
        /// Sequential layout means this field order is the native layout. Reordering or inserting
        /// fields in any of these structs shifts every later field.
        /// </summary>
        public int nType;
        public int nSpeed;
        public int nBright;
        public uint clrArray;

        public GVLED_XCFG(int _type, int _speed, int _bright, uint _color)
        {
            nType = _type;
            nSpeed = _speed;
            nBright = _bright;
            clrArray = _color;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GVLED_MCFG
    {
        /// <summary>
        /// Without MarshalAs, a bool field marshals as a 4-byte Win32 BOOL, so it takes the same
        /// space as the ints after it.
        /// </summary>
        public bool bBackLight;
        public int nSpeed;
        public int nBright;
        public uint uColor;
        public int nType;

        public GVLED_MCFG(bool _backLight, int _speed, int _bright, uint _color, int _type)
        {
            bBackLight = _backLight;
            nSpeed = _speed;
            nBright = _bright;
            uColor = _color;
            nType = _type;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GVLED_KCFG
    {
        public int nType;
        public int nSpeed;
        public int nBright;
        public int nCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 132)]
        public uint[] clrArray;

        public GVLED_KCFG(int _type, int _speed, int _bright)
        {
            nType = _type;
            nSpeed = _speed;
            nBright = _bright;
            nCount = 0;
            // Sized to match SizeConst so the fixed 132-slot native array is filled.
            // default(GVLED_KCFG) leaves it null and nCount zero.
            clrArray = new uint[132];
        }
    }

    // one bit per device in GBLedDevCtrlObject.ldevConnectState
    [Flags]
    public enum GbLDevID : uint
    {
        /// <summary>
        /// Each ID is a single bit, so several connected devices OR into one mask. A new ID needs
        /// an unused power of two.
        /// </summary>
        LDEV_XK700 = 0x0001,
        LDEV_XM300 = 0x0002,
        LDEV_XH300 = 0x0004,
        LDEV_AK700 = 0x0008,
        LDEV_AM300 = 0x0010,
        LDEV_LEDPAD = 0x0020,
        LDEV_AOR_H5 = 0x0040,
        LDEV_XC300W = 0x0080,
        LDEV_XC700W = 0x0100,
        LDEV_XTC700 = 0x0200,
        LDEV_ATC700 = 0x0400,
        LDEV_AC300W = 0x0800,
    }

    public class GbLDevConntNotifydEventArgs : EventArgs
    {
        public uint conntState
        { get; set; }

        public GbLDevConntNotifydEventArgs()
        {
            // Zero means no device bit is set.
            conntState = 0x0;
        }
    }
}
