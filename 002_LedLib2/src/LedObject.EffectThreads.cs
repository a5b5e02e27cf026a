/*
 * Runs software-driven LED effects (breathing, flashing and hue cycling) by pushing a static
 * color, frame after frame, to the attached lighting devices from methods that loop forever. It
 * also has helpers that start hardware-monitor timers and one that colors devices by SATA
 * controller mode. Each effect method takes a boxed LED_SETTING and derives its timing from
 * IT8297.MCU_8297 tables indexed by Speed_Lv. Each frame it computes a color and records it in the
 * shared CurrentColor field. It then sends the color: the peripherals call runs on a pool task,
 * the other devices are written synchronously in a fixed order, and the thread waits at most 1 ms
 * for that task.
 */
#region system using directive
using System;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceProcess;
using System.Management;
using System.Xml.Serialization;
using System.Windows;
#endregion
#region local using directive
using System.Drawing;
using Norrano.Engine;
using Norrano.Engine.EasyTune;
using Norrano.Engine.EnvironmentControl;
using Norrano.EasyTune.Common;
using Norrano.EnvironmentControl.Common;
using System.Management.Instrumentation;
using System.Timers;
using Norrano;
using Norrano.ULightingEffects;
using Norrano.ULightingEffects.Devices;
using LedUsbDongle;
#endregion
namespace LedLib2
{
    public partial class LedObject
    {
        /// <summary>
        /// Breathing effect: fades the color's lightness from 0.5 down to 0 and back, keeping its
        /// hue and saturation, and repeats without end. For a Speed_Lv outside 0–5 it returns at
        /// once without touching any device. The argument must be a LED_SETTING, or the cast
        /// throws.
        /// </summary>
        private void breath_thread1(object _obj)
        {
            LED_SETTING param = (LED_SETTING)_obj;
            System.Drawing.Color _color = System.Drawing.Color.FromArgb(param.lColor);

            double _h = 0, _s = 0, _l = 0, d = 0.5, dStep=0;
            int bIncrease = 1, iStepDelay=0, iChgDelay=0;

            Task tsLed;
            CancellationTokenSource cts = new CancellationTokenSource();
            CancellationToken ct = cts.Token;
            int BrTimes = 0;
            // Sets the number of steps in each half-cycle: speed levels 0–1 use 50 finer steps and
            // levels 2–5 use 25.
            switch (param.Speed_Lv)
            {
                case 0:
                case 1: BrTimes = 50; break;
                case 2:
                case 3:
                case 4:
                case 5: BrTimes = 25; break;
                default:
                    return;
            }
            // d starts at 0.5 and moves by dStep each frame, so one half-cycle covers exactly 0.5
            // of lightness. For example, BrTimes 25 gives a dStep of 0.02, and 25 frames take d
            // from 0.5 to 0.
            dStep = d / (double)BrTimes;
            CurrentColor = param.lColor;
            // Only hue and saturation are used later. The lightness _l is replaced by d, so the
            // fade always starts from lightness 0.5 whatever the input color's lightness.
            ColorUtil.RGB2HSL(_color, out _h, out _s, out _l);
            // Column 0 of the PluseTiming row is split across the steps, so a half-cycle lasts
            // about that many milliseconds plus the time spent sending. Column 2 is a separate
            // pause taken at each turning point.
            iStepDelay = IT8297.MCU_8297.PluseTiming[param.Speed_Lv, 0] / BrTimes;
            iChgDelay = IT8297.MCU_8297.PluseTiming[param.Speed_Lv, 2];

            // The first frame shows the color as given. The peripherals call, the Fenrotor sync to
            // still mode and the Creative polling run on a pool task, in parallel with the
            // synchronous device writes below.
            tsLed = Task.Factory.StartNew(new Action(() =>
            {
                if (gb_led_periphs != null && gb_led_periphs.bInitSucc)
                    gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, (uint)param.lColor);

                // Fenrotor and Creative devices are only reset here, in this first task; the loop
                // below never updates them again.
                SyncFenrotorLDev(LedMode.StillMode, 0, true);
                PollingCreativeLDev(0);
            }), ct);

            if (ram_led_obj != null)
            {
                if (ram_led_obj.bCtrl_By_IT8295 || ram_led_obj.IsRealTimeControl)
                {
                    // RAM LEDs are written only when they are driven through the IT8295 path or
                    // are in real-time control.
                    ram_led_obj.Software_Control(1, param.lColor, 0, 9, true);
                }
            }

            if (aor_md2_ssd != null && aor_md2_ssd.bDevExist)
            {
                aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, param.lColor, 0, 9, true);
            }
            if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist)
            {
                aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, param.lColor, 0, 9, true);
            }
            if (pdmDisk != null && pdmDisk.IsSupported)
            {
                pdmDisk.SetLEDEffect2(1, param.lColor, 0, 9, true, true);
            }
            if (fanboxObj != null)
            {
                fanboxObj.SetLedEffect(IT8297.LMode_8297.Static, param.lColor, 0, 9, true);
            }
            if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
            {
                monitor_led_obj.SetLedEffect(IT8297.LMode_8297.Static, param.lColor, 0, 9, -1, true);
            }
            if (gb_usb_dongle != null)
            {
                gb_usb_dongle.SetLedEffect(LedUsbDongleMode_8297.Static, param.lColor, 0, 9, -1, true);
            }

#region GarleLix
            SyncGarleLixLDev(LedMode.StillMode, (uint)param.lColor);
#endregion

            if (param.bSyncMB && mcu8297 != null)
            {
                mcu8297.SetLedEffect(IT8297.LMode_8297.Static, param.lColor, 0, 8, -1, true);
            }

            // Waits at most 1 ms for the first-frame task. Cancelling afterwards only stops the
            // task if it has not started yet, because the delegate never checks the token, so its
            // device writes may still finish after the loop begins.
            if(!tsLed.Wait(1, ct))
                cts.Cancel();

            // SpinUntil with an always-false condition busy-waits for the whole timeout, holding a
            // CPU core instead of sleeping, and returns once iChgDelay ms have passed.
            if (iChgDelay > 0)
            {
                System.Threading.SpinWait.SpinUntil(() => false, iChgDelay);
            }

            // The loop has no exit condition, so once the effect starts this method never returns.
            while (true)
            {
                // bIncrease set to 1 selects the dimming half: d drops by dStep per frame for
                // BrTimes frames, then the flag flips to 0 for the brightening half.
                if (bIncrease == 1)
                {
                    for (int j = BrTimes - 1; j > -1; j--)
                    {
                        // A fresh token source for each frame means cancelling one frame's task
                        // cannot affect the next frame's task.
                        CancellationTokenSource _cts = new CancellationTokenSource();
                        CancellationToken _ct = _cts.Token;

                        d -= dStep;
                        _color = ColorUtil.HSL2RGB(_h, _s, d);

                        // color is declared inside the loop, so each task's closure captures that
                        // frame's value, not a variable that later frames overwrite.
                        int color = _color.ToArgb();
                        CurrentColor = color;

                        Task tsInnerLed = Task.Factory.StartNew(new Action(() =>
                        {
                            if (gb_led_periphs != null && gb_led_periphs.bInitSucc)
                                gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, (uint)color);
                        }), _ct);
                        
                        if (ram_led_obj != null)
                        {
                            if (ram_led_obj.bCtrl_By_IT8295 || ram_led_obj.IsRealTimeControl)
                            {
                                ram_led_obj.Software_Control(1, color, 0, 9, true);
                            }
                        }

                        if (aor_md2_ssd != null && aor_md2_ssd.bDevExist)
                        {
                            aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, color, 0, 9, true);
                        }
                        if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist)
                        {
                            aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, color, 0, 9, true);
                        }
                        if (pdmDisk != null && pdmDisk.IsSupported)
                        {
                            pdmDisk.SetLEDEffect2(1, color, 0, 9, true, true);
                        }
                        if (fanboxObj != null)
                        {
                            fanboxObj.SetLedEffect(IT8297.LMode_8297.Static, color, 0, 9, true);
                        }
                        if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
                        {
                            monitor_led_obj.SetLedEffect(IT8297.LMode_8297.Static, color, 0, 9, -1, true);
                        }
                        if (gb_usb_dongle != null)
                        {
                            gb_usb_dongle.SetLedEffect(LedUsbDongleMode_8297.Static, color, 0, 9, -1, true);
                        }

#region GarleLix
                        SyncGarleLixLDev(LedMode.StillMode, (uint)color);
#endregion

                        // Like the first frame, the loop drives the board controller only when
                        // bSyncMB is set.
                        if (param.bSyncMB && mcu8297 != null)
                        {
                            mcu8297.SetLedEffect(IT8297.LMode_8297.Static, color, 0, 9, -1, true);
                        }
                        if (!tsInnerLed.Wait(1, _ct))
                            _cts.Cancel();

                        // The per-frame pause is spin-waited like the turning-point pause. With
                        // BrTimes 25 and a table value of 1000 ms, iStepDelay is 40 ms; integer
                        // division drops any remainder.
                        System.Threading.SpinWait.SpinUntil(() => false, iStepDelay);
                    }
                    // The flag flips only after the full run of frames, so the next pass raises d
                    // from about 0 back toward 0.5.
                    bIncrease = 0;

                    if (iChgDelay > 0)
                    {
                        System.Threading.SpinWait.SpinUntil(() => false, iChgDelay);
                    }
                }
                else
                {
                    // Brightening half: j only counts frames, and d rises by dStep each time,
                    // mirroring the dimming half.
                    for (int j = 1; j < BrTimes + 1; j++)
                    {
                        CancellationTokenSource _cts = new CancellationTokenSource();
                        CancellationToken _ct = _cts.Token;

                        d += dStep;
                        _color = ColorUtil.HSL2RGB(_h, _s, d);
                        
                        int color = _color.ToArgb();
                        CurrentColor = color;

                        Task tsInnerLed = Task.Factory.StartNew(new Action(() =>
                        {
                            if (gb_led_periphs != null && gb_led_periphs.bInitSucc)
                                gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, (uint)color);
                        }), _ct);

                        if (ram_led_obj != null)
                        {
                            if (ram_led_obj.bCtrl_By_IT8295 || ram_led_obj.IsRealTimeControl)
                            {
                                ram_led_obj.Software_Control(1, color, 0, 9, true);
                            }
                        }

                        if (aor_md2_ssd != null && aor_md2_ssd.bDevExist)
                        {
                            aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, color, 0, 9, true);
                        }
                        if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist)
                        {
                            aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, color, 0, 9, true);
                        }
                        if (pdmDisk != null && pdmDisk.IsSupported)
                        {
                            pdmDisk.SetLEDEffect2(1, color, 0, 9, true, true);
                        }
                        if (fanboxObj != null)
                        {
                            fanboxObj.SetLedEffect(IT8297.LMode_8297.Static, color, 0, 9, true);
                        }
                        if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
                        {
                            monitor_led_obj.SetLedEffect(IT8297.LMode_8297.Static, color, 0, 9, -1, true);
                        }
                        if (gb_usb_dongle != null)
                        {
                            gb_usb_dongle.SetLedEffect(LedUsbDongleMode_8297.Static, color, 0, 9, -1, true);
                        }

#region GarleLix
                        SyncGarleLixLDev(LedMode.StillMode, (uint)color);
#endregion

                        if (param.bSyncMB && mcu8297 != null)
                        {
                            mcu8297.SetLedEffect(IT8297.LMode_8297.Static, color, 0, 9, -1, true);
                        }

                        if (!tsInnerLed.Wait(1, _ct))
                            _cts.Cancel();

                        System.Threading.SpinWait.SpinUntil(() => false, iStepDelay);
                    }
                    // Switches back to dimming. Together the two halves make one full breath, each
                    // followed by its turning-point pause.
                    bIncrease = 1;

                    if (iChgDelay > 0)
                    {
                        System.Threading.SpinWait.SpinUntil(() => false, iChgDelay);
                    }

                }

            }
        }
        /// <summary>
        /// Flash effect: shows cur_set.lColor and then black, once per cycle in FlashMode or twice
        /// for any other mode. It then waits out the rest of the cycle and repeats without end.
        /// </summary>
        private void flash_thread(object _obj)
        {
            LED_SETTING cur_set = (LED_SETTING)_obj;

            int iLightDuration = 0, iExtinguiDuration = 0, total_one_time_ms = 0, iSleepMS = 0;

            int iLoopTimes = 1;//double_flash is 2.
            Task tsLed;
            CancellationTokenSource cts = null;
            CancellationToken ct = new CancellationToken();

            // Any mode other than FlashMode is treated as the double flash.
            if (cur_set.lMode == LedMode.FlashMode)
            {
                iLoopTimes = 1;
                iLightDuration = IT8297.MCU_8297.FlashTiming[cur_set.Speed_Lv, 0];
                iExtinguiDuration = IT8297.MCU_8297.FlashTiming[cur_set.Speed_Lv, 1];
                total_one_time_ms = IT8297.MCU_8297.FlashTiming[cur_set.Speed_Lv, 2];
                // iSleepMS is the rest of the cycle after the flashes. For example, with table
                // values of 100 ms on, 100 ms off and 1000 ms total, it is 800 for one flash and
                // 600 for two. A total smaller than the flash time makes it negative, and
                // Thread.Sleep throws for negative values other than -1.
                iSleepMS = total_one_time_ms - (iLightDuration + iExtinguiDuration);
            }
            else
            {
                iLoopTimes = 2;
                iLightDuration = IT8297.MCU_8297.FlashTiming[cur_set.Speed_Lv, 0];
                iExtinguiDuration = IT8297.MCU_8297.FlashTiming[cur_set.Speed_Lv, 1];
                total_one_time_ms = IT8297.MCU_8297.FlashTiming[cur_set.Speed_Lv, 2];
                iSleepMS = total_one_time_ms - ((iLightDuration + iExtinguiDuration) * 2);
            }

            // Fenrotor and Creative devices are set once before the loop and are not touched while
            // flashing.
            SyncFenrotorLDev(LedMode.StillMode, 0, true);
            PollingCreativeLDev(0);
            while (true)
            {
                for (int i = 0; i < iLoopTimes; i++)
                {
                    // Each phase gets a new token source in the same pair of variables, so every
                    // wait and cancel refers to the task just started.
                    cts = new CancellationTokenSource();
                    ct = cts.Token;

                    // CurrentColor follows the phase: it holds the lit color here and 0 during the
                    // dark phase.
                    CurrentColor = cur_set.lColor;
                    // Unlike the breath and cycle effects, the peripherals call here also receives
                    // cur_set.Brightness.
                    tsLed = System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
                    {
                        if (gb_led_periphs != null && gb_led_periphs.bInitSucc)
                            gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, (uint)cur_set.lColor, -1,  cur_set.Brightness);
                    }), ct);

                    if (ram_led_obj != null)
                    {
                        if (ram_led_obj.bCtrl_By_IT8295 || ram_led_obj.IsRealTimeControl)
                        {
                            ram_led_obj.Software_Control(1, cur_set.lColor, 0, cur_set.Brightness, true);
                        }
                    }

                    if (aor_md2_ssd != null && aor_md2_ssd.bDevExist)
                    {
                        aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, cur_set.lColor, 0, cur_set.Brightness, true);
                    }
                    if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist)
                    {
                        aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, cur_set.lColor, 0, cur_set.Brightness, true);
                    }
                    if (pdmDisk != null && pdmDisk.IsSupported)
                    {
                        pdmDisk.SetLEDEffect2(1, cur_set.lColor, 0, cur_set.Brightness, true, true);
                    }
                    if (fanboxObj != null)
                    {
                        // The fan box is written with a fixed brightness of 9 instead of
                        // cur_set.Brightness, in both phases.
                        fanboxObj.SetLedEffect(IT8297.LMode_8297.Static, cur_set.lColor, 0, 9, true);
                    }
                    if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
                    {
                        monitor_led_obj.SetLedEffect(IT8297.LMode_8297.Static, cur_set.lColor, 0, cur_set.Brightness, -1, true);
                    }
                    if (gb_usb_dongle != null)
                    {
                        gb_usb_dongle.SetLedEffect(LedUsbDongleMode_8297.Static, cur_set.lColor, 0, cur_set.Brightness, -1, true);
                    }

#region GarleLix
                    SyncGarleLixLDev(LedMode.StillMode, (uint)cur_set.lColor);
#endregion

                    if (cur_set.bSyncMB && mcu8297 != null)
                    {
                        mcu8297.SetLedEffect(IT8297.LMode_8297.Static, cur_set.lColor, 0, cur_set.Brightness, -1, true);
                    }

                    if (!tsLed.Wait(1, ct))
                        cts.Cancel();

                    // Thread.Sleep, unlike the breath effect's spin wait, gives up the CPU while
                    // the lit phase lasts.
                    System.Threading.Thread.Sleep(iLightDuration);


                    cts = new CancellationTokenSource();
                    ct = cts.Token;
                    // The dark phase sends color 0 to the same devices in the same order, keeping
                    // the same brightness values.
                    CurrentColor = 0;

                    tsLed = System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
                    {
                        if (gb_led_periphs != null && gb_led_periphs.bInitSucc)
                            gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, (uint)0, -1, cur_set.Brightness);
                    }), ct);

                    if (ram_led_obj != null)
                    {
                        if (ram_led_obj.bCtrl_By_IT8295 || ram_led_obj.IsRealTimeControl)
                        {
                            ram_led_obj.Software_Control(1, 0, 0, cur_set.Brightness, true);
                        }
                    }
                    if (aor_md2_ssd != null && aor_md2_ssd.bDevExist)
                    {
                        aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, 0, 0, cur_set.Brightness, true);
                    }
                    if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist)
                    {
                        aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, 0, 0, cur_set.Brightness, true);
                    }
                    if (pdmDisk != null && pdmDisk.IsSupported)
                    {
                        pdmDisk.SetLEDEffect2(1, 0, 0, cur_set.Brightness, true, true);
                    }
                    if (fanboxObj != null)
                    {
                        fanboxObj.SetLedEffect(IT8297.LMode_8297.Static, 0, 0, 9, true);
                    }
                    if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
                    {
                        monitor_led_obj.SetLedEffect(IT8297.LMode_8297.Static, 0, 0, cur_set.Brightness, -1, true);
                    }
                    if (gb_usb_dongle != null)
                    {
                        gb_usb_dongle.SetLedEffect(LedUsbDongleMode_8297.Static, 0, 0, cur_set.Brightness, -1, true);
                    }

#region GarleLix
                    SyncGarleLixLDev(LedMode.StillMode, (uint)0);
#endregion

                    if (cur_set.bSyncMB && mcu8297 != null)
                    {
                        mcu8297.SetLedEffect(IT8297.LMode_8297.Static, 0, 0, cur_set.Brightness, -1, true);
                    }

                    if (!tsLed.Wait(1, ct))
                        cts.Cancel();

                    System.Threading.Thread.Sleep(iExtinguiDuration);
                }
                // After iLoopTimes on/off pairs, the rest of the cycle passes before the next
                // flash starts.
                System.Threading.Thread.Sleep(iSleepMS);
            }
        }
        /// <summary>
        /// Hue-cycle effect: takes successive colors from an HSLObject and pushes each to the
        /// devices, pausing between frames, without end.
        /// </summary>
        private void color_cycle_thread(object _obj)
        {
            LED_SETTING cur_set = (LED_SETTING)_obj;
            int iLightDuration = 0, iExtinguiDuration = 0, iHue = 0;
            int iStep = 1;
            // Speed levels 2–3 advance 3 degrees per frame, 4–5 advance 5 degrees, and every other
            // level advances 1.
            switch(cur_set.Speed_Lv)
            {
                case 2:
                case 3:iStep = 3;break;
                case 4:
                case 5:iStep = 5;break;
                default:iStep = 1;break;
            }
            // Frames per 30-degree segment: 30, 10 or 6. Each of 1, 3 and 5 divides 30, so iHue
            // lands exactly on every multiple of 30 and on 360.
            int iStepTimes = 30 / iStep;
            // Column 1 of the CycleTiming row is split across a segment's frames. The difference
            // between columns 0 and 1 is the longer pause taken at each segment boundary.
            iLightDuration = IT8297.MCU_8297.CycleTiming[cur_set.Speed_Lv, 1] / iStepTimes;
            iExtinguiDuration = IT8297.MCU_8297.CycleTiming[cur_set.Speed_Lv, 0] - IT8297.MCU_8297.CycleTiming[cur_set.Speed_Lv, 1];

            HSLObject hsl = new HSLObject();
            // The HSLObject gets the setting's brightness and the same step. The color it returns
            // is what is shown, while iHue only drives the pause schedule below.
            hsl.Init_Obj(0, (uint)cur_set.Brightness, iStep);

            SyncFenrotorLDev(LedMode.StillMode, 0, true);
            // Unlike the other effects, Creative polling receives the setting's color instead of
            // 0.
            PollingCreativeLDev((uint)cur_set.lColor);
            while (true)
            {
                // tmp_color is a per-iteration local, so the task captures this frame's color.
                int tmp_color = CurrentColor = hsl.GetColor().ToArgb();
                CancellationTokenSource cts = new CancellationTokenSource();
                CancellationToken ct = cts.Token;

                Task tsLed = Task.Factory.StartNew(new Action(() =>
                    {
                        if (gb_led_periphs != null && gb_led_periphs.bInitSucc)
                            gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, (uint)tmp_color);
                    }), ct);

                if (ram_led_obj != null)
                {
                    if (ram_led_obj.bCtrl_By_IT8295 || ram_led_obj.IsRealTimeControl)
                    {
                        ram_led_obj.Software_Control(1, tmp_color, 0, 9, true);
                    }
                }

                if (aor_md2_ssd != null && aor_md2_ssd.bDevExist)
                {
                    aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, tmp_color, 0, 9, true);
                }
                if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist)
                {
                    aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, tmp_color, 0, 9, true);
                }
                if (pdmDisk != null && pdmDisk.IsSupported)
                {
                    pdmDisk.SetLEDEffect2(1, tmp_color, 0, 9, true, true);
                }
                if (fanboxObj != null)
                {
                    fanboxObj.SetLedEffect(IT8297.LMode_8297.Static, tmp_color, 0, 9, true);
                }
                if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
                {
                    monitor_led_obj.SetLedEffect(IT8297.LMode_8297.Static, tmp_color, 0, 9, -1, true);
                }
                if (gb_usb_dongle != null)
                {
                    gb_usb_dongle.SetLedEffect(LedUsbDongleMode_8297.Static, tmp_color, 0, 9, -1, true);
                }

#region GarleLix
                SyncGarleLixLDev(LedMode.StillMode, (uint)tmp_color);
#endregion

                if (cur_set.bSyncMB && mcu8297 != null)
                {
                    mcu8297.SetLedEffect(IT8297.LMode_8297.Static, tmp_color, 0, 9, -1, true);
                }

                if (!tsLed.Wait(1, ct))
                    cts.Cancel();

                // Boundary frames, where iHue is a multiple of 30 (including the very first frame
                // at 0), wait iExtinguiDuration; all other frames wait iLightDuration. For
                // example, with step 3, hue 0 waits long, hues 3 to 27 wait short, and hue 30
                // waits long again.
                if ((iHue % 30) != 0)
                {
                    System.Threading.Thread.Sleep(iLightDuration);
                }
                else
                {
                    System.Threading.Thread.Sleep(iExtinguiDuration);
                }
                iHue += iStep;
                // Because the step divides 360, the equality test catches the wrap exactly. iHue
                // restarts at 0, which is again a boundary frame.
                if (iHue == 360)
                { 
                    iHue = 0;
                }
            }

        }

        #region monitor environment var
        /// <summary>
        /// Starts CPU-usage monitoring. If condiObj's hardware monitor did not initialise, it logs
        /// and returns false; otherwise it returns StartCpuUsageTimer's result.
        /// </summary>
        private bool MonitorCPUUsage()
        {
            bool bRet = true;
            if (!condiObj.bInitHMSucc)
            {
                bRet = false;
                LogFile.wrLog("MonitorCPUUsage(), condiObj initial fail, action aborted.", true);
                return bRet;
            }
            bRet = condiObj.StartCpuUsageTimer(true);
            // The timer is started, and bSetHalfAuto set, only if it is not already running, so
            // repeated calls do not restart it. This happens even when StartCpuUsageTimer returned
            // false.
            if (!cpuusageTimer.Enabled)
            {
                bSetHalfAuto = true;
                cpuusageTimer.Start();
            }
            return bRet;
        }
        /// <summary>
        /// Follows the same pattern as MonitorCPUUsage, for StartHwMonitor and hwmTimer.
        /// </summary>
        private bool StartHWM()
        {
            bool bRet = true;
            if (!condiObj.bInitHMSucc)
            {
                bRet = false;
                LogFile.wrLog("StartHWM(), condiObj initial fail, action aborted.", true);
                return bRet;
            }
            bRet = condiObj.StartHwMonitor(true);
            if (!hwmTimer.Enabled)
            {
                LogFile.wrLog("Start hwmTimer.", false);
                bSetHalfAuto = true;
                hwmTimer.Start();
            }
            return bRet;
        }
        #endregion

        /// <summary>
        /// Colors the VGA, RAM, GB, Fenrotor and MCU devices by SATA mode: green for AHCI, blue for
        /// RAID and purple for anything else. It always returns true.
        /// </summary>
        private bool SATA_Condition()
        {
            bool bRet = true;
            System.Drawing.Color c = new System.Drawing.Color();
            
            // Uppercasing makes the comparison case-insensitive, so "ahci" also maps to green.
            string sataMode = condiObj.GetSATAMode().ToUpper();
            if (sataMode == "AHCI")
                c = System.Drawing.Color.Green;
            else if (sataMode == "RAID")
                c = System.Drawing.Color.Blue;
            else
                c = System.Drawing.Color.Purple;

            SyncVGA(c);

            SyncRam(c);
            SyncGBLDev(-1, -1, -1, (uint)c.ToArgb());
            // Fenrotor devices are first put into still mode and then sent the color with
            // LedMode.Unknown, in that order.
            SyncFenrotorLDev(LedMode.StillMode, 0, false);

            SyncFenrotorLDev(LedMode.Unknown, (uint)c.ToArgb(), false);

            // Each controller is started, switched to still mode, given the color and reloaded, in
            // that order.
            for (int i = 0; i < lstMcu.Count; i++)
            {
                LED_V4.MCU mcu = lstMcu[i];

                mcu.Start();
                mcu.Set_Mcu_StillMode();
                mcu.FillMCUColorTable(c, 0, false);
                mcu.ReloadSetting();
            }
            // lstMcu[0] is only used when the list holds at least one controller.
            if (lstMcu.Count > 0)
                lstMcu[0].AllStart();
            // ChkWLedState runs last, after all devices have been given their color.
            ChkWLedState();
            return bRet;
        }
    }
}
