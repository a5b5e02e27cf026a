/*
 * Drives a HID lighting controller on a motherboard. The constructor reads the controller's info
 * report, picks a chip revision, fixes the addressable-strip LED counts and calibration bytes, and
 * loads speed tables from sp.xml into static arrays that every instance shares. SetLedEffect is
 * the main entry: it fills the shared setting_data struct, write_to_mcu marshals it into a 64-byte
 * report, and Apply commits it and restarts any digital-strip threads that Set_Digital_LED_Strip
 * prepared. For the two addressable strips, Init_DLED_Effect builds frames, one update thread per
 * strip writes them into a locked display buffer, and one show thread per strip sends that buffer
 * out in 57-byte chunks every 20 ms. Flash and wave variants run their own background threads, and
 * SetLedEffect aborts them under lockObj3 before it changes anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using Norrano.ULightingEffects.Devices;
using Norrano.ULightingEffects.Drawing;
using Norrano.ULightingEffects.LED_V4;
using Norrano.ULightingEffects.Utilities;
using Microsoft.Win32;
using System.Drawing;


namespace Norrano.ULightingEffects.IT8297
{
    public class MCU_8297
    {
        internal const uint ERROR_SUCCESS           = 0x0;          // Success
        /// <summary>
        /// Serves both as the failure return value and as the uConnected marker that public methods
        /// compare against before they touch the device.
        /// </summary>
        internal const uint ERROR_INVALID_OPERATION = 0x10dd;       // Invalid Operation

        /// <summary>
        /// Base command byte for a division's settings report. write_to_mcu, Run_Random and
        /// ClearIT8297Parameter send 0x20 plus the division number, so division 5 goes out as 0x25.
        /// </summary>
        internal const int GROUP_LED_COUT = 0x20;
        internal const int MAX_OUT_LED = 17;                        //Max LED Count (mode color cycle)

        //彩虹色定義
        private const uint COLOR_RED = 0xFF0000;
        /// <summary>
        /// InitRainbowColorData spells out the same RGB triples as these constants byte by byte
        /// rather than reading the constants.
        /// </summary>
        private const uint COLOR_ORANGE = 0xFF7F00;
        private const uint COLOR_YELLOW = 0xFFFF00;
        private const uint COLOR_GREEN = 0x00FF00;
        private const uint COLOR_BLUE = 0x0000FF;
        private const uint COLOR_INDIGO = 0x4B0082;
        private const uint COLOR_PURPLE = 0x9400D3;

        /// <summary>
        /// Chip revision chosen in ByteArray_To_IT8297_Info from the chip id in the info report. BX
        /// reads a separate strip-1 calibration and sets both LED counts in one report; AX reuses
        /// the strip-0 calibration for strip 1.
        /// </summary>
        private enum ChipVer : int
        {
            AX = 0,
            BX = 1,
        }


        //m_Connected: 0->連線成功, ERROR_INVALID_OPERATION->失敗
        public uint uConnected { get; private set; }

        //0->表示程式初始化或win重開機後第一次設定, 1->表示亮燈後有調過speed與亮度
        public bool bClearParam { get; set; }

        //主機板MCU型號
        public string ProductString { get; private set; }

        //MCU韌體版本
        public uint uFwVer { get; private set; }

        /// <summary>
        /// The vid and pid go into every InvkGHidApi call together with devHandle to address the
        /// device.
        /// </summary>
        private ushort m_vid = 0x048D;                              //V:1165
        private ushort m_pid = 0x8297;                              //P:33431
        private ushort devUp = 0xFF89;                              //UsagePage:65417

        /// <summary>
        /// Report id placed in byte 0 of every outgoing report. Several methods write the literal
        /// 0xCC instead of this field, so the two must stay equal.
        /// </summary>
        private byte m_reportId = 0xCC;                             //204
        /// <summary>
        /// Request and response buffer for the info read. GetMcuInfo puts the 0xCC 0x60 request in
        /// it, and ReadDataFromDevice overwrites it with the info report that
        /// ByteArray_To_IT8297_Info unpacks.
        /// </summary>
        private byte[] info_array = new byte[0x40];                 //獲得MCU info
        /// <summary>
        /// Outgoing report buffer reused by Beat_Enable, Run_Random, CalibrateShowColor,
        /// write_to_mcu and swave_mode1_thread. Each user clears it, sets byte 0 and the command
        /// byte, then copies its payload in from byte 2.
        /// </summary>
        private byte[] setting_buf = new byte[0x40];                //存放要送給MCU的資料

        /// <summary>
        /// Twelve calibration bytes in three 4-byte slots: offset 0 for division 5, offset 4 for
        /// division 6 and offset 8 for division 4. FillCalValue fills them little-endian from the
        /// info report.
        /// </summary>
        private byte[] cal_strip_default = new byte[12];            //修正顏色來源
        /// <summary>
        /// Working copy of cal_strip_default. It starts as a copy once the info report is parsed;
        /// GetCalibrationValue edits it and SetStripPinDefine sends it to the device.
        /// </summary>
        private byte[] cal_strip = new byte[12];

        /// <summary>
        /// HID device index supplied by the caller. -1 means no device, and then the constructor
        /// marks the object disconnected without touching the hardware; every call casts the index
        /// to a byte.
        /// </summary>
        private int devHandle = -1;

        /// <summary>
        /// Last valid speed level, 0..9. Valid_Speed falls back to it for out-of-range input, and
        /// FlashThread reads it once at start to pick its timing row.
        /// </summary>
        private int sp_level = 5;                                   //mid level

        /// <summary>
        /// Set once while the info report is parsed. CopyWaveData checks it to choose which wave
        /// data strip 1 uses.
        /// </summary>
        private MCU_8297.ChipVer chip_ver;

        //相容用, 紀錄mode
        private LMode_8297 CurrentMode_IT8297;

        //呼叫Int8297_info()後得到的MCU Info
        private IT8297_Info it8297_info;

        //對應mode開啟的thread
        private Thread FlashThd;
        /// <summary>
        /// Each strip has a show thread that pushes the display buffer to the device and an update
        /// thread that refills that buffer. Start_DLED_Effect creates the pair and StopFrameThread
        /// aborts them.
        /// </summary>
        private Thread DStrip0_ShowFrameThd;
        private Thread DStrip0_UpdateFrameThd;
        private Thread DStrip1_ShowFrameThd;
        private Thread DStrip1_UpdateFrameThd;
        /// <summary>
        /// Runs swave_mode1_thread, which rewrites setting_data for divisions 0 to 3 in a loop.
        /// SetLedEffect aborts it before editing setting_data itself.
        /// </summary>
        private Thread SWaveMode1Thd;

        //correction color class
        public RGBCalibration Cal_For_DStrip0;
        /// <summary>
        /// Per-strip colour correction passed to myColorObj and to the wave objects. It is filled
        /// from the info report and refreshed from cal_strip by UpdateCorrectionValue.
        /// </summary>
        public RGBCalibration Cal_For_DStrip1;

        //情境參數結構
        private DataFormat_8297 setting_data;

        //取得目前正在執行的專案
        private Assembly _assembly;

        //紀錄LED數量與顏色編碼的情境
        private List<byte[]> lstDLedScene0 = new List<byte[]>();
        /// <summary>
        /// Frame lists built by Init_DLED_Effect, holding one byte array of LED count × 3 bytes per
        /// scenario row. The update threads play the frames in list order and wrap to the first.
        /// </summary>
        private List<byte[]> lstDLedScene1 = new List<byte[]>();

        //要送MCU的DLED情境資料時要鎖的token
        private object lockObj3 = new object();

        //要傳到MCU的data鎖定token
        private object display_buff_token0 = new object();
        /// <summary>
        /// These locks guard strip0_display_buff and strip1_display_buff, so a show thread never
        /// sends a frame that the update thread is halfway through copying.
        /// </summary>
        private object display_buff_token1 = new object();

        //DLED strip控制位元
        private byte strip_ctrl_bit;
        /// <summary>
        /// True until the first Enable_DLedStripCtrl call, which then sets strip_ctrl_bit outright
        /// instead of testing bits. In strip_ctrl_bit, bit 0 is strip 0 and bit 1 is strip 1.
        /// </summary>
        private bool bFirstRun = true;

        //DLED strip顯示buffer
        private byte[] strip0_display_buff;
        /// <summary>
        /// Each display buffer holds one frame at 3 bytes per LED. Init_DLED_Effect reallocates it
        /// for the current LED count.
        /// </summary>
        private byte[] strip1_display_buff;
        /// <summary>
        /// Scratch buffers where CopyWaveData tiles the wave pattern across the strip before it
        /// writes the result into the display buffer.
        /// </summary>
        private byte[] strip0_wave_buff;
        private byte[] strip1_wave_buff;
        /// <summary>
        /// Byte length of one frame, LED count × 3, set by Init_DLED_Effect. access_display_buffer
        /// uses it as the copy length in both directions.
        /// </summary>
        private int STRIP0_MAX_DATA_BYTES;
        private int STRIP1_MAX_DATA_BYTES;

        //情境輸出次數與餘數
        private int out_times;
        /// <summary>
        /// out_times is how many full repeats of a scenario row fit the strip, and led_remainder is
        /// how many LEDs are left over. For example, 32 LEDs with a row of 10 give 3 and 2.
        /// </summary>
        private int led_remainder;
        /// <summary>
        /// times1/iLed1 and times2/iLed2 split a frame into full 57-byte packets plus a final
        /// partial one, for strips 0 and 1.
        /// </summary>
        private int times1;
        private int iLed1;
        private int times2;
        private int iLed2;
        /// <summary>
        /// Number of LEDs one scenario row describes, read from the group_led_count attribute of
        /// the mode's XML node.
        /// </summary>
        private int group_led_count;
        /// <summary>
        /// Direction used by Init_DLED_Effect: 0 keeps a row's LED order and any other value
        /// reverses it. Set_Digital_LED_Strip sets it for both strips alike.
        /// </summary>
        private int iDirection;

        /// <summary>
        /// Division under calibration, set by SetCalibrationDivis. CalibrateShowColor accepts 0..7,
        /// while the calibration byte methods act only on 4, 5 and 6.
        /// </summary>
        private int calibr_divis;
        /// <summary>
        /// Speed levels that SetLedEffect stores for divisions 5 and 6. Init_DLED_Effect passes
        /// them to the wave object when SWave or DWave1 is set up.
        /// </summary>
        private int strip0_speed_lv;
        private int strip1_speed_lv;

        /// <summary>
        /// LED configuration id from the caller. It is compared with fixed ids to choose strip-1
        /// LED counts and which wave data strip 1 uses.
        /// </summary>
        private uint m_LedId;
        /// <summary>
        /// LED counts for strips 0 and 1, taken from get_max_count or forced values. A strip-1
        /// count of 0 makes Init_DLED_Effect refuse strip 1.
        /// </summary>
        private uint STRIP0_MAX_LED_COUNT;
        private uint STRIP1_MAX_LED_COUNT;

        /// <summary>
        /// Set by Init_DLED_Effect for the _Mono modes, so that rainbow digits in the scenario rows
        /// map to the foreground colour.
        /// </summary>
        private bool bColorToMonoc;
        /// <summary>
        /// These flags mark strips whose digital effect is prepared. Apply restarts the strip
        /// threads for each flag that is set, and switching a strip to a non-digital mode clears
        /// its flag.
        /// </summary>
        private bool bSetDigitalMode_0;
        private bool bSetDigitalMode_1;

        /// <summary>
        /// Report length, cast to a byte for every HID write.
        /// </summary>
        private ushort uFeatureLength;
        private UleMBIdentifyNumber MbId2;
        /// <summary>
        /// Directory prefix for sp.xml. It is concatenated directly, so it must end with a path
        /// separator.
        /// </summary>
        private string current_path = "";

        //彩虹色列表
        private List<myColorObj> lstRainbow0 = new List<myColorObj>(7);
        /// <summary>
        /// Seven calibrated colours per strip, built by InitRainbowColorData. Scenario digits 0 to
        /// 6 index them.
        /// </summary>
        private List<myColorObj> lstRainbow1 = new List<myColorObj>(7);

        //wave資料物件
        private WaveObject DStrip0_WavObj = new WaveObject();
        /// <summary>
        /// Wave generators for each strip. CopyWaveData pulls pattern bytes from them, and the
        /// update threads read wStep from them for timing.
        /// </summary>
        private WaveObject DStrip1_WavObj = new WaveObject();

        //Digital strip參數
        private ModeParam paramStrip0;
        /// <summary>
        /// Strip, mode and speed saved by SetDStripParam, so that Apply can restart the strip
        /// threads with the same values.
        /// </summary>
        private ModeParam paramStrip1;

        /// <summary>
        /// Maps brightness level 0..9 to the MaxBrightness byte. Level 6 gives 70, the fallback
        /// used by IsValid_Brightness.
        /// </summary>
        public static byte[] LedBrightness = { 15, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

        /// <summary>
        /// One row per speed level 0..9, giving wTime_base0, 1 and 2 for Pulse mode.
        /// LoadSpeedValFromXml overwrites the rows in order from sp.xml.
        /// </summary>
        public static int[,] PluseTiming =
        {
            {1600,1600,200},{1400,1400,200},{1200,1200,200},{1000,1000,200},{900,900,200},{800,800,200},{700,700,200},{600,600,200},{500,500,200},{400,400,200},
        };

        /// <summary>
        /// Rows per speed level for wTime_base0..2 in Flash mode. FlashThread also reads this
        /// table, treating column 2 minus the on and off times as the pause.
        /// </summary>
        public static int[,] FlashTiming =
        {
            {100, 100, 2400},{100, 100, 2200},{100, 100, 2000},{100, 100, 1800},{100, 100, 1600},{100, 100, 1400},{100, 100, 1200},{100, 100, 1000},{100, 100, 800},{100, 100, 600},
        };

        /// <summary>
        /// DFlash counterpart of FlashTiming with the same row layout. FlashThread reads it for the
        /// single-blink beat mode.
        /// </summary>
        public static int[,] DFlashTiming =
        {
            {100, 100, 2600},{100, 100, 2400},{100, 100, 2200},{100, 100, 2000},{100, 100, 1800},{100, 100, 1600},{100, 100, 1400},{100, 100, 1200},{100, 100, 1000},{100, 100, 800},
        };

        /// <summary>
        /// Two columns per speed level that feed wTime_base0 and wTime_base1 for ColorCycle.
        /// </summary>
        public static int[,] CycleTiming =
        {
            {2400,2200},{1100,900},{1000,800},{900,700},{800,600},{700,500},{600,400},{500,300},{400,200},{300,100},
        };

        //iT8297 Digital mode用變數, 目前速度
        public static int[] WaveTiming = { 300, 250, 205, 165, 130, 100, 75, 55, 40, 30 };                        //Speed level0, 1, 2, 3, 4, 5, 6, 7, 8, 9
        /// <summary>
        /// SetLedEffect's digital cases index these tables with speed_Lv directly, so speed_Lv must
        /// be 0..9 there. The value becomes ModeParam.speed, the update thread's sleep base in
        /// milliseconds.
        /// </summary>
        public static int[] StarSlideTiming = { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };                     //Speed level0, 1, 2, 3, 4, 5, 6, 7, 8, 9
        public static int[] MeteorTiming = { 150, 130, 110, 90, 70, 50, 35, 20, 15, 10 };                         //Speed level0, 1, 2, 3, 4, 5, 6, 7, 8, 9
        public static int[] ShakingTiming = { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };                       //Speed level0, 1, 2, 3, 4, 5, 6, 7, 8, 9
        public static int[] ExplodeTiming = { 1800, 1600, 1400, 1200, 1000, 800, 700, 600, 500, 400 };            //Speed level0, 1, 2, 3, 4, 5, 6, 7, 8, 9
        public static int[] RecoverTiming = { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };                       //Speed level0, 1, 2, 3, 4, 5, 6, 7, 8, 9
        public static int[] DoubleMeteorTiming = { 150, 130, 110, 90, 70, 50, 35, 20, 15, 10 };                   //Speed level0, 1, 2, 3, 4, 5, 6, 7, 8, 9
        public static int[] ColorStackTiming = { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };                    //Speed level0, 1, 2, 3, 4, 5, 6, 7, 8, 9
        public static int[] ColorRainTiming =  { 140, 125, 110, 95, 80, 70, 60, 50, 40, 30 };                    //Speed level0, 1, 2, 3(press Spec0), 4, 5, 6, 7, 8, 9

        //sp.xml是否已載入
        public static bool bSpXmlLoaded2 = false;

        //sp.xml路徑
        private static string spXml2 = "";


        //Constructor
        public MCU_8297(int iHandle, ushort FeatrueLen, uint uLedId, UleMBIdentifyNumber _mbid, string cur_path)
        {
            // The handle and identity values are stored first because GetMcuInfo, through the info
            // parsing, reads m_LedId and MbId2 to choose the LED counts.
            this.devHandle = iHandle;
            this.uFeatureLength = FeatrueLen;
            this.uFwVer = 0;
            this.bClearParam = false;
            this.uConnected = 0;
            this.m_LedId = uLedId;
            this.MbId2 = _mbid;
            this.ProductString = "";
            this.current_path = cur_path;

            // spXml2 is static, so the first instance's path wins for every later instance and for
            // any static LoadSpeedValFromXml call.
            if (spXml2 == "")
            {
                spXml2 = this.current_path + "sp.xml";
            }

            //check event handle must > 0
            if (this.devHandle != -1)
            {
                // Only a read result of exactly 1 keeps uConnected at 0. The speed tables are
                // loaded only for a connected device, and their load result is not checked.
                if (GetMcuInfo() == 1)
                {
                    // _assembly must be set before Init_DLED_Effect runs, because that method
                    // reads the embedded scenario XML from it.
                    this._assembly = Assembly.GetExecutingAssembly();

                    IT8297.MCU_8297.LoadSpeedValFromXml();

                    return;
                }
                else
                {
                    // After a failed info read, every public call that checks uConnected returns
                    // ERROR_INVALID_OPERATION without writing anything.
                    this.uConnected = ERROR_INVALID_OPERATION;
                }
            }
            else
            {
                this.uConnected = ERROR_INVALID_OPERATION;
            }
        }

        /// <summary>
        /// 連線函示, 原部分先拆出來, 當作原參考範例使用
        /// </summary>
        /// <returns>true->成功, false->失敗</returns>
        public bool Connect()
        {

            // Always returns false. The device is reached through the constructor's info read
            // instead.
            return false;
        }

        /// <summary>
        /// 中斷連結
        /// </summary>
        /// <returns>true->成功, false->失敗</returns>
        public bool Disconnect()
        {
            // Calls the HID layer with the fixed vid and pid and index 0, not devHandle. Any
            // positive result counts as disconnected.
            var b = InvkGHidApi.DisconnectDevice(this.m_vid, this.m_pid, 0);

            if (b > 0)
                return true;
            else
                return false;
        }

        //新增, 讀xml並轉成得多的direct value array
        public static uint LoadSpeedValFromXml()
        {
            // Returns 0 on success. A missing file or any exception during parsing returns
            // ERROR_INVALID_OPERATION, and rows written before the exception keep their new
            // values.
            uint uResult = 0;
            int iRow;

            XmlDocument xDocMcu = new XmlDocument();
            
            if (!File.Exists(spXml2))
            {
                LogFile.wrLog("[warr_173]: sp.xml is not found.", true);

                return ERROR_INVALID_OPERATION;
            }

            try
            {
                xDocMcu.Load(spXml2);
                // Each section's sp nodes fill rows from 0 upward. A node whose attributes don't
                // all parse is skipped without using a row. A missing attribute throws
                // NullReferenceException, and more than ten valid nodes throw
                // IndexOutOfRangeException; both are caught below.
                XmlNodeList xnlMcu = xDocMcu.SelectNodes("html/IT8297/Breathing/sp");
                iRow = 0;

                foreach (XmlNode xn in xnlMcu)
                {
                    int i0 = 0, i1 = 0, i2 = 0;

                    string str0 = xn.Attributes["wtBase0"].Value;
                    string str1 = xn.Attributes["wtBase1"].Value;
                    string str2 = xn.Attributes["wtBase2"].Value;

                    bool b0 = int.TryParse(str0, out i0);
                    bool b1 = int.TryParse(str1, out i1);
                    bool b2 = int.TryParse(str2, out i2);

                    if (b0 && b1 && b2)
                    {
                        PluseTiming[iRow, 0] = i0;
                        PluseTiming[iRow, 1] = i1;
                        PluseTiming[iRow, 2] = i2;
                        iRow++;
                    }
                }

                // Flash and DFlash read the same three attributes into their own tables, following
                // the same row rules as the breathing section.
                XmlNodeList xnlMcu1 = xDocMcu.SelectNodes("html/IT8297/Flash/sp");
                iRow = 0;

                foreach (XmlNode xn1 in xnlMcu1)
                {
                    int i0 = 0, i1 = 0, i2 = 0;

                    string str0 = xn1.Attributes["wtBase0"].Value;
                    string str1 = xn1.Attributes["wtBase1"].Value;
                    string str2 = xn1.Attributes["wtBase2"].Value;

                    bool b0 = int.TryParse(str0, out i0);
                    bool b1 = int.TryParse(str1, out i1);
                    bool b2 = int.TryParse(str2, out i2);

                    if (b0 && b1 && b2)
                    {
                        FlashTiming[iRow, 0] = i0;
                        FlashTiming[iRow, 1] = i1;
                        FlashTiming[iRow, 2] = i2;
                        iRow++;
                    }
                }

                XmlNodeList xnlMcu2 = xDocMcu.SelectNodes("html/IT8297/DFlash/sp");
                iRow = 0;

                foreach (XmlNode xn2 in xnlMcu2)
                {
                    int i0 = 0, i1 = 0, i2 = 0;

                    string str0 = xn2.Attributes["wtBase0"].Value;
                    string str1 = xn2.Attributes["wtBase1"].Value;
                    string str2 = xn2.Attributes["wtBase2"].Value;

                    bool b0 = int.TryParse(str0, out i0);
                    bool b1 = int.TryParse(str1, out i1);
                    bool b2 = int.TryParse(str2, out i2);

                    if (b0 && b1 && b2)
                    {
                        DFlashTiming[iRow, 0] = i0;
                        DFlashTiming[iRow, 1] = i1;
                        DFlashTiming[iRow, 2] = i2;
                        iRow++;
                    }
                }

                // Cycle rows read only wtBase0 and wtBase1, matching CycleTiming's two columns; a
                // row needs both to parse.
                XmlNodeList xnlMcu3 = xDocMcu.SelectNodes("html/IT8297/Cycle/sp");
                iRow = 0;

                foreach (XmlNode xn3 in xnlMcu3)
                {
                    int i0 = 0, i1 = 0;

                    string str0 = xn3.Attributes["wtBase0"].Value;
                    string str1 = xn3.Attributes["wtBase1"].Value;

                    bool b0 = int.TryParse(str0, out i0);
                    bool b1 = int.TryParse(str1, out i1);

                    if (b0 && b1)
                    {
                        CycleTiming[iRow, 0] = i0;
                        CycleTiming[iRow, 1] = i1;
                        iRow++;
                    }
                }


                // The remaining sections are one-column tables that read only wtBase0. A node that
                // doesn't parse is skipped without advancing the row.
                XmlNodeList xnlMcu4 = xDocMcu.SelectNodes("html/IT8297/Wave/sp");
                iRow = 0;

                foreach (XmlNode xn4 in xnlMcu4)
                {
                    int i0 = 0;

                    var str0 = xn4.Attributes["wtBase0"].Value;

                    var b0 = int.TryParse(str0, out i0);

                    if (b0)
                    {
                        WaveTiming[iRow] = i0;
                        iRow++;
                    }
                }

                XmlNodeList xnlMcu5 = xDocMcu.SelectNodes("html/IT8297/StarSlide/sp");
                iRow = 0;

                foreach (XmlNode xn5 in xnlMcu5)
                {
                    int i0 = 0;

                    string str0 = xn5.Attributes["wtBase0"].Value;

                    bool b0 = int.TryParse(str0, out i0);

                    if (b0)
                    {
                        StarSlideTiming[iRow] = i0;
                        iRow++;
                    }
                }

                XmlNodeList xnlMcu6 = xDocMcu.SelectNodes("html/IT8297/Meteor/sp");
                iRow = 0;

                foreach (XmlNode xn6 in xnlMcu6)
                {
                    int i0 = 0;

                    string str0 = xn6.Attributes["wtBase0"].Value;

                    bool b0 = int.TryParse(str0, out i0);

                    if (b0)
                    {
                        MeteorTiming[iRow] = i0;
                        iRow++;
                    }
                }

                XmlNodeList xnlMcu7 = xDocMcu.SelectNodes("html/IT8297/Shaking/sp");
                iRow = 0;

                foreach (XmlNode xn7 in xnlMcu7)
                {
                    int i0 = 0;

                    string str0 = xn7.Attributes["wtBase0"].Value;

                    bool b0 = int.TryParse(str0, out i0);

                    if (b0)
                    {
                        ShakingTiming[iRow] = i0;
                        iRow++;
                    }
                }

                XmlNodeList xnlMcu8 = xDocMcu.SelectNodes("html/IT8297/Explode/sp");
                iRow = 0;

                foreach (XmlNode xn8 in xnlMcu8)
                {
                    int i0 = 0;

                    string str0 = xn8.Attributes["wtBase0"].Value;

                    bool b0 = int.TryParse(str0, out i0);

                    if (b0)
                    {
                        ExplodeTiming[iRow] = i0;
                        iRow++;
                    }
                }

                XmlNodeList xnlMcu9 = xDocMcu.SelectNodes("html/IT8297/Recover/sp");
                iRow = 0;

                foreach (XmlNode xn9 in xnlMcu9)
                {
                    int i0 = 0;

                    string str0 = xn9.Attributes["wtBase0"].Value;

                    bool b0 = int.TryParse(str0, out i0);

                    if (b0)
                    {
                        RecoverTiming[iRow] = i0;
                        iRow++;
                    }
                }

                XmlNodeList xnlMcu10 = xDocMcu.SelectNodes("html/IT8297/DoubleMeteor/sp");
                iRow = 0;

                foreach (XmlNode xn10 in xnlMcu10)
                {
                    int i0 = 0;

                    string str0 = xn10.Attributes["wtBase0"].Value;

                    bool b0 = int.TryParse(str0, out i0);

                    if (b0)
                    {
                        DoubleMeteorTiming[iRow] = i0;
                        iRow++;
                    }
                }

                XmlNodeList xnlMcu11 = xDocMcu.SelectNodes("html/IT8297/ColorStack/sp");
                iRow = 0;

                foreach (XmlNode xn11 in xnlMcu11)
                {
                    int i0 = 0;

                    string str0 = xn11.Attributes["wtBase0"].Value;

                    bool b0 = int.TryParse(str0, out i0);

                    if (b0)
                    {
                        ColorStackTiming[iRow] = i0;
                        iRow++;
                    }
                }

                XmlNodeList xnlMcu12 = xDocMcu.SelectNodes("html/IT8297/ColorRain/sp");
                iRow = 0;

                foreach (XmlNode xn12 in xnlMcu12)
                {
                    int i0 = 0;

                    string str0 = xn12.Attributes["wtBase0"].Value;

                    bool b0 = int.TryParse(str0, out i0);

                    if (b0)
                    {
                        ColorRainTiming[iRow] = i0;
                        iRow++;
                    }
                }

                // Set only when every section parsed without an exception. A failed load leaves
                // the flag as it was.
                IT8297.MCU_8297.bSpXmlLoaded2 = true;
            }
            catch (Exception ex2)
            {
                // The exception is logged and turned into the error result; the static tables keep
                // whatever was written before it.
                LogFile.wrLog("[ex527]: LoadSpeedVal(), " + ex2.Message, true);

                uResult = ERROR_INVALID_OPERATION;
            }

            return uResult;
        }

        //型號on/off control
        public uint TurnOffLed(int iDivis = -1)
        {
            // Writes black Static at brightness level 9. With the default -1, every division is
            // written and applied at once; for a specific division the report is only written, and
            // the caller must call Apply.
            bool bApplyNow = true;

            if (uConnected == ERROR_INVALID_OPERATION)
                return uConnected;

            if (iDivis != -1)
                bApplyNow = false;

            return SetLedEffect(LMode_8297.Static, 0, 0, 9, iDivis, bApplyNow);
        }

        //設定LED情境(新增Divisions=-1)
        public uint SetLedEffect(LMode_8297 mode, int iColor, int speed_Lv, int Brightness_Lv, int Divisions = -1, bool bApplyNow = false)
        {
            // Returns 0 on success or ERROR_INVALID_OPERATION; an unknown mode returns the error
            // without writing. Divisions -1 targets all zones, 5 and 6 are the two digital strips,
            // and without bApplyNow the caller must call Apply later.
            uint res = 0;
            int iLedCount = 0;

            // Digital modes act on Strip_0 unless Divisions is 6; any other division leaves this
            // default in place.
            var strip = LED_Strip.Strip_0;

            if (uConnected == ERROR_INVALID_OPERATION)
                return ERROR_INVALID_OPERATION;

            // lockObj3 serialises SetLedEffect calls, so one call's thread teardown, setting_data
            // edits and report writes are not interleaved with another call on a different thread.
            lock (this.lockObj3)
            {
                // Abort the flash and wave-mode threads first. Both drive the device on their own:
                // FlashThread through the beat GPIO and swave_mode1_thread by rewriting
                // setting_data.
                if (FlashThd != null)
                {
                    if (FlashThd.IsAlive)
                        FlashThd.Abort();

                    FlashThd = null;
                }

                if (SWaveMode1Thd != null)
                {
                    if (SWaveMode1Thd.IsAlive)
                    {
                        SWaveMode1Thd.Abort();
                        SWaveMode1Thd = null;
                    }
                }

                //break breathing mode if it breathing
                Beat_Enable(false);

                // Writing all divisions turns off both digital strips and clears their flags, so
                // Apply won't restart their threads. For division 5 or 6 with a non-digital mode,
                // that strip's flag and control bit are cleared and StopFrameThread aborts the
                // frame threads of both strips; a later Apply restarts the other strip if its flag
                // is still set.
                if (Divisions == -1)
                {
                    //從mode digital轉to static/breath etc.
                    Enable_DLedStripCtrl(2, false);

                    this.bSetDigitalMode_0 = false;
                    this.bSetDigitalMode_1 = false;
                }
                else
                {
                    // Modes in the enum range SWave to DWave1 skip this teardown, because
                    // Set_Digital_LED_Strip enables the strip and replaces its threads itself.
                    if ((mode >= LMode_8297.SWave) && (mode <= LMode_8297.DWave1))
                    {
                    }
                    else
                    {
                        switch (Divisions)
                        {
                            case 5:
                                this.bSetDigitalMode_0 = false;
                                this.StopFrameThread(1);
                                Enable_DLedStripCtrl(0, false);
                                break;
                            case 6:
                                this.bSetDigitalMode_1 = false;
                                this.StopFrameThread(2);
                                Enable_DLedStripCtrl(1, false);
                                break;
                        }
                    }
                }

                // The speed level is remembered per strip. Init_DLED_Effect passes it to the wave
                // object for SWave and DWave1.
                switch (Divisions)
                {
                    case 5:
                        strip = LED_Strip.Strip_0;
                        strip0_speed_lv = speed_Lv;
                        break;
                    case 6:
                        strip = LED_Strip.Strip_1;
                        strip1_speed_lv = speed_Lv;
                        break;
                    default:
                        break;
                }

                // Zone_Sel0 is a one-hot mask of the division; for example, division 5 gives 2^5 =
                // 32 (0x20). -1 selects the low eight bits, 0xFF.
                if (Divisions == -1)
                    setting_data.Zone_Sel0 = 0x0000FF;
                else
                    setting_data.Zone_Sel0 = (uint)Math.Pow(2, Divisions);

                //speed 值校正
                this.sp_level = Valid_Speed(speed_Lv);

                // Each mode fills its own fields of setting_data and then jumps to the Beat case,
                // which sets the colour, writes the report and optionally applies. Fields a mode
                // does not touch keep their values from earlier calls.
                switch (mode)
                {
                    // Static writes and applies directly instead of going through Beat. The colour
                    // is masked to 24 bits, so any alpha byte in iColor is dropped.
                    case LMode_8297.Static:
                        setting_data.Mode_Sel = (byte)mode;
                        setting_data.wTime_base0 = 0;

                        //0xE1 - 控制色彩輸出, 若為-1則跳過
                        if (iColor != -1)
                            this.setting_data.dwColor0 = (uint)(iColor & 0x00FFFFFF);

                        //判斷亮度
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            this.setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }

                        //呼叫write_to_mcu, apply now
                        res = write_to_mcu(Divisions);

                        // Apply mask: 255 for all divisions, otherwise the division's single bit,
                        // for example 64 for division 6.
                        if (bApplyNow)
                        {
                            if (Divisions == -1)
                                iLedCount = 255;
                            else
                                iLedCount = (int)Math.Pow(2, (double)Divisions);

                            res = this.Apply(iLedCount);
                        }

                        break;

                    // Pulse takes its three time bases from the speed row and sets MaxBrightness
                    // to a fixed 90, whatever Brightness_Lv is.
                    case LMode_8297.Pulse:
                        setting_data.Mode_Sel = (byte)mode;
                        setting_data.wTime_base0 = (ushort)PluseTiming[this.sp_level, 0];
                        setting_data.wTime_base1 = (ushort)PluseTiming[this.sp_level, 1];
                        setting_data.wTime_base2 = (ushort)PluseTiming[this.sp_level, 2];
                        setting_data.MaxBrightness = 90;
                        setting_data.CtrlVal0 = 0;
                        setting_data.CtrlVal1 = 1;

                        //change to beat case
                        goto case LMode_8297.Beat;

                    // Flash validates the speed again and sets CtrlOem0 to 1. DFlash below uses
                    // its own table and sets CtrlOem0 to 2.
                    case LMode_8297.Flash:
                        setting_data.Mode_Sel = (byte)mode;
                        this.sp_level = Valid_Speed(speed_Lv);
                        setting_data.wTime_base0 = (ushort)FlashTiming[this.sp_level, 0];
                        setting_data.wTime_base1 = (ushort)FlashTiming[this.sp_level, 1];
                        setting_data.wTime_base2 = (ushort)FlashTiming[this.sp_level, 2];
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.CtrlVal0 = 0;
                        setting_data.CtrlVal1 = 1;
                        setting_data.CtrlOem0 = 1;                                          //S1

                        //change to beat case
                        goto case LMode_8297.Beat;

                    // DFlash sends mode byte 0x03 rather than its own enum value, with timings
                    // from DFlashTiming.
                    case LMode_8297.DFlash:
                        setting_data.Mode_Sel = 0x03;                                       //direct
                        setting_data.wTime_base0 = (ushort)DFlashTiming[this.sp_level, 0];
                        setting_data.wTime_base1 = (ushort)DFlashTiming[this.sp_level, 1];
                        setting_data.wTime_base2 = (ushort)DFlashTiming[this.sp_level, 2];
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.CtrlVal0 = 0;
                        setting_data.CtrlVal1 = 1;
                        setting_data.CtrlOem0 = 2;

                        //change to beat case
                        goto case LMode_8297.Beat;

                    // The beat-mode flash variants leave Mode_Sel as it was and blink through the
                    // beat GPIO. Beat_Enable(true) hands the pin over, FlashThread toggles it, and
                    // the next SetLedEffect aborts the thread and disables the beat again.
                    case LMode_8297.FlashUseBeatMode:
                    case LMode_8297.DFlashUseBeatMode:
                        //判斷亮度
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }

                        //enable gpio
                        Beat_Enable(true);

                        //0xE2 //沒有mode_sel要補開啟flash thread
                        FlashThd = new Thread(new ParameterizedThreadStart(FlashThread));
                        FlashThd.IsBackground = true;
                        FlashThd.Start(mode);

                        //change to beat case
                        goto case LMode_8297.Beat;

                    // ColorCycle takes its timing from CycleTiming's two columns and sets CtrlVal0
                    // to 7.
                    case LMode_8297.ColorCycle:
                        setting_data.Mode_Sel = (byte)mode;
                        setting_data.wTime_base0 = (ushort)CycleTiming[this.sp_level, 0];
                        setting_data.wTime_base1 = (ushort)CycleTiming[this.sp_level, 1];
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.CtrlVal0 = 7;

                        //change to beat case
                        goto case LMode_8297.Beat;

                    // Transition sends mode byte 1 with a fixed 800 time base and keeps every
                    // other field as it was.
                    case LMode_8297.Transition:
                        setting_data.Mode_Sel = 1;
                        setting_data.wTime_base0 = 800;
                        //change to beat case
                        goto case LMode_8297.Beat;

                    // Random uses a fixed 100 time base whatever the speed. CtrlVal0 ends up as 5,
                    // because the second assignment wins.
                    case LMode_8297.Random:
                        setting_data.Mode_Sel = (byte)mode;
                        setting_data.wTime_base0 = 100;
                        setting_data.CtrlVal0 = 1;
                        setting_data.CtrlVal0 = 5;
                        //判斷亮度
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }

                        //change to beat case
                        goto case LMode_8297.Beat;

                    // The analog wave modes clear both zone masks and both colours and use fixed
                    // time bases. The Zone_Sel0 computed above is therefore overridden, and
                    // speed_Lv has no effect.
                    case LMode_8297.Wava1:
                        setting_data.Zone_Sel1 = setting_data.Zone_Sel0 = 0x00;
                        setting_data.Mode_Sel = (byte)mode;
                        //判斷亮度
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.MinBrightness = 0;
                        setting_data.dwColor1 = setting_data.dwColor0 = 0;
                        setting_data.wTime_base0 = 1200;
                        setting_data.wTime_base1 = 100;
                        setting_data.wTime_base2 = 360;
                        setting_data.wTime_base3 = 1200;
                        setting_data.CtrlVal0 = setting_data.CtrlVal1 = 0;
                        setting_data.CtrlOem0 = setting_data.CtrlOem1 = 0;

                        //change to beat case
                        goto case LMode_8297.Beat;

                    // Wave2 and Wave4 share the same settings: a 200 time base and CtrlVal0 = 7.
                    case LMode_8297.Wave2:
                    case LMode_8297.Wave4:
                        setting_data.Zone_Sel1 = setting_data.Zone_Sel0 = 0x00;
                        setting_data.Mode_Sel = (byte)mode;
                        //判斷亮度
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.MinBrightness = 0;
                        setting_data.dwColor1 = setting_data.dwColor0 = 0;
                        setting_data.wTime_base0 = 200;
                        setting_data.wTime_base1 = 0;
                        setting_data.wTime_base2 = 0;
                        setting_data.wTime_base3 = 0;
                        setting_data.CtrlVal0 = 7;
                        setting_data.CtrlVal1 = 0;
                        setting_data.CtrlOem0 = setting_data.CtrlOem1 = 0;
                        
                        //change to beat case
                        goto case LMode_8297.Beat;

                    // Wave3 uses its own fixed time bases of 840, 20, 200 and 840, with all
                    // control values zero.
                    case LMode_8297.Wave3:
                        setting_data.Zone_Sel1 = setting_data.Zone_Sel0 = 0x00;
                        setting_data.Mode_Sel = (byte)mode;
                        //判斷亮度
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.MinBrightness = 0;
                        setting_data.dwColor1 = setting_data.dwColor0 = 0;
                        setting_data.wTime_base0 = 840;
                        setting_data.wTime_base1 = 20;
                        setting_data.wTime_base2 = 200;
                        setting_data.wTime_base3 = 840;
                        setting_data.CtrlVal0 = setting_data.CtrlVal1 = 0;
                        setting_data.CtrlOem0 = setting_data.CtrlOem1 = 0;

                        //change to beat case
                        goto case LMode_8297.Beat;

                    // Wave5 and Wave6 send mode bytes 9 and 10 directly instead of their enum
                    // values. They differ only in wTime_base0, 100 against 200.
                    case LMode_8297.Wave5:
                        setting_data.Zone_Sel1 = setting_data.Zone_Sel0 = 0x00;
                        setting_data.Mode_Sel = (byte)9;
                        //判斷亮度
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.MinBrightness = 0;
                        setting_data.dwColor1 = setting_data.dwColor0 = 0;
                        setting_data.wTime_base0 = 100;
                        setting_data.wTime_base1 = 30;
                        setting_data.wTime_base2 = 0;
                        setting_data.wTime_base3 = 0;
                        setting_data.CtrlVal0 = 0;
                        setting_data.CtrlVal1 = 0;
                        setting_data.CtrlOem0 = setting_data.CtrlOem1 = 0;

                        //change to beat case
                        goto case LMode_8297.Beat;

                    case LMode_8297.Wave6:
                        setting_data.Zone_Sel1 = setting_data.Zone_Sel0 = 0x00;
                        setting_data.Mode_Sel = (byte)10;
                        //判斷亮度
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.MinBrightness = 0;
                        setting_data.dwColor1 = setting_data.dwColor0 = 0;
                        setting_data.wTime_base0 = 200;
                        setting_data.wTime_base1 = 30;
                        setting_data.wTime_base2 = 0;
                        setting_data.wTime_base3 = 0;
                        setting_data.CtrlVal0 = 0;
                        setting_data.CtrlVal1 = 0;
                        setting_data.CtrlOem0 = setting_data.CtrlOem1 = 0;

                        //change to beat case
                        goto case LMode_8297.Beat;

                    //diiital wave mode (scenario only)
                    case LMode_8297.SWave:
                        // Digital cases prepare the strip's frames and thread parameters through
                        // Set_Digital_LED_Strip; the threads themselves start in Apply. SWave uses
                        // black colours because the wave object produces the pattern.
                        Set_Digital_LED_Strip(strip, mode, Color.Black, Color.Black, Brightness_Lv, WaveTiming[speed_Lv], 0);

                        //change to beat case
                        goto case LMode_8297.Beat;

                    case LMode_8297.StarSlide:
                        // UIntToColor keeps iColor's top byte as alpha, but Set_Digital_LED_Strip
                        // builds its colours from R, G and B only. An iColor of -1 becomes
                        // 0xFFFFFFFF, which is white.
                        Set_Digital_LED_Strip(strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, StarSlideTiming[speed_Lv], 0);

                        //change to beat case
                        goto case LMode_8297.Beat;

                    case LMode_8297.SMeteor:
                        Set_Digital_LED_Strip(strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, MeteorTiming[speed_Lv], 0);

                        //change to beat case
                        goto case LMode_8297.Beat;

                    case LMode_8297.Shaking:
                        Set_Digital_LED_Strip(strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, ShakingTiming[speed_Lv], 0);

                        //change to beat case
                        goto case LMode_8297.Beat;

                    case LMode_8297.Recover:
                        Set_Digital_LED_Strip(strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, RecoverTiming[speed_Lv], 0);

                        //change to beat case
                        goto case LMode_8297.Beat;

                    case LMode_8297.DoubleMeteor:
                        Set_Digital_LED_Strip(strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, DoubleMeteorTiming[speed_Lv], 0);

                        //change to beat case
                        goto case LMode_8297.Beat;

                    case LMode_8297.ColorStack:
                        Set_Digital_LED_Strip(strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, ColorStackTiming[speed_Lv], 0);

                        //change to beat case
                        goto case LMode_8297.Beat;

                    // The _Mono variants share the colour and timing of their base mode.
                    // Init_DLED_Effect turns their rainbow slots into the foreground colour.
                    case LMode_8297.ColorStack_Mono:
                        Set_Digital_LED_Strip(strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, ColorStackTiming[speed_Lv], 0);

                        //change to beat case
                        goto case LMode_8297.Beat;

                    case LMode_8297.ColorRain:
                        Set_Digital_LED_Strip(strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, ColorRainTiming[speed_Lv], 0);

                        //change to beat case
                        goto case LMode_8297.Beat;

                    case LMode_8297.ColorRain_Mono:
                        Set_Digital_LED_Strip(strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, ColorRainTiming[speed_Lv], 0);

                        //change to beat case
                        goto case LMode_8297.Beat;

                    // Init_DLED_Effect accepts DWave1 only for strip 1. The result of
                    // Set_Digital_LED_Strip is discarded in these cases, and the method returns
                    // the result of write_to_mcu and Apply instead.
                    case LMode_8297.DWave1:
                        Set_Digital_LED_Strip(strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, WaveTiming[speed_Lv], 0);

                        //change to beat case
                        goto case LMode_8297.Beat;

                    // Common tail for every mode except Static. A colour of -1 keeps the previous
                    // dwColor0. write_to_mcu(-1) uses division 0's command byte, 0x20, and the
                    // zone mask selects the zones.
                    case LMode_8297.Beat:
                        //0xE1 - 控制色彩輸出, 若為-1則跳過
                        if (iColor != -1)
                            this.setting_data.dwColor0 = (uint)(iColor & 0x00FFFFFF);

                        //呼叫write_to_mcu, apply now
                        res = write_to_mcu(Divisions);

                        // Wava1 and Wave2 on all divisions apply with mask 1 instead of 255; every
                        // other case computes the mask as the Static branch does.
                        if (bApplyNow)
                        {
                            if (Divisions == -1)
                            {
                                if (mode == LMode_8297.Wava1 || mode == LMode_8297.Wave2)
                                    iLedCount = 1;
                                else
                                    iLedCount = 255;
                            }
                            else
                                iLedCount = (int)Math.Pow(2, (double)Divisions);

                            res = this.Apply(iLedCount);
                        }

                        break;

                    default:
                        res = ERROR_INVALID_OPERATION;
                        break;
                }
            }

            return res;
        }

        //設定brightness
        public uint SetBrightness(int _Lv)
        {   
            // Unlike SetLedEffect, out-of-range levels are rejected here rather than replaced.
            // Level 3 writes 40 to MaxBrightness; the report goes to division 0, and Apply(-1)
            // sends mask 0xFF.
            if (uConnected == ERROR_INVALID_OPERATION)
                return ERROR_INVALID_OPERATION;

            if (_Lv < 0 || _Lv > 9)
                return ERROR_INVALID_OPERATION;

            this.setting_data.MaxBrightness = LedBrightness[_Lv];
            this.write_to_mcu();

            return this.Apply(-1);
        }
        
        //設定speed
        public uint SetSpeed(int _Lv)
        {
            // Only Pulse speed can change here. The mode is read back from the last Mode_Sel byte,
            // and any other mode returns ERROR_INVALID_OPERATION without writing, though sp_level
            // has already been updated.
            if (uConnected == ERROR_INVALID_OPERATION)
                return ERROR_INVALID_OPERATION;

            this.sp_level = Valid_Speed(_Lv);
            LMode_8297 mode = (LMode_8297)(this.setting_data.Mode_Sel);

            //check mode
            if (mode == LMode_8297.Pulse)
            {
                this.setting_data.wTime_base0 = (ushort)PluseTiming[this.sp_level, 0];
                this.setting_data.wTime_base1 = (ushort)PluseTiming[this.sp_level, 1];
                this.setting_data.wTime_base2 = (ushort)PluseTiming[this.sp_level, 2];
            }
            else
                return ERROR_INVALID_OPERATION;

            this.write_to_mcu();

            return Apply(-1);
        }

        //設定 Breath mode MCU pin
        public uint Beat_Enable(bool bEnable)
        {
            // Sends command 0x31 with byte 2 set to 1 or 0. It clears the shared setting_buf
            // first, so any payload prepared there is lost.
            uint uResult = 0;

            if (uConnected == ERROR_INVALID_OPERATION)
                return ERROR_INVALID_OPERATION;

            Array.Clear(this.setting_buf, 0, this.setting_buf.Length);
            this.setting_buf[0] = 0xCC;
            this.setting_buf[1] = 0x31;

            if (bEnable)
                this.setting_buf[2] = 0x01;
            else
                this.setting_buf[2] = 0x00;

            if (InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, this.setting_buf, (byte)this.uFeatureLength) != 1)
                uResult = ERROR_INVALID_OPERATION;

            return uResult;
        }
        //MCU讀取setting data
        public uint Apply(int iApplyBit)
        {
            // Sends command 0x28 with byte 2 as a division bit mask, for example 0x60 for
            // divisions 5 and 6; -1 becomes 0xFF.
            byte[] buf = new byte[0x40];

            if (uConnected == ERROR_INVALID_OPERATION)
                return ERROR_INVALID_OPERATION;

            buf[0] = this.m_reportId;   //0xCC
            buf[1] = 0x28;

            //若為-1(0xff), 代表無更動通道
            if (iApplyBit == -1)
                buf[2] = 0xFF;
            else
                buf[2] = (byte)iApplyBit;

            var r = InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, buf, (byte)uFeatureLength);

            // Flagged digital strips are restarted after every Apply, whatever the mask, using the
            // parameters saved by SetDStripParam. Running strip threads are replaced by fresh ones
            // that start again at the first frame.
            if (bSetDigitalMode_0)
                Start_DLED_Effect(paramStrip0.ledstrip, paramStrip0.mode, paramStrip0.speed);

            if (bSetDigitalMode_1)
                Start_DLED_Effect(paramStrip1.ledstrip, paramStrip1.mode, paramStrip1.speed);

            // bClearParam is reset to false on every Apply, whether or not the write succeeds.
            if (bClearParam)
                bClearParam = false;

            // The result reflects only the HID write. Starting the strip threads does not affect
            // it.
            if (r == 0)
                return ERROR_INVALID_OPERATION;
            else
                return ERROR_SUCCESS;
        }

        //chip init (random)
        public void InitRandom()
        {
            // Resets every division to black Static and applies it at once.
            this.TurnOffLed();
        }

        //設定亂數模式
        public uint Run_Random(int iDivs, Color _c)
        {
            // Lights one division, 0..7, with _c for 400 ms. Each division gets its own report,
            // black except iDivs, then Apply; after the pause, iDivs is blanked and applied again.
            // The digital strips are switched off first so their threads don't overwrite the
            // result.
            uint uResult = 0;

            DataFormat_8297 tmpSetData = new DataFormat_8297();

            // The struct is marshalled to bytes through one block of unmanaged memory, reused for
            // every division and freed at the end.
            int structLen = Marshal.SizeOf(typeof(DataFormat_8297));
            byte[] structByte = new byte[structLen];
            IntPtr structPtr = Marshal.AllocHGlobal(structLen);

            //check parameter
            if (uConnected == ERROR_INVALID_OPERATION)
                return ERROR_INVALID_OPERATION;
            else if (iDivs < 0 || iDivs > 7)
                return ERROR_INVALID_OPERATION;

            Enable_DLedStripCtrl(2, false);
            this.bSetDigitalMode_0 = false;
            this.bSetDigitalMode_1 = false;

            //turn off all LEDs
            for (int i = 0; i < 8; i++)
            {
                tmpSetData.Zone_Sel0 = (uint)Math.Pow(2, i);
                tmpSetData.Mode_Sel = 1;                                //color change
                tmpSetData.MaxBrightness = 100;

                if (i == iDivs)
                    tmpSetData.dwColor0 = (uint)_c.ToArgb();
                else
                    tmpSetData.dwColor0 = 0;

                Marshal.StructureToPtr(tmpSetData, structPtr, true);
                Marshal.Copy(structPtr, structByte, 0, structLen);

                Array.Clear(this.setting_buf, 0, this.setting_buf.Length);
                this.setting_buf[0] = 0xCC;
                // Command 0x20 + i addresses division i, and each report carries the marshalled
                // struct from byte 2.
                this.setting_buf[1] = (byte)(GROUP_LED_COUT + i);
                Array.Copy(structByte, 0, this.setting_buf, 2, structByte.Length);
                InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, this.setting_buf, (byte)this.uFeatureLength);
            }

            Apply(-1);

            // Blocks the caller for 400 ms while the chosen division shows the colour.
            Thread.Sleep(400);

            tmpSetData.Zone_Sel0 = (uint)Math.Pow(2, iDivs);
            tmpSetData.dwColor0 = 0;

            Marshal.StructureToPtr(tmpSetData, structPtr, true);
            Marshal.Copy(structPtr, structByte, 0, structLen);

            Array.Clear(this.setting_buf, 0, this.setting_buf.Length);
            this.setting_buf[0] = 0xCC;
            this.setting_buf[1] = (byte)(GROUP_LED_COUT + iDivs);
            Array.Copy(structByte, 0, this.setting_buf, 2, structByte.Length);
            InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, this.setting_buf, (byte)this.uFeatureLength);

            Apply(-1);

            Marshal.FreeHGlobal(structPtr);

            // uResult is never changed after the checks, so write failures are not reported to the
            // caller.
            return uResult;
        }

        //修正用函示
        public uint CalibrateShowColor(Color _c)
        {
            // Shows _c at full brightness on the division chosen by SetCalibrationDivis and black
            // on the others, then applies. The returned result reflects only the last of the eight
            // writes.
            DataFormat_8297 tmpSetData = new DataFormat_8297();

            int structLen = Marshal.SizeOf(typeof(DataFormat_8297));
            byte[] structByte = new byte[structLen];
            IntPtr structPtr = Marshal.AllocHGlobal(structLen);

            int iResult = 0;

            //check parameter
            if (uConnected == ERROR_INVALID_OPERATION)
                return ERROR_INVALID_OPERATION;
            else if (calibr_divis < 0 || calibr_divis > 7)
                return ERROR_INVALID_OPERATION;

            Enable_DLedStripCtrl(2, false);
            this.bSetDigitalMode_0 = false;
            this.bSetDigitalMode_1 = false;

            //turn off all LEDs
            for (int i = 0; i < 8; i++)
            {
                tmpSetData.Zone_Sel0 = (uint)Math.Pow(2, i);
                tmpSetData.Mode_Sel = 1;                                //color change
                tmpSetData.MaxBrightness = 100;

                if (i == calibr_divis)
                    tmpSetData.dwColor0 = (uint)_c.ToArgb();
                else
                    tmpSetData.dwColor0 = 0;

                Marshal.StructureToPtr(tmpSetData, structPtr, true);
                Marshal.Copy(structPtr, structByte, 0, structLen);

                Array.Clear(this.setting_buf, 0, this.setting_buf.Length);
                this.setting_buf[0] = 0xCC;
                this.setting_buf[1] = (byte)(GROUP_LED_COUT + i);

                Array.Copy(structByte, 0, this.setting_buf, 2, structByte.Length);
                iResult = InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, this.setting_buf, (byte)this.uFeatureLength);
            }

            Marshal.FreeHGlobal(structPtr);

            // Apply runs after the memory is freed, and its result is not used.
            Apply(-1);

            if (iResult != 1)
                return ERROR_INVALID_OPERATION;
            else
                return ERROR_SUCCESS;
        }

        //設定開啟/關閉DLED Strip control
        public bool Enable_DLedStripCtrl(byte CtrlBit, bool bEnable)
        {
            // CtrlBit 0 and 1 select one strip, and 2 selects both (mask 0x03). A report is sent
            // only when a bit changes. true means either that nothing changed or that the write
            // succeeded.
            bool bChange = false;
            byte[] buf = new byte[0x40];

            if (CtrlBit < 0 && CtrlBit > 2)
                return false;

            // On the first call the mask is set outright: enabling CtrlBit 0, 1 or 2 gives 1, 2 or
            // 3, and disabling clears bits from the initial 0. A report is always sent on this
            // first call.
            if (bFirstRun)
            {
                bChange = true;

                if (bEnable)
                    strip_ctrl_bit = (byte)(CtrlBit + 1);
                else
                {
                    switch (CtrlBit)
                    {
                        case 0:
                            strip_ctrl_bit &= 0xFE;
                            break;
                        case 1:
                            strip_ctrl_bit &= 0xFD;
                            break;
                        case 2:
                            strip_ctrl_bit &= 0xFC;
                            break;
                        default:
                            break;
                    }
                }

                bFirstRun = false;
            }
            else
            {
                //開啟指定strip
                if (bEnable)
                {
                    switch (CtrlBit)
                    {
                        case 0:
                            if ((strip_ctrl_bit & 0x01) == 0)
                            {
                                strip_ctrl_bit |= 0x01;
                                bChange = true;
                            }
                            break;

                        case 1:
                            if ((strip_ctrl_bit & 0x02) == 0)
                            {
                                strip_ctrl_bit |= 0x02;
                                bChange = true;
                            }
                            break;

                        // For CtrlBit 2, enabling sets both bits only when neither is set, so a
                        // mask of 0x01 stays 0x01. Disabling clears both bits when either is set.
                        case 2:
                            if ((strip_ctrl_bit & 0x03) == 0)
                            {
                                strip_ctrl_bit |= 0x03;
                                bChange = true;
                            }
                            break;

                        default:
                            break;
                    }
                }
                //關閉指定strip
                else
                {
                    switch (CtrlBit)
                    {
                        case 0:
                            if ((strip_ctrl_bit & 0x01) != 0)
                            {
                                strip_ctrl_bit &= 0xFE;
                                bChange = true;
                            }
                            break;

                        case 1:
                            if ((strip_ctrl_bit & 0x02) != 0)
                            {
                                strip_ctrl_bit &= 0xFD;
                                bChange = true;
                            }
                            break;

                        case 2:
                            if ((strip_ctrl_bit & 0x03) != 0)
                            {
                                strip_ctrl_bit &= 0xFC;
                                bChange = true;
                            }
                            break;

                        default:
                            break;
                    }
                }
            }

            if (bChange)
            {
                // When both strips end up disabled, every frame thread is aborted before the
                // device is told, so no show thread keeps writing strip data.
                if (strip_ctrl_bit == 0)
                    StopFrameThread();

                buf[0] = this.m_reportId;
                // Command 0x32 carries the new control mask in byte 2.
                buf[1] = 0x32;
                buf[2] = strip_ctrl_bit;

                if (InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, buf, (byte)this.uFeatureLength) != 1)
                    return false;

                return true;
            }

            return true;
        }

        //進階設定
        public uint AdvancedSetMode(int iDivision, LMode_8297 mode, List<Color_Sceenes_class> lstCSData)
        {
            // Only the first entry of lstCSData is used, so the list must not be empty. Its
            // colour, speed and brightness go to SetLedEffect without bApplyNow, so the caller
            // must call Apply.
            var color = lstCSData[0].Color;

            //get flag, anyone use fasttiming?
            object obj = new object();
            // A nonzero TestSpeed registry value reloads sp.xml on every call; a missing key
            // yields 0.
            GetRegVal("TestSpeed", ref obj);
            int i = 0;

            try
            {
                // Convert.ToInt32 throws on a non-numeric value. The exception is logged and i
                // stays 0.
                i = Convert.ToInt32(obj);
            }
            catch (Exception e)
            {
                LogFile.wrLog("[ex625]: AdvancedSetMode(), " + e.Message, true);
            }

            if (i != 0)
            {
                LoadSpeedValFromXml();
            }

            return SetLedEffect(mode, (int)color, lstCSData[0].Speed, lstCSData[0].Bri, iDivision);
        }

        //開啟DLed mode
        public uint Start_DLED_Effect(LED_Strip _strip, LMode_8297 _mode, int _Speed)
        {
            // For digital modes, replaces the strip's thread pair: running threads are aborted,
            // then a show thread and an update thread start with the same ModeParam. Other modes
            // return ERROR_INVALID_OPERATION; an unknown strip does nothing and returns 0.
            uint uResult = 0;

            switch (_mode)
            {
                case LMode_8297.SWave:
                case LMode_8297.StarSlide:
                case LMode_8297.SMeteor:
                case LMode_8297.Shaking:
                case LMode_8297.Recover:
                case LMode_8297.DoubleMeteor:
                case LMode_8297.ColorStack:
                case LMode_8297.ColorStack_Mono:
                case LMode_8297.ColorRain:
                case LMode_8297.ColorRain_Mono:
                case LMode_8297.DWave1:
                    {
                        //關閉原有的thread, 若有的
                        switch (_strip)
                        {
                            case LED_Strip.Strip_0:
                                if (DStrip0_ShowFrameThd != null)
                                {
                                    if (DStrip0_ShowFrameThd.IsAlive)
                                    {
                                        DStrip0_ShowFrameThd.Abort();
                                        DStrip0_ShowFrameThd = null;
                                    }
                                }

                                if (DStrip0_UpdateFrameThd != null)
                                {
                                    if (DStrip0_UpdateFrameThd.IsAlive)
                                    {
                                        DStrip0_UpdateFrameThd.Abort();
                                        DStrip0_UpdateFrameThd = null;
                                    }
                                }

                                // Both threads are background threads, so they do not keep the
                                // process alive.
                                DStrip0_ShowFrameThd = new Thread(new ParameterizedThreadStart(show_frame_thread0));
                                DStrip0_ShowFrameThd.IsBackground = true;

                                DStrip0_UpdateFrameThd = new Thread(new ParameterizedThreadStart(udpate_frame_thread0));
                                DStrip0_UpdateFrameThd.IsBackground = true;

                                var p = new ModeParam(_strip, _mode, _Speed);
                                DStrip0_ShowFrameThd.Start(p);
                                DStrip0_UpdateFrameThd.Start(p);
                                break;

                            case LED_Strip.Strip_1:
                                if (DStrip1_ShowFrameThd != null)
                                {
                                    if (DStrip1_ShowFrameThd.IsAlive)
                                    {
                                        DStrip1_ShowFrameThd.Abort();
                                        DStrip1_ShowFrameThd = null;
                                    }
                                }

                                if (DStrip1_UpdateFrameThd != null)
                                {
                                    if (DStrip1_UpdateFrameThd.IsAlive)
                                    {
                                        DStrip1_UpdateFrameThd.Abort();
                                        DStrip1_UpdateFrameThd = null;
                                    }
                                }

                                DStrip1_ShowFrameThd = new Thread(new ParameterizedThreadStart(show_frame_thread1));
                                DStrip1_ShowFrameThd.IsBackground = true;
                                
                                DStrip1_UpdateFrameThd = new Thread(new ParameterizedThreadStart(udpate_frame_thread1));
                                DStrip1_UpdateFrameThd.IsBackground = true;

                                var p1 = new ModeParam(_strip, _mode, _Speed);
                                DStrip1_ShowFrameThd.Start(p1);
                                DStrip1_UpdateFrameThd.Start(p1);
                                break;

                            default:
                                break;
                        }
                    }

                    break;

                default:
                    return ERROR_INVALID_OPERATION;
            }

            return uResult;
        }

        /// <summary>
        /// 設定型號LED pin的功能
        /// </summary>
        /// <param name="iFunc">0->預設, 1->Write flash後會失效, 8->把Write flash的設定清除</param>
        /// <returns></returns>
        public uint SetStripPinDefine(int iFunc)
        {
            // Sends command 0x33 with the 12 cal_strip bytes from byte 2. With iFunc 0, the slot
            // for calibr_divis is first reset to bytes 0,1,2,0 in both arrays, and any other
            // calibr_divis returns an error. Any other iFunc value sends cal_strip unchanged.
            byte[] buf = new byte[0x40];
            byte[] bStrip = new byte[4] {0x00, 0x01, 0x02, 0x00 };

            buf[0] = this.m_reportId;
            buf[1] = 0x33;

            //若為預設, 修改cal_strip保留非預設值
            if (iFunc == 0)
            {
                int strip_start;

                // For example, calibr_divis 6 writes 0,1,2,0 into bytes 4..7 of both arrays.
                switch (calibr_divis)
                {
                    case 4:
                        strip_start = 8;

                        break;
                        
                    case 5:
                        strip_start = 0;

                        break;

                    case 6:
                        strip_start = 4;

                        break;

                    default:
                        return ERROR_INVALID_OPERATION;
                }

                Array.Copy(bStrip, 0, cal_strip, strip_start, bStrip.Length);
                Array.Copy(bStrip, 0, cal_strip_default, strip_start, bStrip.Length);
            }
         
            // All 12 bytes of cal_strip become the new defaults, so later GetCalibrationValue
            // calls copy from the values just sent.
            Array.Copy(cal_strip, cal_strip_default, cal_strip.Length);
            Array.Copy(cal_strip, 0, buf, 2, cal_strip.Length);

            var r = InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, buf, (byte)uFeatureLength);

            //update current correction value struct
            UpdateCorrectionValue();

            // UpdateCorrectionValue has already run, so the in-memory correction changes even when
            // this write fails.
            if (r != 1)
                return ERROR_INVALID_OPERATION;

            return ERROR_SUCCESS;
        }

        //set end user want to calibrate divisions
        public void SetCalibrationDivis(int _divis)
        {
            // No range check here. CalibrateShowColor and the calibration byte methods each check
            // the value themselves.
            this.calibr_divis = _divis;
        }

        //update correction value struct for current calibr divisions
        public void UpdateCorrectionValue()
        {
            // Copies the first three bytes of the division's slot into the strip's correction as
            // B, G, R. This matches FillCalValue's little-endian order, where byte 0 is the lowest
            // byte. Division 4 and any other value change nothing.
            int si = -1;
            switch (calibr_divis)
            {
                case 5:
                    si = 0;
                    this.Cal_For_DStrip0.B = this.cal_strip[si];
                    this.Cal_For_DStrip0.G = this.cal_strip[si + 1];
                    this.Cal_For_DStrip0.R = this.cal_strip[si + 2];
                    break;

                case 6:
                    si = 4;
                    this.Cal_For_DStrip1.B = this.cal_strip[si];
                    this.Cal_For_DStrip1.G = this.cal_strip[si + 1];
                    this.Cal_For_DStrip1.R = this.cal_strip[si + 2];
                    break;

                default:
                    break;
            }
        }

        //get default color to this calibrate divisions
        //from cal_strip_default
        //iStep: 1->右校左, 2->中校左, 3->左校左
        //color_see: 1->左, 2->中, 3->右
        public uint GetCalibrationValue(int iStep, int color_see)
        {
            // For the current division, copies a default byte from one position of the slot into
            // another position of cal_strip; nothing reaches the device until SetStripPinDefine.
            // For example, division 5 with iStep 1 and color_see 2 sets cal_strip[1] =
            // cal_strip_default[2].
            uint uResult = 0;

            int ib = 0,
                ig = 0,
                ir = 0;

            //check calibration divisions
            if (calibr_divis < 4 || calibr_divis > 6)
                return ERROR_INVALID_OPERATION;

            //recalculate start index in cal_strip
            switch (calibr_divis)
            {
                case 4:
                    int si = 8;

                    ir = si;
                    ig = si + 1;
                    ib = si + 2;
                    break;

                case 5:
                    si = 0;

                    ir = si;
                    ig = si + 1;
                    ib = si + 2;
                    break;

                case 6:
                    si = 4;

                    ir = si;
                    ig = si + 1;
                    ib = si + 2;
                    break;

                default:
                    return ERROR_INVALID_OPERATION;
            }

            // A color_see value that a step does not list leaves cal_strip unchanged and still
            // returns 0. An unknown iStep returns an error.
            switch (iStep)
            {
                //iStep=1, 右校左
                case 1:
                    switch (color_see)
                    {
                        case 2:         //center看右
                            this.cal_strip[ig] = this.cal_strip_default[ib];
                            break;

                        case 3:         //right看右
                            this.cal_strip[ir] = this.cal_strip_default[ib];
                            break;

                        default:
                            break;
                    }
                    break;

                //iStep=2, 中校左
                case 2:
                    switch (color_see)
                    {
                        case 1:         //left看中
                            this.cal_strip[ib] = this.cal_strip_default[ig];
                            break;

                        case 3:         //right看中
                            this.cal_strip[ir] = this.cal_strip_default[ig];
                            break;

                        default:
                            break;
                    }
                    break;

                //iStep=3, 左校右
                case 3:
                    switch (color_see)
                    {
                        case 1:         //left看右
                            this.cal_strip[ib] = this.cal_strip_default[ir];
                            break;

                        case 2:         //center看右
                            this.cal_strip[ig] = this.cal_strip_default[ir];
                            break;

                        default:
                            break;
                    }
                    break;

                default:
                    return ERROR_INVALID_OPERATION;
            }
            return uResult;
        }

        //spec: Save setting (command 94) will clear Chan1 mode command
        public uint SaveSetting()
        {
            // Sends command 0x5E (94) with an otherwise empty payload.
            byte[] buf = new byte[0x40];

            if (uConnected == ERROR_INVALID_OPERATION)
                return ERROR_INVALID_OPERATION;

            buf[0] = this.m_reportId;
            buf[1] = 0x5E;

            if (InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, buf, (byte)this.uFeatureLength) != 1)
                return ERROR_INVALID_OPERATION;

            return ERROR_SUCCESS;
        }

        //wave mode1 thread
        public void Start_SWaveMode1(int Direction, int Speed_Lv, int Brightness_Lv)
        {
            // Drives divisions 0..3 as a moving wave from strip 1's wave object, set up with strip
            // 0's calibration. The step delay is WaveTiming[Speed_Lv] divided by 30 / iTimer.
            // Level 3 gives 165 / (30 / 3) = 16 ms, and level 0 gives 300 / 30 = 10 ms, so
            // Speed_Lv must be 0..9.
            int speed = 0;
            DStrip1_WavObj.Init_Data(Brightness_Lv, Speed_Lv, Direction, this.Cal_For_DStrip0);

            int iTimer;
            switch (Speed_Lv)
            {
                case 2:
                case 3:
                    iTimer = 3;
                    break;

                case 4:
                case 5:
                    iTimer = 5;
                    break;

                default:
                    iTimer = 1;
                    break;
            }

            int iDirectSpeed = 30 / iTimer;
            speed = WaveTiming[Speed_Lv] / iDirectSpeed;

            // Replaces any running wave thread. SetLedEffect also aborts this thread before it
            // changes settings.
            if (this.SWaveMode1Thd != null && this.SWaveMode1Thd.IsAlive)
                this.SWaveMode1Thd.Abort();

            this.SWaveMode1Thd = new Thread(new ParameterizedThreadStart(this.swave_mode1_thread));
            SWaveMode1Thd.IsBackground = true;
            SWaveMode1Thd.Start(speed);
        }

        public void ClearIT8297Parameter(int from)
        {
            // Sends an all-zero settings payload to each division from 'from' to 7, then applies
            // to all. For example, 4 clears 0x24..0x27; a 'from' above 7 sends nothing but still
            // applies.
            byte[] buf = new byte[0x40];
            int j = from;

            Array.Clear(buf, 0, buf.Length);
            buf[0] = 0xCC;

            for (; j < 8; j++)
            {
                buf[1] = (byte)(GROUP_LED_COUT + j);
                InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, buf, (byte)uFeatureLength);
            }

            Apply(-1);
        }

        //stop DLED mode thread
        public void StopEffectThread()
        {
            // Clears both strip flags first so a later Apply won't restart the threads, then
            // aborts the frame threads and the wave thread. The flash thread and the beat GPIO are
            // not touched.
            this.bSetDigitalMode_0 = false;
            this.bSetDigitalMode_1 = false;
            StopFrameThread();

            if(SWaveMode1Thd !=null)
            {
                if (SWaveMode1Thd.IsAlive)
                {
                    SWaveMode1Thd.Abort();
                    SWaveMode1Thd = null;
                }
            }
        }

        public uint TurnOff_DStrip()
        {
            // Writes black Static to divisions 5 and 6 without applying, then applies both with
            // mask 0x60 = 0x20 | 0x40. Each SetLedEffect call also clears that strip's flag and
            // control bit; only the Apply result is returned.
            this.SetLedEffect(LMode_8297.Static, 0, 0, 9, 5);
            this.SetLedEffect(LMode_8297.Static, 0, 0, 9, 6);

            return this.Apply(0x60);
        }

        //取得註冊表值
        private uint GetRegVal(string ValName, ref object obj)
        {
            // Reads a value from the application's key under HKEY_LOCAL_MACHINE into obj,
            // defaulting to 0. A missing key, or any exception such as lacking write access for
            // the writable open, sets obj to 0 and returns the error.
            uint uResult = 0;

            RegistryKey cuKey = Registry.LocalMachine;
            string m_strSoftWareDir = "SOFTWARE\\NORRANO\\AppCenter\\ApInfo\\RGBFusion";

            try
            {
                cuKey = cuKey.OpenSubKey(m_strSoftWareDir, true);

                if (cuKey != null)
                {
                    // For IsFirstRun, a stored 1 is reset to 0 after it is read, so only the first
                    // reader sees 1. The (int) unbox throws for a non-DWORD value, and the catch
                    // then sets obj to 0.
                    obj = cuKey.GetValue(ValName, 0);

                    //if it is firstime F1 be write FD to zero
                    if (ValName == "IsFirstRun" && (int)obj == 1)
                        cuKey.SetValue("IsFirstRun", 0);
                }
                else
                {
                    obj = 0;
                    uResult = ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception e)
            {
                obj = 0;
                uResult = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex339]: GetRegVal(), " + e.Message, true);
            }
            finally
            {
                // cuKey has been replaced by the subkey, so this closes the subkey on success, or
                // the root key if opening threw.
                if (cuKey != null)
                    cuKey.Close();
            }
            return uResult;
        }

        //讀取主機板MCU資訊
        private int GetMcuInfo()
        {
            // Returns the raw read result, and the constructor treats only 1 as connected. The
            // 0xCC 0x60 request goes into the same buffer that the reply overwrites.
            if (devHandle == -1)
                return 0;

            Array.Clear(this.info_array, 0, this.info_array.Length);
            this.info_array[0] = 0xCC;
            this.info_array[1] = 0x60;

            int iResult = InvkGHidApi.ReadDataFromDevice(m_vid, m_pid, (byte)this.devHandle, info_array, 0x40);

            if (iResult > 0)
            {
                // Parsing runs before GetFwVersion, which reads FW_Ver from the parsed struct.
                // uConnected is still 0 during construction, so the version is read.
                ByteArray_To_IT8297_Info(info_array);

                //[bug_55]
                GetFwVersion();
            }

            return iResult;
        }

        //獲得led數量, param為MCU定義
        private uint GetLedCount(uint iVal)
        {
            // Maps the device's size code to an LED count: 0 → 32, 1 → 64, 2 → 256, 3 → 512, 4 →
            // 1024, and any other code gives 0.
            switch (iVal)
            {
                case 0:
                    return 32;
                case 1:
                    return 64;
                case 2:
                    return 256;
                case 3:
                    return 512;
                case 4:
                    return 1024;
                default:
                    return 0;
            }
        }

        //get LED count from Strip0 or Strip1
        private uint GetStripLedCount(uint uVal, int iStrip)
        {
            // Strip 0 uses the low nibble and strip 1 the high nibble; for example, 0x21 gives 64
            // LEDs for strip 0 and 256 for strip 1. Any other strip returns 0.
            uint uResult = 0;

            switch (iStrip)
            {
                case 0:
                    uResult = GetLedCount(uVal & 0x0F);
                    break;

                case 1:
                    uResult = GetLedCount((uVal >> 4) & 0x0F);
                    break;

                default:
                    return 0;
            }

            return uResult;
        }

        //BYTE陣列 轉 MCUIdentify
        private void ByteArray_To_IT8297_Info(byte[] ary)
        {
            // Pins the 64-byte report and reads it as IT8297_Info, so the struct layout must match
            // the report byte for byte. Any exception is logged, and the steps after it are left
            // undone.
            GCHandle handle = GCHandle.Alloc(ary, GCHandleType.Pinned);

            try
            {
                this.it8297_info = (IT8297_Info)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(IT8297_Info));

                //轉換int array to string
                this.ProductString = System.Text.Encoding.ASCII.GetString(it8297_info.ProductString).TrimEnd('\0');

                //取得保存chipid資訊
                uint pid = it8297_info.ChipId;

                //check chip_ver (by IT8297)
                if (pid == 0x82A20000)
                {
                    // BX sets both strips to code 0, which is 32 LEDs, in one 0x34 report. For one
                    // specific board and LED id pair, strip 1 is then set to 6 LEDs locally, after
                    // the report already sent code 0.
                    chip_ver = ChipVer.BX;

                    //LED COUNT fixed, don't read it from MCU

                    this.SetDLedOutputCount1(0, 0);                //strip0, strip1 各0->32 led, 1->64 led, 2->256 led

                    //v4500 & v29 請MCU FW預設輸出6個LED
                    if (MbId2 == Norrano.ULightingEffects.Devices.UleMBIdentifyNumber.A_X570 && m_LedId == 18874463)
                        this.STRIP1_MAX_LED_COUNT = 0x06;
                }
                else
                {
                    // AX sets only strip 0 to 32 through SetDLedOutputCount, keeping the other
                    // nibble from the info report. Strip 1 gets 6 LEDs for one board and LED id
                    // pair and 0 otherwise, and 0 makes Init_DLED_Effect refuse strip-1 effects.
                    chip_ver = ChipVer.AX;
                    
                    //LED COUNT fixed, don't read it from MCU
                    this.SetDLedOutputCount(0, 0);

                    //v4501 請MCU FW預設輸出6個LED
                    if (MbId2 == Norrano.ULightingEffects.Devices.UleMBIdentifyNumber.I_Z390 && m_LedId == 27263071)
                        this.STRIP1_MAX_LED_COUNT = 0x06;
                    else
                        this.STRIP1_MAX_LED_COUNT = 0x00;
                }

                //fill correction color value to cal_strip_default
                FillCalValue(it8297_info.CalStrip0, 0);
                // Slots: strip 0 calibration at 0, strip 1 at 4, and the fixed value 0x00020100 at
                // 8, stored as the bytes 00 01 02 00.
                FillCalValue(it8297_info.CalStrip1, 4);
                FillCalValue(0x00020100, 8);

                //copy default value to cal_strip
                Array.Copy(this.cal_strip_default, this.cal_strip, cal_strip.Length);

                //update RGBCalibration struct
                this.Cal_For_DStrip0.R = (byte)((it8297_info.CalStrip0 >> 16) & 0xFF);
                // R, G and B are bits 16–23, 8–15 and 0–7 of the calibration word; 0x00020100, for
                // instance, would give R 2, G 1, B 0.
                this.Cal_For_DStrip0.G = (byte)((it8297_info.CalStrip0 >> 8) & 0xFF);
                this.Cal_For_DStrip0.B = (byte)(it8297_info.CalStrip0 & 0xFF);

                if (chip_ver == ChipVer.BX)
                {
                    this.Cal_For_DStrip1.R = (byte)((it8297_info.CalStrip1 >> 16) & 0xFF);
                    this.Cal_For_DStrip1.G = (byte)((it8297_info.CalStrip1 >> 8) & 0xFF);
                    this.Cal_For_DStrip1.B = (byte)(it8297_info.CalStrip1 & 0xFF);
                }
                else
                {
                    // AX copies strip 0's calibration to strip 1.
                    this.Cal_For_DStrip1.R = (byte)((it8297_info.CalStrip0 >> 16) & 0xFF);
                    this.Cal_For_DStrip1.G = (byte)((it8297_info.CalStrip0 >> 8) & 0xFF);
                    this.Cal_For_DStrip1.B = (byte)(it8297_info.CalStrip0 & 0xFF);
                }
            }
            catch (Exception e)
            {
                LogFile.wrLog("[ex257]: Conver to IT8297_Info fail, " + e.Message, true);
            }

            finally
            {
                // The pin is released even when the struct conversion throws.
                handle.Free();
            }
        }

        //將uint拆成4 byte填入cal_strip_default
        private void FillCalValue(uint uVal, int start_idx)
        {
            // Stores uVal little-endian: byte i gets bits 8i to 8i+7. So 0x00020100 at index 8
            // puts 00, 01, 02, 00 into bytes 8..11.
            int si = 0;

            for (int i = 0; i < 4; i++)
            {
                si = i * 8;
                byte b = (byte)(uVal >> si);

                cal_strip_default[start_idx + i] = b;
            }
        }

        //get fw version form MCU
        private bool GetFwVersion()
        {
            // The byte order is reversed before the uint is rebuilt. On a little-endian host,
            // FW_Ver 0x01020304 becomes 0x04030201.
            bool bResult = true;

            if (uConnected == ERROR_INVALID_OPERATION)
                return false;

            try
            {
                //reverse 以符合顯示結果
                byte[] vbytes = BitConverter.GetBytes(it8297_info.FW_Ver);
                Array.Reverse(vbytes);

                uFwVer = BitConverter.ToUInt32(vbytes, 0);
                return true;
            }
            catch (Exception e)
            {
                LogFile.wrLog("[ex624]: GetFwVersion() fail, " + e.Message, true);

                bResult = false;
            }

            return bResult;
        }

        //設定四個Led分區與mode,speed and amplit set
        private uint write_to_mcu(int iDivis = -1)
        {
            // Marshals setting_data into bytes and sends them to division iDivis with command 0x20
            // + iDivis; -1 maps to division 0, so 5 sends 0x25 and -1 sends 0x20. The struct must
            // fit in the 62 bytes after the header, otherwise Array.Copy throws and the catch
            // returns the error.
            uint uResult = 0;

            if (uConnected == ERROR_INVALID_OPERATION)
                return ERROR_INVALID_OPERATION;

            try
            {
                int structLen = Marshal.SizeOf(typeof(DataFormat_8297));
                byte[] structByte = new byte[structLen];
                IntPtr structPtr = Marshal.AllocHGlobal(structLen);

                Marshal.StructureToPtr(this.setting_data, structPtr, true);
                Marshal.Copy(structPtr, structByte, 0, structLen);
                // The unmanaged block is freed right after the copy, before the division check can
                // return early.
                Marshal.FreeHGlobal(structPtr);

                Array.Clear(this.setting_buf, 0, this.setting_buf.Length);
                this.setting_buf[0] = 0xCC;

                //指定分區控制, 255為自動
                if (iDivis > 7)
                    return ERROR_INVALID_OPERATION;
                else if (iDivis == -1)
                    iDivis = 0;

                this.setting_buf[1] = (byte)(GROUP_LED_COUT + iDivis);
                Array.Copy(structByte, 0, this.setting_buf, 2, structLen);

                //write to MCU
                if (InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, this.setting_buf, (byte)this.uFeatureLength) != 1)
                    uResult = ERROR_INVALID_OPERATION;
            }
            catch (Exception e2)
            {
                LogFile.wrLog("[ex258]: write_to_mcu(), " + e2.Message, true);

                uResult = ERROR_INVALID_OPERATION;
            }

            return uResult;
        }

        //判斷亮度參數
        private int IsValid_Brightness(int bri)
        {
            // Out-of-range levels fall back to 6, which LedBrightness maps to 70.
            if (bri < 0 || bri > 9)
                return 6;

            return bri;
        }

        //判斷速度參數
        private int Valid_Speed(int _sp)
        {
            // An out-of-range level keeps the previous sp_level rather than a fixed default; for
            // example, 12 after level 3 gives 3.
            if (_sp >= 0 && _sp < 10)
                return _sp;

            return this.sp_level;
        }

        //init DLED
        private uint Init_DLED_Effect(LED_Strip _strip, LMode_8297 _LMode, int _Brightness, myColorObj fgColor, myColorObj bgColor)
        {
            // Builds the frames for a digital strip. It allocates buffers for the strip's LED
            // count, then either seeds the wave buffer (SWave, DWave1) or reads the mode's rows
            // from the embedded scenario XML and expands each row into a full frame. It returns an
            // error for an unknown mode or strip, for strip 1 with no LEDs, or when no group size
            // is known.
            uint uResult = 0;
            RGBCalibration strip_cal = (_strip == LED_Strip.Strip_1) ? this.Cal_For_DStrip1 : this.Cal_For_DStrip0;
            int iLedMax = 0,
                iData = 0,
                iTArr = 0;

            bool bNotMyColor = false;

            string section = "";

            XmlReaderSettings rs = new XmlReaderSettings();
            XmlDocument doc = new XmlDocument();

            List<string> lstStr = new List<string>();
            List<myColorObj> colorlist;

            //select strip, check led count
            switch (_strip)
            {
                case LED_Strip.Strip_0:
                    if (this.lstDLedScene0.Count > 0)
                        this.lstDLedScene0.Clear();

                    // The frame size is 3 bytes per LED, so 32 LEDs give 96 bytes. Both buffers
                    // are replaced with new arrays of that size.
                    iLedMax = (int)this.STRIP0_MAX_LED_COUNT;
                    iData = this.STRIP0_MAX_DATA_BYTES = iLedMax * 3;
                    this.strip0_display_buff = new byte[this.STRIP0_MAX_DATA_BYTES];
                    this.strip0_wave_buff = new byte[this.STRIP0_MAX_DATA_BYTES];
                    break;

                case LED_Strip.Strip_1:
                    if (this.STRIP1_MAX_LED_COUNT < 1)
                        return ERROR_INVALID_OPERATION;

                    if (this.lstDLedScene1.Count > 0)
                        this.lstDLedScene1.Clear();

                    iLedMax = (int)this.STRIP1_MAX_LED_COUNT;
                    iData = this.STRIP1_MAX_DATA_BYTES = iLedMax * 3;
                    this.strip1_display_buff = new byte[this.STRIP1_MAX_DATA_BYTES];
                    this.strip1_wave_buff = new byte[this.STRIP1_MAX_DATA_BYTES];
                    break;

                default:
                    return ERROR_INVALID_OPERATION;
            }

            // Reset here and set only by the _Mono cases below.
            bColorToMonoc = false;

            switch (_LMode)
            {
                case LMode_8297.SWave:
                    switch (_strip)
                    {
                        case LED_Strip.Strip_0:
                            // SWave seeds the wave from the speed level that SetLedEffect stored
                            // for this strip, with direction 1, and copies a first frame into the
                            // display buffer.
                            DStrip0_WavObj.Init_Data(_Brightness, this.strip0_speed_lv, 1, this.Cal_For_DStrip0);
                            this.CopyWaveData(0);
                            break;

                        case LED_Strip.Strip_1:
                            DStrip1_WavObj.Init_Data(_Brightness, this.strip1_speed_lv, 1, this.Cal_For_DStrip1);
                            this.CopyWaveData(1);
                            break;

                        default:
                            return ERROR_INVALID_OPERATION;
                    }
                    break;

                case LMode_8297.DWave1:
                    // DWave1 is only valid on strip 1; strip 0 returns an error.
                    if (_strip == LED_Strip.Strip_1)
                    {
                        DStrip1_WavObj.Init_Data(_Brightness, this.strip1_speed_lv, 1, this.Cal_For_DStrip1);
                        this.CopyWaveData(1);
                    }
                    else
                        return ERROR_INVALID_OPERATION;

                    break;

                // XPath of the mode's node in the scenario resource. The _Mono variants reuse the
                // rows of their rainbow mode.
                case LMode_8297.StarSlide:
                    section = "scenario/mode_B_star_slide";
                    break;

                case LMode_8297.SMeteor:
                    section = "scenario/mode_D_meteor";
                    break;

                case LMode_8297.Shaking:
                    section = "scenario/mode_E_shaking";
                    break;

                case LMode_8297.Recover:
                    section = "scenario/mode_F_recover";
                    break;

                case LMode_8297.DoubleMeteor:
                    section = "scenario/mode_G_double_meteor";
                    break;

                case LMode_8297.ColorStack:
                    section = "scenario/mode_H_color_stack";
                    break;

                case LMode_8297.ColorStack_Mono:
                    section = "scenario/mode_H_color_stack";
                    this.bColorToMonoc = true;
                    break;

                case LMode_8297.ColorRain:
                    section = "scenario/mode_J_color_rain";
                    break;

                case LMode_8297.ColorRain_Mono:
                    section = "scenario/mode_J_color_rain";
                    this.bColorToMonoc = true;
                    break;

                default:
                    return ERROR_INVALID_OPERATION;
            }

            switch (_LMode)
            {
                case LMode_8297.SWave:
                case LMode_8297.DWave1:
                    break;

                default:
                    try
                    {
                        // The scenario rows come from an embedded resource of this assembly.
                        // group_led_count sets how many LEDs one row describes, and each child's
                        // content attribute is one row. On an exception the error is logged and
                        // uResult set, but processing continues with the group size from any
                        // earlier call and whatever rows were read.
                        StreamReader sr = new StreamReader(_assembly.GetManifestResourceStream("LedLib2.XmlResource.Scenario.xml"));

                        rs.IgnoreComments = true;

                        using (XmlReader reader = XmlReader.Create(sr, rs))
                        {
                            doc.Load(reader);

                            XmlNode xn = doc.SelectSingleNode(section);
                            var xe = ((XmlElement)xn);
                            var strWord = xe.GetAttribute("group_led_count");
                            this.group_led_count = int.Parse(strWord);

                            foreach (XmlElement xe2 in xn.ChildNodes)
                            {
                                var sStr = xe2.GetAttribute("content");
                                lstStr.Add(sStr);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        uResult = ERROR_INVALID_OPERATION;
                        LogFile.wrLog("[ex542]: Get_LED_Scenario(), " + e.Message, true);
                    }

                    //check group_led_count
                    if (group_led_count < 1)
                        return ERROR_INVALID_OPERATION;
                        
                    // For example, 32 LEDs with group_led_count 10 repeat the row 3 times and take
                    // 2 more LEDs from the row's start.
                    this.out_times = iLedMax / this.group_led_count;
                    this.led_remainder = iLedMax % this.group_led_count;

                    break;
            }

            if (_strip == LED_Strip.Strip_0)
            {
                // Packet split for the Out_LED methods: a 96-byte frame gives one full 57-byte
                // packet and 39 bytes left over.
                this.times1 = STRIP0_MAX_DATA_BYTES / 57;
                this.iLed1 = STRIP0_MAX_DATA_BYTES % 57;
            }
            else
            {
                this.times2 = STRIP1_MAX_DATA_BYTES / 57;
                this.iLed2 = STRIP1_MAX_DATA_BYTES % 57;
            }

            // Each row string holds two characters per LED. The first picks the source: f
            // foreground, g background, 0 to 6 a rainbow slot, and anything else adds no LED. If
            // the second is a digit, it goes to myColorObj in the brightness position; otherwise
            // the source colour is used as it is.
            foreach (string st in lstStr)
            {
                int j = 0,
                    k = 0,
                    i2 = 0,
                    i3 = 0;

                colorlist = new List<myColorObj>();

                if (bNotMyColor)
                    continue;

                for (j = 0; j < this.group_led_count; i2 += 2, j++)
                {
                    // Substring throws if a row is shorter than 2 × group_led_count characters,
                    // and this loop is outside the try.
                    string str2 = st.Substring(i2, 2);
                    char c0 = str2[0];
                    char c1 = str2[1];
                    int iNum = 0;

                    switch (c0)
                    {
                        //'f' -> specific color
                        case 'f':
                            if (c1 != '-' && c1 >= '0' && c1 <= '9')
                            {
                                iNum = (int)(Char.GetNumericValue(c1));

                                var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, strip_cal);
                                colorlist.Add(col);
                            }
                            else
                                colorlist.Add(fgColor);

                            break;

                        //'g' -> bg color
                        case 'g':
                            if (c1 != '-' && c1 >= '0' && c1 <= '9')
                            {
                                iNum = (int)(Char.GetNumericValue(c1));

                                var col = new myColorObj(bgColor.R, bgColor.G, bgColor.B, iNum, strip_cal);
                                colorlist.Add(col);
                            }
                            else
                                colorlist.Add(bgColor);

                            break;

                        //'0' -> main rainbow color 1
                        case '0':
                            // In the _Mono modes every rainbow digit becomes the foreground
                            // colour, with the same rule for the brightness digit.
                            if (bColorToMonoc)
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    colorlist.Add(fgColor);
                                }
                            }
                            else
                            {

                                // Rainbow slots rely on InitRainbowColorData having filled the
                                // strip's list. Set_Digital_LED_Strip calls it only for Recover,
                                // ColorStack and ColorRain.
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(lstRainbow0[0].R, lstRainbow0[0].G, lstRainbow0[0].B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(lstRainbow1[0].R, lstRainbow1[0].G, lstRainbow1[0].B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        colorlist.Add(lstRainbow0[0]);
                                    }
                                    else
                                    {
                                        colorlist.Add(lstRainbow1[0]);
                                    }
                                }
                            }

                            break;

                        //'1' -> main rainbow color 2
                        case '1':
                            if (bColorToMonoc)
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    colorlist.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(lstRainbow0[1].R, lstRainbow0[1].G, lstRainbow0[1].B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(lstRainbow1[1].R, lstRainbow1[1].G, lstRainbow1[1].B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        colorlist.Add(lstRainbow0[1]);
                                    }
                                    else
                                    {
                                        colorlist.Add(lstRainbow1[1]);
                                    }
                                }
                            }

                            break;

                        //'2' -> main rainbow color 3
                        case '2':
                            if (bColorToMonoc)
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    colorlist.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(lstRainbow0[2].R, lstRainbow0[2].G, lstRainbow0[2].B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(lstRainbow1[2].R, lstRainbow1[2].G, lstRainbow1[2].B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        colorlist.Add(lstRainbow0[2]);
                                    }
                                    else
                                    {
                                        colorlist.Add(lstRainbow1[2]);
                                    }
                                }
                            }

                            break;

                        //'3' -> main rainbow color 4
                        case '3':
                            if (bColorToMonoc)
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    colorlist.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(lstRainbow0[3].R, lstRainbow0[3].G, lstRainbow0[3].B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(lstRainbow1[3].R, lstRainbow1[3].G, lstRainbow1[3].B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        colorlist.Add(lstRainbow0[3]);
                                    }
                                    else
                                    {
                                        colorlist.Add(lstRainbow1[3]);
                                    }
                                }
                            }

                            break;

                        //'4' -> main rainbow color 5
                        case '4':
                            if (bColorToMonoc)
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    colorlist.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(lstRainbow0[4].R, lstRainbow0[4].G, lstRainbow0[4].B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(lstRainbow1[4].R, lstRainbow1[4].G, lstRainbow1[4].B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        colorlist.Add(lstRainbow0[4]);
                                    }
                                    else
                                    {
                                        colorlist.Add(lstRainbow1[4]);
                                    }
                                }
                            }

                            break;

                        //'5' -> main rainbow color 6
                        case '5':
                            if (bColorToMonoc)
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    colorlist.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(lstRainbow0[5].R, lstRainbow0[5].G, lstRainbow0[5].B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(lstRainbow1[5].R, lstRainbow1[5].G, lstRainbow1[5].B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        colorlist.Add(lstRainbow0[5]);
                                    }
                                    else
                                    {
                                        colorlist.Add(lstRainbow1[5]);
                                    }
                                }
                            }

                            break;

                        //'6' -> main rainbow color 7
                        case '6':
                            if (bColorToMonoc)
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(fgColor.R, fgColor.G, fgColor.B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    colorlist.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (c1 != '-' && c1 >= '0' && c1 <= '9')
                                {
                                    iNum = (int)(Char.GetNumericValue(c1));
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        var col = new myColorObj(lstRainbow0[6].R, lstRainbow0[6].G, lstRainbow0[6].B, iNum, this.Cal_For_DStrip0);
                                        colorlist.Add(col);
                                    }
                                    else
                                    {
                                        var col = new myColorObj(lstRainbow1[6].R, lstRainbow1[6].G, lstRainbow1[6].B, iNum, this.Cal_For_DStrip1);
                                        colorlist.Add(col);
                                    }
                                }
                                else
                                {
                                    if (_strip == LED_Strip.Strip_0)
                                    {
                                        colorlist.Add(lstRainbow0[6]);
                                    }
                                    else
                                    {
                                        colorlist.Add(lstRainbow1[6]);
                                    }
                                }
                            }

                            break;

                        default:
                            break;
                    }
                }

                //set direction (0->left to right, other->right to left)
                byte[] ctmp = new byte[colorlist.Count * 3];

                // ctmp holds the row's colours, 3 bytes each from GetArray. A nonzero iDirection
                // reverses the LED order, so colours A B C become C B A.
                if (iDirection == 0)
                {
                    for (i3 = 0; i3 < colorlist.Count; i3++)
                    {
                        Array.Copy(colorlist[i3].GetArray(), 0, ctmp, i3 * 3, 3);
                    }
                }
                else
                {
                    iTArr = 0;

                    for (i3 = colorlist.Count - 1; i3 > -1; i3--)
                    {
                        Array.Copy(colorlist[i3].GetArray(), 0, ctmp, iTArr * 3, 3);
                        ++iTArr;
                    }
                }

                // carray is one whole frame: the row repeated out_times times, then led_remainder
                // LEDs taken from the row's start.
                byte[] carray = new byte[iData];

                iTArr = 0;
                for (i3 = 0; i3 < this.out_times; i3++)
                {
                    Array.Copy(ctmp, 0, carray, iTArr, ctmp.Length);
                    iTArr += ctmp.Length;
                }

                // The remainder copies from the row's start; for example, 2 leftover LEDs copy 6
                // bytes. Frames are appended in row order, and the update thread plays them in
                // that order.
                if (this.led_remainder != 0)
                {
                    Array.Copy(ctmp, 0, carray, iTArr, led_remainder * 3);
                }

                //紀錄
                if (_strip == LED_Strip.Strip_0)
                    this.lstDLedScene0.Add(carray);
                else
                    this.lstDLedScene1.Add(carray);
            }

            return uResult;
        }

        //OutLeds_Mode1,判斷MCULed count
        private uint get_max_count(int Val)
        {
            // Uses the same codes as GetLedCount, but any unknown value gives 32 instead of 0.
            switch (Val)
            {
                case 1:
                    return 64;
                case 2:
                    return 256;
                case 3:
                    return 512;
                case 4:
                    return 1024;
                default:
                    return 32;
            }
        }

        /// <summary>
        /// 設定strip led count.
        /// </summary>
        /// <param name="sel_strip">指定strip (0,1)</param>
        /// <param name="iVal">val=0:32 led, 1:64 led, 2:256led, 3:512led, 4:1024 led</param>
        /// <returns></returns>
        private bool SetDLedOutputCount(int sel_strip, int iVal)
        {
            // Starts from the info report's Strip_Ctrl_Length0 byte and replaces only the selected
            // strip's nibble; with 0x12, strip 0 and iVal 0 send 0x10. The local LED count is set
            // before the 0x34 write, even if that write fails.
            byte[] buf = new byte[0x40];
            byte strip;

            strip = (byte)(it8297_info.Strip_Ctrl_Length0);
            uint iCount = 0;

            iCount = get_max_count(iVal);

            if (sel_strip == 0)
            {
                this.STRIP0_MAX_LED_COUNT = iCount;
                strip &= 0xF0;                  //strip0~3 preserved these 4 bit
                strip |= (byte)iVal;
            }
            else
            {
                this.STRIP1_MAX_LED_COUNT = iCount;
                strip &= 0x0F;                  //strip0~3 preserved these 4 bit
                strip |= (byte)(iVal << 4);
            }

            buf[0] = this.m_reportId;           //0xCC (204)
            buf[1] = 0x34;
            buf[2] = strip;

            if (InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, buf, (byte)this.uFeatureLength) != 1)
                return false;

            return true;
        }

        private bool SetDLedOutputCount1(int strip0, int strip1)
        {
            // Builds the byte from scratch, with strip 0 in the low nibble and strip 1 in the high
            // one; (1, 2) sends 0x21 and sets 64 and 256 LEDs.
            byte[] buf = new byte[0x40];
            byte strip = 0;
            uint iCount = 0;

            iCount = get_max_count(strip0);
            STRIP0_MAX_LED_COUNT = iCount;
            strip |= (byte)strip0;

            iCount = get_max_count(strip1);
            STRIP1_MAX_LED_COUNT = iCount;

            strip |= (byte)(strip1 << 4);

            buf[0] = this.m_reportId;                       //0xCC (204)
            buf[1] = 0x34;
            buf[2] = strip;

            if (InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, buf, (byte)this.uFeatureLength) != 1)
                return false;

            return true;
        }

        //彩虹色
        private void InitRainbowColorData(LED_Strip _strip, int _brightness)
        {
            // Rebuilds the strip's seven rainbow colours at the given brightness with the strip's
            // current correction, replacing any earlier list. Init_DLED_Effect reads slots 0 to 6
            // by scenario digit.
            if (_strip == LED_Strip.Strip_0)
            {
                if (lstRainbow0.Count > 0)
                    lstRainbow0.Clear();

                var col1 = new myColorObj(0xFF, 0x00, 0x00, _brightness, this.Cal_For_DStrip0);      //red
                this.lstRainbow0.Add(col1);

                var col2 = new myColorObj(0xFF, 0x7F, 0x00, _brightness, this.Cal_For_DStrip0);      //orange
                this.lstRainbow0.Add(col2);

                var col3 = new myColorObj(0xFF, 0xFF, 0x00, _brightness, this.Cal_For_DStrip0);      //yellow
                this.lstRainbow0.Add(col3);

                var col4 = new myColorObj(0x00, 0xFF, 0x00, _brightness, this.Cal_For_DStrip0);      //green
                this.lstRainbow0.Add(col4);

                var col5 = new myColorObj(0x00, 0x00, 0xFF, _brightness, this.Cal_For_DStrip0);      //blue
                this.lstRainbow0.Add(col5);

                var col6 = new myColorObj(0x4B, 0x00, 0x82, _brightness, this.Cal_For_DStrip0);      //indigo
                this.lstRainbow0.Add(col6);

                var col7 = new myColorObj(0x94, 0x00, 0xD3, _brightness, this.Cal_For_DStrip0);      //violet
                this.lstRainbow0.Add(col7);
            }
            else
            {
                if (lstRainbow1.Count > 0)
                    lstRainbow1.Clear();

                var col1 = new myColorObj(0xFF, 0x00, 0x00, _brightness, this.Cal_For_DStrip1);      //red
                this.lstRainbow1.Add(col1);

                var col2 = new myColorObj(0xFF, 0x7F, 0x00, _brightness, this.Cal_For_DStrip1);      //orange
                this.lstRainbow1.Add(col2);

                var col3 = new myColorObj(0xFF, 0xFF, 0x00, _brightness, this.Cal_For_DStrip1);      //yellow
                this.lstRainbow1.Add(col3);

                var col4 = new myColorObj(0x00, 0xFF, 0x00, _brightness, this.Cal_For_DStrip1);      //green
                this.lstRainbow1.Add(col4);

                var col5 = new myColorObj(0x00, 0x00, 0xFF, _brightness, this.Cal_For_DStrip1);      //blue
                this.lstRainbow1.Add(col5);

                var col6 = new myColorObj(0x4B, 0x00, 0x82, _brightness, this.Cal_For_DStrip1);      //indigo
                this.lstRainbow1.Add(col6);

                var col7 = new myColorObj(0x94, 0x00, 0xD3, _brightness, this.Cal_For_DStrip1);      //violet
                this.lstRainbow1.Add(col7);
            }
        }

        //Flash輪詢
        private void FlashThread(Object obj)
        {
            // Loops until aborted, blinking the beat GPIO i times and then pausing for m ms. At
            // speed level 5, the double blink reads FlashTiming {100,100,1400}: two 200 ms blinks
            // and a 1200 ms pause. The single blink reads DFlashTiming {100,100,1600}: one blink
            // and a 1400 ms pause, so both cycles take 1600 ms.
            int i = 1;
            int j = 0;
            int k = 0;
            int m = 0;

            var _LMode = (LMode_8297)obj;
            //check mode
            if (_LMode != LMode_8297.FlashUseBeatMode && _LMode != LMode_8297.DFlashUseBeatMode)
                return;

            //double flash
            if (_LMode == LMode_8297.DFlashUseBeatMode)
            {
                i = 2;
                j = FlashTiming[this.sp_level, 0];
                k = FlashTiming[this.sp_level, 1];
                m = FlashTiming[this.sp_level, 2] - (FlashTiming[this.sp_level, 0] + FlashTiming[this.sp_level, 1]);
            }
            //flash
            else
            {
                j = DFlashTiming[this.sp_level, 0];
                k = DFlashTiming[this.sp_level, 1];
                m = DFlashTiming[this.sp_level, 2] - (DFlashTiming[this.sp_level, 0] + DFlashTiming[this.sp_level, 1]);
            }

            //enter loop
            while (true)
            {
                // Each blink is the GPIO on for j ms, then off for k ms.
                for (int a = 0; a < i; a++)
                {
                    //on the led
                    InvkSMBCtrl.BeatGpioCtrl(1);
                    Thread.Sleep(j);

                    //off the led
                    InvkSMBCtrl.BeatGpioCtrl(0);
                    Thread.Sleep(k);
                }

                Thread.Sleep(m);
            }
        }

        //設定Digital Strip Parameter
        private void SetDStripParam(LED_Strip _strip, LMode_8297 _LMode, int iSp)
        {
            // Stores strip, mode and speed so that Apply can pass them to Start_DLED_Effect. An
            // unknown strip stores nothing.
            switch (_strip)
            {
                case LED_Strip.Strip_0:
                    paramStrip0 = new ModeParam(_strip, _LMode, iSp);
                    break;

                case LED_Strip.Strip_1:
                    paramStrip1 = new ModeParam(_strip, _LMode, iSp);
                    break;

                default:
                    break;
            }
        }
        
        //設定Digital Strip Data
        private uint Set_Digital_LED_Strip(LED_Strip strip, LMode_8297 mode, Color fgColor, Color bgColor, int Brightness, int Speed, int Direction)
        {
            // Prepares a digital effect without starting it. It builds calibrated foreground and
            // background colours at the given brightness, marks and enables the strip, stops every
            // frame thread, builds the frames and saves the thread parameters. Apply then starts
            // threads for both flagged strips, which is how the other strip resumes after
            // StopFrameThread.
            uint res = 0;
            RGBCalibration strip_cal = (strip == LED_Strip.Strip_1) ? this.Cal_For_DStrip1 : this.Cal_For_DStrip0;
            myColorObj fg_Color = new myColorObj(fgColor.R, fgColor.G, fgColor.B, Brightness, strip_cal);
            myColorObj bg_Color = new myColorObj(bgColor.R, bgColor.G, bgColor.B, Brightness, strip_cal);

            switch (strip)
            {
                case LED_Strip.Strip_0:
                    this.bSetDigitalMode_0 = true;
                    Enable_DLedStripCtrl(0, true);
                    break;

                case LED_Strip.Strip_1:
                    this.bSetDigitalMode_1 = true;
                    Enable_DLedStripCtrl(1, true);
                    break;
            }

            //if exist any thread, close it
            StopFrameThread();

            // iDirection is shared by both strips, so the last call decides the LED order of
            // frames built after it.
            this.CurrentMode_IT8297 = mode;
            this.iDirection = Direction;

            switch (mode)
            {
                case LMode_8297.SWave:
                case LMode_8297.StarSlide:
                case LMode_8297.SMeteor:
                case LMode_8297.Shaking:
                case LMode_8297.DoubleMeteor:
                case LMode_8297.ColorStack_Mono:
                case LMode_8297.ColorRain_Mono:
                case LMode_8297.DWave1:
                    // For these modes, a failed build clears the strip flag so that Apply won't
                    // start threads on missing frames.
                    res = Init_DLED_Effect(strip, mode, Brightness, fg_Color, bg_Color);
                    if (res != 0)
                    {
                        if (strip == LED_Strip.Strip_0)
                            this.bSetDigitalMode_0 = false;
                        else
                            this.bSetDigitalMode_1 = false;

                        return res;
                    }
                    SetDStripParam(strip, mode, Speed);
                    break;

                case LMode_8297.Recover:
                case LMode_8297.ColorStack:
                case LMode_8297.ColorRain:
                    // Rainbow modes fill the strip's rainbow list before the frames are built,
                    // because their scenario rows reference slots 0 to 6.
                    InitRainbowColorData(strip, Brightness);

                    Init_DLED_Effect(strip, mode, Brightness, fg_Color, bg_Color);
                    SetDStripParam(strip, mode, Speed);
                    break;
            
                default:
                    return ERROR_INVALID_OPERATION;
            }

            return res;
        }

        //stop thread
        private void StopFrameThread(int iStopBit = 0x3)
        {
            // Aborts any live show or update thread of either strip and drops its reference. A
            // thread that has already ended keeps its reference until it is replaced.
            if (this.DStrip0_ShowFrameThd != null)
            {
                if (this.DStrip0_ShowFrameThd.IsAlive)
                {
                    this.DStrip0_ShowFrameThd.Abort();
                    this.DStrip0_ShowFrameThd = null;
                }
            }

            if (this.DStrip0_UpdateFrameThd != null)
            {
                if (this.DStrip0_UpdateFrameThd.IsAlive)
                {
                    this.DStrip0_UpdateFrameThd.Abort();
                    this.DStrip0_UpdateFrameThd = null;
                }
            }

            if (this.DStrip1_ShowFrameThd != null)
            {
                if (this.DStrip1_ShowFrameThd.IsAlive)
                {
                    this.DStrip1_ShowFrameThd.Abort();
                    this.DStrip1_ShowFrameThd = null;
                }
            }

            if (this.DStrip1_UpdateFrameThd != null)
            {
                if (this.DStrip1_UpdateFrameThd.IsAlive)
                {
                    this.DStrip1_UpdateFrameThd.Abort();
                    this.DStrip1_UpdateFrameThd = null;
                }
            }
        }

        //存取要送給DLED Strip0的顯示buffer
        private void access_display_buffer0(int rw, byte[] InData, ref byte[] OutData)
        {
            // rw 0 copies the current frame out into OutData, and any other value copies InData
            // in. Both directions copy STRIP0_MAX_DATA_BYTES, so the other array must be at least
            // that long; OutData is filled in place.
            lock (display_buff_token0)
            {
                if (rw == 0)
                    Array.Copy(this.strip0_display_buff, OutData, this.STRIP0_MAX_DATA_BYTES);
                else
                    Array.Copy(InData, this.strip0_display_buff, this.STRIP0_MAX_DATA_BYTES);
            }
        }

        //存取要送給DLED Strip1的顯示buffer
        private void access_display_buffer1(int rw, byte[] InData, ref byte[] OutData)
        {
            // Same as access_display_buffer0, for strip 1, under its own lock and with
            // STRIP1_MAX_DATA_BYTES.
            lock (display_buff_token1)
            {
                if (rw == 0)
                    Array.Copy(this.strip1_display_buff, OutData, this.STRIP1_MAX_DATA_BYTES);
                else
                    Array.Copy(InData, this.strip1_display_buff, this.STRIP1_MAX_DATA_BYTES);
            }
        }

        //送out data給MCU(Chan0)
        private void DStrip0_Out_LED(byte[] lBuf)
        {
            // Sends a frame as command 0x58 packets: bytes 2–3 hold the little-endian byte offset,
            // byte 4 the length, and the data starts at byte 5, at most 57 bytes per packet. A
            // 96-byte frame goes out as offset 0 length 57, then offset 57 length 39. The last
            // packet is sent even when its length is 0.
            int i2 = 0;
            int i;
            byte[] buf = new byte[0x40];
            byte ch = 0x58;

            for (i = 0; i < times1; i++)
            {
                Array.Clear(buf, 0, buf.Length);
                buf[0] = this.m_reportId;           //0xCC
                buf[1] = ch;
                buf[2] = (byte)(i2 & 0xFF);
                buf[3] = (byte)(i2 >> 8);
                buf[4] = 57;

                Array.Copy(lBuf, i2, buf, 5, 57);
                InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, buf, (byte)this.uFeatureLength);
                i2 += 57;
            }

            Array.Clear(buf, 0, buf.Length);
            buf[0] = this.m_reportId;           //0xCC
            buf[1] = ch;
            buf[2] = (byte)(i2 & 0xFF);
            buf[3] = (byte)(i2 >> 8);
            buf[4] = (byte)iLed1;

            Array.Copy(lBuf, i2, buf, 5, iLed1);
            InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, buf, (byte)this.uFeatureLength);
        }

        //送out data給MCU(Chan1)
        private void DStrip1_Out_LED(byte[] lBuf)
        {
            // Same packet scheme for strip 1 under command 0x59, using times2 and iLed2.
            int i2 = 0;
            int i;
            byte[] buf = new byte[0x40];
            byte ch = 0x59;

            for (i = 0; i < times2; i++)
            {
                Array.Clear(buf, 0, buf.Length);
                buf[0] = this.m_reportId;           //0xCC
                buf[1] = ch;
                buf[2] = (byte)(i2 & 0xFF);
                buf[3] = (byte)(i2 >> 8);
                buf[4] = 57;

                Array.Copy(lBuf, i2, buf, 5, 57);
                InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, buf, (byte)this.uFeatureLength);
                i2 += 57;
            }

            Array.Clear(buf, 0, buf.Length);
            buf[0] = this.m_reportId;           //0xCC
            buf[1] = ch;
            buf[2] = (byte)(i2 & 0xFF);
            buf[3] = (byte)(i2 >> 8);
            buf[4] = (byte)iLed2;

            Array.Copy(lBuf, i2, buf, 5, iLed2);
            InvkGHidApi.WriteDataToDevice(this.m_vid, this.m_pid, (byte)this.devHandle, buf, (byte)this.uFeatureLength);
        }

        //複製wave result
        private void CopyWaveData(int sel_strip)
        {
            // Tiles the wave pattern across the strip and writes the result into the display
            // buffer. The whole pattern is copied once per 12 LEDs, then 3 bytes of it per
            // leftover LED. For 32 LEDs that is 2 full copies plus 8 LEDs, 24 bytes.
            int ll = 0;
            int d0 = 0;
            int di = 0;
            int iLed_Times;
            int mLen;

            byte[] tmp = new byte[8];
            byte[] wav;

            if (sel_strip == 0)
            {
                ll = (int)STRIP0_MAX_LED_COUNT / 12;
                d0 = (int)STRIP0_MAX_LED_COUNT % 12;

                wav = DStrip0_WavObj.GetWaveData1();
                mLen = wav.Length;

                for (iLed_Times = 0; iLed_Times < ll; iLed_Times++)
                {
                    Array.Copy(wav, 0, strip0_wave_buff, di, mLen);
                    di += mLen;
                }

                Array.Copy(wav, 0, strip0_wave_buff, di, d0 * 3);

                this.access_display_buffer0(1, strip0_wave_buff, ref tmp);
            }
            else
            {
                ll = (int)STRIP1_MAX_LED_COUNT / 12;
                d0 = (int)STRIP1_MAX_LED_COUNT % 12;

                //V5011, waveburn.biN
                if (chip_ver == ChipVer.AX
                    || (chip_ver == ChipVer.BX && m_LedId == 18874495))
                {
                    // AX chips, and BX with one specific LED id, use GetWaveData for strip 1.
                    // Other BX boards use GetWaveData1, as strip 0 does.
                    wav = DStrip1_WavObj.GetWaveData();
                }
                else
                {
                    wav = DStrip1_WavObj.GetWaveData1();
                }
                
                mLen = wav.Length;

                for (iLed_Times = 0; iLed_Times < ll; iLed_Times++)
                {
                    Array.Copy(wav, 0, strip1_wave_buff, di, mLen);
                    di += mLen;
                }

                Array.Copy(wav, 0, strip1_wave_buff, di, d0 * 3);

                // tmp is not read when rw is 1; only the wave buffer is copied in.
                this.access_display_buffer1(1, strip1_wave_buff, ref tmp);
            }
        }

        //show frame到OutLED(MCU) (strip0) 0xCC 0x58
        private void show_frame_thread0(Object _obj)
        {
            // Every 20 ms, copies the display buffer under lock and sends it out, until aborted.
            // The local buffer is sized from the LED count when the thread starts.
            uint led_Max = this.STRIP0_MAX_LED_COUNT;

            int iData = (int)led_Max * 3;

            byte[] tmp = new byte[8];
            byte[] strip_buf = new byte[iData];

            LogFile.wrLog("[msg_111]: show_frame_thread0 is called.", false);

            while (true)
            {
                this.access_display_buffer0(0, tmp, ref strip_buf);

                DStrip0_Out_LED(strip_buf);
                Thread.Sleep(20);
            }
        }

        //Ref rainbow到display buffer (strip0) 
        private void udpate_frame_thread0(Object _obj)
        {
            // For wave modes the delay is speed divided by 30 / wStep: speed 165 with wStep 3
            // gives 165 / 10 = 16 ms, and wStep 0 ends the thread at once. Other modes sleep for
            // the raw speed value between frames.
            ModeParam dp = (ModeParam)_obj;
            int sleepTime = 0;
            int i = 0;
            byte[] display_buff = new byte[8];

            LogFile.wrLog("[msg_119]: udpate_frame_thread0 is called. ", false);

            if (dp.mode == LMode_8297.SWave || dp.mode == LMode_8297.DWave1)
            {
                //check wstep
                if (DStrip0_WavObj.wStep == 0)
                    return;

                int iDirectSpeed = 30 / DStrip0_WavObj.wStep;
                sleepTime = dp.speed / iDirectSpeed;
            }
            else
            {
                sleepTime = dp.speed;
            }
            
            while (true)
            {
                //圖形變化control by mode
                if (dp.mode == LMode_8297.SWave)
                {
                    // SWave regenerates the frame from the wave object on every tick. Other modes
                    // step through lstDLedScene0 and wrap to frame 0 after the last frame.
                    this.CopyWaveData(0);
                }
                else
                {
                    byte[] src = this.lstDLedScene0[i];

                    this.access_display_buffer0(1, src, ref display_buff);

                    if (i < this.lstDLedScene0.Count - 1)
                        ++i;
                    else
                        i = 0;
                }

                Thread.Sleep(sleepTime);
            }
        }

        //show frame到OutLED(MCU) (strip1) 0xCC 0x59
        private void show_frame_thread1(Object _obj)
        {
            // Same loop as show_frame_thread0 for strip 1: copy under lock, send as 0x59 packets,
            // sleep 20 ms.
            uint led_Max = this.STRIP1_MAX_LED_COUNT;

            int iData = (int)led_Max * 3;

            byte[] tmp = new byte[8];
            byte[] strip_buf = new byte[iData];

            while (true)
            {
                access_display_buffer1(0, tmp, ref strip_buf);

                DStrip1_Out_LED(strip_buf);
                Thread.Sleep(20);
            }
        }

        //Ref rainbow到display buffer (strip1) 
        private void udpate_frame_thread1(Object _obj)
        {
            // Strip 1 divides speed by wStep directly: speed 165 with wStep 5 gives 33 ms. Both
            // SWave and DWave1 regenerate from the wave object on every tick; other modes cycle
            // through lstDLedScene1.
            ModeParam dp = (ModeParam)_obj;
            int sleepTime = 0;
            int i = 0;
            byte[] display_buff = new byte[8];

            if (dp.mode == LMode_8297.SWave || dp.mode == LMode_8297.DWave1)
            {
                //check wstep
                if (DStrip1_WavObj.wStep == 0)
                    return;

                sleepTime = dp.speed / DStrip1_WavObj.wStep;
            }
            else
            {
                sleepTime = dp.speed;
            }
            
            while (true)
            {
                if (dp.mode == LMode_8297.SWave || dp.mode == LMode_8297.DWave1)
                {
                    this.CopyWaveData(1);
                }
                else
                {
                    byte[] src = this.lstDLedScene1[i];

                    this.access_display_buffer1(1, src, ref display_buff);

                    if (i < this.lstDLedScene1.Count - 1)
                        ++i;
                    else
                        i = 0;
                }

                Thread.Sleep(sleepTime);
            }
        }

        //轉換功用, uint32轉Color
        private Color UIntToColor(uint _uColor)
        {
            // Splits a 0xAARRGGBB value; for example, 0x00FF8000 gives alpha 0, red 255, green
            // 128, blue 0.
            byte a = (byte)(_uColor >> 24);
            byte r = (byte)(_uColor >> 16);
            byte g = (byte)(_uColor >> 8);
            byte b = (byte)(_uColor >> 0);

            return Color.FromArgb(a, r, g, b);
        }

        //wave mode 5
        private void swave_mode1_thread(Object _obj)
        {
            // Turns divisions 0..3 into a moving wave by rewriting setting_data: colour mode 1 at
            // full brightness, with divisions 4..7 cleared once. Each tick, four colours from
            // strip 1's wave object are written to divisions 0..3 and applied. SetLedEffect aborts
            // this thread before it edits setting_data itself.
            int speed = (int)_obj;
            int iDivs = 4;

            Color[] cArray = new Color[iDivs];

            this.setting_data.Mode_Sel = 1;
            this.setting_data.MaxBrightness = 100;
            this.setting_data.wTime_base0 = 0;

            ClearIT8297Parameter(4);

            while (true)
            {
                DStrip1_WavObj.GetColorArray(iDivs, ref cArray);

                for (int i = 0; i < iDivs; i++)
                {
                    this.setting_data.Zone_Sel0 = (uint)Math.Pow(2, i);
                    // Each division gets its own one-hot Zone_Sel0 and colour; ToArgb leaves the
                    // alpha byte in the top 8 bits.
                    this.setting_data.dwColor0 = (uint)cArray[i].ToArgb();

                    write_to_mcu(i);
                }

                // Apply also restarts the threads of any flagged digital strip, so they restart on
                // every tick of this loop.
                Apply(-1);

                Thread.Sleep(speed);
            }
        }
    }
}
