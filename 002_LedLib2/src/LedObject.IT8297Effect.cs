/*
 * Applies one lighting mode across a board's main IT8297 LED controller and the other LED devices
 * held by LedObject: RAM, two SSD types, a disk, a fan box, monitor, USB dongle, peripherals, and
 * devices updated through the Sync/Polling helpers. SetLedEffect_IT8297 first stops every running
 * effect (software random task, beat work, the controller's effect thread and this object's
 * animation threads) while holding lockObj1. It then either writes a static setting to each device
 * or starts a background thread with an LED_SETTING for animated modes. The started threads are
 * kept in BreathThd, FlashThd and CCycleThd so StopEffectThread can abort them on the next call.
 * SetPeripheralLedEffect runs the same mode switch on the same lock without the controller
 * preconditions and without the wave modes. breath_thread fades a colour by stepping its HSL
 * luminance down and up and pushing every step to the devices.
 */
using System;
using System.Management;
using System.Threading;

using Microsoft.Win32;
using Norrano.Engine;
using Norrano.Engine.EasyTune;
using Norrano.Engine.EnvironmentControl;

using Norrano.ULightingEffects;
using Norrano.ULightingEffects.Devices;

namespace LedLib2
{
    public partial class LedObject
    {
        /// <summary>
        /// Sets the lighting mode when the IT8297 controller drives the board, and returns 0 or a
        /// device result on success or ERROR_INVALID_OPERATION. The color, speed level and
        /// brightness are passed through to each device, which may ignore some of them for a given
        /// mode.
        /// </summary>
        private UInt32 SetLedEffect_IT8297(LedMode _LMode, int _LedColor, int _iSpeed_Lv, int _iBrightness)
        {
            // Stays 0 for modes whose device calls are skipped. Otherwise it holds only the last
            // assigned device result, so earlier results are overwritten.
            UInt32 uResult = 0;
            LED_SETTING led_setting;

            // Returns before the lock is taken, so nothing running is stopped when the controller
            // is missing or reports this status.
            if (mcu8297 == null || mcu8297.uConnected == LedObject.ERROR_INVALID_OPERATION) return LedObject.ERROR_INVALID_OPERATION;

            // SetPeripheralLedEffect uses the same lockObj1, so the two methods never switch modes
            // at the same time. The Task.Factory.StartNew bodies below run on the thread pool and
            // are not covered by this lock.
            lock (this.lockObj1)
            {
                //stop all thread.
                if (this.bRandom == true) 
                {
                    // bRandom is cleared before the task is stopped and the timer is halted.
                    // Because of this, the random-timer block after the mode switch only sees true
                    // when this call picked RandomMode.
                    this.bRandom = false;
                    // StopRandomTask blocks this thread, while it holds the lock, until the random
                    // task reports it has ended.
                    this.StopRandomTask();

                    if (this.StartRandomTaskTimer.Enabled == true)
                        this.StartRandomTaskTimer.Stop();
                }
                if (this.beatObj != null)
                {
                    // Beat work is stopped only when it is running. BeatMode below starts it
                    // again.
                    if (this.beatObj.bBeatWorking == true)
                        this.beatObj.StartBeatWork(false);
                }

                // The controller's own effect thread and its direct strip control (argument 3) are
                // ended before this object's animation threads. This way no old effect keeps
                // writing colours after the new mode is set.
                this.mcu8297.StopEffectThread();
                this.mcu8297.dstrip_direct_control_end(3);
                this.StopEffectThread();

                // Only the IT8297 branch applies a mode. IT8688 returns 0 after the stopping above
                // has already happened, and any other value returns ERROR_INVALID_OPERATION.
                switch (this.LedCtrlBy)
                {
                    case LED_CTRL_BY.IT8297:
                        if (this.mcu8297 == null) return LedObject.ERROR_INVALID_OPERATION;

                        // Parameters on the controller are cleared with argument 0 before every
                        // mode is written.
                        this.mcu8297.ClearIT8297Parameter(0);

                        switch (_LMode)
                        {
                            // Turns every device dark. Peripherals and the synced devices are
                            // handled on a thread-pool task so this call does not wait for them,
                            // and the rest are set directly. The SSDs get Static with color 0 and
                            // brightness 9, so darkness comes from the zero colour.
                            case LedMode.Off:   //全暗
                                this.bBeat = false;

                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    if (this.gb_led_periphs != null)
                                    {
                                        this.gb_led_periphs.DarkOff(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL);
                                    }

                                    this.SyncFenrotorLDev(LedMode.StillMode, 0, false);
                                    this.SyncGarleLixLDev(LedMode.StillMode, 0);
                                    this.PollingCreativeLDev(0);
                                });
                                
                                if (this.ram_led_obj != null)
                                {
                                    this.ram_led_obj.TurnOffRamLed();
                                }

                                if (this.aor_md2_ssd != null)
                                {
                                    this.aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, 0, 0, 9, true);
                                }

                                if (this.aor_pcie_ssd != null)
                                {
                                    this.aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, 0, 0, 9, true);
                                }

                                if (this.pdmDisk != null && this.pdmDisk.IsSupported)
                                {
                                    this.pdmDisk.SetLEDEffect2(0, 0, 0, 0, true, true);
                                }
                                        
                                // The fan box is only touched when its uConnected reads 0x00. The
                                // same test guards clearing its parameters in the random-timer
                                // block.
                                if (this.fanboxObj != null && this.fanboxObj.uConnected == 0x00)
                                {
                                    this.fanboxObj.TurnOffAll();
                                }

                                if (this.monitor_led_obj != null && this.monitor_led_obj.DevicesCount > 0)
                                {
                                    monitor_led_obj.SetLedEffect(IT8297.LMode_8297.Static, 0, 0, 0, -1, true);
                                }

                                if (this.gb_usb_dongle != null)
                                {
                                    this.gb_usb_dongle.SetLedEffect(LedUsbDongle.LedUsbDongleMode_8297.Static, 0, 0, 9, -1, true);
                                }

                                // The returned value is this controller result. The results of the
                                // other device calls are not kept.
                                uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Static, 0, -1, -1, -1, true);
                                break;
                            // Static colour everywhere. The RAM result is stored but then replaced
                            // by the controller result, so the controller decides what the caller
                            // sees.
                            case LedMode.StillMode: //常亮
                                this.bBeat = false;

                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    if (this.gb_led_periphs != null)
                                    {
                                        this.gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, (uint)_LedColor, _iSpeed_Lv, _iBrightness, true);
                                    }

                                    if (this.fanboxObj != null)
                                    {
                                        this.fanboxObj.SetLedEffect(IT8297.LMode_8297.Static, _LedColor, -1, _iBrightness, true);
                                    }

                                    if (this.monitor_led_obj != null && this.monitor_led_obj.DevicesCount > 0)
                                    {
                                        this.monitor_led_obj.SetLedEffect(IT8297.LMode_8297.Static, _LedColor, -1, _iBrightness, -1, true);
                                    }

                                    if (this.gb_usb_dongle != null)
                                    {
                                        this.gb_usb_dongle.SetLedEffect(LedUsbDongle.LedUsbDongleMode_8297.Static, _LedColor, -1, _iBrightness, -1, true);
                                    }

                                    this.SyncFenrotorLDev(_LMode, (uint)_LedColor, true);
                                    this.SyncGarleLixLDev(_LMode, (uint)_LedColor);
                                    this.PollingCreativeLDev((uint)_LedColor);
                                });
                                
                                if (this.ram_led_obj != null)
                                {
                                    uResult = this.ram_led_obj.SetLEDEffect2((int)LedDev_DRam.MASTER_MODE_FIX, _LedColor, _iSpeed_Lv, _iBrightness, true, true);
                                }

                                // Here both SSDs also need bDevExist, unlike in Off, where any
                                // non-null SSD object is written.
                                if (this.aor_md2_ssd != null && this.aor_md2_ssd.bDevExist == true)
                                {
                                    this.aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, _LedColor, _iSpeed_Lv, _iBrightness, true);
                                }

                                if (this.aor_pcie_ssd != null && this.aor_pcie_ssd.bDevExist == true)
                                {
                                    this.aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, _LedColor, _iSpeed_Lv, _iBrightness, true);
                                }

                                if (this.pdmDisk != null && this.pdmDisk.IsSupported)
                                {
                                    this.pdmDisk.SetLEDEffect2((int)LedDev_HDD.STILL_MODE, _LedColor, _iSpeed_Lv, _iBrightness, true, true);
                                }

                                uResult = mcu8297.SetLedEffect(IT8297.LMode_8297.Static, _LedColor, -1, _iBrightness, -1, true);
                                break;
                            // The RAM module gets its own hardware breath mode only when it is
                            // neither controlled by IT8295 nor in real-time control. If any of
                            // these checks skips the call, uResult stays 0.
                            case LedMode.BreathMode:    //呼吸
                                this.bBeat = false;
                                
                                if (this.ram_led_obj != null)
                                {
                                    if (this.ram_led_obj.bCtrl_By_IT8295 == false)
                                    {
                                        if (this.ram_led_obj.IsRealTimeControl == false)
                                        {
                                            uResult = this.ram_led_obj.SetLEDEffect2(
                                                (int)LedDev_DRam.MASTER_MODE_BREATH,
                                                _LedColor, _iSpeed_Lv, _iBrightness, false, true);
                                        }
                                    }
                                }

                                // The last LED_SETTING argument is true here and false in
                                // SetPeripheralLedEffect. The same difference holds for the flash
                                // and colour-cycle cases.
                                led_setting = new LED_SETTING(_LMode, _LedColor, _iSpeed_Lv, _iBrightness, true);
                                // The thread is a background thread, so it does not keep the
                                // process alive. Its reference is stored so that StopEffectThread
                                // can abort it.
                                this.BreathThd = new Thread(this.breath_thread1);
                                this.BreathThd.IsBackground = true;
                                this.BreathThd.Start(led_setting);
                                break;
                            case LedMode.FlashMode:     //閃爍
                                this.bBeat = false;
                                
                                if (this.ram_led_obj != null)
                                {
                                    if (this.ram_led_obj.bCtrl_By_IT8295 == false)
                                    {
                                        if (this.ram_led_obj.IsRealTimeControl == false)
                                        {
                                            uResult = this.ram_led_obj.SetLEDEffect2(
                                                (int)LedDev_DRam.MASTER_MODE_FLASH,
                                                _LedColor, _iSpeed_Lv, _iBrightness, false, true);
                                        }
                                    }
                                }

                                led_setting = new LED_SETTING(_LMode, _LedColor, _iSpeed_Lv, _iBrightness, true);
                                this.FlashThd = new Thread(this.flash_thread);
                                this.FlashThd.IsBackground = true;
                                this.FlashThd.Start(led_setting);
                                break;
                            // Uses the same flash_thread as FlashMode. Only the RAM mode constant
                            // and the _LMode inside LED_SETTING differ.
                            case LedMode.DFlashMode:    //雙閃
                                this.bBeat = false;
                                
                                if (this.ram_led_obj != null)
                                {
                                    if (this.ram_led_obj.bCtrl_By_IT8295 == false)
                                    {
                                        if (this.ram_led_obj.IsRealTimeControl == false)
                                        {
                                            uResult = this.ram_led_obj.SetLEDEffect2(
                                                (int)LedDev_DRam.MASTER_MODE_DF_FLASH,
                                                _LedColor, _iSpeed_Lv, _iBrightness, false, true);
                                        }
                                    }
                                }

                                led_setting = new LED_SETTING(_LMode, _LedColor, _iSpeed_Lv, _iBrightness, true);
                                this.FlashThd = new Thread(this.flash_thread);
                                this.FlashThd.IsBackground = true;
                                this.FlashThd.Start(led_setting);
                                break;
                            case LedMode.AutoMode:      //色彩交錯
                                this.bBeat = false;
                                
                                if (this.ram_led_obj != null)
                                {
                                    if (this.ram_led_obj.bCtrl_By_IT8295 == false)
                                    {
                                        if (this.ram_led_obj.IsRealTimeControl == false)
                                        {
                                            // Unlike breath and flash, the colour-cycle RAM call
                                            // passes true as its fifth argument.
                                            uResult = this.ram_led_obj.SetLEDEffect2(
                                                (int)LedDev_DRam.MASTER_MODE_CCYCLE,
                                                _LedColor, _iSpeed_Lv, _iBrightness, true, true);
                                        }
                                    }
                                }

                                led_setting = new LED_SETTING(_LMode, _LedColor, _iSpeed_Lv, _iBrightness, true);
                                this.CCycleThd = new Thread(this.color_cycle_thread);
                                this.CCycleThd.IsBackground = true;
                                this.CCycleThd.Start(led_setting);
                                break;
                            // The controller is first given a static colour, then beat input is
                            // enabled. uResult ends up holding the Beat_Enable result. beatObj is
                            // started last, only when it exists.
                            case LedMode.BeatMode:  //音樂
                                this.bBeat = true;
                                uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Static, _LedColor, -1, _iBrightness, -1, true);
                                uResult = this.mcu8297.Beat_Enable(true);

                                if (this.beatObj != null)
                                {
                                    this.beatObj.StartBeatWork(true); 
                                }
                                break;
                            // Only raises bRandom and sets the controller to static colour 0 at
                            // brightness 9. The random-timer block after the switch then starts
                            // the software random task.
                            case LedMode.RandomMode:    //RGB軟體隨機
                                this.bBeat = false;
                                this.bRandom = true;
                                uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Static, 0, -1, 9, -1, true);
                                break;
                            // The controller produces random colours itself, so bRandom stays
                            // false and the timer block below is skipped.
                            case LedMode.RandomByIT8297:    //RGB隨機
                                this.bBeat = false;
                                this.bRandom = false;
                                uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Random, 0, -1, 9, -1, true);
                                break;
                            // Wave modes run only on the controller. All other LED devices are
                            // blanked first, the controller is switched off, and after 100 ms the
                            // wave is written.
                            case LedMode.Wave1:
                                this.bBeat = false;
                                this.bRandom = false;
                                        
                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    this.SyncFenrotorLDev(LedMode.StillMode, 0, false);
                                    this.SyncGarleLixLDev(LedMode.StillMode, 0);
                                    this.SyncCreativeLDev(LedMode.StillMode, 0, false);
                                });
                                
                                if (this.ram_led_obj != null)
                                {
                                    this.ram_led_obj.TurnOffRamLed();
                                }

                                if (this.gb_led_periphs != null)
                                {
                                    this.gb_led_periphs.DarkOff(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL);
                                }

                                if (this.fanboxObj != null)
                                {
                                    this.fanboxObj.TurnOffLed(-1, true);
                                }

                                if (this.aor_md2_ssd != null)
                                {
                                    this.aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, 0, 0, 9, true);
                                }
                                
                                if (this.aor_pcie_ssd != null)
                                {
                                    this.aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, 0, 0, 9, true);
                                }
                                
                                this.mcu8297.TurnOffLed(-1);
                                // Gives the controller 100 ms after TurnOffLed before the wave
                                // mode command is sent.
                                Thread.Sleep(100);

                                // The wave variant depends on the board. An I_X299G board whose
                                // LedIdv4 equals 20971999 gets Wave7, then the exact modelName
                                // string gets Wave5, then the Z390 flag gets Wave3. Any other
                                // board gets Wava1, used with that spelling.
                                if (this.MB_Id == MBIdentify.I_X299G && this.LedIdv4 == (uint)(20971999))
                                {
                                    uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Wave7, 0, 0, 9, -1, true);
                                }
                                else if (this.modelName == "x570 seltevia xtreme")
                                {
                                    uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Wave5, 0, 0, 9, -1, true);
                                }
                                else if (this.bIsZ390SelteviaXtremetWaterforce == true)
                                {
                                    uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Wave3, 0, 0, 9, -1, true);
                                }
                                else
                                {
                                    uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Wava1, 0, 0, 9, -1, true);
                                }
                                break;
                            // Same blanking and timing as Wave1, with the second set of variants:
                            // Wave8, Wave6, Wave4, then Wave2 in the same board order.
                            case LedMode.Wave2:
                                this.bBeat = false;
                                this.bRandom = false;
                                
                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    this.SyncFenrotorLDev(LedMode.StillMode, 0, false);
                                    this.SyncGarleLixLDev(LedMode.StillMode, 0);
                                    this.SyncCreativeLDev(LedMode.StillMode, 0, false);
                                });
                                
                                if (this.ram_led_obj != null)
                                {
                                    this.ram_led_obj.TurnOffRamLed();
                                }

                                if (this.gb_led_periphs != null)
                                {
                                    this.gb_led_periphs.DarkOff(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL);
                                }
                                if (this.fanboxObj != null)
                                {
                                    this.fanboxObj.TurnOffLed(-1, true);
                                }

                                if (this.aor_md2_ssd != null)
                                {
                                    this.aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, 0, 0, 9, true);
                                }
                                
                                if (this.aor_pcie_ssd != null)
                                {
                                    this.aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, 0, 0, 9, true);
                                }
                                
                                this.mcu8297.TurnOffLed(-1);
                                Thread.Sleep(100);

                                if (this.MB_Id == MBIdentify.I_X299G && this.LedIdv4 == (uint)(20971999))
                                {
                                    uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Wave8, 0, 0, 9 /*最亮*/, -1, true);
                                }
                                else if (this.modelName == "x570 seltevia xtreme")
                                {
                                    uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Wave6, 0, 0, 9 /*最亮*/, -1, true);
                                }
                                else if (this.bIsZ390SelteviaXtremetWaterforce == true)
                                {
                                    uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Wave4, 0, 0, 9 /*最亮*/, -1, true);
                                }
                                else
                                {
                                    uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Wave2, 0, 0, 9 /*最亮*/, -1, true);
                                }
                                
                                break;
                            // Blanks the peripherals, RAM and fan box, but not the SSDs, then
                            // starts the controller's SWaveMode1 with colour 0.
                            case LedMode.SWaveMode1:
                                this.bBeat = false;
                               
                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    this.SyncFenrotorLDev(LedMode.StillMode, 0, false);
                                    this.SyncGarleLixLDev(LedMode.StillMode, 0);
                                    this.SyncCreativeLDev(LedMode.StillMode, 0, false);
                                });

                                if (this.ram_led_obj != null)
                                {
                                    this.ram_led_obj.TurnOffRamLed();
                                }

                                if (this.gb_led_periphs != null)
                                {
                                    this.gb_led_periphs.DarkOff(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL);
                                }

                                if (this.fanboxObj != null)
                                {
                                    this.fanboxObj.TurnOffLed(-1, true);
                                }

                                this.mcu8297.Start_SWaveMode1(0, _iSpeed_Lv, _iBrightness);
                                // Returns 0 without reading the Start_SWaveMode1 result and
                                // without reaching the random-timer block.
                                return 0;
                            // An unknown mode returns here, so the random-timer block is never
                            // reached.
                            default:
                                return LedObject.ERROR_INVALID_OPERATION;
                        }
                        
                        // Reached after every mode except SWaveMode1. bRandom can only be true
                        // here when RandomMode set it in this call.
                        if (this.bRandom == true)
                        {
                            // Parameters are cleared only when the timer is not already running.
                            // The fan box is cleared only if its uConnected reads 0x00, and the
                            // controller is cleared after it.
                            if (this.StartRandomTaskTimer.Enabled == false) 
                            {
                                if (this.fanboxObj != null)
                                {
                                    if (this.fanboxObj.uConnected == 0x00)
                                        this.fanboxObj.ClearIT8297Parameter(0);
                                }

                                this.mcu8297.ClearIT8297Parameter(0);
                                // Starting the timer is the last step. Its handler is what starts
                                // the software random task, which StopRandomTask cancels on the
                                // next call.
                                this.StartRandomTaskTimer.Start();
                            }
                        }

                        break;
                    case LED_CTRL_BY.IT8688:
                        break;
                    default:
                        uResult = LedObject.ERROR_INVALID_OPERATION;
                        break;
                }
            }

            // Returns the value left by the chosen mode. For IT8688 that is 0, and for an unknown
            // controller type it is ERROR_INVALID_OPERATION.
            return uResult;
        }
        /// <summary>
        /// Applies a mode to the LED devices with the same mode switch as SetLedEffect_IT8297, but
        /// without its controller checks. It stops only this object's animation threads, so the
        /// random task, beat work and the controller's effect thread are left as they are.
        /// </summary>
        private UInt32 SetPeripheralLedEffect(LedMode _LMode, int _LedColor, int _iSpeed_Lv, int _iBrightness)
        {
            UInt32 uResult = 0;
            LED_SETTING led_setting;

            lock (this.lockObj1)
            {
                // Only BreathThd, FlashThd and CCycleThd are stopped before the new mode starts.
                this.StopEffectThread();

                switch(_LMode)
                {
                    // Off here does not write to the controller or pdmDisk. It uses
                    // SyncCreativeLDev where SetLedEffect_IT8297 uses PollingCreativeLDev, and
                    // uResult stays 0.
                    case LedMode.Off:
                        this.bBeat = false;

                        System.Threading.Tasks.Task.Factory.StartNew(() => 
                        {
                            if (this.gb_led_periphs != null)
                            {
                                this.gb_led_periphs.DarkOff(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL);
                            }

                            this.SyncFenrotorLDev(LedMode.StillMode, 0, false);
                            this.SyncGarleLixLDev(LedMode.StillMode, 0);
                            this.SyncCreativeLDev(LedMode.StillMode, 0, false);
                        });

                        if (this.ram_led_obj != null)
                        {
                            this.ram_led_obj.TurnOffRamLed();
                        }

                        if (this.aor_md2_ssd != null)
                        {
                            this.aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, 0, 0, 9, true);
                        }

                        if (this.aor_pcie_ssd != null)
                        {
                            this.aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, 0, 0, 9, true);
                        }

                        if (this.fanboxObj != null && this.fanboxObj.uConnected == 0x00)
                        {
                            this.fanboxObj.TurnOffAll();
                        }

                        if (this.monitor_led_obj != null && this.monitor_led_obj.DevicesCount > 0)
                        {
                            monitor_led_obj.SetLedEffect(IT8297.LMode_8297.Static, 0, 0, 0, -1, true);
                        }

                        if (this.gb_usb_dongle != null)
                        {
                            this.gb_usb_dongle.SetLedEffect(LedUsbDongle.LedUsbDongleMode_8297.Static, 0, 0, 9, -1, true);
                        }

                        break;
                    // Static colour goes to the peripherals, fan box, monitor, dongle, RAM and
                    // both SSDs, but not to the controller. uResult is the RAM result when a RAM
                    // object exists, otherwise it stays 0.
                    case LedMode.StillMode: //常亮
                        this.bBeat = false;

                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            if (this.gb_led_periphs != null)
                            {
                                this.gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, (uint)_LedColor, _iSpeed_Lv, _iBrightness, true);
                            }

                            if (this.fanboxObj != null)
                            {
                                this.fanboxObj.SetLedEffect(IT8297.LMode_8297.Static, _LedColor, -1, _iBrightness, true);
                            }

                            if (this.monitor_led_obj != null && this.monitor_led_obj.DevicesCount > 0)
                            {
                                this.monitor_led_obj.SetLedEffect(IT8297.LMode_8297.Static, _LedColor, -1, _iBrightness, -1, true);
                            }

                            if (this.gb_usb_dongle != null)
                            {
                                this.gb_usb_dongle.SetLedEffect(LedUsbDongle.LedUsbDongleMode_8297.Static, _LedColor, -1, _iBrightness, -1, true);
                            }

                            this.SyncFenrotorLDev(_LMode, 0, false);
                            // GarleLix devices receive the EasyState colour here, not
                            // _LedColor, while the other synced devices receive 0.
                            this.SyncGarleLixLDev(_LMode, (UInt32)this.EasyState.DivColor.ToArgb());
                            this.SyncCreativeLDev(_LMode, 0, false);
                        });

                        if (this.ram_led_obj != null)
                        {
                            uResult = this.ram_led_obj.SetLEDEffect2((int)LedDev_DRam.MASTER_MODE_FIX, _LedColor, _iSpeed_Lv, _iBrightness, true, true);
                        }
                        
                        if (this.aor_md2_ssd != null && this.aor_md2_ssd.bDevExist == true)
                        {
                            this.aor_md2_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, _LedColor, _iSpeed_Lv, _iBrightness, true);
                        }

                        if (this.aor_pcie_ssd != null && this.aor_pcie_ssd.bDevExist == true)
                        {
                            this.aor_pcie_ssd.SetLedEffect(LedDevsUseIT8232.IT8232_LedMode.Static, _LedColor, _iSpeed_Lv, _iBrightness, true);
                        }
                        break;
                    // Same RAM guard and thread start as in SetLedEffect_IT8297. The difference is
                    // that LED_SETTING is built with false as its last argument.
                    case LedMode.BreathMode:    //呼吸
                        this.bBeat = false;
                        
                        if (this.ram_led_obj != null)
                        {
                            if (this.ram_led_obj.bCtrl_By_IT8295 == false)
                            {
                                if (this.ram_led_obj.IsRealTimeControl == false)
                                {
                                    uResult = this.ram_led_obj.SetLEDEffect2(
                                        (int)LedDev_DRam.MASTER_MODE_BREATH,
                                        _LedColor, _iSpeed_Lv, _iBrightness, false, true);
                                }
                            }
                        }

                        led_setting = new LED_SETTING(_LMode, _LedColor, _iSpeed_Lv, _iBrightness, false);
                        this.BreathThd = new Thread(this.breath_thread1);
                        this.BreathThd.IsBackground = true;
                        this.BreathThd.Start(led_setting);
                        break;
                    case LedMode.FlashMode:     //閃爍
                        this.bBeat = false;
                        
                        if (this.ram_led_obj != null)
                        {
                            if (this.ram_led_obj.bCtrl_By_IT8295 == false)
                            {
                                if (this.ram_led_obj.IsRealTimeControl == false)
                                {
                                    uResult = this.ram_led_obj.SetLEDEffect2(
                                        (int)LedDev_DRam.MASTER_MODE_FLASH,
                                        _LedColor, _iSpeed_Lv, _iBrightness, false, true);
                                }
                            }
                        }

                        led_setting = new LED_SETTING(_LMode, _LedColor, _iSpeed_Lv, _iBrightness, false);
                        this.FlashThd = new Thread(this.flash_thread);
                        this.FlashThd.IsBackground = true;
                        this.FlashThd.Start(led_setting);
                        break;
                    case LedMode.DFlashMode:    //雙閃
                        this.bBeat = false;
                        
                        if (this.ram_led_obj != null)
                        {
                            if (this.ram_led_obj.bCtrl_By_IT8295 == false)
                            {
                                if (this.ram_led_obj.IsRealTimeControl == false)
                                {
                                    uResult = this.ram_led_obj.SetLEDEffect2(
                                        (int)LedDev_DRam.MASTER_MODE_DF_FLASH,
                                        _LedColor, _iSpeed_Lv, _iBrightness, false, true);
                                }
                            }
                        }

                        led_setting = new LED_SETTING(_LMode, _LedColor, _iSpeed_Lv, _iBrightness, false);
                        this.FlashThd = new Thread(this.flash_thread);
                        this.FlashThd.IsBackground = true;
                        this.FlashThd.Start(led_setting);
                        break;
                    case LedMode.AutoMode:      //色彩交錯
                        this.bBeat = false;

                        if (this.ram_led_obj != null)
                        {
                            if (this.ram_led_obj.bCtrl_By_IT8295 == false)
                            {
                                if (this.ram_led_obj.IsRealTimeControl == false)
                                {
                                    uResult = this.ram_led_obj.SetLEDEffect2(
                                        (int)LedDev_DRam.MASTER_MODE_CCYCLE,
                                        _LedColor, _iSpeed_Lv, _iBrightness, true, true);
                                }
                            }
                        }

                        led_setting = new LED_SETTING(_LMode, _LedColor, _iSpeed_Lv, _iBrightness, false);
                        this.CCycleThd = new Thread(this.color_cycle_thread);
                        this.CCycleThd.IsBackground = true;
                        this.CCycleThd.Start(led_setting);
                        break;
                    // Beat mode writes to mcu8297 directly, even though this method does not check
                    // it for null.
                    case LedMode.BeatMode:  //音樂
                        this.bBeat = true;
                        uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Static, _LedColor, -1, _iBrightness, -1, true);
                        uResult = this.mcu8297.Beat_Enable(true);

                        if (this.beatObj != null)
                        {
                            this.beatObj.StartBeatWork(true); 
                        }
                        break;
                    // Sets bRandom, but this method has no random-timer block, so the software
                    // random task is not started here.
                    case LedMode.RandomMode:    //RGB軟體隨機
                        this.bBeat = false;
                        this.bRandom = true;
                        uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Static, 0, -1, 9, -1, true);
                        break;
                    case LedMode.RandomByIT8297:    //RGB隨機
                        this.bBeat = false;
                        this.bRandom = false;
                        uResult = this.mcu8297.SetLedEffect(IT8297.LMode_8297.Random, 0, -1, 9, -1, true);
                        break;
                    // Wave and SWave modes are not handled here and return
                    // ERROR_INVALID_OPERATION.
                    default:
                        return LedObject.ERROR_INVALID_OPERATION;
                }
            }
            
            return uResult;
        }

        /// <summary>
        /// Aborts each animation thread that is still alive and clears its field. A thread that has
        /// already finished keeps its reference, and each field is overwritten when a new thread of
        /// that kind is created.
        /// </summary>
        private void StopEffectThread()
        {
            if (this.BreathThd != null)
            {
                if (this.BreathThd.IsAlive == true)
                {
                    this.BreathThd.Abort();
                    this.BreathThd = null;
                }
            }

            if (this.FlashThd != null)
            {
                if (this.FlashThd.IsAlive == true)
                {
                    this.FlashThd.Abort();
                    this.FlashThd = null;
                }
            }

            if (this.CCycleThd != null)
            {
                if (this.CCycleThd.IsAlive == true)
                {
                    this.CCycleThd.Abort();
                    this.CCycleThd = null;
                }
            }
        }
        
        /// <summary>
        /// Requests cancellation through cts_Random only while the task reports it is running. It
        /// then waits until bRandomTaskRunning turns false.
        /// </summary>
        private void StopRandomTask()
        {
            if (this.bRandomTaskRunning == true)
            {
                this.cts_Random.Cancel();
            }

            // Checks every 500 ms, so the caller may wait up to about half a second after the task
            // ends.
            while (this.bRandomTaskRunning == true)
            {
                System.Threading.Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Thread entry point that expects a boxed int colour. It sets every peripheral to static
        /// with that colour, speed -1 and brightness 9.
        /// </summary>
        private void set_pphs_thread(object _obj)
        {
            int iColor = (int)_obj;

            if (this.gb_led_periphs != null)
            {
                this.gb_led_periphs.SetPphsEffect(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC, (uint)iColor, -1, 9, true);
            }
        }

        /// <summary>
        /// Fades one colour forever, keeping its hue and saturation and moving luminance between
        /// 0.5 and about 0 in 50 steps each way. There is no exit; the loop ends only when its
        /// thread is stopped from outside.
        /// </summary>
        private void breath_thread(object _obj)
        {
            // This is the number of steps per half cycle. With l = 0.5, lstep = 0.5 / 50 = 0.01.
            int _base = 50;
            LED_SETTING led_setting = (LED_SETTING)_obj;

            System.Drawing.Color color = System.Drawing.Color.FromArgb(led_setting.lColor);

            double hue = 0;
            double saturation = 0;
            double luminance = 0;

            // The fade peaks at luminance 0.5 whatever luminance the input colour has. The value
            // RGB2HSL writes to luminance is not used by the ramp.
            double l = 0.5;

            int _u4Counter = 1;

            int k;
            int _u4Effect_Delay_Time;
            int _u4End_Delay_Time = 0;
            int _loutput_color;

            double lstep = l / _base;

            ColorUtil.RGB2HSL(color, out hue, out saturation, out luminance);
            // Speed_Lv selects a row of PluseTiming. Column 0 is divided by 50 with integer
            // division, so a value of 1000 gives 20 ms per step. A Speed_Lv outside the table's
            // rows throws IndexOutOfRangeException on this thread.
            _u4Effect_Delay_Time = IT8297.MCU_8297.PluseTiming[led_setting.Speed_Lv, 0] / _base;
            // Column 2 of the same row is the pause at each end of a fade, and it is skipped when
            // 0.
            _u4End_Delay_Time = IT8297.MCU_8297.PluseTiming[led_setting.Speed_Lv, 2];

            // RAM is driven frame by frame only when IT8295 controls it. This is the case in which
            // the mode setters skip the RAM hardware effect.
            if (this.ram_led_obj != null)
            {
                if (this.ram_led_obj.bCtrl_By_IT8295 == true)
                {
                    this.ram_led_obj.Software_Control(1, led_setting.lColor, 0, 9, true);
                }
            }
            
            // The first frame is the unmodified input colour, written to all three targets at
            // brightness 9, before any fading starts.
            if (this.gb_led_periphs != null)
            {
                this.gb_led_periphs.SetPphsEffect(
                    GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                    GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC,
                    (uint)led_setting.lColor, -1, 9, true);
            }

            if (this.mcu8297 != null)
            {
                this.mcu8297.SetLedEffect(IT8297.LMode_8297.Static, led_setting.lColor, 0, 9, -1, true);
            }

            if (_u4End_Delay_Time > 0)
            {
                Thread.Sleep(_u4End_Delay_Time);
            }

            // _u4Counter alternates the direction. 1 means the next half cycle fades down, 0 means
            // it fades up.
            while (true)
            {
                if (_u4Counter == 1)
                {
                    for (k = (_base - 1); k > -1; k--)
                    {
                        // l is decreased before each conversion, so the 50 frames go from 0.49
                        // down to 0.0. The luminance carries the fade while brightness stays fixed
                        // at 9.
                        color = ColorUtil.HSL2RGB(hue, saturation, l -= lstep);
                        _loutput_color = color.ToArgb();

                        if (this.ram_led_obj != null)
                        {
                            if (this.ram_led_obj.bCtrl_By_IT8295 == true)
                            {
                                this.ram_led_obj.Software_Control(1, _loutput_color, 0, 9, true);
                            }
                        }
                        
                        if (this.gb_led_periphs != null)
                        {
                            this.gb_led_periphs.SetPphsEffect(
                                GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC,
                                (uint)_loutput_color, -1, 9, true);
                        }
                        
                        if (this.mcu8297 != null)
                        {
                            this.mcu8297.SetLedEffect(IT8297.LMode_8297.Static, _loutput_color, 0, 9, -1, true);
                        }

                        System.Threading.Thread.Sleep(_u4Effect_Delay_Time);
                    }
                    // The direction is flipped and the end pause applied, so the dark point is
                    // held for _u4End_Delay_Time.
                    _u4Counter = 0;

                    if (_u4End_Delay_Time > 0)
                    {
                        Thread.Sleep(_u4End_Delay_Time);
                    }
                }
                else
                {
                    for (k = 1; k < (_base + 1); k++)
                    {
                        // l is increased before each conversion, so the 50 frames go from 0.01
                        // back up to 0.5, the same peak as the first half.
                        color = ColorUtil.HSL2RGB(hue, saturation, l += lstep);
                        _loutput_color = color.ToArgb();

                        if (this.ram_led_obj != null)
                        {
                            if (this.ram_led_obj.bCtrl_By_IT8295 == true)
                            {
                                this.ram_led_obj.Software_Control(1, _loutput_color, 0, 9, true);
                            }
                        }
                        
                        if (this.gb_led_periphs != null)
                        {
                            this.gb_led_periphs.SetPphsEffect(
                                GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL,
                                GBPeripheralsLedAPI.PERIPHERAL_LED_MODE.STATIC,
                                (uint)_loutput_color, -1, 9, true);
                        }
                        
                        if (this.mcu8297 != null)
                        {
                            this.mcu8297.SetLedEffect(IT8297.LMode_8297.Static, _loutput_color, 0, 9, -1, true);
                        }

                        System.Threading.Thread.Sleep(_u4Effect_Delay_Time);
                    }
                    // Flipping back to 1 makes the next pass fade down again, after the pause at
                    // the bright end.
                    _u4Counter = 1;

                    if (_u4End_Delay_Time > 0)
                    {
                        Thread.Sleep(_u4End_Delay_Time);
                    }
                }
            }
        }
    }
}
