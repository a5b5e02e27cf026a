using System;

namespace LedLib2.LedDevsUseIT8232
{
    /// <summary>
    /// These byte values are device codes (0xCA, 0xCC), not indexes; 0 means none found.
    /// </summary>
    public enum LedDevsUseIT8232 : byte
    {
        Unknown_Device      = 0x00,
        MDot2_SSD            = 0xCA,
        PCIe_SSD        = 0xCC
    }

    /// <summary>
    /// 255 keeps whatever mode is running; values from 100 up are extended modes.
    /// </summary>
    public enum IT8232_LedMode : byte
    {
        Null            = 0   ,
        Static          = 1   ,
        Pulse           = 2   ,
        Flash           = 3   ,
        ColorCycle      = 4   ,
        Meteor          = 5   ,
        Wave            = 6   ,
        Ripple          = 7   ,
        DFlash              = 100 ,
        Pulse_ColorCycle    = 101   , // ColorCycleIntensity
        Meteor_Mono         = 102,
        Ripple_Mono         = 103,  
        KeepCurrentMode     = 255   ,
    }

    // 2014/11/13 4-2 change Feature Report Format
    public struct DataFormat_8232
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
}
