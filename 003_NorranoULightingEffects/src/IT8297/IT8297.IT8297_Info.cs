using System.Runtime.InteropServices;

namespace Norrano.ULightingEffects.IT8297
{
    /// <summary>
    /// Sequential order with Pack=1 pins this to a 64-byte layout: the last uint sits at offset 60.
    /// ProductString takes 32 bytes from 12 to 43, so CalStrip0 starts at 44.
    /// </summary>
    [StructLayout(LayoutKind.Sequential,Pack=1)]
    public struct IT8297_Info         
    {
        public byte ReportId;
        public byte Product;
        public byte DeviceNum;
        public byte TotalLED;
        public uint FW_Ver;
        public ushort Strip_Ctrl_Length0;
        public ushort Reserve0;

        /// <summary>
        /// SizeConst fixes the array at exactly 32 bytes, and the array must be that length when
        /// marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] ProductString;
        public uint CalStrip0;
        public uint CalStrip1;
        public uint CalStrip2;
        public uint ChipId;
        public uint Reserve1;
    }
}
