using System;
using System.Linq;
using LedLib2;
using System.Drawing;

namespace LedLib2.GBPeripheralsLedAPI
{
    /// <summary>
    /// Each product family takes its own 0x1000 block (VGA 0x1xxx, keyboard 0x2xxx, mouse 0x3xxx,
    /// other peripherals 0x4xxx, board 0x5xxx), so the high nibble gives the family; DEVICE_ALL at
    /// -1 selects every device.
    /// </summary>
    public enum GB_LED_PERIPHERALS
    {
	    DEVICE_ALL			= -1,
	    DEVICE_UNKNOWN		= 0x0000,
	    // VGA_CARD driver product use 0x1000 ~ 0x1FFF
	    DEVICE_VGA			= 0x1001,
	    DEVICE_VGA_N20_FAN	= 0x1002,
	    DEVICE_VGA_N20_WO	= 0x1003,
	    DEVICE_VGA_N20_WC	= 0x1004,
	    DEVICE_VGA_NVLINK	= 0x1005,
        DEVICE_VGA_N20_FAN_NO_BK = 0x1006,  // N20 no Bar code fan use this
        DEVICE_VGA_N166         = 0x1007,  // N20 fan_BC use this, page color
        DEVICE_VGA_2FAN         = 0x1008, // N20 2fan
	    // KEYBOARD product use 0x2000 ~ 0x2FFF
	    DEVICE_K_XK700_104K	= 0x2001,
	    DEVICE_K_XK700_105K	= 0x2002,
        DEVICE_K_XK700_106K = 0x2003,
        DEVICE_K_XK700_109K = 0x2004,
        DEVICE_K_XK700_104K2 = 0x2005,
	    /// <summary>
	    /// Keyboard layouts step by 0x10 per model (XK700 0x200x, K7 0x201x, K9 0x202x) and the low
	    /// digit picks the key count.
	    /// </summary>
	    DEVICE_K_K7_104K	= 0x2011,
	    DEVICE_K_K7_105K	= 0x2012,
        DEVICE_K_K7_106K    = 0x2013,
        DEVICE_K_K7_109K    = 0x2014,
	    DEVICE_K_K9_104K	= 0x2021,
	    DEVICE_K_K9_105K	= 0x2022,
	    // MOUSE product use 0x3000 ~ 0x3FFF
	    DEVICE_M_XM300		= 0x3001,
	    DEVICE_M_M3			= 0x3002,
	    DEVICE_M_M5			= 0x3003,
	    DEVICE_M_M2			= 0x3004,
	    DEVICE_M_M4			= 0x3005,
	    // GRAPHICS and PERIPHERALS product use 0x4000 ~ 0x4FFF
	    DEVICE_X_1070IXEB	= 0x4001,
	    DEVICE_X_1080IXEB	= 0x4002,
	    DEVICE_X_XTC700		= 0x4003,
	    DEVICE_X_XC300W		= 0x4004,
	    DEVICE_X_XC700W		= 0x4005,
	    DEVICE_X_XH300		= 0x4006,
	    DEVICE_X_H5			= 0x4007,
	    DEVICE_X_AC300W		= 0x4008,
	    DEVICE_X_ATC700		= 0x4009,	 // X_ATC700=ATC800
	    DEVICE_X_P7			= 0x400A,
        DEVICE_X_AC300W_LITE = 0x400B,
        DEVICE_X_ATC800     = 0x400C,
        DEVICE_X_GAMINGBOX  = 0x400D,
        DEVICE_X_AIO        = 0x400E,
        /// <summary>
        /// 0x400F is skipped; the values are used as written and are not dense.
        /// </summary>
        DEVICE_X_208TIXEB   = 0x4010,
	    DEVICE_MB			= 0x5001,
    }

    public enum KB_K7_K9_Pattern
    {
        TYPE_UNKNOWN        =   0,
        TYPE_CONSISTENT     =   1,
        TYPE_PULSING        =   2,
        TYPE_REACTIVE       =   3,
        TYPE_RIPPLE         =   4,
        TYPE_CYCLINGS       =   5,
        TYPE_WAVE           =   6,
    }

    public enum ATC800_Pattern
    {
        TYPE_ATC800_CONSISTENT          =   1,
        TYPE_ATC800_PULSING             =   2,
        TYPE_ATC800_CYCLINGS            =   3,
        TYPE_ATC800_FLASH               =   4,
        TYPE_ATC800_DUAL_FLASH          =   5,
        TYPE_ATC800_GRADIENT            =   6,
        TYPE_ATC800_COLOR_SHIFT         =   7,
        TYPE_ATC800_WAVE                =   8,
        TYPE_ATC800_RADIATE             =   9,
        TYPE_ATC800_RAINBOW_LOOP        =   10,
        TYPE_ATC800_3_COLOR_CYCLINGS    =   11,
        TYPE_ATC800_3_HYBRID_CYCLINGS   =   12,
        PER_FAN_CYCLINGS                =   13
    }

    /// <summary>
    /// Value 12 is skipped, so COOL_CYCLE is 13 and not the next number after 11.
    /// </summary>
    public enum N20_Pattern
    {
        TYPE_N20_CONSISTENT = 1,
        TYPE_N20_PULSING = 2,
        TYPE_N20_CYCLINGS = 3,
        TYPE_N20_FLASH = 4,
        TYPE_N20_GRADIENT = 5,
        TYPE_N20_COLOR_SHIFT = 6,
        TYPE_N20_WAVE = 7,
        TYPE_N20_DUAL_FLASH = 8,
        TYPE_N20_CLAWS = 9,
        TYPE_N20_RAINBOW_LOOP = 10,
        TYPE_N20_3_COLOR_CYCLINGS = 11,
        TYPE_N20_COOL_CYCLE=13
    }

    public enum CONNECT_STATE
    {
	    Connected   = 1,
	    Disconnected  = 2
    }

    /// <summary>
    /// Values are not contiguous: after 0x000a comes 0x0014 for REAL_TIME.
    /// </summary>
    public enum PERIPHERAL_LED_MODE
    {
	    UNKNOWN_MODE		= 0x0000,
	    STATIC              = 0x0001,  // RAZER D  :Switch light to the color specified. To specify the scheduling.
	    PULSING             = 0x0002,  // RAZER C  :Switch light to the color specified. To specify the lighting cycles.
	    FLASH               = 0x0003,  //          :Flashing LED to color specified. FLASH  
	    DFLASH              = 0x0004, // Apply to 6PH only. A.K.A. : Double-Flash, Fast-Flash
	    COLOR_CYCLE         = 0x0005,  // RAZER E :PULSING but only with CYCLINGS Color(s). To specify the lighting cycles.
	    RIPPLE              = 0x0006,  // RAZER A :It occur frame by frame LED from the center of mouse,which frame shining in the same time is according to the scheduling.
	    REACTIVE            = 0x0007,  // RAZER B :Blink when key down only.To input scheduling1 and single color
	    WAVE                = 0x0008,
        RUNNING 			= 0x0009,  // The LED will refresh color return to source every one second.
        MUSIC 				= 0x000a,
        REAL_TIME			= 0x0014, // mouse only
        CONSISTENT_CLR      = STATIC,
    }

    /// <summary>
    /// Backed by uint so results can be compared directly with unsigned native return codes; 0
    /// means success.
    /// </summary>
    public enum GVLED_RESULT : uint
    {
        GV_LED_API_OK = 0u, 
        GV_LED_API_FAIL = 1u, 
        GV_LED_API_DEVICE_NOT_AVAILABLE = 2u
    };

    public enum KB_STARTWAY
    {
        START_PRESS = 0,
        START_AUTO  = 1
    }
}
