namespace LedLib2
{
    /// <summary>
    /// Raw values of this enum are what nStyle in VGA_SETTING carries; Off is -1 so every real
    /// style stays at zero or above.
    /// </summary>
    public enum VLED_STYLE
    {
        Off = -1,
        Still = 0,   // in EasyTune: Fusion
        Breath = 1,
        Flash = 2,
        DFlash = 3,  // a.k.a. : Double-Flash, Fast-Flash
        Condition = 4, //in EasyTune
        Beat = 5, // a.k.a. : Music

        /// <summary>
        /// Values from 101 up are commands, not visible styles, and sit apart from the 0-5 effect
        /// range.
        /// </summary>
        NoAction = 101, // to support Torus LED
        Auto = 102,
        SetColor = 103,
        SetBrightness = 104,
        SetSpeed = 105
    }

    /// <summary>
    /// Speeds run on a 1 to 10 scale; DCare at 101 is outside that scale and marks the speed as not
    /// applying.
    /// </summary>
    public enum VLED_SPEED
    {
        Slow = 1,
        Normal = 5,
        Fast = 10,
        DCare = 101
    }

    public enum VLED_TYPE
    {
        NotSupported = 0,
        SevenColors = 1,
        TrueColor_V1 = 2,
        TrueColor_V2 = 3,
        VLED_DUAL_COLOR = 4
    }

    /// <summary>
    /// Plain sequential struct of ints, uint and bools with no explicit layout, so field order here
    /// is the order the fields are laid out in.
    /// </summary>
    public struct VGA_SETTING
    {
        public bool bOn;
        public int    nStyle;
        public int    nSpeed;
        public uint   uLedClr;
        public int    nSelectCard; // None select: -1, 000:master_card, 001:slave_card1, 002:slave_card2
        /// <summary>
        /// Takes the values of VGA_CMD: 1 apply, 2 apply and save, 3 exit.
        /// </summary>
        public int    nLedCmd;      // 1:apply, 2:apply and save, 3:none
        public int    nLedType;     // 0 is no available led, 1 is 7 color, 2 is true color
        public bool   bRandom;      // 0 disable, 1 enable
        public int    nGpuCount;    // count of how many cars , 0  
        public int    nVariation;   // variation id
        public int    nRangeMax;    // range max value
        public int    nRangeMin;    // range min value
    }

    /// <summary>
    /// Values match the nLedCmd codes in VGA_SETTING, so they must stay 1, 2 and 3.
    /// </summary>
    public enum VGA_CMD
    {
        ApplySetting = 1,
        ApplyAndSave = 2,
        Exit = 3
    }
}
