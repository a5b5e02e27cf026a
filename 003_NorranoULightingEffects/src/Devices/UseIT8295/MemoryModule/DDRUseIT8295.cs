/*
 * Detects DIMMs with an IT8295 lighting controller from the SPD dump and forwards lighting calls
 * to a Peripherals_UseIT8295 object. The constructor runs ChkSpdCondition, which takes the
 * SelteviaV2 flag, the firmware version and the manufacturer fields from the first SPD entry. Only
 * if that check passes is the peripheral built, with model 12 or 5, and given both the SPD and
 * mainboard MCU firmware versions. SetLedEffectEx, SetBrightness, DarkOff and Apply return 4317
 * while IsSupported is false. Otherwise they pass the request to the peripheral, with
 * SetLedEffectEx first splitting the packed colour into channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norrano.ULightingEffects.Metadata.SPD;
using LedLib2;
using System.Globalization;

namespace Norrano.ULightingEffects.Devices.UseIT8295.MemoryModule
{
    public class DDRUseIT8295 : IUleDevice
    {
        /// <summary>
        /// Created only in the constructor and only when the SPD check passes; it stays null
        /// otherwise, and the null checks below guard that case.
        /// </summary>
        Peripherals_UseIT8295 pphIteObj;

        public DDRUseIT8295(string _cur_path, string spdxml, List<UleRamModuleInformation> lstRamInfos, UleMcuTypes mom, uint uMcuOnMBFwVer, bool bIsSkx = false)
        {
            int tmpModel = 0;
            bool bSelteviaV2 = false;
            uint uFwVersion = 0;

            IsSupported = false;
            pphIteObj = null;
            bWrongVColorModule = false;
            // Reset before the SPD check because ChkSpdCondition may set it to Norrano or VColor,
            // and the value is then passed to the peripheral's constructor.
            peripheralManufacturer = Peripheral_Manufacturer.Unknown_Manufacturer;

            IsSupported = ChkSpdCondition(spdxml, ref bSelteviaV2, ref uFwVersion);

            if (IsSupported)
            {
                // Model 12 drives the SelteviaV2 path and model 5 the Seltevia path; the flag comes from
                // the SPD check.
                if (bSelteviaV2)
                {
                    tmpModel = 12;
                    // Replaces any Vendor that ChkSpdCondition assigned, including Use_IT8295 for
                    // non-Norrano modules.
                    Vendor = UleDeviceVendor.SelteviaV2;
                }
                else
                {
                    tmpModel = 5;
                    Vendor = UleDeviceVendor.Seltevia;
                }

                pphIteObj = new Peripherals_UseIT8295(Peripheral_Device.DDR, peripheralManufacturer, tmpModel, bIsSkx, _cur_path);
                pphIteObj.uFwVerOnSPD = uFwVersion;

                // A non-zero mainboard MCU version is passed; with 0, the SPD version is passed
                // instead.
                if (uMcuOnMBFwVer != 0)
                {
                    pphIteObj.GetMcuOnMBFwVer(uMcuOnMBFwVer);
                }
                else
                {
                    pphIteObj.GetMcuOnMBFwVer(uFwVersion);
                }

                // Copied from the peripheral after it has received the firmware version.
                bWrongVColorModule = pphIteObj.bIsWrongVColorModule;
            }
        }

        #region IDevice 介面

        public bool IsSupported { get; set; }
        public UleDeviceVendor Vendor { get; set; }
        public UleDeviceTypes Type { get; set; }
        public string Manufacturer { get; set; }
        public bool bWrongVColorModule { get; private set; }
        public Peripheral_Manufacturer peripheralManufacturer { get; private set; }
        public uint SetLedEffect(UleLightingEffectModes effectMode, int newColor, int newBrightness, int newSpeed)
        {
            uint devRtnCode = 4317;
            return devRtnCode;
        }

        /// <summary>
        /// Returns 4317 when detection failed and otherwise the peripheral's own code. newSpeed
        /// defaults to -1, and bSync and bApplyNow pass through unchanged.
        /// </summary>
        public uint SetLedEffectEx(UleLightingEffectModes effectMode, int newColor, int newBrightness, int newSpeed = -1, bool bSync = false,bool bApplyNow = true)
        {
            int tmpColorR = 0;
            int tmpColorG = 0;
            int tmpColorB = 0;
            Peripheral_LedMode tmpPMode = Peripheral_LedMode.Null;

            if (!IsSupported)
            {
                return 4317;
            }           

            // The colour is packed as 0xRRGGBB, so 0x12AB34 splits into R 0x12, G 0xAB and B 0x34;
            // bits above 23 are dropped. -1 (no colour given) stays -1, which keeps the colour.
            tmpColorR = newColor == -1 ? -1 : (newColor >> 16) & 0xff;
            tmpColorG = newColor == -1 ? -1 : (newColor >> 8) & 0xff;
            tmpColorB = newColor == -1 ? -1 : (newColor >> 0) & 0xff;

            // Off becomes Null, and any effect with no mapping becomes KeepCurrentMode.
            tmpPMode = ConverToPeripheral_LedMode(effectMode);

            return pphIteObj.SetLedEffect(tmpPMode,tmpColorR,tmpColorG,tmpColorB,newBrightness,newSpeed,bSync, bApplyNow);
        }

        public void Reset()
        {
            
        }
        #endregion

        public uint SetBrightness(int briLevel)
        {
            if (!IsSupported)
            {
                return 4317;
            }

            // Sends brightness alone: each colour channel and the speed are -1, the mode is the
            // raw value 0xFF, and sync is forced on.
            return pphIteObj.SetLedEffect((Peripheral_LedMode)0xFF, -1, -1, -1, briLevel, -1, true);
        }

        public uint DarkOff()
        {
            if (!IsSupported)
            {
                return 4317;
            }

            return pphIteObj.TurnOffLed();
        }

        public uint Apply()
        {
            uint tmpRetCode = 0;

            if (!IsSupported)
            {
                tmpRetCode = 4317;
                return tmpRetCode;
            }
            // IsSupported has a public setter, so it can be true without a peripheral; in that
            // case 0 is returned and nothing is applied.
            if (pphIteObj != null)
            {
                tmpRetCode = pphIteObj.Apply();
            }
            return tmpRetCode;
        }

        /// <summary>
        /// These Seltevia2 calls only check that the peripheral exists, not IsSupported, and return
        /// 4317 when it is missing.
        /// </summary>
        public uint SetOneDimmLight4Seltevia2(int dimm)
        {
            uint tmpRetCode = 4317;
            if (pphIteObj != null)
            {
                tmpRetCode = pphIteObj.SetOneDimmLight4Seltevia2(dimm);
            }

            return tmpRetCode;
        }

        public void ResetOneDimeController()
        {
            // Does nothing when no peripheral was created.
            if (pphIteObj != null)
            {
                pphIteObj.ResetOneDimeController();
            }
        }

        public uint SetDimmOrder4Seltevia2(List<uint> order)
        {
            uint tmpRetCode = 4317;
            if (pphIteObj != null)
            {
                tmpRetCode = pphIteObj.SetDimmOrder4Seltevia2(order);
            }

            return tmpRetCode;
        }

        /// <summary>
        /// Resolves and loads the SPD dump, then requires every entry to have XC8 0x82 with XC9
        /// either 0x95 or 0x32. The first failing entry returns false, and an empty list returns
        /// false. The first entry alone also supplies the firmware version, the SelteviaV2 flag and
        /// the manufacturer fields.
        /// </summary>
        private bool ChkSpdCondition(string xmlFilePath,ref bool bSelteviaV2Flag, ref uint uFWVersion)
        {
            bool result = false;
            int cnt = 0;
            string spdDmpFilePath = string.Empty;
            MemorySPDDumpFile tmpDumpFile = null;

            try
            {
                result = SPDDumpFilePath.Get(xmlFilePath, out spdDmpFilePath);
                if (!result)
                {
                    return result;
                }

                result = false;

                if (string.IsNullOrEmpty(spdDmpFilePath) || string.IsNullOrWhiteSpace(spdDmpFilePath))
                {
                    return result;
                }

                tmpDumpFile = MemorySPDDumpFile.CreateInstance(spdDmpFilePath);

                // When the dump's FilePath differs from the resolved path, ignoring case, the dump
                // is repointed and refreshed before its entries are read.
                if (string.Compare(tmpDumpFile.FilePath, spdDmpFilePath, true, CultureInfo.InvariantCulture) != 0)
                {
                    tmpDumpFile.FilePath = spdDmpFilePath;
                    tmpDumpFile.Refresh();
                }

                foreach (MemorySPDInfo info in tmpDumpFile.SPDInfos)
                {
                    // Only the first entry is logged and read for version and vendor; later
                    // entries are checked only for the XC8 and XC9 pair.
                    if (cnt == 0)
                    {
                        LogFile.wrLog(String.Format("DDRUseIT8295.ChkSpdCondition() XC8 = {0}, XC9 = {1}", info.XC8, info.XC9), false);
                    }

                    // The test is true unless the pair is 0x82 with 0x95 or 0x82 with 0x32. For
                    // example, 0x82 with 0x32 passes, while 0x82 with 0x33 stops the loop with
                    // false.
                    if ((info.XC8 != 0x82 || info.XC9 != 0x95) && (info.XC8 != 0x82 || info.XC9 != 0x32))
                    {
                        result = false;
                        break;
                    }

                    result = true;

                    if (cnt == 0)
                    {
                        // When XCA or XCB is 0, the version, the flag and the manufacturer fields
                        // keep the values they had on entry.
                        if (info.XCA != 0 && info.XCB != 0)
                        {
                            // Version is XCA times ten plus XCB, so XCA 2 and XCB 8 give 28, which
                            // is also the pair that marks SelteviaV2.
                            uFWVersion = (UInt32)(info.XCA * 10 + info.XCB);
                            // Matched case-insensitively anywhere in the name. This branch stores
                            // the name lowercased and leaves Vendor for the constructor to set.
                            if (info.Manufacture.ToLower().Contains("norrano"))
                            {
                                if (info.XCA == 0x2 && info.XCB == 0x8)
                                {
                                    bSelteviaV2Flag = true;
                                }
                                else
                                {
                                    bSelteviaV2Flag = false;
                                }

                                Manufacturer = info.Manufacture.ToLower();
                                peripheralManufacturer = Peripheral_Manufacturer.Norrano;
                            }
                            else
                            {
                                Vendor = UleDeviceVendor.Use_IT8295;
                                Manufacturer = "DDR Use IT8295";
                            }
                           
                        }
                    }


                    cnt++;
                }

                // "DDR Use IT8295" does not contain "v-color", so only a manufacturer name read
                // from the SPD can select VColor.
                if (Manufacturer.ToLower().Contains("v-color"))
                {
                    peripheralManufacturer = Peripheral_Manufacturer.VColor;
                }


            }
            catch (Exception e)
            {
                result = false;
                LogFile.wrLog("DDRUseIT8295.ChkSpdCondition() get exception:" + e.Message, true);
            }

            return result;
        }

        /// <summary>
        /// Off becomes Null rather than a dark effect, and any effect without a case here becomes
        /// KeepCurrentMode.
        /// </summary>
        private Peripheral_LedMode ConverToPeripheral_LedMode(UleLightingEffectModes iPattern)
        {
            switch (iPattern)
            {
                case UleLightingEffectModes.Off: return Peripheral_LedMode.Null;
                case UleLightingEffectModes.Still: return Peripheral_LedMode.Static;
                case UleLightingEffectModes.Breath: return Peripheral_LedMode.Pulse;
                case UleLightingEffectModes.Flash: return Peripheral_LedMode.Flash;
                case UleLightingEffectModes.DFlash: return Peripheral_LedMode.DFlash;
                case UleLightingEffectModes.Cycle: return Peripheral_LedMode.ColorCycle;
                case UleLightingEffectModes.Rainbow: return Peripheral_LedMode.Wave;
                case UleLightingEffectModes.Seltevia_Breath_Wave: return Peripheral_LedMode.Breath_Wave;
                case UleLightingEffectModes.Seltevia_Color_Meteor: return Peripheral_LedMode.Meteor;
                case UleLightingEffectModes.Seltevia_Mono_Meteor: return Peripheral_LedMode.Meteor_Mono;
                case UleLightingEffectModes.Seltevia_Color_Ripple: return Peripheral_LedMode.Ripple;
                case UleLightingEffectModes.Seltevia_Mono_Ripple: return Peripheral_LedMode.Ripple_Mono;
                case UleLightingEffectModes.Seltevia_Breath_Wave_V2: return Peripheral_LedMode.Breath_Wave_V2;

            }
            return Peripheral_LedMode.KeepCurrentMode;
        }
    }
}
