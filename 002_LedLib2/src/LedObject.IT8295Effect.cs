/*
 * Takes one lighting request (mode, packed ARGB colour, speed level, brightness) and spreads it
 * under lockObj1 across the board controller, then the RAM, SSD and add-in card LEDs, then, on
 * background tasks, the peripheral, fan-box and monitor LEDs. SetLedEffect_IT8295 first stops
 * running timers, scene tasks and beat work so nothing keeps driving the old effect. It then picks
 * a controller path from iLedFunc and the mode, and finally applies the changes, starting
 * StartRandomTaskTimer for Random mode or possibly SyncTimer2 otherwise. Outside Random mode it
 * records the request in the cur* fields. SetPeripheralsColor pushes a plain static colour to
 * peripherals, RAM and SSDs without going through the board controller.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceProcess;

using Norrano.Engine;
using Norrano.Engine.EasyTune;
using Norrano.Engine.EnvironmentControl;
using Norrano.EasyTune.Common;
using Norrano.EnvironmentControl.Common;
using LedLib2;
using Norrano;
using Norrano.ULightingEffects;
using Norrano.ULightingEffects.Devices;
// the effect codes PeripheralDeviceManagement.SetLEDEffect2 reads
using UleDeviceEffects = Norrano.ULightingEffects.Devices.UleLightingEffectModes;
using EM_PDM_Ctrl_Effect = Norrano.ULightingEffects.Devices.UleLightingEffectModes;
using LedLib2.IT8295;
using LedLib2.IT8297;
using LedUsbDongle;
using System.Windows;
using System.Management;
using Microsoft.Win32;
using System.Runtime.Hosting;

namespace LedLib2
{
    /// <summary>
    /// LED Control library
    /// </summary>
    public partial class LedObject
    {
		/// <summary>
		/// Control IT8295
		/// </summary>
		public uint SetLedEffect_IT8295(LedMode _LMode, int _LedColor, int _iSpeed, int _iBrightness)
        {
            // ret starts as 0 and is overwritten by whichever device call or invalid-mode branch
            // assigns it last. The returned code therefore reflects the final assignment only, not
            // the result of every device touched.
            uint ret = 0;
            // Splits the packed ARGB int into channels for the add-in card, which takes R, G and B
            // separately; for example 0x00FF8000 gives R=255, G=128, B=0.
            Color _LedColorTmp = Color.FromArgb(_LedColor);
            // Stays 0 unless a Breath, Flash, DFlash or Auto interval is computed below. The apply
            // stage starts SyncTimer2 only when this is greater than 0, so 0 means no sync timer.
            int _iTimerInterval = 0;

            // Returns before the lock is taken or anything is stopped. The PID test relies on the
            // numeric order of EM_PID, so any id below I_B360_GAMING_X is rejected.
            if (LedVer != 4 || siv_Pid < (uint)EM_PID.I_B360_GAMING_X) return ERROR_INVALID_OPERATION;

            // SetPeripheralsColor takes the same lock, so the two methods never interleave their
            // synchronous steps. The Task.Factory.StartNew bodies started inside run on the thread
            // pool and can still be running after the lock is released.
            lock (lockObj1)
            {
                #region  停止 Timer
                // SyncTimer2 is stopped up front because every later restart is guarded by
                // !SyncTimer2.Enabled. A timer left running would keep its old interval instead of
                // the one computed for the new mode.
                if (SyncTimer2.Enabled) SyncTimer2.Stop();

                if (mcu8295 != null)
                {
                    // The controller's flash timer and scene task are halted before a new effect
                    // is sent, so neither can overwrite the new mode afterwards.
                    mcu8295.Disabled_Flash_Timer();
                    mcu8295.StopSceneTask();
                }
				//stop beat first 
				if (beatObj != null && beatObj.bBeatWorking)
				{
					// Beat work is always stopped here. Only the BeatMode branches below start it
					// again, so every other mode leaves it off.
					beatObj.StartBeatWork(false);
				}				

				#endregion
                // GetRegVal fills reg_val by reference. If it leaves the bare placeholder object
                // in place, Convert.ToInt32 throws because object does not implement IConvertible.
                // The catch logs the error and iTestSpeed stays 0.
                object reg_val = new object();
                GetRegVal("TestSpeed", ref reg_val);
                int iTestSpeed = 0;
                try
                {
                    iTestSpeed = Convert.ToInt32(reg_val);
                }
                catch (Exception ex)
                {
                    LogFile.wrLog("[ex398]: Set_IT8295_LedSpeed(), " + ex.Message, true);
                }
                // A nonzero test speed reloads the "IT8295" timing tables from XML. This happens
                // before the LEDTiming tables are read for the sync intervals further down.
                if (iTestSpeed != 0)
                {
                    LEDTiming.LoadSpeedValFromXml("IT8295", true);
                }

                #region Normal
                // iLedFunc picks the controller path: 0 for the mono controller, 1 for mcu8295.
                // Any other value only sets ERROR_INVALID_OPERATION. The RAM/SSD and peripheral
                // stages after this switch still run in every case.
                switch (iLedFunc)
                {
                    case 0:
                        #region MonoController
                        // Only the listed mono platforms act. For any other monoPaltform value
                        // nothing is sent here and ret is left untouched.
                        switch (monoPaltform)
                        {
                            case MonocPlatform.I_B360_Mono:
                            case MonocPlatform.I_Z370_Mono:
                            case MonocPlatform.I_H370_Mono:
                            case MonocPlatform.I_H310_Mono:
                            case MonocPlatform.A_AM4_Mono:
                            case MonocPlatform.A_B450_Mono:
                            case MonocPlatform.I_B365_Mono:
                                // The strip colour-cycle timer is disabled so it cannot recolour
                                // the strip after the new mono mode is set.
                                if (RgbStripColorCycleTimer.Enabled) RgbStripColorCycleTimer.Enabled = false;

                                switch (_LMode)
                                {
                                    case LedMode.Off:
                                        if (mncLedObj != null) mncLedObj.SetMonoLedMode((int)_LMode);
                                        // Off also zeroes the RGB strip; the mono LED mode alone
                                        // does not clear it.
                                        if ((int)_LMode == (int)LedMode.Off) SetRGBStrip(0, 0, 0);
                                        break;
                                    case LedMode.StillMode:
                                        if (mncLedObj != null) mncLedObj.SetMonoLedMode((int)_LMode);
                                        break;
                                    case LedMode.BreathMode:
                                        if (mncLedObj != null) mncLedObj.SetMonoLedMode((int)_LMode);
                                        break;
                                    case LedMode.BeatMode:
                                        if (mncLedObj != null) mncLedObj.SetMonoLedMode((int)_LMode);
                                        // beatObj is null-checked here, like the stop at the
                                        // top.
                                        if (beatObj != null) beatObj.StartBeatWork(true);
                                        break;
                                    // Auto is refused on mono controllers. The method still
                                    // continues to the RAM/SSD and peripheral stages with the same
                                    // mode.
                                    case LedMode.AutoMode:
                                        ret = ERROR_INVALID_OPERATION;
                                        break;
                                    default:
                                        ret = ERROR_INVALID_OPERATION;
                                        break;
                                }
                                break;
                        }
                        #endregion
                        break;
                    case 1:
                        #region IT8295
                        #region stop random task
                        // A running random effect is cleared and its timers stopped. Choosing
                        // RandomMode again sets bRandom below, and the final stage restarts
                        // StartRandomTaskTimer.
                        if (bRandom)
                        {
                            bRandom = false;
                            StopRandomTask();
                            if (StartRandomTaskTimer.Enabled) StartRandomTaskTimer.Stop();
                        }
                        #endregion

                        #region cpuusageTimer, 若開啟 EasyTune的感應功能會使用到此方法
                        // Sensor-driven timers (CPU usage, hardware monitor, LAN speed, time of
                        // day) are stopped so a fixed mode is not replaced on their next tick.
                        if (cpuusageTimer.Enabled) cpuusageTimer.Stop();
                        if (hwmTimer.Enabled) hwmTimer.Stop();
                        if (lanSpeedTimer.Enabled) lanSpeedTimer.Stop();
                        if (DayTimeTimer.Enabled) DayTimeTimer.Stop();
						#endregion

						#region stop timer in SyncMode
						// The SyncMode timer is stopped for the same reason: any mode chosen here
						// takes over from synchronised playback.
						if(SyncTimer.Enabled) SyncTimer.Stop();
						
						#endregion
						switch (_LMode)
                        {
                            #region Off
                            case LedMode.Off:
                                // bBeat records whether beat mode is active. Only the BeatMode
                                // case sets it to true; all other cases clear it.
                                LogFile.wrLog(" ##### Set LedMode.Off ##### "); bBeat = false;
                                if (mcu8295 != null) mcu8295.TurnOffLed(-1);
                                break;
                            #endregion
                            #region Still
                            case LedMode.StillMode:
                                LogFile.wrLog(" ##### Set LedMode.Still ##### "); bBeat = false;
                                // Each controller call stores its status in ret. If mcu8295 is
                                // null, nothing is sent and ret keeps its earlier value.
                                if (mcu8295 != null) ret = mcu8295.SetLedEffect(LMode_8295.Static, _LedColor, _iSpeed, _iBrightness);
                                break;
                            #endregion
                            #region Breath
                            case LedMode.BreathMode:
                                LogFile.wrLog(" ##### Set LedMode.Breath ##### "); bBeat = false;
                                if (mcu8295 != null) ret = mcu8295.SetLedEffect(LMode_8295.Pulse, _LedColor, _iSpeed, _iBrightness);
                                break;
                            #endregion
                            #region Beat
                            case LedMode.BeatMode:
                                LogFile.wrLog(" ##### Set LedMode.Beat ##### "); bBeat = true;
                                // Music mode is sent with -1 for speed and brightness instead of
                                // the caller's values. Beat work is then started to drive the
                                // effect.
                                if (mcu8295 != null) ret = mcu8295.SetLedEffect(LMode_8295.Music, _LedColor, -1, -1);
                                if (beatObj != null) beatObj.StartBeatWork(true);
                                break;
                            #endregion
                            #region Auto
                            case LedMode.AutoMode:
                                LogFile.wrLog(" ##### Set LedMode.Auto ##### "); bBeat = false;
                                if (mcu8295 != null) ret = mcu8295.SetLedEffect(LMode_8295.Cycle, _LedColor, _iSpeed, _iBrightness);
                                break;
                            #endregion
                            #region Flash
                            case LedMode.FlashMode:
                                LogFile.wrLog(" ##### Set LedMode.Flash ##### "); bBeat = false;

                                // MCU_8295.bNeedPatchFlash switches Flash and DFlash to their
                                // UseBeatMode variants. The same flag later makes the final stage
                                // run PphsApply and then sleep.
                                if (MCU_8295.bNeedPatchFlash)
                                {
                                    // 太魯閣
                                    if (mcu8295 != null) ret = mcu8295.SetLedEffect(LMode_8295.FlashUseBeatMode, _LedColor, _iSpeed, _iBrightness);
                                }
                                else
                                {
                                    if (mcu8295 != null) ret = mcu8295.SetLedEffect(LMode_8295.Flash, _LedColor, _iSpeed, _iBrightness);
								}

                                break;
                            #endregion
                            #region DFlash
                            case LedMode.DFlashMode:
                                LogFile.wrLog(" ##### Set LedMode.DFlash ##### "); bBeat = false;
                                
                                if (MCU_8295.bNeedPatchFlash)
                                {
                                    // 太魯閣
                                    if (mcu8295 != null) ret = mcu8295.SetLedEffect(LMode_8295.DFlashUseBeatMode, _LedColor, _iSpeed, _iBrightness);
                                }
                                else
                                {
                                    if (mcu8295 != null) ret = mcu8295.SetLedEffect(LMode_8295.DFlash, _LedColor, _iSpeed, _iBrightness);
                                }

                                break;
                            #endregion
                            #region Random
                            // Random sends nothing to the controller here. Setting bRandom makes
                            // the final stage start StartRandomTaskTimer instead of applying, and
                            // skips the cur* update.
                            case LedMode.RandomMode:
                                LogFile.wrLog(" ##### Set LedMode.Random ##### "); bRandom = true; bBeat = false;
                                break;
                            #endregion
                            #region Wave
                            case LedMode.WaveMode:
                                LogFile.wrLog(" ##### Set LedMode.Wave ##### "); bBeat = false;

                                if (mcu8295 != null)
                                {
                                    // bAllWave decides between the AllWave and Wave controller
                                    // modes; the caller's colour, speed and brightness go to
                                    // either.
                                    if (bAllWave) ret = mcu8295.SetLedEffect(LMode_8295.AllWave, _LedColor, _iSpeed, _iBrightness);
                                    else ret = mcu8295.SetLedEffect(LMode_8295.Wave, _LedColor, _iSpeed, _iBrightness);
                                }
                                break;
                            #endregion
                            default:
                                ret = ERROR_INVALID_OPERATION;
                                break;
                        }
                        #endregion
                        break;
                    default:
                        ret = ERROR_INVALID_OPERATION;
                        break;
                }
                #endregion


                #region 各區 LED 控制 (新版系列支援DW、一體成型等各式主機板LED)
                // Second stage: RAM, M.2 SSD, PCIe SSD, pdmDisk and the PCIe M.2 card. Each device
                // is skipped when null or when its presence flag is false. Only the RAM and card
                // calls write ret, so their status can replace the controller's.
                switch (_LMode)
                {
                    case LedMode.Off:
                        // RAM follows the board only when bSyncRAM is set. RandomMode and WaveMode
                        // instead test IsSupported and ignore bSyncRAM.
                        if (bSyncRAM)
                        {
                            if (ram_led_obj != null)
                            {
                                ram_led_obj.TurnOffRamLed();
                            }
                        }
                        if (aor_md2_ssd != null && aor_md2_ssd.bDevExist) aor_md2_ssd.TurnOff();
                        // The PCIe SSD is sent Wave with colour 0 here and in WaveMode, rather
                        // than a turn-off call like the M.2 SSD gets.
                        if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist) aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Wave, 0, _iSpeed, _iBrightness, true);
                        if (pdmDisk != null && pdmDisk.IsSupported) pdmDisk.SetLEDEffect2((int)EM_PDM_Ctrl_Effect.Off, 0, 0, 0, true);
                        if (pcie_md2_card_ldev_obj != null && pcie_md2_card_ldev_obj.bCanControl)
                        {
                            ret = pcie_md2_card_ldev_obj.TurnOff();
                        }
                        break;
                    case LedMode.StillMode:
                    // BeatMode shares the static setting on these devices, using the caller's
                    // colour.
                    case LedMode.BeatMode:
                        if (bSyncRAM)
                        {
                            if (ram_led_obj != null)
                            {
                                ret = ram_led_obj.SetLEDEffect2((int)UleDeviceEffects.Static, _LedColor, _iSpeed, _iBrightness);
                            }
                        }

						if (aor_md2_ssd != null && aor_md2_ssd.bDevExist) aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, _LedColor, _iSpeed, _iBrightness, true);
						if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist) aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, _LedColor, _iSpeed, _iBrightness, true);
						if (pdmDisk != null && pdmDisk.IsSupported) pdmDisk.SetLEDEffect2((int)EM_PDM_Ctrl_Effect.Static, _LedColor, _iSpeed, _iBrightness, true);
                        // The card takes the colour as separate R, G, B bytes from _LedColorTmp.
                        // Brightness comes before speed in this call, unlike the other devices.
                        if (pcie_md2_card_ldev_obj != null && pcie_md2_card_ldev_obj.bCanControl) ret = pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.Static, _LedColorTmp.R, _LedColorTmp.G, _LedColorTmp.B, _iBrightness, _iSpeed, true);
                        break;
                    case LedMode.BreathMode:
                        if (bSyncRAM)
                        {
                            if (ram_led_obj != null)
                            {
                                ret = ram_led_obj.SetLEDEffect2((int)UleDeviceEffects.Breathing, _LedColor, _iSpeed, _iBrightness);
                            }
                        }
                        if (aor_md2_ssd != null && aor_md2_ssd.bDevExist) aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Pulse, _LedColor, _iSpeed, _iBrightness, true);
                        if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist) aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Pulse, _LedColor, _iSpeed, _iBrightness, true);
						if (pdmDisk != null && pdmDisk.IsSupported) pdmDisk.SetLEDEffect2((int)EM_PDM_Ctrl_Effect.Breath, _LedColor, _iSpeed, _iBrightness, true);
                        if (pcie_md2_card_ldev_obj != null && pcie_md2_card_ldev_obj.bCanControl) ret = pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.Pulse, _LedColorTmp.R, _LedColorTmp.G, _LedColorTmp.B, _iBrightness, _iSpeed, true);
                        break;
                    case LedMode.AutoMode:
                        if (bSyncRAM)
                        {
                            if (ram_led_obj != null)
                            {
                                ret = ram_led_obj.SetLEDEffect2((int)UleDeviceEffects.ColorCycle, _LedColor, _iSpeed, _iBrightness);
                            }
                        }
                        if (aor_md2_ssd != null && aor_md2_ssd.bDevExist) aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.ColorCycle, _LedColor, _iSpeed, _iBrightness, true);
                        if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist) aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.ColorCycle, _LedColor, _iSpeed, _iBrightness, true);
						if (pdmDisk != null && pdmDisk.IsSupported) pdmDisk.SetLEDEffect2((int)EM_PDM_Ctrl_Effect.Cycle, _LedColor, _iSpeed, _iBrightness, true);
                        if (pcie_md2_card_ldev_obj != null && pcie_md2_card_ldev_obj.bCanControl) ret = pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.ColorCycle, _LedColorTmp.R, _LedColorTmp.G, _LedColorTmp.B, _iBrightness, _iSpeed, true);
                        break;
                    case LedMode.FlashMode:
                        if (bSyncRAM)
                        {
                            if (ram_led_obj != null)
                            {
                                ret = ram_led_obj.SetLEDEffect2((int)UleDeviceEffects.Flash, _LedColor, _iSpeed, _iBrightness);
                            }
                        }
                        if (aor_md2_ssd != null && aor_md2_ssd.bDevExist) aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Flash, _LedColor, _iSpeed, _iBrightness, true);
						if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist) aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Flash, _LedColor, _iSpeed, _iBrightness, true);
						if (pdmDisk != null && pdmDisk.IsSupported) pdmDisk.SetLEDEffect2((int)EM_PDM_Ctrl_Effect.Flash, _LedColor, _iSpeed, _iBrightness, true);
                        if (pcie_md2_card_ldev_obj != null && pcie_md2_card_ldev_obj.bCanControl) ret = pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.Flash, _LedColorTmp.R, _LedColorTmp.G, _LedColorTmp.B, _iBrightness, _iSpeed, true);
                        break;
                    case LedMode.DFlashMode:
                        if (bSyncRAM)
                        {
                            if (ram_led_obj != null)
                            {
                                ret = ram_led_obj.SetLEDEffect2((int)UleDeviceEffects.DFlash, _LedColor, _iSpeed, _iBrightness);
                            }
                        }
                        if (aor_md2_ssd != null && aor_md2_ssd.bDevExist) aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.DFlash, _LedColor, _iSpeed, _iBrightness, true);
						if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist) aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.DFlash, _LedColor, _iSpeed, _iBrightness, true);
						if (pdmDisk != null && pdmDisk.IsSupported) pdmDisk.SetLEDEffect2((int)EM_PDM_Ctrl_Effect.DFlash, _LedColor, _iSpeed, _iBrightness, true);
                        if (pcie_md2_card_ldev_obj != null && pcie_md2_card_ldev_obj.bCanControl) ret = pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.Static, _LedColorTmp.R, _LedColorTmp.G, _LedColorTmp.B, _iBrightness, _iSpeed, true);
                        break;
                    case LedMode.RandomMode:
						// In Random mode the only action on this group is turning RAM LEDs off
						// when supported; SSDs, pdmDisk and the card keep their current state.
						if (ram_led_obj != null && ram_led_obj.IsSupported == true)
						{
							ram_led_obj.TurnOffRamLed();
						}
                        break;
                    case LedMode.WaveMode:
                        if (ram_led_obj != null && ram_led_obj.IsSupported == true)
                        {
                            // Wave drives RAM with the ColorStrip effect and colour 0, while the
                            // M.2 SSD is turned off.
                            ram_led_obj.SetLEDEffect2((int)UleDeviceEffects.ColorStrip, 0, _iSpeed, _iBrightness, true);
                        }
                        if (aor_md2_ssd != null && aor_md2_ssd.bDevExist) aor_md2_ssd.TurnOff();
                        if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist) aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Wave, 0, _iSpeed, _iBrightness, true);
                        if (pdmDisk != null && pdmDisk.IsSupported) pdmDisk.SetLEDEffect2((int)EM_PDM_Ctrl_Effect.Wave, 0, 0, 0, true);
                        break;
                }
                #endregion

                #region Monitor Light Bar & Fan-Box & LED Peripherals
                // Third stage: each case hands its work to a thread-pool task, so the method
                // returns without waiting for these devices. The lambdas capture the method's
                // parameters. Only the AutoMode task catches and logs exceptions; in the others a
                // thrown exception stays in the unawaited task and never reaches the caller.
                switch (_LMode)
                {
                    case LedMode.Off:
                    case LedMode.WaveMode:
                        // Off and Wave share one turn-off body. The Sync*LDev-style devices are
                        // turned off only when their matching bSync* flag is set.
                        Task.Factory.StartNew(() =>
                        {
                            #region Turn off LED
                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.DarkOff();
                            }
                            // The fan box is acted on only when uConnected is 0, here and in every
                            // later case of this switch.
                            if (fanboxObj != null && fanboxObj.uConnected == 0)
                            {
                                fanboxObj.TurnOffLed();
                            }
                            if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
                            {
                                // The monitor light bar is "turned off" by a Static effect with
                                // colour, speed and brightness all 0.
                                monitor_led_obj.SetLedEffect(LMode_8297.Static, 0, 0, 0, -1, true);
                            }
                            if (fenrotor_ldev_obj != null && bSyncFenrotorLedDevs)
                            {
                                fenrotor_ldev_obj.TurnOff();
                            }
                            if (cm_ldev_obj != null && bSyncCMLedDevs)
                            {
                                cm_ldev_obj.TurnOff();
                            }
                            if (cr_ldev_obj != null && bSyncCRLedDevs)
                            {
                                cr_ldev_obj.TurnOffAll();
                            }
                            #endregion
                        });
                        break;
                    case LedMode.StillMode:
                    case LedMode.BeatMode:
                        Task.Factory.StartNew(() =>
                        {
                            #region Still
                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, (uint)_LedColor, _iSpeed, _iBrightness, true);
                            }
                            if (fanboxObj != null && fanboxObj.uConnected == 0)
                            {
                                fanboxObj.SetLedEffect(LMode_8297.Static, _LedColor, _iSpeed, _iBrightness, true);
                            }
                            if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
                            {
                                monitor_led_obj.SetLedEffect(LMode_8297.Static, _LedColor, _iSpeed, _iBrightness, -1, true);
                            }
                            // The three helpers get the mode and colour. Still/Beat is the only
                            // non-Auto case that also calls SyncGarleLixLDev.
                            SyncFenrotorLDev(_LMode, (uint)_LedColor, true);
                            SyncGarleLixLDev(_LMode, (uint)_LedColor);
                            SyncCreativeLDev(_LMode, (uint)_LedColor, true);
                            #endregion
                        });
                        break;
                    case LedMode.BreathMode:
                        Task.Factory.StartNew(() =>
                        {
                            #region Breath
                            if (fanboxObj != null && fanboxObj.uConnected == 0)
                            {
                                fanboxObj.SetLedEffect(LMode_8297.Pulse, _LedColor, _iSpeed, _iBrightness, true);
                            }
                            if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
                            {
                                monitor_led_obj.SetLedEffect(LMode_8297.Pulse, _LedColor, _iSpeed, _iBrightness, -1, true);
                            }
                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.PULSING, (uint)_LedColor, _iSpeed, _iBrightness, true);
                            }
                            SyncFenrotorLDev(_LMode, (uint)_LedColor, true);
                            SyncCreativeLDev(_LMode, (uint)_LedColor, true);
                            #endregion
                        });
                        break;
                    case LedMode.FlashMode:
                        Task.Factory.StartNew(() =>
                        {
                            #region Flash
                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.FLASH, (uint)_LedColor, _iSpeed, _iBrightness, true);
                            }
                            if (fanboxObj != null && fanboxObj.uConnected == 0)
                            {
                                fanboxObj.SetLedEffect(LMode_8297.Flash, _LedColor, _iSpeed, _iBrightness, true);
                            }
                            if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
                            {
                                monitor_led_obj.SetLedEffect(LMode_8297.Flash, _LedColor, _iSpeed, _iBrightness, -1, true);
                            }
                            SyncFenrotorLDev(_LMode, (uint)_LedColor, true);
                            SyncCreativeLDev(_LMode, (uint)_LedColor, true);
                            #endregion
                        });
                        break;
                    case LedMode.DFlashMode:
                        Task.Factory.StartNew(() =>
                        {
                            #region DFlash
                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.DFLASH, (uint)_LedColor, _iSpeed, _iBrightness, true);
                            }
                            if (fanboxObj != null && fanboxObj.uConnected == 0)
                            {
                                fanboxObj.SetLedEffect(LMode_8297.DFlash, _LedColor, _iSpeed, _iBrightness, true);
                            }
                            if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
                            {
                                monitor_led_obj.SetLedEffect(LMode_8297.DFlash, _LedColor, _iSpeed, _iBrightness, -1, true);
                            }
                            SyncFenrotorLDev(_LMode, (uint)_LedColor, true);
                            SyncCreativeLDev(_LMode, (uint)_LedColor, true);
                            #endregion
                        });
                        break;
                    case LedMode.AutoMode:
                        Task.Factory.StartNew(() =>
                        {
                            #region Auto
                            // Auto wraps the three direct device calls in try/catch so one failing
                            // device is logged and the helper calls after it still run.
                            try
                            {
                                if (gb_led_periphs != null)
                                {
                                    gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.COLOR_CYCLE, (uint)_LedColor, _iSpeed, _iBrightness, true);
                                }
                                if (fanboxObj != null && fanboxObj.uConnected == 0)
                                {
                                    fanboxObj.SetLedEffect(LMode_8297.ColorCycle, _LedColor, _iSpeed, _iBrightness, true);
                                }
                                if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
                                {
                                    monitor_led_obj.SetLedEffect(LMode_8297.ColorCycle, _LedColor, _iSpeed, _iBrightness, -1, true);
                                }
                            }
                            catch (Exception excp)
                            {
                                LogFile.wrLog(excp.Message);
                            }
                            // Auto passes colour 0 and false to the helpers instead of the
                            // caller's colour.
                            SyncFenrotorLDev(_LMode, 0, false);
                            SyncGarleLixLDev(_LMode, 0);
                            #endregion
                        });
                        break;
                    // Random leaves peripherals unchanged. The default case marks an unknown mode
                    // as invalid, but the final stage below still runs.
                    case LedMode.RandomMode:
                        break;
                    default:
                        ret = ERROR_INVALID_OPERATION;
                        break;
                }
                #endregion

                #region Random mode and sync timer

                // Final stage. In Random mode only StartRandomTaskTimer is started, if not already
                // running. Nothing is applied and the cur* fields keep the previous request.
                if (bRandom)
                {
                    if (!StartRandomTaskTimer.Enabled)
                    {
                        StartRandomTaskTimer.Start();
                    }
                }
                else
                {
                    // Sync intervals are computed only when peripherals are present or the RAM
                    // vendor is known. Otherwise _iTimerInterval stays 0 and SyncTimer2 is not
                    // started below.
                    if ((gb_led_periphs != null && gb_led_periphs.LDevsCount > 0) || (ram_led_obj != null && ram_led_obj.Manufacturer != UleDeviceVendor.Unknown))
                    {
                        switch (_LMode)
                        {
                            // BeatMode gets no interval, so SyncTimer2 stays stopped for it.
                            case LedMode.BeatMode:
                                break;
                            case LedMode.BreathMode:
                                // Uses integer math. For a pulse table value of 45 at this speed:
                                // 45*2*10 + 45/2 = 900 + 22 = 922. The timer is started right
                                // here, so the later start in the apply section is skipped because
                                // Enabled is already true.
                                _iTimerInterval = LEDTiming.PluseTiming[_iSpeed, (int)PluseTimeKind.Pluse] * 2 * 10 + LEDTiming.PluseTiming[_iSpeed, (int)PluseTimeKind.Pluse] / 2;
                                if (!SyncTimer2.Enabled)
                                {
                                    SyncTimer2.Interval = _iTimerInterval;
                                    SyncTimer2.Start();
                                }
                                break;
                            case LedMode.FlashMode:
                                // Six stop times minus five flash times. For Stop=100 and
                                // Flash=20: 600 - 100 = 500.
                                _iTimerInterval = LEDTiming.FlashTiming[_iSpeed, (int)FlashTimeKind.Stop] * 6 - LEDTiming.FlashTiming[_iSpeed, (int)FlashTimeKind.Flash] * 5;
                                if (!SyncTimer2.Enabled)
                                {
                                    SyncTimer2.Interval = _iTimerInterval;
                                    SyncTimer2.Start();
                                }
                                break;
                            case LedMode.DFlashMode:
                                // DFlash swaps the roles of the two table columns used for Flash.
                                // For Flash=100 and Stop=20: 600 - 100 = 500.
                                _iTimerInterval = LEDTiming.DFlashTiming[_iSpeed, (int)DFlashTimeKind.Flash] * 6 - LEDTiming.DFlashTiming[_iSpeed, (int)DFlashTimeKind.Stop] * 5;
                                if (!SyncTimer2.Enabled)
                                {
                                    SyncTimer2.Interval = _iTimerInterval;
                                    SyncTimer2.Start();
                                }
                                break;
                            case LedMode.AutoMode:
                                // Auto only computes the interval; SyncTimer2 is started in the
                                // apply section when the result is positive. For the firmware
                                // version compared here, speed 2 with CycleTiming=500 gives 500*8
                                // - 1900 = 2100; any other firmware gives 500*7 = 3500.
                                if (uIT8295_FwVer == 131079)
                                {
                                    int iIdle = 0;

                                    // Speeds 0 to 4 each have their own idle value; any other
                                    // speed falls to 512.
                                    switch (_iSpeed)
                                    {
                                        case 0:
                                            iIdle = 1125;
                                            break;
                                        case 1:
                                            iIdle = 1024;
                                            break;
                                        case 2:
                                            iIdle = 1900;
                                            break;
                                        case 3:
                                            iIdle = 1500;
                                            break;
                                        case 4:
                                            iIdle = 1000;
                                            break;
                                        default:
                                            iIdle = 512;
                                            break;
                                    }

                                    _iTimerInterval = LEDTiming.CycleTiming[_iSpeed] * 8 - iIdle;
                                }
                                else _iTimerInterval = LEDTiming.CycleTiming[_iSpeed] * 7;
                                break;
                        }
                    }
                    // With the patch flag, Flash runs PphsApply on a background task. This thread
                    // then sleeps while holding lockObj1. curSpeed still holds the previous call's
                    // speed here, because it is updated only at the end of this block.
                    if (_LMode == LedMode.FlashMode && MCU_8295.bNeedPatchFlash)
                    {
                        //太魯閣
                        Task.Factory.StartNew(() =>
                        {
                            if(gb_led_periphs != null) {
                                gb_led_periphs.PphsApply();
                            }
                        });
                        Thread.Sleep(LEDTiming.FlashTiming[curSpeed, (int)FlashTimeKind.Flash]);   //補時間
                    }
                    else if (_LMode == LedMode.DFlashMode && MCU_8295.bNeedPatchFlash)
                    {
                        //太魯閣
                        Task.Factory.StartNew(() =>
                        {
                            if (gb_led_periphs != null) gb_led_periphs.PphsApply();
                        });
                        // DFlash sleeps half of the same Flash table entry after starting
                        // PphsApply.
                        Thread.Sleep(LEDTiming.FlashTiming[curSpeed, (int)FlashTimeKind.Flash] / 2);
                    }
                    else
                    {
                        // Without the patch flag, or for other modes, peripherals are applied on a
                        // background task with no sleep.
                        Task.Factory.StartNew(() =>
                        {
                            if(gb_led_periphs != null) {
                                gb_led_periphs.PphsApply();
                            }
                        });
                    }
                    // The order of RAM apply, timer start and controller apply depends on the RAM
                    // vendor. For the vendor compared here, the timer and mcu8295.Apply come
                    // before ram_led_obj.Apply; for any other vendor, RAM is applied first.
                    if (ram_led_obj != null)
                    {
                        if (ram_led_obj.Manufacturer == UleDeviceVendor.Kingston)
                        {
                            if (!SyncTimer2.Enabled && _iTimerInterval > 0)
                            {
                                SyncTimer2.Interval = _iTimerInterval;
                                SyncTimer2.Start();
                            }
                            // Apply is called only when mcu8295 exists, as with the effect
                            // calls above.
                            if (mcu8295 != null) ret = mcu8295.Apply();
                            // This RAM Apply result is discarded, so ret keeps mcu8295.Apply's
                            // status.
                            ram_led_obj.Apply();
                        }
                        else
                        {
                            ram_led_obj.Apply();
                            if (!SyncTimer2.Enabled && _iTimerInterval > 0)
                            {
                                SyncTimer2.Interval = _iTimerInterval;
                                SyncTimer2.Start();
                            }
                            if (mcu8295 != null) ret = mcu8295.Apply();
                        }
                    }
                    else
                    {
                        // Without a RAM object, only the timer and the controller apply run; ret
                        // takes mcu8295.Apply's status when the controller exists.
                        if (!SyncTimer2.Enabled && _iTimerInterval > 0)
                        {
                            SyncTimer2.Interval = _iTimerInterval;
                            SyncTimer2.Start();
                        }
                        if (mcu8295 != null) ret = mcu8295.Apply();
                    }

                    // The request is recorded only on this non-random path and only after
                    // everything has been applied, so a flash sleep above still sees the old
                    // curSpeed.
                    curLMode = (int)_LMode;
                    curColor = _LedColor;
                    curSpeed = _iSpeed;
                    curBright = _iBrightness;
                }
				#endregion
			}

            // ret is whatever was assigned last, from the controller, RAM, card, Apply or an
            // invalid-mode branch; 0 if nothing assigned it.
            return ret;
        }

        /// <summary>
        /// Set a static color on the peripherals, RAM and SSDs
        /// </summary>
        public void SetPeripheralsColor(int _LedColor, int _iBrightness)
        {
            // Speed level 0 goes to peripherals, RAM and SSDs. The fan box, monitor and dongle get
            // -1 for speed instead.
            int _iSpeed_Lv = 0;

            // Holds the same lock as SetLedEffect_IT8295, but the task started inside may run
            // after the lock is released.
            lock (lockObj1)
            {
                // Peripheral updates run on a thread pool task. RAM and SSDs below are set on the
                // calling thread, possibly before the task finishes.
                Task.Factory.StartNew(() =>
                {
                    if (gb_led_periphs != null)
                    {
                        gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, (uint)_LedColor, _iSpeed_Lv, _iBrightness, true);
                    }
                    // The fan box is used whenever non-null, without the uConnected == 0 test that
                    // SetLedEffect_IT8295 applies.
                    if (fanboxObj != null)
                    {
                        fanboxObj.SetLedEffect(LMode_8297.Static, _LedColor, -1, _iBrightness, true);
                    }
                    if (monitor_led_obj != null && monitor_led_obj.DevicesCount > 0)
                    {
                        monitor_led_obj.SetLedEffect(LMode_8297.Static, _LedColor, -1, _iBrightness, -1, true);
                    }
                    // gb_usb_dongle is updated only by this method, not by SetLedEffect_IT8295.
                    if (gb_usb_dongle != null)
                    {
                        gb_usb_dongle.SetLedEffect(LedUsbDongleMode_8297.Static, _LedColor, -1, _iBrightness, -1, true);
                    }
                    // These two helpers get colour 0 and false, as in Auto mode, rather than the
                    // caller's colour.
                    SyncFenrotorLDev(LedMode.StillMode, 0, false);
                    // GarleLix devices take EasyState.DivColor and not _LedColor.
                    SyncGarleLixLDev(LedMode.StillMode, (uint)EasyState.DivColor.ToArgb());
                    SyncCreativeLDev(LedMode.StillMode, 0, false);
                });

                // RAM is set whenever ram_led_obj exists, regardless of bSyncRAM. Neither RAM nor
                // the SSDs get an Apply call in this method.
                if (ram_led_obj != null) ram_led_obj.SetLEDEffect2((int)UleDeviceEffects.Static, _LedColor, _iSpeed_Lv, _iBrightness, true);
                if (aor_md2_ssd != null && aor_md2_ssd.bDevExist) aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, _LedColor, _iSpeed_Lv, _iBrightness, true);
                if (aor_pcie_ssd != null && aor_pcie_ssd.bDevExist) aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, _LedColor, _iSpeed_Lv, _iBrightness, true);
            }
        }

    }
}
