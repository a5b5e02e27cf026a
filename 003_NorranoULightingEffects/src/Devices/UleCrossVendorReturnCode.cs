using System;

namespace Norrano.ULightingEffects.Devices
{
    public static class UleCrossVendorReturnCode
    {
        public const UInt32 UELE_CV_UNSUPPORTED = (UInt32)UleErrorCodes.ERROR_NOT_SUPPORTED;
    }

    // which DIMMs of a Seltevia DDR 2 kit light up: none, or one of 2, 4 or 8 modules
    public enum UleSelteviaDDR2
    {
        DIMM_OFF = 0,
        DIMM1_2 = 2,
        DIMM1_4 = 4,
        DIMM1_8 = 8,
    }
}
