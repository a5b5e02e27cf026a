using System;
using System.Runtime.InteropServices;

namespace LedLib2.GBPeripheralsLedAPI
{
    // Configurations handed to the peripherals LED SDK (InvkGvLedApi), one per device family.

    [StructLayout(LayoutKind.Sequential)]
    public struct GVLEDSDK_VER
    {
        /// <summary>
        /// Sequential layout fixes the field order, so MajorVer must stay first and MinroVer
        /// second, 8 bytes in all.
        /// </summary>
        public int MajorVer;
        public int MinroVer;

        public GVLEDSDK_VER(int _major, int _minor)
        {
            MajorVer = _major;
            MinroVer = _minor;
        }
    }

    /// <summary>
    /// Every field here is 4 bytes wide, so the struct is 8 × 4 = 32 bytes with no padding. The
    /// field order must match what the SDK reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GVLED_CFG_V1
    {
        public int nType;
        public int nSpeed;
        public uint dwTime1;
        public uint dwTime2;
        public uint dwTime3;
        public int nMaxBright;
        public uint dwColor;
        public int nSync;

        public GVLED_CFG_V1(int _type, uint _t1, uint _t2, uint _t3, int _maxBright, uint _color)
        {
            nType = _type;
            // nSpeed and nSync are not constructor arguments and always start at 0. Set them on
            // the struct afterwards if another value is needed.
            nSpeed = 0;
            dwTime1 = _t1;
            dwTime2 = _t2;
            dwTime3 = _t3;
            nMaxBright = _maxBright;
            dwColor = _color;
            nSync = 0;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GVLED_ATC800CFG
    {
        public int nArea;
        public int nSpeed;
        public int nBright;
        public int nGlobalClr;
        public uint lGlobalClr;
        public int nType;
        public int nClrIndex;
        public uint lFrontClr;
        /// <summary>
        /// ByValArray places the 8 colours inline in the struct instead of passing a pointer. The
        /// constructor allocates exactly 8 entries to match.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] lFan1Clr;

        public GVLED_ATC800CFG(int _area, int _speed, int _bright, int _globalClr, uint _lGlobalClr, int _type, int _clrIndex, uint _frontClr, uint _fanClr0, uint _fanClr1)
        {
            nArea = _area;
            nSpeed = _speed;
            nBright = _bright;
            nGlobalClr = _globalClr;
            lGlobalClr = _lGlobalClr;
            nType = _type;
            nClrIndex = _clrIndex;
            lFrontClr = _frontClr;
            // Only the first two fan colours come from the constructor; entries 2 to 7 stay 0.
            lFan1Clr = new uint[8];
            lFan1Clr[0] = _fanClr0;
            lFan1Clr[1] = _fanClr1;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GVLED_VCFG_N20
    {
        public int nType;
        public int nSpeed;
        public int nBright;
        public int nClrIndex;
        public int nGlobalClr;
        public uint lGlobalClr;
        public uint lFrontClr;
        public uint lBackClr;
        public uint lSideClr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] lFan1Clr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] lFan2Clr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] lFan3Clr;

        public GVLED_VCFG_N20(int _type, int _speed, int _bright, int _clrIndex, int _globalClr, uint _lGlobalClr, uint _frontClr, uint _backClr, uint _sideClr)
        {
            nType = _type;
            nSpeed = _speed;
            nBright = _bright;
            nClrIndex = _clrIndex;
            nGlobalClr = _globalClr;
            lGlobalClr = _lGlobalClr;
            lFrontClr = _frontClr;
            lBackClr = _backClr;
            lSideClr = _sideClr;
            // All three fan arrays start as 8 zeros and are left for the caller to fill.
            lFan1Clr = new uint[8];
            lFan2Clr = new uint[8];
            lFan3Clr = new uint[8];
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GVLED_KCFG2
    {
        public int nType;
        public int nSpeed;
        public int nGlobalClr;
        public int nBright;
        public int nCount;
        public int nStartWay;
        public int nTimes;
        /// <summary>
        /// Only the order and type of each field reach the SDK, not its name, so this field keeps
        /// its place between nTimes and nAngle.
        /// </summary>
        public int nWidht;
        public int nAngle;
        /// <summary>
        /// With 9 ints and two 132-entry arrays of 4-byte values, the struct is 36 + 528 + 528 =
        /// 1092 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 132)]
        public uint[] clrArray;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 132)]
        public int[] iEachKeyArr;

        public GVLED_KCFG2(int _type, int _speed, int _globalClr, int _bright)
        {
            nType = _type;
            nSpeed = _speed;
            nGlobalClr = _globalClr;
            nBright = _bright;
            nCount = 0;
            nStartWay = 0;
            nTimes = 0;
            nWidht = 0;
            nAngle = 0;
            // Both arrays are allocated at their declared size of 132 and start zeroed, like
            // nCount and the other counters above.
            clrArray = new uint[132];
            iEachKeyArr = new int[132];
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GVLED_M5CFG
    {
        public int nType;
        public uint uColor;
        public int nBright;
        public int nSpeed;
        public int nGlobalClr;
        /// <summary>
        /// The 16 ints sit inline, so the whole struct is 5 × 4 + 16 × 4 = 84 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public int[] iEachKeyArr;

        public GVLED_M5CFG(int _type, uint _color, int _bright, int _speed, int _globalClr)
        {
            nType = _type;
            uColor = _color;
            nBright = _bright;
            nSpeed = _speed;
            nGlobalClr = _globalClr;
            iEachKeyArr = new int[16];
        }
    }

    /// <summary>
    /// Both properties stay 0 until the sender fills them.
    /// </summary>
    public class GbLPeriphsConntNotifydEventArgs : EventArgs
    {
        public int iConntState
        { get; set; }

        public int iDevId
        { get; set; }

        public GbLPeriphsConntNotifydEventArgs()
        {
            iConntState = 0x0;
            iDevId = 0x0;
        }
    }
}
