/*
 * Applies a daylight or a night color across the board's LEDs and attached devices, depending on
 * whether the current time of day falls inside a configured window. It also connects HID devices
 * and briefly flashes one external LED device. DayTime_Condition asks CompareTime for the period
 * and writes the chosen color to RAM, peripherals, Fenrotor devices, the fan box and one MCU
 * family. It records what it applied in hwmColorNow, so that repeated non-initial calls act only
 * when the period changes. Connect_To_IT8297 fills DevsCount, cdevlist and MyReportLength for
 * later use. RandomExtLedDev shows a color on the first external device of a given division for
 * 100 ms and then turns it off.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using monocled;
using LedLib2.TalmeLin;
using LedLib2.ZalleRaLedDevice;
using LedLib2.GarleLixLedDevice;
using LedLib2.GBPeripheralsLedAPI;
using LedLib2.IT8297;
using LedLib2.IT8295;
using LedLib2.LED_V4;
using Norrano.Engine;
using Norrano.Engine.EasyTune;
using Norrano.Engine.EnvironmentControl;
using Norrano.ULightingEffects.Devices;
using Norrano.EnvironmentControl.Common;

using System.Management;
using Norrano.ULightingEffects;
using System.ServiceProcess;
using Microsoft.Win32;

namespace LedLib2
{
    public partial class LedObject
    {
        /// <summary>
        /// Returns false without touching any device when either daylight bound is still
        /// DateTime.MinValue, and returns true otherwise. With bInitColor true it writes the
        /// current period's color in static mode every time. With bInitColor false it writes only
        /// when hwmColorNow shows the other period was applied last, and then it uses transition
        /// effects. Calls made while the current period's color is already recorded change nothing
        /// and still return true.
        /// </summary>
        private bool DayTime_Condition(bool bInitColor) 
        {
            bool _bRet = true;

            // ToArgb yields a signed int packed as 0xAARRGGBB. The cast to uint suits the calls
            // taking uint, and the fan box and IT8297 calls cast it back to int.
            uint uNight = (uint)this.cNight.ToArgb();
            uint uDayLight = (uint)this.cDayLight.ToArgb();

            if (m_DayLight_Start == DateTime.MinValue || m_DayLight_End == DateTime.MinValue)
            {
                LogFile.wrLog("DayTime_Condition(), m_DayLight_Start or m_DayLight_End is not set, action abort.", false);
                return false;
            }

            int iTime = CompareTime();

            if (iTime == -1)
            {
                return false;
            }
            
            if (bInitColor)
            {
                if (iTime == 0)
                {
                    // RAM is synced on the calling thread first. The peripheral and
                    // Fenrotor/fan-box writes then run in two tasks whose results are discarded,
                    // so they may still be running while the MCU writes below happen, and after
                    // this method returns.
                    SyncRam(cNight);

                    Task.Factory.StartNew(() => {
                        // The null check runs inside the task, so it sees gb_led_periphs as it is
                        // when the task starts, not when the task was queued.
                        if (gb_led_periphs != null)
                        {
                            // The peripherals(keyboard, mouse) effect.
                            gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, uNight, -1, 0, true);
                        }
                    });

                    Task.Factory.StartNew(() => {
                        // The peripherals(keyboard, mouse) effect.
                        SyncFenrotorLDev(LedMode.StillMode, 0u, false);
                        // The first call puts the Fenrotor devices in still mode with color 0, and
                        // this call then carries the night color. The transition branches further
                        // down make only this second call.
                        SyncFenrotorLDev(LedMode.Unknown, uNight, false);

                        if (fanboxObj != null)
                        {
                            // The fan box.
                            fanboxObj.SetLedEffect(LMode_8297.Static, (int)uNight, -1, 7, true);
                        }
                    });

                        // Exactly one MCU family is written, in order of precedence: IT7236, then
                        // IT8295, then IT8297; if no flag is set, none is written. Each IT7236 MCU
                        // is started, set to still mode, given the color table and reloaded.
                        // lstMcu must hold at least one MCU when bUseIT7236 is set, because
                        // lstMcu[0] is read after the loop.
                        if (bUseIT7236)
                        {
                            for (int i = 0; i < lstMcu.Count; i++)
                            {
                                MCU _mcu = lstMcu[i];
                                _mcu.Start();
                                _mcu.Set_Mcu_StillMode();
                                _mcu.FillMCUColorTable(cNight, 0, false);
                                _mcu.ReloadSetting();
                            }
                            lstMcu[0].AllStart();

                            ChkWLedState();
                        }
                        else if (bUseIT8295)
                        {
                            this.mcu8295.SetLedMode(LMode_8295.Static, uNight, true, -1, true);
                        }
                        else if (bUseIT8297)
                        {
                            mcu8297.SetLedEffect(LMode_8297.Static, (int)uNight, -1, 7, -1, true);
                        }

                    // Zero marks night as applied, which the night branch below checks through
                    // hwmColorNow != 0.
                    hwmColorNow = 0;
                }
                else
                {
                    // Mirrors the night branch with cDayLight. Note that the peripheral call
                    // passes 10 in the slot where the night branch passes 0.
                    SyncRam(cDayLight);

                    Task.Factory.StartNew(() => {
                        if (gb_led_periphs != null)
                        {
                            // The peripherals(keyboard, mouse) effect.
                            gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, uDayLight, -1, 10, true);
                        }
                    });

                    Task.Factory.StartNew(() => {
                        // The peripherals(keyboard, mouse) effect.
                        SyncFenrotorLDev(LedMode.StillMode, 0u, false);
                        SyncFenrotorLDev(LedMode.Unknown, uDayLight, false);

                        if (fanboxObj != null)
                        {
                            // The fan box.
                            fanboxObj.SetLedEffect(LMode_8297.Static, (int)uDayLight, -1, 7, true);
                        }
                    });

                        if (bUseIT7236)
                        {
                            for (int i = 0; i < lstMcu.Count; i++)
                            {
                                MCU _mcu = lstMcu[i];
                                _mcu.Start();
                                _mcu.Set_Mcu_StillMode();
                                _mcu.FillMCUColorTable(cDayLight, 0, false);
                                _mcu.ReloadSetting();
                            }
                            lstMcu[0].AllStart();

                            ChkWLedState();
                        }
                        else if (bUseIT8295)
                        {
                            this.mcu8295.SetLedMode(LMode_8295.Static, uDayLight, true, -1, true);
                        }
                        else if (bUseIT8297)
                        {
                            mcu8297.SetLedEffect(LMode_8297.Static, 0xffffff, -1, 7, -1, true);
                        }

                    // Records the daylight ARGB value itself. The non-initial daylight branch
                    // tests for 0xffffffff, so if cDayLight is opaque white (ARGB 0xFFFFFFFF),
                    // later daylight calls do nothing. For any other color, for example
                    // 0xFF00FF00, the first non-initial daylight call re-applies it with a
                    // transition and stores 0xffffffff.
                    hwmColorNow = uDayLight;
                }
            }
            else
            {
                // Runs during daylight unless the daylight marker 0xffffffff is already stored.
                // For example, after night was applied hwmColorNow is 0, which differs from the
                // marker, so this branch runs.
                if (iTime == 1 && hwmColorNow != 0xffffffff)
                {
                    LogFile.wrLog("Match DayLight", false);
                    // The previously applied value becomes the start color of the IT7236 blend. If
                    // night was applied last, hwmColorNow is 0, so cNow is Color.FromArgb(0):
                    // alpha, red, green and blue all 0, not cNight.
                    Color cNow = Color.FromArgb((int)hwmColorNow);

                    // Unlike the initial branch, the Fenrotor call below skips the still-mode step
                    // and sends only the color.
                    SyncRam(cDayLight);

                    Task.Factory.StartNew(() => {
                        if (gb_led_periphs != null)
                        {
                            // The peripherals(keyboard, mouse) effect.
                            gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, uDayLight, -1, 10, true);
                        }
                    });

                    Task.Factory.StartNew(() => {
                        // The peripherals(keyboard, mouse) effect.
                        SyncFenrotorLDev(LedMode.Unknown, uDayLight, false);

                        if (fanboxObj != null)
                        {
                            // The fan box.
                            fanboxObj.SetLedEffect(LMode_8297.Static, (int)uDayLight, -1, 7, true);
                        }
                    });

                        if (bUseIT7236)
                        {
                            for (int i = 0; i < lstMcu.Count; i++)
                            {
                                MCU _mcu = lstMcu[i];
                                // Each IT7236 MCU gets a blend from the previously applied value
                                // to the daylight color in place of a still color table, and is
                                // then reloaded. AllStart on the first MCU follows the loop, as in
                                // the initial branches.
                                _mcu.Set_Mcu_HalfAutoMix2(cNow, cDayLight);
                                _mcu.ReloadSetting();
                            }
                            lstMcu[0].AllStart();

                            ChkWLedState();
                        }
                        else if (bUseIT8295)
                        {
                            // IT8295 gets a transition to the daylight color and then a static
                            // write of the same color, in that order.
                            this.mcu8295.SetLedMode(LMode_8295.Transition, uDayLight, true, -1, true);
                            this.mcu8295.SetLedMode(LMode_8295.Static, uDayLight, true, -1, true);
                        }
                        else if (bUseIT8297)
                        {
                            this.mcu8297.SetLedEffect(LMode_8297.Transition, 0xffffff, -1, 7, -1, true);
                        }

                    // Stores the daylight marker that the test above and the night branch below
                    // both read.
                    hwmColorNow = 0xffffffff;
                }
                else if (iTime == 0 && hwmColorNow != 0)
                {
                    // Runs at night unless zero, the night marker, is already stored. After a
                    // daylight transition hwmColorNow is 0xffffffff, so cNow becomes opaque white.
                    // After an initial daylight write it is the cDayLight ARGB value.
                    LogFile.wrLog("Now is night", false);
                    Color cNow = Color.FromArgb((int)hwmColorNow);

                    SyncRam(cNight);

                    Task.Factory.StartNew(() => {
                        if (gb_led_periphs != null)
                        {
                            // The peripherals(keyboard, mouse) effect.
                            gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, uNight, -1, 0, true);
                        }
                    });

                    Task.Factory.StartNew(() => {
                        // The peripherals(keyboard, mouse) effect.
                        SyncFenrotorLDev(LedMode.Unknown, uNight, false);

                        if (fanboxObj != null)
                        {
                            // The fan box.
                            fanboxObj.SetLedEffect(LMode_8297.Static, (int)uNight, -1, 7, true);
                        }
                    });

                        if (bUseIT7236)
                        {
                            for (int i = 0; i < lstMcu.Count; i++)
                            {
                                MCU _mcu = lstMcu[i];
                                // Blends each IT7236 MCU from the last applied value toward
                                // cNight, then reloads it.
                                _mcu.Set_Mcu_HalfAutoMix2(cNow, cNight);
                                _mcu.ReloadSetting();
                            }
                            lstMcu[0].AllStart();

                            ChkWLedState();
                        }
                        else if (bUseIT8295)
                        {
                            this.mcu8295.SetLedMode(LMode_8295.Transition, uNight, true, -1, true);
                            this.mcu8295.SetLedMode(LMode_8295.Static, uNight, true, -1, true);
                        }
                        else if (bUseIT8297)
                        {
                            this.mcu8297.SetLedEffect(LMode_8297.Transition, (int)uNight, -1, 7, -1, true);
                        }

                    // Restores the night marker, so further night calls skip this branch until
                    // daylight is applied again.
                    hwmColorNow = 0;
                }
            }

            // Every path that reaches this line returns true.
            return _bRet;
        }

        /// <summary>
        /// Returns 1 when the current time of day lies between the start and end times of day, both
        /// ends inclusive, and 0 otherwise; the dates are ignored. For example, with start 07:00
        /// and end 19:00: 12:30 gives 1, 19:00:00 gives 1, and 19:00:01 or 06:59 gives 0.
        /// </summary>
        private int CompareTime()
        {
            int relValue_tmS = 0, relValue_tmE = 0;

            DateTime dtNow = DateTime.Now;
            bool bTmS = false;
            bool bTmE = false;

            // TimeSpan.Compare returns -1, 0 or 1, so bTmS is set when now is at or after the
            // start time.
            relValue_tmS = TimeSpan.Compare(dtNow.TimeOfDay, this.m_DayLight_Start.TimeOfDay);
            if (relValue_tmS == 1 || relValue_tmS == 0)
            {
                bTmS = true;
            }

            // bTmE is set when now is at or before the end time. Both flags must hold to report
            // daylight.
            relValue_tmE = TimeSpan.Compare(dtNow.TimeOfDay, this.m_DayLight_End.TimeOfDay);
            if (relValue_tmE == -1 || relValue_tmE == 0)
            {
                bTmE = true;
            }

            if (bTmS)
            {
                if (bTmE)
                {
                    return 1; // daylight
                }
            }

            return 0; // night
        }

        ///<summary>
        ///Try to connect HID device, return device counts if successful.
        ///</summary>
        private bool Connect_To_IT8297()
        {
            // Stores the number of connected devices in DevsCount and writes per-device report
            // lengths into MyReportLength, which the log loop reads by index. MyReportLength must
            // therefore have at least DevsCount entries. A count of zero or below returns false
            // and leaves cdevlist untouched.
            DevsCount = InvkGHidApi.ConnectDevice(0x048D, 0x8297, 0xff89, 0xcc, MyReportLength);

            if (DevsCount > 0)
            {
                // The array is sized to the reported count before GetConnectedList fills it, using
                // the same first two arguments that were passed to ConnectDevice.
                cdevlist = new Connected_Devices[DevsCount];

                InvkGHidApi.GetConnectedList(0x048D, 0x8297, cdevlist);

                // Logs the feature, input and output report lengths of each device, for diagnosis
                // only. Nothing here changes the result.
                for (int i = 0; i < DevsCount; i++)
                {
                    LogFile.wrLog(string.Format("[msg_183]: Device:{0}, FeatureLength = {1}, InputReportByteLength = {2}, OutputReportByteLength = {3}",
                        i, MyReportLength[i].FeatureLength, MyReportLength[i].InputReportLength,
                        MyReportLength[i].OutputReportLength), false);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Scans lstExtLedDev for entries whose DivsNum equals iDiv. It lights the first match with
        /// _color, sleeps 100 ms on the calling thread, and then turns that device off. The return
        /// after the switch means at most one device is flashed per call, even when several entries
        /// share iDiv.
        /// </summary>
        private void RandomExtLedDev(int iDiv, Color _color)
        {
            foreach (ExtLedDevInfo _extLedDev in lstExtLedDev)
            {
                // Entries from other divisions are skipped before the switch, so they never reach
                // the return.
                if (iDiv != _extLedDev.DivsNum) continue;

                switch (_extLedDev.extLDev)
                {
                    #region [GB_VGACard]
                    case ExtLedDev.GB_VGACard:
                        // The VGA card is turned off by writing Color.Black, rather than by a
                        // separate off call.
                        this.vgaObj.SetVLedColor(-1, _color, true);
                        Thread.Sleep(100);
                        this.vgaObj.SetVLedColor(-1, Color.Black, true);
                        break;
                    #endregion
                    #region [GB_RAM]
                    case ExtLedDev.Kingston_RAM:
                    case ExtLedDev.Corsair_RAM:
                    case ExtLedDev.Apacer_RAM:
                    case ExtLedDev.Micron_RAM:
                    case ExtLedDev.DDR_USE_IT8295:
                    case ExtLedDev.Patriot_RAM:
                    case ExtLedDev.Ballistix_RAM:
                    case ExtLedDev.SELTEVIA_DDR_USE_IT8295:
                    case ExtLedDev.Corsair_RAM_V2:
                    case ExtLedDev.Galax_RAM:
                    case ExtLedDev.Ene_Tech:
                    case ExtLedDev.SELTEVIA_DDR_V2:
                        // The RAM object takes separate red, green and blue bytes, so the color is
                        // split out here. Writing 0, 0, 0 turns it off. All listed RAM kinds share
                        // the one ram_led_obj.
                        this.ram_led_obj.SetLEDEffect(_color.R, _color.G, _color.B, -1, -1, false);
                        Thread.Sleep(100);
                        this.ram_led_obj.SetLEDEffect(0, 0, 0, -1, -1, false);
                        break;
                    #endregion
                    #region [CpuCooler_XTC700]
                    case ExtLedDev.CpuCooler_XTC700:
                        // The gb_ldev_obj devices take the packed ARGB value as a uint, and a
                        // second write of 0 turns them off. The cases down to LED_PAD_P7 differ
                        // only in which GB_LED_Device member they pass.
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.XTC700_CpuCooler, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.XTC700_CpuCooler, 0);
                        break;
                    #endregion
                    #region [CpuCooler_ATC700]
                    case ExtLedDev.CpuCooler_ATC700:
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.ATC700_CpuCooler, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.ATC700_CpuCooler, 0);
                        break;
                    #endregion
                    #region [Case_XC300W]
                    case ExtLedDev.Case_XC300W:
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.XC300W_Case, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.XC300W_Case, 0);
                        break;
                    #endregion
                    #region [Case_XC700W]
                    case ExtLedDev.Case_XC700W:
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.XC700W_Case, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.XC700W_Case, 0);
                        break;
                    #endregion
                    #region [Keyboard_XK700]
                    case ExtLedDev.Keyboard_XK700:
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.XK700_Keyboard, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.XK700_Keyboard, 0);
                        break;
                    #endregion
                    #region [Mouse_XM300]
                    case ExtLedDev.Mouse_XM300:
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.XM300_Mouse, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.XM300_Mouse, 0);
                        break;
                    #endregion
                    #region [Headphone_XH300]
                    case ExtLedDev.Headphone_XH300:
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.XH300_Headphone, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.XH300_Headphone, 0);
                        break;
                    #endregion
                    #region [Headphone_SELTEVIA_H5]
                    case ExtLedDev.Headphone_SELTEVIA_H5:
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.SELTEVIA_H5_Headphone, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.SELTEVIA_H5_Headphone, 0);
                        break;
                    #endregion
                    #region [Keyboard_SELTEVIA_K7]
                    case ExtLedDev.Keyboard_SELTEVIA_K7:
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.SELTEVIA_K7_Keyboard, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.SELTEVIA_K7_Keyboard, 0);
                        break;
                    #endregion
                    #region [Mouse_SELTEVIA_M2]
                    case ExtLedDev.Mouse_SELTEVIA_M2:
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.SELTEVIA_M2_Mouse, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.SELTEVIA_M2_Mouse, 0);
                        break;
                    #endregion
                    #region [Mouse_SELTEVIA_M3]
                    case ExtLedDev.Mouse_SELTEVIA_M3:
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.SELTEVIA_M3_Mouse, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.SELTEVIA_M3_Mouse, 0);
                        break;
                    #endregion
                    #region [Case_AC300W]
                    case ExtLedDev.Case_AC300W:
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.AC300W_Case, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.AC300W_Case, 0);
                        break;
                    #endregion
                    #region [LedPad_P7]
                    case ExtLedDev.LedPad_P7:
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.LED_PAD_P7, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.gb_ldev_obj.SetLDevColor(GB_LED_Device.LED_PAD_P7, 0);
                        break;
                    #endregion
                    #region [FENROTOR_KM780]
                    case ExtLedDev.FENROTOR_KM780:
                        // Fenrotor devices get mode 0u before the color, so the color write
                        // applies under that mode. The off step writes color 0u without resetting
                        // the mode.
                        this.fenrotor_ldev_obj.SetLedMode(FenrotorDevice.Keyboard_KM780, 0u);
                        this.fenrotor_ldev_obj.SetLedColor(FenrotorDevice.Keyboard_KM780, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.fenrotor_ldev_obj.SetLedColor(FenrotorDevice.Keyboard_KM780, 0u);
                        break;
                    #endregion
                    #region [FENROTOR_MX780]
                    case ExtLedDev.FENROTOR_MX780:
                        this.fenrotor_ldev_obj.SetLedMode(FenrotorDevice.Mouse_MX780, 0u);
                        this.fenrotor_ldev_obj.SetLedColor(FenrotorDevice.Mouse_MX780, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.fenrotor_ldev_obj.SetLedColor(FenrotorDevice.Mouse_MX780, 0u);
                        break;
                    #endregion
                    // For GarleLix devices, the color is set in still mode per model, but the off
                    // step calls a method that takes no device argument. Keyboards use
                    // TurnOff_Keyboard and mice use TurnOff_Mouse.
                    case ExtLedDev.GarleLix_DEV_MKeys_L:
                        this.cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MKeys_L, CM_LED_Mode.Still, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.cm_ldev_obj.TurnOff_Keyboard();
                        break;
                    case ExtLedDev.GarleLix_DEV_MKeys_S:
                        this.cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MKeys_S, CM_LED_Mode.Still, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.cm_ldev_obj.TurnOff_Keyboard();
                        break;
                    case ExtLedDev.GarleLix_DEV_MKeys_L_White:
                        this.cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MKeys_L_White, CM_LED_Mode.Still, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.cm_ldev_obj.TurnOff_Keyboard();
                        break;
                    case ExtLedDev.GarleLix_DEV_MKeys_M_White:
                        this.cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MKeys_M_White, CM_LED_Mode.Still, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.cm_ldev_obj.TurnOff_Keyboard();
                        break;
                    case ExtLedDev.GarleLix_DEV_MMouse_L:
                        this.cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MMouse_L, CM_LED_Mode.Still, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.cm_ldev_obj.TurnOff_Mouse();
                        break;
                    case ExtLedDev.GarleLix_DEV_MMouse_S:
                        this.cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MMouse_S, CM_LED_Mode.Still, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.cm_ldev_obj.TurnOff_Mouse();
                        break;
                    case ExtLedDev.GarleLix_DEV_MKeys_M:
                        this.cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MKeys_M, CM_LED_Mode.Still, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.cm_ldev_obj.TurnOff_Keyboard();
                        break;
                    case ExtLedDev.GarleLix_DEV_MKeys_S_White:
                        this.cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MKeys_S_White, CM_LED_Mode.Still, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.cm_ldev_obj.TurnOff_Keyboard();
                        break;
                    case ExtLedDev.GarleLix_DEV_MM520:
                        this.cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MM520, CM_LED_Mode.Still, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.cm_ldev_obj.TurnOff_Mouse();
                        break;
                    case ExtLedDev.GarleLix_DEV_MM530:
                        this.cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MM530, CM_LED_Mode.Still, (uint)_color.ToArgb());
                        Thread.Sleep(100);
                        this.cm_ldev_obj.TurnOff_Mouse();
                        break;
                    // An unlisted device kind does nothing, yet it still counts as the match and
                    // ends the scan through the return below.
                    default:
                        break;
                }
                // Leaves the method after the first entry whose DivsNum matched, whether or not
                // its kind had a case.
                return;
            }
        }
    }
}
