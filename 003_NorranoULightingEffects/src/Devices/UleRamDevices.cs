/*
 * Puts Kingston, Corsair (two generations) and Galax memory-module lighting behind IUleDevice, so
 * callers use the same SetLedEffect and DarkOff calls for each vendor. Each constructor turns the
 * UleRamModuleInformation list into RamModuleInfo, builds the vendor's LedLib2.RAMLed object and
 * copies its bCanControl into IsSupported. When IsSupported is false, SetLedEffect returns
 * ERROR_INVALID_OPERATION and does not call the vendor object. The Kingston and Galax wrappers
 * keep the last mode, colour and speed in fields, so a -1 argument reuses the previous value, and
 * they split the 0xRRGGBB colour into bytes. Both Corsair wrappers pass the effect number and the
 * raw arguments straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LedLib2;
using LedLib2.RAMLed;
using Norrano.ULightingEffects.Metadata.SPD;

namespace Norrano.ULightingEffects.Devices
{
    /// <summary>
    /// The memory-module devices PeripheralDeviceManagement drives through IUleDevice, joined to the
    /// vendor classes of LedLib2.RAMLed that talk to the modules. Colours are 0xRRGGBB, -1 leaves a
    /// value unchanged.
    /// </summary>
    internal static class UleRamDeviceHelper
    {
        internal const UInt32 ERROR_SUCCESS = 0;
        internal const UInt32 ERROR_INVALID_OPERATION = 4317;

        /// <summary>
        /// Keeps only the manufacturer and part number of each module, in input order; an empty
        /// list gives an empty list, and a null list throws from Select.
        /// </summary>
        internal static List<RamModuleInfo> ToRamInfo(List<UleRamModuleInformation> lstInfo)
        {
            return lstInfo.Select(x => new RamModuleInfo(x.Manufacture, x.PartNumber)).ToList();
        }

        // the SPD dump the vendor checks of LedLib2.RAMLed read (an empty name lets SPDDumpFilePath choose it)
        internal static string SpdDumpPath()
        {
            string path;
            // The bool that Get returns (whether the file exists) is dropped, so the default path
            // is returned and handed to the vendor objects even when no dump file is there.
            SPDDumpFilePath.Get("", out path);
            return path;
        }
    }
}

namespace Norrano.ULightingEffects.Devices.Kingston.MemoryModule
{
    public class KingstonMemoryDevice : IUleDevice
    {
        private readonly KingstonRamLedObject ramObj;
        private int color = 0xFF0000;
        private int brightness = 9;
        private int speed = 5;
        /// <summary>
        /// These defaults (red, brightness 9, speed 5, static) are what the first SetLedEffect
        /// sends for every argument passed as -1.
        /// </summary>
        private LedLib2.RAMLed.KingstonLedMode mode = LedLib2.RAMLed.KingstonLedMode.Static;

        public KingstonMemoryDevice(List<UleRamModuleInformation> lstRamInfos, UleMcuTypes mom, uint uMcuOnMBFwVer, bool bIsSkx = false)
        {
            // The casts carry the UleMcuTypes number over to McuOnMB unchanged, so both enums must
            // number the MCUs alike.
            ramObj = new KingstonRamLedObject("", UleRamDeviceHelper.SpdDumpPath(), UleRamDeviceHelper.ToRamInfo(lstRamInfos), (McuOnMB)mom, uMcuOnMBFwVer, bIsSkx);
            IsSupported = ramObj.bCanControl;
            Vendor = UleDeviceVendor.Kingston;
            Type = UleDeviceTypes.MemoryModule;
            Manufacturer = "Kingston";
        }

        public bool IsSupported { get; set; }
        public UleDeviceVendor Vendor { get; set; }
        public UleDeviceTypes Type { get; set; }
        public string Manufacturer { get; set; }

        public UInt32 SetLedEffect(UleLightingEffectModes effectMode, Int32 newColor, Int32 newBrightness, Int32 newSpeed)
        {
            if (!IsSupported) return UleRamDeviceHelper.ERROR_INVALID_OPERATION;
            // An effect mode not listed here leaves mode as it was, so the previous pattern is
            // sent again with the new colour, brightness and speed.
            switch (effectMode)
            {
                case UleLightingEffectModes.Off: mode = LedLib2.RAMLed.KingstonLedMode.Off; break;
                case UleLightingEffectModes.Still: mode = LedLib2.RAMLed.KingstonLedMode.Static; break;
                case UleLightingEffectModes.Breath: mode = LedLib2.RAMLed.KingstonLedMode.Breath; break;
                case UleLightingEffectModes.Flash: mode = LedLib2.RAMLed.KingstonLedMode.Blink; break;
                case UleLightingEffectModes.DFlash: mode = LedLib2.RAMLed.KingstonLedMode.DBlink; break;
                case UleLightingEffectModes.Cycle: mode = LedLib2.RAMLed.KingstonLedMode.ColorCycle; break;
                case UleLightingEffectModes.Rainbow: mode = LedLib2.RAMLed.KingstonLedMode.Rainbow; break;
            }
            // The mask keeps the low 24 bits. For example, 0x12345678 becomes 0x345678, which is
            // later sent as R 0x34, G 0x56, B 0x78.
            if (newColor != -1) color = newColor & 0xFFFFFF;
            if (newBrightness != -1) brightness = newBrightness;
            // Values above the top level are clamped: 7 becomes 5 and 3 stays 3.
            if (newSpeed != -1) speed = newSpeed >= 5 ? 5 : newSpeed;   // KingstonRamLedObject has six speed levels, 0-5
            return ramObj.SetLedEffect(mode, (color >> 16) & 0xFF, (color >> 8) & 0xFF, color & 0xFF, brightness, speed);
        }

        public void Reset()
        {
        }

        public UInt32 DarkOff()
        {
            // Only the LEDs change here; the stored mode, colour, brightness and speed stay, so a
            // later SetLedEffect given -1 values sends them again.
            return ramObj.DarkOff();
        }
    }
}

namespace Norrano.ULightingEffects.Devices.Corsair.MemoryModule
{
    public class CorsairMemoryDevice : IUleDevice
    {
        private readonly CorsairRamLedObject ramObj;

        public CorsairMemoryDevice(List<UleRamModuleInformation> lstRamInfos, UleMcuTypes mom, UleMBIdentifyNumber mb_id, bool bIsSkx = false)
        {
            // As with Kingston, the casts pass the UleMcuTypes and UleMBIdentifyNumber numbers to
            // LedLib2's McuOnMB and MBIdentify unchanged.
            ramObj = new CorsairRamLedObject(UleRamDeviceHelper.ToRamInfo(lstRamInfos), (McuOnMB)mom, (MBIdentify)mb_id, bIsSkx);
            IsSupported = ramObj.bCanControl;
            Vendor = UleDeviceVendor.Corsair;
            Type = UleDeviceTypes.MemoryModule;
            Manufacturer = "Corsair";
        }

        public bool IsSupported { get; set; }
        public UleDeviceVendor Vendor { get; set; }
        public UleDeviceTypes Type { get; set; }
        public string Manufacturer { get; set; }

        /// <summary>
        /// newSpeed is not passed on, and this wrapper keeps no state, so -1 values reach
        /// CorsairRamLedObject as given.
        /// </summary>
        public UInt32 SetLedEffect(UleLightingEffectModes effectMode, Int32 newColor, Int32 newBrightness, Int32 newSpeed)
        {
            if (!IsSupported) return UleRamDeviceHelper.ERROR_INVALID_OPERATION;
            // CorsairRamLedObject reads the pattern as RAM_LedMode, the numbers of UleLightingEffectModes
            return ramObj.SetLedEffect((int)effectMode, newColor, newBrightness);
        }

        /// <summary>
        /// SetColor, SetPattern and SetBrightness go past IUleDevice straight to the vendor object
        /// and return its codes unchanged.
        /// </summary>
        public UInt32 SetColor(int R, int G, int B)
        {
            return ramObj.SetColor(R, G, B);
        }

        public UInt32 SetPattern(int iPattern)
        {
            return ramObj.SetPattern(iPattern);
        }

        public UInt32 SetBrightness(int briLevel)
        {
            return ramObj.SetBrightness(briLevel);
        }

        public void Reset()
        {
        }

        public UInt32 DarkOff()
        {
            return ramObj.TurnOff();
        }
    }

    /// <summary>
    /// Differs from CorsairMemoryDevice in passing newSpeed through and in forwarding Reset to the
    /// vendor object.
    /// </summary>
    public class CorsairMemoryDeviceV2 : IUleDevice
    {
        private readonly CorsairRamLedObjectV2 ramObj;

        public CorsairMemoryDeviceV2(List<UleRamModuleInformation> lstRamInfos, UleMcuTypes mom, UleMBIdentifyNumber mb_id, bool bIsSkx = false)
        {
            ramObj = new CorsairRamLedObjectV2(UleRamDeviceHelper.ToRamInfo(lstRamInfos), (McuOnMB)mom, (MBIdentify)mb_id, bIsSkx);
            IsSupported = ramObj.bCanControl;
            Vendor = UleDeviceVendor.CorsairV2;
            Type = UleDeviceTypes.MemoryModule;
            Manufacturer = "Corsair";
        }

        public bool IsSupported { get; set; }
        public UleDeviceVendor Vendor { get; set; }
        public UleDeviceTypes Type { get; set; }
        public string Manufacturer { get; set; }

        // the pattern numbers are UleLightingEffectModes, as CorsairRamLedObjectV2 reads them
        public UInt32 SetLedEffect(UleLightingEffectModes effectMode, Int32 newColor, Int32 newBrightness, Int32 newSpeed)
        {
            if (!IsSupported) return UleRamDeviceHelper.ERROR_INVALID_OPERATION;
            return ramObj.SetLedEffect((int)effectMode, newColor, newBrightness, newSpeed);
        }

        public void Reset()
        {
            ramObj.Reset();
        }

        public UInt32 DarkOff()
        {
            return ramObj.TurnOff();
        }
    }
}

namespace Norrano.ULightingEffects.Devices.Galax.MemoryModule
{
    public class GalaxMemoryDevice : IUleDevice
    {
        private readonly GalaxRamLedObject ramObj;
        private int color = 0xFF0000;
        private LedLib2.RAMLed.GalaxLedMode mode = LedLib2.RAMLed.GalaxLedMode.Static;
        /// <summary>
        /// These defaults are sent for colour and speed until SetLedEffect supplies other values;
        /// newBrightness is never used by this wrapper.
        /// </summary>
        private int speed = 5;

        public GalaxMemoryDevice(List<UleRamModuleInformation> lstRamInfos)
        {
            ramObj = new GalaxRamLedObject(UleRamDeviceHelper.SpdDumpPath(), UleRamDeviceHelper.ToRamInfo(lstRamInfos));
            IsSupported = ramObj.bCanControl;
            Vendor = UleDeviceVendor.Galax;
            Type = UleDeviceTypes.MemoryModule;
            Manufacturer = "Galax";
        }

        public bool IsSupported { get; set; }
        public UleDeviceVendor Vendor { get; set; }
        public UleDeviceTypes Type { get; set; }
        public string Manufacturer { get; set; }

        public UInt32 SetLedEffect(UleLightingEffectModes effectMode, Int32 newColor, Int32 newBrightness, Int32 newSpeed)
        {
            if (!IsSupported) return UleRamDeviceHelper.ERROR_INVALID_OPERATION;
            switch (effectMode)
            {
                case UleLightingEffectModes.Off: mode = LedLib2.RAMLed.GalaxLedMode.OFF; break;
                case UleLightingEffectModes.Still: mode = LedLib2.RAMLed.GalaxLedMode.Static; break;
                case UleLightingEffectModes.Breath: mode = LedLib2.RAMLed.GalaxLedMode.Breathing; break;
                case UleLightingEffectModes.Flash: mode = LedLib2.RAMLed.GalaxLedMode.Flash; break;
                case UleLightingEffectModes.DFlash: mode = LedLib2.RAMLed.GalaxLedMode.DoubleFlash; break;
                case UleLightingEffectModes.Cycle: mode = LedLib2.RAMLed.GalaxLedMode.Rainbow; break;   // GalaxRamLedObject leaves its ColorCycle empty
                case UleLightingEffectModes.Rainbow: mode = LedLib2.RAMLed.GalaxLedMode.Rainbow; break;
            }
            if (newColor != -1) color = newColor & 0xFFFFFF;
            // A value outside 0..9, including -1, keeps the old speed; for example, 12 is ignored
            // and 5 is sent.
            if (newSpeed >= 0 && newSpeed <= 9) speed = newSpeed;
            // The byte casts take the low 8 bits after each shift (0x345678 gives 0x34, 0x56,
            // 0x78); GalaxRamLedObject takes the colour before the mode.
            return ramObj.SetLedEffect((byte)(color >> 16), (byte)(color >> 8), (byte)color, mode, (byte)speed);
        }

        public void Reset()
        {
        }

        public UInt32 DarkOff()
        {
            return ramObj.DarkOff();
        }
    }
}
