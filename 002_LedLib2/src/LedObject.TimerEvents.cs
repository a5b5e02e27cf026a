/*
 * Timer tick handlers and small helpers of the partial LedObject class turn sensor readings and
 * periodic timers into lighting changes. The hardware-monitor tick reads a CPU temperature, a
 * system temperature or a CPU fan speed from condiObj, which a nonzero "TestCondition" registry
 * value can override. It maps that reading to one of three colours by fixed thresholds and pushes
 * the colour to RAM, peripherals, Fenrotor and fan-box devices, and whichever MCU family flag is
 * set. The colour is kept in hwmColorNow so that later ticks skip writes when the band has not
 * changed. Other ticks re-apply a stored mode, start the random task once SPD reading is done, or
 * step an RGB strip through seven bit patterns. The helpers test whether a device index falls
 * inside a block that begins at a stored start index, where -1 marks the block as absent.
 */
#region Include Library
using System;
using System.Threading.Tasks;
using System.Security.Permissions;
using System.Drawing;
using System.Management;
using System.Threading;

using System.Timers;


using LedLib2.GBPeripheralsLedAPI;

using LedLib2.LED_V4;
using Norrano.ULightingEffects;
using Norrano.ULightingEffects.Devices;
using LedLib2.IT8297;
using LedLib2.ZalleRaLedDevice;
using LedLib2.GarleLixLedDevice;
using LedLib2.condition;
using LedLib2.IT8295;

#endregion


namespace LedLib2
{
    public partial class LedObject
    {
        #region Http Server Notify code
        // Wrap event invocations inside a protected virtual method
        // to allow derived classes to override the event invocation behavior
        protected virtual void OnScanPeripheralNotify(ScanPeripheralEventArgs e)
        {
            // Copying the event delegate into a local before the null test means that a subscriber
            // removed on another thread between the test and the call cannot turn the call into a
            // null invocation.
            EventHandler<ScanPeripheralEventArgs> handler =
                this.ScanPeripheralNotify;

            // Event will be null if there are no subscribers
            if (handler != null)
            {
                // Use the () operator to raise the event.
                handler(this, e);
            }
        }
        #endregion

        #region HWM Timer Event
        /// <summary>
        /// Each tick picks one reading by hwmType, maps it to a colour band and writes to devices
        /// only when the band differs from hwmColorNow. For example, Cpu_Temp with a reading of 45
        /// falls in the middle band and targets sBlue, but if hwmColorNow is already sBlue nothing
        /// is sent.
        /// </summary>
        private void hwmTimer_Tick(object sender, System.EventArgs e)
        {
            // iTest stays 0 when the registry read or conversion fails, and 0 is treated below as
            // "no test override".
            int iTemp = 0, iTest = 0;
            object val = new object();

            // val starts as a plain object, so if GetRegVal leaves it unchanged, Convert.ToInt32
            // throws because a plain object is not convertible; the catch below then logs the
            // error and iTest stays 0.
            GetRegVal("TestCondition", ref val);

            try
            {
                iTest = Convert.ToInt32(val);
                LogFile.wrLog(string.Format("TestCondition value = {0}", iTest), false);
            }
            catch (Exception ex)
            {
                // The failure is logged as an error but the tick continues, so the real sensor
                // reading is used.
                LogFile.wrLog("[ex694]: hwmTimer_Tick(), " + ex.Message, true);
            }

            // Only the three HWMType cases below write to devices; any other value leaves the LEDs
            // untouched, but bSetHalfAuto is still cleared after the switch.
            switch (hwmType)
            {
                case HWMType.Cpu_Temp:

                    iTemp = condiObj.iCpuTemp;

                    // A nonzero test value replaces the sensor reading, so a TestCondition of 75
                    // forces the red band whatever condiObj.iCpuTemp holds.
                    if (iTest != 0)
                    {
                        iTemp = iTest;
                    }

                    LogFile.wrLog(string.Format("condiObj.iCpuTemp = {0}", iTemp), false);

                    // Bands are: 30 or less (negative values included) gives sGreen, 31 to 60
                    // gives sBlue, and above 60 gives sRed.
                    if (iTemp <= 30) // Green -- HW
                    {
                        // Comparing with hwmColorNow keeps repeated ticks in the same band from
                        // re-sending colours and restarting transitions.
                        if (hwmColorNow != sGreen)
                        {
                            LogFile.wrLog("Will change to green", false);

                            // Both colour values are cast to int and read as ARGB; pastColor is
                            // the colour last applied and serves as the fade start for the IT7236
                            // MCUs.
                            Color pastColor = Color.FromArgb((int)hwmColorNow);
                            Color presColor = Color.FromArgb((int)sGreen);

                            // add sync RAM
                            SyncRam(presColor);

                            // Peripheral writes run on a thread-pool task that is not awaited, so
                            // the MCU writes below proceed at the same time and their order
                            // relative to this write is not fixed.
                            Task.Factory.StartNew(() => {
                                if (gb_led_periphs != null)
                                {
                                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, sGreen, -1, 10, true);
                                }
                            });

                            Task.Factory.StartNew(() =>
                            {
                                // The Fenrotor sync and the fan-box write share one task, so they
                                // run one after the other, but in parallel with the peripheral
                                // task above.
                                SyncFenrotorLDev(LedMode.Unknown, sGreen, false);

                                if (fanboxObj != null)
                                {
                                    // The fan box is driven with an LMode_8297 static mode and the
                                    // same colour as the other devices.
                                    fanboxObj.SetLedEffect(LMode_8297.Static, (int)sGreen, -1, 7, true);
                                }
                            });

                            // add IT7236, IT8295 and IT8297
                            if (bUseIT7236)
                            {
                                // Every MCU in lstMcu first gets a fade from pastColor to
                                // presColor and then ReloadSetting. The start call after the loop
                                // relies on all of them being reloaded.
                                for (int i = 0; i < lstMcu.Count; i++)
                                {
                                    MCU mcu = lstMcu[i];

                                    mcu.Set_Mcu_HalfAutoMix2(pastColor, presColor, 1);

                                    mcu.ReloadSetting();
                                }

                                // AllStart is called once, on the first MCU, after all of them are
                                // set up. lstMcu must hold at least one entry whenever bUseIT7236
                                // is true, or this index throws.
                                lstMcu[0].AllStart();

                                // ChkWLedState runs after the MCUs have been started.
                                ChkWLedState();
                            }
                            else if (bUseIT8295)
                            {
                                // The IT8295 gets two writes in order: a transition to the target
                                // colour, then a static mode with the same colour.
                                mcu8295.SetLedMode(LMode_8295.Transition, sGreen, true, -1, true);

                                mcu8295.SetLedMode(LMode_8295.Static, sGreen, true);
                            }
                            else if (bUseIT8297)
                            {
                                // The IT8297 gets a single transition write; the flags are checked
                                // in order, so only the first true one among IT7236, IT8295 and
                                // IT8297 is used.
                                mcu8297.SetLedEffect(LMode_8297.Transition, (int)sGreen);
                            }

                            // hwmColorNow is updated right after dispatch, while the started tasks
                            // may still be writing. The next tick compares against the new colour
                            // even if those writes have not finished.
                            hwmColorNow = sGreen;
                        }
                    }
                    else if (iTemp > 30 && iTemp <= 60) // Yellow -- HW
                    {
                        // The middle band writes sBlue to every device, even though the log text
                        // below names yellow.
                        if (hwmColorNow != sBlue)
                        {
                            LogFile.wrLog("Will change to yellow", false);

                            Color pastColor = Color.FromArgb((int)hwmColorNow);
                            Color presColor = Color.FromArgb((int)sBlue);

                            // add sync RAM
                            SyncRam(presColor);

                            Task.Factory.StartNew(() => {
                                if (gb_led_periphs != null)
                                {
                                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, sBlue, -1, 10, true);
                                }
                            });

                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LedMode.Unknown, sBlue, false);

                                if (fanboxObj != null)
                                {
                                    fanboxObj.SetLedEffect(LMode_8297.Static, (int)sBlue, -1, 7, true);
                                }
                            });

                            // add IT7236, IT8295 and IT8297
                            if (bUseIT7236)
                            {
                                for (int i = 0; i < lstMcu.Count; i++)
                                {
                                    MCU mcu = lstMcu[i];

                                    // This follows the same sequence as the lower band, with sBlue
                                    // as the fade target; this case uses Set_Mcu_HalfAutoMix2 for
                                    // the two lower bands.
                                    mcu.Set_Mcu_HalfAutoMix2(pastColor, presColor, 1);

                                    mcu.ReloadSetting();
                                }

                                lstMcu[0].AllStart();

                                ChkWLedState();
                            }
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LMode_8295.Transition, sBlue, true, -1, true);

                                mcu8295.SetLedMode(LMode_8295.Static, sBlue, true);
                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LMode_8297.Transition, (int)sBlue);
                            }

                            hwmColorNow = sBlue;
                        }
                    }
                    else // Red -- HW
                    {
                        // Above 60 the red band runs the same device sequence with sRed.
                        if (hwmColorNow != sRed)
                        {
                            LogFile.wrLog("Will change to red", false);

                            Color pastColor = Color.FromArgb((int)hwmColorNow);
                            Color presColor = Color.FromArgb((int)sRed);

                            // add sync RAM
                            SyncRam(presColor);

                            Task.Factory.StartNew(() => {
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
                                    fanboxObj.SetLedEffect(LMode_8297.Static, (int)sRed, -1, 7, true);
                                }
                            });

                            // add IT7236
                            if (bUseIT7236)
                            {
                                for (int i = 0; i < lstMcu.Count; i++)
                                {
                                    MCU mcu = lstMcu[i];

                                    // In the Cpu_Temp case only the red band uses
                                    // Set_Mcu_HalfAutoMix with a leading true, instead of
                                    // Set_Mcu_HalfAutoMix2 as in the two lower bands.
                                    mcu.Set_Mcu_HalfAutoMix(true, pastColor, presColor);

                                    mcu.ReloadSetting();
                                }

                                lstMcu[0].AllStart();

                                ChkWLedState();
                            }
                            // add IT8295
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LMode_8295.Transition, sRed, true, -1, true);

                                mcu8295.SetLedMode(LMode_8295.Static, sRed, true);
                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LMode_8297.Transition, (int)sRed);
                            }

                            hwmColorNow = sRed;
                        }
                    }

                    break;

                // System temperature uses the same 30 and 60 thresholds as CPU temperature, and
                // every IT7236 write in this case uses Set_Mcu_HalfAutoMix.
                case HWMType.Sys_Temp:

                    iTemp = condiObj.iSysTemp;

                    // This logs the raw sensor value before the test override is applied, so the
                    // log can differ from the value that picks the band.
                    LogFile.wrLog(string.Format("condiObj.iSysTemp = {0}", condiObj.iSysTemp), false);

                    if (iTest != 0)
                    {
                        iTemp = iTest;
                    }

                    // Example: a reading of 61 fails both earlier tests and lands in the sRed
                    // branch.
                    if (iTemp <= 30) // Green -- HW
                    {
                        if (hwmColorNow != sGreen)
                        {
                            LogFile.wrLog("Will change to green", false);

                            Color pastColor = Color.FromArgb((int)hwmColorNow);
                            Color presColor = Color.FromArgb((int)sGreen);

                            // add sync RAM
                            SyncRam(presColor);

                            Task.Factory.StartNew(() => {
                                if (gb_led_periphs != null)
                                {
                                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, sGreen, -1, 10, true);
                                }
                            });

                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LedMode.Unknown, sGreen, false);

                                if (fanboxObj != null)
                                {
                                    fanboxObj.SetLedEffect(LMode_8297.Static, (int)sGreen, -1, 7, true);
                                }
                            });

                            // add IT7236, IT8295 and IT8297
                            if (bUseIT7236)
                            {
                                for (int i = 0; i < lstMcu.Count; i++)
                                {
                                    MCU mcu = lstMcu[i];

                                    // The fade runs from the colour last applied by any HWM
                                    // branch, since hwmColorNow is shared by all three reading
                                    // types.
                                    mcu.Set_Mcu_HalfAutoMix(true, pastColor, presColor);

                                    mcu.ReloadSetting();
                                }

                                lstMcu[0].AllStart();

                                ChkWLedState();
                            }
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LMode_8295.Transition, sGreen, true, -1, true);

                                mcu8295.SetLedMode(LMode_8295.Static, sGreen, true);
                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LMode_8297.Transition, (int)sGreen);
                            }

                            hwmColorNow = sGreen;
                        }
                    }
                    else if (iTemp > 30 && iTemp <= 60) // Yellow -- HW
                    {
                        if (hwmColorNow != sBlue)
                        {
                            LogFile.wrLog("Will change to yellow", false);

                            Color pastColor = Color.FromArgb((int)hwmColorNow);
                            Color presColor = Color.FromArgb((int)sBlue);

                            // add sync RAM
                            SyncRam(presColor);

                            Task.Factory.StartNew(() => {
                                if (gb_led_periphs != null)
                                {
                                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, sBlue, -1, 10, true);
                                }
                            });

                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LedMode.Unknown, sBlue, false);

                                if (fanboxObj != null)
                                {
                                    fanboxObj.SetLedEffect(LMode_8297.Static, (int)sBlue, -1, 7, true);
                                }
                            });

                            // add IT7236, IT8295 and IT8297
                            if (bUseIT7236)
                            {
                                for (int i = 0; i < lstMcu.Count; i++)
                                {
                                    MCU mcu = lstMcu[i];

                                    mcu.Set_Mcu_HalfAutoMix(true, pastColor, presColor);

                                    mcu.ReloadSetting();
                                }

                                lstMcu[0].AllStart();

                                ChkWLedState();
                            }
                            // add IT8295
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LMode_8295.Transition, sBlue, true, -1, true);

                                mcu8295.SetLedMode(LMode_8295.Static, sBlue, true);
                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LMode_8297.Transition, (int)sBlue);
                            }

                            hwmColorNow = sBlue;
                        }
                    }
                    else // Red -- HW
                    {
                        if (hwmColorNow != sRed)
                        {
                            LogFile.wrLog("Will change to red", false);

                            Color pastColor = Color.FromArgb((int)hwmColorNow);
                            Color presColor = Color.FromArgb((int)sRed);

                            // add sync RAM
                            SyncRam(presColor);

                            Task.Factory.StartNew(() => {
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
                                    fanboxObj.SetLedEffect(LMode_8297.Static, (int)sRed, -1, 7, true);
                                }
                            });

                            // add IT7236, IT8295 and IT8297
                            if (bUseIT7236)
                            {
                                for (int i = 0; i < lstMcu.Count; i++)
                                {
                                    MCU mcu = lstMcu[i];

                                    mcu.Set_Mcu_HalfAutoMix(true, pastColor, presColor);

                                    mcu.ReloadSetting();
                                }

                                lstMcu[0].AllStart();

                                ChkWLedState();
                            }
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LMode_8295.Transition, sRed, true, -1, true);

                                mcu8295.SetLedMode(LMode_8295.Static, sRed, true);
                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LMode_8297.Transition, (int)sRed);
                            }

                            hwmColorNow = sRed;
                        }
                    }

                    break;

                // For the fan reading the thresholds are 1500 and 2000: 1500 or less gives sGreen,
                // 1501 to 2000 gives sBlue, and anything above gives sRed. For example, 1800 gives
                // sBlue.
                case HWMType.Cpu_Fan:

                    iTemp = condiObj.iCpuFanSpeed;

                    LogFile.wrLog(string.Format("condiObj.iCpuFanSpeed = {0}", condiObj.iCpuFanSpeed), false);

                    // The same TestCondition value overrides the fan reading, so a value of 45
                    // that would land in the middle band for temperature lands in the green band
                    // here.
                    if (iTest != 0)
                    {
                        iTemp = iTest;
                    }

                    // Unlike the line above, this logs the value that actually chooses the band,
                    // after any override.
                    LogFile.wrLog(string.Format("Cpu_Fan value = {0}", iTemp), false);

                    // Switching hwmType without resetting hwmColorNow means a new reading type
                    // that maps to the current colour sends nothing.
                    if (iTemp <= 1500)
                    {
                        if (hwmColorNow != sGreen)
                        {
                            LogFile.wrLog("Will change to green", false);

                            Color pastColor = Color.FromArgb((int)hwmColorNow);
                            Color presColor = Color.FromArgb((int)sGreen);

                            // add sync RAM
                            SyncRam(presColor);

                            Task.Factory.StartNew(() => {
                                if (gb_led_periphs != null)
                                {
                                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, sGreen, -1, 10, true);
                                }
                            });

                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LedMode.Unknown, sGreen, false);

                                if (fanboxObj != null)
                                {
                                    fanboxObj.SetLedEffect(LMode_8297.Static, (int)sGreen, -1, 7, true);
                                }
                            });

                            // add IT7236, IT8295 and IT8297
                            if (bUseIT7236)
                            {
                                for (int i = 0; i < lstMcu.Count; i++)
                                {
                                    MCU mcu = lstMcu[i];

                                    mcu.Set_Mcu_HalfAutoMix(true, pastColor, presColor);

                                    mcu.ReloadSetting();
                                }

                                lstMcu[0].AllStart();

                                ChkWLedState();
                            }
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LMode_8295.Transition, sGreen, true, -1, true);

                                mcu8295.SetLedMode(LMode_8295.Static, sGreen, true);
                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LMode_8297.Transition, (int)sGreen);
                            }

                            hwmColorNow = sGreen;
                        }
                    }
                    else if (iTemp > 1500 && iTemp <= 2000)
                    {
                        // The upper bound of 2000 is inclusive, so exactly 2000 still gives sBlue
                        // and 2001 gives sRed.
                        if (hwmColorNow != sBlue)
                        {
                            LogFile.wrLog("Will change to yellow", false);

                            Color pastColor = Color.FromArgb((int)hwmColorNow);
                            Color presColor = Color.FromArgb((int)sBlue);

                            // add sync RAM
                            SyncRam(presColor);

                            Task.Factory.StartNew(() => {
                                if (gb_led_periphs != null)
                                {
                                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, sBlue, -1, 10, true);
                                }
                            });

                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LedMode.Unknown, sBlue, false);

                                if (fanboxObj != null)
                                {
                                    fanboxObj.SetLedEffect(LMode_8297.Static, (int)sBlue, -1, 7, true);
                                }
                            });

                            // add IT7236, IT8295 and IT8297
                            if (bUseIT7236)
                            {
                                for (int i = 0; i < lstMcu.Count; i++)
                                {
                                    MCU mcu = lstMcu[i];

                                    mcu.Set_Mcu_HalfAutoMix(true, pastColor, presColor);

                                    mcu.ReloadSetting();
                                }

                                lstMcu[0].AllStart();

                                ChkWLedState();
                            }
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LMode_8295.Transition, sBlue, true, -1, true);

                                mcu8295.SetLedMode(LMode_8295.Static, sBlue, true);

                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LMode_8297.Transition, (int)sBlue);
                            }

                            hwmColorNow = sBlue;
                        }
                    }
                    else
                    {
                        // Fan speeds above 2000 run the red sequence with the same device order as
                        // the temperature cases.
                        if (hwmColorNow != sRed)
                        {
                            LogFile.wrLog("Will change to red", false);

                            Color pastColor = Color.FromArgb((int)hwmColorNow);
                            Color presColor = Color.FromArgb((int)sRed);

                            // add sync RAM
                            SyncRam(presColor);

                            Task.Factory.StartNew(() => {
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
                                    fanboxObj.SetLedEffect(LMode_8297.Static, (int)sRed, -1, 7, true);
                                }
                            });

                            // add IT7236, IT8295 and IT8297
                            if (bUseIT7236)
                            {
                                for (int i = 0; i < lstMcu.Count; i++)
                                {
                                    MCU mcu = lstMcu[i];

                                    mcu.Set_Mcu_HalfAutoMix(true, pastColor, presColor);

                                    mcu.ReloadSetting();
                                }

                                lstMcu[0].AllStart();

                                ChkWLedState();
                            }
                            else if (bUseIT8295)
                            {
                                mcu8295.SetLedMode(LMode_8295.Transition, sRed, true, -1, true);

                                mcu8295.SetLedMode(LMode_8295.Static, sRed, true);
                            }
                            else if (bUseIT8297)
                            {
                                mcu8297.SetLedEffect(LMode_8297.Transition, (int)sRed);
                            }

                            hwmColorNow = sRed;
                        }
                    }

                    break;
            }

            // This runs at the end of every tick that gets past the switch without throwing,
            // whatever branch was taken, so bSetHalfAuto only survives until the next
            // hardware-monitor tick.
            if (bSetHalfAuto)
            {
                bSetHalfAuto = false;
            }
        }
        #endregion

        #region Time Condition Event handle  -- just lan use
        /// <summary>
        /// Each LAN timer tick re-evaluates the LAN condition, passing false.
        /// </summary>
        private void lanSpeedTimer_Tick(object sender, System.EventArgs e)
        {
            Lan_Condition(false);
        }

        /// <summary>
        /// Each day-time timer tick re-evaluates the day-time condition, passing false.
        /// </summary>
        private void DayTimeTimer_Tick(object sender, System.EventArgs e)
        {
            DayTime_Condition(false);
        }
        #endregion

        #region Div function Timer Event
        /// <summary>
        /// This re-issues the current EasyState.DivMode for breath, auto and flash modes on each
        /// tick, then applies it. Any other mode leaves the devices alone and skips ApplyAll_v4.
        /// </summary>
        private void SyncTimer_Tick(object sender, System.EventArgs e)
        {
            bool bNeedApply = false;
            if (EasyState.DivMode == LedMode.BreathMode)
            {
                // The mode is set with true and two -1 arguments; only the mode value differs
                // among the three branches.
                SetLedMode_v4(true, -1, -1, LedMode.BreathMode);
                bNeedApply = true;
            }
            else if (EasyState.DivMode == LedMode.AutoMode)
            {
                SetLedMode_v4(true, -1, -1, LedMode.AutoMode);
                bNeedApply = true;
            }
            else if (EasyState.DivMode == LedMode.FlashMode)
            {
                SetLedMode_v4(true, -1, -1, LedMode.FlashMode);
                bNeedApply = true;
            }

            if (bNeedApply)
            {
                // ApplyAll_v4 runs only after one of the three modes was set above, so a tick in
                // any other mode writes nothing.
                ApplyAll_v4();
            }
        }
        
        private void SyncTimer2_Tick(object sender, System.EventArgs e)
        {
            // This re-sends the stored curLMode, curColor, curSpeed and curBright through the
            // IT8295 effect path on every tick; curLMode is cast to LedMode here.
            SetLedEffect_IT8295((LedMode)curLMode, curColor, curSpeed, curBright);
        }

        /// <summary>
        /// This polls on each tick until bReadSpdDone is set. Until then it only writes the log
        /// line; afterwards it stops its own timer, turns off the lighting it controls and launches
        /// RandomTask.
        /// </summary>
        private void StartRandomTaskTimer_Tick(object sender, System.EventArgs e)
        {
            Task task;

            LogFile.wrLog("[msg_542]: wait for read SPD done to start Random Task", false);

            // wait for all drivers ready
            if (bReadSpdDone)
            {
                // Stopping the timer before the turn-off sequence keeps later ticks from repeating
                // the start sequence.
                StartRandomTaskTimer.Stop();

                // set all RAM black

                if (bSyncRAM)
                {
                    // RAM LEDs are turned off only when bSyncRAM is set, on a task that is not
                    // awaited.
                    Task.Factory.StartNew(() => {
                        ram_led_obj.TurnOffRamLed();
                    });
                }

                // Fenrotor and CM devices are each turned off only when the object exists and its
                // sync flag is set; both run in one background task.
                Task.Factory.StartNew(() => {
                    if (fenrotor_ldev_obj != null && bSyncFenrotorLedDevs)
                    {
                        fenrotor_ldev_obj.TurnOff();
                    }

                    if (cm_ldev_obj != null && bSyncCMLedDevs)
                    {
                        cm_ldev_obj.TurnOff();
                    }
                });

                // The peripheral dark-off and the calls below run on the timer's own thread, not
                // on a task.
                if (gb_led_periphs != null)
                {
                    gb_led_periphs.DarkOff(GB_LED_PERIPHERALS.DEVICE_ALL);
                }

                if (pcie_md2_card_ldev_obj != null && pcie_md2_card_ldev_obj.bCanControl)
                {
                    pcie_md2_card_ldev_obj.TurnOff();
                }

                // add 82 series
                if (fanboxObj != null)
                {
                    // The fan box is turned off only when uConnected equals 0.
                    if (fanboxObj.uConnected == 0)
                        fanboxObj.TurnOffLed();
                }

                // At most one of the two MCUs is turned off: the IT8295 takes precedence whenever
                // both objects exist.
                if (mcu8295 != null)
                {
                    mcu8295.TurnOffLed();
                }
                else if (mcu8297 != null)
                {
                    mcu8297.TurnOffLed();
                }

                // A new CancellationTokenSource is created for each start, and its token is passed
                // to StartNew. Cancelling before the task is scheduled keeps RandomTask from
                // running, but stopping it once it is running depends on RandomTask watching the
                // token.
                cts_Random = new CancellationTokenSource();

                // RandomTask may start while the RAM, Fenrotor and CM turn-off tasks above are
                // still running, since none of them are awaited.
                task = Task.Factory.StartNew(() =>
                {
                    RandomTask();

                }, cts_Random.Token);


                // The continuation has no TaskContinuationOptions, so it runs whether RandomTask
                // finished, faulted or was cancelled. It clears bRandomTaskRunning, logs the three
                // state flags and disposes the source held in cts_Random.
                task.ContinueWith((Task task1) =>
                {
                    try
                    {
                        bRandomTaskRunning = false;

                        string message = string.Format("$$$$$$$ Random Task mission completed，State：" +
                        "IsCanceled={0}, IsCompleted={1}, IsFaulted={2} $$$$$$$",
                        task1.IsCanceled, task1.IsCompleted, task1.IsFaulted);

                        LogFile.wrLog(message, true);
                    }
                    catch (AggregateException ex)
                    {
                        LogFile.wrLog("[ex503]: " + ex.Message, true);
                    }
                    finally
                    {
                        // Disposal sits in finally so it happens even if the flag reset or the
                        // logging throws.
                        cts_Random.Dispose();
                    }
                });
            }
        }

        /// <summary>
        /// Each tick sends the three bits of iCycleIndex + 1 to SetRGBStrip as its first, second
        /// and third arguments, so all three are never 0 together. For example, index 3 becomes 4
        /// and gives (1, 0, 0), and index 6 gives (1, 1, 1).
        /// </summary>
        private void RgbStripColorCycleTimer_Tick(object sender, System.EventArgs e)
        {
            switch (iCycleIndex)
            {
                case 0:
                    SetRGBStrip(0, 0, 1);
                    break;
                case 1:
                    SetRGBStrip(0, 1, 0);
                    break;
                case 2:
                    SetRGBStrip(0, 1, 1);
                    break;
                case 3:
                    SetRGBStrip(1, 0, 0);
                    break;
                case 4:
                    SetRGBStrip(1, 0, 1);
                    break;
                case 5:
                    SetRGBStrip(1, 1, 0);
                    break;
                case 6:
                    SetRGBStrip(1, 1, 1);
                    break;
            }

            // After index 6 the cycle wraps to 0. Any value above 6 also resets to 0 without
            // writing, while a negative value writes nothing and counts up.
            if (iCycleIndex < 6)
            {
                iCycleIndex++;
            }
            else
            {
                iCycleIndex = 0;
            }
        }
        #endregion

        #region Helper Function
        /// <summary>
        /// A fan-box block covers 16 indices starting at FanBox_StartIdx; with a start of 10,
        /// indices 10 to 25 return true and 26 returns false.
        /// </summary>
        private bool IsFanBoxDivs(int iDivs)
        {
            if (FanBox_StartIdx == -1)
            {
                return false;
            }

            if (iDivs >= FanBox_StartIdx && iDivs < FanBox_StartIdx + 16)
            {
                return true;
            }

            return false;
        }

        // add N20
        private bool IsN20Divs(int iDivs)
        {
            // The N20 block size depends on gb_led_periphs.GraphicsType: 26 indices for the two
            // fan types, 19 for WC and 2 for WO, and any other type returns false. gb_led_periphs
            // is read only after the start-index check, so it must be non-null whenever
            // N20_StartIdx is not -1.
            int iMax = 0;

            if (N20_StartIdx == -1)
            {
                return false;
            }

            switch (gb_led_periphs.GraphicsType)
            {
                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN:
                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN_NO_BK:
                    iMax = 26;
                    break;
                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WC:
                    iMax = 19;
                    break;
                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WO:
                    iMax = 2;
                    break;
                default:
                    return false;

            }

            // Example: a WC card with N20_StartIdx 5 matches indices 5 to 23.
            if (iDivs >= N20_StartIdx && iDivs < N20_StartIdx + iMax)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The monitor block holds two indices per monitor device. With 3 devices and a start index
        /// of 40, indices 40 to 45 return true. monitor_led_obj is read only when the start index
        /// is not -1.
        /// </summary>
        private bool IsSelteviaMinitorDivs(int iDivs)
        {
            if (AOR_Monitor_StartIdx == -1)
            {
                return false;
            }

            if (iDivs >= AOR_Monitor_StartIdx && iDivs < AOR_Monitor_StartIdx + (monitor_led_obj.DevicesCount * 2))
            {
                return true;
            }

            return false;
        }

        // add Seltevia_M_M4
        private bool IsSelteviaM4Divs(int iDivs)
        {
            // The M4 block spans 7 indices from AOR_M_M4_StartIdx, so a start of 20 matches 20 to
            // 26.
            if (AOR_M_M4_StartIdx == -1)
            {
                return false;
            }

            if (iDivs >= AOR_M_M4_StartIdx && iDivs < AOR_M_M4_StartIdx + 7)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The M5 block spans 23 indices from AOR_M_M5_StartIdx, and -1 as the start index means no
        /// such device, so every index returns false.
        /// </summary>
        private bool IsSelteviaM5Divs(int iDivs)
        {
            if (AOR_M_M5_StartIdx == -1)
            {
                return false;
            }

            if (iDivs >= AOR_M_M5_StartIdx && iDivs < AOR_M_M5_StartIdx + 23)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
