/*
 * Exposes board LED operations: saving LED power-state and settings to BIOS, saving settings to
 * the active MCU, driving the LED array, fan box, graphics peripheral and digital-strip
 * calibration, and choosing and building the LED controller at start-up. Initial_v4 reads EZ Setup
 * data, then picks a controller from siv_Pid and LedFuncType (or the detected controller). It
 * builds mcu8295, mcu8297, lstMcu or mncLedObj, which the other methods read. The BIOS writers
 * share one named mutex and the same CloseH2Ram-then-SMBus order. SetLedArray stops running flash,
 * pattern-cycle and beat work before it starts new background tasks, and it tracks them through
 * shared flags and cancellation sources.
 */
using System;
using System.Timers;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Management;
using System.Text;
using System.Diagnostics;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;

using LedLib2.IT8295;
using LedLib2.IT8297;
using LedLib2.LED_V4;
using LedLib2.GBPeripheralsLedAPI;
using monocled;

namespace LedLib2
{
    public partial class LedObject
    {
        /// <summary>
        /// Writes the LED power-state choice to BIOS, but only if Initial_v4 found power-state
        /// setup data (bSupLedPwrStateSave). The named mutex H2RMutexName serializes this with the
        /// other BIOS writers. Mutex(true, ...) gives this thread ownership only when it creates
        /// the mutex, so an existing mutex is waited on instead.
        /// </summary>
        public uint Set_IT8295_LedPwrStateToBios(int iOn)
        {
            uint ret = 0;
            bool bNewMutex;
            bool retVal = true;
            System.Threading.Mutex mtx = null;

            if (!bSupLedPwrStateSave)
            {
                return ERROR_INVALID_OPERATION;
            }

            try
            {
                mtx = new System.Threading.Mutex(true, H2RMutexName, out bNewMutex);
                if (!bNewMutex)
                {
                    mtx.WaitOne();
                }

                // The SMBus write is attempted only after CloseH2Ram succeeds. A false result
                // gives ERROR_INVALID_OPERATION without touching BIOS.
                retVal = CloseH2Ram();
                if (retVal)
                {
                    ret = InvkSMBCtrl.SetLedPwrStateToBios(iOn);
                }
                else
                {
                    ret = ERROR_INVALID_OPERATION;
                }
            }
            catch(Exception e)
            {
                ret = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex486]: SetColorToBios() fail, " + e.Message, true);
            }
            finally
            {
                if (mtx != null) {mtx.ReleaseMutex();}
            }
            return ret;
        }

        /// <summary>
        /// Same sequence as Set_IT8295_LedPwrStateToBios (support flag, named mutex, CloseH2Ram,
        /// SMBus call), but gated by bSupLedPwrOnStateSave and writing the power-on state.
        /// </summary>
        public uint Set_LedPwrOnStateToBios(int iOn)
        {
            uint ret = 0;
            bool bNewMutex;
            bool retVal = true;
            System.Threading.Mutex mtx = null;

            if (!bSupLedPwrOnStateSave)
            {
                return ERROR_INVALID_OPERATION;
            }

            try
            {
                mtx = new System.Threading.Mutex(true, H2RMutexName, out bNewMutex);
                if (!bNewMutex)
                {
                    mtx.WaitOne();
                }
                
                retVal = CloseH2Ram();
                if (retVal)
                {
                    ret = InvkSMBCtrl.SetLedPwrOnStateToBios(iOn);
                }
                else
                {
                    ret = ERROR_INVALID_OPERATION;
                }
            }
            catch(Exception e)
            {
                ret = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex184]: SetLedPwrOnStateToBios() fail, " + e.Message, true);
            }
            finally
            {
                if (mtx != null) {mtx.ReleaseMutex();}
            }
            return ret;
        }

        //[K9]Add, save setting to mtp.
        public uint SaveSettingToBios()
        {
            uint ret = 0;
            bool bNewMutex;
            bool retVal = true;
            System.Threading.Mutex mtx = null;

            try
            {
                mtx = new System.Threading.Mutex(true, H2RMutexName, out bNewMutex);
                if (!bNewMutex)
                {
                    mtx.WaitOne();
                }

                retVal = CloseH2Ram();
                if (retVal)
                {
                    ret = InvkSMBCtrl.SaveToBios();
                }
                else
                {
                    ret = ERROR_INVALID_OPERATION;
                }
            }
            catch(Exception e)
            {
                ret = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex483]: SaveSettingToBios() fail, " + e.Message, true);
            }
            finally
            {
                if (mtx != null) {mtx.ReleaseMutex();}
            }
            return ret;
        }

        //[K9]Add
        public uint SaveSettingToMcu()
        {
            uint ret = 0;
            // IT8295 is checked first, so if both chip flags were set, only mcu8295 would be
            // saved. With neither flag set, ERROR_INVALID_OPERATION is returned.
            if (bUseIT8295)
            {
                ret = mcu8295.SaveCurrentSetting();
            }
            else if (bUseIT8297)
            {
                ret = mcu8297.SaveSetting();
            }
            else
            {
                ret = ERROR_INVALID_OPERATION;
            }
            return ret;
        }

        //[K9]Add
        public VLED_TYPE GetVgaType()
        {
            // vgaObj is null when no graphics LED object exists; callers then get NotSupported
            // rather than an exception.
            if (vgaObj == null)
            {
                return VLED_TYPE.NotSupported;
            }
            return vgaObj.iVLedType;
        }

        public int GetVgaCount()
        {
            // Returns 0 GPUs when no graphics LED object exists.
            if (vgaObj == null)
            {
                return 0;
            }
            return vgaObj.iGpuCount;
        }

        /// <summary>
        /// Switches the IT8295 LED array to a new mode. Rejects the call when array control is
        /// unsupported, when the mode is UnknownMode, or when the pattern lies outside
        /// Off..Pattern4. All earlier background work is stopped before the new mode is applied.
        /// </summary>
        public uint SetLedArray(LedArrayMode LAryMode, ArrayPattern _patn, Color _fgColor, Color _bgColor, int CycleTime)
        {
            uint ret = 0;
            int iOnTime = 0;
            int iPHCycleTime = 0;

            if (!bArrayCtrlSupport)
            {
                return ERROR_INVALID_OPERATION;
            }

            if (LAryMode == LedArrayMode.UnknownMode || _patn < ArrayPattern.Off || _patn > ArrayPattern.Pattern4)
            {
                return ERROR_INVALID_OPERATION;
            }

            // Cancels the running flash task, then polls every 100 ms until that task clears
            // bArrayFlashTaskRunning. Only then can a new flash task be started without two tasks
            // driving the array.
            if (bArrayFlashTaskRunning)
            {
                cts_AryFlash.Cancel();
                while (bArrayFlashTaskRunning) { System.Threading.Thread.Sleep(100); }
            }            

            // Same cancel-and-wait for the pattern-cycle task. Its continuation below is what
            // clears bArrayPatnCycleTaskRunning.
            if (bArrayPatnCycleTaskRunning)
            {
                cts_AryPatnCycle.Cancel();
                while (bArrayPatnCycleTaskRunning) { System.Threading.Thread.Sleep(100); }
            }
            
            // Beat work is stopped for every mode. Beat mode restarts it after setting the
            // pattern.
            if (beatObj != null)
            {
                beatObj.StartBeatWork(false);
                System.Threading.Thread.Sleep(100);
            }

            // Both flags are reset so that BeatCtrl calls in this switch reach beatObj, and so
            // that the cycle-flash selection is set only by PatternCycleFlash.
            bArrayPatternCycleFlashSelected = false;
            bSkipBeatCtrl = false;
            switch (LAryMode)
            {
                case LedArrayMode.Off:
                    // Off ignores the requested pattern and always sends ArrayPattern.Off with the
                    // given colors.
                    ret = mcu8295.SetLedArray(ArrayPattern.Off, _fgColor, _bgColor);
                    break;
                case LedArrayMode.NoChange:
                    ret = mcu8295.SetLedArray(_patn, _fgColor, _bgColor);
                    break;
                case LedArrayMode.Still:                                
                    ret = mcu8295.SetLedArray(_patn, _fgColor, _bgColor);
                    BeatCtrl(1);                    
                    break;
                case LedArrayMode.Flash:
                    BeatCtrl(1);                    
                    // Row it8295_sp of FlashTiming gives the on time in column 0 and the full
                    // period in column 2; the off time is the remainder. For example, an on time
                    // of 200 and a period of 1000 give iArrayFlashOffTime = 800.
                    iOnTime = LEDTiming.FlashTiming[it8295_sp, 0];
                    iPHCycleTime = LEDTiming.FlashTiming[it8295_sp, 2];
                    iArrayFlashOnTime = iOnTime;
                    iArrayFlashOffTime = iPHCycleTime - iOnTime;
                    // The pattern is written first, and the 100 ms pause comes before the flash
                    // task starts toggling it.
                    ret = mcu8295.SetLedArray(_patn, _fgColor, _bgColor);
                    System.Threading.Thread.Sleep(100);
                    StartArrayFlashTask();
                    break;
                case LedArrayMode.Beat:                    
                    ret = mcu8295.SetLedArray(_patn, _fgColor, _bgColor);
                    if (beatObj != null) { beatObj.StartBeatWork(true); }
                    break;
                case LedArrayMode.PatternCycle:                                        
                    // Cycle time is clamped to at least 100: 50 becomes 100, while 250 stays 250.
                    iArrayPatnCycleTime = CycleTime < 100 ? 100 : CycleTime;                    
                    // The array is seeded with Pattern1 whatever _patn was. ArrayPatternCycleTask
                    // then runs with the period in iArrayPatnCycleTime.
                    ret = mcu8295.SetLedArray(ArrayPattern.Pattern1, _fgColor, _bgColor);
                    BeatCtrl(1);
                    System.Threading.Thread.Sleep(100);
                    //[Team]Chg, create Task every time, not once at start.
                    cts_AryPatnCycle = new CancellationTokenSource();
                    CancellationTokenSource ctsCycle = cts_AryPatnCycle;
                    Task.Factory.StartNew(() => ArrayPatternCycleTask(), cts_AryPatnCycle.Token).ContinueWith((task) =>
                         {
                             try
                             {
                                // Clearing the running flag in the continuation lets the wait loop
                                // above, in a later SetLedArray call, finish once the task ends,
                                // whether it was cancelled, completed or faulted.
                                bArrayPatnCycleTaskRunning = false;
                                string s2p = string.Format("<======= ArrayPaternCycle Task mission completed，State：IsCanceled={0}, IsCompleted={1}, IsFaulted={2} =======>"
                                                            , task.IsCanceled, task.IsCompleted, task.IsFaulted);
                                LogFile.wrLog(s2p, true);
                             }
                             catch(AggregateException e)
                             {
                                LogFile.wrLog("[ex507]: " + e.Message, true);
                             }
                             finally
                             {
                                 // Disposing here means cts_AryPatnCycle must be reassigned before
                                 // the next StartNew; the field may already point at a newer
                                 // source if SetLedArray ran again, so the lambda disposes its
                                 // captured copy, not the field.
                                 ctsCycle.Dispose();
                             }
                         }
                    );
                    //[End_Team]
                    break;
                case LedArrayMode.PatternCycleFlash:
                    // This combines flashing with pattern cycling. It uses the same flash timing
                    // and the same 100 ms minimum cycle time as the Flash and PatternCycle cases.
                    bArrayPatternCycleFlashSelected = true;
                    iArrayPatnCycleTime = CycleTime < 100 ? 100 : CycleTime;
                    iOnTime = LEDTiming.FlashTiming[it8295_sp, 0];
                    iPHCycleTime = LEDTiming.FlashTiming[it8295_sp, 2];
                    iArrayFlashOnTime = iOnTime;
                    iArrayFlashOffTime = iPHCycleTime - iOnTime;
                    ret = mcu8295.SetLedArray(ArrayPattern.Pattern1, _fgColor, _bgColor);
                    System.Threading.Thread.Sleep(100);
                    BeatCtrl(1);
                    // Here StartArrayFlashTask is invoked on a thread-pool task, whereas Flash
                    // mode calls it directly on the caller's thread.
                    Task.Factory.StartNew(() => StartArrayFlashTask());

                    //[Team]Chg, create Task every time, not once at start.
                    cts_AryPatnCycle = new CancellationTokenSource();
                    CancellationTokenSource ctsCycleFlash = cts_AryPatnCycle;
                    Task.Factory.StartNew(() => ArrayPatternCycleTask(), cts_AryPatnCycle.Token).ContinueWith((task) =>
                         {
                             try
                             {
                                bArrayPatnCycleTaskRunning = false;
                                string s2p = string.Format("<======= ArrayPaternCycleFlash Task mission completed，State：IsCanceled={0}, IsCompleted={1}, IsFaulted={2} =======>"
                                                            , task.IsCanceled, task.IsCompleted, task.IsFaulted);
                                LogFile.wrLog(s2p, true);
                             }
                             catch(AggregateException e)
                             {
                                LogFile.wrLog("[ex508]: " + e.Message, true);
                             }
                             finally
                             {
                                 // Disposes the source captured for this start, for the same
                                 // reason given for ctsCycle above.
                                 ctsCycleFlash.Dispose();
                             }
                         }
                    );
                    //[End_Team]
                    break;
                default:
                    // Unlisted modes return before the current mode and colors are recorded, so
                    // the stored state stays as it was.
                    return ERROR_INVALID_OPERATION;
            }

            // The mode and colors are recorded even when the MCU call returned a nonzero code.
            ledArryCurMode = LAryMode;
            AryFgColor = _fgColor;
            AryBgColor = _bgColor;
            return ret;
        }

        /// <summary>
        /// Forwards a beat control value to beatObj unless beat control is being skipped. A missing
        /// beatObj makes this a no-op.
        /// </summary>
        public void BeatCtrl(int _iCtrl)
        {
            if (beatObj != null)
            {
                if (!bSkipBeatCtrl)
                {
                    beatObj.BeatCtrl(_iCtrl);
                }else{
                    LogFile.wrLog("[msg_842]: Skip BeatCtrl", false);
                }
            }
        }

        //Read Nuvoton 256 bytes SPD data, write back SPD data did not implement.
        public void tReadSPD()
        {
            // Each read overwrites outData and the value is not kept. The loop only times 256
            // single-byte reads at device address 0xA2, offsets 0 to 255.
            byte outData = 0;
            System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();
            for (int offset = 0; offset < 256; offset++)
            {
                InvkSMBCtrl.MCU_Rw(0xA2, (byte)offset, 0, ref outData, 1, 0);
            }
            stopWatch.Stop();
            Console.WriteLine("");
            Console.WriteLine("##### ReadByte spent {0} ms #####", stopWatch.ElapsedMilliseconds);
        }
        
        public uint ReadEzSetup()
        {
            // Returns the raw EZ Setup check result. Initial_v4 treats 0 as supported.
            return InvkSMBCtrl.ChkEzSetupSupport();

        }

        /// <summary>
        /// Maps the generic LED mode onto an IT8297 fan-box effect; Off and DarkOff both map to
        /// Off. Modes not listed, or a missing fanboxObj, give ERROR_INVALID_OPERATION. Mapped
        /// modes return 0 whatever SetLedEffect does.
        /// </summary>
        public uint SetFanbox(LedMode _LMode, int _color, int _sp_Lv, int _bri_Lv)
        {
            uint ret = 0;
            if (fanboxObj != null)
            {
                switch (_LMode)
                {
                    case LedMode.Off:
                    case LedMode.DarkOff:
                        fanboxObj.SetLedEffect(LMode_8297.Off, _color, _sp_Lv, _bri_Lv, true);
                        break;
                    case LedMode.StillMode:
                        fanboxObj.SetLedEffect(LMode_8297.Static, _color, _sp_Lv, _bri_Lv, true);
                        break;
                    case LedMode.BreathMode:
                        fanboxObj.SetLedEffect(LMode_8297.Pulse, _color, _sp_Lv, _bri_Lv, true);
                        break;
                    case LedMode.FlashMode:
                        fanboxObj.SetLedEffect(LMode_8297.Flash, _color, _sp_Lv, _bri_Lv, true);
                        break;
                    case LedMode.DFlashMode:
                        fanboxObj.SetLedEffect(LMode_8297.DFlash, _color, _sp_Lv, _bri_Lv, true);
                        break;
                    case LedMode.AutoMode:
                        fanboxObj.SetLedEffect(LMode_8297.ColorCycle, _color, _sp_Lv, _bri_Lv, true);
                        break;
                    default:
                        ret = ERROR_INVALID_OPERATION;
                        break;
                }
            }
            else
            {
                ret = ERROR_INVALID_OPERATION;
            }
            return ret;
        }
        
        public uint SaveToFanbox()
        {
            uint ret = 0;
            if (fanboxObj != null)
            {
                // Returns the fan box's own save result; with no fan box object,
                // ERROR_INVALID_OPERATION is returned.
                ret = fanboxObj.SaveSetting();
            }
            else
            {
                return ERROR_INVALID_OPERATION;
            }
            return ret;
        }

        public string Get_Graphic_name()
        {
            try
            {
                // Falls back to the fixed label "Graphics Card" when no peripheral object exists,
                // and to an empty string if reading the name throws.
                if (gb_led_periphs != null)
                {
                    return gb_led_periphs.GraphicsName;
                }
                else
                {
                    return "Graphics Card";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public uint Call_GvATC800Monitor(int iOn, int iRange, int iLedCount)
        {
            uint ret = ERROR_INVALID_OPERATION;
            GVLED_RESULT gv_led_ret = GVLED_RESULT.GV_LED_API_FAIL;
            if (gb_led_periphs != null)
            {
                gv_led_ret = gb_led_periphs.call_gvatc800monitor(iOn, iRange, iLedCount);
                // Only GV_LED_API result 0 becomes success (0); every other result, and a null
                // peripheral object, becomes ERROR_INVALID_OPERATION.
                ret = (((uint)gv_led_ret == 0) ? 0 : ERROR_INVALID_OPERATION);
            }
            return ret;
        }

        //[K73]Add
        public void RescanGBLedPeripherals()
        {
            // Rescans only after the peripheral object initialized successfully. AssignExtLedDev
            // runs afterwards so that external LED devices are re-linked to the new scan.
            if (gb_led_periphs != null && gb_led_periphs.bInitSucc)
            {
                gb_led_periphs.Rescan();
                AssignExtLedDev();
            }
        }

        /// <summary>
        /// Fills a six-element array with digital-strip calibration RGB values: strip 0 in indices
        /// 0-2, strip 1 in indices 3-5. Returns false when IT8297 is not in use or the array length
        /// is not 6.
        /// </summary>
        public bool GetDStripCalVal(ref int[] cal_arry)
        {
            bool ret = true;
            if (bUseIT8297 && mcu8297 != null)
            {
                if (cal_arry.Length != 6)
                {
                    return false;
                }

                cal_arry[0] = mcu8297.Cal_For_DStrip0.R;
                cal_arry[1] = mcu8297.Cal_For_DStrip0.G;
                cal_arry[2] = mcu8297.Cal_For_DStrip0.B;
                if (mcu8297.chip_ver == IT8297.MCU_8297.ChipVer.BX)
                {
                    cal_arry[3] = mcu8297.Cal_For_DStrip1.R;
                    cal_arry[4] = mcu8297.Cal_For_DStrip1.G;
                    cal_arry[5] = mcu8297.Cal_For_DStrip1.B;
                }
                else
                {
                    // Only BX chips have a second calibrated strip. Other versions get -1 in
                    // indices 3-5 so that callers can tell the values are absent.
                    cal_arry[3] = cal_arry[4] = cal_arry[5] = -1;
                }
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// selectStrip is a bit mask: bit 1 selects strip 1, bit 2 selects strip 2. For example, 3
        /// on a non-BX chip initializes strip 1 and then returns false at the strip-2 check, even
        /// though strip 1 was set up.
        /// </summary>
        public bool InitDStripDirectCtrl(int selectStrip,int max_led_count)
        {
            bool retVal = false;
            if (!bUseIT8297 || mcu8297 == null) { return false;}

            if ((selectStrip & 1) != 0)
            {
                mcu8297.init_dstrip_direct_control(1, max_led_count);
                retVal = true;
            }

            if ((selectStrip & 2) != 0)
            {
                if(mcu8297.chip_ver != IT8297.MCU_8297.ChipVer.BX) {return false;}
                mcu8297.init_dstrip_direct_control(2, max_led_count);
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Detects the LED hardware and creates the matching controller. It returns true when a
        /// controller path was chosen. It first records EZ Setup support and the BIOS setup
        /// strings, which enable the BIOS power-state writers above.
        /// </summary>
        private bool Initial_v4()
        {
            uint retVel = 0;
            int Handle = -1;
            int iSetupDataLen = 0;
            StringBuilder sModeSBuilder = new StringBuilder(512);
            StringBuilder sPowerSBuilder = new StringBuilder(512);
            
            // A zero result from LedFuncSupported ends initialization with no controller built.
            if (LedFuncSupported() == 0)
            {
                return false;
            }
            
            retVel = InvkSMBCtrl.ChkEzSetupSupport();
            if (retVel == 0)
            {
                bEZSetupSupport = true;

                iSetupDataLen = InvkSMBCtrl.GetLedSetupDataLength();
                // A length of -1 or 0 means no data of that kind. Only a positive length fetches
                // the string and, for the power data, sets the matching support flag.
                if (iSetupDataLen != -1 && iSetupDataLen != 0)
                {
                    InvkSMBCtrl.GetLedModeSetupData(sModeSBuilder, 512);
                    sLedModeSetupData = sModeSBuilder.ToString();
                }
                
                iSetupDataLen = InvkSMBCtrl.GetLedPwrSteSetupDataLength();
                if (iSetupDataLen != -1 && iSetupDataLen != 0)
                {
                    bSupLedPwrStateSave = true;
                    InvkSMBCtrl.GetLedPwrStateSetupData(sPowerSBuilder, 512);
                    sLedPwrStaSetupData = sPowerSBuilder.ToString();
                }

                iSetupDataLen = InvkSMBCtrl.GetLedPwrOnSteSetupDataLength();
                if (iSetupDataLen != -1 && iSetupDataLen != 0)
                {
                    bSupLedPwrOnStateSave = true;
                    InvkSMBCtrl.GetLedPwrOnStateSetupData(sPowerSBuilder, 512);
                    sLedPwrOnStaSetupData = sPowerSBuilder.ToString();
                }
            }
            else
            {
                // Without EZ Setup, the three setup strings are set to empty and the power-state
                // support flags keep whatever value they already had.
                bEZSetupSupport = false;
                sLedModeSetupData = "";
                sLedPwrStaSetupData = "";
                sLedPwrOnStaSetupData = "";
            }
            
            if (siv_Pid == 1)     //A520
            {
                // LedFuncType 5 to 8 uses the multi-MCU path: one MCU object per entry in
                // MCU_Addr, up to NumOfMcu, each queried for its running state. Only lstMcu[0] is
                // used for the firmware version.
                if (LedFuncType >= 5 && LedFuncType < 9)
                {
                    for (int McuAddrIndex = 0; McuAddrIndex < NumOfMcu; McuAddrIndex++)
                    {
                        MCU mcu = new MCU(MCU_Addr[McuAddrIndex]);
                        mcu.GetRunningState();
                        this.lstMcu.Add(mcu);
                    }                    

                    int FwVersion = -1;
                    int FwBuildVersion = -1;
                    retVel = lstMcu[0].GetFWVersion(1, ref FwVersion);
                    retVel = lstMcu[0].GetFWVersion(2, ref FwBuildVersion);
                    if (FwVersion != -1 && FwBuildVersion != -1)
                    {
                        // Packs the version into the high 16 bits and the build into the low 16
                        // bits. For example, version 2 and build 5 give (2 << 16) + 5 = 131077,
                        // which is stored under MCUFwVer. If either read left -1, nothing is
                        // stored.
                        FwVersion = FwVersion << 16;
                        FwVersion = FwVersion + FwBuildVersion;

                        SetRegVal("MCUFwVer", FwVersion);
                    }
                    
                    // Defaults and RGB calibration run on a background task, so Initial_v4 returns
                    // true before they finish. On the first run, defaults are saved; otherwise
                    // they are loaded.
                    Task.Factory.StartNew(() =>
                    {
                        LogFile.wrLog("Iniital Task Started.", false);

                        bool bFirstRun = IsFirstRun();
                        if (bFirstRun)
                        {
                            SaveDefault();
                        }
                        else
                        {
                            LoadDefault();                            
                        }
                        RGB_Calibration_Task();
                    });
                    
                    return true;
                }
                else if (LedFuncType == 4)
                {
                    return false;
                }
                else
                {
                    // Any LedFuncType other than 4 or 5-8 (for example 0-3 or 9+) uses the
                    // GPIO-based MncLedCtrl with GPIO type 2.
                    mncLedObj = new MncLedCtrl();
                    mncLedObj.iManufacter = (int)m_Platform;
                    mncLedObj.uPid = siv_Pid;
                    mncLedObj.GpioPinConfigType = ioPinConfigType;
                    mncLedObj.iGpioType = 2;
                    LoadRgbStripPDef();
                    return true;
                }
            }
            else if (siv_Pid == 2)
            {
                if (LedFuncType > 0)
                {
                    // siv_Pid 2 always uses the IT8295 controller when any LED function type is
                    // reported, and marks iLedFunc as 1.
                    mcu8295 = new MCU_8295(LedIdv4, it8295_max_divs, MB_Id, CurrentPath);
                    iLedFunc = 1;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (siv_Pid == 3)      //B550
            {
                // UseIT8295 picks the controller: 1 means IT8295, 0 means the GPIO controller, and
                // any other value fails initialization.
                iLedFunc = UseIT8295();
                if (iLedFunc == 1)
                {
                    mcu8295 = new MCU_8295(LedIdv4, it8295_max_divs, MB_Id, CurrentPath);
                    return true;
                }
                else if(iLedFunc == 0)
                {
                    mncLedObj = new MncLedCtrl();
                    mncLedObj.iManufacter = (int)m_Platform;
                    mncLedObj.uPid = siv_Pid;
                    mncLedObj.uChipId = uChipId;
                    mncLedObj.GpioPinConfigType = ioPinConfigType;
                    // A_B450 boards use GPIO type 2; all other boards on this path use type 1.
                    if (MB_Id == MBIdentify.A_B450)
                    {
                        mncLedObj.iGpioType = 2;
                    }
                    else
                    {
                        mncLedObj.iGpioType = 1;
                    }
                    LoadRgbStripPDef();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (siv_Pid >= 4)
            {
                // For siv_Pid 4 and above, the controller is detected rather than derived from
                // LedFuncType. UNKNOWN fails, and any detected value other than IT8297 or IT8688
                // builds no controller but still returns true.
                LedCtrlBy = GetLedCtrlBy();
                if (LedCtrlBy == LED_CTRL_BY.UNKNOWN)
                {
                    return false;
                }

                switch (LedCtrlBy)
                {
                    case LED_CTRL_BY.IT8297:
                        {
                            bUseIT8297 = true;
                            // For IT8297, a connection must exist, and a motherboard device must
                            // appear in cdevlist. The handle then indexes MyReportLength to give
                            // the report length for MCU_8297.
                            bool bRet = Connect_To_IT8297();
                            if (!bRet)
                            {
                                LogFile.wrLog("[*** fatal_err_082 ***]: Inital_v4(), Connect_To_IT8297() return fail.", true);
                                return false;
                            }

                            Handle = Get97Handle(IT8297.McuOnDevice.Motherboard);
                            if (Handle == -1)
                            {
                                LogFile.wrLog("[*** fatal_err_083 ***]: Inital_v4(), Get97Handle() get handle fail.", true);
                                return false;
                            }

                            mcu8297 = new MCU_8297(Handle, MyReportLength[Handle].FeatureLength, LedIdv4, MB_Id, CurrentPath);
                            // A firmware version of 0 is treated as unread and is not cached or
                            // written to the registry.
                            if (mcu8297.uFwVer != 0)
                            {
                                McuFwVer = mcu8297.uFwVer;
                                SetRegVal("MCUFwVer", (int)mcu8297.uFwVer);
                            }

                            break;
                        }
                    case LED_CTRL_BY.IT8688:
                        {
                            mncLedObj = new MncLedCtrl();
                            mncLedObj.iManufacter = (int)m_Platform;
                            mncLedObj.uPid = siv_Pid ;
                            mncLedObj.uChipId = uChipId;
                            mncLedObj.GpioPinConfigType = ioPinConfigType;
                            break;
                        }                    
                }
                return true;
            }
            // Any siv_Pid not matched above, such as 0, ends without a controller.
            return false;
        }
        
        private bool IsFirstRun()
        {                
            bool bFirstRun = false;
            object result1 = new object();
            uint retVel = 0;
                // The first run is reported only when the registry read succeeds and the value
                // equals 1. A failed read counts as not first run, so defaults are loaded instead
                // of saved.
                retVel = GetRegVal("IsFirstRun", ref result1);
                if (retVel == 0)
                {
                    if ((int)result1 == 1)
                    {
                        bFirstRun = true;
                    }
                }

            return bFirstRun;
        }
        
        /// <summary>
        /// Sets m_Platform from the first CPU's name in the registry, matching "intel" or "amd" in
        /// any letter case. A missing key or empty name gives ERROR_INVALID_OPERATION. A name
        /// matching neither leaves m_Platform unchanged but still returns 0.
        /// </summary>
        private uint GetPlatform()
        {
            uint ret = 0;
            RegistryKey processorRegKey = Registry.LocalMachine;
            string sRegPath = @"HARDWARE\DESCRIPTION\System\CentralProcessor\0";
            
            try
            {
                processorRegKey = processorRegKey.OpenSubKey(sRegPath);
                if (processorRegKey != null)
                {
                    string proName = (String)processorRegKey.GetValue("ProcessorNameString", "");
                    if (!String.IsNullOrEmpty(proName))
                    {
                        if (proName.ToLower().Contains("intel"))
                        {
                            m_Platform = PLATFORM.Intel;
                        }
                        else if (proName.ToLower().Contains("amd"))
                        {
                            m_Platform = PLATFORM.AMD;
                        }
                    }
                    else
                    {
                        ret = ERROR_INVALID_OPERATION;
                    }
                }
                else
                {
                    ret = ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception e)
            {
                ret = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex391]: GetPlatform(), " + e.Message, true);
            }
            finally
            {
                if (processorRegKey != null) {processorRegKey.Close();}
            }
            return ret;
        }
        
        /// <summary>
        /// Returns the device number of the first connected device of the given type, or -1 if the
        /// list is null or no entry matches. Initial_v4 treats -1 as a fatal failure.
        /// </summary>
        private int Get97Handle(IT8297.McuOnDevice devType)
        {
            int deviceNumber = -1;
            if (cdevlist == null)
            {
                return -1;
            }

            foreach (Connected_Devices cDev in cdevlist)
            {
                if (cDev.device == devType)
                {
                    deviceNumber = cDev.devNum;
                    break;
                }
            }
            return deviceNumber;
        }
    }
}
