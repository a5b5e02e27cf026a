/*
 * Routes LED mode requests from one shared LedMode value to whichever controller the object is set
 * up for: the IT8295 path, the IT8297 MCU, a mono-platform LED object with an RGB strip, or a
 * peripheral path. For the IT8297, each LedMode is turned into an LMode_8297 effect with colour,
 * speed and brightness arguments, and -1 fills the slots an effect is not given. SetIT8297LedMode
 * first leaves random mode and stops running effect threads, while SetBasicModeToMcu instead
 * persists the effect with SaveSetting. The two _v4 methods act only when LedVer is 4 and start
 * MCUs from lstMcu, or start the random-task timer when bRandom is set, rather than writing
 * effects themselves.
 */
using System;

using LedUsbDongle;
using Norrano;
using Norrano.ULightingEffects;

using MODAPI;
using monocled;
using LedLib2.IT8295;
using LedLib2.IT8297;
using System.Threading;
using System.Drawing;
using Norrano.Engine;
using System.Windows;
using System.Management;
using System.IO.MemoryMappedFiles;
using System.CodeDom;
using Norrano.EasyTune.Common;
using static LedLib2.IT8297.MCU_8297;
using System.Timers;
using LedLib2.LED_V4;

namespace LedLib2
{
    public partial class LedObject
    {
        /// <summary>
        /// Applies one mode to the IT8297 at once without saving it. Returns
        /// ERROR_INVALID_OPERATION when the IT8297 is not in use, not created, marked disconnected,
        /// or the mode has no mapping here (for example BeatMode); otherwise returns the value from
        /// SetLedEffect.
        /// </summary>
        public uint SetIT8297LedMode(LedMode _LMode, int _LedColor, int _iSpeed_Lv, int _iBrightness)
        {
            uint ret = 0;

            if (!bUseIT8297)
            {
                return ERROR_INVALID_OPERATION;
            }
            if((mcu8297 == null) || (mcu8297.uConnected == LedObject.ERROR_INVALID_OPERATION) )
            {
                return ERROR_INVALID_OPERATION;
            }

            // Leaves random mode: the flag is cleared, the task is stopped and its start timer
            // halted, so none of them keeps running next to the fixed effect set below.
            if (bRandom)
            {
                bRandom = false;
                StopRandomTask();
                if (StartRandomTaskTimer.Enabled)
                {
                    StartRandomTaskTimer.Stop();
                }
            }
            // Both effect threads are stopped and ClearIT8297Parameter(0) runs before any mapping,
            // so even a rejected mode leaves the controller idle.
            mcu8297.StopEffectThread();
            StopEffectThread();
            mcu8297.ClearIT8297Parameter(0);


            //according to WHAT bar, VGA Will change Leds. No need to set for VGA.
            switch (_LMode)
            {
                case LedMode.Off:
                    // Off is sent as Static with colour 0 and -1 in every other argument slot.
                    ret = mcu8297.SetLedEffect(LMode_8297.Static, 0, -1, -1, -1, true);
                    break;

                case LedMode.StillMode:
                    ret = mcu8297.SetLedEffect(LMode_8297.Static, _LedColor, -1, _iBrightness, -1, true);
                    break;

                case LedMode.BreathMode:
                    // Breath maps to Pulse and passes speed but sends -1 in the brightness slot,
                    // unlike Flash and DFlash.
                    ret = mcu8297.SetLedEffect(LMode_8297.Pulse, _LedColor, _iSpeed_Lv, -1, -1, true);
                    break;

                case LedMode.FlashMode:
                    ret = mcu8297.SetLedEffect(LMode_8297.Flash, _LedColor, _iSpeed_Lv, _iBrightness, -1, true);
                    break;

                case LedMode.DFlashMode:
                    ret = mcu8297.SetLedEffect(LMode_8297.DFlash, _LedColor, _iSpeed_Lv, _iBrightness, -1, true);
                    break;

                case LedMode.AutoMode:
                    ret = mcu8297.SetLedEffect(LMode_8297.ColorCycle, _LedColor, _iSpeed_Lv, _iBrightness, -1, true);
                    break;

                case LedMode.RandomByIT8297:
                    // Random ignores the caller's colour, speed and brightness and always sends
                    // colour 0 with a fixed 9 in the brightness slot.
                    ret = mcu8297.SetLedEffect(LMode_8297.Random, 0, -1, 9, -1, true);
                    break;

                case LedMode.Wave1:
                    // sleep 100 ms after turn off LED.
                    mcu8297.TurnOffLed(-1);
                    System.Threading.Thread.Sleep(100);

                    // When this flag is set the wave pair is swapped: Wave1 becomes Wave3 and
                    // Wave2 becomes Wave4; every wave case passes colour 0, speed 0 and 9.
                    if (bIsZ390SelteviaXtremetWaterforce)
                    {
                        ret = mcu8297.SetLedEffect(LMode_8297.Wave3, 0, 0, 9, -1, true);
                    }
                    else
                    {
                        ret = mcu8297.SetLedEffect(LMode_8297.Wava1, 0, 0, 9, -1, true);
                    }
                    break;

                case LedMode.Wave2:
                    mcu8297.TurnOffLed(-1);
                    System.Threading.Thread.Sleep(100);

                    if (bIsZ390SelteviaXtremetWaterforce)
                    {
                        ret = mcu8297.SetLedEffect(LMode_8297.Wave4, 0, 0, 9, -1, true);
                    }
                    else
                    {
                        ret = mcu8297.SetLedEffect(LMode_8297.Wave2, 0, 0, 9, -1, true);
                    }

                    break;

                default:
                    // Returns straight away, so the effects stopped and parameters cleared above
                    // are not replaced by anything.
                    return LedObject.ERROR_INVALID_OPERATION;

            }

            return ret;
        }

        /// <summary>
        /// Dispatches by controller flag in priority order: IT8295, then IT8297, then a known mono
        /// platform, then the peripheral path. Returns 0 when a branch does nothing, for example on
        /// I_Z390_Mono_PCH, or when the platform is UNKNOW and bUseIT7236 is set.
        /// </summary>
        public uint SetLedEffect_v1(LedMode _LMode, int _LedColor, int _iSpeed_Lv, int _iBrightness)
        {
            uint ret = 0;

            if (bUseIT8295)
            {
                ret = SetLedEffect_IT8295(_LMode, _LedColor, _iSpeed_Lv, _iBrightness);
            }
            else if (bUseIT8297)
            {            
                // Drops the top byte, e.g. 0xFF336699 becomes 0x00336699.
                _LedColor = _LedColor & 0x00ffffff;     //only support 24 bit for IT8297
                ret = SetLedEffect_IT8297(_LMode, _LedColor, _iSpeed_Lv, _iBrightness);
            }
            else
            {
                if (monoPaltform != MonocPlatform.UNKNOW)
                {
                    switch (monoPaltform)
                    {
                        case MonocPlatform.I_Z390_Mono_PCH:
                            break;

                        case MonocPlatform.I_B360_Mono:
                        case MonocPlatform.I_Z370_Mono:
                        case MonocPlatform.I_H370_Mono:
                        case MonocPlatform.I_H310_Mono:
                        case MonocPlatform.A_AM4_Mono:
                        case MonocPlatform.A_B450_Mono:
                        case MonocPlatform.I_B365_Mono:
                            //IMPORTANT !!!
                            //If Timer Interval did not completed, and any setting is appied,
                            //the timer must disable.
                            if (RgbStripColorCycleTimer.Enabled)
                            {
                                RgbStripColorCycleTimer.Enabled = false;
                            }

                            switch (_LMode)
                            {
                                case LedMode.Off:
                                    // When mncLedObj is null the mode call is skipped, but the
                                    // strip is still set to black below.
                                    if (mncLedObj != null)
                                    {
                                        mncLedObj.SetMonoLedMode((int)_LMode);
                                    }
                                    //AURORA - RGB Strip remains last color before turn off LED.
                                    if (_LMode == LedMode.Off)
                                    {
                                        SetRGBStrip(0x00, 0x00, 0x00);
                                    }
                                    break;

                                case LedMode.StillMode:
                                    if (mncLedObj != null)
                                    {
                                        mncLedObj.SetMonoLedMode((int)_LMode);
                                    }
                                    break;

                                case LedMode.BreathMode:
                                    if (mncLedObj != null)
                                    {
                                        mncLedObj.SetMonoLedMode((int)_LMode);
                                    }
                                    break;

                                case LedMode.BeatMode:
                                    if (mncLedObj != null)
                                    {
                                        mncLedObj.SetMonoLedMode((int)_LMode);
                                    }
                                    // Beat also starts beatObj, the same call ApplyAll_v4 makes
                                    // when bBeat is set.
                                    beatObj.StartBeatWork(true); //static color
                                    break;

                                case LedMode.AutoMode:
                                    // AutoMode and any unlisted mode are rejected on these
                                    // platforms; the error is returned at the end, after the strip
                                    // timer has already been disabled.
                                    ret = LedObject.ERROR_INVALID_OPERATION;
                                    break;

                                default:
                                    ret = LedObject.ERROR_INVALID_OPERATION;
                                    break;
                            }

                            break;

                        case MonocPlatform.I_Z390_Mono_IT8688:
                            // On this platform only the mode and colour are passed, with -1 as the
                            // first argument; speed and brightness are not used.
                            mncLedObj.SetLedMode_1(-1, (int)_LMode, _LedColor);
                            break;

                        default:
                            return LedObject.ERROR_INVALID_OPERATION;
                    }
                }
                else if (!bUseIT7236)
                {
                    // Reached only when the platform is UNKNOW and no IT7236 is in use; all four
                    // arguments are passed through unchanged.
                    ret = SetPeripheralLedEffect(_LMode, _LedColor, _iSpeed_Lv, _iBrightness);
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses the same LedMode-to-LMode_8297 mapping as SetIT8297LedMode but without the wave
        /// modes. It checks only that mcu8297 exists, does not stop random mode or effect threads,
        /// and persists the effect.
        /// </summary>
        public uint SetBasicModeToMcu(LedMode _LMode, int _LedColor, int _iSpeed_Lv, int _iBrightness)
        {
            uint ret = 0;
            // Always true, so the save step below always runs.
            bool bSaveSetting = true;

            // ***** BE CAREFUL !!! *****
            //
            // It need choose LED Controller U4 MCU ( IT8297 )
            //

            if (bUseIT8297)
            {
                if (mcu8297 == null)
                {
                    return ERROR_INVALID_OPERATION;
                }

                mcu8297.ClearIT8297Parameter(0);
                switch (_LMode)
                {
                    case LedMode.Off:
                        ret = mcu8297.SetLedEffect(LMode_8297.Static, 0, -1, -1, -1, true);
                        break;

                    case LedMode.StillMode:
                        ret = mcu8297.SetLedEffect(LMode_8297.Static, _LedColor, -1, _iBrightness, -1, true);
                        break;

                    case LedMode.BreathMode:
                        ret = mcu8297.SetLedEffect(LMode_8297.Pulse, _LedColor, _iSpeed_Lv, -1, -1, true);
                        break;

                    case LedMode.FlashMode:
                        ret = mcu8297.SetLedEffect(LMode_8297.Flash, _LedColor, _iSpeed_Lv, _iBrightness, -1, true);
                        break;

                    case LedMode.DFlashMode:
                        ret = mcu8297.SetLedEffect(LMode_8297.DFlash, _LedColor, _iSpeed_Lv, _iBrightness, -1, true);
                        break;

                    case LedMode.AutoMode:
                        ret = mcu8297.SetLedEffect(LMode_8297.ColorCycle, _LedColor, _iSpeed_Lv, _iBrightness, -1, true);
                        break;

                    case LedMode.RandomByIT8297:
                        ret = mcu8297.SetLedEffect(LMode_8297.Random, 0, -1, 9, -1, true);
                        break;

                    default:
                        return LedObject.ERROR_INVALID_OPERATION;
                }

                if (bSaveSetting)
                {
                    // ret is replaced here, so the caller receives the SaveSetting result and the
                    // SetLedEffect result is not returned.
                    ret = mcu8297.SaveSetting();
                }
            }
            else
            {
                return ERROR_INVALID_OPERATION;
            }
            return ret;
        }

        /// <summary>
        /// Starts only the selected MCU; nothing happens unless LedVer is 4 and selected_Mcu is an
        /// index from 0 to NumOfMcu - 1, e.g. with NumOfMcu 3 only 0, 1 and 2 pass.
        /// </summary>
        public void ApplyDivs_v4()
        {
            if (LedVer != 4)
            {
                return;
            }

            if ((selected_Mcu < 0) || (selected_Mcu >= NumOfMcu))
            {
                return;
            }

            MCU m = lstMcu[selected_Mcu];
            m.Start(true);
        }

        /// <summary>
        /// With IT7236 and a function type from LED_V4_BASIC up to but not including
        /// LED_V4_ADVANCED, marks MCUs from index 1 onward as running and lets MCU 0 start them
        /// all. Any other IT7236 type does nothing. With IT8295 it either starts the random timer
        /// or calls ApplySetting(-1).
        /// </summary>
        public void ApplyAll_v4()
        {
            int i = 0;
            if (LedVer != 4)
            {
                return;
            }
            LogFile.wrLog("ApplyAll_v4() is called.", false);

            if (bUseIT7236)
            {
                if ((LedFuncType >= (uint)MonocFuncType.LED_V4_BASIC)
                    && (LedFuncType < (uint)MonocFuncType.LED_V4_ADVANCED))
                {
                    if (bRandom == false)
                    {
                        //以column為Section, 將所有MCU(MCU1~6)都啟動
                        for (i = 1; i < lstMcu.Count; i++)
                        {
                            // The element is read into a local, changed and written back, so the
                            // flag reaches the list even if MCU is a value type.
                            MCU tmp = lstMcu[i];

                            //需要用指定的MCU Apply設置時，m_bRunning應該會為true且MCU EnableState 有設置為Current Color
                            tmp.m_bRunning = true;
                            lstMcu[i] = tmp;
                        }
                        lstMcu[0].AllStart();
                        // ChkWLedState and the beat restart run only on the non-random path.
                        ChkWLedState();

                        if (bBeat == true)
                        {
                            beatObj.StartBeatWork(true); //just static color.
                        }
                    }
                    else
                    {
                        //以column為Section, 將所有MCU(MCU1~6)都啟動
                        for (i = 1; i < lstMcu.Count; i++)
                        {
                            MCU tmp = lstMcu[i];

                            //需要用指定的MCU Apply設置時，m_bRunning應該會為true且MCU EnableState 有設置為Current Color
                            tmp.m_bRunning = true;
                            lstMcu[i] = tmp;
                        }
                        lstMcu[0].AllStart();

                        // On the random path the MCUs are still started, and the random timer is
                        // started only when it is not already enabled.
                        if (StartRandomTaskTimer.Enabled == false)
                        {
                            StartRandomTaskTimer.Start();
                        }
                    }

                    return;
                }


                // LED_V4_OC returns here, and every other IT7236 type outside the basic range also
                // reaches the end without applying anything.
                if (LedFuncType == (uint)MonocFuncType.LED_V4_OC)
                {
                    return;
                }
            }
            else if (bUseIT8295)
            {
                // In random mode the IT8295 only gets its timer started; ApplySetting is not
                // called.
                if (bRandom)
                {
                    if (StartRandomTaskTimer.Enabled == false)
                    {
                        StartRandomTaskTimer.Start();
                    }
                }
                else
                {
                    LogFile.wrLog("[msg_4129]: 8295 ApplyAll_v4() - ApplySetting is called.", false);
                    mcu8295.ApplySetting(-1);
                }
            }
        }
    }
}
