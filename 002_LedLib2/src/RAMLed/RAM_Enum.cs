using System.Linq;
using LedLib2;
using System.Drawing;

namespace LedLib2.RAMLed
{
    /// <summary>
    /// Numbers are stored codes; append new vendors at the end instead of renumbering.
    /// </summary>
    public enum RAM_Manufacturer
    {
        Unknown             = 0,
        Kingston            = 1,
        Corsair             = 2,
        Apacer              = 3,
        Micron              = 4,
        DDR_Use_IT8295      = 5,
        ENE_TECH            = 6,
        Patriot             = 7,
        Ballistix           = 8,
        SELTEVIA_DDR_Use_IT8295 = 9,
        Corsair_V2          = 10,
        Galax               = 11,
        SELTEVIA_DDR_Use_IT8295_V2 = 12,
    };

    public enum ApacerLedMode
    {
        Unknow = -1,
        /// <summary>
        /// Turns lighting off when the module goes back to normal DRAM mode.
        /// </summary>
        Default = 1,  //"Lighting off" when the LED mode shifts back to normal DRAM mode
        Back_Forth = 2,
        Cycle = 3,
        Meteor = 4,
        Breah = 5,
        Flash = 6,
        Spectrum = 7,
        Static = 8,
        Domino = 9,
        Twinking = 16,
        Close = 255
    };

    public enum PatriotLedMode : byte
    {
        Clean          = 0, 
        Breath         = 1, 
        Viper          = 2, 
        Heartbeat      = 3, 
        Marquee        = 4, 
        Raindrop       = 5, 
        Aurora         = 6, 
        Static         = 7, 
        ColorCycle         = 8,
        /// <summary>
        /// 0x64 keeps the previous effect and 0xFA hands control back to the module's own mode;
        /// neither is a selectable effect.
        /// </summary>
        DarkOff          = 0x64, // no LED mode is selected; LED effect will be same as previous one
        McuSlefControl   = 0xFA  // LED effect will reply on intellegent mode of Patriot original control mode
    }

    /// <summary>
    /// These values are raw pattern bytes, not a sequence, so they cannot be used as indexes.
    /// </summary>
    public enum BallistixRamLedMode
    {
        PatternType_off = 0,
        PatternType_Still = 0xc7,
        PatternType_Breath = 0x67,
        PatternType_Flash = 0xb7,
        PatternType_Auto = 0x10,
        PatternType_default = 0x90
    }

    /// <summary>
    /// This is the shared mode list that vendor-specific mode sets are mapped from; -1 means
    /// unknown.
    /// </summary>
    public enum RAM_LedMode
    {
        Unknown = -1,
        Off = 0,
        Still = 1,
        Breath = 2,
        Flash = 3,
        DFlash = 4,
        Cycle = 5,
        Rainbow = 6,
        Seltevia_Breath_Wave = 7,
        Seltevia_Mono_Meteor = 8,
        Seltevia_Color_Meteor = 9,
        Seltevia_Mono_Ripple = 10,
        Seltevia_Color_Ripple = 11,
        Seltevia_Breath_Wave_V2 = 12,
    };

    /// <summary>
    /// Static and Breath use one colour; Cycle and Breath_Cycle only work on Color Raider memory.
    /// </summary>
    public enum CorsairLedMode
    {
        Unknown = -1,
        Static = 0,      // 選擇單一顏色
        Cycle = 1,       // 只能使用於 Color  Raider 記憶體
        Breath = 2,      // 選擇單一顏色
        Breath_Cycle = 3 // 只能使用於 Color  Raider 記憶體
    };

    public enum KingstonLedMode
    {
        Unknown = -1,
        /// <summary>
        /// 0 leaves the current mode unchanged rather than switching lighting off; Off is 1.
        /// </summary>
        KeepCurrentMode = 0,
        Off = 1,
        Running = 2,
        Breath = 3,
        ColorCycle = 4,
        Rainbow = 5,
        Blink = 6,
        DBlink = 7,
        Meteor = 8,
        Static = 9
    };

    public enum MicronLedMode
    {
        Unknown = -1,
        Cycle = 0,
        Breah = 1,
        Static = 2,
        Alarm = 3,
        Vibrate = 4
    };

    public enum GalaxLedMode : byte
    {
        OFF          = 0,
        Static       = 1,   //color always on
        Breathing    = 2,   //color change from dimmest to brightest and then reverse
        Flash        = 3,   //color change on and off
        DoubleFlash  = 4,   //color switch on and off with double flash pattern
        Rainbow      = 5,   //transition from multiple colors
        Aurora       = 6,   //Colors flowing and blending back and forth , stripe mode
        Meteor       = 7,   //Meteor and dotting
        Marquee      = 8,   //Marquee like falling star
        Twinkling    = 9,   //Twinkling stars
        ColorCycle   = 10,
        /// <summary>
        /// 255 means no mode has been chosen.
        /// </summary>
        Unspecified  = 255
    };

    // columns of MCU_8297.CycleTiming: period and per-step time
    public enum en_Timing
    {
        Rainbow_t0 = 0,
        Rainbow_t1 = 1,
    }

    
}
