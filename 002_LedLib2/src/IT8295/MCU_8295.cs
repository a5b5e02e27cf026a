/*
 * Drives the per-division RGB lighting of the 8295 LED controller at SMBus address 0xD0. Each
 * MCU_8295 keeps a shadow list of per-division records (lstSData); the public setters edit it,
 * pack it into bytes and write it in 32-byte blocks to registers 0x20 to 0x28, and a write to
 * register 0x17 then triggers the divisions named by a bit mask. Writing and triggering are
 * separate steps, so after write_to_mcu or AdvancedSetMode a call to Apply or ApplySetting is
 * still needed before anything changes. Static GetFWVersion reads the firmware version and sets
 * shared flags, such as LedArrayCtrl and uFWVer, that later calls depend on. Beat-driven flash
 * modes pulse a GPIO line from Apply and then from a repeating System.Timers.Timer, and setting a
 * new mode on all divisions stops that timer. Scene playback queues steps per division with
 * Set_AdvSceneMode, runs one task per division from StartSceneTasks, and stops them through a
 * shared CancellationTokenSource in StopSceneTask.
 */
using System;
using System.Drawing;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Threading;
using System.Timers;
using LedLib2.LED_V4;

using MODAPI;


#pragma warning disable IDE1006 // 命名樣式

namespace LedLib2.IT8295
{
    public class MCU_8295
    {

        /// <summary>
        /// Success result used by the methods here; results from InvkSMBCtrl calls are compared
        /// against it.
        /// </summary>
        internal const uint ERROR_SUCCESS = 0;

        /// <summary>
        /// Returned when the object holds no division list, when an argument is outside the
        /// accepted range, or when a block write throws.
        /// </summary>
        internal const uint ERROR_INVALID_OPERATION = 4317;

        /// <summary>
        /// SMBus slave address of the controller; every register read and write in this class
        /// passes it as the first argument.
        /// </summary>
        internal const byte IT2958_slvAddr = 0xD0;

        /// <summary>
        /// Maps a brightness level index 0..9 to the MaxBrightness value stored in a division
        /// record, e.g. level 3 gives 40 and level 9 gives 100. An index past 9 throws, which is
        /// why the setters either clamp the level or fall back to index 9.
        /// </summary>
        public static byte[] LedBrightness = new byte[] { 15, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

        /// <summary>
        /// Raw firmware version cached by GetFWVersion; Set_RGBStripLight_PinDefine reads it to
        /// choose the strip-mapping data size. Being static, it is shared by all instances and
        /// stays 0 until a read succeeds.
        /// </summary>
        private static uint uFWVer = 0;

        /// <summary>
        /// Firmware family number derived from uFWVer; -1 until GetFWVersion recognises a version
        /// range, and a version outside the handled ranges leaves the previous value.
        /// </summary>
        public static int it8295_fw_ver = -1;

        /// <summary>
        /// Block registers that receive the packed division records, 32 bytes each: entry i gets
        /// bytes i*32 to i*32+31 of the packed image. Ten divisions use all five registers, eight
        /// use the first four.
        /// </summary>
        private byte[] RegIndex = new byte[] { 0x20, 0x22, 0x24, 0x26, 0x28 };

        /// <summary>
        /// Which LED array protocol the firmware supports. GetFWVersion resets it to None and sets
        /// Ver1 only for two specific versions, and SetLedArray refuses to run while it is None.
        /// </summary>
        public static ArrayCtrl LedArrayCtrl { get; private set; } = ArrayCtrl.None;

        /// <summary>
        /// Default strip-pin mapping, four bytes per division starting at division 4, so the 20
        /// bytes cover divisions 4 to 8. The reference is readonly but its contents are overwritten
        /// by the constructor for specific boards, and GetCalibrationValue copies slots out of it.
        /// </summary>
        private readonly byte[] defValueArry = new byte[] { 2, 1, 0, 3, 2, 1, 0, 3, 0, 1, 2, 3, 0, 2, 1, 3, 0, 2, 1, 3 };
        /// <summary>
        /// Alternative mapping copied over the defaults for one X399 board and LED id combination.
        /// </summary>
        private readonly byte[] defValueArry1 = new byte[] { 0, 1, 2, 3, 2, 1, 0, 3, 0, 1, 2, 3, 0, 2, 1, 3, 0, 1, 2, 3 };
        /// <summary>
        /// Alternative mapping copied over the defaults for one AX470 board and LED id combination.
        /// </summary>
        private readonly byte[] defValueArry_for_AX470 = new byte[] { 2, 1, 0, 3, 2, 1, 0, 3, 0, 1, 2, 3, 0, 1, 2, 3, 0, 2, 1, 3 };
        /// <summary>
        /// Rebuilt by each ApplySetting or write_to_mcu, so it holds the last image sent;
        /// PatchFlashTask resends it to restore the lit state.
        /// </summary>
        private byte[] arr;     // convert lstSData to byte array
        /// <summary>
        /// Packed image of the darkened copy built by PrepareFlashPatch, sent by PatchFlashTask for
        /// the dark phase.
        /// </summary>
        private byte[] patchArr;    // convert lstSData to byte array
        /// <summary>
        /// Working strip mapping edited during calibration and written to register 0x19 by
        /// Set_RGBStripLight_PinDefine(1). It starts equal to defValueArry, and the constructor
        /// keeps the two equal for the board-specific cases.
        /// </summary>
        private byte[] LedStripSetting = new byte[] { 2, 1, 0, 3, 2, 1, 0, 3, 0, 1, 2, 3, 0, 2, 1, 3, 0, 2, 1, 3 };
        /// <summary>
        /// Dummy by-ref argument for MCU_Rw writes whose returned byte is not used.
        /// </summary>
        private byte pNull = 0;

        /// <summary>
        /// Last mode set on all divisions through SetLedMode; it changes only when that call
        /// succeeds.
        /// </summary>
        public LMode_8295 RunningMode { get; private set; }

        /// <summary>
        /// Speed index into the LEDTiming tables, read by SetLedMode, SetDivLedMode and SetSpeed;
        /// it starts at 9.
        /// </summary>
        private int speed = 9;
        /// <summary>
        /// Setting LSpeed at once retimes and re-applies all divisions through SetSpeed. The value
        /// is used as a table index without clamping, unlike the speed argument of SetLedEffect.
        /// </summary>
        public int LSpeed
        {
            get { return speed; }
            set
            {
                speed = value;
                SetSpeed();
            }
        }

        /// <summary>
        /// Brightness level index used for Flash and Transition. Every reader checks it against
        /// LedBrightness.Length, so the initial 100 falls back to index 9 (value 100) until
        /// SetBrightness or StartTransition stores a 0..9 level.
        /// </summary>
        private byte bright_level = 100;

        /// <summary>
        /// Number of divisions. It stays -1 when the constructor rejects its input, and the methods
        /// that check it then return ERROR_INVALID_OPERATION. Halving it gives the number of
        /// 32-byte block writes.
        /// </summary>
        private int NumOfDivs = -1;
        /// <summary>
        /// Division chosen for calibration through SetCalibrationDivis; -1 means none, which
        /// GetCalibrationValue and Show_WLight reject.
        /// </summary>
        private int calibr_divis = -1;
        /// <summary>
        /// Burst span and remaining cycle time in milliseconds, computed by PrepareFlashPatch;
        /// PatchFlashTask sleeps about these amounts between sending the dark and the lit images.
        /// </summary>
        private int iPatchT1;
        private int iPatchT2;
        /// <summary>
        /// GPIO pulse timing in milliseconds, taken from division 0 by PrepareFlashPatch2: on time,
        /// off time and the pause after a burst. iFlashCount is the number of pulses per burst.
        /// </summary>
        private int iFlashOnTime;
        private int iFlashOffTime;
        private int iFlashCycleTime;
        private int iFlashCount = 1;


        /// <summary>
        /// Function type taken from bits 20 to 23 of the LED id; it selects which divisions keep
        /// the Wave effect.
        /// </summary>
        private uint mLedFuncType;
        private uint mLedId;

        /// <summary>
        /// bStartScenes is set by Set_AdvSceneMode and gates StartSceneTasks. bSceneRunning is true
        /// while SceneTasks waits for its per-division tasks, and StopSceneTask polls it.
        /// </summary>
        private bool bStartScenes = false;
        private bool bSceneRunning = false;
        /// <summary>
        /// bNew1 marks a 9-division request widened to 10 records, bNew2 a 10-division one. Either
        /// flag makes the apply trigger use the 16-bit word write, so the bits for divisions 8 and
        /// 9 fit.
        /// </summary>
        private bool bNew1 = false;
        private bool bNew2 = false;

        public static bool bSpXmlLoaded = false;
        /// <summary>
        /// Set by GetFWVersion for the firmware families that carry a patch flag; GetFWVersion
        /// never clears it.
        /// </summary>
        public static bool bNeedPatchFlash = false;

        /// <summary>
        /// Requests the beat-driven flash. SetLedEffect clears it at its start and sets it for the
        /// beat modes; Apply(-1) starts the GPIO pulses only while it is true, and ApplySetting
        /// clears it to end a running patch task.
        /// </summary>
        private bool bPatchFlash;
        /// <summary>
        /// True while PatchFlashTask or PatchFlashTask2 is looping. ApplySetting waits on it, and
        /// Apply skips starting the beat while it is set.
        /// </summary>
        private bool bFlashPatchTaskRunning;
        /// <summary>
        /// Board identity; together with mLedFuncType it decides which divisions keep Wave timing.
        /// </summary>
        private MBIdentify MbId;

        private string curPath = "";

        /// <summary>
        /// Shadow of the per-division records. Each setter reads an entry into a local, changes it
        /// and stores it back by index before the list is packed and sent.
        /// </summary>
        private List<DataFormat_8295> lstSData;
        /// <summary>
        /// Copy of the list built by PrepareFlashPatch and edited into the dark image.
        /// </summary>
        private List<DataFormat_8295> lstPatchFlashData;
        /// <summary>
        /// One entry per division queued by Set_AdvSceneMode. Each entry becomes one ScenesTask,
        /// and SceneTasks clears the list when all tasks have ended.
        /// </summary>
        private List<SceneModeData_8295> lstSCMD = new List<SceneModeData_8295>();
        /// <summary>
        /// Serialises edits of lstSData with the packing and writes that follow, across the setters
        /// that take it.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// Created by SceneTasks and read by every ScenesTask once a second. StopSceneTask cancels
        /// it, and SceneTasks then disposes it and sets it to null.
        /// </summary>
        CancellationTokenSource cts;
        /// <summary>
        /// Repeats the beat pulse burst every iFlashCycle milliseconds once Apply enables it;
        /// Disabled_Flash_Timer stops it.
        /// </summary>
        System.Timers.Timer FlashTimer = new System.Timers.Timer();
        /// <summary>
        /// Cycle length in milliseconds (wTime_base2 of division 0), used as the timer interval.
        /// </summary>
        int iFlashCycle;

        /// <summary>
        /// Bits 20 to 23 of uLedId give the function type; for example, an id whose bits 20 to 23
        /// hold 3 yields type 3. A type of 0 or fewer than one division returns early. That leaves
        /// lstSData null and NumOfDivs at -1, so later setters fail with ERROR_INVALID_OPERATION,
        /// and the flash timer handler is not hooked.
        /// </summary>
        public MCU_8295(uint uLedId, int iNumOfDiv, MBIdentify _mbid, string cur_path)
        {
            uint iFuncType = 0;

            mLedId = uLedId;
            iFuncType = (uLedId >> 20) & 0xF;

            if (iFuncType == 0 || iNumOfDiv < 1) return;
            MbId = _mbid;
            NumOfDivs = iNumOfDiv;
            mLedFuncType = iFuncType;
            RunningMode = LMode_8295.Static;
            curPath = cur_path;
            // A request for 9 divisions is stored as 10 records with bNew1 set, and a request for
            // 10 sets bNew2. Both flags switch the apply trigger to a word write.
            if (NumOfDivs == 9)
            {
                NumOfDivs++;
                bNew1 = true;
            }else if ( NumOfDivs == 10)
            {
                bNew2 = true;
            }

            // Every division starts with the same default record, so the shadow holds NumOfDivs
            // entries before any setter runs.
            lstSData = new List<DataFormat_8295>(NumOfDivs);
            for(int i = 0; i < NumOfDivs; i++)
            {
                DataFormat_8295 sdf = new DataFormat_8295(0x04, 100, 0, 0x00ff0000, 0, 0, 0, 0, 0);
                lstSData.Add(sdf);
            }


            // Board- and id-specific tables replace both the defaults and the working copy, so
            // later calibration copies slots from that board's table.
            if (MbId == MBIdentify.A_AX470 && mLedId == 24117343)
            {
                Array.Copy(defValueArry_for_AX470, defValueArry, 20);
                Array.Copy(defValueArry_for_AX470, LedStripSetting, 20);
            }

            if (MbId == MBIdentify.A_X399 && mLedId == 19923071)
            {
                Array.Copy(defValueArry1, defValueArry, 20);
                Array.Copy(defValueArry1, LedStripSetting, 20);
            }

            // Hooked once here; the timer stays idle until Apply enables it.
            FlashTimer.Elapsed += new ElapsedEventHandler(FlasgTimer_Tick);
        }


        /// <summary>
        /// Replaces the low 24 RGB bits of one division (iDivis) or of all (-1) and keeps the top
        /// byte that SwitchWhiteLight uses for the white light. Black also forces any mode other
        /// than 0x04, 1, 5 or 0x64 to 0x04: a division in mode 8 becomes 0x04, while one in mode 5
        /// keeps mode 5 with RGB 0. With bApplyNow set it repacks and triggers all divisions; an
        /// index outside the list matches no division but the apply still runs.
        /// </summary>
        public uint ezSetColor(Color _c, int iDivis = -1, bool bApplyNow = true)
        {
            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            bool bNoColor = false;
            if (NumOfDivs < 1) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;

            if (_c == Color.Black) bNoColor = true;
            lock (lockObj)
            {
                for (int i = 0; i < lstSData.Count; i++)
                {
                    DataFormat_8295 sdf = lstSData[i];

                    if (iDivis == -1 || i == iDivis)
                    {
                        sdf.dwColor = sdf.dwColor & 0xff000000;
                        // ToArgb puts alpha in the top byte; masking with 0xffffff drops it, so
                        // the color's alpha never reaches the white-light byte.
                        uint _cv = (uint)_c.ToArgb();
                        _cv &= 0xffffff;
                        sdf.dwColor = sdf.dwColor | _cv;
                        if (bNoColor)
                        {
                            if (sdf.Mode_Sel != 0x04)
                            {
                                if (sdf.Mode_Sel != 1 &&
                                    sdf.Mode_Sel != 5 &&
                                    sdf.Mode_Sel != 0x64)
                                {
                                    sdf.Mode_Sel = 0x04;
                                }
                            }
                        }
                        lstSData[i] = sdf;
                    }
                }

                if (bApplyNow)
                {
                    LogFile.wrLog("[msg_420]: 8295 ezSetColor() - ApplySetting is called.");
                    ApplySetting(-1);
                }
            }
            return uRet;
        }

        /// <returns>
        /// fw version
        /// </returns>
        public static uint GetFWVersion()
        {
            // Reads four bytes from register 0x30 and reverses them, so on a little-endian machine
            // getData[0] becomes the most significant byte: {0x00, 0x02, 0x01, 0x00} gives
            // 0x00020100. A failed read logs, returns 0 and leaves uFWVer and it8295_fw_ver
            // unchanged, but LedArrayCtrl has already been reset to None.
            byte[] tmpArry = new byte[4];
            uint uFwVer = 0;
            byte dataSize = 4;
            byte[] getData = new byte[4];
            LedArrayCtrl = ArrayCtrl.None;

            uFwVer = InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, 0x30, ref dataSize, getData, 1);
            if (uFwVer != LedLib2.IT8295.MCU_8295.ERROR_SUCCESS)
            {
                LogFile.wrLog("[err_151]: 8295 GetFWVersion() fail.", true);
                return 0;
            }

            int idx = 3;
            for (int i = 0; i < getData.Length; i++)
            {
                tmpArry[idx] = getData[i];
                idx--;
            }
            uFWVer = BitConverter.ToUInt32(tmpArry, 0);


            // Classifies the version by its upper bytes. 0x01xxxx is family 1 and 0x03xxxx is
            // family 5, both with bNeedPatchFlash. Within 0x02xxxx, 0x020100 and 0x020201 are
            // family 3 with LED array support, 0x020300 is family 4, and any other value is family
            // 2 with the patch flag. Versions below 0x10000 or from 0x40000 up set nothing.
            if (uFWVer >= 0x10000 && uFWVer < 0x20000)
            {
                it8295_fw_ver = 1;
                bNeedPatchFlash = true;
            }
            else if (uFWVer >= 0x0020000 && uFWVer < 0x0030000)
            {
                switch (uFWVer)
                {
                    case 0x020100:
                    case 0x020201:
                        it8295_fw_ver = 3;
                        LedArrayCtrl = ArrayCtrl.Ver1;
                        break;
                    case 0x020300:
                        it8295_fw_ver = 4;
                        break;
                    case 0x20001:
                    case 0x20007:
                    default:
                        it8295_fw_ver = 2;
                        bNeedPatchFlash = true;
                        break;
                }
                
            }
            else if (uFWVer >= 0x030000 && uFWVer < 0x040000)
            {
                it8295_fw_ver = 5;
                bNeedPatchFlash = true;
            }
            return uFWVer;
        }

        /// <summary>
        /// Turn off LED
        /// </summary>
        /// <param name="iDivs">
        /// <br>-1 is for all divisions</br>
        /// <br>Otherwise, it set LED off for certain division.</br>
        /// </param>
        public uint TurnOffLed(int iDivs = -1)
        {
            // Both paths pass white-light state 0 with bSetColor set, so the whole color word,
            // white byte included, becomes 0, and both apply at once. The all-division path goes
            // through SetLedMode, which also stops the beat timer; the single-division path does
            // not. ERROR_SUCCESS is returned whatever the inner call returns.
            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            if (iDivs == -1)
            {
                SetLedMode(LMode_8295.Static, 0, true, 0, true);
            }
            else
            {
                SetDivLedMode(iDivs, (LMode_8295)0x04, 0x000000, 0, 0, true, true);
            }
            return uRet;
        }

        /// <param name="speed">
        /// <br>Valid value: 0 ~ 9, a value else 0 ~ 9 is invalid. </br>
        /// <br>Invalid speed value will set speed to default 9.</br>
        /// </param>
        /// <param name="Brightness">
        /// <br>Valid value: 0 ~ 9, a value else 0 ~ 9 is invalid.</br>
        /// <br>Invalid brightness value will set brightness to default 9.</br>
        /// </param>
        public uint SetLedEffect(LMode_8295 mode, int iColor, int speed, int Brightness, bool bApplyNow = false)
        {
            // Edits every division with two switches per record: the first maps the requested mode
            // to the stored Mode_Sel and handles the beat and AllWave modes, and the second sets
            // timing and brightness for the rest. Speed and Brightness of -1 leave the record's
            // current values, and any other value outside 0..9 is clamped to 9. The records are
            // always sent with write_to_mcu but are triggered only when bApplyNow is set.
            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            bool bModeList = true;
            if (lstSData == null || lstSData.Count < 1) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;
            // Cleared first, so that choosing a non-beat mode ends the beat pulses on the next
            // Apply; only the beat cases set it again.
            bPatchFlash = false;
            lock (lockObj)
            {
                for (int i = 0; i < lstSData.Count; i++)
                {
                    DataFormat_8295 sdf = lstSData[i];
                    switch (mode)
                    {
                        case LMode_8295.DFlash:
                            sdf.Mode_Sel = (byte)LMode_8295.Flash;
                            break;
                        // Beat modes store Pulse as the mode but load the Flash or DFlash timing.
                        // CtrlVal0 of 1 or 2 becomes the pulse count per burst that
                        // PrepareFlashPatch2 reads as iFlashCount.
                        case LMode_8295.FlashUseBeatMode:
                        case LMode_8295.DFlashUseBeatMode:
                            bPatchFlash = true;
                            sdf.Mode_Sel = (byte)LMode_8295.Pulse;
                            if (speed != -1)
                            {
                                speed = IsValid_Speed(speed);
                                if (mode == LMode_8295.FlashUseBeatMode)
                                {
                                    sdf.wTime_base0 = (UInt16)LEDTiming.FlashTiming[speed, 0];
                                    sdf.wTime_base1 = (UInt16)LEDTiming.FlashTiming[speed, 1];
                                    sdf.wTime_base2 = (UInt16)LEDTiming.FlashTiming[speed, 2];
                                }
                                else
                                {
                                    sdf.wTime_base0 = (UInt16)LEDTiming.DFlashTiming[speed, 0];
                                    sdf.wTime_base1 = (UInt16)LEDTiming.DFlashTiming[speed, 1];
                                    sdf.wTime_base2 = (UInt16)LEDTiming.DFlashTiming[speed, 2];
                                }
                            }
                            if (Brightness != -1)
                            {
                                Brightness = IsValid_Brightness(Brightness);
                                // For example, Brightness 3 stores LedBrightness[3] = 40.
                                sdf.MaxBrightness = LedBrightness[Brightness];
                            }
                            if (mode == LMode_8295.FlashUseBeatMode) sdf.CtrlVal0 = 1;
                            else sdf.CtrlVal0 = 2;
                            break;
                        // AllWave is sent as TimerWave.
                        case LMode_8295.AllWave:
                            sdf.Mode_Sel = (byte)LMode_8295.TimerWave;
                            if (speed != -1)
                            {
                                speed = IsValid_Speed(speed);
                                sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[speed];
                            }
                            break;
                        default:
                            sdf.Mode_Sel = (byte)mode;
                            break;
                    }//end of switch(mode)

                    // Keeps the white byte and replaces RGB; -1 leaves the color unchanged. This
                    // runs before the second switch, so Wave can still clear RGB on the divisions
                    // it turns off.
                    if (iColor != -1)
                    {
                        sdf.dwColor = sdf.dwColor & 0xff000000;
                        iColor &= 0x00ffffff;
                        sdf.dwColor = sdf.dwColor | (uint)iColor;
                    }


                    switch (mode)
                    {
                        case LMode_8295.Static:
                            if (Brightness != -1)
                            {
                                Brightness = IsValid_Brightness(Brightness);
                                sdf.MaxBrightness = LedBrightness[Brightness];
                            }
                            break;
                        case LMode_8295.Pulse:
                            if (speed != -1)
                            {
                                speed = IsValid_Speed(speed);
                                sdf.wTime_base0 = (UInt16)LEDTiming.PluseTiming[speed, 0];
                                sdf.wTime_base1 = (UInt16)LEDTiming.PluseTiming[speed, 1];
                            }
                            // Pulse always uses brightness 90, whatever the Brightness argument.
                            sdf.MaxBrightness = (byte)90;
                            break;
                        case LMode_8295.Cycle:
                            if (speed != -1)
                            {
                                speed = IsValid_Speed(speed);
                                sdf.wTime_base0 = (UInt16)LEDTiming.CycleTiming[speed];
                            }
                            sdf.MaxBrightness = (byte)100;
                            sdf.CtrlVal0 = 7;
                            sdf.CtrlVal1 = 0;
                            break;
                        case LMode_8295.Flash:
                        case LMode_8295.DFlash:
                            if (speed != -1)
                            {
                                speed = IsValid_Speed(speed);
                                if (mode == LMode_8295.Flash)
                                {
                                    sdf.wTime_base0 = (UInt16)LEDTiming.FlashTiming[speed, 0];
                                    sdf.wTime_base1 = (UInt16)LEDTiming.FlashTiming[speed, 1];
                                    sdf.wTime_base2 = (UInt16)LEDTiming.FlashTiming[speed, 2];
                                }
                                else
                                {
                                    sdf.wTime_base0 = (UInt16)LEDTiming.DFlashTiming[speed, 0];
                                    sdf.wTime_base1 = (UInt16)LEDTiming.DFlashTiming[speed, 1];
                                    sdf.wTime_base2 = (UInt16)LEDTiming.DFlashTiming[speed, 2];
                                }
                            }

                            if (Brightness != -1)
                            {
                                Brightness = IsValid_Brightness(Brightness);
                                sdf.MaxBrightness = LedBrightness[Brightness];
                            }

                            if (mode == LMode_8295.Flash)
                                sdf.CtrlVal0 = 1;
                            else
                                sdf.CtrlVal0 = 2;
                            break;
                        // Only one or two divisions keep the Wave effect, chosen by function type.
                        // Types 1, 2 and 4 keep index 5, and types 3, 5 and 7 keep indices 6 and
                        // 7, each with the fixed WaveTiming[7] and CtrlVal0 0. All other divisions
                        // get mode 4 with RGB cleared. Other function types keep Wave as the mode
                        // with their existing timing.
                        case LMode_8295.Wave:
                            switch (mLedFuncType)
                            {
                                case 1:
                                case 2:
                                case 4:
                                    if (i == 5)
                                    {
                                        sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[7];
                                        sdf.CtrlVal0 = 0;
                                    }
                                    else
                                    {
                                        sdf.Mode_Sel = 4;
                                        sdf.dwColor = sdf.dwColor & 0xff000000;
                                    }
                                    break;
                                case 3:
                                case 5:
                                case 7:
                                    if (i == 6 || i == 7)
                                    {
                                        sdf.MaxBrightness = 100;
                                        sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[7];
                                        sdf.CtrlVal0 = 0;
                                    }
                                    else
                                    {
                                        sdf.Mode_Sel = 4;
                                        sdf.dwColor = sdf.dwColor & 0xff000000;
                                    }
                                    break;
                            }
                            break;
                        case LMode_8295.Transition:
                            // Transition uses a fixed 1000 in wTime_base0 here, whereas
                            // SetDivLedMode scales its wtb_0 argument by 1000.
                            sdf.wTime_base0 = 1000;
                            if (Brightness != -1)
                            {
                                Brightness = IsValid_Brightness(Brightness);
                                sdf.MaxBrightness = LedBrightness[Brightness];
                            }
                            break;
                    }//end of switch

                    lstSData[i] = sdf;
                }

                if (bModeList)
                {
                    // The beat timing is read from division 0 before the write, so the next Apply
                    // pulses at the new rate.
                    if (bPatchFlash)
                        PrepareFlashPatch2();

                    uRet = write_to_mcu();

                    if (bApplyNow)
                    {
                        // Apply(-1) only triggers, since the records were sent just above; for
                        // beat modes it also starts the GPIO pulses and the timer.
                        uRet = Apply(-1);   // apply all enabled division
                    }
                }
            }

            return uRet;
        }


        /// <summary>
        /// Set led mode&color
        /// </summary>
        /// <param name="iWLightState">
        /// <br>-1: no white led</br>
        /// <br>0: white led always turn off</br>
        /// <br>1: white led always turn on</br>
        /// </param>
        public uint SetLedMode(LMode_8295 mode, uint uColor, bool bSetColor = false, int iWLightState = -1, bool bApplyNow = false)
        {
            // Sets one mode on every division and optionally a color. Timing comes from the speed
            // field (see LSpeed) without clamping, and Flash and Transition brightness comes from
            // bright_level. Nothing is sent unless bApplyNow is set, in which case ApplySetting
            // packs, writes and triggers all divisions. RunningMode follows on success, which
            // includes the case where nothing was sent.
            if (lstSData == null || lstSData.Count < 1) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;
            // A new mode for every division (TurnOffLed too) ends a beat-driven flash, so the beat
            // timer that Apply armed stops here.
            Disabled_Flash_Timer();

            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            byte byMode;

            lock (lockObj)
            {
                for (int i = 0; i < lstSData.Count; i++)
                {
                    DataFormat_8295 sdf = lstSData[i];

                    // DFlash is stored as Flash; the two differ only in the CtrlVal0 of 1 or 2 set
                    // below.
                    if (mode == LMode_8295.DFlash)
                        byMode = (byte)LMode_8295.Flash;
                    else  byMode = (byte)mode;


                    sdf.Mode_Sel = byMode;

                    if (bSetColor)
                    {
                        //white light control
                        switch (iWLightState)
                        {
                            // State 0 clears the white byte, state 1 sets it to 0xff, and any
                            // other value keeps the current byte; RGB always comes from the low 24
                            // bits of uColor. For example, uColor 0x12345678 with state 1 stores
                            // 0xff345678.
                            case 0:
                                sdf.dwColor = 0x00000000;
                                uColor &= 0x00ffffff;
                                sdf.dwColor = sdf.dwColor | uColor;
                                break;
                            case 1:
                                sdf.dwColor = 0xff000000;
                                uColor &= 0x00ffffff;
                                sdf.dwColor = sdf.dwColor | uColor;
                                break;
                            default:
                                sdf.dwColor = sdf.dwColor & 0xff000000;
                                uColor &= 0x00ffffff;
                                sdf.dwColor = sdf.dwColor | uColor;
                                break;
                        }
                    }

                    switch (mode)
                    {
                        case LMode_8295.Pulse:
                            // Pulse fixes brightness at 90; only the two time bases depend on
                            // speed.
                            sdf.wTime_base0 = (UInt16)LEDTiming.PluseTiming[speed, 0];
                            sdf.wTime_base1 = (UInt16)LEDTiming.PluseTiming[speed, 1];
                            sdf.MaxBrightness = (byte)90;
                            break;
                        case LMode_8295.Cycle:
                            sdf.wTime_base0 = (UInt16)LEDTiming.CycleTiming[speed];

                            LogFile.wrLog("[msg_743]: Color cycle time = " + sdf.wTime_base0.ToString());

                            sdf.MaxBrightness = (byte)100;
                            sdf.CtrlVal0 = 7;
                            sdf.CtrlVal1 = 0;
                            break;
                        case LMode_8295.Flash:
                        case LMode_8295.DFlash:
                            sdf.wTime_base0 = (UInt16)LEDTiming.FlashTiming[speed, 0];
                            sdf.wTime_base1 = (UInt16)LEDTiming.FlashTiming[speed, 1];
                            sdf.wTime_base2 = (UInt16)LEDTiming.FlashTiming[speed, 2];
                            // With bright_level still at its initial 100 this falls to
                            // LedBrightness[9]; after SetBrightness(2) it uses 30.
                            if (bright_level < LedBrightness.Length)
                                sdf.MaxBrightness = LedBrightness[(int)bright_level];
                            else
                                sdf.MaxBrightness = LedBrightness[9];
                            if (mode == LMode_8295.Flash)
                                sdf.CtrlVal0 = 1;
                            else
                                sdf.CtrlVal0 = 2;
                            break;
                        // Same choice of Wave divisions by function type as in SetLedEffect.
                        case LMode_8295.Wave:
                            switch (mLedFuncType)
                            {
                                case 1:
                                case 2:
                                case 4:
                                    if (i == 5)
                                    {
                                        sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[7];
                                        sdf.CtrlVal0 = 0;
                                    }
                                    else
                                    {
                                        sdf.Mode_Sel = 4;
                                        sdf.dwColor = sdf.dwColor & 0xff000000;
                                    }
                                    break;
                                case 3:
                                case 5:
                                case 7:
                                    if (i == 6 || i == 7)
                                    {
                                        sdf.MaxBrightness = 100;
                                        sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[7];
                                        sdf.CtrlVal0 = 0;
                                    }
                                    else
                                    {
                                        sdf.Mode_Sel = 4;
                                        sdf.dwColor = sdf.dwColor & 0xff000000;
                                    }
                                    break;
                            }
                            break;
                        case LMode_8295.Transition:
                            sdf.wTime_base0 = 1000;
                            if (bright_level < LedBrightness.Length)
                                sdf.MaxBrightness = LedBrightness[(int)bright_level];
                            else
                                sdf.MaxBrightness = LedBrightness[9];
                            break;
                    }

                    lstSData[i] = sdf;
                }//end of for ( all divisions)

                if (bApplyNow)
                {
                    LogFile.wrLog("[msg_421]: 8295 SetLedMode() - ApplySetting is called.");
                    uRet = ApplySetting(-1);
                }
            }//end of lock

            // Reached after the lock is released. RunningMode records the mode even when bApplyNow
            // was false, since uRet then stays ERROR_SUCCESS.
            if (uRet == LedLib2.IT8295.MCU_8295.ERROR_SUCCESS)
                RunningMode = mode;

            return uRet;
        }


        /// <param name="iDivis">
        /// <br>0 ~ 7</br>
        /// </param>
        /// <param name="wtb_0">
        /// <br>wtb_0 could be 0 ~ 90</br>
        /// <br>wtb_0 is for Transition mode only.</br> 
        /// </param>
        public uint SetDivLedMode(int iDivis, LMode_8295 mode, uint uColor, ushort wtb_0, int iWLightState = -1, bool bSetColor = false, bool bApplyNow = true)
        {
            // Edits, and optionally triggers, one division only. iDivis indexes lstSData directly,
            // so it must lie from 0 to Count-1; a 10-division setup also accepts 8 and 9. The
            // color rules match SetLedMode. Timing uses the speed field for Pulse, Cycle and
            // Flash, and fixed table rows for the effect modes.
            byte byMode;
            if (lstSData == null || lstSData.Count < 1) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;

            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            lock (lockObj)
            {
                DataFormat_8295 sdf = lstSData[iDivis];

                if (mode == LMode_8295.DFlash)
                    byMode = (byte)LMode_8295.Flash;
                else byMode = (byte)mode;



                sdf.Mode_Sel = byMode;

                if (bSetColor)
                {
                    //white light control
                    switch (iWLightState)
                    {
                        case 0:
                            sdf.dwColor = 0x00000000;
                            uColor &= 0x00ffffff;
                            sdf.dwColor = sdf.dwColor | uColor;
                            break;
                        case 1:
                            sdf.dwColor = 0xff000000;
                            uColor &= 0x00ffffff;
                            sdf.dwColor = sdf.dwColor | uColor;
                            break;

                        default:
                            sdf.dwColor = sdf.dwColor & 0xff000000;
                            uColor &= 0x00ffffff;
                            sdf.dwColor = sdf.dwColor | uColor;
                            break;
                    }
                }

                switch (mode)
                {
                    case LMode_8295.Pulse:
                        sdf.wTime_base0 = (UInt16)LEDTiming.PluseTiming[speed, 0];
                        sdf.wTime_base1 = (UInt16)LEDTiming.PluseTiming[speed, 1];
                        sdf.MaxBrightness = (byte)90;
                        break;
                    case LMode_8295.Cycle:
                        sdf.wTime_base0 = (UInt16)LEDTiming.CycleTiming[speed];
                        sdf.CtrlVal0 = 7;
                        sdf.CtrlVal1 = 0;
                        break;
                    case LMode_8295.Flash:
                    case LMode_8295.DFlash:
                        sdf.wTime_base0 = (UInt16)LEDTiming.FlashTiming[speed, 0];
                        sdf.wTime_base1 = (UInt16)LEDTiming.FlashTiming[speed, 1];
                        sdf.wTime_base2 = (UInt16)LEDTiming.FlashTiming[speed, 2];
                        if (bright_level < LedBrightness.Length)
                            sdf.MaxBrightness = LedBrightness[(int)bright_level];
                        else
                            sdf.MaxBrightness = LedBrightness[9];
                        if (mode == LMode_8295.Flash)
                            sdf.CtrlVal0 = 1;
                        else
                            sdf.CtrlVal0 = 2;
                        break;
                    case LMode_8295.Transition:
                        // wtb_0 is in seconds: 5 gives 5000. The product is cast to 16 bits, so
                        // values above 65 wrap; 66, for example, gives 464.
                        sdf.wTime_base0 = (UInt16)(wtb_0 * 1000);
                        if (bright_level < LedBrightness.Length)
                            sdf.MaxBrightness = LedBrightness[(int)bright_level];
                        else
                            sdf.MaxBrightness = LedBrightness[9];
                        break;
                    case LMode_8295.Wave:
                        // The Wave divisions depend on board and function type. On X299 and X399,
                        // division 7 keeps Wave for types 1, 2 and 4, and divisions 6 and 7 for
                        // types 3 and 5; the others are turned off with RGB cleared. On Z370,
                        // types 4 to 7 retime divisions 7 and 8 and leave the rest untouched.
                        // Other boards store Wave without new timing.
                        switch (MbId)
                        {
                            case MBIdentify.I_X299:
                            case MBIdentify.A_X399:
                                switch (mLedFuncType)
                                {
                                    case 1:
                                    case 2:
                                    case 4:
                                        if (iDivis == 7)
                                        {
                                            sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[9];
                                            sdf.CtrlVal0 = 0;
                                        }
                                        else
                                        {
                                            sdf.Mode_Sel = 4;
                                            sdf.dwColor = sdf.dwColor & 0xff000000;
                                        }
                                        break;
                                    case 3:
                                    case 5:
                                        if (iDivis == 6 || iDivis == 7)
                                        {
                                            sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[9];
                                            sdf.CtrlVal0 = 0;
                                        }
                                        else
                                        {
                                            sdf.Mode_Sel = 4;
                                            sdf.dwColor = sdf.dwColor & 0xff000000;
                                        }
                                        break;
                                }//end of switch(mLedFuncType)
                                break;
                            case MBIdentify.I_Z370:
                                switch (mLedFuncType)
                                {
                                    case 4:
                                    case 5:
                                    case 6:
                                    case 7:
                                        if (iDivis == 7 || iDivis == 8)
                                        {
                                            sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[9];
                                            sdf.CtrlVal0 = 0;
                                        }
                                        break;
                                }
                                break;
                        }//end switch for R
                        break;
                    // The effect modes use fixed table rows (7, or 5 for Explode) rather than the
                    // speed field.
                    case LMode_8295.StarSlide:
                        sdf.wTime_base0 = (UInt16)LEDTiming.StarSlideTiming[7];
                        break;
                    case LMode_8295.Meteor:
                        sdf.wTime_base0 = (UInt16)LEDTiming.MeteorTiming[7, 0];
                        sdf.CtrlVal0 = (byte)LEDTiming.MeteorTiming[7, 1];
                        break;
                    case LMode_8295.Shaking:
                        sdf.wTime_base0 = (UInt16)LEDTiming.ShakingTiming[7];
                        break;
                    case LMode_8295.Explode:
                        sdf.wTime_base0 = (UInt16)LEDTiming.ExplodeTiming[5];
                        break;
                }

                lstSData[iDivis] = sdf;
                // Logged whether or not bApplyNow is set. The returned value is ERROR_SUCCESS even
                // when the apply fails.
                LogFile.wrLog("[msg_422]: 8295 SetDivLedMode() - ApplySetting is called.");

                if (bApplyNow)
                {
                    ApplySetting(iDivis);
                }
            } //end lock

            return uRet;
        }


        /// <param name="iDivis">
        /// <br>0 ~ 7</br>
        /// </param>
        public uint SetDivLedMode(int iDivis, ScenesData _sd)
        {
            // Applies one scene step to one division and always triggers it. Rtn8295LMode maps the
            // scene type; iBrightenss and iSpeed are used unchanged as table indices, so both must
            // fit the tables (0..9 for brightness). Pulse then overrides brightness with 90, and
            // Flash with the bright_level rule, which StartTransition updates per step.
            byte byMode;
            if (lstSData == null || lstSData.Count < 1) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;

            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            lock (lockObj)
            {
                DataFormat_8295 sdf = lstSData[iDivis];

                LMode_8295 _lm = Rtn8295LMode((int)_sd.sType);
                if (_lm == LMode_8295.DFlash)
                    byMode = (byte)LMode_8295.Flash;
                else byMode = (byte)_lm;

                sdf.Mode_Sel = byMode;

                // Unlike the iWLightState path, the white byte is always kept here.
                sdf.dwColor = sdf.dwColor & 0xff000000;
                uint uColor = (uint)_sd.sColor.ToArgb();
                uColor &= 0x00ffffff;
                sdf.dwColor = sdf.dwColor | uColor;

                sdf.MaxBrightness = LedBrightness[_sd.iBrightenss];
                LogFile.wrLog("[msg_731]: 8295 SetDivLedMode() - Set Bir = " + sdf.MaxBrightness.ToString() + ", Speed idx = " + _sd.iSpeed.ToString());
                switch (_lm)
                {
                    case LMode_8295.Pulse:
                        sdf.wTime_base0 = (UInt16)LEDTiming.PluseTiming[_sd.iSpeed, 0];
                        sdf.wTime_base1 = (UInt16)LEDTiming.PluseTiming[_sd.iSpeed, 1];
                        sdf.MaxBrightness = (byte)90;
                        break;
                    case LMode_8295.Cycle:
                        sdf.wTime_base0 = (UInt16)LEDTiming.CycleTiming[_sd.iSpeed];
                        sdf.CtrlVal0 = 7;
                        sdf.CtrlVal1 = 0;
                        break;
                    case LMode_8295.Flash:
                    case LMode_8295.DFlash:
                        sdf.wTime_base0 = (UInt16)LEDTiming.FlashTiming[_sd.iSpeed, 0];
                        sdf.wTime_base1 = (UInt16)LEDTiming.FlashTiming[_sd.iSpeed, 1];
                        sdf.wTime_base2 = (UInt16)LEDTiming.FlashTiming[_sd.iSpeed, 2];
                        if (bright_level < LedBrightness.Length)
                            sdf.MaxBrightness = LedBrightness[(int)bright_level];
                        else
                            sdf.MaxBrightness = LedBrightness[9];
                        if (_lm == LMode_8295.Flash)
                            sdf.CtrlVal0 = 1;
                        else
                            sdf.CtrlVal0 = 2;
                        break;
                    // The Wave rules follow the other SetDivLedMode overload, but the speed comes
                    // from the step instead of a fixed row.
                    case LMode_8295.Wave:

                        switch (MbId)
                        {
                            case MBIdentify.I_X299:
                            case MBIdentify.A_X399:
                                switch (mLedFuncType)
                                {
                                    case 1:
                                    case 2:
                                    case 4:
                                        if (iDivis == 7)
                                        {
                                            sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[_sd.iSpeed];
                                            sdf.CtrlVal0 = 0;
                                        }
                                        else
                                        {
                                            sdf.Mode_Sel = 4;
                                            sdf.dwColor = sdf.dwColor & 0xff000000;
                                        }
                                        break;
                                    case 3:
                                    case 5:
                                        if (iDivis == 6 || iDivis == 7)
                                        {
                                            sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[_sd.iSpeed];
                                            sdf.CtrlVal0 = 0;
                                        }
                                        else
                                        {
                                            sdf.Mode_Sel = 4;
                                            sdf.dwColor = sdf.dwColor & 0xff000000;
                                        }
                                        break;
                                }//end of switch(mLedFuncType)
                                break;
                            case MBIdentify.I_Z370:
                                switch (mLedFuncType)
                                {
                                    case 4:
                                    case 5:
                                    case 6:
                                    case 7:
                                        if (iDivis == 7 || iDivis == 8)
                                        {
                                            sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[_sd.iSpeed];
                                            sdf.CtrlVal0 = 0;
                                        }
                                        break;
                                }
                                break;
                        }//end switch for R
                        break;
                    case LMode_8295.StarSlide:
                        sdf.wTime_base0 = (UInt16)LEDTiming.StarSlideTiming[_sd.iSpeed];
                        break;
                    case LMode_8295.Meteor:
                        sdf.wTime_base0 = (UInt16)LEDTiming.MeteorTiming[_sd.iSpeed, 0];
                        sdf.CtrlVal0 = (byte)LEDTiming.MeteorTiming[_sd.iSpeed, 1];
                        break;
                    case LMode_8295.Shaking:
                        sdf.wTime_base0 = (UInt16)LEDTiming.ShakingTiming[_sd.iSpeed];
                        break;
                    case LMode_8295.Explode:
                        sdf.wTime_base0 = (UInt16)LEDTiming.ExplodeTiming[_sd.iSpeed];
                        break;
                    case LMode_8295.Recover:
                        sdf.wTime_base0 = (UInt16)LEDTiming.RecoverTiming[_sd.iSpeed];
                        break;
                    case LMode_8295.DoubleMeteor:
                        sdf.wTime_base0 = (UInt16)LEDTiming.DoubleMeteorTiming[_sd.iSpeed, 0];
                        sdf.CtrlVal0 = (byte)LEDTiming.DoubleMeteorTiming[_sd.iSpeed, 1];
                        break;
                    case LMode_8295.ColorStack:
                        sdf.wTime_base0 = (UInt16)LEDTiming.ColorStackTiming[_sd.iSpeed];
                        break;
                    case LMode_8295.ColorRain:
                        sdf.wTime_base0 = (UInt16)LEDTiming.ColorRainTiming[_sd.iSpeed];
                        break;
                }

                lstSData[iDivis] = sdf;
                LogFile.wrLog("[msg_423]: 8295 SetDivLedMode() - ApplySetting is called.");
                ApplySetting(iDivis);

            } //end lock

            return uRet;
        }




        /// <param name="level">
        /// <br>Brightness levels maximum to 9</br>
        /// <br>0 ~ 100%</br>
        /// </param>
        public uint SetBrightness(int level)
        {
            // Accepts levels 0..9 only and rejects any other value before touching state. The
            // stored level is used for every division and also by later Flash and Transition
            // settings: level 4 sets MaxBrightness 50 everywhere, and ApplySetting then writes and
            // triggers all divisions. Pulse and Cycle divisions are overwritten too, until their
            // mode is set again.
            if (level < 0 || level > 9 || lstSData == null) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;
            bright_level = (byte)level;

            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            lock (lockObj)
            {
                for (int i = 0; i < lstSData.Count; i++)
                {
                    DataFormat_8295 sdf = lstSData[i];
                    if (bright_level < LedBrightness.Length)
                        sdf.MaxBrightness = LedBrightness[(int)bright_level];
                    else
                        sdf.MaxBrightness = LedBrightness[9];
                    lstSData[i] = sdf;
                }

                LogFile.wrLog("[msg_425]: 8295 SetBrightness() - ApplySetting is called.");
                uRet = ApplySetting(-1);
            }

            return uRet;
        }

        public uint Run_Random(int iDivs, Color _c)
        {
            // Lights a single division. Every division's RGB is cleared with its white byte kept,
            // then only iDivs gets _c and brightness 100, and all divisions are triggered. An
            // iDivs outside the list leaves every division dark.
            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            if (lstSData == null) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;

            lock (lockObj)
            {
                for (int i = 0; i < lstSData.Count; i++)
                {
                    DataFormat_8295 sdf = lstSData[i];

                    sdf.dwColor = sdf.dwColor & 0xff000000;
                    if (i == iDivs)
                    {
                        uint uColor = (uint)_c.ToArgb();
                        uColor &= 0x00ffffff;
                        sdf.dwColor = sdf.dwColor | uColor;
                        sdf.MaxBrightness = 100;
                    }

                    lstSData[i] = sdf;
                }

                LogFile.wrLog("[msg_426]: 8295 Run_Random() - ApplySetting is called.");
                uRet = ApplySetting(-1);
            }

            return uRet;
        }



        public uint AdvancedSetMode(int iDivision, LMode_8295 mode, List<Color_Sceenes_class> lstCSData)
        {
            // Sets one division from the first entry of lstCSData only: its color, its brightness
            // index Bri and its speed index Speed, with both indices used unchanged as table
            // indices. Nothing is written to the controller, so the caller must send and trigger
            // the records with ApplySetting afterwards. An empty list or an out-of-range division
            // throws.
            uint uRet = ERROR_SUCCESS;
            DataFormat_8295 sdf = lstSData[iDivision];

            uint uColor = lstCSData[0].Color;
            int iSpTmp = 5;

            ///////////////////////////////////////////////////
            //test used
            ///////////////////////////////////////////////////
            object reg_val = new object();
            // A nonzero TestSpeed value in the registry makes each call reload the speed tables
            // from XML before they are read. A missing key or value leaves iTestSpeed at 0,
            // because GetRegVal then returns 0.
            GetRegVal("TestSpeed", ref reg_val);
            int iTestSpeed = 0;
            try
            {
                iTestSpeed = Convert.ToInt32(reg_val);
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex636]: AdvancedSetMode(), " + ex.Message, true);
            }
            if (iTestSpeed != 0)
            {
                LEDTiming.LoadSpeedValFromXml("IT8295", true);
            }
            ///////////////////////////////////////////////////

            if (mode == LMode_8295.DFlash)
                sdf.Mode_Sel = (byte)LMode_8295.Flash;
            else sdf.Mode_Sel = (byte)mode;

            sdf.dwColor = sdf.dwColor & 0xff000000;
            uColor &= 0x00ffffff;
            sdf.dwColor = sdf.dwColor | uColor;

            sdf.MaxBrightness = LedBrightness[lstCSData[0].Bri];
            iSpTmp = lstCSData[0].Speed;
            switch (mode)
            {
                case LMode_8295.Pulse:
                    sdf.wTime_base0 = (UInt16)LEDTiming.PluseTiming[iSpTmp, 0];
                    sdf.wTime_base1 = (UInt16)LEDTiming.PluseTiming[iSpTmp, 1];
                    sdf.MaxBrightness = 90;
                    break;
                case LMode_8295.Cycle:
                    sdf.wTime_base0 = (UInt16)LEDTiming.CycleTiming[iSpTmp];
                    sdf.CtrlVal0 = 7;
                    sdf.CtrlVal1 = 0;
                    break;
                case LMode_8295.Flash:
                case LMode_8295.DFlash:
                    sdf.wTime_base0 = (UInt16)LEDTiming.FlashTiming[iSpTmp, 0];
                    sdf.wTime_base1 = (UInt16)LEDTiming.FlashTiming[iSpTmp, 1];
                    sdf.wTime_base2 = (UInt16)LEDTiming.FlashTiming[iSpTmp, 2];
                    if (mode == LMode_8295.Flash)
                        sdf.CtrlVal0 = 1;
                    else
                        sdf.CtrlVal0 = 2;
                    break;
                case LMode_8295.Wave:
                    // Board rules for Wave. X299 and X399 follow SetDivLedMode, except that types
                    // 3 and 5 keep divisions 6 to 8. Z370/AX370, B360, B365, H370 and AX470 retime
                    // divisions 7 and 8 only for their listed function types and leave the rest as
                    // set above. Any other board gets wave timing on every division.
                    switch (MbId)
                    {
                        case MBIdentify.I_X299:
                        case MBIdentify.A_X399:
                            switch (mLedFuncType)
                            {
                                case 1:
                                case 2:
                                case 4:
                                    if (iDivision == 7)
                                    {
                                        sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[iSpTmp];
                                        sdf.CtrlVal0 = 0;
                                    }
                                    else
                                    {
                                        sdf.Mode_Sel = 4;
                                        sdf.dwColor = sdf.dwColor & 0xff000000;
                                    }
                                    break;
                                case 3:
                                case 5:
                                    if (iDivision >= 6 && iDivision <= 8)
                                    {
                                        sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[iSpTmp];
                                        sdf.CtrlVal0 = 0;
                                    }
                                    else
                                    {
                                        sdf.Mode_Sel = 4;
                                        sdf.dwColor = sdf.dwColor & 0xff000000;
                                    }
                                    break;


                            }
                            break;
                        case MBIdentify.I_Z370:
                        case MBIdentify.A_AX370:
                            switch (mLedFuncType)
                            {
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                case 8:
                                case 10:
                                case 11:
                                    if (iDivision == 7 || iDivision == 8)
                                    {
                                        sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[iSpTmp];
                                        sdf.CtrlVal0 = 0;
                                    }
                                    break;
                            }
                            break;
                        case MBIdentify.I_B360:
                            switch (mLedFuncType)
                            {
                                case 4:
                                case 5:
                                case 6:
                                    if (iDivision == 7 || iDivision == 8)
                                    {
                                        sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[iSpTmp];
                                        sdf.CtrlVal0 = 0;
                                    }
                                    break;
                            }
                            break;
                        case MBIdentify.I_B365:
                            switch (mLedFuncType)
                            {
                                case 5:
                                    if (iDivision == 7 || iDivision == 8)
                                    {
                                        sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[iSpTmp];
                                        sdf.CtrlVal0 = 0;
                                    }
                                    break;
                            }
                            break;
                        case MBIdentify.I_H370:
                            switch (mLedFuncType)
                            {
                                case 4:
                                    if (iDivision == 7 || iDivision == 8)
                                    {
                                        sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[iSpTmp];
                                        sdf.CtrlVal0 = 0;
                                    }
                                    break;
                            }
                            break;
                        case MBIdentify.A_AX470:        // GC-Titan
                            switch (mLedFuncType)
                            {
                                case 7:
                                case 8:
                                case 9:
                                    if (iDivision == 7 || iDivision == 8)
                                    {
                                        sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[iSpTmp];
                                        sdf.CtrlVal0 = 0;
                                    }
                                    break;
                            }
                            break;
                        default:
                            sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[iSpTmp];
                            sdf.CtrlVal0 = 0;
                            break;
                    }//end switch for R
                    break;
                case LMode_8295.StarSlide:
                    sdf.wTime_base0 = (UInt16)LEDTiming.StarSlideTiming[iSpTmp];
                    break;
                case LMode_8295.Meteor:
                    sdf.wTime_base0 = (UInt16)LEDTiming.MeteorTiming[iSpTmp, 0];
                    sdf.CtrlVal0 = (byte)LEDTiming.MeteorTiming[iSpTmp, 1];
                    break;
                case LMode_8295.Shaking:
                    sdf.wTime_base0 = (UInt16)LEDTiming.ShakingTiming[iSpTmp];
                    break;
                case LMode_8295.Explode:
                    sdf.wTime_base0 = (UInt16)LEDTiming.ExplodeTiming[iSpTmp];
                    break;
                case LMode_8295.Recover:
                    sdf.wTime_base0 = (UInt16)LEDTiming.RecoverTiming[iSpTmp];
                    break;
                case LMode_8295.DoubleMeteor:
                    sdf.wTime_base0 = (UInt16)LEDTiming.DoubleMeteorTiming[iSpTmp, 0];
                    sdf.CtrlVal0 = (byte)LEDTiming.DoubleMeteorTiming[iSpTmp, 1];
                    break;
                case LMode_8295.ColorStack:
                    sdf.wTime_base0 = (UInt16)LEDTiming.ColorStackTiming[iSpTmp];
                    break;
                case LMode_8295.ColorRain:
                    sdf.wTime_base0 = (UInt16)LEDTiming.ColorRainTiming[iSpTmp];
                    break;
            }


            lstSData[iDivision] = sdf;
            // Reads back from the list, so the logged MaxBrightness is the value actually stored,
            // including the Pulse override to 90.
            LogFile.wrLog("[msg_310]: Set Division " + iDivision + ", brightness index = " + lstCSData[0].Bri + ", speed index = " + iSpTmp + ", MaxBrightness = " + lstSData[iDivision].MaxBrightness);
            return uRet;
        }


        public uint disable_digital_strip(bool bDisable)
        {
            // Disabling turns divisions 7 and 8 off (mode 4, RGB cleared) and writes and triggers
            // all divisions. It then waits 30 ms (0.03 × 1000 × 1000 microseconds) and writes 0 to
            // register 0x36. Enabling only writes 1 to that register. The disable path needs at
            // least nine records, and its Apply(-1) also stops the beat timer. Only the last
            // call's result is returned.
            uint uRet = ERROR_SUCCESS;

            if (bDisable)
            {
                for (int i = 7; i < 9; i++)
                {
                    DataFormat_8295 sdf = lstSData[i];
                    sdf.Mode_Sel = 4;
                    sdf.dwColor = sdf.dwColor & 0xff000000;
                    lstSData[i] = sdf;
                }
                uRet = write_to_mcu();

                uRet = Apply(-1);


                InvkSMBCtrl.DelayMicroSeconds(0.03f * 1000 * 1000);
                uRet = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x36, 0, ref pNull);
            }
            else
            {
                uRet = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x36, 1, ref pNull);

            }
            return uRet;
        }

        public void SetCalibrationDivis(int _divis)
        {
            // Must be called before GetCalibrationValue, Show_WLight or
            // Set_RGBStripLight_PinDefine(0). Only divisions 4 to 8 fit the 20-byte mapping
            // tables, since these start at division 4.
            calibr_divis = _divis;
        }

        public uint GetCalibrationValue(int iStep, int color_see)
        {
            // Changes one slot of LedStripSetting for the calibration division, based on the color
            // the user reports seeing. The group starts at (calibr_divis - 4) × 4, so division 5
            // gives slots 4, 5 and 6 for R, G and B. Each step copies a default slot into a
            // working slot, so repeating a call gives the same result. Steps other than 1 to 3
            // return ERROR_INVALID_OPERATION, and a color_see without a case changes nothing.
            uint uRet = ERROR_SUCCESS;
            int[] tmpColorArry = new int[3];
            int adrs = 0;
            int adrsOfG = 0;
            int adrsOfB = 0;
            int adrsOfR = 0;
            if (calibr_divis == -1) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;

            adrsOfR = adrs = (calibr_divis - 4) * 4;
            adrsOfG = adrs + 1;
            adrsOfB = adrs + 2;

            switch (iStep)
            {
                // For example, step 1 with color_see 2 on division 5 copies defValueArry[6] into
                // LedStripSetting[5].
                case 1:         // change RB
                    switch (color_see)
                    {
                        case 2:     // B
                            LedStripSetting[adrsOfG] = defValueArry[adrsOfB];
                            break;
                        case 3:     // R
                            LedStripSetting[adrsOfR] = defValueArry[adrsOfB];
                            break;
                    }
                    break;
                case 2:     // change GB
                    switch (color_see)
                    {
                        case 1:     //G
                            LedStripSetting[adrsOfB] = defValueArry[adrsOfG];
                            break;
                        case 3:     //R
                            LedStripSetting[adrsOfR] = defValueArry[adrsOfG];
                            break;
                    }
                    break;
                case 3:     // change RG
                    switch (color_see)
                    {
                        case 1:     // G
                            LedStripSetting[adrsOfB] = defValueArry[adrsOfR];
                            break;
                        case 2:     // B
                            LedStripSetting[adrsOfG] = defValueArry[adrsOfR];
                            break;
                    }
                    break;
                default:
                    return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;
            }

            return uRet;

        }

        public uint Set_RGBStripLight_PinDefine(int iFunc)
        {
            // Firmware from 0x20001 up to below 0x40000 takes a data size of 0x14, which matches
            // the 20-byte tables. Other versions, including an unread version of 0, take 0x10.
            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            byte dataSize = 0;

            if (uFWVer >= 0x00020001 && uFWVer < 0x00040000)
            {
                dataSize = 0x14;
            }
            else
            {
                dataSize = 0x10;
            }

            try
            {
                // Function 0 restores the calibration division's default group into the working
                // copy and writes the full default table to register 0x19. Function 1 writes the
                // working table there, then writes 0 to register 0x1e, the same write
                // SaveCurrentSetting makes. With calibr_divis at -1 the offset is -20, so
                // Array.Copy throws and the catch returns ERROR_INVALID_OPERATION.
                switch (iFunc)
                {
                    case 0: // get db setting
                        int adrs = (calibr_divis - 4) * 4;
                        Array.Copy(defValueArry, adrs, LedStripSetting, adrs, 4);
                        uRet = InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, 0x19, ref dataSize, defValueArry);
                        break;
                    case 1: // save right setting on DB
                        uRet = InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, 0x19, ref dataSize, LedStripSetting);
                        uRet = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x1e, 0, ref pNull);
                        break;
                    default:
                        uRet = LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;
                        break;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex741]: " + ex.Message, true);
                uRet = LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;
            }
            return uRet;
        }


        public void StartSceneTasks()
        {
            // Does nothing until Set_AdvSceneMode has queued a scene. Otherwise it starts
            // SceneTasks on the thread pool and returns at once, and playback runs until
            // StopSceneTask.
            if (!bStartScenes) return;
            Task.Factory.StartNew(() => SceneTasks());
        }

        public uint Set_AdvSceneMode(int iDivision, List<Color_Sceenes_class> lstCSData)
        {
            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            // A scene needs at least three steps. The playback loop then cycles through every
            // step in order.
            if (lstCSData.Count < 3) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;
            // Allows StartSceneTasks to run; GetSceneData then queues the scene and shows step 0
            // on that division at once. Call this once per division before StartSceneTasks.
            bStartScenes = true;
            GetSceneData(iDivision, lstCSData);
            return uRet;
        }

        public uint ApplySetting(int iApplyBit = -1)
        {
            int i;
            // Packs every record of lstSData into bytes, writes them in 32-byte blocks and then
            // triggers division iApplyBit, or all divisions with -1. The blocks are sent for the
            // whole list even when only one division is triggered. Block write errors are logged,
            // but the value returned is the trigger's result.
            uint uRet = ERROR_SUCCESS;
            ushort wRet = 0;
            LogFile.wrLog("[msg_741]: 8295 ApplySetting() is called.");
            if (lstSData == null || lstSData.Count < 1)
                return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;

            // A running patch task is asked to stop by clearing bPatchFlash. This call then
            // blocks, polling once a second, until the task reports it has ended, so the task's
            // writes do not interleave with these.
            if (bFlashPatchTaskRunning)
            {
                bPatchFlash = false;
                while (bFlashPatchTaskRunning)
                {
                    InvkSMBCtrl.DelayMicroSeconds(1000 * 1000);
                }
            }


            // Marshal.StructureToPtr lays the records out back to back in one unmanaged buffer,
            // which is copied into arr and freed. With 10 divisions, for example, this yields 10
            // records and NumOfDivs / 2 = 5 block writes of 32 bytes.
            DataFormat_8295[] dta = lstSData.ToArray();
            int len = Marshal.SizeOf(typeof(DataFormat_8295));
            int length = dta.Length * len;
            arr = new byte[length];
            IntPtr ptr = Marshal.AllocHGlobal(length);
            for (i = 0; i < dta.Length; i++)
            {
                Marshal.StructureToPtr(dta[i], ptr + i * len, true);
            }
            Marshal.Copy(ptr, arr, 0, length);
            Marshal.FreeHGlobal(ptr);

            //write to mcu
            int iRepCount = NumOfDivs / 2;
            byte dataSize = 0;

            for (i = 0; i < iRepCount; i++)
            {
                byte[] tmpArry = new byte[32];
                dataSize = 32;
                try
                {
                    Buffer.BlockCopy(arr, i * 32, tmpArry, 0, 32);
                    uRet = InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, RegIndex[i], ref dataSize, tmpArry, 0);
                    if (uRet != ERROR_SUCCESS)
                        LogFile.wrLog("[err_107]: IT8295_Block_RW() fail.", true);
                }
                catch (Exception ex)
                {
                    LogFile.wrLog("[ex740]: " + ex.Message, true);
                    uRet = ERROR_INVALID_OPERATION;
                }


            }

            // Register 0x17 takes a bit mask of the divisions to apply. 0xff covers divisions 0 to
            // 7. The wider word forms used by the bNew1 and bNew2 paths (0x1ff, 0x3ff) reach the
            // ninth and tenth divisions.
            if (iApplyBit == -1)
            {
                if (bNew1)
                    uRet = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0, 0x1ff, ref wRet);
                else if (bNew2)
                    uRet = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0, 0x3ff, ref wRet);
                else
                    uRet = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x17, 0xff, ref pNull);
            }
            else
            {
                // Division 3 gives the mask 8 (binary 1000), which selects only that division.
                int iBit_value = (int)Math.Pow(2, iApplyBit);
                if (bNew1 || bNew2)
                    uRet = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0, (UInt16)iBit_value, ref wRet);
                else
                    uRet = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x17, (byte)iBit_value, ref pNull);
            }

            return uRet;
        }

        public void Disabled_Flash_Timer()
        {
            // Stops future Elapsed events; a burst already running in the handler still finishes
            // its pulses.
            FlashTimer.Enabled = false;
        }

        /// <summary>
        /// Apply setting in selected division or all divisions
        /// </summary>
        /// <param name="iApplyBit">
        /// <br>00h: on division 0 </br>
        /// <br>01h: on division 1</br>
        /// <br>02h: on division 2</br>
        /// <br>03h: on division 3</br>
        /// <br>04h: on division 4</br>
        /// <br>05h: on division 5</br>
        /// <br>06h: On division 6</br>
        /// <br>07h: On division 7</br>
        /// <br>-1: On all divisions</br>
        /// </param>
        public uint Apply(int iApplyBit = -1)
        {
            // Triggers without writing records, so it shows whatever write_to_mcu or ApplySetting
            // last sent. It first stops the beat timer. For all divisions, when a beat mode is
            // requested and no patch task runs, it recomputes the pulse timing from division 0,
            // restarts the timer with the cycle length and fires the first burst on the caller's
            // thread; on 50, off 100 and count 2 block the call for 300 ms.
            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            ushort wRet = 0;
            Disabled_Flash_Timer();
            if (iApplyBit == -1)
            {
                if (bNew1)
                    uRet = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0, 0x1ff, ref wRet);
                else if (bNew2)
                    uRet = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0, 0x3ff, ref wRet);
                else
                    uRet = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x17, 0xff, ref pNull);
                // Only the all-division trigger starts the beat; a single-division Apply just
                // stops it.
                if (bPatchFlash && !bFlashPatchTaskRunning)
                {
                    PrepareFlashPatch2();
                    // The interval comes from wTime_base2 of division 0, e.g. 1000 ms.
                    // System.Timers.Timer rejects an interval of 0, so that field must be positive
                    // for the beat modes.
                    FlashTimer.Interval = iFlashCycle;
                    FlashTimer.Enabled = true;

                    for (int i = 0; i < iFlashCount; i++)
                    {
                        InvkSMBCtrl.BeatGpioCtrl(1);
                        System.Threading.Thread.Sleep(iFlashOnTime);
                        InvkSMBCtrl.BeatGpioCtrl(0);
                        System.Threading.Thread.Sleep(iFlashOffTime);
                    }
                    
                }
            }
            else
            {
                int iBit_value = (int)Math.Pow(2, iApplyBit);
                // As in ApplySetting, the word write is used for bNew1 and bNew2, so division
                // indices 8 and 9 keep their bit.
                if (bNew1 || bNew2)
                    uRet = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0, (UInt16)iBit_value, ref wRet);
                else
                    uRet = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x17, (byte)iBit_value, ref pNull);
            }
            return uRet;
        }

        public void StopSceneTask()
        {
            // Acts only while SceneTasks reports running. It cancels the token and clears
            // bStartScenes, so StartSceneTasks will not restart until a new scene is queued. It
            // then blocks the caller, polling every second, until SceneTasks has seen all tasks
            // end. Each task notices the cancel at its next one-second check.
            if (bSceneRunning)
            {
                cts.Cancel();
                LogFile.wrLog("%%%%%%% [msg_201]: cts.Cancel() is called %%%%%%%");
                bStartScenes = false;
                while (bSceneRunning)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                LogFile.wrLog("[msg_251]: MCU_8295.StopsceneTask() is called, all SceneTask is stoped.");
            }
        }


        public uint SwitchWhiteLight(int _iDivis, bool bTurnOn)
        {
            // Sets or clears the top byte of the color word and leaves RGB and mode alone.
            // ApplySetting then writes all records but triggers only this division. Indices at or
            // beyond Count are rejected.
            uint uRet = ERROR_SUCCESS;
            if (lstSData == null || _iDivis >= lstSData.Count) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;

            DataFormat_8295 sdf = lstSData[_iDivis];
            if (bTurnOn)
            {
                sdf.dwColor = sdf.dwColor | 0xff000000;
            }
            else
            {
                sdf.dwColor = sdf.dwColor & 0x00ffffff;
            }

            lstSData[_iDivis] = sdf;
            LogFile.wrLog("[msg_427]: 8295 SwitchWhiteLight() - ApplySetting is called.");
            ApplySetting(_iDivis);

            return uRet;
        }

        public uint Show_WLight()
        {
            uint uRet = ERROR_SUCCESS;

            // Turns on the white light of the calibration division; SwitchWhiteLight checks the
            // index against the list again.
            if (calibr_divis == -1 || calibr_divis > lstSData.Count) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;
            SwitchWhiteLight(calibr_divis, true);

            return uRet;
        }

        public uint SaveCurrentSetting()
        {
            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;

            // A single write of 0 to register 0x1e; Set_RGBStripLight_PinDefine(1) makes the same
            // write after storing the strip mapping.
            uRet = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x1e, 0, ref pNull);


            return uRet;
        }

        public uint IT8295_Reset()
        {
            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            // Writes 0 to register 0x1d and returns the result of that write; the shadow list is
            // not changed.
            uRet = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x1d, 0, ref pNull);
            return uRet;
        }


        public uint SetLedArray(ArrayPattern lPattern, Color fgColor, Color bgColor)
        {
            uint uRet = ERROR_SUCCESS;

            // Only firmware that GetFWVersion marked as Ver1 (versions 0x020100 and 0x020201)
            // passes. The static flag is copied first, so a single read of it decides the branch.
            if (LedArrayCtrl == ArrayCtrl.None) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;
            ArrayCtrl _ac = LedArrayCtrl;
            switch (_ac)
            {
                case ArrayCtrl.Ver1:
                    uRet = LED_Array_Ctrl_v1(lPattern, fgColor, bgColor);
                    break;
                default:
                    uRet = LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;
                    break;

            }

            return uRet;

        }


        private LMode_8295 Rtn8295LMode(int iScenType)
        {
            // Still becomes Static and Breath becomes Pulse; the other listed types map to the
            // mode of the same name. Any other type yields LMode_8295.Null, which SetDivLedMode
            // stores as the mode with no timing change.
            LMode_8295 _lm = LMode_8295.Null;
            switch ((SceneType)iScenType)
            {
                case SceneType.Still:
                    _lm = LMode_8295.Static;
                    break;
                case SceneType.Breath:
                    _lm = LMode_8295.Pulse;
                    break;
                case SceneType.Flash:
                    _lm = LMode_8295.Flash;
                    break;
                case SceneType.Off:
                    _lm = LMode_8295.Off;
                    break;
                case SceneType.DFlash:
                    _lm = LMode_8295.DFlash;
                    break;
                case SceneType.Wave:
                    _lm = LMode_8295.Wave;
                    break;
                case SceneType.StarSlide:
                    _lm = LMode_8295.StarSlide;
                    break;
                case SceneType.Meteor:
                    _lm = LMode_8295.Meteor;
                    break;
                case SceneType.Shaking:
                    _lm = LMode_8295.Shaking;
                    break;
                case SceneType.Explode:
                    _lm = LMode_8295.Explode;
                    break;
                case SceneType.Recover:
                    _lm = LMode_8295.Recover;
                    break;
                case SceneType.DoubleMeteor:
                    _lm = LMode_8295.DoubleMeteor;
                    break;
                case SceneType.ColorStack:
                    _lm = LMode_8295.ColorStack;
                    break;
                case SceneType.ColorRain:
                    _lm = LMode_8295.ColorRain;
                    break;
            }
            return _lm;
        }





        private uint GetRegVal(string ValName, ref object obj)
        {
            // Opens the key under HKEY_LOCAL_MACHINE for writing and reads ValName, getting 0 when
            // the value is absent. A missing key, or any exception such as lacking the rights to
            // open it for writing, sets obj to 0 and returns ERROR_INVALID_OPERATION. Reading
            // IsFirstRun as 1 resets it to 0, so the next read gets 0.
            uint uRet = ERROR_SUCCESS;
            Microsoft.Win32.RegistryKey _rk = Microsoft.Win32.Registry.LocalMachine;
            string strRegPass = "SOFTWARE\\NORRANO\\AppCenter\\ApInfo\\RGBFusion";

            try
            {
                _rk = _rk.OpenSubKey(strRegPass, true);
                if (_rk != null)
                {
                    obj = _rk.GetValue(ValName, 0);
                    if (ValName == "IsFirstRun" && (int)obj == 1)
                    {
                        _rk.SetValue("IsFirstRun", 0);
                    }
                }
                else
                {
                    obj = 0;
                    uRet = ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception ex)
            {
                obj = 0;
                uRet = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex338]: GetRegVal(), " + ex.Message, true);
            }
            finally
            {
                // Closes whichever key _rk holds at this point: the opened subkey, or the root key
                // when OpenSubKey threw before the assignment.
                if (_rk != null) _rk.Close();
            }
            return uRet;
        }



        private uint SetSpeed()
        {
            // Called from the LSpeed setter. It retimes only divisions whose stored mode is Pulse,
            // Flash, DFlash, Cycle or Wave, leaves brightness and color alone, and applies all
            // divisions only when at least one matched; otherwise nothing is sent and
            // ERROR_SUCCESS is returned. Wave divisions take WaveTiming[speed] even where the
            // setters used the fixed row 7. Only the first matching division is logged.
            uint uRet = ERROR_SUCCESS;
            bool bModeList = false;
            bool bFirstGot = false;
            if (lstSData == null || lstSData.Count < 1)
                return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;

            lock (lockObj)
            {
                for (int i = 0; i < lstSData.Count; i++)
                {
                    DataFormat_8295 sdf = lstSData[i];
                    switch ((LMode_8295)sdf.Mode_Sel)
                    {
                        case LMode_8295.Pulse:
                            sdf.wTime_base0 = (UInt16)LEDTiming.PluseTiming[speed, 0];
                            sdf.wTime_base1 = (UInt16)LEDTiming.PluseTiming[speed, 1];
                            bModeList = true;

                            if (!bFirstGot)
                            {
                                LogFile.wrLog("[msg_101]: MCU_8295.SetSpeed(), Set Pulse, wt0 = " + sdf.wTime_base0.ToString() + ", wt1 = " + sdf.wTime_base1.ToString());
                                bFirstGot = true;
                            }

                            break;
                        case LMode_8295.Flash:
                        case LMode_8295.DFlash:
                            sdf.wTime_base0 = (UInt16)LEDTiming.FlashTiming[speed, 0];
                            sdf.wTime_base1 = (UInt16)LEDTiming.FlashTiming[speed, 1];
                            sdf.wTime_base2 = (UInt16)LEDTiming.FlashTiming[speed, 2];
                            bModeList = true;

                            if (!bFirstGot)
                            {
                                LogFile.wrLog("[msg_102]: MCU_8295.SetSpeed(), Set Flash, wt0 = " + sdf.wTime_base0.ToString() + ", wt1 = " + sdf.wTime_base1.ToString() + ", wt2 = " + sdf.wTime_base2.ToString());
                                bFirstGot = true;
                            }

                            break;
                        case LMode_8295.Cycle:
                            sdf.wTime_base0 = (UInt16)LEDTiming.CycleTiming[speed];
                            bModeList = true;

                            if (!bFirstGot)
                            {
                                LogFile.wrLog("[msg_103]: MCU_8295.SetSpeed(), Set ColorCycle = " + sdf.wTime_base0.ToString());
                                bFirstGot = true;
                            }

                            break;
                        case LMode_8295.Wave:
                            sdf.wTime_base0 = (UInt16)LEDTiming.WaveTiming[speed];
                            bModeList = true;
                            break;

                    }

                    lstSData[i] = sdf;
                }

                if (bModeList)
                {
                    LogFile.wrLog("[msg_428]: 8295 SetSpeed() - ApplySetting is called.");
                    uRet = ApplySetting(-1);
                }
            }

            return uRet;
        }

        private void PrepareFlashPatch()
        {
            // Builds a dark copy of all divisions for a software flash. Every division must be in
            // mode 5; otherwise, or when the remaining cycle is under 100 ms, bPatchFlash is
            // cleared and nothing is built. T1 is wTime_base1 × CtrlVal0 and T2 is wTime_base2 -
            // T1, e.g. 150 × 2 = 300 and 1000 - 300 = 700; the values of the last division are the
            // ones kept. The dark copy uses mode 0x04 with RGB cleared and is packed into
            // patchArr.
            if (lstSData == null || lstSData.Count < 1) return;
            bPatchFlash = true;
            lstPatchFlashData = lstSData.ToList();
            for (int i = 0; i < lstPatchFlashData.Count; i++)
            {
                DataFormat_8295 sdf = lstPatchFlashData[i];
                if (sdf.Mode_Sel != 5)
                {
                    bPatchFlash = false;
                    return;
                }
                iPatchT1 = sdf.wTime_base1 * sdf.CtrlVal0;
                iPatchT2 = sdf.wTime_base2 - iPatchT1;
                if (iPatchT2 < 100)
                {
                    bPatchFlash = false;
                    return;
                }

                sdf.Mode_Sel = 0x04;
                sdf.dwColor = sdf.dwColor & 0xff000000;
                lstPatchFlashData[i] = sdf;
            }


            DataFormat_8295[] dta = lstPatchFlashData.ToArray();
            int len = Marshal.SizeOf(typeof(DataFormat_8295));
            int length = dta.Length * len;
            patchArr = new byte[length];
            IntPtr ptr = Marshal.AllocHGlobal(length);
            for (int i = 0; i < dta.Length; i++)
            {
                Marshal.StructureToPtr(dta[i], ptr + i * len, true);
            }
            Marshal.Copy(ptr, patchArr, 0, length);
            Marshal.FreeHGlobal(ptr);
        }

        private void PrepareFlashPatch2()
        {
            // Reads the pulse timing from division 0 only: on = wTime_base0, off = wTime_base1 -
            // wTime_base0, pause = wTime_base2 - wTime_base1 × CtrlVal0, count = CtrlVal0 and
            // cycle = wTime_base2. For example, 50, 150 and 1000 with CtrlVal0 2 give on 50, off
            // 100, pause 700, two pulses and a 1000 ms cycle.
            if (lstSData == null || lstSData.Count < 1) return;
            DataFormat_8295 sdf = lstSData[0];
            iFlashOnTime = sdf.wTime_base0;
            iFlashOffTime = sdf.wTime_base1 - sdf.wTime_base0;
            iFlashCycleTime = sdf.wTime_base2 - (sdf.wTime_base1 * sdf.CtrlVal0);
            iFlashCount = sdf.CtrlVal0;
            iFlashCycle = sdf.wTime_base2;
            LogFile.wrLog("[msg_458]: iFlashOnTime= " + iFlashOnTime.ToString() + ", iOffTime = " + iFlashOffTime.ToString() + ", iFlashCycleTime = " + iFlashCycleTime.ToString());

        }

        private void GetSceneData(int iDivs, List<Color_Sceenes_class> lstCs)
        {
            // Builds one scene entry. Each step becomes a ScenesData plus a transition from its
            // color to the next step's color, and the last step wraps to the first, so colors A,
            // B, C give A→B, B→C and C→A. The stored uint becomes the ARGB value, so its top byte
            // is the alpha. After queuing, step 0 is shown on the division at once.
            SceneModeData_8295 sm = new SceneModeData_8295();
            sm.m_mcuDivs = iDivs;
            for (int i = 0; i < lstCs.Count; i++)
            {
                Color _cs = Color.FromArgb((int)lstCs[i].Color);
                Color _ct;

                ScenesData tsd = new ScenesData(_cs, (SceneType)lstCs[i].Scenes_type, (UInt16)lstCs[i].Showtime, lstCs[i].Speed, lstCs[i].Bri);
                sm.m_lstSCD.Add(tsd);
                if (i == lstCs.Count - 1)
                {
                    _ct = Color.FromArgb((int)lstCs[0].Color);
                }
                else
                {
                    _ct = Color.FromArgb((int)lstCs[i + 1].Color);
                }


                sm.m_lstTRD.Add(new TransitionData_8295(_cs, _ct, (UInt16)lstCs[i].TransitionsTime));
            }
            lstSCMD.Add(sm);
            SetDivLedMode(iDivs, sm.m_lstSCD[0]);
        }

        private ushort StartTransition(int iTaskIdx, int iDivi, int trIdx)
        {
            // Fades the division toward the end color of transition trIdx. bright_level takes step
            // trIdx's brightness index, which also affects later Flash and Transition settings on
            // other divisions. Mode 0x08 is then set with the transition time passed as wtb_0,
            // keeping the white byte. The time is returned so the caller can wait for it.
            SceneModeData_8295 sm = lstSCMD[iTaskIdx];

            int _iColor;
            UInt16 _wTtime;

            Color _c2 = sm.m_lstTRD[trIdx].cEnd;

            _iColor = _c2.ToArgb();
            _wTtime = sm.m_lstTRD[trIdx].uTrTime;
            bright_level = (byte)sm.m_lstSCD[trIdx].iBrightenss;

            SetDivLedMode(iDivi, (LMode_8295)0x08, (uint)_iColor, _wTtime, -1, true, true);
            return _wTtime;
        }

        private void SceneTasks()
        {
            // Starts one ScenesTask per queued scene with a fresh token, marks playback as running
            // and blocks until all tasks return; it then clears the queue, disposes the token
            // source and sets it to null. Each playback loop runs until cancelled, so this
            // normally ends only through StopSceneTask.
            var tasks = new ConcurrentBag<Task>();
            cts = new CancellationTokenSource();
            for (int tTask = 0; tTask < lstSCMD.Count; tTask++)
            {
                int idx = tTask;
                Task tsk = Task.Factory.StartNew(() => ScenesTask(idx), cts.Token);
                tasks.Add(tsk);
            }
            bSceneRunning = true;
            Task.WaitAll(tasks.ToArray());
            bSceneRunning = false;
            lstSCMD.Clear();
            cts.Dispose();
            cts = null;
        }

        private void ScenesTask(int iTask)
        {
            // Plays one division's steps on a fixed timeline of one-second sleeps. It holds step
            // 0, already shown by GetSceneData, for its sTime and fades toward step 1 for uTrTime
            // + 1 seconds, then loops showing step k, holding it and fading toward step k + 1.
            // With three steps of 5 s and 2 s fades this runs 5 s, then 3 s, then 5 s and 3 s for
            // each step. The token is checked before each second, so a cancel ends the task within
            // about a second.
            int iSecCounter = 0;
            int _iTaskIdx = 1;
            if (iTask >= lstSCMD.Count)
            {
                LogFile.wrLog("[err_84]: index value is out of lstSCMD.", true);
                return;
            }
            SceneModeData_8295 sm = lstSCMD[iTask];
            LogFile.wrLog("<<<<<<<<<< [msg_85]: ScenesTask_" + iTask + " for Divison_" + sm.m_mcuDivs + " started >>>>>>>>>>");
            string strFinished = "<<<<<<<<<< [msg_86]: ScenesTask_" + iTask + " for Divison_" + sm.m_mcuDivs + " finished >>>>>>>>>>";
            iSecCounter = sm.m_lstSCD[0].sTime;

            for (; iSecCounter > 0; iSecCounter--)
            {
                CancellationToken ct = cts.Token;
                if (ct.IsCancellationRequested)
                {
                    LogFile.wrLog("<<<<<<<<<< [msg_87]: ScenesTask_" + iTask + " for Divison_" + sm.m_mcuDivs + " break >>>>>>>>>>");
                    LogFile.wrLog(strFinished);
                    return;
                }
                System.Threading.Thread.Sleep(1000);
            }//end of  for (; iSecCounter > 0; iSecCounter--) 開始 第一個區塊顏色

            iSecCounter = StartTransition(iTask, sm.m_mcuDivs, 0);   //  Transition  第一個區塊切換第二個區塊
            // Even a fade time of 0 waits one second here.
            iSecCounter++;
            for (; iSecCounter > 0; iSecCounter--)
            {
                CancellationToken ct = cts.Token;
                if (ct.IsCancellationRequested)
                {
                    LogFile.wrLog("<<<<<<<<<< [msg_88]: ScenesTask_" + iTask + " for Divison_" + sm.m_mcuDivs + " break >>>>>>>>>>");
                    LogFile.wrLog(strFinished);
                    return;
                }
                System.Threading.Thread.Sleep(1000);
            }


            while (true)
            {
                // The index wraps at Count, so playback after the first pass cycles steps 1 ..
                // Count-1 and 0, showing every step in order.
                if (_iTaskIdx == sm.m_lstSCD.Count)
                {
                    _iTaskIdx = 0;
                }

                // Sets the mode, color, brightness and speed of step _iTaskIdx and triggers only
                // this division.
                SetDivLedMode(sm.m_mcuDivs, sm.m_lstSCD[_iTaskIdx]);  //第二個區塊開始
                iSecCounter = sm.m_lstSCD[_iTaskIdx].sTime;
                for (; iSecCounter > 0; iSecCounter--)
                {
                    CancellationToken ct = cts.Token;
                    if (ct.IsCancellationRequested)
                    {
                        LogFile.wrLog("<<<<<<<<<< [msg_89]: ScenesTask_" + iTask + " for Divison_" + sm.m_mcuDivs + " break >>>>>>>>>>");
                        LogFile.wrLog(strFinished);
                        return;
                    }
                    System.Threading.Thread.Sleep(1000);
                }//end of  for (; iSecCounter > 0; iSecCounter--)

                {
                    // Fades toward the color of step _iTaskIdx + 1, or of step 0 after the last
                    // step, because GetSceneData wraps the transitions.
                    iSecCounter = StartTransition(iTask, sm.m_mcuDivs, _iTaskIdx);   //  Transition  第二個區塊切換第一個區塊
                    iSecCounter++;
                    for (; iSecCounter > 0; iSecCounter--)
                    {
                        CancellationToken ct = cts.Token;
                        if (ct.IsCancellationRequested)
                        {
                            LogFile.wrLog("<<<<<<<<<< [msg_90]: ScenesTask_" + iTask + " for Divison_" + sm.m_mcuDivs + " break >>>>>>>>>>");
                            LogFile.wrLog(strFinished);
                            return;
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                }

                _iTaskIdx++;
            }

        }




        private void PatchFlashTask()
        {
            // Alternates the dark image patchArr and the lit image arr while bPatchFlash stays
            // set, sleeping T1 - 20 and T2 - 20 ms between them; 300 and 700, for example, give
            // 280 and 680 ms. The running flag lets ApplySetting wait for the loop to end after it
            // clears bPatchFlash.
            LogFile.wrLog("<<<<<<<<<<<<<<<<<<<<< [msg_792]: MCU_8295.PatchFlashTask is running. >>>>>>>>>>>>>>>>>>>>>>>");

            bFlashPatchTaskRunning = true;
            while (bPatchFlash)
            {

                Thread.Sleep(iPatchT1 - 20);
                ApplyPatch(patchArr);
                if (!bPatchFlash) break;
                Thread.Sleep(iPatchT2 - 20);
                ApplyPatch(arr);

            }


            bFlashPatchTaskRunning = false;
            LogFile.wrLog("<<<<<<<<<<<<<<<<<<<<< [msg_793]: MCU_8295.PatchFlashTask is terminated. >>>>>>>>>>>>>>>>>>>>>>>");
        }


        private void PatchFlashTask2()
        {
            LogFile.wrLog("<<<<<<<<<<<<<<<<<<<<< [msg_794]: MCU_8295.PatchFlashTask2 is running. >>>>>>>>>>>>>>>>>>>>>>>");
            
            // Pulses the beat GPIO iFlashCount times per cycle using the on and off times, then
            // pauses for iFlashCycleTime, checking bPatchFlash again between steps. The line is
            // driven low on exit, so a stop during an on phase does not leave it high.
            bFlashPatchTaskRunning = true;
            while (bPatchFlash)
            {
                for (int i = 0; i < iFlashCount; i++)
                {
                    InvkSMBCtrl.BeatGpioCtrl(1);
                    Thread.Sleep(iFlashOnTime);
                    if (!bPatchFlash) break;
                    InvkSMBCtrl.BeatGpioCtrl(0);
                    Thread.Sleep(iFlashOffTime);
                }

                if (!bPatchFlash) break;
                Thread.Sleep(iFlashCycleTime);
                if (!bPatchFlash) break;
            }
            InvkSMBCtrl.BeatGpioCtrl(0);
            bFlashPatchTaskRunning = false;
            LogFile.wrLog("<<<<<<<<<<<<<<<<<<<<< [msg_795]: MCU_8295.PatchFlashTask2 is terminated. >>>>>>>>>>>>>>>>>>>>>>>");
        }


        private byte ShrinkColor(byte cVal)
        {
            // Scales a channel to 20 % with truncation but keeps any nonzero input at least 1: 200
            // gives 40, 3 gives 0.6 which becomes 1, and 0 stays 0.
            byte byRev = 0;
            double tmpVal = (double)cVal;
            if (cVal > 0)
            {
                tmpVal = tmpVal * 0.2;
                byRev = (byte)tmpVal;
                if (byRev == 0) byRev = 1;
            }
            return byRev;
        }

        private uint LED_Array_Ctrl_v1(ArrayPattern lPattern, Color fgColor, Color bgColor)
        {
            // Pattern 0 writes only the pattern register 0x35. Any other pattern first writes the
            // foreground to 0x33 and the background to 0x34, each as four bytes in B, G, R, 0
            // order, with a 20 ms pause after each. Color write failures are logged and do not
            // stop the pattern write, whose result is returned.
            uint uRet = ERROR_SUCCESS;
            byte dataSize = 4;
            byte[] tmpFg = new byte[dataSize];      // for selected pattern
            byte[] tmpBg = new byte[dataSize];      // for DB setting

            if ((byte)lPattern != 0)
            {
                tmpFg[3] = 0;
                tmpFg[2] = fgColor.R;
                tmpFg[1] = fgColor.G;
                tmpFg[0] = fgColor.B;

                uRet = InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, 0x33, ref dataSize, tmpFg);
                if (uRet != ERROR_SUCCESS)
                {
                    LogFile.wrLog("[err_914]: LED_Array_Ctrl_v1(), Set array foreground color fail.", true);
                }
                System.Threading.Thread.Sleep(20);

                tmpBg[3] = 0;
                tmpBg[2] = bgColor.R;
                tmpBg[1] = bgColor.G;
                tmpBg[0] = bgColor.B;

                uRet = InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, 0x34, ref dataSize, tmpBg);
                if (uRet != ERROR_SUCCESS)
                {
                    LogFile.wrLog("[err_915]: LED_Array_Ctrl_v1(), Set array background color fail.", true);
                }
                System.Threading.Thread.Sleep(20);
            }

            uRet = InvkSMBCtrl.MCU_Rw(IT2958_slvAddr, 0x35, (byte)lPattern, ref pNull);
            if (uRet != ERROR_SUCCESS)
            {
                LogFile.wrLog("[err_916]: LED_Array_Ctrl_v1(), Set array pattern fail.", true);
            }

            return uRet;
        }

        private uint ApplyPatch(byte[] byteArry)
        {
            // Writes a packed image in 32-byte blocks as ApplySetting does, then triggers with the
            // word mask 0x1ff whatever the bNew flags are. An empty array returns
            // ERROR_INVALID_OPERATION before any write.
            int i;
            uint uRet = ERROR_SUCCESS;
            ushort wRet = 0;
            if (byteArry.Length < 1) return LedLib2.IT8295.MCU_8295.ERROR_INVALID_OPERATION;
            int iRepCount = NumOfDivs / 2;
            byte dataSize = 0;

            for (i = 0; i < iRepCount; i++)
            {
                byte[] tmpArry = new byte[32];
                dataSize = 32;
                try
                {
                    Buffer.BlockCopy(byteArry, i * 32, tmpArry, 0, 32);
                    uRet = InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, RegIndex[i], ref dataSize, tmpArry);
                    if (uRet != ERROR_SUCCESS)
                        LogFile.wrLog("[err_108]: IT8295_Block_RW() fail.", true);
                }
                catch (Exception ex)
                {
                    LogFile.wrLog("[ex743]: " + ex.Message, true);
                    uRet = ERROR_INVALID_OPERATION;
                }
            }
            uRet = InvkSMBCtrl.SMB_Word_RW(IT2958_slvAddr, 0x17, 0, 0x1ff, ref wRet);
            return uRet;
        }

        private int IsValid_Speed(int sp)
        {
            // Out-of-range values become 9, not the nearest bound, so 12 and -3 both give 9.
            // SetLedEffect tests for -1 before calling, so -1 does not reach here from it.
            if (sp < 0 || sp > 9) return 9;
            return sp;
        }

        private int IsValid_Brightness(int bri)
        {
            // Same rule for brightness levels: anything outside 0..9 becomes 9, which is the full
            // LedBrightness value of 100.
            if (bri < 0 || bri > 9) return 9;
            return bri;

        }

        private uint write_to_mcu()
        {
            // Packs and writes every record in 32-byte blocks without triggering, leaving arr
            // holding the image sent; Apply must follow before the divisions change. Block errors
            // are logged, and the result returned is that of the last block.
            uint uRet = LedLib2.IT8295.MCU_8295.ERROR_SUCCESS;
            int i;

            DataFormat_8295[] dta = lstSData.ToArray();
            int len = Marshal.SizeOf(typeof(DataFormat_8295));
            int length = dta.Length * len;
            arr = new byte[length];
            IntPtr ptr = Marshal.AllocHGlobal(length);

            for (i = 0; i < dta.Length; i++)
            {
                Marshal.StructureToPtr(dta[i], ptr + i * len, true);
            }

            Marshal.Copy(ptr, arr, 0, length);
            Marshal.FreeHGlobal(ptr);

            //write to mcu
            int iRepCount = NumOfDivs / 2;
            byte dataSize = 32;

            for (i = 0; i < iRepCount; i++)
            {
                byte[] tmpArry = new byte[32];
                try
                {
                    Buffer.BlockCopy(arr, i * 32, tmpArry, 0, 32);
                    uRet = InvkSMBCtrl.IT8295_Block_RW(IT2958_slvAddr, RegIndex[i], ref dataSize, tmpArry, 0);

                    if (uRet != ERROR_SUCCESS)
                        LogFile.wrLog("[err_198]: IT8295_Block_RW() fail.", true);
                }
                catch (Exception ex)
                {
                    LogFile.wrLog("[ex749]: " + ex.Message, true);
                    uRet = ERROR_INVALID_OPERATION;
                }

            }
            return uRet;
        }

        private void FlasgTimer_Tick(object sender, EventArgs e)
        {

            // Runs on each timer interval on a thread-pool thread and sends one burst of
            // iFlashCount pulses. That thread sleeps for count × (on + off) ms, e.g. 2 × 150 = 300
            // ms in each 1000 ms cycle.
            for (int i = 0; i < iFlashCount; i++)
            {
                InvkSMBCtrl.BeatGpioCtrl(1);
                System.Threading.Thread.Sleep(iFlashOnTime);
                InvkSMBCtrl.BeatGpioCtrl(0);
                System.Threading.Thread.Sleep(iFlashOffTime);
            }
        }

    }//end of MCU_8295


}
