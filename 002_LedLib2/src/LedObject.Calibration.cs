/*
 * Runs RGB calibration and a set of mode, brightness, colour and BIOS-value setters for LEDs
 * driven by one of several controller families: IT7236 MCUs in lstMcu, an IT8295 or an IT8297
 * object, a fan box, or a GPIO-driven monochrome strip as the fallback. Most methods test
 * bUseIT7236, bUseIT8295 and bUseIT8297 in that order, so the first set flag wins. Calibration is
 * a call sequence: RGB_Calibration_Step_1 picks the target and stores it in bCalFanBoxNow,
 * cal_Mcu, cal_Divs and PHCal. Steps 2 and 3 then light green and blue, each GetStepNValue records
 * which colour the user saw, and Calibration_Finish applies and saves the result. Dongle
 * calibration follows the same pattern through led_dongle_idx. BIOS writes are serialised through
 * a named mutex.
 */
namespace LedLib2
{
    #region Using
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using System.Drawing;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;

    using LedLib2.LED_V4;
    using LedLib2.IT8295;
    using LedLib2.IT8297;
    using LedLib2.condition;
    using LedLib2.ZalleRaLedDevice;
    using LedLib2.GBPeripheralsLedAPI;

    using LedUsbDongle;
    using Norrano.ULightingEffects.Devices;
    using monocled;

    using EasyTune = Norrano.Engine.EasyTune;
    using ENVCtrl = Norrano.Engine.EnvironmentControl;
    #endregion 

    public partial class LedObject
    {
        /* To update LED_V4 object's bIsSMBVersionOK var, actually changed.
         */
        public void RefreshSMBInfo()
        {
            InvkSMBCtrl.ReGetSMBusInfo();
        }

        /// <summary>
        /// Only call by Mono platform to turn on/off digital strip
        /// </summary>
        /// <param name="_bDisable"></param>
        /// <returns></returns>
        public uint Disable_DLED_Strip(bool _bDisable)
        {
            uint uRes = ERROR_INVALID_OPERATION;
            // IT8297 has only the turn-off, so it takes part only when the strip is disabled; when
            // both flags are set, its result is the one returned. When neither is set,
            // ERROR_INVALID_OPERATION is returned.
            if (this.bUseIT8295 && mcu8295 != null)
            {
                uRes = mcu8295.disable_digital_strip(_bDisable);
            }
            if (this.bUseIT8297 && mcu8297 != null && _bDisable)
            {
                uRes = mcu8297.TurnOff_DStrip();
            }
            return uRes;
        }

        /// <summary>
        /// Before Show color table, please to set DStrip direct control start
        /// </summary>
        /// <param name="selStrip"></param>
        /// <returns></returns>
        public bool DStripDirectControlStart(int selStrip)
        {
            // Returns false without touching hardware when IT8297 isn't in use or its object is
            // missing. Otherwise it returns true whatever dstrip_direct_control_start does,
            // because that call's outcome isn't checked here.
            if (!this.bUseIT8297 || mcu8297 == null)
            {
                return false;
            }
            mcu8297.dstrip_direct_control_start(selStrip);
            return true;
        }

        /// <summary>
        /// For mono's DLED Strip, to update IT8297's buffer if IT8297 is opened direct mode
        /// </summary>
        /// <param name="selStrip"></param>
        /// <param name="dataAry"></param>
        public void UpdateDDCBuffer(int selStrip, byte[] dataAry)
        {
            // The call is dropped silently on any other controller family, so callers get no sign
            // that the buffer was not written. As the summary of DStripDirectControlStart asks,
            // call that method for the same strip first.
            if (!this.bUseIT8297 || mcu8297 == null)
            {
                return;
            }
            mcu8297.update_ddc_buffer(selStrip, dataAry);
        }

        /// <summary>
        /// This function is for test via API temporary.
        /// </summary>
        /// <param name="iMcu"></param>
        /// <param name="iDivis"></param>
        /// <param name="cStart"></param>
        /// <param name="cEnd"></param>
        public void Test_HalfMixColor(int iMcu, int iDivis, Color cStart, Color cEnd)
        {
            // iMcu must index lstMcu; an out-of-range value throws ArgumentOutOfRangeException.
            // The mix time is fixed at 1 here, unlike SetLedCustomMix, which passes the caller's
            // uTime.
            MCU mcu = lstMcu[iMcu];
            mcu.Set_Div_HalfAutoMix(iDivis, cStart, cEnd, 1);
            // Follows the same set, reload, start order as SetLedCustomMix, so the MCU runs the
            // setting just configured.
            mcu.ReloadSetting();
            mcu.Start(true);
        }
        /// <summary>
        /// This function is for test via API temporary.
        /// </summary>
        /// <param name="iMcu"></param>
        /// <param name="iDivi"></param>
        /// <param name="bTurnOn"></param>
        public void Test_WhiteLight(int iMcu, int iDivi, bool bTurnOn)
        {
            lstMcu[iMcu].TurnOnWhiteLight(iDivi, bTurnOn);
        }

        /// <summary>
        /// This function is for API.
        /// </summary>
        /// <param name="iMcu"></param>
        /// <param name="iDivis"></param>
        /// <param name="lstColorScene"></param>
        /// <param name="uTime"></param>
        public void SetLedCustomMix(int iMcu, int iDivis, List<Color_Sceenes_class> lstColorScene, uint uTime)
        {
            //LedLib Custom Mode Mix color between two colors, define as below:
            //Color start is color index = 0, and Color end is index  = 1,
            //it calculate the difference between start and end with R,G,B.
            MCU mcu = lstMcu[iMcu];
            // iRGB_Cnt is declared outside the loop because it is used after it. Once the loop
            // ends it equals Count - 1, the number of adjacent scene pairs, and the check below
            // uses it to tell whether there were at least two scenes.
            int iRGB_Cnt = 0;

            // An empty list returns at once. A single scene passes this check but forms no pair,
            // so iRGB_Cnt stays 0 and nothing is sent to the MCU.
            if (lstColorScene.Count < 1)
            {
                return;
            }

            for (iRGB_Cnt = 0; iRGB_Cnt < lstColorScene.Count - 1; iRGB_Cnt++)
            {
                Color startColor = Color.FromArgb((int)lstColorScene[iRGB_Cnt].Color);
                Color endColor = Color.FromArgb((int)lstColorScene[iRGB_Cnt + 1].Color);

                int R_Diff = endColor.R - startColor.R;
                int G_Diff = endColor.G - startColor.G;
                int B_Diff = endColor.B - startColor.B;

                ColorData diffR = GetColorData(R_Diff);
                ColorData diffG = GetColorData(G_Diff);
                ColorData diffB = GetColorData(B_Diff);

                DiffColor diffColor = new DiffColor(diffR, diffG, diffB, (ushort)lstColorScene[iRGB_Cnt + 1].Showtime);
            }

            // the mix from colour 0 to colour 1 goes to the division over uTime
            if (iRGB_Cnt > 0)
            {
                // Only scenes 0 and 1 reach the hardware. For example, three scenes end the loop
                // with iRGB_Cnt at 2, yet the mix still runs from scene 0 to scene 1.
                // Color.FromArgb(int) reads the stored value as packed ARGB, so its top byte
                // becomes alpha. uTime is cast to int unchecked, so values above int.MaxValue turn
                // negative.
                mcu.Set_Div_HalfAutoMix(iDivis, Color.FromArgb((int)lstColorScene[0].Color), Color.FromArgb((int)lstColorScene[1].Color), (int)uTime);
                mcu.ReloadSetting();
                mcu.Start(true);
            }
        }

        #region Step1, Step2, Step3 for calibration
        /// <summary>
        /// Step 1: calibration R
        /// </summary>
        /// <param name="Division"></param>
        public void RGB_Calibration_Step_1(int Division)
        {
            // bCalFanBoxNow is cleared first so that an earlier fan-box run cannot steer Steps 2
            // and 3, the GetStepNValue calls or Calibration_Finish toward the fan box when this
            // run targets something else.
            bCalFanBoxNow = false;
            // The fan-box test comes before the controller flags, so a division in the fan-box
            // range is calibrated on the fan box whatever family the board uses. cal_Divs then
            // holds the division relative to FanBox_StartIdx.
            if (IsFanBoxDivs(Division))
            {
                bCalFanBoxNow = true;
                cal_Divs = Division - FanBox_StartIdx;

                //Make other LED as TurnedOff
                fanboxObj.SetLedEffect(LMode_8297.Static, 0, -1, -1, true);

                //Make calibration works
                if (mcu8297 != null)
                {
                    // In this branch mcu8297 is cleared and set to static with colour 0, so the
                    // board's own LEDs stay dark while the fan box shows the test colour.
                    mcu8297.ClearIT8297Parameter(0);
                    mcu8297.SetLedEffect(LMode_8297.Static, 0, -1, -1, -1, true);
                }
                // The division and pin define 0 are set before the first colour is shown.
                // Calibration_Finish later sets pin define 1, so the two calls bracket the run.
                fanboxObj.SetCalibrationDivis(cal_Divs);
                fanboxObj.SetStripPinDefine(0);
                fanboxObj.CalibrateShowColor(0xFF0000);
            }
            else if (bUseIT7236)
            {
                // Each MCU has two divisions. Division 3, for example, gives cal_Mcu 1 and
                // cal_Divs 1. Division must map to an existing lstMcu entry.
                cal_Mcu = Division / 2;
                cal_Divs = Division % 2;

                MCU mcu = lstMcu[cal_Mcu];
                // PHCal starts fresh for each run and is tagged with the MCU address and division.
                // The GetStepNValue calls fill its ph_R, ph_G and ph_B, and GetStep3Value copies
                // it into the stored pin header that Calibration_Finish uses.
                PHCal = new PinHeader();
                PHCal.phMcuAddr = mcu.m_MCUAddr;
                PHCal.phDivision = cal_Divs;
                this.RestorePinHeaderDefault(cal_Divs);

                // The first ReloadSetting applies the restored defaults before the red fill. The
                // second applies the fill and still mode, and Start(true) then shows the result.
                mcu.ReloadSetting();//Set product to default
                mcu.FillDivsColorTable(cal_Divs, Color.Red, 0, false);
                mcu.Set_Div_StillMode(cal_Divs);
                mcu.ReloadSetting();
                mcu.Start(true);
            }
            else if (bUseIT8295)
            {
                // When mcu8295 is null this branch sets nothing, cal_Divs included.
                if (mcu8295 != null)
                {
                    mcu8295.StopSceneTask();
                    cal_Divs = Division;
                    mcu8295.SetCalibrationDivis(Division);
                    mcu8295.Set_RGBStripLight_PinDefine(0); //0 -> value no mean
                    mcu8295.SetDivLedMode(Division, LMode_8295.Static, (uint)0xFF0000, (ushort)0, -1, true, true);
                }
            }
            else if (bUseIT8297)
            {
                //Make other LED as TurnedOff
                if (fanboxObj != null)
                {
                    fanboxObj.SetLedEffect(LMode_8297.Static, 0, -1, -1, true);
                }

                //Make calibration works
                mcu8297.ClearIT8297Parameter(0);
                mcu8297.SetLedEffect(LMode_8297.Static, 0, -1, -1, -1, true);
                // cal_Divs keeps the raw Division, not split by two. Steps 2 and 3 pass no
                // division to CalibrateShowColor and rely on the SetCalibrationDivis made here.
                cal_Divs = Division;
                mcu8297.SetCalibrationDivis(Division);
                mcu8297.SetStripPinDefine(0);
                mcu8297.CalibrateShowColor(Color.Red);
            }
            else
            {
                //Monocrhome platform
                if (this.RgbStripColorCycleTimer.Enabled)
                {
                    // The strip's colour-cycle timer is turned off before any test colour is
                    // written to the strip.
                    RgbStripColorCycleTimer.Enabled = false;
                }
                // The default pin map is copied back so that SetRGBStrip drives the pins without
                // any earlier calibration remap; only the first three entries are copied.
                // Platforms not listed in the switch get no test colour.
                Array.Copy(rgbStripPinDefineDefault, rgbStripPinDefine, 3);
                switch (monoPaltform)
                {
                    case MonocPlatform.I_B360_Mono:
                    case MonocPlatform.I_Z370_Mono:
                    case MonocPlatform.I_H370_Mono:
                    case MonocPlatform.I_H310_Mono:
                    case MonocPlatform.A_AM4_Mono:
                    case MonocPlatform.A_B450_Mono:
                    case MonocPlatform.I_B365_Mono:
                        this.SetRGBStrip(1, 0, 0);
                        break;
                }
            }
        }

        /// <summary>
        /// Step 2: calibration G
        /// </summary>
        public void RGB_Calibration_Step_2()
        {
            // Steps 2 and 3 rely on the state Step 1 left behind: bCalFanBoxNow, cal_Mcu and
            // cal_Divs. The branch order matches Step 1, with the fan box first.
            if (bCalFanBoxNow)
            {
                fanboxObj.CalibrateShowColor(0x00FF00);
                return;
            }
            if (bUseIT7236)
            {
                MCU mcu = lstMcu[cal_Mcu];

                mcu.FillDivsColorTable(cal_Divs, Color.Green, 0, false);
                return;
            }
            if (bUseIT8295)
            {
                // IT8295 shows green through the same static-mode call used in Step 1; only the
                // packed colour changes.
                mcu8295.SetDivLedMode(cal_Divs, LMode_8295.Static, (uint)0x00FF00, (ushort)0, -1, true, true);
                return;
            }
            if (bUseIT8297)
            {
                mcu8297.CalibrateShowColor(Color.Green);
                return;
            }
            // On monochrome platforms only the G input is set, so SetRGBStrip lights whatever pin
            // the restored default map gives for it.
            switch (monoPaltform)
            {
                case MonocPlatform.I_B360_Mono:
                case MonocPlatform.I_Z370_Mono:
                case MonocPlatform.I_H370_Mono:
                case MonocPlatform.I_H310_Mono:
                case MonocPlatform.A_AM4_Mono:
                case MonocPlatform.A_B450_Mono:
                case MonocPlatform.I_B365_Mono:
                        SetRGBStrip(0, 1, 0);
                        break;
            }
            return;
        }

        /// <summary>
        /// Step 3: calibration B
        /// </summary>
        public void RGB_Calibration_Step_3()
        {
            if (bCalFanBoxNow)
            {
                // 0xFF is the packed value with only the low byte set, matching Color.Blue in the
                // IT7236 and IT8297 branches.
                fanboxObj.CalibrateShowColor(0xFF);
                return;
            }
            if (bUseIT7236)
            {
                MCU mcu = lstMcu[cal_Mcu];

                mcu.FillDivsColorTable(cal_Divs, Color.Blue, 0, false);
                return;
            }
            if (bUseIT8295)
            {
                mcu8295.SetDivLedMode(cal_Divs, LMode_8295.Static, (uint)0xFF, (ushort)0, -1, true, true);
                return;
            }
            if (bUseIT8297)
            {
                mcu8297.CalibrateShowColor(Color.Blue);
                return;
            }
            switch (monoPaltform)
            {
                case MonocPlatform.I_B360_Mono:
                case MonocPlatform.I_Z370_Mono:
                case MonocPlatform.I_H370_Mono:
                case MonocPlatform.I_H310_Mono:
                case MonocPlatform.A_AM4_Mono:
                case MonocPlatform.A_B450_Mono:
                case MonocPlatform.I_B365_Mono:
                        SetRGBStrip(0, 0, 1);
                        break;
            }
        }

        /// <summary>
        /// Step 4: send white light command, only for IT7236 and IT8295
        /// </summary>
        public void RGB_Calibration_Step_4()
        {
            // Only IT7236 and IT8295 have a white-light step; on fan-box, IT8297 and monochrome
            // setups the call does nothing. This method does not look at bCalFanBoxNow.
            if (bUseIT7236)
            {
                MCU mcu = lstMcu[cal_Mcu];

                mcu.TurnOnWhiteLight(cal_Divs, true);
                return;
            }
            if (bUseIT8295)
            {
                mcu8295.Show_WLight();
                return;
            }
        }
        #endregion

        #region GetStep Info for calibration
        /// <summary>
        /// R: GetStep1Value for calibration
        /// </summary>
        /// <param name="iVal"></param>
        public void GetStep1Value(int iVal)
        {
            // iVal reports which colour the user saw during the red test. Only 1, 2 and 3 are
            // handled; any other value leaves the recorded mapping unchanged. The fan box, IT8295
            // and IT8297 receive the answer tagged with step number 1.
            if (bCalFanBoxNow)
            {
                fanboxObj.GetCalibrationValue(1, iVal);
                return;
            }
            if (bUseIT7236)
            {
                MCU mcu = lstMcu[cal_Mcu];
                // For IT7236 the answer picks a channel from a default pin header: 1 takes its
                // ph_R, 2 its ph_G and 3 its ph_B, and the result becomes PHCal.ph_R. At address
                // 0x50 the D1 default is used whatever cal_Divs is. At 0x58, cal_Divs picks D0 or
                // D1. Any other address records nothing.
                if (mcu.m_MCUAddr == 0x50)//0x50
                {
                    switch (iVal)
                    {
                        case 1:
                            PHCal.ph_R = defPH_50_D1.ph_R;
                            break;
                        case 2:
                            PHCal.ph_R = defPH_50_D1.ph_G;
                            break;
                        case 3:
                            PHCal.ph_R = defPH_50_D1.ph_B;
                            break;
                    }
                }
                else if (mcu.m_MCUAddr == 0x58)//0x58
                {
                    if (cal_Divs == 0)//D0
                    {
                        switch (iVal)
                        {
                            case 1:
                                PHCal.ph_R = defPH_58_D0.ph_R;
                                break;
                            case 2:
                                PHCal.ph_R = defPH_58_D0.ph_G;
                                break;
                            case 3:
                                PHCal.ph_R = defPH_58_D0.ph_B;
                                break;
                        }
                    }
                    else//D1
                    {
                        switch (iVal)
                        {
                            case 1:
                                PHCal.ph_R = defPH_58_D1.ph_R;
                                break;
                            case 2:
                                PHCal.ph_R = defPH_58_D1.ph_G;
                                break;
                            case 3:
                                PHCal.ph_R = defPH_58_D1.ph_B;
                                break;
                        }
                    }
                }
                return;
            }
            if (bUseIT8295)
            {
                mcu8295.GetCalibrationValue(1, iVal);
                return;
            }
            if (bUseIT8297)
            {
                mcu8297.GetCalibrationValue(1, iVal);
                return;
            }
            // Monochrome answers go to rgbCalBuff, indexed by the colour seen (iVal minus 1). Each
            // slot holds the step that showed that colour, 0 for this red step. GetStep2Value
            // writes 1 and GetStep3Value writes 2.
            switch (monoPaltform)
            {
                case MonocPlatform.I_B360_Mono:
                case MonocPlatform.I_Z370_Mono:
                case MonocPlatform.I_H370_Mono:
                case MonocPlatform.I_H310_Mono:
                case MonocPlatform.A_AM4_Mono:
                case MonocPlatform.A_B450_Mono:
                case MonocPlatform.I_B365_Mono:
                    switch (iVal)
                    {
                        case 1:
                            rgbCalBuff[0] = 0;
                            break;
                        case 2:
                            rgbCalBuff[1] = 0;
                            break;
                        case 3:
                            rgbCalBuff[2] = 0;
                            break;
                    }
                    break;
            }
            return;
        }

        /// <summary>
        /// G: GetStep2Value for calibration
        /// </summary>
        /// <param name="iVal"></param>
        public void GetStep2Value(int iVal)
        {
            if (bCalFanBoxNow)
            {
                fanboxObj.GetCalibrationValue(2, iVal);
                return;
            }
            // Same lookup as GetStep1Value, but the chosen default channel is stored in
            // PHCal.ph_G.
            if (bUseIT7236)
            {
                MCU mcu = lstMcu[cal_Mcu];
                if (mcu.m_MCUAddr == 0x50)//0x50
                {
                    switch (iVal)
                    {
                        case 1:
                            PHCal.ph_G = defPH_50_D1.ph_R;
                            break;
                        case 2:
                            PHCal.ph_G = defPH_50_D1.ph_G;
                            break;
                        case 3:
                            PHCal.ph_G = defPH_50_D1.ph_B;
                            break;
                    }
                }
                else if (mcu.m_MCUAddr == 0x58)//0x58
                {
                    if (cal_Divs == 0)//D0
                    {
                        switch (iVal)
                        {
                            case 1:
                                PHCal.ph_G = defPH_58_D0.ph_R;
                                break;
                            case 2:
                                PHCal.ph_G = defPH_58_D0.ph_G;
                                break;
                            case 3:
                                PHCal.ph_G = defPH_58_D0.ph_B;
                                break;
                        }
                    }
                    else//D1
                    {
                        switch (iVal)
                        {
                            case 1:
                                PHCal.ph_G = defPH_58_D1.ph_R;
                                break;
                            case 2:
                                PHCal.ph_G = defPH_58_D1.ph_G;
                                break;
                            case 3:
                                PHCal.ph_G = defPH_58_D1.ph_B;
                                break;
                        }
                    }
                }
                return;
            }
            if (bUseIT8295)
            {
                mcu8295.GetCalibrationValue(2, iVal);
                return;
            }
            if (bUseIT8297)
            {
                mcu8297.GetCalibrationValue(2, iVal);
                return;
            }
            switch (monoPaltform)
            {
                case MonocPlatform.I_B360_Mono:
                case MonocPlatform.I_Z370_Mono:
                case MonocPlatform.I_H370_Mono:
                case MonocPlatform.I_H310_Mono:
                case MonocPlatform.A_AM4_Mono:
                case MonocPlatform.A_B450_Mono:
                case MonocPlatform.I_B365_Mono:
                    // Example: if the green test is seen as blue, iVal is 3 and rgbCalBuff[2]
                    // becomes 1.
                    switch (iVal)
                    {
                        case 1:
                            rgbCalBuff[0] = 1;
                            break;
                        case 2:
                            rgbCalBuff[1] = 1;
                            break;
                        case 3:
                            rgbCalBuff[2] = 1;
                            break;
                    }
                    break;
            }
            return;
        }

        /// <summary>
        /// B: GetStep3Value for calibration
        /// </summary>
        /// <param name="iVal"></param>
        public void GetStep3Value(int iVal)
        {
            if (bCalFanBoxNow)
            {
                fanboxObj.GetCalibrationValue(3, iVal);
                return;
            }
            // Same lookup, storing into PHCal.ph_B. This is also where PHCal is copied into the
            // stored pin header, so GetStep1Value and GetStep2Value must come first for the header
            // to be complete.
            if (bUseIT7236)
            {
                MCU mcu = lstMcu[cal_Mcu];
                if (mcu.m_MCUAddr == 0x50)//0x50
                {
                    switch (iVal)
                    {
                        case 1:
                            PHCal.ph_B = defPH_50_D1.ph_R;
                            break;
                        case 2:
                            PHCal.ph_B = defPH_50_D1.ph_G;
                            break;
                        case 3:
                            PHCal.ph_B = defPH_50_D1.ph_B;
                            break;
                    }
                    // pinHeader_50_D1 is the header Calibration_Finish applies when NumOfPH is 1.
                    pinHeader_50_D1.CopyFrom(PHCal);
                }
                else if (mcu.m_MCUAddr == 0x58)//0x58
                {
                    if (cal_Divs == 0)//D0
                    {
                        switch (iVal)
                        {
                            case 1:
                                PHCal.ph_B = defPH_58_D0.ph_R;
                                break;
                            case 2:
                                PHCal.ph_B = defPH_58_D0.ph_G;
                                break;
                            case 3:
                                PHCal.ph_B = defPH_58_D0.ph_B;
                                break;
                        }
                        // pinHeader_58_D0 is the header Calibration_Finish applies when NumOfPH is
                        // 2 and cal_Divs is 0.
                        pinHeader_58_D0.CopyFrom(PHCal);
                    }
                    else//D1
                    {
                        switch (iVal)
                        {
                            case 1:
                                PHCal.ph_B = defPH_58_D1.ph_R;
                                break;
                            case 2:
                                PHCal.ph_B = defPH_58_D1.ph_G;
                                break;
                            case 3:
                                PHCal.ph_B = defPH_58_D1.ph_B;
                                break;
                        }
                        // pinHeader_58_D1 is the header Calibration_Finish applies when NumOfPH is
                        // 2 and cal_Divs is 1.
                        pinHeader_58_D1.CopyFrom(PHCal);
                    }
                }
                return;
            }
            if (bUseIT8295)
            {
                mcu8295.GetCalibrationValue(3, iVal);
                return;
            }
            if (bUseIT8297)
            {
                mcu8297.GetCalibrationValue(3, iVal);
                return;
            }
            switch (monoPaltform)
            {
                case MonocPlatform.I_B360_Mono:
                case MonocPlatform.I_Z370_Mono:
                case MonocPlatform.I_H370_Mono:
                case MonocPlatform.I_H310_Mono:
                case MonocPlatform.A_AM4_Mono:
                case MonocPlatform.A_B450_Mono:
                case MonocPlatform.I_B365_Mono:
                    // Worked example for a full run: answers 2, 3 and 1 for the red, green and
                    // blue tests leave rgbCalBuff as [2, 0, 1]. Calibration_Finish copies this to
                    // rgbStripPinDefine. SetRGBStrip(1, 0, 0) then reads entry 0, which is 2, and
                    // switches on the B output only.
                    switch (iVal)
                    {
                        case 1:
                            rgbCalBuff[0] = 2;
                            break;
                        case 2:
                            rgbCalBuff[1] = 2;
                            break;
                        case 3:
                            rgbCalBuff[2] = 2;
                            break;
                    }
                    break;
            }
            return;
        }
        #endregion

        #region Calubration finish
        /// <summary>
        /// Save Setting
        /// </summary>
        /// <param name="bSeeWhite"></param>
        public void Calibration_Finish(bool bSeeWhite)
        {
            // bSeeWhite reaches only the IT7236 path, through SaveCalibrationResult. The fan box
            // sets pin define 1 and saves. IT8295 sets pin define 1 with no save call in this
            // method. IT8297 does both.
            if (bCalFanBoxNow)
            {
                fanboxObj.SetStripPinDefine(1);
                fanboxObj.SaveSetting();
                return;
            }
            if (bUseIT7236)
            {
                MCU mcu = lstMcu[cal_Mcu];

                // The MCU is switched off before the calibration result is saved and applied.
                mcu.MCU_Off(true);
                // NumOfPH picks the stored header. A value of 1 applies pinHeader_50_D1 to
                // division 1. A value of 2 uses cal_Divs to choose pinHeader_58_D0 on division 0
                // or pinHeader_58_D1 on division 1. Any other count only switches the MCU off.
                if (NumOfPH == 1)
                {
                    /*50出來的接到D1的產品*/
                    SaveCalibrationResult(pinHeader_50_D1, bSeeWhite);
                    mcu.RGB_Calibration(1, pinHeader_50_D1);
                }
                else if (NumOfPH == 2)
                {
                    if (cal_Divs == 0)/*CPU和50和另一端板子*/
                    {
                        SaveCalibrationResult(pinHeader_58_D0, bSeeWhite);
                        mcu.RGB_Calibration(0, pinHeader_58_D0);
                    }
                    else/*VGA和50*/
                    {
                        SaveCalibrationResult(pinHeader_58_D1, bSeeWhite);
                        mcu.RGB_Calibration(1, pinHeader_58_D1);
                    }
                }
                return;
            }
            if (bUseIT8295)
            {
                mcu8295.Set_RGBStripLight_PinDefine(1);
                return;
            }
            if (bUseIT8297)
            {
                mcu8297.SetStripPinDefine(1);
                mcu8297.SaveSetting();
                return;
            }

            //Monocrhome platform
            Array.Copy(rgbCalBuff, rgbStripPinDefine, 3);
            SaveRgbStripPDef();
        }
        #endregion

        #region Dongle calibration
        /// <summary>
        /// Dongle calibration keeps the chosen device in led_dongle_idx. The value -1 marks no
        /// valid dongle and makes Steps 2 and 3 return at once.
        /// </summary>
        public void Dongle_Calib_Step_1(int dongle_idx)
        {
            // The request is rejected when no dongle object exists, no device is counted, or
            // dongle_idx is not below the count. With two devices, for example, index 2 is
            // rejected.
            if (gb_usb_dongle == null || gb_usb_dongle.iDevicesCount < 1 || dongle_idx >= gb_usb_dongle.iDevicesCount)
            {
                led_dongle_idx = -1;
                return;
            }

            this.led_dongle_idx = dongle_idx;
            gb_usb_dongle.RGB_Calibration_Step_1(this.led_dongle_idx);
        }

        public void Dongle_Calib_Step_2()
        {
            if (led_dongle_idx == -1)
            {
                return;
            }

            gb_usb_dongle.RGB_Calibration_Step_2(this.led_dongle_idx);
        }

        public void Dongle_Calib_Step_3()
        {
            if (led_dongle_idx == -1)
            {
                return;
            }

            gb_usb_dongle.RGB_Calibration_Step_3(this.led_dongle_idx);
        }

        /// <summary>
        /// The GetDongleCalibStepNValue methods do not test led_dongle_idx for -1; they pass it
        /// straight to the dongle object.
        /// </summary>
        public void GetDongleCalibStep1Value(int iVal)
        {
            gb_usb_dongle.GetStep1Value(led_dongle_idx, iVal);
        }

        public void GetDongleCalibStep2Value(int iVal)
        {
            gb_usb_dongle.GetStep2Value(led_dongle_idx, iVal);
        }

        public void GetDongleCalibStep3Value(int iVal)
        {
            // Recording the blue answer also finishes the dongle's calibration, so the three
            // answers have to be given in order, with this one last.
            gb_usb_dongle.GetStep3Value(led_dongle_idx, iVal);
            gb_usb_dongle.Calibration_Finish(led_dongle_idx);
        }

        #endregion

        #region Get H2R Status
        /// <summary>
        /// To Get LED state value saved at offset : 0x7F_F7E2
        /// </summary>
        /// <returns></returns>
        public int GetLedPwrStateInBios()
        {
            // The -1 start value is always replaced by InvkSMBCtrl's result.
            int iRes = -1;

            iRes = InvkSMBCtrl.GetLedPwrStateCurrentValue();
            return iRes;
        }

        #region NFPP
        /// <summary>
        /// To Get LED_PWR_ON state value saved at NVAR var offset: 0x00
        /// </summary>
        /// <returns></returns>		
        public int GetLedPwrOnStateInBios()
        {
            int iRes = -1;

            // Returns InvkSMBCtrl's value unchanged, with the -1 start value always overwritten.
            iRes = InvkSMBCtrl.GetLedPwrOnStateCurrentValue();
            return iRes;
        }
        #endregion //NVRead

        #endregion

        #region TurnOff
        public void TurnOff_Fanbox()
        {
            // The fan box is turned off only when the object exists and its uConnected reads 0;
            // any other value leaves it alone.
            if (fanboxObj != null && fanboxObj.uConnected == 0)
            {
                fanboxObj.TurnOffAll();
            }
        }

        public void SetDayLightTime(DateTime dt_start, DateTime dt_end)
        {
            // The window is stored as given, with no check that the start comes before the end.
            this.m_DayLight_Start = dt_start;
            this.m_DayLight_End = dt_end;

            return;
        }
        #endregion

        #region set
        public uint SetConditionMode(int cmode)
        {
            uint uRes = 0;
            LogFile.wrLog("[msg_107]: SetConditionMode() is called.", false);

            // Every monitor timer, the random task and the RAM LEDs are stopped first, so only the
            // newly chosen condition drives the LEDs afterwards. A timer that is already off is
            // left as it is.
            if (this.cpuusageTimer.Enabled)
            {
                this.cpuusageTimer.Stop();
            }
            if (this.hwmTimer.Enabled)
            {
                this.hwmTimer.Stop();
            }
            if (this.lanSpeedTimer.Enabled)
            {
                this.lanSpeedTimer.Stop();
            }
            if (this.DayTimeTimer.Enabled)
            {
                this.DayTimeTimer.Stop();
            }
            if (this.SyncTimer.Enabled)
            {
                this.SyncTimer.Stop();
            }

            this.StopRandomTask();

            if (this.bSyncRAM)
            {
                //turn off ram led
                ram_led_obj.TurnOffRamLed();
            }

            // The peripheral and fan-device turn-offs run on background tasks that are neither
            // awaited nor checked. They may still be running, or may fail without notice, when the
            // new condition starts below.
            Task.Factory.StartNew(() =>
            {
                if (gb_led_periphs != null)
                {
                    //Close all peripherals
                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, 0, -1, 0, true);
                }
            });

            Task.Factory.StartNew(() =>
            {
                if (fenrotor_ldev_obj != null && this.bSyncFenrotorLedDevs)
                {
                    fenrotor_ldev_obj.TurnOff();
                }
                if (fanboxObj != null)
                {
                    fanboxObj.TurnOffLed(-1, true);
                }
            });

            // The active family is then quieted. IT7236 stops each MCU's scene task and calls
            // Start(false), IT8295 stops its scene task, and IT8297 turns all its LEDs off.
            int iMcu = 0;
            if (bUseIT7236)
            {
                for (iMcu = 0; iMcu < lstMcu.Count; iMcu++)
                {
                    lstMcu[iMcu].SceneTaskStop();
                    lstMcu[iMcu].Start(false);
                }
            }
            else if (bUseIT8295)
            {
                if (mcu8295 != null)
                {
                    mcu8295.StopSceneTask();
                }
            }
            else if (bUseIT8297)
            {
                if (mcu8297 != null)
                {
                    mcu8297.TurnOffLed(-1);
                }
            }

            // cmode is cast to ConditionMode with no range check. An unknown value reaches default
            // and returns ERROR_INVALID_OPERATION after everything above has already been stopped,
            // and EasyState.DivMode is left unchanged.
            switch ((ConditionMode)cmode)
            {
                case ConditionMode.CpuUsage:
                    InitToConditionMode();
                    MonitorCPUUsage();
                    break;

                case ConditionMode.CpuTemp:
                    InitToConditionMode();
                    // The three hardware-monitor modes differ only in the hwmType value, which is
                    // set before StartHWM runs.
                    hwmType = HWMType.Cpu_Temp;
                    StartHWM();
                    break;

                case ConditionMode.SysTemp:
                    InitToConditionMode();
                    hwmType = HWMType.Sys_Temp;
                    StartHWM();
                    break;

                case ConditionMode.CpuFanSpeed:
                    InitToConditionMode();
                    hwmType = HWMType.Cpu_Fan;
                    StartHWM();
                    break;

                case ConditionMode.LanSpeed:
                    // LAN speed and time of day first apply their condition with true and then
                    // start their timer. Memory and SATA states are applied once, with no timer.
                    Lan_Condition(true);
                    lanSpeedTimer.Start();
                    break;

                case ConditionMode.MemoryState:
                    Memory_Condition();
                    break;

                case ConditionMode.SataState:
                    SATA_Condition();
                    break;

                case ConditionMode.TimeState:
                    DayTime_Condition(true);
                    DayTimeTimer.Start();
                    break;

                default:
                    return ERROR_INVALID_OPERATION;
            }
            this.EasyState.DivMode = LedMode.ConditionMode;
            return uRes;
        }

        public uint SetLedBrightness(int level)
        {
            uint uRes = 0;
            // Dispatches to the helper in IT7236, IT8295, IT8297 order. The helper's return value
            // is not passed back, so 0 is returned whenever one of the flags is set.
            if (bUseIT7236)
            {
                SetLedBrightness_IT7236(level);
            }
            else if (bUseIT8295)
            {
                SetLedBrightNess_IT8295(level);
            }
            else if (bUseIT8297)
            {
                SetLedBrightNess_IT8297(level);
            }
            else
            {
                uRes = ERROR_INVALID_OPERATION;
            }

            return uRes;
        }

        /// <summary>
        /// 3 levels, value of level must be : [0~2]
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public uint SetSpeed(int level)
        {
            // level is not checked against the 0–2 range described above. For IT8295 it is only
            // stored in IT8295_Speed, and nothing is sent to the device in this method. For IT8297
            // it goes to the device at once.
            uint uRes = 0;
            if (bUseIT8295)
            {
                IT8295_Speed = level;
            }
            else if (bUseIT8297)
            {
                mcu8297.SetSpeed(level);
            }
            else
            {
                uRes = ERROR_INVALID_OPERATION;
            }
            return uRes;
        }

        /// <summary>
        /// Mono Chrome Set Color
        /// </summary>
        /// <param name="R"></param>
        /// <param name="G"></param>
        /// <param name="B"></param>
        /// <returns></returns>
        public uint SetRGBStrip(int R, int G, int B)
        {
            uint uRes = 0;
            // Each of the R, G and B inputs is reduced to on or off, then moved to the output
            // named by its rgbStripPinDefine slot: 0 is R, 1 is G, 2 is B. An output no slot
            // points to stays off. If two slots name the same output, the later switch overwrites
            // the earlier one.
            int onoff_iR = 0, onoff_iG = 0, onoff_iB = 0;

            switch (rgbStripPinDefine[0])
            {
                case 0:
                    onoff_iR = R > 0 ? 1 : 0;
                    break;
                case 1:
                    onoff_iG = R > 0 ? 1 : 0;
                    break;
                case 2:
                    onoff_iB = R > 0 ? 1 : 0;
                    break;
            }
            switch (rgbStripPinDefine[1])
            {
                case 0:
                    onoff_iR = G > 0 ? 1 : 0;
                    break;
                case 1:
                    onoff_iG = G > 0 ? 1 : 0;
                    break;
                case 2:
                    onoff_iB = G > 0 ? 1 : 0;
                    break;
            }
            switch (rgbStripPinDefine[2])
            {
                case 0:
                    onoff_iR = B > 0 ? 1 : 0;
                    break;
                case 1:
                    onoff_iG = B > 0 ? 1 : 0;
                    break;
                case 2:
                    onoff_iB = B > 0 ? 1 : 0;
                    break;
            }

            // The on/off triple is written through whichever GPIO route mncLedObj.iGpioType
            // selects. An unknown type writes nothing and returns ERROR_INVALID_OPERATION.
            switch ((RGB_STRIP)mncLedObj.iGpioType)
            {
                case RGB_STRIP.N_GPP_D_0_1_2:
                    InvkSMBCtrl.Pch_D0_D1_D2_Ctrl(onoff_iR, onoff_iG, onoff_iB);
                    break;
                case RGB_STRIP.IO_GP_20_21_22:
                    mncLedObj.GPIO_Ctrl(onoff_iR, onoff_iG, onoff_iB);
                    break;
                default:
                    uRes = ERROR_INVALID_OPERATION;
                    break;
            }
            return uRes;
        }

        public uint Reset_IT8295()
        {
            uint uRes = 0;

            // The call passes straight through to mcu8295 with no flag or null check.
            uRes = mcu8295.IT8295_Reset();

            return uRes;
        }

        public uint SetLedBrightness_IT7236(int level)
        {
            uint uRes = 0;
            // A LedFuncType below 5 rejects the call before any MCU is touched.
            if (LedFuncType < 5)
            {
                return ERROR_INVALID_OPERATION;
            }
            try
            {
                int i;
                MCU curMcu;

                for (i = 0; i < lstMcu.Count; i++)
                {
                    curMcu = lstMcu[i];
                    // Each MCU is stopped, given the new level and reloaded; it starts again only
                    // through AllStart below.
                    curMcu.Start(false);
                    curMcu.Brightness = level;
                    curMcu.ReloadSetting();
                    lstMcu[i] = curMcu;
                }
                // Only levels 2 and 3 are remapped, to 5 and 9, and only for peripherals and RAM;
                // the MCUs keep the original value. Level 3, for example, gives the MCUs 3 and the
                // peripherals 9. Other levels pass through unchanged.
                switch (level)
                {
                    case 2:
                        level = 5;
                        break;
                    case 3:
                        level = 9;
                        break;
                }
                gb_led_periphs.SetPeriphsBright(GB_LED_PERIPHERALS.DEVICE_ALL, level);
                if (this.bSyncRAM)
                {
                    ram_led_obj.SetBrightness(level);
                }

                // AllStart is called on the first MCU, so lstMcu must not be empty. Any exception
                // in the block, this one included, is logged and returned as
                // ERROR_INVALID_OPERATION.
                lstMcu[0].AllStart();
                ChkWLedState();
            }
            catch (Exception ex)
            {
                uRes = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex452]: " + ex.Message, true);
            }
            return uRes;
        }

        public uint SetLedBrightNess_IT8295(int level)
        {
            uint uRes = 0;
            LogFile.wrLog("[msg_418]: SetLedBrightNess_IT8295() is called.", false);
            try
            {
                // Unlike the IT7236 path, the level reaches RAM, peripherals and the controller
                // unchanged, with no remap and no LedFuncType gate.
                if (this.bSyncRAM)
                {
                    ram_led_obj.SetBrightness(level);
                }
                if (gb_led_periphs != null)
                {
                    gb_led_periphs.SetPeriphsBright(GB_LED_PERIPHERALS.DEVICE_ALL, level);
                }
                mcu8295.SetBrightness(level);
            }
            catch (Exception ex)
            {
                uRes = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex301]: " + ex.Message, true);
            }
            return uRes;
        }

        public uint SetLedBrightNess_IT8297(int level)
        {
            uint uRes = 0;
            try
            {
                if (this.bSyncRAM)
                {
                    ram_led_obj.SetBrightness(level);
                }
                if (gb_led_periphs != null)
                {
                    gb_led_periphs.SetPeriphsBright(GB_LED_PERIPHERALS.DEVICE_ALL, level);
                }
                // mcu8297 is null-checked here, so a missing controller still lets the RAM and
                // peripheral brightness change, and 0 is returned.
                if (mcu8297 != null)
                {
                    mcu8297.SetBrightness(level);
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex487]: SetLedBrightNess_IT8297(), " + ex.Message, true);
                uRes = ERROR_INVALID_OPERATION;
            }

            return uRes;
        }

        public uint SetDivColor(int iDivision, Color color)
        {
            uint uRes = 0;
            // Each MCU has two divisions, as in calibration. With two MCUs, divisions 0–3 map to
            // them, while division 4 gives iIndex 2, past the list. The colour then goes to the
            // VGA object for all its LEDs (-1), and 0 is returned even when no VGA object exists.
            int iIndex = iDivision / 2;
            int iDivisions = iDivision % 2;

            if (iIndex >= lstMcu.Count)
            {
                if (vgaObj != null)
                {
                    vgaObj.SetVLedColor(-1, color, true);
                }
                return uRes;
            }
            uRes = lstMcu[iIndex].FillDivsColorTable(iDivisions, color, 0, true);
            return uRes;
        }

        public void WhiteLightSwitch(int iDivsion, bool bOn)
        {
            // IT7236 splits the division by two and logs an out-of-range index instead of
            // throwing. IT8295 takes the division as it is. Other families ignore the call.
            if (bUseIT7236)
            {
                int _iIndex = iDivsion / 2;
                int _iDivs = iDivsion % 2;
                if (_iIndex >= lstMcu.Count)
                {
                    LogFile.wrLog("[err311]: WhiteLightSwitch(), index out of list size.", true);
                    return;
                }
                lstMcu[_iIndex].TurnOnWhiteLight(_iDivs, bOn);
            }
            else if (bUseIT8295)
            {
                mcu8295.SwitchWhiteLight(iDivsion, bOn);
            }
        }
        #endregion
        #region get
        /// <summary>
        /// Get the current LED mode value.
        /// </summary>
        /// <returns></returns>
        public int GetLedModeCurrentSetting()
        {
            return InvkSMBCtrl.GetLedModeCurrentValue();
        }

        /// <summary>
        /// Get True color saved at offset : 0x7F_F5E6 ~ 0x7F_F5E8 (3 bytes)
        /// </summary>
        /// <returns></returns>
        public int GetBiosColorSetting()
        {
            return InvkSMBCtrl.GetTrueColorVal();

        }

        /// <summary>
        /// Set True color value saved at offset : 0x7F_F5E6 ~ 0x7F_F5E8 (3 bytes)
        /// RGB, [Red, Green, Blue]
        /// </summary>
        /// <param name="iRGB"></param>
        /// <returns></returns>
        public uint SetColorToBios(uint iRGB)
        {
            uint uRes = 0;
            bool res;
            bool bCloseSuccess = true;
            Mutex m = null;

            try
            {
                {
                    // Mutex(true, name, out res) asks for ownership on creation. res is false when
                    // the named mutex already existed, and the call then waits for it. This
                    // serialises H2R access with any other holder of H2RMutexName, in this process
                    // or another.
                    m = new Mutex(true, this.H2RMutexName, out res);
                    if (!res)
                    {
                        m.WaitOne();
                    }

                    // The H2R access has to be closed before the BIOS value is written. If
                    // CloseH2Ram fails, nothing is written and ERROR_INVALID_OPERATION is
                    // returned.
                    bCloseSuccess = this.CloseH2Ram();
                    if (bCloseSuccess)
                    {
                        // Only the low 24 bits are kept, one byte each for R, G and B; for
                        // example, 0xFF123456 becomes 0x123456.
                        uint iRGB_UMask = iRGB & 0xFFFFFF;
                        uRes = InvkSMBCtrl.SetTrueColorValueToBios(iRGB_UMask);
                    }
                    else
                    {
                        uRes = ERROR_INVALID_OPERATION;
                    }
                }
            }
            catch (Exception ex)
            {
                uRes = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex481]: SetColorToBios() fail, " + ex.Message, true);
            }
            finally
            {
                if (m != null)
                {
                    // Once the mutex object exists it is released on every path, including the
                    // exception path, ending the exclusive section.
                    m.ReleaseMutex();
                }
            }
            return uRes;
        }

        /// <summary>
        /// Set led mode to Bios
        /// </summary>
        /// <param name="iMode"></param>
        /// <returns></returns>
        public uint SetLedModeToBios(int iMode)
        {
            uint uRes = 0;
            bool res;
            bool bCloseSuccess = true;
            Mutex m = null;

            try
            {
                {
                    // Same mutex and close-first sequence as SetColorToBios. The mode value goes
                    // to InvkSMBCtrl without masking or a range check.
                    m = new Mutex(true, this.H2RMutexName, out res);
                    if (!res)
                    {
                        m.WaitOne();
                    }

                    bCloseSuccess = this.CloseH2Ram();
                    if (bCloseSuccess)
                    {
                        uRes = InvkSMBCtrl.SetLedModeToBios(iMode);
                    }
                    else
                    {
                        uRes = ERROR_INVALID_OPERATION;
                    }
                }
            }
            catch (Exception ex)
            {
                uRes = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex482]: SetLedModeToBios() fail, " + ex.Message, true);
            }
            finally
            {
                if (m != null)
                {
                    m.ReleaseMutex();
                }
            }
            return uRes;
        }
        #endregion
    }
}
