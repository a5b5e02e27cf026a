/*
 * Pushes LED mode and colour settings out to attached peripherals and fan controllers, applies and
 * saves pin-header RGB calibration, and drives a CPU-load colour indicator. Each Sync method first
 * checks its own enable flag, a non-null device object and a connected check, then maps the shared
 * LedMode onto that device family's mode codes. cpuusageTimer_Tick reads a usage figure and picks
 * green, blue or red by band. On a band change it sends that colour to peripherals on background
 * tasks, while the onboard controller chosen by bUseIT7236, bUseIT8295 or bUseIT8297 is driven on
 * the calling thread. The calibration methods pick MCUs from lstMcu by position and apply a stored
 * pin-header record only when its address is non-zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace LedLib2
{
    public partial class LedObject
    {
        /// <summary>
        /// Sends a mode and colour to the Fenrotor keyboard and mouse when syncing is on and each
        /// device reports it can be controlled. In a known mode with bSetColor false, the colour
        /// comes from EasyState.DivColor instead of _clr. The keyboard always gets its colour
        /// through ToFenrotorColorFormat, which swaps red and blue. The mouse gets the value
        /// unchanged.
        /// </summary>
        private void SyncFenrotorLDev(LedMode lMode, uint _clr, bool bSetColor = false)
        {
            uint _mode = 0;

            // Returns without logging when Fenrotor syncing is off; the null and connection checks
            // below log before they return.
            if (!bSyncFenrotorLedDevs)
                return;

            if (fenrotor_ldev_obj == null)
            {
                LogFile.wrLog("[err_201]: fenrotor_ldev_obj is null", true);
                return;
            }

            if (!fenrotor_ldev_obj.FenrotorDevsConnected())
            {
                LogFile.wrLog("[msg_272]: No ZalleRa devices connected.",true);
                return;
            }

            // A known mode sets both mode and colour; LedMode.Unknown takes the else branch and
            // changes only the colour.
            if (lMode != LedMode.Unknown)
            {
                if (fenrotor_ldev_obj.KM780_CanControl)
                {
                    // Keyboard codes are Still 0, Breath 4 and Auto 9. Any other mode returns from
                    // the whole method here, so the mouse block below is not reached either.
                    switch (lMode)
                    {
                        case LedMode.StillMode:
                            _mode = 0;
                            break;
                        case LedMode.BreathMode:
                            _mode = 4;
                            break;
                        case LedMode.AutoMode:
                            _mode = 9;
                            break;
                        default:
                            return;
                    }

                    // The mode is written before the colour. With bSetColor false the stored
                    // division colour is converted, e.g. DivColor 0xFF112233 is sent as 0x332211.
                    fenrotor_ldev_obj.SetLedMode(LedLib2.ZalleRaLedDevice.FenrotorDevice.Keyboard_KM780, _mode);
                    if (bSetColor)
                        fenrotor_ldev_obj.SetLedColor(LedLib2.ZalleRaLedDevice.FenrotorDevice.Keyboard_KM780, ToFenrotorColorFormat(_clr));
                    else
                        fenrotor_ldev_obj.SetLedColor(LedLib2.ZalleRaLedDevice.FenrotorDevice.Keyboard_KM780, ToFenrotorColorFormat((uint)EasyState.DivColor.ToArgb()));
                }

                // Checked separately from the keyboard, so the mouse is still updated when the
                // keyboard cannot be controlled.
                if (fenrotor_ldev_obj.MX780_CanControl)
                {
                    // Mouse codes differ from the keyboard's: Still 0, Breath 2. AutoMode has no
                    // mouse code and returns here, after the keyboard has already been set.
                    switch (lMode)
                    {
                        case LedMode.StillMode:
                            _mode = 0;
                            break;
                        case LedMode.BreathMode:
                            _mode = 2;
                            break;
                        default:
                            return;
                    }

                    fenrotor_ldev_obj.SetLedMode(LedLib2.ZalleRaLedDevice.FenrotorDevice.Mouse_MX780, _mode);
                    if (bSetColor)
                        fenrotor_ldev_obj.SetLedColor(LedLib2.ZalleRaLedDevice.FenrotorDevice.Mouse_MX780, _clr);
                    else
                        fenrotor_ldev_obj.SetLedColor(LedLib2.ZalleRaLedDevice.FenrotorDevice.Mouse_MX780, (uint)EasyState.DivColor.ToArgb());
                }
            }
            else
            {
                // This colour-only path is the one the CPU-load indicator uses, since it passes
                // LedMode.Unknown.
                if (fenrotor_ldev_obj.KM780_CanControl)
                {
                    fenrotor_ldev_obj.SetLedColor(LedLib2.ZalleRaLedDevice.FenrotorDevice.Keyboard_KM780, ToFenrotorColorFormat(_clr));
                }

                if (fenrotor_ldev_obj.MX780_CanControl)
                {
                    fenrotor_ldev_obj.SetLedColor(LedLib2.ZalleRaLedDevice.FenrotorDevice.Mouse_MX780, _clr);
                }
            }
        }

        /// <summary>
        /// Mirrors a mode and colour to every GarleLix device that reports it can be
        /// controlled. Still and AutoMode map to Still and Cycle. Any other known mode leaves every
        /// device unchanged. LedMode.Unknown sends only the colour.
        /// </summary>
        private void SyncGarleLixLDev(LedMode lMode, uint _clr)
        {
            // Only a starting value: a known mode other than Still or Auto returns before it is
            // used.
            GarleLixLedDevice.CM_LED_Mode cm_Mode = GarleLixLedDevice.CM_LED_Mode.Still;

            if (!bSyncCMLedDevs)
                return;

            if (cm_ldev_obj == null)
            {
                LogFile.wrLog("[err_206]: cm_ldev_obj is null", true);
                return;
            }

            if (!cm_ldev_obj.CmDevsConnected())
            {
                LogFile.wrLog("[msg_203]: No Cool Master devices connected.", true);
                return;
            }

            if (lMode != LedMode.Unknown)
            {
                switch (lMode)
                {
                    case LedMode.StillMode:
                        cm_Mode = LedLib2.GarleLixLedDevice.CM_LED_Mode.Still;
                        break;
                    case LedMode.AutoMode:
                        cm_Mode = LedLib2.GarleLixLedDevice.CM_LED_Mode.Cycle;
                        break;
                    default:
                        return;
                }

                // Each model is checked on its own, so any subset of the ten device types can be
                // driven in one call, all with the same mode and colour.
                if (cm_ldev_obj.DEV_MKeys_L_CanControl)
                {
                    cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_L, cm_Mode, _clr);
                }

                if (cm_ldev_obj.DEV_MKeys_S_CanControl)
                {
                    cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_S, cm_Mode, _clr);
                }

                if (cm_ldev_obj.DEV_MKeys_L_White_CanControl)
                {
                    cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_L_White, cm_Mode, _clr);
                }

                if (cm_ldev_obj.DEV_MKeys_M_White_CanControl)
                {
                    cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_M_White, cm_Mode, _clr);
                }

                if (cm_ldev_obj.DEV_MMouse_L_CanControl)
                {
                    cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MMouse_L, cm_Mode, _clr);
                }

                if (cm_ldev_obj.DEV_MMouse_S_CanControl)
                {
                    cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MMouse_S, cm_Mode, _clr);
                }

                if (cm_ldev_obj.DEV_MKeys_M_CanControl)
                {
                    cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_M, cm_Mode, _clr);
                }

                if (cm_ldev_obj.DEV_MKeys_S_White_CanControl)
                {
                    cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_S_White, cm_Mode, _clr);
                }

                if (cm_ldev_obj.DEV_MMouse_520_CanControl)
                {
                    cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MM520, cm_Mode, _clr);
                }

                if (cm_ldev_obj.DEV_MMouse_530_CanControl)
                {
                    cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MM530, cm_Mode, _clr);
                }
            }
            else
            {
                // The colour-only path reaches the same ten models in the same order, calling
                // SetLedColor instead of SetLedMode.
                if (cm_ldev_obj.DEV_MKeys_L_CanControl)
                {
                    cm_ldev_obj.SetLedColor(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_L, _clr);
                }

                if (cm_ldev_obj.DEV_MKeys_S_CanControl)
                {
                    cm_ldev_obj.SetLedColor(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_S, _clr);
                }

                if (cm_ldev_obj.DEV_MKeys_L_White_CanControl)
                {
                    cm_ldev_obj.SetLedColor(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_L_White, _clr);
                }

                if (cm_ldev_obj.DEV_MKeys_M_White_CanControl)
                {
                    cm_ldev_obj.SetLedColor(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_M_White, _clr);
                }

                if (cm_ldev_obj.DEV_MMouse_L_CanControl)
                {
                    cm_ldev_obj.SetLedColor(GarleLixLedDevice.CM_LED_Device.DEV_MMouse_L, _clr);
                }

                if (cm_ldev_obj.DEV_MMouse_S_CanControl)
                {
                    cm_ldev_obj.SetLedColor(GarleLixLedDevice.CM_LED_Device.DEV_MMouse_S, _clr);
                }

                if (cm_ldev_obj.DEV_MKeys_M_CanControl)
                {
                    cm_ldev_obj.SetLedColor(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_M, _clr);
                }

                if (cm_ldev_obj.DEV_MKeys_S_White_CanControl)
                {
                    cm_ldev_obj.SetLedColor(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_S_White, _clr);
                }

                if (cm_ldev_obj.DEV_MMouse_520_CanControl)
                {
                    cm_ldev_obj.SetLedColor(GarleLixLedDevice.CM_LED_Device.DEV_MM520, _clr);
                }

                if (cm_ldev_obj.DEV_MMouse_530_CanControl)
                {
                    cm_ldev_obj.SetLedColor(GarleLixLedDevice.CM_LED_Device.DEV_MM530, _clr);
                }
            }
        }

        /// <summary>
        /// Sends a mode, and optionally a colour, to the two BrinoNo devices DEV_M04 and DEV_K08.
        /// Still maps to Still and Breath to Pulse. Any other known mode returns without sending
        /// anything. LedMode.Unknown sends _color with CR_LED_Mode.Unknown and the colour flag set.
        /// </summary>
        private void SyncCreativeLDev(LedMode lMode, uint _color, bool bSetColor = false)
        {
            BrinoNo.CR_LED_Mode cr_Mode = BrinoNo.CR_LED_Mode.Still;

            if (!bSyncCRLedDevs)
                return;

            if (cr_ldev_obj == null)
            {
                LogFile.wrLog("[warning_202]: cr_ldev_obj is null", true);
                return;
            }

            if (!cr_ldev_obj.CRDevsConnected())
            {
                LogFile.wrLog("[warning_572]: cr_ldev_obj is null", true);
                return;
            }

            if (lMode != LedMode.Unknown)
            {
                switch (lMode)
                {
                    case LedMode.StillMode:
                        cr_Mode = BrinoNo.CR_LED_Mode.Still;
                        break;
                    case LedMode.BreathMode:
                        cr_Mode = BrinoNo.CR_LED_Mode.Pulse;
                        break;
                    default:
                        return;
                }

                // With bSetColor true both devices get _color and a true flag. With it false the
                // colour argument is 0 and the flag false, so _color is not passed on. Both
                // devices receive identical arguments, including the same 2000 value.
                if (bSetColor)
                {
                    cr_ldev_obj.SetLedMode(BrinoNo.CR_LED_Device.DEV_M04, cr_Mode, _color, true, 2000);
                    cr_ldev_obj.SetLedMode(BrinoNo.CR_LED_Device.DEV_K08, cr_Mode, _color, true, 2000);
                }
                else
                {
                    cr_ldev_obj.SetLedMode(BrinoNo.CR_LED_Device.DEV_M04, cr_Mode, 0, false, 2000);
                    cr_ldev_obj.SetLedMode(BrinoNo.CR_LED_Device.DEV_K08, cr_Mode, 0, false, 2000);
                }
            }
            else
            {
                cr_ldev_obj.SetLedMode(BrinoNo.CR_LED_Device.DEV_M04, BrinoNo.CR_LED_Mode.Unknown, _color, true, 2000);
                cr_ldev_obj.SetLedMode(BrinoNo.CR_LED_Device.DEV_K08, BrinoNo.CR_LED_Mode.Unknown, _color, true, 2000);
            }
        }

        /// <summary>
        /// Re-applies a colour in Still mode to both BrinoNo devices, whatever their current mode,
        /// after the same enable, null and connection checks as SyncCreativeLDev.
        /// </summary>
        private void PollingCreativeLDev(uint _color)
        {
            if (!bSyncCRLedDevs)
                return;

            if (cr_ldev_obj == null)
            {
                LogFile.wrLog("[warning_232]: cr_ldev_obj is null", true);
                return;
            }

            if (!cr_ldev_obj.CRDevsConnected())
            {
                LogFile.wrLog("[warning_577]: cr_ldev_obj is null", true);
                return;
            }

            cr_ldev_obj.SetLedMode(BrinoNo.CR_LED_Device.DEV_M04, BrinoNo.CR_LED_Mode.Still, _color, true, 2000);
            cr_ldev_obj.SetLedMode(BrinoNo.CR_LED_Device.DEV_K08, BrinoNo.CR_LED_Mode.Still, _color, true, 2000);
        }

        /// <summary>
        /// Rearranges a 0xAARRGGBB value into 0x00BBGGRR: red moves to the low byte, blue to the
        /// third byte, green stays put and the top byte is dropped. Example: 0xFF112233 gives red
        /// 0x11, green 0x2200 and blue 0x330000, which sum to 0x332211. The three parts never
        /// overlap, so the additions act as a bitwise OR.
        /// </summary>
        private uint ToFenrotorColorFormat(uint _c)
        {
            uint n_clr = 0;
            uint iRed = 0;
            uint iGreen = 0;
            uint iBlue = 0;

            iRed = _c & 0xFF0000;
            iRed >>= 16;
            iGreen = _c & 0xFF00;
            iBlue = _c & 0xFF;
            iBlue <<= 16;

            n_clr = iGreen;
            n_clr += iBlue;
            n_clr += iRed;

            return n_clr;
        }

        /// <summary>
        /// Writes the saved default calibration back for one pin header. With two headers, both sit
        /// on lstMcu[4]; iDivi 0 picks division 0 and any other value picks division 1. With one
        /// header, division 1 on lstMcu[0] is used whatever iDivi is. A record whose phMcuAddr is 0
        /// is skipped, other header counts do nothing, and the result is always 0.
        /// </summary>
        private uint RestorePinHeaderDefault(int iDivi)
        {
            uint ret = 0;

            if (NumOfPH == 2)
            {
                // lstMcu needs at least five entries whenever NumOfPH is 2; otherwise this index
                // throws.
                LED_V4.MCU lMcu = lstMcu[4];

                if (iDivi == 0)
                {
                    if (defPH_58_D0.phMcuAddr != 0)
                    {
                        lMcu.RGB_Calibration(0, defPH_58_D0);
                    }
                }
                else
                {
                    if (defPH_58_D1.phMcuAddr != 0)
                    {
                        lMcu.RGB_Calibration(1, defPH_58_D1);
                    }
                }
            }
            else if (NumOfPH == 1)
            {
                if (defPH_50_D1.phMcuAddr != 0)
                {
                    LED_V4.MCU lMcu = lstMcu[0];
                    lMcu.RGB_Calibration
                       (1, defPH_50_D1);
                }
            }

            return ret;
        }

        /// <summary>
        /// Applies the current pinHeader_* records, the counterparts of the defaults
        /// RestorePinHeaderDefault uses. With two headers, both divisions of lstMcu[4] are set,
        /// each only if its address is non-zero. With one header, only division 1 of lstMcu[0] is
        /// set. Returns 0 on every path.
        /// </summary>
        private uint RGB_Calibration()
        {
            uint Ret = 0;

            if (NumOfPH == 2)
            {
                LED_V4.MCU lMcu = lstMcu[4];

                if (pinHeader_58_D0.phMcuAddr != 0)
                {
                    lMcu.RGB_Calibration(0, pinHeader_58_D0);
                }

                if (pinHeader_58_D1.phMcuAddr != 0)
                {
                    lMcu.RGB_Calibration(1, pinHeader_58_D1);
                }
            }
            else if (NumOfPH == 1)
            {
                if (pinHeader_50_D1.phMcuAddr != 0)
                {
                    LED_V4.MCU lMcu = lstMcu[0];
                    lMcu.RGB_Calibration
                        (1, pinHeader_50_D1);
                }
            }

            return Ret;
        }

        /// <summary>
        /// Applies calibration only when ReadCalData returns 0; a non-zero code is returned as it
        /// is and nothing is applied. Example: ReadCalData returning 5 gives 5, while returning 0
        /// gives RGB_Calibration's 0.
        /// </summary>
        private uint RGB_Calibration_Task()
        {
            uint ret = 0;

            ret = ReadCalData();

            if (ret == 0)
            {
                ret = RGB_Calibration();
            }

            return ret;
        }

        /// <summary>
        /// Stores one pin header's calibration under HKLM as the string value PH_1 (division 0) or
        /// PH_2 (any other division). ph_W is set to 1 or 0 from bSeeWhite before formatting.
        /// Returns 0 on success, or ERROR_INVALID_OPERATION when the key is missing or when opening
        /// or writing throws.
        /// </summary>
        private uint SaveCalibrationResult(LED_V4.PinHeader _ph, bool bSeeWhite)
        {
            uint Ret = 0;
            string regVal = "";
            Microsoft.Win32.RegistryKey rgKey = Microsoft.Win32.Registry.LocalMachine;
            string reg_path = @"SOFTWARE\NORRANO\AppCenter\ApInfo\RGBFusion";

            if (bSeeWhite)
            {
                _ph.ph_W = 1;
            }
            else
            {
                _ph.ph_W = 0;
            }

            // The address is written in hex and the rest in decimal, joined by underscores.
            // Example: address 0xAB, division 1, R 255, G 128, B 0 with white on gives
            // "AB_1_255_128_0_1".
            regVal = string.Format("{0:X}_{1}_{2}_{3}_{4}_{5}",
                _ph.phMcuAddr, _ph.phDivision, _ph.ph_R, _ph.ph_G, _ph.ph_B, _ph.ph_W);

            try
            {
                // Opening for write needs write access to HKLM. A denied or failing open ends in
                // the catch below, while a missing key returns null.
                rgKey = rgKey.OpenSubKey(reg_path, true);
                if (rgKey != null)
                {
                    if (_ph.phDivision == 0)
                    {
                        rgKey.SetValue("PH_1", regVal);
                    }
                    else
                    {
                        rgKey.SetValue("PH_2", regVal);
                    }
                }
                else
                {
                    Ret = ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception ex)
            {
                Ret = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex244]: SaveCalibrationResult(), " + ex.Message, true);
            }

            return Ret;
        }

        /// <summary>
        /// Each tick maps a CPU usage percentage to one of three colours and drives every LED
        /// target to it, but only when the band changes. A reading of 20 or less, including 0 and
        /// negatives, gives green; 21 to 40 gives blue; above 40 gives red. For example, 35 gives
        /// blue. hwmColorNow holds the colour last shown; it both detects a change and is the start
        /// colour of the onboard transition.
        /// </summary>
        private void cpuusageTimer_Tick(object sender, EventArgs e)
        {
            int result = 0;

            result = condiObj.iCpuUsage;

            //##### test case condition start ######
            object v = new object();
            // A non-zero TestCondition registry value replaces the measured usage, so a band can
            // be forced; 0 or a value that cannot be converted keeps the real reading.
            GetRegVal("TestCondition", ref v);
            int iTestCond = 0;

            try
            {
                // A failed conversion is logged and leaves iTestCond at 0.
                iTestCond = Convert.ToInt32(v);
            }
            catch (Exception x)
            {
                LogFile.wrLog("[ex695]: AdvancedSetMode(), " + x.Message, true);
            }

            if (iTestCond != 0)
            {
                result = iTestCond;
            }


            LogFile.wrLog(string.Format("CPU Usage = {0} %", result), false);

            if (result <= 20)
            {
                // While the colour is unchanged no device is touched, so repeated ticks in the
                // same band cost only the log line.
                if (hwmColorNow != sGreen)
                {
                    LogFile.wrLog("Will change to green", false);
                    // cn is the colour being left and cs the target; both feed the IT7236 blend
                    // below. SyncRam runs first, on this thread.
                    Color cn = Color.FromArgb((int)hwmColorNow);
                    Color cs = Color.FromArgb((int)sGreen);
                    SyncRam(cs);

                    // The peripheral update and the Fenrotor and fan-box updates run as tasks that
                    // are not awaited. They may finish after this tick returns or overlap with the
                    // next tick.
                    Task.Factory.StartNew(() =>
                    {
                        if (gb_led_periphs != null)
                            gb_led_periphs.
                                SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, sGreen, -1, 10, true);
                    });

                    Task.Factory.StartNew(() =>
                    {
                        // LedMode.Unknown sends SyncFenrotorLDev down its colour-only path.
                        SyncFenrotorLDev(LedMode.Unknown, sGreen);

                        if (fanboxObj != null)
                            fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, (int)sGreen);
                    });

                    // Only one onboard controller type is driven, checked in the order IT7236,
                    // IT8295, IT8297.
                    if (bUseIT7236)
                    {
                        // Every MCU gets a half-auto blend from the old colour to the new one and
                        // is reloaded. lstMcu[0].AllStart then starts them together, so the list
                        // must not be empty here.
                        for (int i = 0; i < lstMcu.Count; i++)
                        {
                            LED_V4.MCU lMcu = lstMcu[i];
                            lMcu.Set_Mcu_HalfAutoMix2(cn, cs, 1);
                            lMcu.ReloadSetting();
                        }

                        lstMcu[0].AllStart();
                        ChkWLedState();
                    }
                    else if(bUseIT8295)
                    {
                        // The 8295 is given a transition to the colour, then a static setting of
                        // the same colour.
                        mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Transition, sGreen);
                        mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, sGreen);
                    }
                    else if (bUseIT8297)
                    {
                        mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Transition, (int)sGreen);
                    }


                    // Recorded after every send has been started, so the next tick in this band
                    // does nothing.
                    hwmColorNow = sGreen;
                }
            }
            else if (result > 20 && result <= 40)
            {
                // Same sequence as the green band, with sBlue in place of sGreen.
                if (hwmColorNow != sBlue)
                {
                    LogFile.wrLog("Will change to blue", false);
                    Color cn = Color.FromArgb((int)hwmColorNow);
                    Color cs = Color.FromArgb((int)sBlue);
                    SyncRam(cs);

                    Task.Factory.StartNew(() =>
                    {
                        if (gb_led_periphs != null)
                            gb_led_periphs.
                                SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, sBlue, -1, 10, true);
                    });

                    Task.Factory.StartNew(() =>
                    {
                        SyncFenrotorLDev(LedMode.Unknown, sBlue);

                        if (fanboxObj != null)
                            fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, (int)sBlue);
                    });

                    if (bUseIT7236)
                    {

                        for (int i = 0; i < lstMcu.Count; i++)
                        {
                            LED_V4.MCU lMcu = lstMcu[i];
                            lMcu.Set_Mcu_HalfAutoMix2(cn, cs, 1);
                            lMcu.ReloadSetting();
                        }

                        lstMcu[0].AllStart();
                        ChkWLedState();
                    }
                    else if (bUseIT8295)
                    {
                        mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Transition, sBlue);
                        mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, sBlue);
                    }
                    else if (bUseIT8297)
                    {
                        mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Transition, (int)sBlue);
                    }

                    hwmColorNow = sBlue;
                }
            }
            else if (result > 40)
            {
                // Same sequence again, with sRed. It is reached for any reading above 40,
                // including test values above 100.
                if (hwmColorNow != sRed)
                {
                    LogFile.wrLog("Will change to red", false);
                    Color cn = Color.FromArgb((int)hwmColorNow);
                    Color cs = Color.FromArgb((int)sRed);
                    SyncRam(cs);

                    Task.Factory.StartNew(() =>
                    {
                        if (gb_led_periphs != null)
                            gb_led_periphs.
                                SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, sRed, -1, 10, true);
                    });

                    Task.Factory.StartNew(() =>
                    {
                        SyncFenrotorLDev(LedMode.Unknown, sRed);

                        if (fanboxObj != null)
                            fanboxObj.SetLedEffect(LedLib2.IT8297.LMode_8297.Static, (int)sRed);
                    });

                    if (bUseIT7236)
                    {
                        for (int i = 0; i < lstMcu.Count; i++)
                        {
                            LED_V4.MCU lMcu = lstMcu[i];
                            lMcu.Set_Mcu_HalfAutoMix2(cn, cs, 1);
                            lMcu.ReloadSetting();
                        }

                        lstMcu[0].AllStart();
                        ChkWLedState();
                    }
                    else if(bUseIT8295)
                    {
                        mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Transition, sRed);
                        mcu8295.SetLedMode(LedLib2.IT8295.LMode_8295.Static, sRed);
                    }
                    else if (bUseIT8297)
                    {
                        mcu8297.SetLedEffect(LedLib2.IT8297.LMode_8297.Transition, (int)sRed);
                    }

                    hwmColorNow = sRed;
                }
            }

            // Cleared on every tick, whichever band was chosen and whether or not the colour
            // changed.
            if (bSetHalfAuto)
                bSetHalfAuto = false;
        }
    }
}
