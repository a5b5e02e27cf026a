using System;


namespace LedLib2
{
    /// <summary>
    /// Used to tell the CPU vendor platforms apart. Unknown = 0 is the default value.
    /// </summary>
    public enum PLATFORM
    {
        // [1.0.0.242] Add platform enum
        Unknown = 0,
        Intel = 1,
        AMD = 2,
    }

    // MB的晶片類型
    public enum LED_CTRL_BY
    {
        /// <summary>
        /// Identifies which chip drives the motherboard LEDs. Unknown = 0 is the default value.
        /// </summary>
        Unknown = 0,
        CannonLake_PCH = 1,
        IT8686 = 2,
        IT8688 = 3,
        IT8295 = 4,
        IT8297 = 5,
        UNKNOWN = Unknown,
    }

    // 燈光速度類型: 快速 / 正常 / 減速 / 未知
    public enum LED_SPEED
    {
        /// <summary>
        /// Values run from fastest at 0 to slowest at 2. Unknown sits at 101 so that it stays
        /// outside that ordered range.
        /// </summary>
        Fast = 0,
        Normal = 1,
        Slow = 2,
        Unknown = 101,
    }

    /// <summary>
    /// Holds one DivisState for each of two divisions of the MCU.
    /// </summary>
    public struct McuMode
    {
        public DivisState mcuDivis_1;
        public DivisState mcuDivis_2;
    }

    // Script動作樣式
    public enum McuActMode
    {
        Normal = 0,
        Demo = 1,
        Beat = 2,
    }

    //  [1.0.0.137] 主機板上有幾顆MCU, 儲存在XML裏面, 用于控制器初始化.
    //  目前已知的類型:
    //  (1) IT7236, 用于所有B360平台主機板, B365平台主機板, 以及Intel X299平台主機板的PCH + MCU配置.
    //
    //  [1.0.2.8] 增加新的MCU類型用于星級板
    //  (2) IT8295, Main chip for Monoc
    //  (3) IT8297, RGB controller
    public enum McuOnMB
    {
        /// <summary>
        /// Values are stored in XML and used for controller initialization, so the existing numbers
        /// must not change.
        /// </summary>
        Mcu_Unknown = 0,
        Mcu_IT7236 = 1,
        Mcu_IT8295 = 2,
        Mcu_IT8297 = 3,
        DDR4_AFTER = Mcu_Unknown,
    }


    // 主機板的平台類型
    public enum MBIdentify
    {
        /// <summary>
        /// Intel boards occupy 1..99 and AMD boards start at 101. Keep new entries inside their
        /// vendor's range.
        /// </summary>
        UnknownMB = 0,
        I_200Ser = 1,
        I_X299 = 2,
        I_B360 = 3,
        I_Z370 = 4,
        I_H370 = 5,
        I_Z390 = 6,
        I_H310 = 7,
        I_B365 = 8,             // add for B365
        I_C621 = 9,             //  [1.0.0.240] add for Intel C621 chipset
        I_X299G = 10,           //  [1.0.1.2] add for X299 Gaming MB

        A_AM4 = 101,
        A_AX370 = 102,
        A_X399 = 103,
        A_AX470 = 104,
        A_B450 = 105,           //  [1.0.0.149] add for B450
        A_X570 = 106,           //  [1.0.2.18] add for X570
        A_X599 = 107,
        UNKONWN_RIPLEY = UnknownMB,
    }

    //  [1.0.2.8] Current Monochrome platform
    public enum MonocPlatform
    {
        /// <summary>
        /// Z390 has two entries because its monochrome LEDs may be driven either by the PCH or by
        /// the IT8688.
        /// </summary>
        Unknow = 0,
        I_B360_Mono = 1,        
        I_Z370_Mono = 2,        
        I_H370_Mono = 3,        
        I_H310_Mono = 4,        
        A_AM4_Mono = 5, 
        A_B450_Mono = 6,
        I_Z390_Mono_PCH = 7,    
        I_Z390_Mono_IT8688 = 8, 
        I_B365_Mono = 9,        
        UNKNOW = Unknow,
    }

    public enum LedArrayMode
    {
        /// <summary>
        /// Negative values are sentinels rather than hardware modes. NoChange (-1) means keep the
        /// current setting.
        /// </summary>
        UnknownMode = -2,
        NoChange = -1,
        Off = 0,
        Still = 1,
        Flash = 2,
        Beat = 3,
        PatternCycle = 4,
        PatternCycleFlash = 5,
    }

    // 燈效模式種類
    // [1.0.1.8] add ConditionMode
    //  [1.0.1.29] add DFlashMode, StartSlideMode, MeteorMode, ShakingMode, ExpiosionMode
    //  [1.0.1.30] add RecoverMode, DoubleMeteorMode, SWaveMode1
    public enum LedMode
    {
        /// <summary>
        /// The explicit numbers may be stored or exchanged, so append new modes at the end instead
        /// of renumbering.
        /// </summary>
        Unknown = -1,
        Off = 0,
        DarkOff = 1,        // 滅燈(of MonoChrome MB)
        StillMode = 2,      // 常亮
        BreathMode = 3,     // 呼吸
        BeatMode = 4,       // 音樂
        AutoMode = 5,       // 自動
        FlashMode = 6,      // 閃爍
        RandomMode = 7,     // 隨機
        WaveMode = 8,       // 捲動
        SceneMode = 9,      // 場景
        ConditionMode = 10, // 况態變色(of MonoChrome MB)
        DFlashMode = 11,    // 單燈閃爍(of MonoChrome MB)
        StartSlideMode = 12,// 單燈滑動(of MonoChrome MB)
        MeteorMode = 13,    // 渐亮渐滅(of MonoChrome MB)
        ShakingMode = 14,   // 單燈變色(of MonoChrome MB)
        ExpiosionMode = 15, // 渐變(of MonoChrome MB)
        RecoverMode = 16,   // 回復(of MonoChrome MB)  
        DoubleMeteorMode = 17,  // 雙燈渐亮渐滅(of MonoChrome MB)
        SWaveMode1 = 18,        // Roly-poly of MonoChrome MB
        // [1.0.1.17] add 2 enum type below for electroplating Wave1 and Wave2.
        RandomByIT8297 = 19,    // 隨機切換
        Wave1 = 20,             // 波浪花色(12 colors)
        Wave2 = 21,             // 波浪花色(3 colors), 只支援I_H310_Mono
    }

    public enum HWMType
    {
        None = 0,
        Cpu_Temp = 1,
        Sys_Temp = 2,
        Cpu_Fan = 3,
    }

    // [1.0.1.17] Device table for LedCtrlObject::SetLedByDevice()
    // [1.0.2.66] add SelteviaVGA_N20_Fan/SelteviaVGA_N20_Fan_NoBK/SelteviaVGA_N20_WO/SelteviaVGA_N20_WC/SelteviaVGA_NVLINK
    // [1.0.2.77] add CaseAC300Lite/CpuTowerCooler_ATC800/SelteviaMonitor_Model_0/SELTEVIA_Galax_DDR
    //            remove SELTEVIA_Analog_DDR --> DDR_USE_IT8295
    // [1.0.2.80] add SELTEVIA M.2 SSD, SELTEVIA PCIe Gen4 SSD
    public enum ExtLedDev
    {
        /// <summary>
        /// None = -1 lies outside the device table, which starts at 0. Values are explicit and
        /// gap-free up to 72, so append new devices at the end.
        /// </summary>
        None = -1,
        GB_VGACard = 0,
        Kingston_RAM = 1,
        CpuCooler_XTC700 = 2,
        CpuCooler_ATC700 = 3,
        Case_XC300W = 4,
        Case_XC700W = 5,
        Case_AC300W = 6,
        Keyboard_XK700 = 7,
        Keyboard_SELTEVIA_K7 = 8,
        Keyboard_SELTEVIA_K7_104K = 9,
        Keyboard_SELTEVIA_K7_105K = 10,
        Keyboard_SELTEVIA_K7_106K = 11,
        Keyboard_SELTEVIA_K7_109K = 12,
        Keyboard_SELTEVIA_K9 = 13,
        Keyboard_SELTEVIA_K9_104K = 14,
        Keyboard_SELTEVIA_K9_105K = 15,
        Mouse_XM300 = 16,
        Mouse_SELTEVIA_M2 = 17,
        Mouse_SELTEVIA_M3 = 18,
        Mouse_SELTEVIA_M5 = 19,
        Headphone_XH300 = 20,
        Headphone_SELTEVIA_H5 = 21,
        GB_1070IXEB = 22,
        GB_1080IXEB = 23,
        LedPad_P7 = 24,
        FENROTOR_KM780 = 25,
        FENROTOR_MX780 = 26,
        Corsair_RAM = 27,
        Apacer_RAM = 28,
        Micron_RAM = 29,
        TeamGroup_RAM = 30,
        GarleLix_DEV_MKeys_L = 31,
        GarleLix_DEV_MKeys_S = 32,
        GarleLix_DEV_MKeys_L_White = 33,
        GarleLix_DEV_MKeys_M_White = 34,
        GarleLix_DEV_MKeys_M = 35,
        GarleLix_DEV_MKeys_S_White = 36,
        GarleLix_DEV_MMouse_L = 37,
        GarleLix_DEV_MMouse_S = 38,
        GarleLix_DEV_MM520 = 39,
        GarleLix_DEV_MM530 = 40,

        Creative_K08 = 41,
        Creative_M04 = 42,              
        DDR_USE_IT8295 = 43,           

        LiteOn_PCIeSSD = 44,
        Patriot_RAM = 45,
        Ballistix_RAM = 46,
        SELTEVIA_DDR_USE_IT8295 = 47,

        Corsair_RAM_V2 = 48,

        GB_FanBox = 49,

        VGA_N20_FAN = 50,
        VGA_N20_FAN_NO_BK = 51,

        VGA_N20_WO = 52,
        VGA_N20_WC = 53,

        VGA_NVLINK = 54,

        Case_AC300LITE = 55,

        CpuCooler_ATC800 = 56,

        SELTEVIA_Monitor_Model_0 = 57,

        Galax_RAM = 58,

        SELTEVIA_MDot2_SSD = 59,
        Ene_Tech = 60,

        SELTEVIA_PCIe_SSD = 61,

        GB_LedDongle = 62,          //  [1.0.2.91] add GB USB Dongle

        //  [1.0.2.97] add VGA_N166 for RTX 20 SUPER
        VGA_N166 = 63,

        //  [1.0.3.1] add new devices
        GB_GamingBox = 64,
        GB_VGACard2Fan = 65,
        Mouse_SELTEVIA_M4 = 66,
        KLEVV_MDot2_SSD = 67,

        GB_AIO = 68,

        SELTEVIA_Monitor_25 = 69,
        SELTEVIA_CurvMonitor_27 = 70,
        SELTEVIA_DDR_V2 = 71,
        GB_208TIXEB = 72,
    }

    // [1.0.1.17] Device Category table for LedCtrlObject::SetLedByDevice()
    public enum ExtLedDevCategory
    {
        /// <summary>
        /// Unknown = -1 marks a device with no category. Real categories start at 0.
        /// </summary>
        Unknown = -1,
        VgaCard = 0,
        Ram = 1,
        CpuCooler = 2,
        Case = 3,
        Keyboard = 4,
        Mouse = 5,
        Headphone = 6,
        LedPad = 7,
        FanBox = 8,
        VGA_Bridge = 9,
        Monitor = 10,
        MDot2SSD = 11,
        PCIeSSD = 12,
        UsbDongle = 13,

        //  [1.0.3.1] add new devices
        GamingBox = 14,
        VgaCard2Fan = 15,
        WaterCoolingFan = 16,
    }

    // [1.0.1.19] Peripheral's device type
    public enum Peripheral_Device : byte
    {
        /// <summary>
        /// This is a byte-sized type code. DDR and PCIe SSD use the raw codes 0xCE and 0xCC.
        /// </summary>
        Unknown_Device = 0,

        DDR = 0xCE,
        PCIe_SSD_Card = 0xCC,
    }

    // [1.0.1.19] Peripheral's manfacturer
    // [1.0.1.88] For Seltevia SSD
    public enum Peripheral_Manufacturer
    {
        Unknown_Manufacturer = 0,
        TeamGroup = 1,
        LiteOn = 2,
        VColor = 3,
        Norrano = 4,
    }

    // [1.0.1.19] Peripheral's LED(not MB's LED) mode
    // [1.0.1.88] We should keep the Mode Value that already publish, so we can't continue Mode Value.
    public enum Peripheral_LedMode : byte
    {
        /// <summary>
        /// Published values must not move. Mono-only modes therefore start at 100, and 0xFF means
        /// keep the current mode.
        /// </summary>
        Null = 0,
        Static = 1,
        Pulse = 2,
        Flash = 3,
        ColorCycle = 4,
        Meteor = 5,
        Wave = 6,
        Ripple = 7,
        DFlash = 100,           // Mono MB only
        Breath_Wave = 101,      //  [1.0.2.8] Mono MB only
        Meteor_Mono = 102,      //  [1.0.2.8] Mono MB only
        Ripple_Mono = 103,      //  [1.0.2.8] Mono MB only
        KeepCurrentMode = 0xFF,
    }

    // [1.0.1.22] ShowView of Ambience save the scene data to MB
    // We can used this type to modify default LED setting in Ambience XML
    public enum SceneType
    {
        /// <summary>
        /// No = -1 means no scene. The order of the remaining values differs from LedMode and
        /// PatternType, so convert between them by name, not by number.
        /// </summary>
        No  = -1,
        Still = 0,
        Breath = 1,
        Beat = 2,
        MixColor = 3,
        Flash = 4,
        Off = 5,
        DFlash = 6,
        Wave = 7,
        StarSlide = 8,  // Red / Orange / Green / Cyan / Blue / Magenta
        Meteor = 9,
        Shaking = 10,
        Explode = 11,
        Recover = 12,
        DoubleMeteor = 13,
        ColorStack = 14,// Mono - Siren
        ColorRain = 15, // Mono - Matrix
    }

    // [1.0.1.88] LED Pattern Table
    // Now we use this table to the Seltevia PCIE and MDot2 SSD and VGA NVLINK LED calibration.
    public enum PatternType
    {
        /// <summary>
        /// Values 0..48 are not grouped by age of addition; for example, Monitor_Mode0 = 45 comes
        /// after the VGA values. Always append new patterns using the next free number.
        /// </summary>
        Still = 0,
        Breath = 1,
        Beat = 2,
        MixColor = 3,
        Flash = 4,
        Random = 5,
        Wave = 6,
        Scenes = 7,
        Off = 8,
        Auto = 9,
        // For Monochromatic LED MB
        Other = 10,
        DFlash = 11,
        StarSlide = 12,     // Red / Orange / Green / Cyan / Blue / Magenta - of Mono MB
        Meteor = 13,
        Shaking = 14,
        Explode = 15,
        Recover = 16,
        DoubleMeteor = 17,
        ColorStack = 18,    // Mono - Siren
        ColorRain = 19,     // Mono - Matrix

        //  [1.0.3.1] add new pattern
        ColorStack_Mono = 20,
        ColorRain_Mono = 21,

        Demo = 22,
        Default = 23,

        //  [1.0.3.3] for DDR4 or DDR5
        DDR1 = 24,
        DDR2 = 25,
        DDR3 = 26,
        DDR4 = 27,
        DDR5 = 28,
        DDR6 = 29,

        //  [1.0.3.3] for Keyboard
        Keyboard1 = 30,
        Keyboard2 = 31,
        Game = 32,

        DWave1 = 33,        // [1.0.3.23] Wave1 in digital mode

        //  [1.0.3.70] for Software 3.8.x
        SWave = 34,
        MCURandom = 35,
        Wave1 = 36,
        Wave2 = 37,

        //  [1.0.3.72] for VGAPlus2
        VGA_GRADIENT = 38,
        VGA_COLOR_SHIFT = 39,
        VGA_CLAWS = 40,
        VGA_RAINBOW_LOOP = 41,
        VGA_THREE_COLOR_CYCLING = 42,
        VGA_WAVE = 43,
        VGA_COOL_CYCLE = 44,

        //  [1.0.3.1] add new pattern
        Monitor_Mode0 = 45,
        Monitor_Mode1 = 46,
        Monitor_Mode2 = 47,
        VGA_RADIATE = 48,
    }
}

namespace LedLib2
{
    public enum LedDev_DRam : uint
    {
        MASTER_MODE_FIX = 1,
        MASTER_MODE_BREATH = 2,
        MASTER_MODE_FLASH = 3,
        MASTER_MODE_DF_FLASH = 4,
        MASTER_MODE_CCYCLE = 5,
    }

    public enum LedDev_HDD : uint
    {
        STILL_MODE = 1,
    }

    // siv pid of the first board with an IT8295.
    public enum EM_PID : uint
    {
        I_B360_GAMING_X = 2,
    }

    // column of LEDTiming.PluseTiming
    public enum PluseTimeKind
    {
        Pluse = 0,
    }

    // columns of LEDTiming.FlashTiming: on time, one flash period, pause
    public enum FlashTimeKind
    {
        Flash = 0,
        Period = 1,
        Stop = 2,
    }

    // columns of LEDTiming.DFlashTiming as LedObject reads them: the resync period is six flash
    // times less five stop times, so the flash time is the long column
    public enum DFlashTimeKind
    {
        Stop = 0,
        Period = 1,
        Flash = 2,
    }

    // LED function types of the IT7236 boards (LedFuncType)
    public enum MonocFuncType : uint
    {
        LED_V4_BASIC = 5,
        LED_V4_ADVANCED = 9,
        LED_V4_OC = 9,
    }

    public enum LED_FUNC_TYPE : uint
    {
        TYPE_HEADER2_ONLY = 5,
        TYPE_FOUR_PHD1 = 8,
    }
}
