/*
 * Identifiers for peripheral devices, where None is zero and the rest are grouped by their top hex
 * digit: one entry at 0x1xxx, keyboards at 0x2xxx, mice at 0x3xxx and a mixed range at 0x4xxx.
 */
namespace Norrano.ULightingEffects.Devices.Norrano
{
    public enum IxtelioPeripheralDeviceIds
    {
        None  = 0, 
        VGA = 0x1001, 
        XK700_Keyboard = 0x2001,
        SELTEVIA_K7_Keyboard = 0x2002,
        SELTEVIA_K9_Keyboard = 0x2003,
        XM300_Mouse = 0x3001,
        SELTEVIA_M3_Mouse = 0x3002,
        Gaming_VGA_Box_1070IXEB = 0x4001,
        Gaming_VGA_Box_1080IXEB = 0x4002,
        XTC700_Case = 0x4003,
        XC300W_Case = 0x4004,
        XC700W_Case = 0x4005,
        XH300_Earphone = 0x4006,
        SELTEVIA_H5_Earphone = 0x4007,
        AC300W_Case = 0x4008,
        ATC700_CPU_Cooler = 0x4009,
        SELTEVIA_P7_Mouse_pad = 0x400A,
    }
}
