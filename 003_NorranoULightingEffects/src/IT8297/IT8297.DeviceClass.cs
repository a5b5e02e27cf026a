using System.Runtime.InteropServices;

namespace Norrano.ULightingEffects.IT8297
{
    /// <summary>
    /// Explicit offsets pin this to a 64-byte layout: the last uint sits at offset 60.
    /// ProductString takes 32 bytes from 12 to 43, so CalStrip0 starts at 44.
    /// </summary>
    [StructLayout(LayoutKind.Explicit,Pack=1)]
    public struct IT8297_Info         
    {
        [FieldOffset(0)]   public byte ReportId;
        [FieldOffset(1)]   public byte Product;
        [FieldOffset(2)]   public byte DeviceNum;
        [FieldOffset(3)]   public byte TotalLED;
        [FieldOffset(4)]   public uint FW_Ver;
        [FieldOffset(8)]	 public ushort Strip_Ctrl_Length0;
        [FieldOffset(10)]  public ushort Reserve0;

        /// <summary>
        /// SizeConst fixes the array at exactly 32 bytes, and the array must be that length when
        /// marshalled.
        /// </summary>
        [FieldOffset(12)]  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] ProductString;
        [FieldOffset(44)]  public uint CalStrip0;     
        [FieldOffset(48)]  public uint CalStrip1;     
        [FieldOffset(52)]  public uint CalStrip2;
        [FieldOffset(56)]  public uint ChipId;
        [FieldOffset(60)]  public uint Reserve1;                                                     
    }
}
