/*
 * Declares the contracts that lighting device classes implement, along with enums for vendor,
 * device kind and result codes.
 */
using System;
using System.Collections.Generic;

namespace Norrano.ULightingEffects.Devices
{
    public interface IUleDevice
    {
        bool IsSupported { get; set; }
        UleDeviceVendor Vendor { get; set; }
        UleDeviceTypes Type { get; set; }
        string Manufacturer { get; set; }
        /// <summary>
        /// Returns a UleErrorCodes value as UInt32. The memory-module classes return
        /// ERROR_INVALID_OPERATION when IsSupported is false.
        /// </summary>
        UInt32 SetLedEffect(UleLightingEffectModes effectMode, Int32 newColor, Int32 newBrightness, Int32 newSpeed);
        void Reset();
        UInt32 DarkOff();
    }

    public interface IUleInputOutputDevice
    {
        UleDeviceVendor Vendor { get; set; }
        UleDeviceTypes Type { get; set; }
        UInt32 EnableRealTimeProcedure(Boolean bEnable);
        UInt32 SetupColor(List<List<UInt32>> newKeyboardColorArray);
    }

    public enum UleDeviceVendor
    {
        Unknown = 0,
        Kingston,
        Corsair,
        Apacer,
        Micron,
        Use_IT8295,
        ENE,
        Patriot,
        Ballistix,
        Seltevia,
        CorsairV2, 
        Galax, 
        SelteviaV2,
    }

    public enum UleDeviceTypes
    {
        /// <summary>
        /// Each type is a separate bit, so no two values overlap.
        /// </summary>
        None = 0x0000,
        Case = 0x0001,
        Cooler = 0x0002,
        Headset = 0x0004,
        Keyboard = 0x0008,
        MemoryModule = 0x0010,
        Mouse = 0x0020,
        MouseMat = 0x0040,
        SSDModuleM2 = 0x0080
    }

   
    public enum UleErrorCodes
    {
        /// <summary>
        /// These numbers match the Win32 system error codes of the same names.
        /// </summary>
        ERROR_SUCCESS = 0,
        ERROR_NOT_SUPPORTED = 50,
        ERROR_INVALID_OPERATION = 4317
    }
}
