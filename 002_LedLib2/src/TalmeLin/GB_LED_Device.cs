/*
 * Numbers eighteen lighting devices from 0 to 17 in one run, with -1 for an unknown device.
 */
using LedLib2;
using System.Drawing;

namespace LedLib2.TalmeLin
{
    public enum GB_LED_Device
    {
        /// <summary>
        /// Because Unknown_Device is -1, a zero or default value means Graphics, not unknown.
        /// </summary>
        Unknown_Device        = -1,
	    Graphics              =  0,
	    XC300W_Case          =  1,
	    XC700W_Case          =  2,
	    AC300W_Case          =  3,
	    XH300_Headphone        =  4,
	    SELTEVIA_H5_Headphone     =  5,
	    XTC700_CpuCooler       =  6,
	    ATC700_CpuCooler      =  7,
	    XK700_Keyboard         =  8,
	    SELTEVIA_K7_Keyboard      =  9,
	    SELTEVIA_K9_Keyboard      =  10,
	    XM300_Mouse            =  11,
	    SELTEVIA_M2_Mouse         =  12,
	    SELTEVIA_M3_Mouse         =  13,
	    SELTEVIA_M5_Mouse         =  14,
	    LED_PAD_P7             =  15,
	    X_1070IXEB             =  16,
	    X_1080IXEB             =  17,
    }
}
