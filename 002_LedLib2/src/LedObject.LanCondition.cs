/*
 * Sets LED colours from the network link speed and from the memory state. Lan_Condition reads a
 * speed string from condiObj and takes its unit (Mbps, Gbps or anything else). A registry test
 * value can override that unit. It then paints every target: RAM through SyncRam; peripherals, fan
 * devices and the fan box on background tasks; and one controller family picked by the bUse flags.
 * hwmColorNow carries the last colour Lan_Condition applied from one call to the next, so later
 * calls can fade from it or skip when nothing changed. Memory_Condition maps the memory state to
 * one colour and paints it with no fade and no stored state.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using LedUsbDongle;
using System.Timers;
using System.Management;
using LedLib2.LED_V4;
using MODAPI;
using System.Drawing.Drawing2D;
using LedLib2.condition;
using LedLib2.IT8297;
using LedLib2.GBPeripheralsLedAPI;
using LedLib2.IT8295;

namespace LedLib2
{
    public partial class LedObject
    {
        /// <summary>
        /// Always returns true. With bInitColor true it paints the target colour at once. With
        /// bInitColor false it fades from hwmColorNow to the target, or does nothing when
        /// hwmColorNow already holds the target. Mbps maps to sGreen, Gbps to sRed, and any other
        /// unit to black. A full reading of exactly "0 Mbps" or "0 Gbps" (any case) is also treated
        /// as black.
        /// </summary>
        private bool Lan_Condition(bool bInitColor)
        {
            bool bRet = true;
            string sLanValue;
            string sLanValue2;
            #region Get Value of Lan
            // The unit is the last four characters of the reading, so "100 Mbps" gives "Mbps" and
            // "1 Gbps" gives "Gbps". A reading with a different ending falls to the default,
            // no-connection case. A reading shorter than four characters makes Substring throw
            // ArgumentOutOfRangeException.
            sLanValue = condiObj.ShowInterfaceSpeedAndQueue();
            sLanValue2 = sLanValue.Substring(sLanValue.Length - 4);
            #endregion
            // lanSpeedTimer stays stopped while the LEDs are rewritten and is started again just
            // before the return, so it raises no Elapsed events during this work.
            lanSpeedTimer.Stop();
            // If GetRegVal leaves v as this bare object, Convert.ToInt32 throws
            // InvalidCastException and the catch logs it. A null v converts to 0 without throwing.
            object v = new object();
            // The TestCondition value, when present and nonzero, overrides the measured speed: 1
            // forces Mbps, 2 forces Gbps, and any other nonzero value forces the disconnected
            // branch. A value that fails to convert leaves iTestCond at 0, which keeps the measured
            // speed.
            GetRegVal("TestCondition", ref v);
            int iTestCond = 0;
            try
            {
                iTestCond = Convert.ToInt32(v);
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex697]: AdvancedSetMode(), " + ex.Message, true);
            }
            // Only the unit in sLanValue2 is overridden; sLanValue keeps the measured text. So
            // forcing Mbps while the reading is "0 Gbps" fails the "0 mbps" test below and paints
            // green.
            if (iTestCond != 0)
            {
                switch (iTestCond)
                {
                    case 1:
                        sLanValue2 = "Mbps";
                        break;
                    case 2:
                        sLanValue2 = "Gbps";
                        break;
                    default:
                        sLanValue2 = "Disconnect";
                        break;
                }
            }

            // Matching is exact and case-sensitive on the four-character unit, so "mbps" or "MBPS"
            // would go to the default branch.
            switch (sLanValue2)
            {
                case "Mbps":
                    {
                        // The Mbps branch uses sGreen as its colour. Its layout matches the Gbps
                        // branch below: a static init path, then a fade path with black as a
                        // special case.
                        LogFile.wrLog("Lan Speed is Mbps", false); 
                        //true -> bInitColor因為是第一次進來執行LED Control 所以以中的顏色控制
                        if (bInitColor)
                        {
                            //0 Mbps回傳HWM黑色Led電控都熄滅
                            if (sLanValue.ToLower() == "0 mbps")
                            {
                                // Only a reading equal to "0 mbps" after ToLower reaches this
                                // block. It paints every target black with static modes, stores 0
                                // and breaks out of the switch, so the green painting below is
                                // skipped.
                                SyncRam(Color.Black);
                                // The peripheral write runs on a thread-pool task that is never
                                // awaited. It can finish after this method returns and after
                                // lanSpeedTimer restarts, and an exception inside it does not
                                // reach this method.
                                Task.Factory.StartNew(() =>
                                {
                                    if (gb_led_periphs != null)
                                    {
                                        gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, 0, -1, 0, true);
                                    }
                                });
                                // Fan devices get StillMode first and then the colour through
                                // LedMode.Unknown, in that order on the same task. The fan box,
                                // when present, is set to static with the same colour.
                                Task.Factory.StartNew(() =>
                                {
                                    SyncFenrotorLDev(LedMode.StillMode, 0, false);
                                    SyncFenrotorLDev(LedMode.Unknown, 0, false);
                                    if (fanboxObj != null)
                                    {
                                        fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, 0, -1, 7, true);
                                    }
                                });
                                // At most one controller family is driven, checked in the order
                                // IT7236, IT8295, IT8297. If none of the flags is set, only RAM,
                                // peripherals, fans and fan box change.
                                if (bUseIT7236)
                                {
                                    // Each IT7236 MCU is switched to still mode, has its colour
                                    // table filled and reloads its settings. Once the loop ends,
                                    // AllStart is sent once through lstMcu[0] and ChkWLedState
                                    // runs.
                                    for (int j = 0; j < lstMcu.Count; j++)
                                    {
                                        MCU mcu = lstMcu[j];
                                        mcu.Set_Mcu_StillMode();
                                        mcu.FillMCUColorTable(Color.Black, 0, false);
                                        mcu.ReloadSetting();
                                    }
                                    lstMcu[0].AllStart();
                                    ChkWLedState();
                                }
                                else if (bUseIT8295)
                                {
                                    mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, 0, true, -1, true);
                                }
                                else if (bUseIT8297)
                                {
                                    mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, 0, -1, 7, -1, true);
                                }
                                
                                // Recording 0 lets the next non-init call see that the LEDs are
                                // already black and skip a fade.
                                hwmColorNow = 0;
                                break;
                            }
                            // sGreen is cast to int and read as packed ARGB with alpha in the top
                            // byte. The same value goes uncast to the peripherals, fan devices and
                            // IT8295, and cast to int for the fan box and IT8297.
                            Color clColorSource = Color.FromArgb((int)sGreen);
                            SyncRam(clColorSource);
                            Task.Factory.StartNew(() =>
                            {
                                if (gb_led_periphs != null)
                                {
                                    // The green write passes 10 where the black writes pass 0 in
                                    // the same argument position.
                                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, sGreen, -1, 10, true);
                                }
                            });
                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LedMode.StillMode, 0, false);
                                SyncFenrotorLDev(LedMode.Unknown, sGreen, false);
                                if (fanboxObj != null)
                                {
                                    fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, (int)sGreen, -1, 7, true);
                                }
                            });
                            if (bUseIT7236)
                            {
                                for (int j = 0; j < lstMcu.Count; j++)
                                {
                                    MCU mcu = lstMcu[j];
                                    mcu.Set_Mcu_StillMode();
                                    mcu.FillMCUColorTable(clColorSource, 0, false);
                                    mcu.ReloadSetting();
                                }
                                lstMcu[0].AllStart();
                                ChkWLedState();
                            }
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, sGreen, true, -1, true);
                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, (int)sGreen, -1, 7, -1, true);
                            }
                            // Stores the colour just painted so later calls at the same speed are
                            // recognised as unchanged.
                            hwmColorNow = sGreen;
                            break;
                        }
                        #region 經過幻燈片的Mbps等級轉換
                        // Fade path. A "0 mbps" reading fades to black, but only when hwmColorNow
                        // is nonzero. If the LEDs are already black, nothing is sent and
                        // hwmColorNow stays 0.
                        if (sLanValue.ToLower() == "0 mbps")
                        {
                            if (hwmColorNow == 0)
                                break;

                            // The fade runs from the stored colour to black. RAM, peripherals, fan
                            // devices and fan box jump straight to black; only the controller
                            // chips fade.
                            Color clColorSource = Color.FromArgb((int)hwmColorNow);
                            Color clColorDest = Color.Black;
                            SyncRam(clColorDest);
                            Task.Factory.StartNew(() =>
                            {
                                if(gb_led_periphs!=null)
                                {
                                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, 0, -1, 0, true);
                                }
                            });
                            // Unlike the init path, fan devices receive only the Unknown-mode
                            // colour call here, with no StillMode call before it.
                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LedMode.Unknown, 0, false);
                                if (fanboxObj != null)
                                {
                                    fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, 0, -1, 7, true);
                                }
                            });
                            // IT7236 MCUs fade with HalfAutoMix2(from, to, 1) and then reload.
                            // IT8295 gets a Transition command followed by a Static one with the
                            // same colour. IT8297 gets only a Transition command.
                            if (bUseIT7236)
                            {
                                for (int j = 0; j < lstMcu.Count; j++)
                                {
                                    MCU mcu = lstMcu[j];
                                    mcu.Set_Mcu_HalfAutoMix2(clColorSource, clColorDest, 1);
                                    mcu.ReloadSetting();
                                }
                                lstMcu[0].AllStart();
                                ChkWLedState();
                            }
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Transition, 0, true, -1, true);
                                mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, 0, true, -1, true);
                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Transition, 0, -1, 7, -1, true);
                            }
                            hwmColorNow = 0;
                            break;
                        }
                        // When the stored colour already equals sGreen, the method sends nothing.
                        // Repeated readings at the same Mbps speed therefore leave the hardware
                        // alone: after one green call hwmColorNow == sGreen, and the next call
                        // breaks here.
                        if (hwmColorNow == sGreen)
                            break;

                        // clColorB is the previous colour and clColorA is the new one, passed to
                        // HalfAutoMix2 in that order. For example, after a disconnect hwmColorNow
                        // is 0, so the MCUs fade from an all-zero colour to sGreen.
                        Color clColorB = Color.FromArgb((int)hwmColorNow);
                        Color clColorA = Color.FromArgb((int)sGreen);
                        // RAM is set directly to the new colour. It does not fade like the MCUs.
                        SyncRam(clColorA);
                        Task.Factory.StartNew(() =>
                        {
                            if(gb_led_periphs!=null)
                            {
                                gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, sGreen, -1, 10, true);
                            }
                        });
                        Task.Factory.StartNew(() =>
                        {
                            SyncFenrotorLDev(LedMode.Unknown, sGreen, false);
                            if (fanboxObj != null)
                            {
                                fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, (int)sGreen, -1, 7, true);
                            }
                        });
                        if (bUseIT7236)
                        {
                            for (int j = 0; j < lstMcu.Count; j++)
                            {
                                MCU mcu = lstMcu[j];
                                mcu.Set_Mcu_HalfAutoMix2(clColorB, clColorA, 1);
                                mcu.ReloadSetting();
                            }
                            lstMcu[0].AllStart();
                            ChkWLedState();
                        }
                        else if (bUseIT8295)
                        {
                            mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Transition, sGreen, true, -1, true);
                            mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, sGreen, true, -1, true);
                        }
                        else if (bUseIT8297)
                        {
                            mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Transition, (int)sGreen, -1, 7, -1, true);
                        }
                        // Stored only after every target has been given the new colour, so an
                        // early break above leaves the previous value in place.
                        hwmColorNow = sGreen;
                        #endregion
                        break;
                    }
                case "Gbps":
                    {
                        // The Gbps branch mirrors the Mbps branch with sRed in place of sGreen.
                        // Its zero test compares against "0 gbps".
                        LogFile.wrLog("Lan Speed is Gbps", false); 
                        //true -> bInitColor因為是第一次進來執行LED Control 所以以中的顏色控制
                        if (bInitColor)
                        {
                            //0 Mbps回傳HWM黑色Led電控都熄滅
                            if (sLanValue.ToLower() == "0 gbps")
                            {
                                // Reached only when the full reading, after ToLower, is "0 gbps".
                                // All targets go black statically and hwmColorNow becomes 0.
                                SyncRam(Color.Black);
                                Task.Factory.StartNew(() =>
                                {
                                    if (gb_led_periphs != null)
                                    {
                                        gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, 0, -1, 0, true);
                                    }
                                });
                                Task.Factory.StartNew(() =>
                                {
                                    SyncFenrotorLDev(LedMode.StillMode, 0, false);
                                    SyncFenrotorLDev(LedMode.Unknown, 0, false);
                                    if (fanboxObj != null)
                                    {
                                        fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, 0, -1, 7, true);
                                    }
                                });
                                if (bUseIT7236)
                                {
                                    for (int j = 0; j < lstMcu.Count; j++)
                                    {
                                        MCU mcu = lstMcu[j];
                                        mcu.Set_Mcu_StillMode();
                                        mcu.FillMCUColorTable(Color.Black, 0, false);
                                        mcu.ReloadSetting();
                                    }
                                    lstMcu[0].AllStart();
                                    ChkWLedState();
                                }
                                else if (bUseIT8295)
                                {
                                    mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, 0, true, -1, true);
                                }
                                else if (bUseIT8297)
                                {
                                    mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, 0, -1, 7, -1, true);
                                }
                                
                                hwmColorNow = 0;
                                break;
                            }
                            // sRed is read as packed ARGB in the same way as sGreen above. It is
                            // also the colour Memory_Condition uses for the Overclock state.
                            Color clColorSource = Color.FromArgb((int)sRed);
                            SyncRam(clColorSource);
                            Task.Factory.StartNew(() =>
                            {
                                if (gb_led_periphs != null)
                                {
                                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, sRed, -1, 10, true);
                                }
                            });
                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LedMode.StillMode, 0, false);
                                SyncFenrotorLDev(LedMode.Unknown, sRed, false);
                                if (fanboxObj != null)
                                {
                                    fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, (int)sRed, -1, 7, true);
                                }
                            });
                            if (bUseIT7236)
                            {
                                for (int j = 0; j < lstMcu.Count; j++)
                                {
                                    MCU mcu = lstMcu[j];
                                    mcu.Set_Mcu_StillMode();
                                    mcu.FillMCUColorTable(clColorSource, 0, false);
                                    mcu.ReloadSetting();
                                }
                                lstMcu[0].AllStart();
                                ChkWLedState();
                            }
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, sRed, true, -1, true);
                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, (int)sRed, -1, 7, -1, true);
                            }
                            hwmColorNow = sRed;
                            break;
                        }
                        #region 經過幻燈片的Mbps等級轉換
                        // A "0 gbps" reading in the fade path fades from the stored colour to
                        // black. It skips all output when hwmColorNow is already 0.
                        if (sLanValue.ToLower() == "0 gbps")
                        {
                            if (hwmColorNow == 0)
                                break;

                            Color clColorSource = Color.FromArgb((int)hwmColorNow);
                            Color clColorDest = Color.Black;
                            SyncRam(clColorDest);
                            Task.Factory.StartNew(() =>
                            {
                                if (gb_led_periphs != null)
                                {
                                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, 0, -1, 0, true);
                                }
                            });
                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LedMode.Unknown, 0, false);
                                if (fanboxObj != null)
                                {
                                    fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, 0, -1, 7, true);
                                }
                            });
                            if (bUseIT7236)
                            {
                                for (int j = 0; j < lstMcu.Count; j++)
                                {
                                    MCU mcu = lstMcu[j];
                                    mcu.Set_Mcu_HalfAutoMix2(clColorSource, clColorDest, 1);
                                    mcu.ReloadSetting();
                                }
                                lstMcu[0].AllStart();
                                ChkWLedState();
                            }
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Transition, 0, true, -1, true);
                                mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, 0, true, -1, true);
                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Transition, 0, -1, 7, -1, true);
                            }
                            hwmColorNow = 0;
                            break;
                        }
                        // An unchanged Gbps speed with red already showing sends nothing.
                        if (hwmColorNow == sRed)
                            break;

                        // clColorSource2 is the colour being faded from (the stored one) and
                        // clColorB2 is the target red. For example, switching from Mbps to Gbps
                        // fades the MCUs from sGreen to sRed.
                        Color clColorSource2 = Color.FromArgb((int)hwmColorNow);
                        Color clColorB2 = Color.FromArgb((int)sRed);
                        SyncRam(clColorB2);
                        Task.Factory.StartNew(() =>
                        {
                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, sRed, -1, 10, true);
                            }
                        });
                        Task.Factory.StartNew(() =>
                        {
                            SyncFenrotorLDev(LedMode.Unknown, sRed, false);
                            if (fanboxObj != null)
                            {
                                fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, (int)sRed, -1, 7, true);
                            }
                        });
                        if (bUseIT7236)
                        {
                            for (int j = 0; j < lstMcu.Count; j++)
                            {
                                MCU mcu = lstMcu[j];
                                mcu.Set_Mcu_HalfAutoMix2(clColorSource2, clColorB2, 1);
                                mcu.ReloadSetting();
                            }
                            lstMcu[0].AllStart();
                            ChkWLedState();
                        }
                        else if (bUseIT8295)
                        {
                            mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Transition, sRed, true, -1, true);
                            mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, sRed, true, -1, true);
                        }
                        else if (bUseIT8297)
                        {
                            // IT8297 gets only a Transition command with the new colour. IT8295
                            // above gets Transition followed by Static.
                            mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Transition, (int)sRed, -1, 7, -1, true);
                        }
                        hwmColorNow = sRed;
                        #endregion
                        break;
                    }
                // Every unit other than exactly "Mbps" or "Gbps" ends here, including the
                // "Disconnect" value forced by the test setting.
                default:
                    {
                        LogFile.wrLog("Lan Speed is no connection", false); 
                        // On the init call everything is painted black statically, even if
                        // hwmColorNow is already 0.
                        if (bInitColor)
                        {
                            SyncRam(Color.Black);
                            Task.Factory.StartNew(() =>
                            {
                                if (gb_led_periphs != null)
                                {
                                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, 0, -1, 0, true);
                                }
                            });
                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LedMode.StillMode, 0, false);
                                SyncFenrotorLDev(LedMode.Unknown, 0, false);
                                if (fanboxObj != null)
                                {
                                    fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, 0, -1, 7, true);
                                }
                            });
                            if (bUseIT7236)
                            {
                                for (int j = 0; j < lstMcu.Count; j++)
                                {
                                    MCU mcu = lstMcu[j];
                                    mcu.Set_Mcu_StillMode();
                                    mcu.FillMCUColorTable(Color.Black, 0, false);
                                    mcu.ReloadSetting();
                                }
                                lstMcu[0].AllStart();
                                ChkWLedState();
                            }
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, 0, true, -1, true);
                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, 0, -1, 7, -1, true);
                            }
                            
                            hwmColorNow = 0;
                        }
                        else
                        {
                            // Outside init, a fade to black happens only when something non-black
                            // was showing. Either way, hwmColorNow is reset to 0 after this block.
                            if (hwmColorNow != 0)
                            {
                                Color clColorSource = Color.FromArgb((int)hwmColorNow);
                                Color clColorDest = Color.Black;
                                SyncRam(clColorDest);
                                Task.Factory.StartNew(() =>
                                {
                                    if (gb_led_periphs != null)
                                    {
                                        gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, 0, -1, 0, true);
                                    }
                                });
                                Task.Factory.StartNew(() =>
                                {
                                    SyncFenrotorLDev(LedMode.Unknown, 0, false);
                                    if (fanboxObj != null)
                                    {
                                        fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, 0, -1, 7, true);
                                    }
                                });
                                if (bUseIT7236)
                                {
                                    for (int j = 0; j < lstMcu.Count; j++)
                                    {
                                        MCU mcu = lstMcu[j];
                                        mcu.Set_Mcu_HalfAutoMix2(clColorSource, clColorDest, 1);
                                        mcu.ReloadSetting();
                                    }
                                    lstMcu[0].AllStart();
                                    ChkWLedState();
                                    // This log line is written only in the IT7236 branch. IT8295
                                    // and IT8297 fades to black are not logged.
                                    LogFile.wrLog("Transfer to black color", false);
                                }
                                else if (bUseIT8295)
                                {
                                    mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Transition, 0, true, -1, true);
                                    mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, 0, true, -1, true);
                                }
                                else if (bUseIT8297)
                                {
                                    mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Transition, 0, -1, 7, -1, true);
                                }
                            }
                            // Reset in both the faded and the already-black cases, so the next
                            // Mbps or Gbps call fades up from black.
                            hwmColorNow = 0;
                        }
                        break;
                    }
            }
            // Restarting here undoes the Stop at the top on every path that reaches the end,
            // including the early breaks out of the switch.
            lanSpeedTimer.Start();
            return bRet;
        }

        /// <summary>
        /// Unlike Lan_Condition, it always returns true, runs all writes on the calling thread and
        /// does not touch hwmColorNow or lanSpeedTimer. It only drives the lstMcu list among the
        /// controller families.
        /// </summary>
        private bool Memory_Condition()
        {
            bool bRet = true;

            #region Get Value of Memory
            MEMORY_STATE msState = condiObj.GetMemoryState();
            #endregion

            // new Color() equals Color.Empty, whose ToArgb is 0. Any state other than the three
            // cases below leaves clR empty, so every target is sent 0.
            Color clR = new Color();
            switch (msState)
            {
                case MEMORY_STATE.Normal:
                    // Normal uses the named Color.Green (ARGB 0xFF008000), not sGreen.
                    clR = Color.Green;
                    break;
                case MEMORY_STATE.Overclock:
                    clR = Color.FromArgb((int)sRed);
                    break;
                case MEMORY_STATE.XmpOn:
                    // XmpOn uses Color.Blue, whose ToArgb is 0xFF0000FF.
                    clR = Color.Blue;
                    break;
            }

            SyncRam(clR);
            if (gb_led_periphs != null)
            {
                // ToArgb returns a signed int, so opaque colours are negative. Color.Blue gives
                // -16776961, and in the default unchecked context the (uint) cast turns it back
                // into 0xFF0000FF for the peripheral and fan calls.
                gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, (uint)clR.ToArgb(), -1, 10, true);
            }
            // As in the Lan init path, fan devices get StillMode first and then the colour through
            // LedMode.Unknown.
            SyncFenrotorLDev(LedMode.StillMode, 0, false);
            SyncFenrotorLDev(LedMode.Unknown, (uint)clR.ToArgb(), false);
            // The loop runs whatever the bUse flags say. An empty lstMcu skips it, and the Count
            // check below then also skips AllStart.
            for (int j = 0; j < lstMcu.Count; j++)
            {
                MCU mcu = lstMcu[j];
                // Each MCU is started before its mode and colour table are written. After the
                // loop, AllStart is sent through the first MCU when the list holds one.
                mcu.Start(false);
                mcu.Set_Mcu_StillMode();
                mcu.FillMCUColorTable(clR, 0, false);
                mcu.ReloadSetting();
            }
            if (lstMcu.Count > 0)
                lstMcu[0].AllStart();
            // ChkWLedState runs even when no MCU was written.
            ChkWLedState();
            // bRet is never changed, so the method reports true even if memory reading or LED
            // writes fail without throwing.
            return bRet;
        }


    }
}
