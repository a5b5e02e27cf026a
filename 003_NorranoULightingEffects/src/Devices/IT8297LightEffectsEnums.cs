/*
 * Collects shared lighting enumerations: microcontroller kinds, the effect modes passed to
 * IUleDevice.SetLedEffect, motherboard identifiers, and peripheral device, maker and LED mode
 * codes. Several UleLightingEffectModes members share a number with another member, so a switch
 * can list only one name from each such pair.
 */
namespace Norrano.ULightingEffects.Devices
{
    public enum UleMcuTypes
    {
        Mcu_Unknown = 0x0,
        Mcu_IT7236 = 0x01,
        Mcu_IT8295 = 0x02, //Support 7.1 Channel
        Mcu_IT8297 = 0x03
    }

    public enum UleLightingEffectModes
    {
        Unknown = -1,
        Off = 0,
        Still = 1,
        Breath = 2,
        Flash = 3,
        DFlash = 4,
        Cycle = 5,
        Rainbow = 6,
        // the names LedObject gives these effects (UleDeviceEffects, EM_PDM_Ctrl_Effect)
        Static = Still,
        Breathing = Breath,
        ColorCycle = Cycle,
        ColorStrip = Rainbow,
        /// <summary>
        /// Wave and ColorStrip both equal Rainbow, which is 6. For equal values, Enum.ToString may
        /// return any one of the names.
        /// </summary>
        Wave = Rainbow,

        Seltevia_Breath_Wave = 7, // Motherboard Special
        Seltevia_Mono_Meteor = 8, // Motherboard Special
        Seltevia_Color_Meteor = 9, // Motherboard Special
        Seltevia_Mono_Ripple = 10,// Motherboard Special
        Seltevia_Color_Ripple = 11, // Motherboard Special
        Seltevia_Breath_Wave_V2 = 12 // Motherboard Special : only SKR/B450 support.
    }

    public enum UleMBIdentifyNumber
    {
        UnknownMB = 0x0,
        I_200Ser = 0x1,
        I_X299 = 0x2,
        I_B360 = 0x3,
        I_Z370 = 0x4,
        I_H370 = 0x5,
        I_Z390 = 0x6,
        I_H310 = 0x7,
        I_B365 = 0x8,
        I_C621 = 0x9,
        /// <summary>
        /// The A_ identifiers start at 0x65 (101), apart from the I_ identifiers at 0x1–0x9.
        /// </summary>
        A_AM4 = 0x65,
        A_AX370 = 0x66,
        A_X399 = 0x67,
        A_AX470 =0x68,
        A_B450 = 0x69,
        A_X570 = 0x6A
    }

    /// <summary>
    /// Byte-backed, so each code fits in one byte; for example, DDR is 0xce (206).
    /// </summary>
    public enum Peripheral_Device : byte
    {
        Unknown_Device = 0x0,
        DDR = 0xce,
        PCIe_SSD_Card = 0xCC
    }

    public enum Peripheral_Manufacturer
    {
        Unknown_Manufacturer = 0x0,
        TeamGroup = 0x01,
        LiteOn = 0x02,
        VColor = 0x03,
        Norrano = 0x04
    }

    /// <summary>
    /// Byte-backed codes. The numbers jump from Ripple (0x07) to DFlash (0x64), and KeepCurrentMode
    /// takes 0xFF, the largest byte value.
    /// </summary>
    public enum Peripheral_LedMode : byte
    {
        Null = 0x00,
        Static = 0x01,
        Pulse = 0x02,
        Flash = 0x03,
        ColorCycle = 0x04,
        Meteor = 0x05,
        Wave = 0x06,
        Ripple = 0x07,
        DFlash = 0x64,
        Breath_Wave = 0x65,
        Meteor_Mono = 0x66,
        Ripple_Mono = 0x67,
        Breath_Wave_V2 = 0x68,
        KeepCurrentMode = 0xFF
    }
}
