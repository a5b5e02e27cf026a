/*
 * Drives an LED controller over SMBus at slave address 0xD0. Each lighting division is kept as one
 * DataFormat_8295 record in lstSData, which the mode, color, speed and brightness setters edit
 * under lockObj. The whole list is then marshalled into 32-byte blocks for registers 0x20–0x28,
 * and a bit mask written to register 0x17 makes the divisions take the new data. GetFWVersion
 * fills static firmware fields that later select the strip pin-map length and LED array support.
 * Beat-driven flash modes pulse a GPIO line from Apply and from a timer whose timing comes from
 * division 0. Scene mode runs one cancellable task per queued division, cycling steps and color
 * transitions in one-second sleep slices.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Microsoft.Win32;
using Norrano.ULightingEffects.LED_V4;
using Norrano.ULightingEffects.Devices;
using Norrano.ULightingEffects.Utilities;
using System.Timers;

namespace Norrano.ULightingEffects.IT8295
{
    /// <summary>
    /// Mode bytes written into Mode_Sel. Members after Pulse count up from 1, so Static is 4, Flash
    /// 5, DFlash 6, Wave 7, Transition 8, FlashUseBeatMode 9, DFlashUseBeatMode 10, AllWave 11 and
    /// ColorRain 20. Off, Demo and Null have fixed values, and Rtn8295LMode returns Null (255) for
    /// scene types it does not map.
    /// </summary>
    public enum LMode_8295 : byte
    {
        Pulse = 1,
        Cycle,
        Music,
        Static,
        Flash,
        DFlash,
        Wave,
        Transition,
        FlashUseBeatMode,
        DFlashUseBeatMode,
        AllWave,
        LedArray,
        StarSlide,
        Meteor,
        Shaking,
        Explode,
        Recover,
        DoubleMeteor,
        ColorStack,
        ColorRain,
        Random,
        Intelligent,
        Off = 37,
        Demo = 38,
        Null = 255
    }

    /// <summary>
    /// LED array protocol chosen by GetFWVersion; SetLedArray rejects None and routes Ver1 to
    /// LED_Array_Ctrl_v1.
    /// </summary>
    public enum ArrayCtrl
    {
        None,
        Ver1
    }

    /// <summary>
    /// One instance per LED id and division set; the static members hold firmware state shared by
    /// every instance.
    /// </summary>
    public class MCU_8295
    {
        /// <summary>
        /// Status codes returned by the public operations: 0 on success, and 0x10DD when the
        /// instance state or arguments rule the call out or a marshalling step throws.
        /// </summary>
        internal const uint ERROR_SUCCESS = 0x00000000;
        internal const uint ERROR_INVALID_OPERATION = 0x000010DD;
        /// <summary>
        /// Slave address passed to the InvkSMBCtrl calls; write_to_mcu passes the same value as
        /// decimal 208.
        /// </summary>
        internal const byte IT2958_slvAddr = 0xD0;

        /// <summary>
        /// Maps a brightness level 0–9 to a MaxBrightness byte: level 0 gives 15, level 3 gives 40
        /// and level 9 gives 100.
        /// </summary>
        public static byte[] LedBrightness = new byte[10] { 15, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
        /// <summary>
        /// GetFWVersion resets this to None on every call and raises it to Ver1 only for firmware
        /// 0x00020100 or 0x00020201.
        /// </summary>
        public static ArrayCtrl LedArrayCtrl { get; private set; }
        /// <summary>
        /// Firmware family (1 to 5) derived by GetFWVersion; it keeps its previous value, -1 at
        /// start, when the read fails or the version lies outside 0x00010000–0x0003FFFF.
        /// </summary>
        public static int it8295_fw_ver = -1;
        public static bool bSpXmlLoaded = false;
        /// <summary>
        /// GetFWVersion sets this for families 1, 2 and 5 and never clears it, so it stays true
        /// once set.
        /// </summary>
        public static bool bNeedPatchFlash = false;
        /// <summary>
        /// Raw version word from the last successful GetFWVersion; Set_RGBStripLight_PinDefine uses
        /// it to choose between a 20-byte and a 16-byte pin map.
        /// </summary>
        private static uint uFWVer = 0;

        /// <summary>
        /// Only SetLedMode updates this, and only when its apply step, if any, returned success.
        /// </summary>
        public LMode_8295 RunningMode { get; private set; }

        /// <summary>
        /// Speed index that SetLedMode, SetDivLedMode and SetSpeed use as the row into the
        /// LEDTiming tables. Assigning stores the value without a range check and at once retimes
        /// every Pulse, Flash, Cycle and Wave division through SetSpeed.
        /// </summary>
        public int LSpeed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value;
                SetSpeed();
            }
        }

        private int speed = 9; //0~9
        /// <summary>
        /// Register for each 32-byte data block: block n carries bytes n*0x20 onward of the
        /// serialized lstSData. The block writers send NumOfDivs/2 blocks, so ten divisions use all
        /// five registers.
        /// </summary>
        private byte[] RegIndex = new byte[5] { 0x20, 0x22, 0x24, 0x26, 0x28 };
        /// <summary>
        /// Default strip pin map of five four-byte groups, one per division 4 to 8, located by
        /// (calibr_divis - 4) * 4. GetCalibrationValue treats the first three bytes of a group as
        /// its R, G and B entries.
        /// </summary>
        private byte[] defValueArry = new byte[20] { 0x02, 0x01, 0x00, 0x03, 0x02, 0x01, 0x00, 0x03, 0x00, 0x01, 0x02, 0x03, 0x00, 0x02, 0x01, 0x03, 0x00, 0x02, 0x01, 0x03 };
        /// <summary>
        /// Alternative default maps that the constructor copies over defValueArry and
        /// LedStripSetting for two specific board and LED id pairs.
        /// </summary>
        private byte[] defValueArry1 = new byte[20] { 0x00, 0x01, 0x02, 0x03, 0x02, 0x01, 0x00, 0x03, 0x00, 0x01, 0x02, 0x03, 0x00, 0x02, 0x01, 0x03, 0x00, 0x01, 0x02, 0x03 };
        private byte[] defValueArry_for_AX470 = new byte[20] { 0x02, 0x01, 0x00, 0x03, 0x02, 0x01, 0x00, 0x03, 0x00, 0x01, 0x02, 0x03, 0x00, 0x01, 0x02, 0x03, 0x00, 0x02, 0x01, 0x03 };
        /// <summary>
        /// Working pin map: it starts equal to the default map, GetCalibrationValue edits it, and
        /// Set_RGBStripLight_PinDefine(1) sends it.
        /// </summary>
        private byte[] LedStripSetting = new byte[20] { 0x02, 0x01, 0x00, 0x03, 0x02, 0x01, 0x00, 0x03, 0x00, 0x01, 0x02, 0x03, 0x00, 0x02, 0x01, 0x03, 0x00, 0x02, 0x01, 0x03 };
        /// <summary>
        /// Brightness level read by the Flash and Transition branches. It starts at 0x64 (100),
        /// which fails their &lt; 10 test, so they fall back to LedBrightness[9] = 100 until
        /// SetBrightness or a scene transition stores a 0–9 level.
        /// </summary>
        private byte bright_level = 0x64;
        /// <summary>
        /// -1 marks an instance whose constructor returned early; otherwise it holds the division
        /// count, with 9 raised to 10.
        /// </summary>
        private int NumOfDivs = -1;
        /// <summary>
        /// Division chosen by SetCalibrationDivis; while it is -1, calibration, Show_WLight and
        /// pin-map restore calls fail.
        /// </summary>
        private int calibr_divis = -1;
        /// <summary>
        /// Number of on/off GPIO pulses per flash cycle, copied from CtrlVal0 of division 0 by
        /// PrepareFlashPatch2.
        /// </summary>
        private int iFlashCount = 1;
        /// <summary>
        /// Last serialized image of lstSData, rebuilt by ApplySetting and write_to_mcu;
        /// PatchFlashTask writes it back as the lit half of its loop.
        /// </summary>
        private byte[] arr;
        /// <summary>
        /// Image of lstSData with every division set to Static and RGB cleared; PrepareFlashPatch
        /// builds it for the dark half of the software flash.
        /// </summary>
        private byte[] patchArr;
        /// <summary>
        /// Dummy byte passed by ref to MCU_Rw for single-byte register writes.
        /// </summary>
        private byte pNull = new byte();
        /// <summary>
        /// Lit and dark durations in milliseconds for PatchFlashTask, computed by
        /// PrepareFlashPatch.
        /// </summary>
        private int iPatchT1 = 0, iPatchT2 = 0;
        /// <summary>
        /// On, off and trailing-gap times in milliseconds for the GPIO pulses, filled from division
        /// 0 by PrepareFlashPatch2 and read by Apply, the timer tick and PatchFlashTask2.
        /// </summary>
        private int iFlashOnTime = 0, iFlashOffTime = 0, iFlashCycleTime = 0;
        private string curPath = "";
        /// <summary>
        /// Bits 20–23 of the LED id; the Wave branches use it to pick which divisions run the
        /// effect.
        /// </summary>
        private uint mLedFuncType;
        private uint mLedId;
        /// <summary>
        /// Set by Set_AdvSceneMode and cleared by StopSceneTask; StartSceneTasks does nothing while
        /// it is false.
        /// </summary>
        private bool bStartScenes = false;
        /// <summary>
        /// True while SceneTasks waits on its per-division tasks; StopSceneTask polls it.
        /// </summary>
        private bool bSceneRunning = false;
        private bool bNew1 = false; /* ITE new fw version */
        private bool bNew2 = false; /* for debug */
        /// <summary>
        /// Set when a beat-driven flash mode is chosen, which makes Apply start the GPIO pulses;
        /// ApplySetting clears it to end a running PatchFlashTask loop.
        /// </summary>
        private bool bPatchFlash = false;
        /// <summary>
        /// True while a PatchFlashTask loop runs; ApplySetting waits for it to drop before writing.
        /// </summary>
        private bool bFlashPatchTaskRunning = false;
        private UleMBIdentifyNumber MbId;
        /// <summary>
        /// One SceneModeData_8295 per Set_AdvSceneMode call; SceneTasks turns each entry into one
        /// task and clears the list when they have all ended.
        /// </summary>
        private List<SceneModeData_8295> lstSCMD = new List<SceneModeData_8295>();
        /// <summary>
        /// Per-division state indexed by division; every block write serializes this whole list in
        /// order.
        /// </summary>
        private List<DataFormat_8295> lstSData;
        private List<DataFormat_8295> lstPatchFlashData;
        /// <summary>
        /// Serializes the setters' read-modify-write of lstSData entries together with the register
        /// writes that follow them.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// Created by SceneTasks for one scene run and disposed when that run ends; null otherwise.
        /// </summary>
        private CancellationTokenSource cts = null;
        /// <summary>
        /// Repeats the GPIO pulse burst while a beat flash runs; Apply sets its period and starts
        /// it, and Disabled_Flash_Timer stops it.
        /// </summary>
        private System.Timers.Timer FlashTimer = new System.Timers.Timer();
        /// <summary>
        /// Timer period in milliseconds, equal to wTime_base2 of division 0.
        /// </summary>
        private int iFlashCycle;

        /// <summary>
        /// Checks the id and division count, builds one record per division and picks the pin-map
        /// defaults. On bad input it returns before any of this, leaving lstSData null and
        /// NumOfDivs -1, so later setters return ERROR_INVALID_OPERATION.
        /// </summary>
        public MCU_8295(uint uLedId, int iNumOfDiv, UleMBIdentifyNumber _mbid, string cur_path)
        {
            uint uLedUsg = 0;

            mLedId = uLedId;
            // Usage nibble from bits 20–23: an id of 0x00300000 gives 3, and a result of 0 makes
            // the constructor stop here.
            uLedUsg = (uLedId >> 0x14) & 0x000F;

            if ((uLedUsg == 0) || (iNumOfDiv < 1))
                return;

            MbId = _mbid;
            NumOfDivs = iNumOfDiv;
            mLedFuncType = uLedUsg;
            RunningMode = LMode_8295.Static;
            curPath = cur_path;

            // A count of 9 becomes 10 and selects the 9-bit apply mask. A count of 10 selects the
            // 10-bit mask, and any other count uses the single-byte mask write in ApplySetting and
            // Apply.
            if (NumOfDivs == 9)
            {
                NumOfDivs += 1;  /* the motherboard include two white light, and thus add 1 to NumOfDivs */
                bNew1 = true;
            }
            else if (NumOfDivs == 10)
            {
                bNew2 = true;
            }

            // Divisions are indexed 0 to NumOfDivs-1, and each one starts from the same default
            // record.
            lstSData = new List<DataFormat_8295>(NumOfDivs);

            /* init data */
            for (int i = 0; i < NumOfDivs; i++)
            {
                DataFormat_8295 df = new DataFormat_8295(4, 0x64, 0, 0xff0000, 0, 0, 0, 0, 0);
                lstSData.Add(df);
            }
            // For these two board and LED id pairs, both the default and the working pin maps are
            // replaced before any calibration runs.
            if (MbId == UleMBIdentifyNumber.A_AX470 && mLedId == 0x016E001F)
            {
                Array.Copy(defValueArry_for_AX470, defValueArry, 20);
                Array.Copy(defValueArry_for_AX470, LedStripSetting, 20);
            }

            if (MbId == UleMBIdentifyNumber.A_X399 && mLedId == 0x012F001F)
            {
                Array.Copy(defValueArry1, defValueArry, 20);
                Array.Copy(defValueArry1, LedStripSetting, 20);
            }

            // The handler is attached once here; Apply later changes only Interval and Enabled.
            FlashTimer.Elapsed += new ElapsedEventHandler(FlasgTimer_Tick);
        }

        /* if don't want to according parameter to adjust speed and brightness to set divisions, parameter = -1 */
        public uint ezSetColor(Color _c, int iDivis = -1, bool bApplyNow = true)
        {
            uint uRtn = ERROR_SUCCESS;
            bool bBK = false;

            // NumOfDivs is below 1 only when the constructor returned early.
            if (NumOfDivs < 1) return ERROR_INVALID_OPERATION;

            // The == test on Color also compares the known-color name, so it matches the named
            // Color.Black but not a black built with Color.FromArgb.
            if (_c == Color.Black)
            {
                bBK = true;
            }

            lock (lockObj)
            {
                // With iDivis -1 every division gets the color. Otherwise only division iDivis
                // changes, and an out-of-range iDivis changes nothing but still applies.
                for (int i = 0; i < lstSData.Count; i++)
                {
                    DataFormat_8295 iData = lstSData[i];

                    if (((iDivis == -1) || (i == iDivis)))
                    {
                        //first, make next step clear.
                        iData.dwColor &= 0xFF000000;
                        //second, set the color code value.
                        UInt32 uColeValue = (UInt32)_c.ToArgb();
                        // Only RGB is taken from the ARGB value; the top byte of dwColor, which
                        // SwitchWhiteLight uses as the white-light flag, stays as it was.
                        uColeValue &= 0x00FFFFFF;
                        iData.dwColor |= uColeValue;

                        // For black, a division in any mode other than Static, Pulse, Flash or raw
                        // mode 100 is switched to Static; divisions in those four keep their mode.
                        if ((bBK) && (iData.Mode_Sel != (byte)LMode_8295.Static) && (iData.Mode_Sel != (byte)LMode_8295.Pulse) && (iData.Mode_Sel != (byte)LMode_8295.Flash) && (iData.Mode_Sel != 100))
                            iData.Mode_Sel = (byte)LMode_8295.Static;
                    }

                    lstSData[i] = iData;
                }

                // ApplySetting runs inside the lock, so other locked setters cannot slip between
                // this edit and the register write.
                if (bApplyNow)
                {
                    LogFile.wrLog("[msg_420]: 8295 ezSetColor() - ApplySetting is called.");
                    ApplySetting();
                }
            }

            return uRtn;
        }

        /// <summary>
        /// Reads four version bytes from register 0x30, reverses them and sorts the result into
        /// it8295_fw_ver, bNeedPatchFlash and LedArrayCtrl. It returns the raw version, or 0 when
        /// the read fails.
        /// </summary>
        public static uint GetFWVersion()
        {
            byte[] tempArry = new byte[4] { 0, 0x00, 0x00, 0x00 };
            byte bValLen = 4;
            byte[] buffer = new byte[4] { 0x00, 0x00, 0x00, 0x00 };

            LedArrayCtrl = ArrayCtrl.None;

            // The call fills buffer with the version bytes; this read passes 1 as the last
            // argument, while the block writes elsewhere pass 0.
            uint uRtn = InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, 0x30, ref bValLen, buffer, 1);

            if (uRtn != ERROR_SUCCESS)
            {
                LogFile.wrLog("[err_151]: 8295 GetFWVersion() fail.", true);
                return 0;
            }

            // The reversal plus BitConverter on a little-endian host makes buffer[0] the most
            // significant byte. For example, bytes 00 02 01 00 become 0x00020100, which is family
            // 3 with array control Ver1.
            int k = 3;
            for (int i = 0; i < buffer.Length; i++)
            {
                tempArry[k] = buffer[i];
                k--;
            }

            MCU_8295.uFWVer = BitConverter.ToUInt32(tempArry, 0);

            // Version 0x0001xxxx is family 1 and 0x0003xxxx is family 5, and both set the patch
            // flag. A version outside 0x00010000–0x0003FFFF leaves both static flags as they were.
            if (MCU_8295.uFWVer >= 0x00010000 && MCU_8295.uFWVer < 0x00020000)
            {
                /* Support LedEffect library version 1.X */
                MCU_8295.it8295_fw_ver = 1;
                MCU_8295.bNeedPatchFlash = true;
            }
            else if (MCU_8295.uFWVer >= 0x00020000 && MCU_8295.uFWVer < 0x00030000)
            {
                /* Define as IT8295 firmware ver = 2, 3, 4 */
                switch (MCU_8295.uFWVer)
                {
                    // Within 0x0002xxxx only these three exact versions escape the default, which
                    // is family 2 with the patch flag set.
                    case (0x00020100):
                    case (0x00020201):
                        MCU_8295.it8295_fw_ver = 3;
                        LedArrayCtrl = ArrayCtrl.Ver1;
                        break;
                    case (0x00020300):
                        MCU_8295.it8295_fw_ver = 4;
                        break;
                    case (0x00020001):
                    case (0x00020007):
                    default:
                        MCU_8295.bNeedPatchFlash = true;
                        MCU_8295.it8295_fw_ver = 2;
                        break;
                }
            }
            else if (MCU_8295.uFWVer >= 0x00030000 && MCU_8295.uFWVer < 0x00040000)
            {
                MCU_8295.bNeedPatchFlash = true;
                MCU_8295.it8295_fw_ver = 5;
            }

            return MCU_8295.uFWVer;
        }

        /// <summary>
        /// Turns lights off by writing Static mode with color 0 and white-light state 0, which also
        /// clears the top byte. It returns success whatever the underlying writes returned.
        /// </summary>
        public uint TurnOffLed(int iDivs = -1)
        {
            UInt32 uReturn = ERROR_SUCCESS;

            // -1 covers every division through SetLedMode, which also stops the beat timer. Any
            // other value changes only that division and applies only its bit.
            if (iDivs == -1)
            {
                SetLedMode(LMode_8295.Static, 0x00, true, 0x0, true);
                return uReturn;
            }

            SetDivLedMode(iDivs, LMode_8295.Static, 0, 0, 0, true, true);

            return uReturn;
        }

        /// <summary>
        /// Sets one effect on every division. speed and Brightness are 0–9 indexes, where -1 keeps
        /// the stored timing or brightness and out-of-range values become 9, and iColor -1 keeps
        /// the current RGB. The data blocks are written at once, but only bApplyNow makes the
        /// controller switch, through Apply.
        /// </summary>
        public uint SetLedEffect(LMode_8295 mode, int iColor, int speed, int Brightness, bool bApplyNow = false)
        {
            uint uRtn = ERROR_SUCCESS;
            bool bSetClr = true;

            if (this.lstSData == null || this.lstSData.Count < 1)
                return ERROR_INVALID_OPERATION;

            // Cleared first so that only a beat mode chosen below turns the GPIO flash back on.
            bPatchFlash = false;

            lock (lockObj)
            {
                for (int i = 0; i < lstSData.Count; i++)
                {
                    DataFormat_8295 iData = lstSData[i];

                    // The first switch sets the raw mode byte and the beat-mode timing; the second
                    // switch below adds the timing and brightness of the ordinary modes.
                    switch (mode)
                    {
                        case LMode_8295.DFlash:
                            // Raw byte 5 is the Flash value, so DFlash is sent as Flash, and the
                            // CtrlVal0 of 2 set below tells it apart.
                            iData.Mode_Sel = 5;
                            break;
                        case LMode_8295.FlashUseBeatMode:
                        case LMode_8295.DFlashUseBeatMode:
                            bPatchFlash = true;
                            // Beat modes write raw mode byte 2, the Cycle value. The Flash or
                            // DFlash timing set here is what PrepareFlashPatch2 later reads from
                            // division 0 for the GPIO pulses.
                            iData.Mode_Sel = 2;
                            if (speed != -1)
                            {
                                // This speed is the parameter, not the field SetLedMode uses.
                                // Clamping reassigns it, and later divisions see the already
                                // clamped value.
                                speed = IsValid_Speed(speed);
                                if (mode == LMode_8295.FlashUseBeatMode)
                                {
                                    iData.wTime_base0 = (ushort)LEDTiming.FlashTiming[speed, 0];
                                    iData.wTime_base1 = (ushort)LEDTiming.FlashTiming[speed, 1];
                                    iData.wTime_base2 = (ushort)LEDTiming.FlashTiming[speed, 2];
                                }
                                else
                                {
                                    iData.wTime_base0 = (ushort)LEDTiming.DFlashTiming[speed, 0];
                                    iData.wTime_base1 = (ushort)LEDTiming.DFlashTiming[speed, 1];
                                    iData.wTime_base2 = (ushort)LEDTiming.DFlashTiming[speed, 2];
                                }
                            }
                            if (Brightness != -1)
                            {
                                Brightness = IsValid_Brightness(Brightness);
                                iData.MaxBrightness = LedBrightness[Brightness];
                            }
                            if (mode == LMode_8295.FlashUseBeatMode)
                            {
                                // CtrlVal0 is the number of pulses per cycle, 1 here and 2 for the
                                // double flash; PrepareFlashPatch2 copies it into iFlashCount.
                                iData.CtrlVal0 = 1;
                            }
                            else
                            {
                                iData.CtrlVal0 = 2;
                            }

                            break;
                        case LMode_8295.AllWave:
                            // AllWave writes raw mode byte 10 and takes WaveTiming at the speed
                            // row.
                            iData.Mode_Sel = 10;
                            if (speed != -1)
                            {
                                speed = IsValid_Speed(speed);
                                iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[speed];
                            }

                            break;
                        default:
                            // Every other mode, including Off and Demo, is sent as its own enum
                            // value.
                            iData.Mode_Sel = (byte)mode;
                            break;
                    }

                    if (bSetClr)
                    {
                        // iColor -1 keeps the current RGB; otherwise its low 24 bits replace RGB
                        // and the white-light top byte is kept.
                        if (iColor != -1)
                        {
                            iData.dwColor &= 0xFF000000;
                            iColor &= 0x00FFFFFF;
                            iData.dwColor |= (uint)iColor;
                        }
                    }


                    // The beat modes and AllWave have no case here and keep what the first switch
                    // set; DFlash passes through both switches.
                    switch (mode)
                    {
                        case LMode_8295.Static:
                            if (Brightness != -1)
                            {
                                Brightness = IsValid_Brightness(Brightness);
                                iData.MaxBrightness = LedBrightness[Brightness];
                            }

                            break;
                        case LMode_8295.Pulse:
                            if (speed != -1)
                            {
                                speed = IsValid_Speed(speed);
                                iData.wTime_base0 = (ushort)LEDTiming.PluseTiming[speed, 0];
                                iData.wTime_base1 = (ushort)LEDTiming.PluseTiming[speed, 1];
                            }
                            // Pulse ignores Brightness and always runs at MaxBrightness 90.
                            iData.MaxBrightness = 90;

                            break;
                        case LMode_8295.Cycle:
                            if (speed != -1)
                            {
                                speed = IsValid_Speed(speed);
                                iData.wTime_base0 = (ushort)LEDTiming.CycleTiming[speed];
                            }
                            // Cycle always uses full brightness 100, whatever Brightness says.
                            iData.MaxBrightness = 100;
                            iData.CtrlVal0 = 7; /* red, green and blue cycle count */
                            iData.CtrlVal1 = 0;
                            break;
                        case LMode_8295.Flash:
                        case LMode_8295.DFlash:
                            if (speed != -1)
                            {
                                speed = IsValid_Speed(speed);
                                if (mode == LMode_8295.Flash)
                                {
                                    iData.wTime_base0 = (ushort)LEDTiming.FlashTiming[speed, 0];
                                    iData.wTime_base1 = (ushort)LEDTiming.FlashTiming[speed, 1];
                                    iData.wTime_base2 = (ushort)LEDTiming.FlashTiming[speed, 2];
                                }
                                else
                                {
                                    iData.wTime_base0 = (ushort)LEDTiming.DFlashTiming[speed, 0];
                                    iData.wTime_base1 = (ushort)LEDTiming.DFlashTiming[speed, 1];
                                    iData.wTime_base2 = (ushort)LEDTiming.DFlashTiming[speed, 2];
                                }
                            }
                            if (Brightness != -1)
                            {
                                Brightness = IsValid_Brightness(Brightness);
                                iData.MaxBrightness = LedBrightness[Brightness];
                            }
                            if (mode == LMode_8295.Flash)
                            {
                                iData.CtrlVal0 = 1;
                            }
                            else
                            {
                                iData.CtrlVal0 = 2;
                            }

                            break;
                        case LMode_8295.Wave:
                            // Wave ignores speed and uses WaveTiming[7]. For usage 1, 2 or 4 only
                            // division 5 runs it, and for 3, 5 or 7 divisions 6 and 7 run it at
                            // brightness 100. The other divisions become Static with RGB cleared,
                            // and other usages keep Wave mode with their timing unchanged.
                            if ((mLedFuncType == 1) || (mLedFuncType == 2) || (mLedFuncType == 4))
                            {
                                if (i == 5)
                                {
                                    iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[7];
                                    iData.CtrlVal0 = 0;
                                }
                                else
                                {
                                    iData.Mode_Sel = (byte)LMode_8295.Static;
                                    iData.dwColor &= 0xff000000;
                                }
                            }
                            else if ((mLedFuncType == 3) || (mLedFuncType == 5) || (mLedFuncType == 7))
                            {
                                if ((i == 6) || (i == 7))
                                {
                                    iData.MaxBrightness = 100;
                                    iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[7];
                                    iData.CtrlVal0 = 0;
                                }
                                else
                                {
                                    iData.Mode_Sel = (byte)LMode_8295.Static;
                                    iData.dwColor &= 0xff000000;
                                }
                            }

                            break;
                        case LMode_8295.Transition:
                            // This path uses a fixed Transition time base of 1000.
                            iData.wTime_base0 = 1000;

                            if (Brightness != -1)
                            {
                                Brightness = IsValid_Brightness(Brightness);
                                iData.MaxBrightness = LedBrightness[Brightness];
                            }

                            break;
                        case LMode_8295.Music:
                            // These modes change only the mode byte and color.
                            break;
                        case LMode_8295.Random:
                            break;
                        case LMode_8295.Intelligent:
                            break;
                        case LMode_8295.Demo:
                            break;
                    }

                    lstSData[i] = iData;
                }

                // PrepareFlashPatch2 runs after the loop so that division 0 already holds the new
                // timing. write_to_mcu then sends the data blocks without the apply write.
                if (bSetClr)
                {
                    if (bPatchFlash)
                    {
                        PrepareFlashPatch2();
                    }

                    uRtn = write_to_mcu();

                    // Apply issues the apply write for all divisions and, in a beat mode, starts
                    // the timer and pulses the GPIO while the lock is still held.
                    if (bApplyNow)
                    {
                        uRtn = Apply();
                    }
                }
            }

            return uRtn;
        }

        /// <summary>
        /// Sets one mode on every division using the shared speed field and bright_level,
        /// optionally replacing the color. iWLightState 0 or 1 forces the top byte to 0x00 or 0xFF,
        /// and other values keep it. Only bApplyNow writes to the controller, through ApplySetting.
        /// </summary>
        public uint SetLedMode(LMode_8295 mode, uint uColor, bool bSetColor = false, int iWLightState = -1, bool bApplyNow = false)
        {
            uint uReturn = ERROR_SUCCESS;

            if (lstSData == null || lstSData.Count < 1)
                return ERROR_INVALID_OPERATION;

            // A new mode for every division (TurnOffLed too) ends a beat-driven flash.
            Disabled_Flash_Timer();

            lock (lockObj)
            {
                for (int i = 0; i < lstSData.Count; i++)
                {
                    DataFormat_8295 iData = this.lstSData[i];
                    // DFlash is stored as the Flash mode byte, while the switch below still sees
                    // DFlash and sets CtrlVal0 to 2.
                    iData.Mode_Sel = mode == LMode_8295.DFlash ? (byte)LMode_8295.Flash : (byte)mode;

                    if (bSetColor)
                    {
                        // State 0 clears the whole word, turning the white light off; state 1 sets
                        // the top byte to 0xFF; the default keeps the top byte and changes only
                        // RGB.
                        switch (iWLightState)
                        {
                            case 0:
                                iData.dwColor = 0x00000000;
                                uColor &= 0x00FFFFFF;
                                iData.dwColor |= uColor;
                                break;
                            case 1:
                                iData.dwColor = 0xFF000000;
                                uColor &= 0x00FFFFFF;
                                iData.dwColor |= uColor;
                                break;
                            default:
                                iData.dwColor &= 0xFF000000;
                                uColor &= 0x00FFFFFF;
                                iData.dwColor |= uColor;
                                break;
                        }
                    }

                    switch (mode)
                    {
                        case LMode_8295.Pulse:
                            // Pulse timing is read from the speed field, which has no range check
                            // here, so the field must already hold a valid table row.
                            iData.wTime_base0 = (ushort)LEDTiming.PluseTiming[speed, 0];
                            iData.wTime_base1 = (ushort)LEDTiming.PluseTiming[speed, 1];
                            iData.MaxBrightness = 90;
                            break;
                        case LMode_8295.Cycle:
                            iData.wTime_base0 = (ushort)LEDTiming.CycleTiming[speed];
                            LogFile.wrLog("[msg_743]: Color cycle time = " + iData.wTime_base0);
                            iData.MaxBrightness = 100;
                            iData.CtrlVal0 = 7; /* red, green and blue cycle count */
                            iData.CtrlVal1 = 0;
                            break;
                        case LMode_8295.Flash:
                        case LMode_8295.DFlash:
                            iData.wTime_base0 = (ushort)LEDTiming.FlashTiming[speed, 0];
                            iData.wTime_base1 = (ushort)LEDTiming.FlashTiming[speed, 1];
                            iData.wTime_base2 = (ushort)LEDTiming.FlashTiming[speed, 2];
                            // A bright_level above 9, such as the initial 100, selects
                            // LedBrightness[9].
                            if (bright_level < 10)
                            {
                                iData.MaxBrightness = LedBrightness[bright_level];
                            }
                            else
                            {
                                iData.MaxBrightness = LedBrightness[9];
                            }
                            if(mode == LMode_8295.Flash)
                            {
                                iData.CtrlVal0 = 1;
                            }
                            else
                            {
                                iData.CtrlVal0 = 2;
                            }
                            break;
                        case LMode_8295.Wave:
                            // The same Wave division rule as SetLedEffect, again using
                            // WaveTiming[7] regardless of speed.
                            if ((mLedFuncType == 1) || (mLedFuncType == 2) || (mLedFuncType == 4))
                            {
                                if (i == 5)
                                {
                                    iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[7];
                                    iData.CtrlVal0 = 0;
                                }
                                else
                                {
                                    iData.Mode_Sel = (byte)LMode_8295.Static;
                                    iData.dwColor &= 0xff000000;
                                }
                            }
                            else if ((mLedFuncType == 3) || (mLedFuncType == 5) || (mLedFuncType == 7))
                            {
                                if ((i == 6) || (i == 7))
                                {
                                    iData.MaxBrightness = 100;
                                    iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[7];
                                    iData.CtrlVal0 = 0;
                                }
                                else
                                {
                                    iData.Mode_Sel = (byte)LMode_8295.Static;
                                    iData.dwColor &= 0xff000000;
                                }
                            }

                            break;
                        case LMode_8295.Transition:
                            iData.wTime_base0 = 1000;

                            if (bright_level < 10)
                            {
                                iData.MaxBrightness = LedBrightness[bright_level];
                            }
                            else
                            {
                                iData.MaxBrightness = LedBrightness[9];
                            }

                            break;
                        case LMode_8295.Music:
                            break;
                        case LMode_8295.Static:
                            break;
                        case LMode_8295.Random:
                            break;
                        case LMode_8295.Intelligent:
                            break;
                        case LMode_8295.Demo:
                            break;
                    }

                    lstSData[i] = iData;
                }

                if (bApplyNow)
                {
                    LogFile.wrLog("[msg_421]: 8295 SetLedMode() - ApplySetting is called.");
                    uReturn = ApplySetting();
                }
            }

            // With bApplyNow false, uReturn stays at success, so RunningMode records the mode even
            // though nothing has been written yet.
            if (uReturn == ERROR_SUCCESS)
                RunningMode = mode;
                
            return uReturn;
        }

        /// <summary>
        /// Changes one division and by default applies only its bit; iDivis must be a valid index,
        /// or the List indexer throws. wtb_0 matters only for Transition, where it is a count of
        /// whole seconds as RunScenes measures it and is multiplied by 1000.
        /// </summary>
        public uint SetDivLedMode(int iDivis, LMode_8295 mode, uint uColor, ushort wtb_0, int iWLightState = -1, bool bSetColor = false, bool bApplyNow = true)
        {
            uint uReturn = ERROR_SUCCESS;

            if (lstSData == null || lstSData.Count < 1)
                return ERROR_INVALID_OPERATION;

            lock (lockObj)
            {
                DataFormat_8295 iData = this.lstSData[iDivis];
                iData.Mode_Sel = mode == LMode_8295.DFlash ? (byte)LMode_8295.Flash : (byte)mode;

                if (bSetColor)
                {
                    switch (iWLightState)
                    {
                        case 0:
                            iData.dwColor = 0x00000000;
                            uColor &= 0x00FFFFFF;
                            iData.dwColor |= uColor;
                            break;
                        case 1:
                            iData.dwColor = 0xFF000000;
                            uColor &= 0x00FFFFFF;
                            iData.dwColor |= uColor;
                            break;
                        default:
                            iData.dwColor &= 0xFF000000;
                            uColor &= 0x00FFFFFF;
                            iData.dwColor |= uColor;
                            break;
                    }
                }

                switch (mode)
                {
                    case LMode_8295.Pulse:
                        iData.wTime_base0 = (ushort)LEDTiming.PluseTiming[speed, 0];
                        iData.wTime_base1 = (ushort)LEDTiming.PluseTiming[speed, 1];
                        iData.MaxBrightness = 90;
                        break;
                    case LMode_8295.Cycle:
                        iData.wTime_base0 = (ushort)LEDTiming.CycleTiming[speed];
                        iData.CtrlVal0 = 7; /* red, green and blue cycle count */
                        iData.CtrlVal1 = 0;
                        break;
                    case LMode_8295.Flash:
                    case LMode_8295.DFlash:
                        iData.wTime_base0 = (ushort)LEDTiming.FlashTiming[speed, 0];
                        iData.wTime_base1 = (ushort)LEDTiming.FlashTiming[speed, 1];
                        iData.wTime_base2 = (ushort)LEDTiming.FlashTiming[speed, 2];
                        if (bright_level < 10)
                        {
                            iData.MaxBrightness = LedBrightness[bright_level];
                        }
                        else
                        {
                            iData.MaxBrightness = LedBrightness[9];
                        }
                        if (mode == LMode_8295.Flash)
                        {
                            iData.CtrlVal0 = 1;
                        }
                        else
                        {
                            iData.CtrlVal0 = 2;
                        }
                        break;
                    case LMode_8295.Transition:
                        // A ushort holds the product up to wtb_0 = 65 (65000); a scene transition
                        // time of 3 gives 3000.
                        iData.wTime_base0 = (ushort)(wtb_0 * 1000);
                        if (bright_level < 10)
                        {
                            iData.MaxBrightness = LedBrightness[bright_level];
                        }
                        else
                        {
                            iData.MaxBrightness = LedBrightness[9];
                        }

                        break;
                    case LMode_8295.Wave:
                        // Which divisions run Wave depends on the board and the usage. On X299 and
                        // X399 the divisions not picked become Static with RGB cleared. On Z370
                        // the other divisions keep Wave untouched, and unlisted boards keep Wave
                        // with unchanged timing.
                        switch (MbId)
                        {
                            case UleMBIdentifyNumber.I_X299:
                            case UleMBIdentifyNumber.A_X399:
                                if ((mLedFuncType == 1) || (mLedFuncType == 2) || (mLedFuncType == 4))
                                {
                                    if (iDivis == 7)
                                    {
                                        iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[9];
                                        iData.CtrlVal0 = 0;
                                    }
                                    else
                                    {
                                        iData.Mode_Sel = (byte)LMode_8295.Static;
                                        iData.dwColor &= 0xff000000;
                                    }
                                }
                                else if ((mLedFuncType == 3) || (mLedFuncType == 5))
                                {
                                    if ((iDivis == 6) || (iDivis == 7))
                                    {
                                        iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[9];
                                        iData.CtrlVal0 = 0;
                                    }
                                    else
                                    {
                                        iData.Mode_Sel = (byte)LMode_8295.Static;
                                        iData.dwColor &= 0xff000000;
                                    }
                                }
                                break;
                            case UleMBIdentifyNumber.I_Z370:
                                switch (mLedFuncType)
                                {
                                    case 4:
                                    case 5:
                                    case 6:
                                    case 7:
                                        if ((iDivis == 7) || (iDivis == 8))
                                        {
                                            iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[9];
                                            iData.CtrlVal0 = 0;
                                        }
                                        break;
                                }
                                break;
                        }

                        break;

                    // In this overload the scene effects use fixed table rows (7, or 5 for
                    // Explode) instead of the speed field.
                    case LMode_8295.StarSlide:
                        iData.wTime_base0 = (ushort)LEDTiming.StarSlideTiming[7];
                        break;
                    case LMode_8295.Meteor:
                        iData.wTime_base0 = (ushort)LEDTiming.MeteorTiming[7, 0];
                        iData.CtrlVal0 = (byte)LEDTiming.MeteorTiming[7, 1];
                        break;
                    case LMode_8295.Shaking:
                        iData.wTime_base0 = (ushort)LEDTiming.ShakingTiming[7];
                        break;
                    case LMode_8295.Explode:
                        iData.wTime_base0 = (ushort)LEDTiming.ExplodeTiming[5];
                        break;
                    case LMode_8295.Music:
                        break;
                    case LMode_8295.Static:
                        break;
                    case LMode_8295.Random:
                        break;
                    case LMode_8295.Intelligent:
                        break;
                    case LMode_8295.Demo:
                        break;
                }

                lstSData[iDivis] = iData;
                // Logged even when bApplyNow is false and no apply follows.
                LogFile.wrLog("[msg_422]: 8295 SetDivLedMode() - ApplySetting is called.");
                if (bApplyNow)
                {
                    ApplySetting(iDivis);
                }
            }

            return uReturn;
        }

        /// <summary>
        /// Applies one scene step to one division, then applies only that division's bit. The mode
        /// comes from the step's scene type, RGB from its color, brightness from its 0–9 level and
        /// timing from its speed index. A scene type Rtn8295LMode does not map is written as mode
        /// byte 255.
        /// </summary>
        public uint SetDivLedMode(int iDivis, ScenesData _sd)
        {
            uint uReturn = ERROR_SUCCESS;

            if (lstSData == null || lstSData.Count < 1)
                return ERROR_INVALID_OPERATION;

            lock (lockObj)
            {
                DataFormat_8295 iData = this.lstSData[iDivis];
                LMode_8295 m = Rtn8295LMode((int)_sd.sType);
                iData.Mode_Sel = (m == LMode_8295.DFlash) ? (byte)LMode_8295.Flash : (byte)m;
                iData.dwColor &= 0xff000000;
                UInt32 uColor = (UInt32)_sd.sColor.ToArgb();
                uColor &= 0x00ffffff;
                iData.dwColor |= uColor;
                // iBrightenss indexes LedBrightness directly and must be 0–9; Pulse and Flash
                // overwrite the result below.
                iData.MaxBrightness = LedBrightness[_sd.iBrightenss];
                LogFile.wrLog(string.Format("[msg_731]: 8295 SetDivLedMode() - Set Bir = {0}, Speed idx = {1}", iData.MaxBrightness, _sd.iSpeed));

                switch (m)
                {
                    case LMode_8295.Pulse:
                        iData.wTime_base0 = (ushort)LEDTiming.PluseTiming[_sd.iSpeed, 0];
                        iData.wTime_base1 = (ushort)LEDTiming.PluseTiming[_sd.iSpeed, 1];
                        iData.MaxBrightness = 90;
                        break;
                    case LMode_8295.Cycle:
                        iData.wTime_base0 = (ushort)LEDTiming.CycleTiming[_sd.iSpeed];
                        iData.CtrlVal0 = 7; /* red, green and blue cycle count */
                        iData.CtrlVal1 = 0;
                        break;
                    case LMode_8295.Flash:
                    case LMode_8295.DFlash:
                        iData.wTime_base0 = (ushort)LEDTiming.FlashTiming[_sd.iSpeed, 0];
                        iData.wTime_base1 = (ushort)LEDTiming.FlashTiming[_sd.iSpeed, 1];
                        iData.wTime_base2 = (ushort)LEDTiming.FlashTiming[_sd.iSpeed, 2];
                        // Flash takes its brightness from bright_level, which holds the level of
                        // whichever step last ran StartTransition, not from this step.
                        if (bright_level < 10)
                        {
                            iData.MaxBrightness = LedBrightness[bright_level];
                        }
                        else
                        {
                            iData.MaxBrightness = LedBrightness[9];
                        }
                        if (m == LMode_8295.Flash)
                        {
                            iData.CtrlVal0 = 1;
                        }
                        else
                        {
                            iData.CtrlVal0 = 2;
                        }
                        break;
                    case LMode_8295.Wave:
                        switch (MbId)
                        {
                            case UleMBIdentifyNumber.I_X299:
                            case UleMBIdentifyNumber.A_X399:
                                if ((mLedFuncType == 1) || (mLedFuncType == 2) || (mLedFuncType == 4))
                                {
                                    if (iDivis == 7)
                                    {
                                        // Here the Wave timing follows the step's speed index.
                                        iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[_sd.iSpeed];
                                        iData.CtrlVal0 = 0;
                                    }
                                    else
                                    {
                                        iData.Mode_Sel = (byte)LMode_8295.Static;
                                        iData.dwColor &= 0xff000000;
                                    }
                                }
                                else if ((mLedFuncType == 3) || (mLedFuncType == 5))
                                {
                                    if ((iDivis == 6) || (iDivis == 7))
                                    {
                                        iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[_sd.iSpeed];
                                        iData.CtrlVal0 = 0;
                                    }
                                    else
                                    {
                                        iData.Mode_Sel = (byte)LMode_8295.Static;
                                        iData.dwColor &= 0xff000000;
                                    }
                                }
                                break;
                            case UleMBIdentifyNumber.I_Z370:
                                switch (mLedFuncType)
                                {
                                    case 4:
                                    case 5:
                                    case 6:
                                    case 7:
                                        if ((iDivis == 7) || (iDivis == 8))
                                        {
                                            iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[_sd.iSpeed];
                                            iData.CtrlVal0 = 0;
                                        }
                                        break;
                                }
                                break;
                        }

                        break;

                    case LMode_8295.StarSlide:
                        iData.wTime_base0 = (ushort)LEDTiming.StarSlideTiming[_sd.iSpeed];
                        break;
                    case LMode_8295.Meteor:
                        iData.wTime_base0 = (ushort)LEDTiming.MeteorTiming[_sd.iSpeed, 0];
                        iData.CtrlVal0 = (byte)LEDTiming.MeteorTiming[_sd.iSpeed, 1];
                        break;
                    case LMode_8295.Shaking:
                        iData.wTime_base0 = (ushort)LEDTiming.ShakingTiming[_sd.iSpeed];
                        break;
                    case LMode_8295.Explode:
                        iData.wTime_base0 = (ushort)LEDTiming.ExplodeTiming[_sd.iSpeed];
                        break;
                    case LMode_8295.Recover:
                        iData.wTime_base0 = (ushort)LEDTiming.RecoverTiming[_sd.iSpeed];
                        break;
                    case LMode_8295.DoubleMeteor:
                        iData.wTime_base0 = (ushort)LEDTiming.DoubleMeteorTiming[_sd.iSpeed, 0];
                        iData.CtrlVal0 = (byte)LEDTiming.DoubleMeteorTiming[_sd.iSpeed, 1];
                        break;
                    case LMode_8295.ColorStack:
                        iData.wTime_base0 = (ushort)LEDTiming.ColorStackTiming[_sd.iSpeed];
                        break;
                    case LMode_8295.ColorRain:
                        iData.wTime_base0 = (ushort)LEDTiming.ColorRainTiming[_sd.iSpeed];
                        break;

                    case LMode_8295.Music:
                        break;
                    case LMode_8295.Static:
                        break;
                    case LMode_8295.Random:
                        break;
                    case LMode_8295.Intelligent:
                        break;
                    // Transition needs nothing here; StartTransition drives it through the other
                    // overload.
                    case LMode_8295.Transition:
                        break;
                    case LMode_8295.Demo:
                        break;
                }

                lstSData[iDivis] = iData;
                LogFile.wrLog("[msg_423]: 8295 SetDivLedMode() - ApplySetting is called.");
                ApplySetting(iDivis);
            }

            return uReturn;
        }

        /// <summary>
        /// Accepts levels 0–9 only. It stores the level in bright_level for later Flash and
        /// Transition writes, sets every division's MaxBrightness from LedBrightness (level 3 gives
        /// 40) and applies all divisions at once.
        /// </summary>
        public uint SetBrightness(int level)
        {
            uint uReturn = ERROR_SUCCESS;

            if (level < 0 || level > 9 || this.lstSData == null)
            {
                return ERROR_INVALID_OPERATION;
            }

            bright_level = (byte)level;

            lock (lockObj)
            {
                for (int i = 0; i < lstSData.Count; i++)
                {
                    DataFormat_8295 iData = lstSData[i];

                    if (bright_level < 10)
                    {
                        iData.MaxBrightness = LedBrightness[bright_level];
                    }
                    else
                    {
                        iData.MaxBrightness = LedBrightness[9];
                    }

                    lstSData[i] = iData;
                }

                LogFile.wrLog("[msg_425]: 8295 SetBrightness() - ApplySetting is called.");
                uReturn = ApplySetting();
            }

            return uReturn;
        }
        /* Run random color. */
        public uint Run_Random(int iDivs, Color _c)
        {
            // Lights one division: every division's RGB is cleared with the white-light byte kept,
            // and only iDivs gets _c at MaxBrightness 100 before all divisions are applied. Modes
            // are left unchanged, and an out-of-range iDivs leaves every RGB dark.
            uint uRtn = ERROR_SUCCESS;

            if (this.lstSData == null) return ERROR_INVALID_OPERATION;

            lock (lockObj)
            {
                for (int i = 0; i < lstSData.Count; i++)
                {
                    DataFormat_8295 iData = lstSData[i];

                    iData.dwColor &= 0xFF000000;
                    
                    if (i == iDivs)
                    {
                        UInt32 uColor = (UInt32)_c.ToArgb();
                        uColor &= 0x00FFFFFF;
                        iData.dwColor |= uColor;
                        iData.MaxBrightness = 100;
                    }

                    lstSData[i] = iData;
                }

                LogFile.wrLog("[msg_426]: 8295 Run_Random() - ApplySetting is called.");
                uRtn = ApplySetting();

            }

            return uRtn;
        }

        /// <summary>
        /// Stages one division from the first entry of lstCSData (color, brightness index and speed
        /// index) without taking lockObj and without writing to the controller. A later
        /// ApplySetting or Apply is needed to show it. lstCSData needs at least one entry, and
        /// iDivision must be a valid index.
        /// </summary>
        public uint AdvancedSetMode(int iDivision, LMode_8295 mode, List<Color_Sceenes_class> lstCSData)
        {
            uint uReturn = ERROR_SUCCESS;

            DataFormat_8295 iData = lstSData[iDivision];
            uint uColor = lstCSData[0].Color;
            int speed = 5;
            object iVal = new object();

            // A nonzero TestSpeed registry value reloads the IT8295 timing tables from XML before
            // the speed index is used. A missing key or value gives 0, and a value Convert cannot
            // turn into an int is logged and treated as 0.
            GetRegVal(@"TestSpeed", ref iVal);

            int iTmp = 0;
            try
            {
                iTmp = Convert.ToInt32(iVal);
            }
            catch (Exception e)
            {
                LogFile.wrLog("[ex636]: AdvancedSetMode(), " + e.Message, true);
            }

            if (iTmp != 0)
                LEDTiming.LoadSpeedValFromXml(@"IT8295", true);

            iData.Mode_Sel = mode == LMode_8295.DFlash ? (byte)LMode_8295.Flash : (byte)mode;

            iData.dwColor &= 0xff000000;
            uColor &= 0x00FFFFFF;
            iData.dwColor |= uColor;
            // Bri indexes LedBrightness directly and must be 0–9; Pulse overrides it with 90
            // below.
            iData.MaxBrightness = LedBrightness[lstCSData[0].Bri];

            speed = lstCSData[0].Speed;
            switch (mode)
            {
                case LMode_8295.Pulse:
                    iData.wTime_base0 = (ushort)LEDTiming.PluseTiming[speed, 0];
                    iData.wTime_base1 = (ushort)LEDTiming.PluseTiming[speed, 1];
                    iData.MaxBrightness = 90;
                    break;
                case LMode_8295.Cycle:
                    iData.wTime_base0 = (ushort)LEDTiming.CycleTiming[speed];
                    iData.CtrlVal0 = 7; /* red, green and blue cycle count */
                    iData.CtrlVal1 = 0;
                    break;
                case LMode_8295.Flash:
                case LMode_8295.DFlash:
                    // Unlike the other setters, Flash here keeps the step's brightness instead of
                    // taking bright_level.
                    iData.wTime_base0 = (ushort)LEDTiming.FlashTiming[speed, 0];
                    iData.wTime_base1 = (ushort)LEDTiming.FlashTiming[speed, 1];
                    iData.wTime_base2 = (ushort)LEDTiming.FlashTiming[speed, 2];
                    if (mode == LMode_8295.Flash)
                    {
                        iData.CtrlVal0 = 1;
                    }
                    else
                    {
                        iData.CtrlVal0 = 2;
                    }
                    break;
                case LMode_8295.Wave:

                    // The Wave division rule depends on the board. X299 and X399 pick divisions by
                    // usage and make the rest Static with RGB cleared. Z370, AX370, B360, B365,
                    // H370 and AX470 time divisions 7 and 8 for the listed usages and leave the
                    // rest untouched, and any other board runs Wave on this division whatever its
                    // index.
                    switch (MbId)
                    {
                        case UleMBIdentifyNumber.I_X299:
                        case UleMBIdentifyNumber.A_X399:
                            if ((mLedFuncType == 1) || (mLedFuncType == 2) || (mLedFuncType == 4))
                            {
                                if (iDivision == 7)
                                {
                                    iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[speed];
                                    iData.CtrlVal0 = 0;
                                }
                                else
                                {
                                    iData.Mode_Sel = (byte)LMode_8295.Static;
                                    iData.dwColor &= 0xff000000;
                                }
                            }
                            else if ((mLedFuncType == 3) || (mLedFuncType == 5))
                            {
                                // For usage 3 or 5 this path covers divisions 6 through 8.
                                if (iDivision >= 6 && iDivision <= 8)
                                {
                                    iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[speed];
                                    iData.CtrlVal0 = 0;
                                }
                                else
                                {
                                    iData.Mode_Sel = (byte)LMode_8295.Static;
                                    iData.dwColor &= 0xff000000;
                                }
                            }
                            break;
                        case UleMBIdentifyNumber.I_Z370:
                        case UleMBIdentifyNumber.A_AX370:
                            switch (mLedFuncType)
                            {
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                case 8:
                                case 10:
                                case 11:
                                    if ((iDivision == 7) || (iDivision == 8))
                                    {
                                        iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[speed];
                                        iData.CtrlVal0 = 0;
                                    }
                                    break;
                            }
                            break;
                        case UleMBIdentifyNumber.I_B360:
                            switch (mLedFuncType)
                            {
                                case 4:
                                case 5:
                                case 6:
                                    if ((iDivision == 7) || (iDivision == 8))
                                    {
                                        iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[speed];
                                        iData.CtrlVal0 = 0;
                                    }
                                    break;
                            }
                            break;
                        case UleMBIdentifyNumber.I_B365:
                            switch (mLedFuncType)
                            {
                                case 5:
                                    if ((iDivision == 7) || (iDivision == 8))
                                    {
                                        iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[speed];
                                        iData.CtrlVal0 = 0;
                                    }
                                    break;
                            }
                            break;
                        case UleMBIdentifyNumber.I_H370:
                            switch (mLedFuncType)
                            {
                                case 4:
                                    if ((iDivision == 7) || (iDivision == 8))
                                    {
                                        iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[speed];
                                        iData.CtrlVal0 = 0;
                                    }
                                    break;
                            }
                            break;
                        case UleMBIdentifyNumber.A_AX470:
                            switch (mLedFuncType)
                            {
                                case 7:
                                case 8:
                                case 9:
                                    if ((iDivision == 7) || (iDivision == 8))
                                    {
                                        iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[speed];
                                        iData.CtrlVal0 = 0;
                                    }
                                    break;
                            }
                            break;
                        default:
                            iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[speed];
                            iData.CtrlVal0 = 0;
                            break;
                    }

                    break;

                case LMode_8295.StarSlide:
                    iData.wTime_base0 = (ushort)LEDTiming.StarSlideTiming[speed];
                    break;
                case LMode_8295.Meteor:
                    iData.wTime_base0 = (ushort)LEDTiming.MeteorTiming[speed, 0];
                    iData.CtrlVal0 = (byte)LEDTiming.MeteorTiming[speed, 1];
                    break;
                case LMode_8295.Shaking:
                    iData.wTime_base0 = (ushort)LEDTiming.ShakingTiming[speed];
                    break;
                case LMode_8295.Explode:
                    iData.wTime_base0 = (ushort)LEDTiming.ExplodeTiming[speed];
                    break;
                case LMode_8295.Recover:
                    iData.wTime_base0 = (ushort)LEDTiming.RecoverTiming[speed];
                    break;
                case LMode_8295.DoubleMeteor:
                    iData.wTime_base0 = (ushort)LEDTiming.DoubleMeteorTiming[speed, 0];
                    iData.CtrlVal0 = (byte)LEDTiming.DoubleMeteorTiming[speed, 1];
                    break;
                case LMode_8295.ColorStack:
                    iData.wTime_base0 = (ushort)LEDTiming.ColorStackTiming[speed];
                    break;
                case LMode_8295.ColorRain:
                    iData.wTime_base0 = (ushort)LEDTiming.ColorRainTiming[speed];
                    break;

                case LMode_8295.Music:
                    break;
                case LMode_8295.Static:
                    break;
                case LMode_8295.Random:
                    break;
                case LMode_8295.Intelligent:
                    break;
                case LMode_8295.Transition:
                    break;
                case LMode_8295.Demo:
                    break;
            }

            lstSData[iDivision] = iData;
            // The entry is read back from lstSData so the log shows the stored MaxBrightness after
            // the mode overrides.
            LogFile.wrLog(string.Format("[msg_310]: Set Division {0}, brightness index = {1}, speed index = {2}, MaxBrightness = {3}", iDivision, lstCSData[0].Bri, speed, lstSData[iDivision].MaxBrightness));

            return uReturn;
        }

        /// <summary>
        /// true makes divisions 7 and 8 Static with RGB cleared, writes and applies all divisions,
        /// waits, then writes 0x00 to register 0x36. false only writes 0x01 to register 0x36. The
        /// true branch needs at least nine entries in lstSData, and only the last write's status is
        /// returned.
        /// </summary>
        public uint disable_digital_strip(bool bDisable)
        {
            uint uRtn = ERROR_SUCCESS;

            if (bDisable)
            {
                for (int i = 7; i < 9; i++)
                {
                    DataFormat_8295 iData = lstSData[i];
                    iData.Mode_Sel = (byte)LMode_8295.Static;
                    iData.dwColor &= 0xff000000;
                    lstSData[i] = iData;
                }

                //stop fw using LED digital strip.
                uRtn = write_to_mcu();  /* For make sure the IT8295 update value */
                uRtn = Apply();  /* For make sure the IT8295 flush LEDs status */

                // The pause, DelayMicroSeconds(30000), sits between the apply write and the
                // register 0x36 write.
                InvkSMBCtrl.DelayMicroSeconds(30000);

                uRtn = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x36, 0x00, ref pNull, 0);
            }
            else
            {
                uRtn = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x36, 0x01, ref pNull, 0);
            }

            return uRtn;
        }

        /// <summary>
        /// Only stores the division. GetCalibrationValue and Set_RGBStripLight_PinDefine(0) need a
        /// value from 4 to 8 for their pin-map index math, and Show_WLight uses it as a division
        /// index.
        /// </summary>
        public void SetCalibrationDivis(int _divis)
        {
            calibr_divis = _divis;
        }

        /// <summary>
        /// Records one calibration answer in LedStripSetting. Steps 1, 2 and 3 take the source byte
        /// from the B, G and R entries of defValueArry, and color_see 1, 2 and 3 pick the B, G or R
        /// entry to overwrite. When step and color_see name the same entry nothing changes, and any
        /// other step fails.
        /// </summary>
        public uint GetCalibrationValue(int iStep, int color_see)
        {
            uint uRtn = ERROR_SUCCESS;

            int idB = 0, idG = 0, idR = 0;

            if (calibr_divis == -1)
                return ERROR_INVALID_OPERATION;

            // Each division from 4 on owns four bytes. For example, calibr_divis 6 gives IdxCount
            // 8, so R, G and B are bytes 8, 9 and 10, and values 4–8 keep every index inside the
            // 20-byte maps.
            int IdxCount = (calibr_divis - 4) * 4;

            idR = IdxCount;
            idG = IdxCount + 1;
            idB = IdxCount + 2;

            switch (iStep)
            {
                case 1:
                    switch (color_see)
                    {
                        case 2:
                            LedStripSetting[idG] = defValueArry[idB];
                            break;
                        case 3:
                            LedStripSetting[idR] = defValueArry[idB];
                            break;
                        default:
                            break;
                    }
                    break;
                case 2:
                    switch (color_see)
                    {
                        case 1:
                            LedStripSetting[idB] = defValueArry[idG];
                            break;
                        case 3:
                            LedStripSetting[idR] = defValueArry[idG];
                            break;
                        default:
                            break;
                    }
                    break;
                case 3:
                    switch (color_see)
                    {
                        case 1:
                            LedStripSetting[idB] = defValueArry[idR];
                            break;
                        case 2:
                            LedStripSetting[idG] = defValueArry[idR];
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            return uRtn;
        }

        /// <summary>
        /// iFunc 0 restores calibr_divis's four-byte group of the working map from the defaults and
        /// writes the default map to register 25. iFunc 1 writes the working map and then writes
        /// 0x00 to register 0x1E, the same write SaveCurrentSetting issues. Exceptions, such as the
        /// negative copy offset from calibr_divis -1, are logged and returned as
        /// ERROR_INVALID_OPERATION.
        /// </summary>
        public uint Set_RGBStripLight_PinDefine(int iFunc)
        {
            uint uRtn = ERROR_SUCCESS;

            byte bValLen = 0;
            // Firmware from 0x00020001 up to but not including 0x00040000 sends all 20 bytes.
            // Other versions, including 0 before any successful GetFWVersion, send the first 16.
            if (uFWVer >= 0x00020001 && uFWVer < 0x00040000)
                bValLen = 20;
            else
                bValLen = 16;

            try
            {
                switch (iFunc)
                {
                    case 0:
                        int a = ((calibr_divis - 4) * 4);
                        Array.Copy(defValueArry, a, LedStripSetting, a, 4);
                        uRtn = InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, 25, ref bValLen, defValueArry, 0);
                        break;
                    case 1:
                        uRtn = InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, 25, ref bValLen, LedStripSetting, 0);
                        // uRtn keeps only this second write's status; the status of the pin-map
                        // write above is overwritten.
                        uRtn = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x1E, 0x00, ref pNull, 0);
                        break;
                    default:
                        return ERROR_INVALID_OPERATION;
                }
            } catch (Exception e)
            {
                LogFile.wrLog("[ex741]: " + e.Message, true);
                uRtn = ERROR_INVALID_OPERATION;
            }

            return uRtn;
        }

        /// <summary>
        /// Starts SceneTasks on a thread-pool task and returns at once; it needs a Set_AdvSceneMode
        /// call since the last StopSceneTask.
        /// </summary>
        public void StartSceneTasks()
        {
            if (!bStartScenes)
                return;

            Task.Factory.StartNew(()=> {
                SceneTasks();
                });
        }

        /// <summary>
        /// Queues a scene of at least three steps for one division and shows its first step at once
        /// through GetSceneData; fewer steps return ERROR_INVALID_OPERATION without queuing
        /// anything. Repeated calls queue more divisions for the next StartSceneTasks, and two
        /// calls for the same division queue two tasks that both drive it.
        /// </summary>
        public uint Set_AdvSceneMode(int iDivision, List<Color_Sceenes_class> lstCSData)
        {
            uint uRtn = ERROR_SUCCESS;

            if (lstCSData.Count < 3)
                return ERROR_INVALID_OPERATION;

            bStartScenes =  true;

            GetSceneData(iDivision, lstCSData);

            return uRtn;
        }

        /// <summary>
        /// Serializes all of lstSData, writes it as NumOfDivs/2 blocks of 32 bytes, then writes the
        /// apply mask to register 0x17: all divisions for -1, otherwise bit iApplyBit. A failed
        /// block is logged and the loop goes on, so the returned status is that of the mask write.
        /// </summary>
        public uint ApplySetting(int iApplyBit = -1)
        {
            Int32 iIndex;
            UInt32 uRtn = ERROR_SUCCESS;
            UInt16 uTmp = 0;

            LogFile.wrLog("[msg_741]: 8295 ApplySetting() is called.");

            if (this.lstSData == null || this.lstSData.Count < 1)
                return ERROR_INVALID_OPERATION;

            // Clearing bPatchFlash makes a running PatchFlashTask leave its loop, and the wait
            // polls with DelayMicroSeconds(1000000) until bFlashPatchTaskRunning drops. This also
            // keeps Apply from starting beat pulses until a beat mode is set again.
            if (bFlashPatchTaskRunning)
            {
                bPatchFlash = false;

                while (bFlashPatchTaskRunning)
                {
                    InvkSMBCtrl.DelayMicroSeconds(1000000);
                }
            }

            DataFormat_8295[] tmpArry = this.lstSData.ToArray();
            Int32 iLen = Marshal.SizeOf(typeof(DataFormat_8295));
            // The total length is cast to byte, so NumOfDivs times the record size must stay below
            // 256.
            byte bTotalLen = (byte)(tmpArry.Length * iLen);
            this.arr = new byte[bTotalLen];

            IntPtr ptr = Marshal.AllocHGlobal(bTotalLen);
            for (iIndex = 0; iIndex < tmpArry.Length; ++iIndex)
            {
                // Each record is marshalled at offset iIndex * iLen in unmanaged memory and copied
                // back out, giving one contiguous byte image of all records in division order.
                Marshal.StructureToPtr(tmpArry[iIndex], (IntPtr)((UInt64)ptr + (UInt64)iIndex * (UInt64)iLen), true);
            }

            Marshal.Copy(ptr, this.arr, 0, bTotalLen);
            Marshal.FreeHGlobal(ptr);

            // Ten divisions give five blocks at 0x20, 0x22, 0x24, 0x26 and 0x28; an odd count such
            // as 7 writes 3 blocks (96 bytes).
            Int32 iCount = NumOfDivs / 2;
            byte bRegLen = 0;

            for (iIndex = 0; iIndex < iCount; iIndex++)
            {
                byte[] tmpBlk = new byte[0x20];
                bRegLen = 0x20;

                try
                {
                    Buffer.BlockCopy(this.arr, (iIndex * 0x20), tmpBlk, 0, 0x20);

                    uRtn = InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, RegIndex[iIndex], ref bRegLen, tmpBlk, 0);
                    if (uRtn != ERROR_SUCCESS)
                    {
                        LogFile.wrLog("[err_107]: IT8295_Block_RW() fail.", true);
                    }
                }
                catch (Exception e)
                {
                    LogFile.wrLog("[ex740]: " + e.Message, true);
                    uRtn = ERROR_INVALID_OPERATION;
                }
            }

            if (iApplyBit == -1)
            {
                // Mask for all divisions: bNew1 boards take word 0x1ff (bits 0–8), bNew2 boards
                // take 0x3ff (bits 0–9), and other boards take the byte 0xff.
                if (bNew1)
                {
                    uRtn = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0x00, 0x1ff, ref uTmp);
                }
                else if (bNew2)
                {
                    uRtn = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0x00, 0x3ff, ref uTmp);
                }
                else
                {
                    uRtn = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x17, 0xff, ref pNull, 0);
                }
            }
            else
            {
                // The mask for one division is 2^iApplyBit, so division 3 gives 8; the byte form
                // keeps only bits 0–7 and so covers divisions 0–7.
                Int32 tmp = (Int32)Math.Pow(2, iApplyBit);

                if (bNew1 || bNew2)
                {
                    uRtn = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0x00, (UInt16)tmp, ref uTmp);
                }
                else
                {
                    uRtn = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x17, (byte)tmp, ref pNull, 0);
                }
            }

            return uRtn;
        }

        /// <summary>
        /// Stops further timer ticks; a tick that is already running finishes its burst.
        /// </summary>
        public void Disabled_Flash_Timer()
        {
            FlashTimer.Enabled = false;
        }

        /// <summary>
        /// Sends only the apply mask, not data, so the data blocks must already have been written
        /// by write_to_mcu or ApplySetting. It first stops the beat timer. For all divisions in a
        /// beat mode with no patch task running, it recomputes the pulse timing from division 0,
        /// restarts the timer and pulses the GPIO on the calling thread.
        /// </summary>
        public uint Apply(int iApplyBit = -1)
        {
            uint uRtn = ERROR_SUCCESS;
            UInt16 uTmp = 0;

            Disabled_Flash_Timer();

            if (iApplyBit == -1)
            {
                if (bNew1)
                {
                    uRtn = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0x00, 0x1ff, ref uTmp);
                }
                else if (bNew2)
                {
                    uRtn = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0x00, 0x3ff, ref uTmp);
                }
                else
                {
                    uRtn = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x17, 0xff, ref pNull, 0);
                }

                if (bPatchFlash && (!bFlashPatchTaskRunning))
                {
                    PrepareFlashPatch2();
                    // Timer.Interval must be positive, so division 0 needs a nonzero wTime_base2
                    // here.
                    FlashTimer.Interval = iFlashCycle;
                    FlashTimer.Enabled = true;

                    // This first burst blocks the caller for iFlashCount * (on + off) ms; for
                    // example, two pulses of 100 on and 200 off hold it for 600 ms. Later bursts
                    // come from FlasgTimer_Tick.
                    for (int i = 0; i < iFlashCount; i++)
                    {
                        InvkSMBCtrl.BeatGpioCtrl(1);
                        Thread.Sleep(iFlashOnTime);
                        InvkSMBCtrl.BeatGpioCtrl(0);
                        Thread.Sleep(iFlashOffTime);
                    }
                }
            }
            else
            {
                Int32 tmp = (Int32)Math.Pow(2, iApplyBit);

                if (bNew1 || bNew2)
                {
                    uRtn = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0x00, (UInt16)tmp, ref uTmp);
                }
                else
                {
                    uRtn = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x17, (byte)tmp, ref pNull, 0);
                }
            }

            return uRtn;
        }

        /// <summary>
        /// Cancels the running scene tasks and blocks, polling once a second, until SceneTasks has
        /// seen them all end. Each task checks the token once per second of its waits, so stopping
        /// takes up to about a second plus the poll.
        /// </summary>
        public void StopSceneTask()
        {
            if (bSceneRunning)
            {
                cts.Cancel();
                LogFile.wrLog("%%%%%%% [msg_201]: cts.Cancel() is called %%%%%%%");
                // With the flag cleared, StartSceneTasks needs a new Set_AdvSceneMode call before
                // it runs again.
                bStartScenes = false;

                while (bSceneRunning)
                {
                    Thread.Sleep(1000);
                }

                LogFile.wrLog("[msg_251]: MCU_8295.StopsceneTask() is called, all SceneTask is stoped.");
            }
        }

        /// <summary>
        /// Turns one division's white light on or off by setting the top byte of dwColor to 0xFF or
        /// 0x00, leaving RGB and mode alone, then applies only that division's bit.
        /// </summary>
        public uint SwitchWhiteLight(int _iDivis, bool bTurnOn)
        {
            uint uRtn = ERROR_SUCCESS;

            if (lstSData == null || _iDivis > lstSData.Count)
                return ERROR_INVALID_OPERATION;

            DataFormat_8295 iData = lstSData[_iDivis];

            if (bTurnOn)
                iData.dwColor |= 0xFF000000;
            else
                iData.dwColor &= 0x00FFFFFF;

            lstSData[_iDivis] = iData;

            LogFile.wrLog("[msg_427]: 8295 SwitchWhiteLight() - ApplySetting is called.");
            ApplySetting(_iDivis);

            return uRtn;
        }

        /// <summary>
        /// Turns on the white light of the division chosen by SetCalibrationDivis.
        /// </summary>
        public uint Show_WLight()
        {
            uint uRtn = ERROR_SUCCESS;

            if (this.calibr_divis == -1 || calibr_divis > lstSData.Count)
                return ERROR_INVALID_OPERATION;

            SwitchWhiteLight(calibr_divis, true);

            return uRtn;
        }

        /// <summary>
        /// Writes 0x00 to register 0x1E, the write Set_RGBStripLight_PinDefine(1) also issues after
        /// sending the working pin map.
        /// </summary>
        public uint SaveCurrentSetting()
        {
            uint uRtn = ERROR_SUCCESS;

            uRtn = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x1E, 0x00, ref pNull, 0);

            return uRtn;
        }

        /// <summary>
        /// Writes 0x00 to register 0x1D; no local state is reset.
        /// </summary>
        public uint IT8295_Reset()
        {
            uint uRtn = ERROR_SUCCESS;

            uRtn = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x1D, 0x00, ref pNull, 0);

            return uRtn;
        }

        /// <summary>
        /// Needs array control detected by GetFWVersion, which sets Ver1 only for firmware
        /// 0x00020100 or 0x00020201; otherwise it returns ERROR_INVALID_OPERATION without touching
        /// the controller.
        /// </summary>
        public uint SetLedArray(ArrayPattern lPattern, Color fgColor, Color bgColor)
        {
            uint uRtn = ERROR_SUCCESS;

            if (LedArrayCtrl == ArrayCtrl.None)
                return ERROR_INVALID_OPERATION;

            switch (LedArrayCtrl)
            {
                case ArrayCtrl.Ver1:
                    uRtn = LED_Array_Ctrl_v1(lPattern, fgColor, bgColor);
                    break;
                default:
                    uRtn = ERROR_INVALID_OPERATION;
                    break;
            }

            return uRtn;

        }

        /****************************************************************
         * private region.
         *
         */
        #region private

        private LMode_8295 Rtn8295LMode(int iScenType)
        {
            // Maps the scene type to a mode, with Still becoming Static and Breath becoming Pulse.
            // Any unlisted type returns Null (255), which the scene overload of SetDivLedMode
            // writes as the mode byte.
            LMode_8295 lMode = LMode_8295.Null;

            switch ((SceneType)iScenType)
            {
                case SceneType.Still:
                    lMode = LMode_8295.Static;
                    break;
                case SceneType.Breath:
                    lMode = LMode_8295.Pulse;
                    break;
                case SceneType.Flash:
                    lMode = LMode_8295.Flash;
                    break;
                case SceneType.Off:
                    lMode = LMode_8295.Off;
                    break;
                case SceneType.DFlash:
                    lMode = LMode_8295.DFlash;
                    break;
                case SceneType.Wave:
                    lMode = LMode_8295.Wave;
                    break;
                case SceneType.StarSlide:
                    lMode = LMode_8295.StarSlide;
                    break;
                case SceneType.Meteor:
                    lMode = LMode_8295.Meteor;
                    break;
                case SceneType.Shaking:
                    lMode = LMode_8295.Shaking;
                    break;
                case SceneType.Explode:
                    lMode = LMode_8295.Explode;
                    break;
                case SceneType.Recover:
                    lMode = LMode_8295.Recover;
                    break;
                case SceneType.DoubleMeteor:
                    lMode = LMode_8295.DoubleMeteor;
                    break;
                case SceneType.ColorStack:
                    lMode = LMode_8295.ColorStack;
                    break;
                case SceneType.ColorRain:
                    lMode = LMode_8295.ColorRain;
                    break;
                default:
                    break;
            }

            return lMode;
        }

        /// <summary>
        /// Reads a value under the HKLM key, opened writable. obj is 0 when the value is missing,
        /// the key is absent or opening throws, for example without write access. Reading
        /// IsFirstRun as 1 also resets it to 0, so only the first reader sees 1.
        /// </summary>
        private uint GetRegVal(string ValName, ref Object obj)
        {
            uint uRtn = ERROR_SUCCESS;

            RegistryKey regKey = Registry.LocalMachine;
            string path = "SOFTWARE\\NORRANO\\AppCenter\\ApInfo\\RGBFusion";

            try
            {
                regKey = regKey.OpenSubKey(path, true);

                if (regKey != null)
                {
                    obj = regKey.GetValue(ValName, 0);
                    if (ValName == @"IsFirstRun")
                    {
                        // A non-int IsFirstRun makes this cast throw, and the catch then reports
                        // obj as 0.
                        if (((int)obj) == 1)
                            regKey.SetValue(@"IsFirstRun", 0);
                    }

                }
                else
                {
                    obj = 0;
                    uRtn = ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception e)
            {
                obj = 0;
                uRtn = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex338]: GetRegVal(), " + e.Message, true);
            }
            finally
            {
                if (regKey != null)
                    regKey.Close();
            }

            return uRtn;
        }

        /// <summary>
        /// Retimes each division from the speed field according to its stored mode byte, and
        /// applies all divisions only if at least one timed division changed. Only the first Pulse,
        /// Flash or Cycle division is logged.
        /// </summary>
        private uint SetSpeed()
        {
            uint uRtn = ERROR_SUCCESS;
            bool bApply = false;
            bool bPr = false;

            if (this.lstSData == null || this.lstSData.Count < 1)
                return ERROR_INVALID_OPERATION;

            lock (lockObj)
            {
                for (int i = 0; i < lstSData.Count; i++)
                {
                    DataFormat_8295 iData = this.lstSData[i];

                    // Mode_Sel is cast back to the enum, so beat-mode divisions, stored as byte 2,
                    // are retimed as Cycle.
                    switch ((LMode_8295)iData.Mode_Sel)
                    {
                        case LMode_8295.Pulse:
                            iData.wTime_base0 = (ushort)LEDTiming.PluseTiming[speed, 0];
                            iData.wTime_base1 = (ushort)LEDTiming.PluseTiming[speed, 1];
                            bApply = true;

                            if (!bPr)
                            {
                                LogFile.wrLog(string.Format("[msg_101]: MCU_8295.SetSpeed(), Set Pulse, wt0 = {0}, wt1 = {1}", iData.wTime_base0, iData.wTime_base1));
                                bPr = true;
                            }

                            break;
                        case LMode_8295.Flash:
                        case LMode_8295.DFlash:
                                iData.wTime_base0 = (ushort)LEDTiming.FlashTiming[speed, 0];
                                iData.wTime_base1 = (ushort)LEDTiming.FlashTiming[speed, 1];
                                iData.wTime_base2 = (ushort)LEDTiming.FlashTiming[speed, 2];
                                bApply = true;

                                if (!bPr)
                                {
                                    LogFile.wrLog(string.Format("[msg_102]: MCU_8295.SetSpeed(), Set Flash, wt0 = {0}, wt1 = {1}, wt2 = {2}"
                                        , iData.wTime_base0, iData.wTime_base1, iData.wTime_base2));
                                    bPr = true;
                                }
                            break;
                        case LMode_8295.Cycle:
                            iData.wTime_base0 = (ushort)LEDTiming.CycleTiming[speed];
                            bApply = true;

                            if (!bPr)
                            {
                                LogFile.wrLog(string.Format("[msg_103]: MCU_8295.SetSpeed(), Set ColorCycle = {0}", iData.wTime_base0));
                                bPr = true;
                            }

                            break;
                        case LMode_8295.Wave:
                            // Every Wave division takes WaveTiming[speed], including those that
                            // other setters fixed to row 7 or 9.
                            iData.wTime_base0 = (ushort)LEDTiming.WaveTiming[speed];
                            bApply = true;

                            break;
                        case LMode_8295.Music:
                            break;
                        case LMode_8295.Static:
                            break;
                    }

                    lstSData[i] = iData;
                }

                if (bApply)
                {
                    LogFile.wrLog("[msg_428]: 8295 SetSpeed() - ApplySetting is called.");
                    uRtn = ApplySetting();
                }
            }

            return uRtn;
        }

        /// <summary>
        /// Prepares a software flash on a copy of lstSData. It leaves bPatchFlash false unless
        /// every division has mode byte 5 and a dark gap of at least 100 ms, then makes each copied
        /// division Static with RGB cleared and serializes the copy into patchArr. iPatchT1 and
        /// iPatchT2 end with the last division's values.
        /// </summary>
        private void PrepareFlashPatch()
        {
            if (this.lstSData == null || this.lstSData.Count < 1)
                return;

            bPatchFlash = true;

            lstPatchFlashData = lstSData.ToList();

            for (int i = 0; i < lstPatchFlashData.Count; i++)
            {
                DataFormat_8295 iData = lstPatchFlashData[i];

                if (iData.Mode_Sel != 5)
                {
                    bPatchFlash = false;
                    return;
                }

                // Lit time is wTime_base1 * CtrlVal0 and dark time is wTime_base2 minus that; 300
                // and 2 with 2000 give 600 and 1400.
                iPatchT1 = iData.wTime_base1 * iData.CtrlVal0;
                iPatchT2 = iData.wTime_base2 - iPatchT1;

                if (iPatchT2 < 100)
                {
                    bPatchFlash = false;
                    return;
                }

                iData.Mode_Sel = (byte)LMode_8295.Static;
                iData.dwColor &= 0xff000000;

                lstPatchFlashData[i] = iData;
            }

            DataFormat_8295[] tmpArry = lstPatchFlashData.ToArray();
            Int32 iLen = Marshal.SizeOf(typeof(DataFormat_8295));
            // Same byte-sized length rule as ApplySetting: the image must stay below 256 bytes.
            byte bTotalLen = (byte)(tmpArry.Length * iLen);
            patchArr = new byte[bTotalLen];

            IntPtr ptr1 = Marshal.AllocHGlobal(bTotalLen);
            for (int i = 0; i < tmpArry.Length; i++)
            {
                Marshal.StructureToPtr(tmpArry[i], (IntPtr)((UInt64)ptr1 + (UInt64)i * (UInt64)iLen), true);
            }

            Marshal.Copy(ptr1, patchArr, 0, bTotalLen);
            Marshal.FreeHGlobal(ptr1);
        }

        /// <summary>
        /// Takes the GPIO pulse timing from division 0 only; the other divisions' timing is not
        /// read.
        /// </summary>
        private void PrepareFlashPatch2()
        {
            if (this.lstSData == null || this.lstSData.Count < 1)
                return;

            // get the value of the first div
            DataFormat_8295 iData = lstSData[0];
            // With wTime_base0 100, wTime_base1 300, wTime_base2 2000 and CtrlVal0 2, the result
            // is 100 ms on, 200 ms off, two pulses, a trailing gap of 2000 - 600 = 1400 ms and a
            // timer period of 2000 ms.
            iFlashOnTime = iData.wTime_base0;
            iFlashOffTime =  (iData.wTime_base1 - iData.wTime_base0);
            iFlashCycleTime = (iData.wTime_base2 - (iData.wTime_base1 * iData.CtrlVal0));
            iFlashCount = iData.CtrlVal0;
            iFlashCycle = iData.wTime_base2;

            LogFile.wrLog(string.Format("[msg_458]: iFlashOnTime= {0}, iOffTime = {1}, iFlashCycleTime = {2}", iFlashOnTime, iFlashOffTime, iFlashCycleTime));
        }

        /// <summary>
        /// Pattern 0 skips the colors and writes only the pattern. Any other pattern first writes
        /// the foreground color to register 0x33 and the background to 0x34, each as bytes B, G, R,
        /// 0 with a 20 ms pause after each, then writes the pattern byte to 0x35. Color write
        /// failures are only logged, and the returned status is the pattern write's.
        /// </summary>
        private uint LED_Array_Ctrl_v1(ArrayPattern lPattern, Color fgColor, Color bgColor)
        {
            byte bRegLen = 4;

            byte[] tmpFore = new byte[bRegLen];
            byte[] tmpBack = new byte[bRegLen];

            if ((byte)lPattern != 0)
            {
                // Set foreground color
                tmpFore[3] = 0x00;
                tmpFore[2] = fgColor.R;
                tmpFore[1] = fgColor.G;
                tmpFore[0] = fgColor.B;

                if (InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, 0x33, ref bRegLen, tmpFore, 0) != ERROR_SUCCESS)
                {
                    LogFile.wrLog("[err_914]: LED_Array_Ctrl_v1(), Set array foreground color fail.", true);
                }

                Thread.Sleep(20);

                tmpBack[3] = 0x00;
                tmpBack[2] = bgColor.R;
                tmpBack[1] = bgColor.G;
                tmpBack[0] = bgColor.B;

                if (InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, 0x34, ref bRegLen, tmpBack, 0) != ERROR_SUCCESS)
                {
                    LogFile.wrLog("[err_915]: LED_Array_Ctrl_v1(), Set array background color fail.", true);
                }


                Thread.Sleep(20);
            }

            UInt32 uRtn = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x35, (byte)lPattern, ref pNull, 0);

            if (uRtn != ERROR_SUCCESS)
            {
                LogFile.wrLog("[err_916]: LED_Array_Ctrl_v1(), Set array pattern fail.", true);
            }

            return uRtn;
        }

        /// <summary>
        /// Writes a prepared image as NumOfDivs/2 blocks, like ApplySetting, then sends apply-mask
        /// word 0x1ff whatever the board. Block failures and exceptions are only logged, and an
        /// empty array returns ERROR_INVALID_OPERATION.
        /// </summary>
        private uint ApplyPatch(byte[] byteArry)
        {
            Int32 iIndex;
            UInt16 uTmp = 0;

            if (byteArry.Length < 1)
                return ERROR_INVALID_OPERATION;

            Int32 iCount = NumOfDivs / 2;

            byte bRegLen = 0;

            for (iIndex = 0; iIndex < iCount; iIndex++)
            {
                byte[] tmpBlk = new byte[0x20];
                bRegLen = 0x20;

                try
                {
                    Buffer.BlockCopy(byteArry, (iIndex * 0x20), tmpBlk, 0, 0x20);

                    if (InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, RegIndex[iIndex], ref bRegLen, tmpBlk, 0) != ERROR_SUCCESS)
                    {
                        LogFile.wrLog("[err_108]: IT8295_Block_RW() fail.", true);
                    }
                }
                catch (Exception e)
                {
                    LogFile.wrLog("[ex743]: " + e.Message, true);
                }
            }

            return InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0x00, 0x1ff, ref uTmp);
        }

        /// <summary>
        /// Any value outside 0–9 becomes 9, negatives included: -3 gives 9 and 12 gives 9.
        /// </summary>
        private Int32 IsValid_Speed(Int32 sp)
        {
            if (sp < 0 || sp > 9)
                return 9;

            return sp;
        }

        /// <summary>
        /// The same rule for brightness: any level outside 0–9 becomes 9, the LedBrightness entry
        /// for 100.
        /// </summary>
        private Int32 IsValid_Brightness(Int32 bri)
        {
            if (bri < 0 || bri > 9)
                return 9;

            return bri;
        }

        /// <summary>
        /// Serializes and writes the data blocks like ApplySetting, but without waiting for a patch
        /// task and without the apply mask, so the changes stay pending until Apply. Earlier block
        /// failures are only logged, and the returned status is that of the last block.
        /// </summary>
        private uint write_to_mcu()
        {
            uint uTmp = ERROR_SUCCESS;
            Int32 iIndex;

            DataFormat_8295[] tmpArry = this.lstSData.ToArray();
            Int32 iLen = Marshal.SizeOf(typeof(DataFormat_8295));
            byte bTotalLen = (byte)(tmpArry.Length * iLen);
            this.arr = new byte[bTotalLen];

            IntPtr ptr = Marshal.AllocHGlobal(bTotalLen);
            for (iIndex = 0; iIndex < tmpArry.Length; ++iIndex)
            {
                Marshal.StructureToPtr(tmpArry[iIndex], (IntPtr)((UInt64)ptr + (UInt64)iIndex * (UInt64)iLen), true);
            }

            Marshal.Copy(ptr, this.arr, 0, bTotalLen);
            Marshal.FreeHGlobal(ptr);

            Int32 iCount = NumOfDivs / 2;
            byte bRegLen = 0x20;

            for (iIndex = 0; iIndex < iCount; iIndex++)
            {
                byte[] tmpBlk = new byte[0x20];

                try {
                    Buffer.BlockCopy(this.arr, (iIndex * 0x20), tmpBlk, 0, 0x20);

                    // 208 is the same slave address as IT2958_slvAddr (0xD0).
                    uTmp = InvkSMBCtrl.IT8295_Block_RW(208, RegIndex[iIndex], ref bRegLen, tmpBlk, 0);

                    if (uTmp != ERROR_SUCCESS)
                    {
                        LogFile.wrLog("[err_198]: IT8295_Block_RW() fail.", true);
                    }

                } catch (Exception e)
                {
                    LogFile.wrLog("[ex749]: " + e.Message, true);
                    uTmp = ERROR_INVALID_OPERATION;
                }
            }

            return uTmp;
        }

        #endregion


        #region SceneMode

        /// <summary>
        /// Starts the transition of step trIdx on a division. bright_level takes the step's level,
        /// so later Flash and Transition writes on any division use it too. The division is set to
        /// Transition toward the next step's color with uTrTime, which SetDivLedMode multiplies by
        /// 1000, and uTrTime is returned so RunScenes can wait it out in seconds.
        /// </summary>
        private ushort StartTransition(int iTaskIdx, int iDivi, int trIdx)
        {
            SceneModeData_8295 sMD = lstSCMD[iTaskIdx];

            TransitionData_8295 tlD = sMD.m_lstTRD[trIdx];
            int tmpColor = tlD.cEnd.ToArgb();
            ushort tmpTimeBase = sMD.m_lstTRD[trIdx].uTrTime;
            bright_level = (byte)sMD.m_lstSCD[trIdx].iBrightenss;

            SetDivLedMode(iDivi, LMode_8295.Transition, (uint)tmpColor, tmpTimeBase, -1, true, true);

            return tmpTimeBase;
        }

        /// <summary>
        /// Runs one ScenesTask per queued division with a fresh token and blocks until all of them
        /// end, which happens only by cancellation or an exception because RunScenes loops forever.
        /// After that it clears the queue and disposes the token.
        /// </summary>
        private void SceneTasks()
        {
            ConcurrentBag<Task> taskBag = new ConcurrentBag<Task>();
            cts = new CancellationTokenSource();

            int iTaskCount = lstSCMD.Count;

            for (int i = 0; i < iTaskCount; i++)
            {
                // iSq copies the loop index so each lambda captures its own value; a lambda
                // capturing i would see the index's later values.
                int iSq = i;
                Task t = System.Threading.Tasks.Task.Factory.StartNew(() => {
                    ScenesTask(iSq);
                }, cts.Token);

                taskBag.Add(t);
            }
            // bSceneRunning is raised only after every task has been started, so a StopSceneTask
            // call before this point returns without cancelling.
            bSceneRunning = true;
            System.Threading.Tasks.Task.WaitAll(taskBag.ToArray());
            bSceneRunning = false;
            lstSCMD.Clear();

            cts.Dispose();
            cts = null;
        }

        /****************************************
         * @iTask, specify SceneModeData_8295 index from lstSCMD.
         *
         */
        private void ScenesTask(int iTask)
        {
            // An index past the end of the queue is logged and ends the task at once.
            if (iTask >= lstSCMD.Count)
            {
                LogFile.wrLog("[err_84]: index value is out of lstSCMD.", true);
                return;
            }

            SceneModeData_8295 sMD = lstSCMD[iTask];

            LogFile.wrLog(string.Format("<<<<<<<<<< [msg_85]: ScenesTask_{0} for Divison_{1} started >>>>>>>>>>", iTask, sMD.m_mcuDivs));

            RunScenes(iTask, sMD);

            LogFile.wrLog(string.Format("<<<<<<<<<< [msg_86]: ScenesTask_{0} for Divison_{1} finished >>>>>>>>>>", iTask, sMD.m_mcuDivs));
        }

        /// <summary>
        /// Step 0 is already shown by GetSceneData, so the task first waits its show time and runs
        /// transition 0. It then loops over steps 1, 2 and onward, wrapping to 0: show the step,
        /// wait its sTime seconds, start its transition, wait uTrTime + 1 seconds. With three steps
        /// the order is 0, T0, 1, T1, 2, T2, 0, T0 and so on.
        /// </summary>
        private void RunScenes(int iTask, SceneModeData_8295 sMD)
        {
            int i_dt, i_tt;
            int i_n = 1;

            for (i_dt = sMD.m_lstSCD[0].sTime; i_dt > 0; i_dt--)
            {
                // Every wait is a run of one-second sleeps that checks the token first, so a
                // cancellation is seen within about a second.
                if (cts.Token.IsCancellationRequested)
                {
                    LogFile.wrLog(string.Format("<<<<<<<<<< [msg_87]: ScenesTask_{0} for Divison_{1} break >>>>>>>>>>", iTask, sMD.m_mcuDivs));
                    return;
                }

                Thread.Sleep(1000);
            }

            i_dt = StartTransition(iTask, sMD.m_mcuDivs, 0);

            // The wait runs one second past the transition time: a uTrTime of 3 gives 4 seconds.
            i_dt++;
            for (; i_dt > 0; i_dt--)
            {
                if (cts.Token.IsCancellationRequested)
                {
                    LogFile.wrLog(string.Format("<<<<<<<<<< [msg_88]: ScenesTask_{0} for Divison_{1} break >>>>>>>>>>", iTask, sMD.m_mcuDivs));
                    return;
                }

                Thread.Sleep(1000);
            }

            while (true)
            {
                // The step index wraps to 0 when it reaches Count.
                if (i_n == sMD.m_lstSCD.Count)
                {
                    i_n = 0;
                }

                SetDivLedMode(sMD.m_mcuDivs, sMD.m_lstSCD[i_n]);

                i_tt = sMD.m_lstSCD[i_n].sTime;

                for (i_dt = i_tt; i_dt > 0; i_dt--)
                {
                    if (cts.Token.IsCancellationRequested)
                    {
                        LogFile.wrLog(string.Format("<<<<<<<<<< [msg_89]: ScenesTask_{0} for Divison_{1} break >>>>>>>>>>", iTask, sMD.m_mcuDivs));
                        return;
                    }

                    Thread.Sleep(1000);
                }

                i_tt = StartTransition(iTask, sMD.m_mcuDivs, i_n);
                
                i_tt++;
                for (i_dt = i_tt; i_dt > 0; i_dt--)
                {
                    if (cts.Token.IsCancellationRequested)
                    {
                        LogFile.wrLog(string.Format("<<<<<<<<<< [msg_90]: ScenesTask_{0} for Divison_{1} break >>>>>>>>>>", iTask, sMD.m_mcuDivs));
                        return;
                    }

                    Thread.Sleep(1000);
                }

                i_n++;
            }
        }

        /// <summary>
        /// Builds a division's scene with one ScenesData per entry (color, type, show time, speed,
        /// brightness) and one transition from each entry's color to the next, the last wrapping to
        /// the first. It then queues the scene and shows step 0 at once; for colors A, B and C the
        /// transitions are A to B, B to C and C to A.
        /// </summary>
        private void GetSceneData(int iDivs, List<Color_Sceenes_class> lstCs)
        {
            SceneModeData_8295 scm = new SceneModeData_8295();

            scm.m_mcuDivs = iDivs;

            for (int i = 0; i < lstCs.Count; i++)
            {
                // The stored uint color is cast to int, so its top byte becomes the alpha of the
                // Color.
                Color tmpColor = Color.FromArgb((int)lstCs[i].Color);
                Color scColor;
                ScenesData sceD = new ScenesData(tmpColor, (SceneType)lstCs[i].Scenes_type,
                    (UInt16)lstCs[i].Showtime, lstCs[i].Speed, lstCs[i].Bri);

                scm.m_lstSCD.Add(sceD);

                if (i == (lstCs.Count - 1))
                {
                    scColor = Color.FromArgb((int)lstCs[0].Color);
                }
                else
                {
                    scColor = Color.FromArgb((int)lstCs[i + 1].Color);
                }
                scm.m_lstTRD.Add(new TransitionData_8295(tmpColor, scColor, (UInt16)lstCs[i].TransitionsTime));
            }

            lstSCMD.Add(scm);

            SetDivLedMode(iDivs, scm.m_lstSCD[0]);
        }

        #endregion

        #region task for flash patch

        /// <summary>
        /// Alternates the two images until bPatchFlash is cleared: it waits iPatchT1 - 20 ms,
        /// writes the dark patchArr, waits iPatchT2 - 20 ms, then writes the current arr.
        /// bFlashPatchTaskRunning marks the loop so that ApplySetting can wait for it to end.
        /// </summary>
        private void PatchFlashTask()
        {
            LogFile.wrLog("<<<<<<<<<<<<<<<<<<<<< [msg_792]: MCU_8295.PatchFlashTask is running. >>>>>>>>>>>>>>>>>>>>>>>");

            bFlashPatchTaskRunning = true;

            while (bPatchFlash)
            {
                Thread.Sleep(iPatchT1 - 20);
                ApplyPatch(patchArr);

                // Checking again here lets a cleared flag stop the loop before the lit image is
                // written back.
                if (!bPatchFlash)
                    break;

                Thread.Sleep(iPatchT2 - 20);
                ApplyPatch(arr);
            }

            bFlashPatchTaskRunning = false;

            LogFile.wrLog("<<<<<<<<<<<<<<<<<<<<< [msg_793]: MCU_8295.PatchFlashTask is terminated. >>>>>>>>>>>>>>>>>>>>>>>");
        }

        /// <summary>
        /// Software form of the beat pulse. It repeats iFlashCount on/off GPIO pulses followed by
        /// an iFlashCycleTime gap, checks bPatchFlash between phases, and leaves the GPIO at 0 when
        /// it ends.
        /// </summary>
        private void PatchFlashTask2()
        {
            LogFile.wrLog("<<<<<<<<<<<<<<<<<<<<< [msg_794]: MCU_8295.PatchFlashTask2 is running. >>>>>>>>>>>>>>>>>>>>>>>");

            bFlashPatchTaskRunning = true;

            while (bPatchFlash)
            {
                for(int i = 0; i < iFlashCount; i++) {
                    InvkSMBCtrl.BeatGpioCtrl(1);
                    Thread.Sleep(iFlashOnTime);
                    if (!bPatchFlash)
                        break;
                    InvkSMBCtrl.BeatGpioCtrl(0);
                    Thread.Sleep(iFlashOffTime);
                }

                if (!bPatchFlash)
                    break;
                Thread.Sleep(iFlashCycleTime);

                if (!bPatchFlash)
                    break;
            }

            // A break after the on phase skips the off write, so the line is driven low here.
            InvkSMBCtrl.BeatGpioCtrl(0);
            bFlashPatchTaskRunning = false;

            LogFile.wrLog("<<<<<<<<<<<<<<<<<<<<< [msg_795]: MCU_8295.PatchFlashTask2 is terminated. >>>>>>>>>>>>>>>>>>>>>>>");
        }

        /// <summary>
        /// Scales a channel to 20 percent with truncation but keeps any nonzero input above 0: 200
        /// gives 40, 3 gives 0.6, which truncates to 0 and is raised to 1, and 0 stays 0.
        /// </summary>
        private byte ShrinkColor(byte cVal)
        {
            byte bReVal = 0;
            double dV = cVal;

            if (cVal > 0)
            {
                dV = dV * 0.2;

                bReVal = (byte)dV;

                if (bReVal == 0)
                    bReVal = 1;
            }

            return bReVal;
        }

        #endregion

        /// <summary>
        /// Runs on a thread-pool thread each timer period and repeats the burst Apply started. A
        /// burst lasts iFlashCount * (on + off) ms, and ticks are not serialized, so a burst longer
        /// than Interval overlaps the next tick.
        /// </summary>
        private void FlasgTimer_Tick(object sender, EventArgs e)
        {
            for (int i = 0; i < iFlashCount; i++)
            {
                InvkSMBCtrl.BeatGpioCtrl(1);
                Thread.Sleep(iFlashOnTime);
                InvkSMBCtrl.BeatGpioCtrl(0);
                Thread.Sleep(iFlashOffTime);
            }
        }
    }
}
