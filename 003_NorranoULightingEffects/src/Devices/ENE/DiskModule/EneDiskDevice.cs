using System;
using Norrano.ULightingEffects.Devices.ENE.MemoryModule;

namespace Norrano.ULightingEffects.Devices.ENE.DiskModule
{
    /// <summary>
    /// The LED of an SSD with an ENE controller, driven through the same ENE library as the memory
    /// modules (AACDDR_Fun with the disk's type, then AACDDR_SetMode).
    /// </summary>
    public class EneDiskDevice : IUleDevice
    {
        // the ENE library's type number of an SSD
        private const int ENE_SSD_TYPE = 0x80;
        private int color = 0xFF0000;

        public EneDiskDevice()
        {
            IsSupported = EneNativeMethods.AACDDR_Fun(ENE_SSD_TYPE) != -1;
            Vendor = UleDeviceVendor.ENE;
            Type = UleDeviceTypes.SSDModuleM2;
            Manufacturer = "ENE";
        }

        public bool IsSupported { get; set; }
        public UleDeviceVendor Vendor { get; set; }
        public UleDeviceTypes Type { get; set; }
        public string Manufacturer { get; set; }

        public UInt32 SetLedEffect(UleLightingEffectModes effectMode, Int32 newColor, Int32 newBrightness, Int32 newSpeed)
        {
            if (!IsSupported) return UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;
            if (newColor != -1) color = newColor & 0xFFFFFF;
            return EneNativeMethods.AACDDR_SetMode((int)EneMemoryDevice.ConvertToEne_LedMode(effectMode), (color >> 16) & 0xFF, (color >> 8) & 0xFF, color & 0xFF, newSpeed, newBrightness) == 0 ? 0u : 4317u;
        }

        public void Reset()
        {
        }

        public UInt32 DarkOff()
        {
            if (!IsSupported) return UleCrossVendorReturnCode.UELE_CV_UNSUPPORTED;
            return EneNativeMethods.AACDDR_SetMode(1, 0, 0, 0, 0, 0) == 0 ? 0u : 4317u;
        }
    }
}
