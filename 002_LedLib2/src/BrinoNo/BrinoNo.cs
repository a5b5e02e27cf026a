/*
 * Lists two device kinds and four lighting modes, with Unknown as -1.
 */
using LedLib2;

namespace LedLib2.BrinoNo
{
    public enum CR_LED_Device
    {
        DEV_K08    = 0,
	    DEV_M04    = 1,
    }

    public enum CR_LED_Mode
	{
	    Unknown	 = -1,
	    Still    = 0,
	    Pulse    = 1,
	    Wave     = 2
    }
}
