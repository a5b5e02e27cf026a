using System.Linq;
using LedLib2;

namespace LedLib2.GarleLixLedDevice
{
    /// <summary>
    /// Values are consecutive from 0 to 9 and work as device indexes, so inserting an entry shifts
    /// every later index.
    /// </summary>
    public enum CM_LED_Device
    {
        DEV_MKeys_L          = 0,
	    DEV_MKeys_S          = 1,
	    DEV_MKeys_L_White    = 2,
	    DEV_MKeys_M_White    = 3,
	    DEV_MMouse_L         = 4,
	    DEV_MMouse_S         = 5,
	    DEV_MKeys_M          = 6,
	    DEV_MKeys_S_White    = 7,
	    DEV_MM520            = 8,   
	    DEV_MM530            = 9

    }

    public enum CM_LED_Mode
    {
        Still   = 0,           // Original: CLM_Still
        Cycle    = 1             // Original: CLM_Cycle
    }

    /// <summary>
    /// Indexes 0 to 13 are single effects, 224 to 227 form a separate multi-colour block, and 254
    /// turns the LEDs off; the gaps are unused.
    /// </summary>
    public enum EFF_INDEX
    {
        EFF_FULL_ON      = 0,		// All of LEDs will be full-light
        EFF_BREATH       = 1,		// "ALL" of LEDs will be breath-light in same period
        EFF_BREATH_CYCLE = 2,		// Each LEDs will be breath-light in different interval (Spec: differrent period in 1-5s)
        EFF_SINGLE       = 3,		// A LED will shine once  randomly; so the second LED shine after the first LED shine over
        EFF_WAVE         = 4,		// it looks like echo from water
        EFF_RIPPLE       = 5,		// Keyboard LED will light based on the panel of each key; base on a speficy color, mult color and rainbow color
        EFF_CROSS        = 6,		// "IN" does "OUT"; Start from "center" of timeline; X horizontal "/" (diagonal) "X"; 
        EFF_RAIN         = 7,		// LED light in the verticle axis; O means no light "O"
        EFF_STAR         = 8,		// Light start from center
        EFF_SNAKE        = 9,		// Light start from center, and like an arrow
        EFF_REC          = 10,	    // Keyboard.s LED will light as an arrow
        /// <summary>
        /// This effect needs an audio input to show anything.
        /// </summary>
        EFF_SPECTRUM     = 11,	// Keyboard LED will light based on the panel via equalizer; It need "audio input" anyway, otherwise it wont light;
        /// <summary>
        /// Lights the wheel LED after 5 clicks within 4 seconds.
        /// </summary>
        EFF_RAPID_FIRE   = 12,	// LED for mouse wheel. It will light up when shot is too frequenceis 5 times of click in 4 seconds
        EFF_INDICATOR    = 13,	// Blink LED to callout somthing LED is special
        EFF_MULTI_1      = 224,	// mix colors to play one time for each LED key
        EFF_MULTI_2      = 225,	// mix colors to part result in hal0f LED keys
        EFF_MULTI_3      = 226,	// mix colors to to play one time for each groups for mouses.s wheel
        EFF_MULTI_4      = 227, // mix colors to play one time for each group for mic0
        EFF_OFF          = 254,
    }


}
