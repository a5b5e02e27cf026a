/*
 * Switches the board LEDs and the synchronised peripherals of LedObject to one LedMode, along two
 * controller paths. SetLedMode_IT7236 works on the lstMcu list, either on every MCU (bSetAll) or
 * on one division of one MCU. SetLedMode_IT8295 drives the single mcu8295 object and, when its
 * board gate fails, falls back to mncLedObj mono control. Both first stop any running beat work
 * and, on their RGB branches, the random task and the periodic timers. Most modes then record the
 * mode in EasyState and push matching modes to gb_led_periphs, RAM, VGA and the device objects,
 * the last of these on pool tasks; both methods require LedVer 4.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace LedLib2
{
    public partial class LedObject
    {
        #region IT7236

        /// <summary>
        /// Returns false only when LedVer is not 4; every other call returns true, including a mode
        /// no case handles, so the result never reports whether a hardware call worked. With
        /// bSetAll true the mode goes to all MCUs and synced targets; with it false only division
        /// iDivision of lstMcu[iMcu] changes, and iMcu must be a valid index. Off, Still, Breath
        /// and Beat split on LedFuncType: 5 to 8 uses the MCU list, 4 changes nothing (not even
        /// bBeat), and any other value goes to mncLedObj.
        /// </summary>
        bool SetLedMode_IT7236(bool bSetAll, int iMcu, int iDivision, LedMode LMode)
        {
            uint uRes = 0;
            if (LedVer != 4)
                return false;

            // Any running beat work is stopped before each mode change; among the cases below,
            // only BeatMode on the mncLedObj branch starts it again.
            if(beatObj!=null)
            {
                if (beatObj.bBeatWorking == true)
                {
                    beatObj.StartBeatWork(false);
                }
            }

            // LedFuncType 5 to 8 marks the MCU-list boards; for them the random task and all five
            // timers are stopped before the new mode is written. The Auto, Flash, DFlash, Random
            // and Wave cases below run without this range check, so on other board types they
            // change the MCUs while the timers keep running.
            if (LedFuncType >= 5 && LedFuncType < 9)
            {
                // selected_Mcu and selected_Divs are stored even when bSetAll is true, in which
                // case iMcu and iDivision are otherwise unused.
                selected_Mcu = iMcu;
                selected_Divs = iDivision;

                // Clearing bRandom before StopRandomTask means later calls skip this block until
                // RandomMode sets the flag again.
                if (bRandom == true)
                {
                    bRandom = false;
                    StopRandomTask();
                }

                // Each timer is stopped only if enabled, and nothing in this method restarts any
                // of them.
                if (cpuusageTimer.Enabled == true)
                {
                    cpuusageTimer.Stop();
                }

                if (hwmTimer.Enabled == true)
                {
                    hwmTimer.Stop();
                }

                if (lanSpeedTimer.Enabled == true)
                {
                    lanSpeedTimer.Stop();
                }

                if (DayTimeTimer.Enabled == true)
                {
                    DayTimeTimer.Stop();
                }

                if (SyncTimer.Enabled == true)
                {
                    SyncTimer.Stop();
                }
            }

            // A mode with no case here leaves every target as it was and the method still returns
            // true.
            switch (LMode)
            {
                case LedMode.Off:
                    
                    LogFile.wrLog(" ##### Set LedMode.Off ##### ",false);
                    if (LedFuncType >= 5 && LedFuncType < 9)
                    {
                        bBeat = false;
                        // The full turn-off order is gb_led_periphs, then a pool task for the
                        // external device objects, then RAM, then TurnOffAll for the MCUs; only
                        // the pool task can finish after the method returns.
                        if (bSetAll == true)
                        {
                            if(gb_led_periphs!=null)
                            gb_led_periphs.DarkOff(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL);

                            // Fenrotor, GarleLix and Creative devices are switched off on a pool
                            // task so slow peripheral calls do not hold up the board itself; their
                            // order relative to the MCU turn-off is not guaranteed.
                            Task.Factory.StartNew(() =>
                            {
                                // Unlike cm_ldev_obj and cr_ldev_obj, fenrotor_ldev_obj is not
                                // null-checked here, so bSyncFenrotorLedDevs being true implies it
                                // exists.
                                if (bSyncFenrotorLedDevs == true)
                                {
                                    fenrotor_ldev_obj.TurnOff();
                                }

                                if ((cm_ldev_obj != null) && (bSyncCMLedDevs == true))
                                {
                                    cm_ldev_obj.TurnOff();
                                }

                                if ((cr_ldev_obj != null) && (bSyncCRLedDevs == true))
                                {
                                    cr_ldev_obj.TurnOffAll();
                                }

                            });

                            // ram_led_obj is used without a null check, so bSyncRAM being true
                            // requires the object to exist.
                            if (bSyncRAM == true)
                            {
                                ram_led_obj.TurnOffRamLed();
                            }

                            TurnOffAll();
                        }
                        else
                        {
                            // Single-division off darkens the division, calls Start(false) on its
                            // MCU and then ReloadSetting, as the other MCU paths end with a
                            // reload.
                            LED_V4.MCU mcu = lstMcu[iMcu];

                            mcu.Division_DarkOff(iDivision);
                            mcu.Start(false);
                            mcu.ReloadSetting();
                        }
                    }
                    else
                    {
                        // Non-MCU boards other than type 4 get the integer value of LMode as their
                        // mono mode and GPIO_Ctrl(0, 0, 0).
                        if (LedFuncType != 4)
                        {
                            bBeat = false;
                            mncLedObj.SetMonoLedMode((int)(LMode));
                            mncLedObj.GPIO_Ctrl(0, 0, 0);
                        }
                    }
                    break;

                case LedMode.StillMode:
                    
                    LogFile.wrLog(" ##### Set LedMode.Still ##### ", false);
                    if (LedFuncType >= 5 && LedFuncType < 9)
                    {
                        bBeat = false;
                        if (bSetAll == true)
                        {
                            // TurnOffAll runs before any MCU receives the new mode, and EasyState
                            // records Normal activity with Still as the division mode.
                            TurnOffAll();
                            EasyState.ActMode = McuActMode.Normal;
                            EasyState.DivMode = LedMode.StillMode;


                            if (gb_led_periphs != null)
                            {
                                // gb_led_periphs receives the peripheral counterpart of each mode
                                // across both methods: STATIC for Still and IT7236 Beat, PULSING
                                // for Breath, COLOR_CYCLE for Auto, FLASH and DFLASH for the two
                                // flash modes.
                                gb_led_periphs.SetPeriphsMode(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                    GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC);
                            }

                            // The device sync calls run one after another on a pool task, so the
                            // MCUs below may be programmed before they finish.
                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LMode, 0, false);
                                // GarleLix devices receive the current division colour as a
                                // packed ARGB value, for example opaque red gives 0xFFFF0000.
                                SyncGarleLixLDev(LMode, (uint)(EasyState.DivColor.ToArgb()));
                                SyncCreativeLDev(LMode, 0, false);
                            });

                            if (bSyncRAM == true)
                            {
                                // The fifth SetLEDEffect argument follows the mode in both
                                // methods: 1 for Still, 2 for Breath, 3 for Flash, 4 for DFlash
                                // and 5 for Auto, with -1 for the other four.
                                uRes = ram_led_obj.SetLEDEffect(-1, -1, -1, -1, 1, false);
                            }
                            
                            // Two passes: every MCU gets its still settings before any MCU is
                            // reloaded; Breath, Flash, DFlash and Random use the same two-pass
                            // order.
                            foreach (LED_V4.MCU mcu in lstMcu)
                            {
                                mcu.Set_Mcu_StillMode();
                            }

                            foreach (LED_V4.MCU mcu in lstMcu)
                            {
                                mcu.ReloadSetting();
                            }
                        }
                        else
                        {
                            // Only the chosen division is set to still; the other divisions of
                            // this MCU and all other MCUs keep their modes.
                            LED_V4.MCU mcu = lstMcu[iMcu];

                            mcu.Set_Div_StillMode(iDivision);
                            mcu.ReloadSetting();

                            lstMcu[iMcu] = mcu;
                        }
                    }
                    else
                    {
                        if (LedFuncType != 4)
                        {
                            bBeat = false;
                            mncLedObj.SetMonoLedMode((int)(LMode));
                        }
                    }
                    break;

                case LedMode.BreathMode:

                    LogFile.wrLog(" ##### Set LedMode.Breath ##### ", false);
                    if (LedFuncType >= 5 && LedFuncType < 9)
                    {
                        bBeat = false;
                        if (bSetAll == true)
                        {
                            // Breath also starts from TurnOffAll, and its pool task skips
                            // SyncGarleLixLDev, which Still and Auto call.
                            TurnOffAll();
                            EasyState.ActMode = McuActMode.Normal;
                            EasyState.DivMode = LedMode.BreathMode;


                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPeriphsMode(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                    GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.PULSING);
                            }

                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LMode, 0, false);
                                SyncCreativeLDev(LMode, 0, false);
                            });

                            if (bSyncRAM == true)
                            {
                                uRes = ram_led_obj.SetLEDEffect(-1, -1, -1, -1, 2, false);
                            }
                            
                            foreach (LED_V4.MCU mcu in lstMcu)
                            {
                                mcu.Set_Mcu_BreathMode();
                            }

                            foreach (LED_V4.MCU mcu in lstMcu)
                            {
                                mcu.ReloadSetting();
                            }
                        }
                        else
                        {
                            // As in Still, only one division changes; iMcu outside lstMcu throws
                            // before anything is sent.
                            LED_V4.MCU mcu = lstMcu[iMcu];

                            mcu.Set_Div_BreathMode(iDivision, false);
                            mcu.ReloadSetting();
                        }
                    }
                    else
                    {
                        if (LedFuncType != 4)
                        {
                            bBeat = false;
                            mncLedObj.SetMonoLedMode((int)(LMode));
                        }
                    }
                    break;

                case LedMode.BeatMode:

                    LogFile.wrLog(" ##### Set LedMode.Beat ##### ", false);
                    if (LedFuncType >= 5 && LedFuncType < 9)
                    {
                        bBeat = true;
                        // Beat does not call TurnOffAll and does not sync RAM, VGA or the device
                        // objects; gb_led_periphs is put in STATIC.
                        if (bSetAll == true)
                        {
                            EasyState.ActMode = McuActMode.Beat;
                            EasyState.DivMode = LedMode.BeatMode;

                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPeriphsMode(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                    GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC);
                            }

                            // The MCUs are first put in still mode and reloaded, ApplyAll_v4 runs
                            // on that state, and only then does each MCU switch to beat mode and
                            // reload a second time.
                            foreach (LED_V4.MCU mcu in lstMcu)
                            {
                                mcu.Set_Mcu_StillMode();
                            }

                            foreach (LED_V4.MCU mcu in lstMcu)
                            {
                                mcu.ReloadSetting();
                            }
                            
                            ApplyAll_v4();

                            for (int loop = 0; loop < lstMcu.Count; loop++)
                            {
                                LED_V4.MCU mcu = lstMcu[loop];

                                mcu.Set_Mcu_BeatMode();
                                mcu.ReloadSetting();

                                lstMcu[loop] = mcu;
                            }
                        }
                        else
                        {
                            LED_V4.MCU mcu = lstMcu[iMcu];

                            mcu.Set_Div_BeatMode(iDivision);
                            mcu.ReloadSetting();
                        }
                    }
                    else
                    {
                        // On the mncLedObj boards Beat also restarts beatObj's beat work stopped
                        // at the top; beatObj is used here without a null check, so it must exist
                        // on this branch.
                        if (LedFuncType != 4)
                        {
                            bBeat = true;
                            mncLedObj.SetMonoLedMode((int)(LMode));
                            beatObj.StartBeatWork(true);
                        }
                    }
                    break;

                case LedMode.AutoMode:

                    LogFile.wrLog(" ##### Set LedMode.Auto ##### ", false);
                    bBeat = false;
                    // Auto has no LedFuncType check and always works on lstMcu.
                    if (bSetAll == true)
                    {
                        EasyState.ActMode = McuActMode.Normal;
                        EasyState.DivMode = LedMode.AutoMode;


                        if (gb_led_periphs != null)
                        {
                            gb_led_periphs.SetPeriphsMode(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.COLOR_CYCLE);
                        }

                        Task.Factory.StartNew(() =>
                        {
                            SyncFenrotorLDev(LMode, 0, false);
                            SyncGarleLixLDev(LMode, 0);
                        });

                        if (bSyncRAM == true)
                        {
                            uRes = ram_led_obj.SetLEDEffect(-1, -1, -1, -1, 5, false);
                        }

                        // First pass: each MCU gets Start(false), a colour table filled with
                        // Color.Red, still mode and a reload.
                        for (int loop = 0; loop < lstMcu.Count; loop++)
                        {
                            LED_V4.MCU mcu = lstMcu[loop];

                            mcu.Start(false);
                            mcu.FillMCUColorTable(Color.Red, 0, true);
                            mcu.Set_Mcu_StillMode();
                            mcu.ReloadSetting();
                        }

                        // AllStart is issued through lstMcu[0] only, so this path needs a
                        // non-empty lstMcu; ChkWLedState then runs with the MCUs in the red still
                        // state.
                        lstMcu[0].AllStart();
                        
                        ChkWLedState();

                        // Start(false) is issued to each MCU again after AllStart and before auto
                        // mode is set in the last pass.
                        foreach (LED_V4.MCU mcu in lstMcu)
                        {
                            mcu.Start(false);
                        }
                        
                        for (int loop = 0; loop < lstMcu.Count; loop++)
                        {
                            LED_V4.MCU mcu = lstMcu[loop];
                            mcu.Set_Mcu_AutoMode();
                            mcu.ReloadSetting();

                            lstMcu[loop] = mcu;
                        }
                    }
                    else
                    {
                        // A single division gets Start(false) on its whole MCU before the division
                        // is set to auto.
                        LED_V4.MCU mcu = lstMcu[iMcu];

                        mcu.Start(false);
                        mcu.Set_Div_AutoMode(iDivision, false);
                        mcu.ReloadSetting();
                    }
                    break;

                case LedMode.FlashMode:

                    LogFile.wrLog(" ##### Set LedMode.Flash ##### ", false);
                    bBeat = false;
                    if (bSetAll == true)
                    {
                        // Flash sets gb_led_periphs before TurnOffAll, whereas Still, Breath and
                        // DFlash set it after; neither Flash nor DFlash syncs the external device
                        // objects or VGA.
                        if (gb_led_periphs != null)
                        {
                            gb_led_periphs.SetPeriphsMode(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.FLASH);
                        }

                        TurnOffAll();
                        EasyState.ActMode = McuActMode.Normal;
                        EasyState.DivMode = LedMode.FlashMode;

                        if (bSyncRAM == true)
                        {
                            uRes = ram_led_obj.SetLEDEffect(-1, -1, -1, -1, 3, false);
                        }
                        
                        foreach (LED_V4.MCU mcu in lstMcu)
                        {
                            mcu.Set_Mcu_FlashMode();
                        }

                        foreach (LED_V4.MCU mcu in lstMcu)
                        {
                            mcu.ReloadSetting();
                        }
                    }
                    else
                    {
                        LED_V4.MCU mcu = lstMcu[iMcu];

                        // Set_Div_FlashMode serves both flash modes; the third argument is false
                        // here and true in DFlashMode.
                        mcu.Set_Div_FlashMode(iDivision, false, false);
                        mcu.ReloadSetting();
                    }
                    break;

                case LedMode.DFlashMode:

                    LogFile.wrLog(" ##### Set LedMode.DFlash ##### ", false);
                    bBeat = false;
                    if (bSetAll == true)
                    {
                        TurnOffAll();
                        EasyState.ActMode = McuActMode.Normal;
                        EasyState.DivMode = LedMode.DFlashMode;

                        if (gb_led_periphs != null)
                        {
                            gb_led_periphs.SetPeriphsMode(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.DFLASH);
                        }

                        if (bSyncRAM == true)
                        {
                            uRes = ram_led_obj.SetLEDEffect(-1, -1, -1, -1, 4, false);
                        }
                        
                        foreach (LED_V4.MCU mcu in lstMcu)
                        {
                            mcu.Set_Mcu_DFlashMode();
                        }

                        foreach (LED_V4.MCU mcu in lstMcu)
                        {
                            mcu.ReloadSetting();
                        }
                    }
                    else
                    {
                        LED_V4.MCU mcu = lstMcu[iMcu];

                        mcu.Set_Div_FlashMode(iDivision, false, true);
                        mcu.ReloadSetting();
                    }
                    break;

                case LedMode.RandomMode:
                    
                    LogFile.wrLog(" ##### Set LedMode.Random ##### ", false);
                    // Random ignores bSetAll and LedFuncType and always changes every MCU. No
                    // random task is started in this method; bRandom is the flag the next call
                    // tests before calling StopRandomTask.
                    bRandom = true;
                    bBeat = false;
                    EasyState.ActMode = McuActMode.Normal;
                    EasyState.DivMode = LedMode.RandomMode;

                    foreach (LED_V4.MCU mcu in lstMcu)
                    {
                        mcu.Set_Mcu_RandomMode();
                    }

                    foreach (LED_V4.MCU mcu in lstMcu)
                    {
                        mcu.ReloadSetting();
                    }

                    break;

                case LedMode.WaveMode:
                    LogFile.wrLog(" ##### Set LedMode.Wave ##### ", false);
                    bBeat = false;
                    EasyState.ActMode = McuActMode.Normal;
                    EasyState.DivMode = LedMode.WaveMode;

                    // With bSyncVGA the VGA LEDs are switched to Off on a pool task, which may
                    // finish before or after the MCUs below.
                    if (bSyncVGA == true)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            uRes = vgaObj.SetVLedMode(-1, VLED_STYLE.Off, -1, false);

                            vgaObj.ApplySetting();
                        });
                    }

                    // Only list positions 2 and 3 run a wave, with arguments 2 and 4; every other
                    // MCU gets MCU_Off(true) and no reload. With three MCUs, for example,
                    // positions 0 and 1 go off and only position 2 waves.
                    for (int loop = 0; loop < lstMcu.Count; loop++)
                    {
                        LED_V4.MCU mcu = lstMcu[loop];

                        if (loop == 2)
                        {
                            mcu.Start(false);

                            mcu.Set_Mcu_WaveMode(2);
                            mcu.ReloadSetting();
                        }
                        else if (loop == 3)
                        {
                            mcu.Start(false);

                            mcu.Set_Mcu_WaveMode(4);

                            mcu.ReloadSetting();
                        }
                        else
                        {
                            mcu.MCU_Off(true);
                        }
                    }
                    break;
            }


            // The result does not depend on uRes or on any device call.
            return true;
        }

        #endregion

        #region IT8295 API
        
        /// <summary>
        /// Returns false when LedVer is not 4, when siv_Pid is below 2, for a mode the RGB switch
        /// has no case for, and on the mono branch for unlisted platforms or unsupported modes;
        /// otherwise true. bStartBeatWork lets a caller enter Beat without starting beatObj. iMcu
        /// and iDivision are never read; with bSetAll false the Off, Still, Breath, Beat, Auto and
        /// Flash cases change only bBeat.
        /// </summary>
        bool SetLedMode_IT8295(bool bSetAll, int iMcu, int iDivision, LedMode LMode, bool bStartBeatWork = true)
        {
            bool bRet = true;
            uint uRes = 0;

            if (LedVer != 4)
                return false;

            // siv_Pid 0 and 1 are rejected before anything is stopped; 2 and above continue.
            if (siv_Pid < 2)
                return false;

            // The scene task is stopped before the new mode; the RGB cases below call mcu8295
            // without this null check, so they need it to exist.
            if (mcu8295 != null)
            {
                mcu8295.StopSceneTask();
            }

            if (beatObj != null)
            {
                if (beatObj.bBeatWorking == true)
                {
                    beatObj.StartBeatWork(false);
                }
            }
            
            // The RGB branch runs when siv_Pid is exactly 2 with LedFuncType at least 1, or
            // whenever iLedFunc is 1. For example siv_Pid 3 with iLedFunc 0 goes to the mono
            // branch, as does siv_Pid 2 with LedFuncType 0 and iLedFunc 0.
            if (((siv_Pid == 2) && (LedFuncType >= 1)) || (iLedFunc == 1))
            {
                if (bRandom == true)
                {
                    bRandom = false;
                    StopRandomTask();

                    // Besides the random task, StartRandomTaskTimer is stopped here, which
                    // SetLedMode_IT7236 does not do.
                    if (StartRandomTaskTimer.Enabled == true)
                    {
                        StartRandomTaskTimer.Stop();
                    }
                }

                if (cpuusageTimer.Enabled == true)
                {
                    cpuusageTimer.Stop();
                }

                if (hwmTimer.Enabled == true)
                {
                    hwmTimer.Stop();
                }

                if (lanSpeedTimer.Enabled == true)
                {
                    lanSpeedTimer.Stop();
                }

                if (DayTimeTimer.Enabled == true)
                {
                    DayTimeTimer.Stop();
                }

                if (SyncTimer.Enabled == true)
                {
                    SyncTimer.Stop();
                }

                switch (LMode)
                {
                    case LedMode.Off:
                        
                        LogFile.wrLog(" ##### Set LedMode.Off ##### ", false);
                        bBeat = false;
                        if (bSetAll == true)
                        {
                            // Off darkens mcu8295 first on the calling thread; the pool task below
                            // also calls TurnOfAllGLedDev and null-checks every device object
                            // before use.
                            mcu8295.TurnOffLed(-1);

                            if(gb_led_periphs!=null)
                            gb_led_periphs.DarkOff(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL);

                            Task.Factory.StartNew(() =>
                            {
                                //this task is sync turn off gled mcu and turn off fenrotor led device.
                                TurnOfAllGLedDev();

                                if (fenrotor_ldev_obj != null)
                                {
                                    if (bSyncFenrotorLedDevs == true)
                                    {
                                        fenrotor_ldev_obj.TurnOff();
                                    }
                                }

                                if (cm_ldev_obj != null)
                                {
                                    if (bSyncCMLedDevs == true)
                                    {
                                        cm_ldev_obj.TurnOff();
                                    }
                                }

                                if ((cr_ldev_obj != null) && (bSyncCRLedDevs == true))
                                {
                                    cr_ldev_obj.TurnOffAll();
                                }
                            });

                            if (bSyncRAM == true)
                            {
                                ram_led_obj.TurnOffRamLed();
                            }


                            // The PCIe card is addressed only when its object exists and reports
                            // bCanControl; SetLedMode_IT7236 never touches it.
                            if( (pcie_md2_card_ldev_obj != null) && (pcie_md2_card_ldev_obj.bCanControl ) )
                            {
                                uRes = pcie_md2_card_ldev_obj.TurnOff();
                            }
                        }
                        break;

                    case LedMode.StillMode:
                        
                        LogFile.wrLog(" ##### Set LedMode.Still ##### ", false);
                        bBeat = false;
                        if (bSetAll == true)
                        {
                            EasyState.ActMode = McuActMode.Normal;
                            EasyState.DivMode = LedMode.StillMode;

                            // mcu8295 receives its static mode before any peripheral is changed.
                            mcu8295.SetLedMode(IT8295.LMode_8295.Static, 0, false);

                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPeriphsMode(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                    GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC);
                            }

                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LMode, 0, false);
                                // SyncGarleLixLDev gets 0 as its second argument here, where
                                // SetLedMode_IT7236 passes the ARGB value of EasyState.DivColor.
                                SyncGarleLixLDev(LMode, 0);
                                SyncCreativeLDev(LMode, 0, false);
                            });

                            if (bSyncRAM == true)
                            {
                                uRes = ram_led_obj.SetLEDEffect(-1, -1, -1, -1, 1, false);
                            }

                            if ((pcie_md2_card_ldev_obj != null) && (pcie_md2_card_ldev_obj.bCanControl))
                            {
                                // The PCIe card's Peripheral_LedMode follows the case: Static for
                                // Still, Pulse for Breath, ColorCycle for Auto and Flash for
                                // Flash, each with the other arguments at -1 and true last.
                                uRes = pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.Static, -1, -1, -1, -1, -1, true);
                            }
                        }
                        break;

                    case LedMode.BreathMode:
                        
                        LogFile.wrLog(" ##### Set LedMode.Breath ##### ", false);
                        bBeat = false;
                        if (bSetAll == true)
                        {
                            EasyState.ActMode = McuActMode.Normal;
                            EasyState.DivMode = LedMode.BreathMode;

                            mcu8295.SetLedMode(IT8295.LMode_8295.Pulse, 0, false);


                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPeriphsMode(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                    GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.PULSING);
                            }

                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LMode, 0, false);

                                SyncCreativeLDev(LMode, 0, false);
                            });

                            if (bSyncRAM == true)
                            {
                                uRes = ram_led_obj.SetLEDEffect(-1, -1, -1, -1, 2, false);
                            }

                            if ((pcie_md2_card_ldev_obj != null) && (pcie_md2_card_ldev_obj.bCanControl))
                            {
                                uRes = pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.Pulse, -1, -1, -1, -1, -1, true);
                            }
                        }
                        break;

                    case LedMode.BeatMode:
                        
                        LogFile.wrLog(" ##### Set LedMode.Beat ##### ", false);
                        // Beat touches only mcu8295 and beatObj; gb_led_periphs, RAM, VGA, the
                        // PCIe card and the device objects keep whatever mode they had.
                        bBeat = true;
                        if (bSetAll == true)
                        {
                            EasyState.ActMode = McuActMode.Beat;
                            EasyState.DivMode = LedMode.BeatMode;

                            mcu8295.SetLedMode(IT8295.LMode_8295.Music, 0, false);

                            // With bStartBeatWork false the board enters Music mode while beat
                            // work stays stopped from the top of the method; beatObj is used
                            // without a null check, so it must exist when this runs.
                            if (bStartBeatWork == true)
                            {
                                beatObj.StartBeatWork(true);
                            }
                        }
                        break;

                    case LedMode.AutoMode:

                        LogFile.wrLog(" ##### Set LedMode.Auto ##### ", false);
                        bBeat = false;
                        if (bSetAll == true)
                        {
                            EasyState.ActMode = McuActMode.Normal;
                            EasyState.DivMode = LedMode.AutoMode;

                            // Cycle is the mcu8295 mode used for AutoMode, matching COLOR_CYCLE on
                            // gb_led_periphs and ColorCycle on the PCIe card.
                            mcu8295.SetLedMode(IT8295.LMode_8295.Cycle, 0, false);

                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPeriphsMode(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                    GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.COLOR_CYCLE);
                            }

                            Task.Factory.StartNew(() =>
                            {
                                SyncFenrotorLDev(LMode, 0, false);

                                SyncGarleLixLDev(LMode, 0);
                            });

                            if (bSyncRAM == true)
                            {
                                uRes = ram_led_obj.SetLEDEffect(-1, -1, -1, -1, 5, false);
                            }


                            if ((pcie_md2_card_ldev_obj != null) && (pcie_md2_card_ldev_obj.bCanControl))
                            {
                                uRes = pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.ColorCycle, -1, -1, -1, -1, -1, true);
                            }
                        }
                        break;

                    case LedMode.FlashMode:
                        
                        LogFile.wrLog(" ##### Set LedMode.Flash ##### ", false);
                        bBeat = false;
                        if (bSetAll == true)
                        {
                            EasyState.ActMode = McuActMode.Normal;
                            EasyState.DivMode = LedMode.FlashMode;

                            // Flash starts no pool task, so no external device object follows this
                            // mode.
                            mcu8295.SetLedMode(IT8295.LMode_8295.Flash, 0, false);

                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPeriphsMode(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                    GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.FLASH);
                            }

                            if (bSyncRAM == true)
                            {
                                uRes = ram_led_obj.SetLEDEffect(-1, -1, -1, -1, 3, false);
                            }

                            if ((pcie_md2_card_ldev_obj != null) && (pcie_md2_card_ldev_obj.bCanControl))
                            {
                                uRes = pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.Flash, -1, -1, -1, -1, -1, true);
                            }
                        }
                        break;

                    case LedMode.DFlashMode:
                        
                        LogFile.wrLog(" ##### Set LedMode.DFlash ##### ", false);
                        bBeat = false;
                        // DFlash has no bSetAll check, so it reprograms mcu8295 and all synced
                        // targets even for a single-division request.
                        EasyState.ActMode = McuActMode.Normal;
                        EasyState.DivMode = LedMode.DFlashMode;

                        mcu8295.SetLedMode(IT8295.LMode_8295.DFlash, 0, false);

                        if (gb_led_periphs != null)
                        {
                            gb_led_periphs.SetPeriphsMode(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.DFLASH);
                        }

                        if (bSyncRAM == true)
                        {
                            uRes = ram_led_obj.SetLEDEffect(-1, -1, -1, -1, 4, false);
                        }

                        if ((pcie_md2_card_ldev_obj != null) && (pcie_md2_card_ldev_obj.bCanControl))
                        {
                            uRes = pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.Static, -1, -1, -1, -1, -1, true);
                        }
                        break;

                    case LedMode.RandomMode:
                        
                        LogFile.wrLog(" ##### Set LedMode.Random ##### ", false);
                        // Random changes only flags and EasyState; mcu8295 is not reprogrammed and
                        // no random task is started here.
                        bRandom = true;
                        bBeat = false;
                        EasyState.ActMode = McuActMode.Normal;
                        EasyState.DivMode = LedMode.RandomMode;
                        break;

                    case LedMode.WaveMode:
                        
                        LogFile.wrLog(" ##### Set LedMode.Wave ##### ", false);
                        bBeat = false;
                        EasyState.ActMode = McuActMode.Normal;
                        // Wave also ignores bSetAll; the VGA turn-off runs on a pool task while
                        // mcu8295 receives Wave on the calling thread, so they can finish in
                        // either order.
                        EasyState.DivMode = LedMode.WaveMode;

                        if (bSyncVGA == true)
                        {
                            Task.Factory.StartNew(() =>
                            {
                                uRes = vgaObj.SetVLedMode(-1, VLED_STYLE.Off, -1, false);

                                vgaObj.ApplySetting();
                            });
                        }

                        mcu8295.SetLedMode(IT8295.LMode_8295.Wave, 0, false);
                        break;

                    default:
                        // The timers and random task were already stopped above, so an unsupported
                        // mode still leaves them off while the result is false.
                        bRet = false;
                        break;
                }
            }
            else
            {
                // Seven listed platforms share one body; this branch does not stop the timers or
                // the random task, only the beat work and scene task stopped earlier.
                switch (monoPaltform)
                {
                    case MonocPlatform.I_B360_Mono:
                    case MonocPlatform.I_Z370_Mono:
                    case MonocPlatform.I_H370_Mono:
                    case MonocPlatform.I_H310_Mono:
                    case MonocPlatform.A_AM4_Mono:
                    case MonocPlatform.A_B450_Mono:
                    case MonocPlatform.I_B365_Mono:

                        // The RGB strip colour cycle timer is disabled for every mode on these
                        // platforms, including AutoMode.
                        if (RgbStripColorCycleTimer.Enabled == true)
                        {
                            RgbStripColorCycleTimer.Enabled = false;
                        }

                        // DivMode is written before the mode is checked, so an unsupported mode is
                        // still recorded in EasyState even though the method returns false.
                        EasyState.DivMode = LMode;
                        switch (LMode)
                        {
                            // AutoMode returns true after only disabling the strip timer and
                            // recording DivMode.
                            case LedMode.AutoMode:
                                break;

                            case LedMode.Off:

                                // Off darkens gb_led_periphs, then on a pool task TurnOfAllGLedDev
                                // and fenrotor_ldev_obj; RAM, mncLedObj and SetRGBStrip(0, 0, 0)
                                // follow on the calling thread.
                                if (gb_led_periphs != null)
                                {
                                    gb_led_periphs.DarkOff(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL);
                                }

                                Task.Factory.StartNew(() =>
                                {
                                    TurnOfAllGLedDev();

                                    if (fenrotor_ldev_obj != null)
                                    {
                                        if (bSyncFenrotorLedDevs == true)
                                        {
                                            fenrotor_ldev_obj.TurnOff();
                                        }
                                    }
                                });

                                if (bSyncRAM == true)
                                {
                                    ram_led_obj.TurnOffRamLed();
                                }
                                
                                // mncLedObj gets the integer value of LMode as its mode number,
                                // the same conversion the Still, Breath and Beat cases use.
                                mncLedObj.SetMonoLedMode((int)(LMode));
                                SetRGBStrip(0, 0, 0);
                                break;

                            case LedMode.StillMode:

                                // Still syncs only gb_led_periphs, fenrotor_ldev_obj and RAM
                                // besides the mono LEDs.
                                if (gb_led_periphs != null)
                                {
                                    gb_led_periphs.SetPeriphsMode(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                        GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC);
                                }

                                Task.Factory.StartNew(() =>
                                {
                                    SyncFenrotorLDev(LMode, 0, false);
                                });

                                if (bSyncRAM == true)
                                {
                                    uRes = ram_led_obj.SetLEDEffect(-1, -1, -1, -1, 1, false);
                                }

                                mncLedObj.SetMonoLedMode((int)(LMode));
                                break;

                            case LedMode.BreathMode:

                                if (bSyncVGA == true)
                                {
                                    Task.Factory.StartNew(() =>
                                    {
                                        // The VGA speed is it8295_sp plus one, so it8295_sp 2
                                        // gives 3; the field is read when the pool task runs, not
                                        // when it is queued.
                                        uRes = vgaObj.SetVLedMode(-1, VLED_STYLE.Breath, it8295_sp + 1, false);

                                        vgaObj.ApplySetting();
                                    });
                                }


                                Task.Factory.StartNew(() =>
                                {
                                    SyncFenrotorLDev(LMode, 0, false);
                                });

                                if (bSyncRAM == true)
                                {
                                    uRes = ram_led_obj.SetLEDEffect(-1, -1, -1, -1, 2, false);
                                }

                                // Breath reaches the peripherals through SyncGBLDev instead of
                                // calling gb_led_periphs directly as Off and Still do.
                                SyncGBLDev(2, -1, -1, 0);

                                mncLedObj.SetMonoLedMode((int)(LMode));
                                break;

                            case LedMode.BeatMode:

                                // Mono Beat starts beatObj regardless of bStartBeatWork and syncs
                                // only VGA.
                                if (bSyncVGA == true)
                                {
                                    Task.Factory.StartNew(() =>
                                    {
                                        uRes = vgaObj.SetVLedMode(-1, VLED_STYLE.Beat, -1, false);

                                        vgaObj.ApplySetting();
                                    });
                                }

                                mncLedObj.SetMonoLedMode((int)(LMode));
                                beatObj.StartBeatWork(true);
                                break;

                            default:

                                bRet = false;
                                break;
                        }
                        break;

                    // The two Z390 platforms and every unlisted platform return false with no mode
                    // applied on this branch.
                    case MonocPlatform.I_Z390_Mono_PCH:
                    case MonocPlatform.I_Z390_Mono_IT8688:
                    default:
                        bRet = false;
                        break;
                }
            }

            return bRet;
        }

        #endregion
    }
}
