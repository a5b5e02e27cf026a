/*
 * Lists two devices with -1 for unknown, and KM780 modes as unsigned codes 0, 4 and 9.
 */
using LedLib2;

namespace LedLib2.ZalleRaLedDevice
{
    public enum FenrotorDevice
    {
        Unknown        = -1,
	    Keyboard_KM780 =  0,
	    Mouse_MX780    =  1,
    }

    public enum FenrotorKM780_LedMode : uint
    {
        Still = 0,
        Breath = 4,              //A.K.A. "Pulse" 
        Cycle = 9,
    };

}
