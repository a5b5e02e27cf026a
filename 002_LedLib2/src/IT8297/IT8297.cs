using System;
using LedLib2;
using System.Runtime.InteropServices;

namespace LedLib2.IT8297
{
    /// <summary>
    /// Byte values go to the controller unchanged. Blocks: 0-16 basic modes, 50-56 extra modes with
    /// Off at 50, 100-120 extended modes. Entries cannot be renumbered.
    /// </summary>
    public enum LMode_8297 : byte
    {
        Null            = 0   ,
        Static          = 1   ,
        Pulse           = 2   ,
        Flash           = 3   ,
        ColorCycle      = 4   ,
        Meteor          = 5   ,
        Wave            = 6   ,
        Ripple          = 7   ,
        Random          = 8   ,
        Wava1           = 9   ,
        Wave2           = 10  ,
        Wave3           = 11  ,
        Wave4           = 12  ,
        Wave5           = 13  ,
        Wave6           = 14  ,
        Wave7           = 15  ,
        Wave8           = 16  ,
        Off             = 50  ,
        DFlash          = 51  ,
        Transition      = 52  ,
        Demo            = 53  ,
        FlashUseBeatMode  = 54  ,
        DFlashUseBeatMode = 55  ,
        Beat              = 56  ,
        SWave             = 100 ,
        StarSlide              = 101 ,
        SMeteor                = 102 ,
        Shaking                = 103 ,
        Explode                = 104 ,
        Recover                = 105 ,
        DoubleMeteor           = 106 ,
        ColorStack             = 107 ,
        ColorStack_Mono        = 108 ,
        ColorRain              = 109 ,
        ColorRain_Mono         = 110,
        DWave1                 = 111 ,
        SWaveMode1             = 112 , // SWave
        DG_Static              = 113 ,
        DG_Pulse               = 114 ,
        DG_Flash               = 115 ,
        DG_DFlash              = 116 ,
        DG_ColorCycle          = 117 ,
        Monitor_Mode0          = 118 , 
        Monitor_Mode1          = 119 , 
        Monitor_Mode2          = 120,
    }

    /// <summary>
    /// dont_care at -1 means no particular strip; strips 0 to 3 are indexes.
    /// </summary>
    public enum SeletStrip
    {
        dont_care   = -1,
        strip0      =  0,
        strip1      =  1,
        strip2      =  2,
        strip3      =  3
    }

    public enum McuOnDevice : byte
    {
        Demo                 = 0x00,    // software
        Motherboard          = 0x01,    // developing
        LEDBox               = 0x02,    // AC300w_case
        Monitor              = 0x03,
        Others               = 0x04,
        UsbDongle            = 0x05,
        /// <summary>
        /// 100 is reported when detection fails, not a device kind.
        /// </summary>
        UnknwonDevices       = 100     // the action failed
    }

    /// <summary>
    /// These are fixed byte values for the two strips, not indexes 0 and 1.
    /// </summary>
    public enum LED_Strip : byte
    {
        Strip_0   =    0x58,
        Strip_1   =    0x59
    }

    public enum AccessBuffer
    {
        Read  = 0,
        Write = 1
    }

    /// <summary>
    /// The four time bases count in 2 ms steps, so 500 means 1 second. Colours are packed B, G, R
    /// within the uint.
    /// </summary>
    public struct DataFormat_8297
    {
        public UInt32 Zone_Sel0;            // [9:0] =MULTI
        public UInt32 Zone_Sel1;            // [9:0] =SINGLE
        public byte Reserve0;
        public byte Mode_Sel;
        public byte MaxBrightness;
        public byte MinBrightness;
        public UInt32 dwColor0;            // B G R
        public UInt32 dwColor1;            // B G R
        public UInt16 wTime_base0;         // @2ms
        public UInt16 wTime_base1;         // @2ms
        public UInt16 wTime_base2;         // @2ms
        public UInt16 wTime_base3;         // @2ms
        public byte CtrlVal0;              // use for flash mode
        public byte CtrlVal1;              // use for some function
        public byte CtrlOem0;              // use for some function: current brightness
        public byte CtrlOem1;              // current color index
    }
    
    /// <summary>
    /// Pack=1 in field order gives a fixed 64-byte report (sequential, since a 64-bit runtime refuses the
    /// array reference at the unaligned explicit offset 12): ProductString takes 28 bytes from
    /// 12 to 39 and Reserve1 ends at 63.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]  
    public struct IT8297_Info
    {
        /* 0 */   public byte ReportId;
        /* 1 */   public byte Product;                       // MB:1 / LB:2
        /* 2 */   public byte DeviceNum;
        /* 3 */   public byte TotalLED;	                  // T values for MB,    Led count for LEDBox
        /* 4 */   public uint FW_Ver;	                      // 4 byte Value
        /* 8 */   public ushort Strip_Ctrl_Length0;          // T will Set I2C Burst Read/write length 1-14
        /* 10 */  public ushort Reserve0;                    // T: Channel 2 = Reserved
        /// <summary>
        /// ByValArray needs exactly 28 bytes; a shorter array passed in will not marshal.
        /// </summary>
        /* 12 */  [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)] public byte[] ProductString;
        /// <summary>
        /// Offsets run CalStrip3 at 40 and then strips 0, 1, 2, so the field order here is not
        /// numeric.
        /// </summary>
        /* 40 */  public uint CalStrip3;          // T!!!
        /* 44 */  public uint CalStrip0;          // base on my machine
        /* 48 */  public uint CalStrip1;
        /* 52 */  public uint CalStrip2;
        /* 56 */  public uint ChipId;
        /* 60 */  public uint Reserve1;
    }

    /// <summary>
    /// Also 64 bytes: the DataFormat_8297 sits inline at offset 16 and fills 32 bytes, up to 47, so
    /// CalStrip0 begins at 48.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack=1)]  
    public struct LEDBox_IT8297_Info
    {
        [FieldOffset(0)]   public byte ReportId;
        [FieldOffset(1)]   public byte Product;                       // MB:1 / LB:2
        [FieldOffset(2)]   public byte DeviceNum;
        [FieldOffset(3)]   public byte TotalLED;	                  // T values for MB,    Led count for LEDBox
        [FieldOffset(4)]   public uint FW_Ver;	                      // 4 byte Value
        [FieldOffset(8)]   public uint Reserve0;
        [FieldOffset(12)]  public uint Reserve1;
        /// <summary>
        /// If any field is added to DataFormat_8297 it grows past 32 bytes and overlaps CalStrip0.
        /// </summary>
        [FieldOffset(16)]  public DataFormat_8297 Parameter;
        [FieldOffset(48)]  public uint CalStrip0;          // base on my machine
        [FieldOffset(52)]  public uint CalStrip1;
        [FieldOffset(56)]  public uint RGBCali;
        [FieldOffset(60)]  public uint Reserve3;
    }

    [Serializable()]
    public struct HID_ReportByteLengt
    {
        /// <summary>
        /// Lengths of the feature, input and output HID reports for the device, in bytes.
        /// </summary>
        public UInt16 FeatureLength;
        public UInt16 InputReportLength;
        public UInt16 OutputReportLength;
    }

    [Serializable()]
    public struct Connected_Devices
    {
        public int devNum;
        public McuOnDevice device;
    };
}
