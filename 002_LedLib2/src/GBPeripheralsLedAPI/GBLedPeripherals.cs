/*
 * Drives the LED lighting of graphics cards, keyboards, mice and other peripherals through a
 * native LED library. Initial reads the library version and initializes the library, which fills
 * devList. UpdateConnectionState turns those ids into the *_CanCtrl flags, and Initial then
 * registers a state-change callback that repeats the scan and raises LPeriphsConntNotify. Simple
 * setters mostly edit the shared curSetting or kcfg and send it at once, either to every device
 * (nSync 1) or saved to one device (nSync 0). The N20, ATC800, AIO and 208TIXEB Advanced*Mode
 * methods only stage their configs, so each must be followed by its matching Apply method.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

using LedLib2.LED_V4;
using LedLib2.IT8295;

namespace LedLib2.GBPeripheralsLedAPI
{
    /// <summary>
    /// One instance holds the detected-device flags and every staged LED configuration. The Set,
    /// Advanced and Apply methods all read and write this shared state without locks, so each call
    /// sees whatever earlier calls left in curSetting, kcfg and the staged configs.
    /// </summary>
    public class GBLedPeripherals
    {
        //Error codes
        public const UInt32 ERROR_SUCCESS = 0x00000000;
        /// <summary>
        /// Returned by GetRegVal when the registry key cannot be opened or reading it throws;
        /// ERROR_SUCCESS is the matching success value.
        /// </summary>
        public const UInt32 ERROR_INVALID_OPERATION = 4317;

        /// <summary>
        /// Raised from DeviceStateChangeCallbackFunc after the device list and CanCtrl flags have
        /// been rebuilt. It carries the state and device id that the native callback passed in.
        /// </summary>
        public event EventHandler<GbLPeriphsConntNotifydEventArgs> LPeriphsConntNotify;
        /// <summary>
        /// Filled by Initial through GvLedGetVersion and stays 0.0 until then; after a successful
        /// read Initial overwrites MajorVer with 1.
        /// </summary>
        public GVLEDSDK_VER GvLedSdk_Ver = new GVLEDSDK_VER(0, 0);
        /// <summary>
        /// Device count reported by the native library. Initial, Rescan and the state-change
        /// callback refresh it, and UpdateConnectionState uses it to know how many recognised ids
        /// to expect.
        /// </summary>
        private int iDevCount;
        /// <summary>
        /// Fixed 50-slot buffer that the native calls fill with device ids. UpdateConnectionState
        /// walks its slots until it has counted iDevCount recognised ids.
        /// </summary>
        private int[] devList = new int[50];
        /// <summary>
        /// Firmware version of the graphics card. It is read only when IsNewVga is true during a
        /// scan, and -1 means it has not been read.
        /// </summary>
        private int vga_fw_major = -1, vga_fw_minor = -1;
        private int last_speed_val = -1;
        /// <summary>
        /// Last name returned by GetGraphicsName. It keeps its previous value when the native query
        /// fails, so it reads "Unknown" until the first success.
        /// </summary>
        private string graphics_name = "Unknown";

        public int LDevsCount
        {
            get { return iDevCount; }
        }

        public int VGA_FW_MAJOR_VER { get { return vga_fw_major; } }
        public int VGA_FW_MINRO_VER { get { return vga_fw_minor; } }

        /// <summary>
        /// The constructor sets this to true, so setters are not blocked before Initial runs.
        /// Initial sets it to false on any failure. From then on every setter returns
        /// GV_LED_API_FAIL, and the call_ wrappers return 1.
        /// </summary>
        public bool bInitSucc { get; private set; }
        public bool bVGA_CanCtrl { get; private set; }
        public bool bXK700_CanCtrl { get; private set; }

        public bool bK7_104K_CanCtrl { get; private set; }
        public bool bK7_105K_CanCtrl { get; private set; }
        public bool bK7_106K_CanCtrl { get; private set; }
        public bool bK7_109K_CanCtrl { get; private set; }
        public bool bK9_104K_CanCtrl { get; private set; }
        public bool bK9_105K_CanCtrl { get; private set; }
        public bool bXM300_CanCtrl { get; private set; }

        public bool bM2_CanCtrl { get; private set; }
        public bool bM3_CanCtrl { get; private set; }
        public bool bM4_CanCtrl { get; private set; }
        public bool bM5_CanCtrl { get; private set; }
        public bool b1070IXEB_CanCtrl { get; private set; }
        public bool b1080IXEB_CanCtrl { get; private set; }
        public bool bXH300_CanCtrl { get; private set; }
        public bool bH5_CanCtrl { get; private set; }
        public bool bAC300W_CanCtrl { get; private set; }
        public bool bXC300W_CanCtrl { get; private set; }
        public bool bXC700W_CanCtrl { get; private set; }
        public bool bAC300W_LITE_CanCtrl { get; private set; }
        public bool bATC700_CanCtrl { get; private set; }
        public bool bATC800_CanCtrl { get; private set; }
        public bool bXTC700_CanCtrl { get; private set; }
        public bool bLEDPAD_CanCtrl { get; private set; }
        public bool bGamingBox_CanCtrl { get; private set; }
        public bool bAIO_CanCtrl { get; private set; }
        public bool b208TIXEB_CanCtrl { get; private set; }

        public bool bVGA_N20_FAN_CanCtrl { get; private set; }
        public bool bVGA_N20_WO_CanCtrl { get; private set; }
        public bool bVGA_N20_WC_CanCtrl { get; private set; }
        public bool bVGA_NVLINK_CanCtrl { get; private set; }

        /// <summary>
        /// UpdateConnectionState sets this when it finds an N20-family card and never clears it.
        /// DarkOff reads it to decide whether to build the all-black N20 config.
        /// </summary>
        public bool bIsN20Vga { get; private set; }

        public string GraphicsName
        {
            // Each read calls the native model-name query, so reading this in a loop queries the
            // library every time. On failure it returns the previously stored name.
            get { GetGraphicsName(); return graphics_name; }
        }
        /// <summary>
        /// Holds the last graphics-card id seen by UpdateConnectionState. It chooses the zone
        /// mapping in AdvancedSetN20Mode and is the target of N20Vga_Apply. It stays DEVICE_UNKNOWN
        /// until a card is found.
        /// </summary>
        public GB_LED_PERIPHERALS GraphicsType { get; private set; }
        /// <summary>
        /// Set by the caller, not by the scan. AdvancedSetKBMode and AdvancedKBApply send kcfg to
        /// this id, so it must name the attached keyboard before those calls.
        /// </summary>
        public GB_LED_PERIPHERALS KeyboardType { get; set; }

        /// <summary>
        /// Only resets flags and device types. No native call happens until Initial, so a fresh
        /// instance knows of no devices.
        /// </summary>
        public GBLedPeripherals()
        {
            bInitSucc = true;
            bVGA_CanCtrl = false;
            bXK700_CanCtrl = false;
            bK7_104K_CanCtrl = false;
            bK7_105K_CanCtrl = false;
            bK7_106K_CanCtrl = false;
            bK7_109K_CanCtrl = false;
            bK9_104K_CanCtrl = false;
            bK9_105K_CanCtrl = false;
            bXM300_CanCtrl = false;
            bM2_CanCtrl = false;
            bM3_CanCtrl = false;
            bM5_CanCtrl = false;
            b1070IXEB_CanCtrl = false;
            b1080IXEB_CanCtrl = false;
            bXH300_CanCtrl = false;
            bH5_CanCtrl = false;
            bAC300W_CanCtrl = false;
            bXC300W_CanCtrl = false;
            bXC700W_CanCtrl = false;
            bATC700_CanCtrl = false;
            bXTC700_CanCtrl = false;
            bLEDPAD_CanCtrl = false;
            b208TIXEB_CanCtrl = false;
            bVGA_N20_FAN_CanCtrl = false;
            bVGA_N20_WC_CanCtrl = false;
            bVGA_N20_WO_CanCtrl = false;
            bVGA_NVLINK_CanCtrl = false;
            bAC300W_LITE_CanCtrl = false;
            bATC800_CanCtrl = false;
            bAIO_CanCtrl = false;
            bIsN20Vga = false;
            GraphicsType = GB_LED_PERIPHERALS.DEVICE_UNKNOWN;
            KeyboardType = GB_LED_PERIPHERALS.DEVICE_UNKNOWN;
        }

        /// <summary>
        /// The order of steps matters. The version query must succeed before GvLedInitial, and
        /// UpdateConnectionState builds the flags before the change callback is registered. Returns
        /// the final bInitSucc.
        /// </summary>
        public bool Initial()
        {
            GVLED_RESULT eRet = GVLED_RESULT.GV_LED_API_OK;

            try
            {
                // Passes the version fields by reference so the library writes them straight into
                // GvLedSdk_Ver.
                int ret = InvkGvLedApi.GvLedGetVersion(ref GvLedSdk_Ver.MajorVer, ref GvLedSdk_Ver.MinroVer); 
                eRet = (GVLED_RESULT)ret;
                if (eRet == GVLED_RESULT.GV_LED_API_OK)
                {
                    // MajorVer is replaced with 1 here, so the version test below passes whenever
                    // GvLedGetVersion returned OK.
                    GvLedSdk_Ver.MajorVer = 1;
                    if (GvLedSdk_Ver.MajorVer >= 1)
                    {
                        // Fills iDevCount and devList in one call; a non-OK result marks
                        // initialization as failed.
                        eRet = (GVLED_RESULT)InvkGvLedApi.GvLedInitial(ref iDevCount, devList, 0);

                        LogFile.wrLog(string.Format("[msg_325]: GBLedPeripherals.iDevCount = {0}", iDevCount));

                        if (eRet == GVLED_RESULT.GV_LED_API_OK)
                        {
                            // Logs each id as four hex digits; for example, id 18 is written as
                            // 0x0012.
                            for (int i = 0; i < iDevCount; i++)
                                LogFile.wrLog(string.Format("[msg_323]: devList[{0}] = 0x{1}", i, devList[i].ToString("X4")));


                            // The flags are built from the first scan before the callback is
                            // registered, so later notifications only refresh them.
                            UpdateConnectionState();
                            CallBackFunc = new GvDeviceStateChanged(DeviceStateChangeCallbackFunc);
                            GvLedSetDeviceStateChangeCallbackFunc(CallBackFunc);
                        }
                        else
                        {
                            bInitSucc = false;
                        }

                    }
                    else
                    {
                        bInitSucc = false;
                    }
                }
                else
                {
                    bInitSucc = false;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, such as the native DLL failing to load, is logged and turns into
                // a false return instead of propagating.
                LogFile.wrLog("[ex947]: GBLedPeripherals.Initial(), " + ex.Message, true);
                bInitSucc = false;
            }
            return bInitSucc;
        }

        /// <summary>
        /// True for any GraphicsType whose numeric value lies from DEVICE_VGA_N20_FAN to
        /// DEVICE_VGA_N20_WC inclusive, plus DEVICE_VGA_N20_FAN_NO_BK and DEVICE_VGA_N166.
        /// Reordering GB_LED_PERIPHERALS changes which cards qualify.
        /// </summary>
        public bool IsNewVga()
        {

            if (
                (((int)(GraphicsType) >= (int)GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN)
                && ((int)(GraphicsType) <= (int)GB_LED_PERIPHERALS.DEVICE_VGA_N20_WC))
                ||
                (((int)(GraphicsType) == (int)GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN_NO_BK)
                || (GraphicsType == GB_LED_PERIPHERALS.DEVICE_VGA_N166))
                )
            { return true; }
            return false;
        }

        /// <summary>
        /// Routes by target. DEVICE_ALL changes curSetting and applies it to every device at once
        /// at index -1 with nSync 1. The listed single devices save curSetting to that device only
        /// with nSync 0. K7/K9 keyboards use kcfg instead. Any other id, including the N20 cards,
        /// returns GV_LED_API_FAIL before any state changes. curSetting also carries the last
        /// color, speed and brightness, so these are resent with the mode.
        /// </summary>
        public GVLED_RESULT SetPeriphsMode(GB_LED_PERIPHERALS pph, PERIPHERAL_LED_MODE mode)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            try
            {
                switch (pph)
                {
                    case GB_LED_PERIPHERALS.DEVICE_ALL:
                        curSetting.nType = (int)mode;
                        curSetting.nSync = 1;
                        // Recompute the timing fields for the new mode, because the pulse, flash
                        // and cycle timings differ per mode. Speed comes from curSetting.nSpeed,
                        // which SetPeriphsSpeed stores.
                        ChkSpeedTiming();

                        rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSet(-1, curSetting);
                        break;
                    case GB_LED_PERIPHERALS.DEVICE_VGA:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_NVLINK:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_2FAN:
                    case GB_LED_PERIPHERALS.DEVICE_K_XK700_104K:
                    case GB_LED_PERIPHERALS.DEVICE_M_XM300:
                    case GB_LED_PERIPHERALS.DEVICE_M_M3:
                    case GB_LED_PERIPHERALS.DEVICE_M_M5:
                    case GB_LED_PERIPHERALS.DEVICE_M_M2:
                    case GB_LED_PERIPHERALS.DEVICE_M_M4:
                    case GB_LED_PERIPHERALS.DEVICE_X_1070IXEB:
                    case GB_LED_PERIPHERALS.DEVICE_X_1080IXEB:
                    case GB_LED_PERIPHERALS.DEVICE_X_XTC700:
                    case GB_LED_PERIPHERALS.DEVICE_X_XC300W:
                    case GB_LED_PERIPHERALS.DEVICE_X_XC700W:
                    case GB_LED_PERIPHERALS.DEVICE_X_XH300:
                    case GB_LED_PERIPHERALS.DEVICE_X_H5:
                    case GB_LED_PERIPHERALS.DEVICE_X_AC300W:
                    case GB_LED_PERIPHERALS.DEVICE_X_ATC700:
                    case GB_LED_PERIPHERALS.DEVICE_X_P7:
                    case GB_LED_PERIPHERALS.DEVICE_X_AC300W_LITE:
                    case GB_LED_PERIPHERALS.DEVICE_X_ATC800:
                    case GB_LED_PERIPHERALS.DEVICE_X_GAMINGBOX:
                        // Unlike the DEVICE_ALL branch, this branch does not recompute the
                        // timings, so dwTime1..3 keep whatever values were last computed.
                        curSetting.nType = (int)mode;
                        curSetting.nSync = 0;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSave((int)pph, curSetting);
                        break;

                    case GB_LED_PERIPHERALS.DEVICE_K_K7_104K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_105K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_106K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_109K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K9_104K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K9_105K:
                        // Only the mode changes; the colors, speed and brightness already in kcfg
                        // are resent with it.
                        kcfg.nType = (int)mode;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvKKBLedSet((int)pph, kcfg);
                        break;

                    default:
                        return GVLED_RESULT.GV_LED_API_FAIL;
                }
            }
            catch (System.Exception e)
            {
                LogFile.wrLog("[ex654]: SetPeriphsMode(), " + e.Message, true);
                rVal = GVLED_RESULT.GV_LED_API_FAIL;
            }
            return rVal;
        }


        /// <summary>
        /// Uses the same routing as SetPeriphsMode, plus two families that build a fresh config on
        /// each call: M4/M5 mice and the N20/N166 cards. Those configs are sent directly and do not
        /// update curSetting, kcfg or n20_config. This is the only simple setter that also accepts
        /// DEVICE_X_AIO.
        /// </summary>
        public GVLED_RESULT SetPeriphsColor(GB_LED_PERIPHERALS pph, UInt32 color)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            try
            {
                switch (pph)
                {
                    case GB_LED_PERIPHERALS.DEVICE_ALL:
                        // The color is masked to its low 24 bits before storing; for example,
                        // 0xFF123456 becomes 0x123456.
                        curSetting.dwColor = color & 0xFFFFFF;
                        curSetting.nSync = 1;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSet(-1, curSetting);
                        break;
                    case GB_LED_PERIPHERALS.DEVICE_VGA:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_NVLINK:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_2FAN:
                    case GB_LED_PERIPHERALS.DEVICE_K_XK700_104K:
                    case GB_LED_PERIPHERALS.DEVICE_M_XM300:
                    case GB_LED_PERIPHERALS.DEVICE_M_M3:
                    case GB_LED_PERIPHERALS.DEVICE_M_M2:
                    case GB_LED_PERIPHERALS.DEVICE_X_1070IXEB:
                    case GB_LED_PERIPHERALS.DEVICE_X_1080IXEB:
                    case GB_LED_PERIPHERALS.DEVICE_X_XTC700:
                    case GB_LED_PERIPHERALS.DEVICE_X_XC300W:
                    case GB_LED_PERIPHERALS.DEVICE_X_XC700W:
                    case GB_LED_PERIPHERALS.DEVICE_X_XH300:
                    case GB_LED_PERIPHERALS.DEVICE_X_H5:
                    case GB_LED_PERIPHERALS.DEVICE_X_AC300W:
                    case GB_LED_PERIPHERALS.DEVICE_X_ATC700:
                    case GB_LED_PERIPHERALS.DEVICE_X_P7:
                    case GB_LED_PERIPHERALS.DEVICE_X_AC300W_LITE:
                    case GB_LED_PERIPHERALS.DEVICE_X_ATC800:
                    case GB_LED_PERIPHERALS.DEVICE_X_GAMINGBOX:
                    case GB_LED_PERIPHERALS.DEVICE_X_AIO:
                        curSetting.dwColor = color & 0xFFFFFF;
                        curSetting.nSync = 0;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSave((int)pph, curSetting);
                        break;

                    case GB_LED_PERIPHERALS.DEVICE_K_K7_104K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_105K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_106K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_109K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K9_104K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K9_105K:
                        // Sets slot 0 together with nCount 1 and nGlobalClr 1, so only one color
                        // is counted, whatever multi-color layout AdvancedSetKBMode left in kcfg.
                        kcfg.clrArray[0] = color & 0xFFFFFF;
                        kcfg.nCount = 1;
                        kcfg.nGlobalClr = 1;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvKKBLedSet((int)pph, kcfg);
                        break;

                    case GB_LED_PERIPHERALS.DEVICE_M_M5:
                    case GB_LED_PERIPHERALS.DEVICE_M_M4:
                        // Builds a new M5 config from fixed values plus the color, so no earlier
                        // M4/M5 settings are reused.
                        GVLED_M5CFG cfg = new GVLED_M5CFG(1, color, 10, 0, 1);
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvM5LedSet((int)pph, cfg);
                        break;

                    case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WO:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WC:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN_NO_BK:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_N166:
                        // Sends a complete new N20 config for the named card. The n20_config
                        // staged by AdvancedSetN20Mode is neither used nor changed.
                        GVLED_VCFG_N20 cfgN20 = new GVLED_VCFG_N20(1, 0, 100, 0, 1, color, 0, 0, 0);
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvVGAN20LedSet((int)pph, cfgN20);
                        break;

                    default:
                        return GVLED_RESULT.GV_LED_API_FAIL;
                }
            }
            catch (System.Exception e)
            {
                LogFile.wrLog("[ex651]: SetPeriphsColor(), " + e.Message, true);
                rVal = GVLED_RESULT.GV_LED_API_FAIL;
            }
            return rVal;
        }


        /// <summary>
        /// GetSpeedTiming reads curSetting.nType, so the timings follow the mode last stored in
        /// curSetting. Set the mode before the speed, or the timing fields will belong to the old
        /// mode. K7/K9 keyboards skip the timing tables altogether.
        /// </summary>
        public GVLED_RESULT SetPeriphsSpeed(GB_LED_PERIPHERALS pph, int sp)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;
            UInt32 t1 = 0, t2 = 0, t3 = 0;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            try
            {
                switch (pph)
                {
                    case GB_LED_PERIPHERALS.DEVICE_ALL:
                        // sp is a row index into the LEDTiming tables. A row outside them throws
                        // IndexOutOfRangeException before curSetting is touched, and the catch
                        // turns that into GV_LED_API_FAIL.
                        GetSpeedTiming(sp, ref t1, ref t2, ref t3);
                        curSetting.dwTime1 = t1;
                        curSetting.dwTime2 = t2;
                        curSetting.dwTime3 = t3;
                        curSetting.nSpeed = sp;
                        curSetting.nSync = 1;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSet((int)pph, curSetting);
                        break;
                    case GB_LED_PERIPHERALS.DEVICE_VGA:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_NVLINK:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_2FAN:
                    case GB_LED_PERIPHERALS.DEVICE_K_XK700_104K:
                    case GB_LED_PERIPHERALS.DEVICE_M_XM300:
                    case GB_LED_PERIPHERALS.DEVICE_M_M3:
                    case GB_LED_PERIPHERALS.DEVICE_M_M5:
                    case GB_LED_PERIPHERALS.DEVICE_M_M2:
                    case GB_LED_PERIPHERALS.DEVICE_M_M4:
                    case GB_LED_PERIPHERALS.DEVICE_X_1070IXEB:
                    case GB_LED_PERIPHERALS.DEVICE_X_1080IXEB:
                    case GB_LED_PERIPHERALS.DEVICE_X_XTC700:
                    case GB_LED_PERIPHERALS.DEVICE_X_XC300W:
                    case GB_LED_PERIPHERALS.DEVICE_X_XC700W:
                    case GB_LED_PERIPHERALS.DEVICE_X_XH300:
                    case GB_LED_PERIPHERALS.DEVICE_X_H5:
                    case GB_LED_PERIPHERALS.DEVICE_X_AC300W:
                    case GB_LED_PERIPHERALS.DEVICE_X_ATC700:
                    case GB_LED_PERIPHERALS.DEVICE_X_P7:
                    case GB_LED_PERIPHERALS.DEVICE_X_AC300W_LITE:
                    case GB_LED_PERIPHERALS.DEVICE_X_ATC800:
                    case GB_LED_PERIPHERALS.DEVICE_X_GAMINGBOX:
                        GetSpeedTiming(sp, ref t1, ref t2, ref t3);
                        curSetting.dwTime1 = t1;
                        curSetting.dwTime2 = t2;
                        curSetting.dwTime3 = t3;
                        curSetting.nSpeed = sp;
                        curSetting.nSync = 0;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSave((int)pph, curSetting);
                        break;

                    case GB_LED_PERIPHERALS.DEVICE_K_K7_104K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_105K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_106K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_109K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K9_104K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K9_105K:
                        // Keyboards receive the speed offset by one, so sp 0 is sent as 1.
                        kcfg.nSpeed = sp + 1;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvKKBLedSet((int)pph, kcfg);
                        break;

                    default:
                        return GVLED_RESULT.GV_LED_API_FAIL;
                }
            }
            catch (System.Exception e)
            {
                LogFile.wrLog("[ex652]: SetPeriphsSpeed(), " + e.Message, true);
                rVal = GVLED_RESULT.GV_LED_API_FAIL;
            }
            return rVal;
        }

        /// <summary>
        /// bright is stored plus one in curSetting and in kcfg, so a value of 9 is sent as 10, the
        /// same maximum that curSetting starts with.
        /// </summary>
        public GVLED_RESULT SetPeriphsBright(GB_LED_PERIPHERALS pph, int bright)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            try
            {

                switch (pph)
                {
                    case GB_LED_PERIPHERALS.DEVICE_ALL:
                        curSetting.nMaxBright = bright + 1;
                        curSetting.nSync = 1;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSet((int)pph, curSetting);
                        break;
                    case GB_LED_PERIPHERALS.DEVICE_VGA:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_NVLINK:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_2FAN:
                    case GB_LED_PERIPHERALS.DEVICE_K_XK700_104K:
                    case GB_LED_PERIPHERALS.DEVICE_M_XM300:
                    case GB_LED_PERIPHERALS.DEVICE_M_M3:
                    case GB_LED_PERIPHERALS.DEVICE_M_M5:
                    case GB_LED_PERIPHERALS.DEVICE_M_M2:
                    case GB_LED_PERIPHERALS.DEVICE_M_M4:
                    case GB_LED_PERIPHERALS.DEVICE_X_1070IXEB:
                    case GB_LED_PERIPHERALS.DEVICE_X_1080IXEB:
                    case GB_LED_PERIPHERALS.DEVICE_X_XTC700:
                    case GB_LED_PERIPHERALS.DEVICE_X_XC300W:
                    case GB_LED_PERIPHERALS.DEVICE_X_XC700W:
                    case GB_LED_PERIPHERALS.DEVICE_X_XH300:
                    case GB_LED_PERIPHERALS.DEVICE_X_H5:
                    case GB_LED_PERIPHERALS.DEVICE_X_AC300W:
                    case GB_LED_PERIPHERALS.DEVICE_X_ATC700:
                    case GB_LED_PERIPHERALS.DEVICE_X_P7:
                    case GB_LED_PERIPHERALS.DEVICE_X_AC300W_LITE:
                    case GB_LED_PERIPHERALS.DEVICE_X_ATC800:
                    case GB_LED_PERIPHERALS.DEVICE_X_GAMINGBOX:
                        curSetting.nMaxBright = bright + 1;
                        curSetting.nSync = 0;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSave((int)pph, curSetting);
                        break;

                    case GB_LED_PERIPHERALS.DEVICE_K_K7_104K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_105K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_106K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_109K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K9_104K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K9_105K:
                        kcfg.nBright = bright + 1;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvKKBLedSet((int)pph, kcfg);
                        break;

                    default:
                        return GVLED_RESULT.GV_LED_API_FAIL;
                }
            }
            catch (System.Exception e)
            {
                LogFile.wrLog("[ex652]: SetPeriphsSpeed(), " + e.Message, true);
                rVal = GVLED_RESULT.GV_LED_API_FAIL;
            }
            return rVal;
        }

        /// <summary>
        /// Sets the mode, color, timings and brightness of curSetting in one step, then routes much
        /// like SetPeriphsMode. curSetting is modified before the switch. An unsupported pph that
        /// returns GV_LED_API_FAIL, or an N20 case that sends nothing, therefore still leaves the
        /// new values for the next PphsApply or DEVICE_ALL call.
        /// </summary>
        public GVLED_RESULT SetPphsEffect(GB_LED_PERIPHERALS pph, PERIPHERAL_LED_MODE mode, UInt32 color, int sp = -1, int bright = -1, bool bPatchPulseTiming=true)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;
            UInt32 t1 = 0, t2 = 0, t3 = 0;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            try
            {
                // nType is stored first because GetSpeedTiming picks its table from
                // curSetting.nType; swapping these steps would compute timings for the previous
                // mode.
                curSetting.nType = (int)mode;
                curSetting.dwColor = color & 0xFFFFFF;
                // sp -1 means no speed: all three timings are zeroed instead of looked up, and
                // nSpeed keeps its earlier value.
                if (sp != -1)
                {
                    GetSpeedTiming(sp, ref t1, ref t2, ref t3);
                    curSetting.dwTime1 = t1;
                    curSetting.dwTime2 = t2;
                    curSetting.dwTime3 = t3;
                }
                else
                {
                    curSetting.dwTime1 = 0;
                    curSetting.dwTime2 = 0;
                    curSetting.dwTime3 = 0;
                }
                // Pulsing always uses brightness 10 and ignores bright. Other modes use bright +
                // 1, so the default bright of -1 gives 0.
                if (mode == PERIPHERAL_LED_MODE.PULSING)
                    curSetting.nMaxBright = 10;
                else
                    curSetting.nMaxBright = bright + 1;

                switch (pph)
                {
                    case GB_LED_PERIPHERALS.DEVICE_ALL:

                        // Before a pulsing effect is sent to all devices, the call waits t1 / 3 +
                        // sp + 100 ms on the calling thread. With t1 = 3000 and sp = 2 that is
                        // 1000 + 102 = 1102 ms. With sp = -1, t1 is 0 and the wait is 99 ms.
                        if (bPatchPulseTiming)
                        {
                            if (curSetting.nType == (int)PERIPHERAL_LED_MODE.PULSING)
                                System.Threading.Thread.Sleep((int)(t1 / 3 + (sp + 100)));
                        }
                        curSetting.nSync = 1;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSet((int)pph, curSetting);
                        break;
                    case GB_LED_PERIPHERALS.DEVICE_VGA:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_NVLINK:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_2FAN:
                    case GB_LED_PERIPHERALS.DEVICE_K_XK700_104K:
                    // Here the K7/K9 104K keyboards go through GvLedSave with curSetting, unlike
                    // the kcfg path used by SetPeriphsMode.
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_104K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K9_104K:
                    case GB_LED_PERIPHERALS.DEVICE_M_XM300:
                    case GB_LED_PERIPHERALS.DEVICE_M_M3:
                    case GB_LED_PERIPHERALS.DEVICE_M_M5:
                    case GB_LED_PERIPHERALS.DEVICE_M_M2:
                    case GB_LED_PERIPHERALS.DEVICE_M_M4:
                    case GB_LED_PERIPHERALS.DEVICE_X_1070IXEB:
                    case GB_LED_PERIPHERALS.DEVICE_X_1080IXEB:
                    case GB_LED_PERIPHERALS.DEVICE_X_XTC700:
                    case GB_LED_PERIPHERALS.DEVICE_X_XC300W:
                    case GB_LED_PERIPHERALS.DEVICE_X_XC700W:
                    case GB_LED_PERIPHERALS.DEVICE_X_XH300:
                    case GB_LED_PERIPHERALS.DEVICE_X_H5:
                    case GB_LED_PERIPHERALS.DEVICE_X_AC300W:
                    case GB_LED_PERIPHERALS.DEVICE_X_ATC700:
                    case GB_LED_PERIPHERALS.DEVICE_X_P7:
                    case GB_LED_PERIPHERALS.DEVICE_X_AC300W_LITE:
                    case GB_LED_PERIPHERALS.DEVICE_X_ATC800:
                    case GB_LED_PERIPHERALS.DEVICE_X_GAMINGBOX:
                        curSetting.nSync = 0;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSave((int)pph, curSetting);
                        break;

                    // These N20 cases send nothing and return GV_LED_API_OK; only the curSetting
                    // changes made above remain.
                    case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WO:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WC:
                        break;

                    default:
                        return GVLED_RESULT.GV_LED_API_FAIL;
                }
            }
            catch (System.Exception e)
            {
                LogFile.wrLog("[ex478]: SetPphsEffect(), " + e.Message, true);
                rVal = GVLED_RESULT.GV_LED_API_FAIL;
            }
            return rVal;
        }


        /// <summary>
        /// Only stages n20_config; nothing reaches the card until N20Vga_Apply. lstCSData[0] is
        /// read before the switch and there is no try block, so an empty list throws
        /// ArgumentOutOfRangeException to the caller. Fields written before a FAIL result stay in
        /// n20_config.
        /// </summary>
        public GVLED_RESULT AdvancedSetN20Mode(int iDivision, N20_Pattern mode, List<Color_Sceenes_class> lstCSData)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;
            int i;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            n20_config.nType = (int)mode;
            n20_config.nSpeed = lstCSData[0].Speed;
            // Brightness is scaled by ten: Bri 0 gives 10 and Bri 9 gives 100.
            n20_config.nBright = (lstCSData[0].Bri + 1) * 10;

            switch (mode)
            {
                case N20_Pattern.TYPE_N20_CONSISTENT:
                case N20_Pattern.TYPE_N20_PULSING:
                case N20_Pattern.TYPE_N20_FLASH:
                case N20_Pattern.TYPE_N20_DUAL_FLASH:
                    n20_config.nGlobalClr = 0;
                    // iDivision picks one zone: 0-7 fill lFan1Clr, 8-15 fill lFan2Clr, 16-23 fill
                    // lFan3Clr, 24 sets the back color and 25 the side color. For
                    // DEVICE_VGA_N20_WO, 0 and 1 set back and front instead. Any other index
                    // changes no color and still returns OK.
                    switch (iDivision)
                    {
                        case 0:
                            {
                                if (GraphicsType == GB_LED_PERIPHERALS.DEVICE_VGA_N20_WO)
                                    n20_config.lBackClr = lstCSData[0].Color;
                                else
                                    n20_config.lFan1Clr[0] = lstCSData[0].Color;
                                break;
                            }
                        case 1:
                            {
                                if (GraphicsType == GB_LED_PERIPHERALS.DEVICE_VGA_N20_WO)
                                    n20_config.lFrontClr = lstCSData[0].Color;
                                else
                                    n20_config.lFan1Clr[1] = lstCSData[0].Color;
                                break;
                            }
                        case 2:
                            n20_config.lFan1Clr[2] = lstCSData[0].Color; break;
                        case 3:
                            n20_config.lFan1Clr[3] = lstCSData[0].Color; break;
                        case 4:
                            n20_config.lFan1Clr[4] = lstCSData[0].Color; break;
                        case 5:
                            n20_config.lFan1Clr[5] = lstCSData[0].Color; break;
                        case 6:
                            n20_config.lFan1Clr[6] = lstCSData[0].Color; break;
                        case 7:
                            n20_config.lFan1Clr[7] = lstCSData[0].Color; break;
                        case 8:
                            n20_config.lFan2Clr[0] = lstCSData[0].Color; break;
                        case 9:
                            n20_config.lFan2Clr[1] = lstCSData[0].Color; break;
                        case 10:
                            n20_config.lFan2Clr[2] = lstCSData[0].Color; break;
                        case 11:
                            n20_config.lFan2Clr[3] = lstCSData[0].Color; break;
                        case 12:
                            n20_config.lFan2Clr[4] = lstCSData[0].Color; break;
                        case 13:
                            n20_config.lFan2Clr[5] = lstCSData[0].Color; break;
                        case 14:
                            n20_config.lFan2Clr[6] = lstCSData[0].Color; break;
                        case 15:
                            n20_config.lFan2Clr[7] = lstCSData[0].Color; break;
                        case 16:
                            // For DEVICE_VGA_N20_WC, indexes 16, 17 and 18 map to back, side and
                            // front. For card types other than the three listed they are ignored.
                            switch (GraphicsType)
                            {
                                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN:
                                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN_NO_BK:
                                    n20_config.lFan3Clr[0] = lstCSData[0].Color; break;
                                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WC:
                                    n20_config.lBackClr = lstCSData[0].Color; break;
                                default:
                                    break;
                            }
                            break;
                        case 17:
                            switch (GraphicsType)
                            {
                                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN:
                                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN_NO_BK:
                                    n20_config.lFan3Clr[1] = lstCSData[0].Color; break;
                                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WC:
                                    n20_config.lSideClr = lstCSData[0].Color; break;
                                default:
                                    break;
                            }
                            break;
                        case 18:
                            switch (GraphicsType)
                            {
                                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN:
                                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN_NO_BK:
                                    n20_config.lFan3Clr[2] = lstCSData[0].Color; break;
                                case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WC:
                                    n20_config.lFrontClr = lstCSData[0].Color; break;
                                default:
                                    break;
                            }
                            break;
                        case 19:
                            n20_config.lFan3Clr[3] = lstCSData[0].Color; break;
                        case 20:
                            n20_config.lFan3Clr[4] = lstCSData[0].Color; break;
                        case 21:
                            n20_config.lFan3Clr[5] = lstCSData[0].Color; break;
                        case 22:
                            n20_config.lFan3Clr[6] = lstCSData[0].Color; break;
                        case 23:
                            n20_config.lFan3Clr[7] = lstCSData[0].Color; break;
                        case 24:
                            n20_config.lBackClr = lstCSData[0].Color; break;
                        case 25:
                            n20_config.lSideClr = lstCSData[0].Color; break;
                        default: break;
                    }
                    break;
                case N20_Pattern.TYPE_N20_CYCLINGS:
                    n20_config.nGlobalClr = 0;
                    break;
                // Only the fan cards accept claws. The first entry's Color_Idx is the number of
                // entries copied, so lstCSData must hold at least that many.
                case N20_Pattern.TYPE_N20_CLAWS:
                    if (GraphicsType == GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN
                        || GraphicsType == GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN_NO_BK)
                    {
                        n20_config.nClrIndex = lstCSData[0].Color_Idx;
                        n20_config.nGlobalClr = 1;
                        for (i = 0; i < n20_config.nClrIndex; i++)
                        {
                            n20_config.lFan1Clr[i] = lstCSData[i].Color;
                        }
                    }
                    else
                        rVal = GVLED_RESULT.GV_LED_API_FAIL;
                    break;

                case N20_Pattern.TYPE_N20_COLOR_SHIFT:
                    n20_config.nGlobalClr = 1;
                    n20_config.nClrIndex = lstCSData[0].Color_Idx;
                    // Copies Color_Idx colors from the list in order; a Color_Idx of 0 copies
                    // none.
                    for (i = 0; i < n20_config.nClrIndex; i++)
                    {
                        n20_config.lFan1Clr[i] = lstCSData[i].Color;
                    }
                    break;

                // Cool cycle always copies eight colors, so lstCSData needs eight entries or the
                // indexer throws.
                case N20_Pattern.TYPE_N20_COOL_CYCLE:
                    if (GraphicsType == GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN
                        || GraphicsType == GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN_NO_BK)
                    {
                        n20_config.nClrIndex = lstCSData[0].Color_Idx;
                        n20_config.nGlobalClr = 1;
                        for (i = 0; i < 8; i++)
                        {
                            n20_config.lFan1Clr[i] = lstCSData[i].Color;
                        }
                    }
                    else
                        rVal = GVLED_RESULT.GV_LED_API_FAIL;
                    break;

                // Gradient stores one global color taken from the first entry, plus that entry's
                // Color_Idx.
                case N20_Pattern.TYPE_N20_GRADIENT:
                    n20_config.nClrIndex = lstCSData[0].Color_Idx;
                    n20_config.nGlobalClr = 1;
                    n20_config.lGlobalClr = lstCSData[0].Color;
                    break;

                case N20_Pattern.TYPE_N20_RAINBOW_LOOP:
                    if (GraphicsType != GB_LED_PERIPHERALS.DEVICE_VGA_N20_WO)
                    {
                        n20_config.nGlobalClr = 0;
                    }
                    else
                        rVal = GVLED_RESULT.GV_LED_API_FAIL;
                    break;

                // A Color_Idx of 2 selects three user colors from entries 0-2, so three entries
                // are needed. Any other value clears nGlobalClr and copies no colors.
                case N20_Pattern.TYPE_N20_3_COLOR_CYCLINGS:
                    n20_config.nClrIndex = lstCSData[0].Color_Idx;
                    if (n20_config.nClrIndex == 2)
                    {
                        n20_config.nGlobalClr = 1;
                        n20_config.lFan1Clr[0] = lstCSData[0].Color;
                        n20_config.lFan1Clr[1] = lstCSData[1].Color;
                        n20_config.lFan1Clr[2] = lstCSData[2].Color;
                    }
                    else
                    {
                        n20_config.nGlobalClr = 0;
                    }
                    break;

                // Wave changes only the nType, speed and brightness set above.
                case N20_Pattern.TYPE_N20_WAVE:
                    break;

                default:
                    rVal = GVLED_RESULT.GV_LED_API_FAIL;
                    break;
            }

            return rVal;
        }

        /// <summary>
        /// iDivision 8 targets atc800_aor_config, the front-plate area sent first by
        /// AdvancedATC800Apply; any other value indexes lFan1Clr of atc800_fan_config. Nothing is
        /// sent until AdvancedATC800Apply, and an empty lstCSData throws to the caller.
        /// </summary>
        public GVLED_RESULT AdvancedSetATC800Mode(int iDivision, ATC800_Pattern mode, List<Color_Sceenes_class> lstCSData)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;
            int i;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            if (iDivision == 8)
            {
                atc800_aor_config.nType = (int)mode;
                atc800_aor_config.nSpeed = lstCSData[0].Speed;
                atc800_aor_config.nBright = (lstCSData[0].Bri + 1) * 10;
            }
            else
            {
                atc800_fan_config.nType = (int)mode;
                atc800_fan_config.nSpeed = lstCSData[0].Speed;
                atc800_fan_config.nBright = (lstCSData[0].Bri + 1) * 10;
            }

            switch (mode)
            {
                case ATC800_Pattern.TYPE_ATC800_CONSISTENT:
                case ATC800_Pattern.TYPE_ATC800_PULSING:
                case ATC800_Pattern.TYPE_ATC800_FLASH:
                case ATC800_Pattern.TYPE_ATC800_DUAL_FLASH:
                    if (iDivision == 8)
                    {
                        atc800_aor_config.nGlobalClr = 0;
                        atc800_aor_config.lFrontClr = lstCSData[0].Color;
                    }
                    else
                    {
                        atc800_fan_config.nGlobalClr = 0;
                        // iDivision is used directly as the fan LED index; an index past the end
                        // of the array throws, since there is no try block.
                        atc800_fan_config.lFan1Clr[iDivision] = lstCSData[0].Color;
                    }
                    break;

                case ATC800_Pattern.TYPE_ATC800_GRADIENT:
                    if (iDivision == 8)
                    {
                        atc800_aor_config.nGlobalClr = 1;
                        atc800_aor_config.lGlobalClr = lstCSData[0].Color;
                    }
                    else
                    {
                        atc800_fan_config.nGlobalClr = 1;
                        atc800_fan_config.lGlobalClr = lstCSData[0].Color;
                    }
                    break;

                // Color shift and radiate always write the fan config, even when iDivision is 8.
                case ATC800_Pattern.TYPE_ATC800_COLOR_SHIFT:
                    atc800_fan_config.nGlobalClr = 1;
                    atc800_fan_config.nClrIndex = lstCSData[0].Color_Idx;
                    for (i = 0; i < atc800_fan_config.nClrIndex; i++)
                    {
                        atc800_fan_config.lFan1Clr[i] = lstCSData[i].Color;
                    }
                    break;

                case ATC800_Pattern.TYPE_ATC800_RADIATE:
                    atc800_fan_config.nGlobalClr = 1;
                    // Radiate reads exactly eight entries from lstCSData.
                    for (i = 0; i < 8; i++)
                    {
                        atc800_fan_config.lFan1Clr[i] = lstCSData[i].Color;
                    }
                    break;

                case ATC800_Pattern.TYPE_ATC800_3_COLOR_CYCLINGS:
                    if (iDivision == 8)
                    {
                        atc800_aor_config.nClrIndex = lstCSData[0].Color_Idx;
                        if (atc800_aor_config.nClrIndex == 2)
                        {
                            atc800_aor_config.nGlobalClr = 1;
                            atc800_aor_config.lFan1Clr[0] = lstCSData[0].Color;
                            atc800_aor_config.lFan1Clr[1] = lstCSData[1].Color;
                            atc800_aor_config.lFan1Clr[2] = lstCSData[2].Color;
                        }
                        else
                        {
                            atc800_aor_config.nGlobalClr = 0;
                        }
                    }
                    else
                    {
                        atc800_fan_config.nClrIndex = lstCSData[0].Color_Idx;
                        if (atc800_fan_config.nClrIndex == 2)
                        {
                            atc800_fan_config.nGlobalClr = 1;
                            atc800_fan_config.lFan1Clr[0] = lstCSData[0].Color;
                            atc800_fan_config.lFan1Clr[1] = lstCSData[1].Color;
                            atc800_fan_config.lFan1Clr[2] = lstCSData[2].Color;
                        }
                        else
                        {
                            atc800_fan_config.nGlobalClr = 0;
                        }
                    }
                    break;

                // These patterns need no colors, so only the nType, speed and brightness set above
                // are staged.
                case ATC800_Pattern.TYPE_ATC800_CYCLINGS:
                    break;

                case ATC800_Pattern.TYPE_ATC800_WAVE:
                    break;

                case ATC800_Pattern.TYPE_ATC800_RAINBOW_LOOP:
                    break;

                default:
                    rVal = GVLED_RESULT.GV_LED_API_FAIL;
                    break;
            }

            return rVal;
        }

        /// <summary>
        /// Stages aio_config the same way the ATC800 fan branch is staged; AdvancedAIOpply sends
        /// it. Radiate is rejected before anything is written, while other FAIL results keep the
        /// nType, speed and brightness already stored.
        /// </summary>
        public GVLED_RESULT AdvancedSetAIOMode(int iDivision, ATC800_Pattern mode, List<Color_Sceenes_class> lstCSData)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;
            int i;

            if ((bInitSucc == false) || (mode == ATC800_Pattern.TYPE_ATC800_RADIATE))
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            aio_config.nType = (int)mode;
            aio_config.nSpeed = lstCSData[0].Speed;
            aio_config.nBright = (lstCSData[0].Bri + 1) * 10;
            aio_config.nArea = 0;   //AIO all device

            switch (mode)
            {
                case ATC800_Pattern.TYPE_ATC800_CONSISTENT:
                case ATC800_Pattern.TYPE_ATC800_PULSING:
                case ATC800_Pattern.TYPE_ATC800_FLASH:
                case ATC800_Pattern.TYPE_ATC800_DUAL_FLASH:
                    aio_config.nGlobalClr = 0;
                    // iDivision indexes lFan1Clr directly; out-of-range values throw to the
                    // caller.
                    aio_config.lFan1Clr[iDivision] = lstCSData[0].Color;
                    break;

                case ATC800_Pattern.TYPE_ATC800_GRADIENT:
                    aio_config.nGlobalClr = 1;
                    aio_config.lGlobalClr = lstCSData[0].Color;
                    break;

                case ATC800_Pattern.TYPE_ATC800_COLOR_SHIFT:
                    aio_config.nGlobalClr = 1;
                    aio_config.nClrIndex = lstCSData[0].Color_Idx;
                    for (i = 0; i < aio_config.nClrIndex; i++)
                    {
                        aio_config.lFan1Clr[i] = lstCSData[i].Color;
                    }
                    break;

                case ATC800_Pattern.TYPE_ATC800_3_COLOR_CYCLINGS:
                    aio_config.nClrIndex = lstCSData[0].Color_Idx;
                    if (aio_config.nClrIndex == 2)
                    {
                        aio_config.nGlobalClr = 1;
                        aio_config.lFan1Clr[0] = lstCSData[0].Color;
                        aio_config.lFan1Clr[1] = lstCSData[1].Color;
                        aio_config.lFan1Clr[2] = lstCSData[2].Color;
                    }
                    else
                    {
                        aio_config.nGlobalClr = 0;
                    }
                    break;

                case ATC800_Pattern.TYPE_ATC800_CYCLINGS:
                    break;

                case ATC800_Pattern.TYPE_ATC800_WAVE:
                    break;

                case ATC800_Pattern.TYPE_ATC800_RAINBOW_LOOP:
                    break;

                default:
                    rVal = GVLED_RESULT.GV_LED_API_FAIL;
                    break;
            }

            return rVal;
        }

        /// <summary>
        /// Mirrors AdvancedSetAIOMode for _208tixeb_config, which Advanced208TIXEBApply sends. Its
        /// default case returns FAIL directly, with the same effect as setting rVal.
        /// </summary>
        public GVLED_RESULT AdvancedSet208TIXEBMode(int iDivision, ATC800_Pattern mode, List<Color_Sceenes_class> lstCSData)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;
            int i;

            if ((bInitSucc == false) || (mode == ATC800_Pattern.TYPE_ATC800_RADIATE))
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            _208tixeb_config.nType = (int)mode;
            _208tixeb_config.nSpeed = lstCSData[0].Speed;
            _208tixeb_config.nBright = (lstCSData[0].Bri + 1) * 10;
            _208tixeb_config.nArea = 0;   //208TIXEB all device

            switch (mode)
            {
                case ATC800_Pattern.TYPE_ATC800_CONSISTENT:
                case ATC800_Pattern.TYPE_ATC800_PULSING:
                case ATC800_Pattern.TYPE_ATC800_FLASH:
                case ATC800_Pattern.TYPE_ATC800_DUAL_FLASH:
                    _208tixeb_config.nGlobalClr = 0;
                    _208tixeb_config.lFan1Clr[iDivision] = lstCSData[0].Color;
                    break;

                case ATC800_Pattern.TYPE_ATC800_GRADIENT:
                    _208tixeb_config.nGlobalClr = 1;
                    _208tixeb_config.lGlobalClr = lstCSData[0].Color;
                    break;

                case ATC800_Pattern.TYPE_ATC800_COLOR_SHIFT:
                    _208tixeb_config.nGlobalClr = 1;
                    _208tixeb_config.nClrIndex = lstCSData[0].Color_Idx;
                    for (i = 0; i < _208tixeb_config.nClrIndex; i++)
                    {
                        _208tixeb_config.lFan1Clr[i] = lstCSData[i].Color;
                    }
                    break;

                case ATC800_Pattern.TYPE_ATC800_3_COLOR_CYCLINGS:
                    _208tixeb_config.nClrIndex = lstCSData[0].Color_Idx;
                    if (_208tixeb_config.nClrIndex == 2)
                    {
                        _208tixeb_config.nGlobalClr = 1;
                        _208tixeb_config.lFan1Clr[0] = lstCSData[0].Color;
                        _208tixeb_config.lFan1Clr[1] = lstCSData[1].Color;
                        _208tixeb_config.lFan1Clr[2] = lstCSData[2].Color;
                    }
                    else
                    {
                        _208tixeb_config.nGlobalClr = 0;
                    }
                    break;

                case ATC800_Pattern.TYPE_ATC800_CYCLINGS:
                    break;

                case ATC800_Pattern.TYPE_ATC800_WAVE:
                    break;

                case ATC800_Pattern.TYPE_ATC800_RAINBOW_LOOP:
                    break;

                default:
                    return GVLED_RESULT.GV_LED_API_FAIL;
            }

            return rVal;
        }

        /// <summary>
        /// A simpler staging path that gives the whole N20 card one color, instead of the per-zone
        /// colors of AdvancedSetN20Mode. Patterns not listed keep the current colors and still
        /// return OK. Like AdvancedSetN20Mode it only stages, and N20Vga_Apply sends.
        /// </summary>
        public GVLED_RESULT SetModeUseN20Api(N20_Pattern mode, List<Color_Sceenes_class> lstCSData)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;
            int i;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            n20_config.nType = (int)mode;
            n20_config.nSpeed = lstCSData[0].Speed;
            n20_config.nBright = (lstCSData[0].Bri + 1) * 10;

            switch (mode)
            {
                case N20_Pattern.TYPE_N20_CONSISTENT:
                case N20_Pattern.TYPE_N20_PULSING:
                case N20_Pattern.TYPE_N20_FLASH:
                case N20_Pattern.TYPE_N20_DUAL_FLASH:
                    // The solid-style patterns use the first entry's color as the global color.
                    n20_config.nGlobalClr = 1;
                    n20_config.lGlobalClr = lstCSData[0].Color;
                    break;
                case N20_Pattern.TYPE_N20_GRADIENT:
                    n20_config.nClrIndex = lstCSData[0].Color_Idx;
                    n20_config.nGlobalClr = 1;
                    n20_config.lGlobalClr = lstCSData[0].Color;
                    break;

                case N20_Pattern.TYPE_N20_COLOR_SHIFT:
                    n20_config.nGlobalClr = 1;
                    n20_config.nClrIndex = lstCSData[0].Color_Idx;
                    for (i = 0; i < n20_config.nClrIndex; i++)
                    {
                        n20_config.lFan1Clr[i] = lstCSData[i].Color;
                    }
                    break;
            }

            return rVal;
        }

        /// <summary>
        /// Sends the staged n20_config to GraphicsType. When no card was found, GraphicsType is
        /// still DEVICE_UNKNOWN, and that value is what the library receives.
        /// </summary>
        public GVLED_RESULT N20Vga_Apply()
        {
            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            return (GVLED_RESULT)InvkGvLedApi.GvVGAN20LedSet((int)GraphicsType, n20_config);
        }

        /// <summary>
        /// Unlike the staged ATC800 and N20 paths, each call builds a fresh config and sends it at
        /// once. iDev 0 means M4, 1 means M5, and anything else fails. Only the key at iDivision is
        /// flagged in iEachKeyArr, and the color is masked to 24 bits.
        /// </summary>
        public GVLED_RESULT AdvancedSetM5Mode(int iDev, int iDivision, PERIPHERAL_LED_MODE mode, List<Color_Sceenes_class> lstCSData)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;
            GB_LED_PERIPHERALS gbLedPph;
            UInt32 color;
            GVLED_M5CFG setCfg;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            switch (iDev)
            {
                case 0:
                    gbLedPph = GB_LED_PERIPHERALS.DEVICE_M_M4;
                    break;
                case 1:
                    gbLedPph = GB_LED_PERIPHERALS.DEVICE_M_M5;
                    break;
                default:
                    return GVLED_RESULT.GV_LED_API_FAIL;
            }

            color = lstCSData[0].Color & 0xFFFFFF;
            // Brightness is passed as Bri + 1 and speed unchanged; the last argument is 0 here,
            // while SetPeriphsColor passes 1.
            setCfg = new GVLED_M5CFG((int)mode, color, lstCSData[0].Bri + 1, lstCSData[0].Speed, 0);

            setCfg.iEachKeyArr[iDivision] = 1;

            rVal = (GVLED_RESULT)InvkGvLedApi.GvM5LedSet((int)gbLedPph, setCfg);

            return rVal;
        }

        /// <summary>
        /// Commits the per-key settings already sent by AdvancedSetM5Mode. It uses the same iDev
        /// mapping and passes default(GVLED_M5CFG) rather than the last config.
        /// </summary>
        public GVLED_RESULT AdvancedM5Apply(int iDev)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;
            GB_LED_PERIPHERALS gbLedPph;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            switch (iDev)
            {
                case 0:
                    gbLedPph = GB_LED_PERIPHERALS.DEVICE_M_M4;
                    break;
                case 1:
                    gbLedPph = GB_LED_PERIPHERALS.DEVICE_M_M5;
                    break;
                default:
                    return GVLED_RESULT.GV_LED_API_FAIL;
            }
            rVal = (GVLED_RESULT)InvkGvLedApi.GvM5LedApply((int)gbLedPph, default(GVLED_M5CFG));

            return rVal;
        }

        /// <summary>
        /// Sends the front-plate area, then the fan area. The front plate is skipped when the fan
        /// pattern is radiate or 3 hybrid cyclings. The first result is overwritten, so the return
        /// value reports only the fan-area call.
        /// </summary>
        public GVLED_RESULT AdvancedATC800Apply()
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            if ((atc800_fan_config.nType != (int)ATC800_Pattern.TYPE_ATC800_RADIATE)
                && ((atc800_fan_config.nType != (int)ATC800_Pattern.TYPE_ATC800_3_HYBRID_CYCLINGS)))
            {
                rVal = (GVLED_RESULT)InvkGvLedApi.GvATC800LedSet((int)GB_LED_PERIPHERALS.DEVICE_X_ATC800, atc800_aor_config);    //Front Plate Area Setting
            }

            rVal = (GVLED_RESULT)InvkGvLedApi.GvATC800LedSet((int)GB_LED_PERIPHERALS.DEVICE_X_ATC800, atc800_fan_config);   //Fan Area Setting

            return rVal;
        }

        public GVLED_RESULT AdvancedAIOpply()
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            // Sends the aio_config staged by AdvancedSetAIOMode to the AIO device id.
            rVal = (GVLED_RESULT)InvkGvLedApi.GvAIOLedSet((int)GB_LED_PERIPHERALS.DEVICE_X_AIO, aio_config);   //AIO

            return rVal;
        }

        public GVLED_RESULT Advanced208TIXEBApply()
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            // Sends the _208tixeb_config staged by AdvancedSet208TIXEBMode to the 208TIXEB device
            // id.
            rVal = (GVLED_RESULT)InvkGvLedApi.Gv208TIXEBLedSet((int)GB_LED_PERIPHERALS.DEVICE_X_208TIXEB, _208tixeb_config);   //208TIXEB

            return rVal;
        }

        /// <summary>
        /// Written by AdvancedSetN20Mode and SetModeUseN20Api, and sent by N20Vga_Apply. It
        /// persists across calls, so zone colors set earlier remain until overwritten.
        /// </summary>
        private GVLED_VCFG_N20 n20_config = new GVLED_VCFG_N20(0, 0, 100, 0, 0, 0, 0, 0, 0);
        /// <summary>
        /// The fan-area config differs from the other three staged configs only in the pattern
        /// value passed as the sixth constructor argument.
        /// </summary>
        private GVLED_ATC800CFG atc800_fan_config = new GVLED_ATC800CFG(0, 0, 100, 0, 0, (int)ATC800_Pattern.PER_FAN_CYCLINGS, 0, 0, 0, 0);
        private GVLED_ATC800CFG atc800_aor_config = new GVLED_ATC800CFG(0, 0, 100, 0, 0, (int)ATC800_Pattern.TYPE_ATC800_CONSISTENT, 0, 0, 0, 0);
        private GVLED_ATC800CFG aio_config = new GVLED_ATC800CFG(0, 0, 100, 0, 0, (int)ATC800_Pattern.TYPE_ATC800_CONSISTENT, 0, 0, 0, 0);
        private GVLED_ATC800CFG _208tixeb_config = new GVLED_ATC800CFG(0, 0, 100, 0, 0, (int)ATC800_Pattern.TYPE_ATC800_CONSISTENT, 0, 0, 0, 0);

        //Save current setting
        GVLED_CFG_V1 curSetting = new GVLED_CFG_V1(
                                            (int)PERIPHERAL_LED_MODE.CONSISTENT_CLR,     //mode
                                            (UInt32)0x0000,                             //dwTimer1
                                            (UInt32)0x0000,                             //dwTimer2
                                            (UInt32)0x0000,                             //dwTimer3
                                            10,                                        //maxBright
                                            (uint)0xFF0000                              //color
                                            );

        /// <summary>
        /// Shared by the K7/K9 branches of the SetPeriphs* methods and by AdvancedSetKBMode and
        /// AdvancedKBApply. Each call changes only some fields and resends the rest as earlier
        /// calls left them.
        /// </summary>
        private GVLED_KCFG2 kcfg = new GVLED_KCFG2(
                                                   (int)PERIPHERAL_LED_MODE.CONSISTENT_CLR,          //nType
                                                   10,                                            //nSpeed
                                                   0,                                             //nGlobalClr
                                                   0                                              //nBright
                                                   );

        /// <summary>
        /// Fills kcfg for the keyboard in KeyboardType and sends it right away with GvKKBLedSet;
        /// AdvancedKBApply then commits it. lstCSData[0] is always read and no try block guards the
        /// method, so an empty list or a bad index throws to the caller.
        /// </summary>
        public GVLED_RESULT AdvancedSetKBMode(int iDivision, KB_K7_K9_Pattern mode, List<Color_Sceenes_class> lstCSData)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;
            int i = 0;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            kcfg.nType = (int)mode;

            switch (mode)
            {
                case KB_K7_K9_Pattern.TYPE_PULSING:
                    // Pulsing uses the first two entries, so the list needs at least two; the
                    // first entry's Color_Idx becomes nCount.
                    kcfg.nCount = lstCSData[0].Color_Idx;
                    kcfg.clrArray[0] = lstCSData[0].Color;
                    kcfg.clrArray[1] = lstCSData[1].Color;
                    break;

                case KB_K7_K9_Pattern.TYPE_RIPPLE:
                    kcfg.nStartWay = lstCSData[0].Scenes_type;
                    kcfg.nTimes = lstCSData[0].Showtime;
                    kcfg.nWidht = lstCSData[0].Color_Idx;
                    // Copies every entry's color, so the list must not be longer than clrArray.
                    kcfg.nCount = lstCSData.Count;
                    for (; i < kcfg.nCount; i++)
                    {
                        kcfg.clrArray[i] = lstCSData[i].Color & 0xFFFFFF;
                    }
                    break;

                case KB_K7_K9_Pattern.TYPE_WAVE:
                    kcfg.nStartWay = lstCSData[0].Scenes_type;
                    kcfg.nTimes = lstCSData[0].Showtime;
                    // Wave uses a fixed width of 1 and passes the first entry's Color_Idx as the
                    // angle.
                    kcfg.nWidht = 1;
                    kcfg.nAngle = lstCSData[0].Color_Idx;
                    kcfg.nCount = lstCSData.Count;
                    for (; i < kcfg.nCount; i++)
                    {
                        kcfg.clrArray[i] = lstCSData[i].Color & 0xFFFFFF;
                    }
                    break;

                default:
                    // Other patterns reset to a single-color layout; nStartWay keeps its previous
                    // value.
                    kcfg.nCount = 1;
                    kcfg.nTimes = 0;
                    kcfg.nWidht = 0;
                    kcfg.nAngle = 0;
                    break;
            }

            kcfg.nBright = lstCSData[0].Bri + 1;
            kcfg.nSpeed = lstCSData[0].Speed + 1;
            // Slot 0 is rewritten with the masked first color after the switch, for every pattern.
            kcfg.clrArray[0] = lstCSData[0].Color & 0xFFFFFF;

            // iDivision -1 means the whole keyboard; any other value selects one key.
            kcfg.nGlobalClr = (iDivision == -1) ? 1 : 0;

            if (kcfg.nGlobalClr == 0)
            {
                // A fresh 132-slot array with a single flag at iDivision overwrites the first 132
                // entries of kcfg.iEachKeyArr, so only this key stays selected. An iDivision
                // outside 0-131 throws IndexOutOfRangeException.
                int[] iKeyArr = new int[132];
                iKeyArr[iDivision] = 1;
                Array.Copy(iKeyArr, kcfg.iEachKeyArr, iKeyArr.Length);
            }

            rVal = (GVLED_RESULT)InvkGvLedApi.GvKKBLedSet((int)KeyboardType, kcfg);

            return rVal;
        }

        public GVLED_RESULT AdvancedKBApply()
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;

            // Commits kcfg to KeyboardType with GvKKBLedApply, using whatever AdvancedSetKBMode or
            // the K7/K9 setters last left in kcfg.
            rVal = (GVLED_RESULT)InvkGvLedApi.GvKKBLedApply((int)KeyboardType, kcfg);

            return rVal;
        }

        /// <summary>
        /// curSetting is replaced with black, consistent mode, zero timings and brightness 10
        /// before the init check. The earlier mode, color and speed are therefore gone even if the
        /// call then fails, and later DEVICE_ALL calls start from these values.
        /// </summary>
        public GVLED_RESULT DarkOff(GB_LED_PERIPHERALS pph = GB_LED_PERIPHERALS.DEVICE_ALL)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;
            GVLED_VCFG_N20 cfgN20 = new GVLED_VCFG_N20();
            curSetting = new GVLED_CFG_V1(
                        (int)PERIPHERAL_LED_MODE.CONSISTENT_CLR,    //mode
                        (UInt32)0x00000,                            //dwTimer1
                        (UInt32)0x00000,                            //dwTimer2
                        (UInt32)0x00000,                            //dwTimer3
                        10,                                         //maxBright
                        (uint)0x0000                                //color
                        );

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            // The all-black N20 config is filled only when an N20 card was detected; otherwise
            // cfgN20 keeps its default field values.
            if (bIsN20Vga)
            {
                cfgN20.nType = (int)N20_Pattern.TYPE_N20_CONSISTENT;
                cfgN20.nBright = 100;
                cfgN20.nGlobalClr = 1;
                cfgN20.lGlobalClr = 0x000;
            }

            try
            {
                // For a single device, N20 cards get cfgN20 and any other id is saved with
                // curSetting at nSync 0. DEVICE_ALL sends curSetting to all devices through
                // GvLedSet.
                if (pph != GB_LED_PERIPHERALS.DEVICE_ALL)
                {
                    switch (pph)
                    {
                        case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN:
                        case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WO:
                        case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WC:
                        case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN_NO_BK:
                            rVal = (GVLED_RESULT)InvkGvLedApi.GvVGAN20LedSet((int)pph, cfgN20); break;
                        default:
                            curSetting.nSync = 0;
                            rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSave((int)pph, curSetting); break;
                    }
                }
                else
                {
                    rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSet((int)pph, curSetting);
                }
            }
            catch (System.Exception e)
            {
                LogFile.wrLog("[ex354]: DarkOff(), " + e.Message, true);
                rVal = GVLED_RESULT.GV_LED_API_FAIL;
            }
            return rVal;
        }

        /// <summary>
        /// Builds its own GVLED_CFG_V1 and leaves curSetting untouched. Speed and brightness go in
        /// as given, with no +1 offset and no timing lookup. Only the single devices listed are
        /// accepted, so DEVICE_ALL and the N20 cards fail.
        /// </summary>
        public GVLED_RESULT SetLDevState(GB_LED_PERIPHERALS pph, PERIPHERAL_LED_MODE mode, uint color, int sp, int bright)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;
            GVLED_CFG_V1 gv_cfg = new GVLED_CFG_V1();

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            try
            {
                gv_cfg.nType = (int)mode;
                gv_cfg.dwColor = color & 0xFFFFFF;
                gv_cfg.nSpeed = sp;
                gv_cfg.nMaxBright = bright;

                switch (pph)
                {
                    case GB_LED_PERIPHERALS.DEVICE_VGA:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_NVLINK:
                    case GB_LED_PERIPHERALS.DEVICE_VGA_2FAN:
                    case GB_LED_PERIPHERALS.DEVICE_K_XK700_104K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K7_104K:
                    case GB_LED_PERIPHERALS.DEVICE_K_K9_104K:
                    case GB_LED_PERIPHERALS.DEVICE_M_XM300:
                    case GB_LED_PERIPHERALS.DEVICE_M_M3:
                    case GB_LED_PERIPHERALS.DEVICE_M_M5:
                    case GB_LED_PERIPHERALS.DEVICE_M_M2:
                    case GB_LED_PERIPHERALS.DEVICE_X_1070IXEB:
                    case GB_LED_PERIPHERALS.DEVICE_X_1080IXEB:
                    case GB_LED_PERIPHERALS.DEVICE_X_XTC700:
                    case GB_LED_PERIPHERALS.DEVICE_X_XC300W:
                    case GB_LED_PERIPHERALS.DEVICE_X_XC700W:
                    case GB_LED_PERIPHERALS.DEVICE_X_XH300:
                    case GB_LED_PERIPHERALS.DEVICE_X_H5:
                    case GB_LED_PERIPHERALS.DEVICE_X_AC300W:
                    case GB_LED_PERIPHERALS.DEVICE_X_ATC700:
                    case GB_LED_PERIPHERALS.DEVICE_X_P7:
                    case GB_LED_PERIPHERALS.DEVICE_X_AC300W_LITE:
                    case GB_LED_PERIPHERALS.DEVICE_X_ATC800:
                    case GB_LED_PERIPHERALS.DEVICE_X_GAMINGBOX:
                        gv_cfg.nSync = 0;
                        rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSave((int)pph, gv_cfg);
                        break;

                    default:
                        rVal = GVLED_RESULT.GV_LED_API_FAIL;
                        break;
                }
            }
            catch (System.Exception e)
            {
                LogFile.wrLog("[ex434]: SetLDevMode() Exception, " + e.Message, true);
                rVal = GVLED_RESULT.GV_LED_API_FAIL;
            }
            return rVal;
        }

        public GVLED_RESULT PphsApply()
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            // Resends the shared curSetting to all devices, for example after SetPphsEffect
            // changed it for a target that sent nothing.
            rVal = (GVLED_RESULT)InvkGvLedApi.GvLedSet(-1, curSetting);

            return rVal;
        }

        public GVLED_RESULT call_gvatc800monitor(int _iOn, int _iRange, int _iLedCount)
        {
            GVLED_RESULT rVal = GVLED_RESULT.GV_LED_API_OK;

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            // Passes the three arguments unchanged to the monitor call for the ATC800 device id.
            rVal = (GVLED_RESULT)InvkGvLedApi.GvATC800Monitor((int)GB_LED_PERIPHERALS.DEVICE_X_ATC800, _iOn, _iRange, _iLedCount);

            return rVal;
        }

        public UInt32 call_GvLedGetVgaInfo(ref int _GpuTemp, ref int _GpuUsage, ref int _FanSpeed)
        {

            if (bInitSucc == false)
            {
                // Returns 1 without calling the library when initialization failed; otherwise
                // returns the library's result, with the three values written through the refs.
                return (1);
            }

            return InvkGvLedApi.GvLedGetVgaInfo(ref _GpuTemp, ref _GpuUsage, ref _FanSpeed);
        }

        public UInt32 call_GvLedGetVgaInfo2(int iInfoType , ref int iInfo)
        {

            if (bInitSucc == false)
            {
                // Same rule as call_GvLedGetVgaInfo: 1 when not initialized, otherwise the library
                // result, with iInfo written for the requested iInfoType.
                return (1);
            }

            return InvkGvLedApi.GvLedGetVgaInfo2(iInfoType, ref iInfo);
        }

        public UInt32 call_GvAIOPanelSet(int index, int mode, int sp, int bri, UInt32 color1, UInt32 color2)
        {

            if (bInitSucc == false)
            {
                // Returns 1 when not initialized; otherwise forwards all six arguments to the
                // panel call unchanged.
                return (1);
            }

            return InvkGvLedApi.GvAIOPanelSet(index, mode, sp, bri, color1, color2);

        }

        /// <summary>
        /// Re-reads the device list and rebuilds the CanCtrl flags. Exceptions are logged and
        /// swallowed, and if the native call throws, the flags keep their previous values.
        /// </summary>
        public void Rescan()
        {
            if (bInitSucc == false)
            {
                return;
            }

            try
            {
                InvkGvLedApi.GvLedGetDevicies(ref iDevCount, devList);

                UpdateConnectionState();
            }
            catch (System.Exception e)
            {
                LogFile.wrLog("[ex685]: RescanPeripherals(), " + e.Message, true);
            }
        }


        /// <summary>
        /// The 128-byte buffer is decoded as UTF-16, giving at most 64 characters, and trailing
        /// NULs from the unused part are trimmed. Any failure leaves graphics_name unchanged.
        /// </summary>
        private GVLED_RESULT GetGraphicsName()
        {
            GVLED_RESULT eRet = GVLED_RESULT.GV_LED_API_OK;
            byte[] buf = new byte[128];

            if (bInitSucc == false)
            {
                return GVLED_RESULT.GV_LED_API_FAIL;
            }

            try
            {
                eRet = (GVLED_RESULT)InvkGvLedApi.GvLedGetVgaModelName(buf);

                if (eRet != GVLED_RESULT.GV_LED_API_OK)
                {
                    return eRet;
                }
                else
                {
                    graphics_name = Encoding.Unicode.GetString(buf);
                    graphics_name = graphics_name.TrimEnd('\0');
                }
            }
            catch (System.Exception e)
            {
                LogFile.wrLog("[ex0145]: GetGraphicsName(), " + e.Message);
                eRet = GVLED_RESULT.GV_LED_API_FAIL;
            }

            return eRet;

        }


        /// <summary>
        /// Every flag is cleared first, so a removed device reads false after a rescan. The scan
        /// stops once iDevCount recognised devices have been counted. bIsN20Vga and GraphicsType
        /// are not reset here.
        /// </summary>
        private void UpdateConnectionState()
        {
            int i;
            int iCanCtrlCount;
            bVGA_CanCtrl = false;
            bXK700_CanCtrl = false;
            bK7_104K_CanCtrl = false;
            bK7_105K_CanCtrl = false;
            bK7_106K_CanCtrl = false;
            bK7_109K_CanCtrl = false;
            bK9_104K_CanCtrl = false;
            bK9_105K_CanCtrl = false;
            bXM300_CanCtrl = false;
            bM2_CanCtrl = false;
            bM3_CanCtrl = false;
            bM4_CanCtrl = false;
            bM5_CanCtrl = false;
            b1070IXEB_CanCtrl = false;
            b1080IXEB_CanCtrl = false;
            bXH300_CanCtrl = false;
            bH5_CanCtrl = false;
            bAC300W_CanCtrl = false;
            bXC300W_CanCtrl = false;
            bXC700W_CanCtrl = false;
            bATC700_CanCtrl = false;
            bXTC700_CanCtrl = false;
            bLEDPAD_CanCtrl = false;
            bGamingBox_CanCtrl = false;
            b208TIXEB_CanCtrl = false;
            bVGA_N20_FAN_CanCtrl = false;
            bVGA_N20_WC_CanCtrl = false;
            bVGA_N20_WO_CanCtrl = false;
            bVGA_NVLINK_CanCtrl = false;
            bAC300W_LITE_CanCtrl = false;
            bATC800_CanCtrl = false;
            bAIO_CanCtrl = false;

            // With no devices every flag stays cleared, while GraphicsType and the firmware
            // version keep their previous values.
            if (iDevCount < 1)
            {
                return;
            }

            // iCanCtrlCount drops by one for each recognised id; ids that match no branch are not
            // counted, and the loop then runs on to the end of devList. For example, with
            // iDevCount 2 and a card and an XM300 in slots 0 and 1, the scan returns at slot 2.
            iCanCtrlCount = iDevCount;
            for (i = 0; i < devList.Length; i++)
            {
                if (iCanCtrlCount == 0)
                    return;

                // The VGA test depends on enum order: every id numerically between DEVICE_VGA and
                // DEVICE_VGA_N20_WC counts as a graphics card.
                if((devList[i] >= (Int32)GB_LED_PERIPHERALS.DEVICE_VGA && devList[i] <= (Int32)GB_LED_PERIPHERALS.DEVICE_VGA_N20_WC)
                     || devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN_NO_BK
                     || devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_VGA_N166
                     || devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_VGA_2FAN)
                {
                    // If the firmware query throws, the catch runs before bVGA_CanCtrl is set and
                    // before the count is lowered, so the scan moves past this slot.
                    try
                    {
                        // Each card found overwrites GraphicsType, so with several cards the last
                        // one in devList wins.
                        GraphicsType = (GB_LED_PERIPHERALS)devList[i];

                        switch (GraphicsType)
                        {
                            case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN:
                                bIsN20Vga = true;
                                bVGA_N20_FAN_CanCtrl = true;
                                break;
                            case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WO:
                                bIsN20Vga = true;
                                bVGA_N20_WO_CanCtrl = true;
                                break;
                            case GB_LED_PERIPHERALS.DEVICE_VGA_N20_WC:
                                bIsN20Vga = true;
                                bVGA_N20_WC_CanCtrl = true;
                                break;
                            case GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN_NO_BK:
                                bIsN20Vga = true;
                                bVGA_N20_WC_CanCtrl = true;
                                break;
                            case GB_LED_PERIPHERALS.DEVICE_VGA_N166:
                                break;
                            default: break;
                        }
                        
                        // The firmware version is read only for the newer cards; otherwise
                        // vga_fw_major and vga_fw_minor keep their earlier values.
                        if (IsNewVga())
                        {
                            InvkGvLedApi.GvVGAN20FWVer(devList[i], ref vga_fw_major, ref vga_fw_minor);
                        }

                        bVGA_CanCtrl = true;
                        iCanCtrlCount--;
                        // Reading GraphicsName here runs a native model-name query just for this
                        // log line.
                        LogFile.wrLog(string.Format("[msg_429]: {0} can control.", GraphicsName));

                    }
                    catch (System.Exception)
                    {
                        LogFile.wrLog("[ex729]: Get Graphics Name fail.");
                    }
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_K_XK700_104K
                    || devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_K_XK700_104K2)
                {
                    bXK700_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_430]: XK700 can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_K_K7_104K)
                {
                    bK7_104K_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_431]: K7_104K can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_K_K7_105K)
                {
                    bK7_105K_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_4312]: K7_105K can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_K_K7_106K)
                {
                    bK7_106K_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_4313]: K7_106K can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_K_K7_109K)
                {
                    bK7_109K_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_4314]: K7_109K can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_K_K9_104K)
                {
                    bK9_104K_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_432]: K9_104K can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_K_K9_105K)
                {
                    bK9_105K_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_4321]: K9_105K can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_M_XM300)
                {
                    bXM300_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_433]: XM300 can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_M_M2)
                {
                    bM2_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_4331]: M2 can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_M_M3)
                {
                    bM3_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_434]: M3 can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_1070IXEB)
                {
                    b1070IXEB_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_435]: X1070IXEB can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_1080IXEB)
                {
                    b1080IXEB_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_436]: X1080IXEB can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_H5)
                {
                    bH5_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_437]: H5 can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_XH300)
                {
                    bXH300_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_438]: XH300 can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_AC300W)
                {
                    bAC300W_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_439]: AC300W can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_XC300W)
                {
                    bXC300W_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_440]: XC300W can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_XC700W)
                {
                    bXC700W_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_441]: XC700W can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_ATC700)
                {
                    bATC700_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_442]: ATC700 can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_XTC700)
                {
                    bXTC700_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_443]: XTC700 can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_P7)
                {
                    // The P7 id is reported through bLEDPAD_CanCtrl.
                    bLEDPAD_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_444]: P7 can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_VGA_NVLINK)
                {
                    bVGA_NVLINK_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_445]: DEVICE_VGA_NVLINK can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_M_M4)
                {
                    bM4_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_4450]: DEVICE_M_M4 can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_M_M5)
                {
                    bM5_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_446]: DEVICE_M_M5 can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_AC300W_LITE)
                {
                    bAC300W_LITE_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_447]: DEVICE_X_AC300W_LITE can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_ATC800)
                {
                    bATC800_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_448]: DEVICE_X_ATC800 can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_GAMINGBOX)
                {
                    bGamingBox_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_449]: DEVICE_X_GAMINGBOX can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_AIO)
                {
                    bAIO_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_450]: DEVICE_X_AIO can control.");
                }
                else if (devList[i] == (Int32)GB_LED_PERIPHERALS.DEVICE_X_208TIXEB)
                {
                    b208TIXEB_CanCtrl = true;
                    iCanCtrlCount--;
                    LogFile.wrLog("[msg_451]: DEVICE_X_208TIXEB can control.");
                }
            }
        }

        /// <summary>
        /// Looks up the row for _speed in the LEDTiming table that matches curSetting.nType.
        /// Pulsing fills t1 and t2, flash and double flash fill all three, and color cycle fills
        /// t1; any other mode gives zeros. The caller must store the mode in curSetting first, and
        /// an out-of-range _speed throws.
        /// </summary>
        private void GetSpeedTiming(int _speed, ref UInt32 t1, ref UInt32 t2, ref UInt32 t3)
        {
            int wtime0 = 0, wtime1 = 0, wtime2 = 0;
            switch ((PERIPHERAL_LED_MODE)curSetting.nType)
            {
                case PERIPHERAL_LED_MODE.PULSING:

                    wtime0 = LEDTiming.PluseTiming[_speed, 0];
                    wtime1 = LEDTiming.PluseTiming[_speed, 1];
                    // Both branches read the same two entries, so t1 and t2 end up as
                    // PluseTiming[_speed, 0] and PluseTiming[_speed, 1].
                    if (wtime0 > 0 && wtime1 > 0)
                    {
                        t1 = (UInt32)wtime0;
                        t2 = (UInt32)wtime1;
                    }
                    else
                    {
                        t1 = (UInt32)LEDTiming.PluseTiming[_speed, 0];
                        t2 = (UInt32)LEDTiming.PluseTiming[_speed, 1];
                    }

					t3 = (UInt32)0;
                    break;

                case PERIPHERAL_LED_MODE.FLASH:

                    if (LedLib2.IT8295.MCU_8295.bNeedPatchFlash)
                    {
                        wtime0 = LEDTiming.FlashTiming[_speed, 0];
                        wtime1 = LEDTiming.FlashTiming[_speed, 1];
                        wtime2 = LEDTiming.FlashTiming[_speed, 2];
                    }
                    else
                    {
                        wtime0 = LEDTiming.FlashTiming[_speed, 0];
                        wtime1 = LEDTiming.FlashTiming[_speed, 1];
                        wtime2 = LEDTiming.FlashTiming[_speed, 2];
                    }

                    if (wtime0 > 0 && wtime1 > 0 && wtime2 > 0)
                    {
                        t1 = (UInt32)wtime0;
                        t2 = (UInt32)wtime1;
                        t3 = (UInt32)wtime2;
                    }
                    else
                    {
                        t1 = (UInt32)LEDTiming.FlashTiming[_speed, 0];
                        t2 = (UInt32)LEDTiming.FlashTiming[_speed, 1];
                        t3 = (UInt32)LEDTiming.FlashTiming[_speed, 2];
                    }
                    LogFile.wrLog(string.Format("[msg_122]: GBLedperipherals, Set Flash, wt0 = {0}, wt1 = {1}, wt2 = {2}", t1, t2, t3));
                    break;

                // Double flash reads its own DFlashTiming table, while GetSpeedTiming1 uses
                // FlashTiming for both flash modes.
                case PERIPHERAL_LED_MODE.DFLASH:
                    if (LedLib2.IT8295.MCU_8295.bNeedPatchFlash)
                    {
                        wtime0 = LEDTiming.DFlashTiming[_speed, 0];
                        wtime1 = LEDTiming.DFlashTiming[_speed, 1];
                        wtime2 = LEDTiming.DFlashTiming[_speed, 2];
                    }
                    else
                    {
                        wtime0 = LEDTiming.DFlashTiming[_speed, 0];
                        wtime1 = LEDTiming.DFlashTiming[_speed, 1];
                        wtime2 = LEDTiming.DFlashTiming[_speed, 2];
                    }

                    if (wtime0 > 0 && wtime1 > 0 && wtime2 > 0)
                    {
                        t1 = (UInt32)wtime0;
                        t2 = (UInt32)wtime1;
                        t3 = (UInt32)wtime2;
                    }
                    else
                    {
                        t1 = (UInt32)LEDTiming.DFlashTiming[_speed, 0];
                        t2 = (UInt32)LEDTiming.DFlashTiming[_speed, 1];
                        t3 = (UInt32)LEDTiming.DFlashTiming[_speed, 2];
                    }
                    LogFile.wrLog(string.Format("[msg_223]: GBLedperipherals, Set DFlash, wt0 = {0}, wt1 = {1}, wt2 = {2}", t1, t2, t3));
                    break;

                case PERIPHERAL_LED_MODE.COLOR_CYCLE:
                    wtime0 = LEDTiming.CycleTiming[_speed];
                    if (wtime0 > 0)
                    {
                        t1 = (UInt32)wtime0;
                    }
                    else
                    {
                         t1 = (UInt32)LEDTiming.CycleTiming[_speed];
                    }
                    t2 = (UInt32)0;
                    t3 = (UInt32)0;
                    LogFile.wrLog(string.Format("[msg_329]: GBLedperipherals, Set ColorCycle, wt0 = {0}" , t1));
                    break;

                default:
                    t1 = (UInt32)0;
                    t2 = (UInt32)0;
                    t3 = (UInt32)0;
                    break;
            }
        }

        /// <summary>
        /// Takes the mode as a parameter instead of reading curSetting. Pulsing subtracts 500 from
        /// both table values and flash subtracts 200 from the third; for example, a pulse entry of
        /// 1500 becomes 1000.
        /// </summary>
        private void GetSpeedTiming1(int nType, int _speed, ref UInt32 t1, ref UInt32 t2, ref UInt32 t3)
        {
			switch ((PERIPHERAL_LED_MODE)nType)
			{
				case PERIPHERAL_LED_MODE.PULSING:
					t1 = (UInt32)(LEDTiming.PluseTiming[_speed, 0] - 500);
					t2 = (UInt32)(LEDTiming.PluseTiming[_speed, 1] - 500);
					t3 = (UInt32)0;
					LogFile.wrLog(string.Format("[msg_121]: GBLedperipherals, Set Pulse, wt0 = {0}, wt1 = {1}", t1, t2));
					break;

				case PERIPHERAL_LED_MODE.FLASH:
				case PERIPHERAL_LED_MODE.DFLASH:
					t1 = (UInt32)LEDTiming.FlashTiming[_speed, 0];
					t2 = (UInt32)LEDTiming.FlashTiming[_speed, 1];
					t3 = (UInt32)(LEDTiming.FlashTiming[_speed, 2] - 200);
					LogFile.wrLog(string.Format("[msg_122]: GBLedperipherals, Set Flash, wt0 = {0}, wt1 = {1}, wt2 = {2}", t1 , t2 , t3));
					break;

				case PERIPHERAL_LED_MODE.COLOR_CYCLE:
					t1 = (UInt32)LEDTiming.CycleTiming[_speed];
					t2 = (UInt32)0;
					t3 = (UInt32)0;
					LogFile.wrLog(string.Format("[msg_123]: GBLedperipherals, Set ColorCycle, wt0 = {0}", t1));
					break;

				default:
					t1 = (UInt32)0;
					t2 = (UInt32)0;
					t3 = (UInt32)0;
					break;
			}
		}

        /// <summary>
        /// Recomputes the three timing fields from curSetting.nSpeed and curSetting.nType, so
        /// nSpeed is whatever SetPeriphsSpeed last stored or the initial value.
        /// </summary>
        private void ChkSpeedTiming()
        {
            UInt32 t1 = 0, t2 = 0, t3 = 0;
            GetSpeedTiming(curSetting.nSpeed, ref t1, ref t2, ref t3);
            curSetting.dwTime1 = t1;
            curSetting.dwTime2 = t2;
            curSetting.dwTime3 = t3;
        }


        /// <summary>
        /// Reads ValName from a fixed key under HKEY_LOCAL_MACHINE into obj; obj becomes 0,
        /// GetValue's default, when the value is absent. Returns 0 on success and
        /// ERROR_INVALID_OPERATION when the key is missing or the read throws, in which case obj
        /// keeps what was passed in.
        /// </summary>
        private UInt32 GetRegVal(string ValName, ref object obj)
        {
            UInt32 rVal = 0;
            RegistryKey st = Registry.LocalMachine;
            string regName = "SOFTWARE\\NORRANO\\AppCenter\\ApInfo\\RGBFusion";
            try
            {
                st = st.OpenSubKey(regName);
                if (st != null)
                {
                    obj = st.GetValue(ValName, 0);
                }
                else
                {
                    rVal = ERROR_INVALID_OPERATION;
                }
            }
            catch (System.Exception ex)
            {
                rVal = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex330]: GetRegVal(), " + ex.Message, true);
            }
            finally
            {
                // Closes whichever key st holds at this point, which is the opened subkey on the
                // normal path.
                if (st != null)
                    st.Close();
            }
            return rVal;
        }

        #region Call back functions

        /// <summary>
        /// Keeps the delegate in a field so the GC does not collect it while native code still
        /// holds the function pointer. Initial registers it once the driver is up.
        /// </summary>
        private GvDeviceStateChanged CallBackFunc;

        /// <summary>
        /// StdCall must match the convention the native library uses to call back, or the stack is
        /// unbalanced when the callback returns.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void GvDeviceStateChanged(int iConntState, int iDeviceID);

        /// <summary>
        /// Registers the managed callback with the native library, marshalling the delegate as a
        /// function pointer.
        /// </summary>
        [DllImport("GvLedLib.dll",
         ExactSpelling=true,CallingConvention=CallingConvention.StdCall,
         EntryPoint= "dllexp_GvLedSetDeviceStateChangeCallbackFunc")]
        public static extern UInt32 GvLedSetDeviceStateChangeCallbackFunc(
            [MarshalAs(UnmanagedType.FunctionPtr)] GvDeviceStateChanged DevsStateChanged);

        /// <summary>
        /// Runs when the library reports a device state change. It re-reads the whole device list
        /// rather than applying the single change, rebuilds the flags, then raises
        /// LPeriphsConntNotify, so handlers already see the updated CanCtrl flags.
        /// </summary>
        private void DeviceStateChangeCallbackFunc(int iState, int iDeviceId)
        {
            GbLPeriphsConntNotifydEventArgs cntState = new GbLPeriphsConntNotifydEventArgs();
            InvkGvLedApi.GvLedGetDevicies(ref iDevCount, devList);

            LogFile.wrLog(string.Format("[msg_326]: DeviceStateChangeCallbackFunc(), GBLedPeripherals.iDevCount = {0}", iDevCount));
            if (devList.Length > 0)
            {
                UpdateConnectionState();
            }

            cntState.iConntState = iState;
            cntState.iDevId = iDeviceId;
            OnLPeriphsConntNotify(cntState);
        }
        #endregion
        #region Event Functions
        /// <summary>
        /// Copies the event into a local first, so a handler removed on another thread between the
        /// null check and the call cannot cause a NullReferenceException. Handlers run
        /// synchronously on the thread that invoked the callback.
        /// </summary>
        protected virtual void OnLPeriphsConntNotify(GbLPeriphsConntNotifydEventArgs e)
        {
            EventHandler<GbLPeriphsConntNotifydEventArgs> handler = LPeriphsConntNotify;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion
    }
}
