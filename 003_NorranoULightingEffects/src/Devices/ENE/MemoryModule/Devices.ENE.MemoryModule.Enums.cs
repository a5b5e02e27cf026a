/*
 * Numeric codes for ENE memory modules: EneDDRType lists module type codes and EneLedMode lists
 * lighting modes, each with 0xFF for the unknown or unspecified case.
 */
namespace Norrano.ULightingEffects.Devices.ENE.MemoryModule
{
    enum EneDDRType
    { 
        ZALLERA_DDR = 0,
        TEAMGROUP_DDR = 1,
        GEIL_DDR = 2,
        GEIL_2_DDR = 3,
        ADATA_DDR = 4,
        KLEVV_DDR = 5,
        KING_MAX_DDR = 6,
        APACER_DDR = 7,
        ANACOMDA_DDR = 8,
        POWERX_DDR = 9,
        TIGO_DDR = 10,
        KIMTIGO_DDR = 11,
        OLOY_DDR = 12,
        GLOWAY_DDR = 13,
        /// <summary>
        /// Codes skip from 13 to 0x64 (100), so the range is not contiguous.
        /// </summary>
        GALAX_DDR = 0x64,

        UNKNOWN_DDR = 0xFF
    };
}

namespace Norrano.ULightingEffects.Devices.ENE.MemoryModule
{
    // the mode byte AACDDR_SetMode sends
    enum EneLedMode
    {
        OFF = 0,
        Still = 1,
        Breath = 2,
        Flash = 3,
        Auto = 4,
        Wave = 5,
        DoubleFlash = 6,
        Unspecified = 0xff
    }
}
