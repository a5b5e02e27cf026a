/*
 * Detects Patriot LED memory and drives its lighting through PatriotNativeMethods. The constructor
 * accepts the modules only when three checks pass: every listed module reports the Patriot
 * manufacturer string, every SPD dump entry carries the expected byte pattern, and the SMBus
 * initialises. SetLedEffect maps the shared effect enum to a PatriotLedMode and sends a fixed
 * sequence of RGBI2CMode and SetRGB calls for that mode, using the colour kept in OrgColor between
 * calls. DarkOff reuses SetLedEffect with the Still effect and colour 0, which writes black.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Drawing;
using Norrano.ULightingEffects.Metadata.SPD;
using LedLib2;

namespace Norrano.ULightingEffects.Devices.Patriot.MemoryModule
{
    class PatriotMemoryDevice : IUleDevice
    {
        /// <summary>
        /// Last colour given to SetLedEffect; it is kept when newColor is -1, so Breath and Static
        /// reuse the previous colour. Until a colour is given, its R, G and B are 0.
        /// </summary>
        private Color OrgColor;

        #region IUleDevice members

        public bool IsSupported { get; set; }
        public UleDeviceVendor Vendor { get; set; }
        public UleDeviceTypes Type { get; set; }
        public string Manufacturer { get; set; }

        #endregion

        public PatriotMemoryDevice(List<UleRamModuleInformation> lstRamInfos)
        {
            IsSupported = false;
            // When detection fails, Vendor, Type and Manufacturer keep their defaults, so
            // Manufacturer stays null.
            IsSupported = IsPatriotLedRamModule(lstRamInfos);

            if (IsSupported)
            {
                Vendor = UleDeviceVendor.Patriot;
                Type = UleDeviceTypes.MemoryModule;
                Manufacturer = "Patriot DDR";
            }
        }

        /// <summary>
        /// Returns 0 in every path; the native calls' results are not checked. newColor is read by
        /// Color.FromArgb, so bits 16 to 23, 8 to 15 and 0 to 7 reach SetRGB as R, G and B.
        /// </summary>
        public uint SetLedEffect(UleLightingEffectModes effectMode, int newColor, int newBrightness, int newSpeed)
        {
            uint tmpRtnCode = 0x00;
            byte tmpBrightnessSpeed = 0x00;
            PatriotLedMode tmpPMode = ConvertToPatriot_LedMode(effectMode);

            if (newColor != -1)
            {
                OrgColor = Color.FromArgb(newColor);
            }

            // Sent before every mode sequence. ConvertToPatriot_LedMode yields only the five modes
            // handled below, so every call reaches one of the cases.
            PatriotNativeMethods.RGBI2CMode(0xFF, 0xFF, 0xFF, 0xFF);

            switch (tmpPMode)
            {
                case PatriotLedMode.Breath:
                    // Speed is reversed into the byte sent: newSpeed 3 gives 7, and newSpeed 0
                    // gives 10.
                    tmpBrightnessSpeed = (byte)(10 - newSpeed);
                    PatriotNativeMethods.RGBI2CMode(0x03, 0xFA, 0x00, 0x00);

                    PatriotNativeMethods.SetRGB(0x05, OrgColor.R, OrgColor.G, OrgColor.B);

                    PatriotNativeMethods.RGBI2CMode(0x03, (byte)0xAA, tmpBrightnessSpeed, 0);
                    PatriotNativeMethods.RGBI2CMode(0x03, (byte)tmpPMode, tmpBrightnessSpeed, 0x00);
                    PatriotNativeMethods.RGBI2CMode(0x03, 0xFA, tmpBrightnessSpeed, 0x00);

                    break;
                case PatriotLedMode.ColorCycle:
                    // Speed steps down by 20 from 180: newSpeed 2 gives 140 (0x8C), and newSpeed 5
                    // gives 80.
                    tmpBrightnessSpeed = (byte)(180 - 20 * newSpeed);
                    PatriotNativeMethods.RGBI2CMode(0x03, 0x00, 0x00, 0x00);
                    PatriotNativeMethods.RGBI2CMode(0x03, 0xFA, 0x00, 0x00);
                    PatriotNativeMethods.RGBI2CMode(0x03, (byte)tmpPMode, tmpBrightnessSpeed, 0x00);

                    break;
                case PatriotLedMode.Viper:
                    // Viper ignores newSpeed and sends the fixed value 0x3C.
                    tmpBrightnessSpeed = 0x3C;
                    PatriotNativeMethods.RGBI2CMode(0x03, 0x00, 0x00, 0x00);
                    PatriotNativeMethods.RGBI2CMode(0x03, 0xFA, 0x00, 0x00);
                    PatriotNativeMethods.RGBI2CMode(0x03, (byte)tmpPMode, tmpBrightnessSpeed, 0x00);

                    break;
                case PatriotLedMode.Static:
                    tmpBrightnessSpeed = 0x00;
                    PatriotNativeMethods.RGBI2CMode(0x03, 0xFA, 0x00, 0x00);
                    // Same order as the DarkOff case below: 0xFA, then 0x07, then the colour, then
                    // the mode byte.
                    PatriotNativeMethods.RGBI2CMode(0x03, 0x07, tmpBrightnessSpeed, 0x00);
                    PatriotNativeMethods.SetRGB(0x05, OrgColor.R, OrgColor.G, OrgColor.B);
                    PatriotNativeMethods.RGBI2CMode(0x03, (byte)tmpPMode, tmpBrightnessSpeed, 0x00);

                    break;
                // Writes zeros directly instead of going through OrgColor, so OrgColor changes
                // only if newColor was not -1.
                case PatriotLedMode.DarkOff:
                    PatriotNativeMethods.RGBI2CMode(0x03, 0xFA, 0x00, 0x00);
                    PatriotNativeMethods.RGBI2CMode(0x03, 0x07, 0x00, 0x00);
                    PatriotNativeMethods.SetRGB(0x05, 0, 0, 0);
                    PatriotNativeMethods.RGBI2CMode(0x03, (byte)PatriotLedMode.Static, 0x00, 0x00);

                    break;
            }

            return tmpRtnCode;
        }

        public void Reset()
        {
            
        }

        /// <summary>
        /// Passes Still with colour 0, so OrgColor becomes Color.FromArgb(0) and R, G and B of 0
        /// are written. A later call with newColor -1 keeps that black.
        /// </summary>
        public uint DarkOff()
        {
            uint tmpRtnCode = 0x00;

            // When detection failed, nothing is sent and 0 is returned, the same code as success.
            if (!IsSupported)
            {
                LogFile.wrLog("Patriot.TurnOff() - bCanControl is false.", true);
                return tmpRtnCode;
            }

            tmpRtnCode = SetLedEffect(UleLightingEffectModes.Still, 0, 0, 0);

            return tmpRtnCode;
        }

        #region Internal Methods

        /// <summary>
        /// Every module must report the Patriot string, compared after ToLower and Trim, so case
        /// and outer spaces do not matter. One module from another vendor rejects the whole set,
        /// and an empty list returns false. A null Manufacture makes ToLower throw, and the catch
        /// turns that into false.
        /// </summary>
        private bool IsPatriotLedRamModule(List<UleRamModuleInformation> lstRam)
        {
            bool bResult = true;

            if (lstRam.Count < 1)
            {
                return false;
            }

            try
            {
                foreach (UleRamModuleInformation v in lstRam)
                {
                    if (v.Manufacture.ToLower().Trim() != "patriot memory (pdp systems)")
                    {
                        return false;
                    }
                }

                // The SMBus is initialised only after both the name check and the SPD check pass,
                // and its result becomes the detection result.
                bResult = ChkSpdCondition("");

                if (bResult)
                {
                    bResult = PatriotNativeMethods.InitializeSMB(IntPtr.Zero);
                }
            }
            catch (Exception e)
            {
                bResult = false;
                LogFile.wrLog("Patriot.IsPatriotLedRamModule get exception:" + e.Message, true);
            }

            return bResult;
        }

        /// <summary>
        /// Resolves the SPD dump path from xmlFilePath, loads the dump and accepts it only if every
        /// entry has the five expected bytes. The first mismatch ends the loop with false, and an
        /// empty entry list also leaves false.
        /// </summary>
        private bool ChkSpdCondition(string xmlFilePath)
        {
            bool result = false;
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

                // When the returned dump's FilePath differs from the resolved path, ignoring case,
                // the dump is repointed and refreshed, so the entries read below come from
                // spdDmpFilePath.
                if(string.Compare(tmpDumpFile.FilePath,spdDmpFilePath,true,CultureInfo.InvariantCulture) != 0)
                {
                    tmpDumpFile.FilePath = spdDmpFilePath;
                    tmpDumpFile.Refresh();
                }

                foreach (MemorySPDInfo info in tmpDumpFile.SPDInfos)
                {
                    if (info.X140 != 0x85 || info.X141 != 0x02 || info.X161 != 0x4D || info.X162 != 0x49 || info.X168 != 0x44)
                    {
                        result = false;
                        break;
                    }

                    result = true;
                }


            }
            catch(Exception e)
            {
                result = false;
                Console.WriteLine(e);
                LogFile.wrLog("Patriot.ChkSpdCondition get exception:" + e.Message, true);
            }

            return result;
        }

        private PatriotLedMode ConvertToPatriot_LedMode(UleLightingEffectModes iPattern)
        {
            switch (iPattern)
            {
                // DarkOff is sent as Static with a black colour in SetLedEffect;
                // unmapped effects fall back to Static.
                case UleLightingEffectModes.Off: return PatriotLedMode.DarkOff;
                case UleLightingEffectModes.Still: return PatriotLedMode.Static;
                case UleLightingEffectModes.Breath: return PatriotLedMode.Breath;
                case UleLightingEffectModes.Cycle: return PatriotLedMode.ColorCycle;
                case UleLightingEffectModes.Rainbow: return PatriotLedMode.Viper;

            }

            return PatriotLedMode.Static;
        }

        #endregion
    }
}
