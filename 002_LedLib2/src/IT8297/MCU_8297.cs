/*
 * Drives an RGB LED controller through HID feature reports. Every 64-byte buffer starts with the
 * report id and a command byte. Effect settings are built into a DataFormat_8297 value, marshalled
 * into the report for one division by write_to_mcu, and made visible by an Apply report.
 * SetLedEffect is the main entry point and picks timing rows from the speed tables by speed level.
 * The two digital strips are animated in software: Set_Digital_LED_Strip prebuilds frames, then
 * Apply starts an update thread that writes a locked display buffer and a show thread that sends
 * it every 20 ms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using LedLib2.LED_V4;

namespace LedLib2.IT8297
{
    /// <summary>
    /// One instance holds the state for one opened device handle. Its fields are shared between the
    /// public calls and the background threads kept in the six thread fields below. Of the public
    /// methods, only SetLedEffect takes lockObj3.
    /// </summary>
    public class MCU_8297
    {
        /// <summary>
        /// Status codes returned as uint by most methods. ERROR_INVALID_OPERATION is also stored in
        /// uConnected to mark an instance that has no usable device, and most public methods check
        /// for that first.
        /// </summary>
        internal const uint ERROR_SUCCESS = 0;
        internal const uint ERROR_INVALID_OPERATION = 0x10DD;
        /// <summary>
        /// Base command byte for per-division setting reports: the report for division d uses
        /// command 32 + d, so divisions 0 to 7 use commands 0x20 to 0x27.
        /// </summary>
        internal const int GROUP_LED_COUT = 32;
        internal const int MAX_OUT_LED = 17;
        /// <summary>
        /// The seven rainbow colours as 0xRRGGBB. InitRainbowColorData builds the same seven
        /// colours, in this order, from literal components. COLOR_BLUE's value 0xff is also used by
        /// SetLedEffect as a zone mask with all eight low bits set.
        /// </summary>
        private const uint COLOR_RED = 0xff0000;
        private const uint COLOR_ORANGE = 0xff7f00;
        private const uint COLOR_YELLOW = 0xffff00;
        private const uint COLOR_GREEN = 0x00ff00;
        private const uint COLOR_BLUE = 0x0000ff;
        private const uint COLOR_INDIGO = 0x4b0082;
        private const uint COLOR_PURPLE = 0x9400D3;

        /// <summary>
        /// Maps a brightness level 0 to 9 to the MaxBrightness byte sent to the controller; for
        /// example, level 0 gives 15 and level 9 gives 100. IsValid_Brightness turns an
        /// out-of-range level into 6, which gives 70.
        /// </summary>
        public static byte[] LedBrightness = new byte[10] { 15, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
        /// <summary>
        /// One row per speed level 0 to 9 for the pulse mode; columns 0, 1 and 2 go to wTime_base0,
        /// wTime_base1 and wTime_base2. Row 0 holds the largest times and row 9 the smallest.
        /// LoadSpeedValFromXml can overwrite rows from the Breathing section of sp.xml, and the
        /// table is static, so every instance sees the change.
        /// </summary>
        public static int[,] PluseTiming = new int[10, 3] {
            {1600,1600,200},{1400,1400,200},{1200,1200,200},{1000,1000,200},{900,900,200}
            ,{800,800,200},{700,700,200},{600,600,200},{500,500,200},{400,400,200}
        };
        /// <summary>
        /// Flash timing per speed level, written to wTime_base0..2 by SetLedEffect. FlashThread
        /// also reads it as millisecond sleeps: column 0 on, column 1 off, and column 2 minus both
        /// as the pause. For example, row 5 gives 100, 100 and a 1200 ms pause.
        /// </summary>
        public static int[,] FlashTiming = new int[10, 3] {
            {100,100,2400},{100,100,2200},{100,100,2000},{100,100,1800},{100,100,1600}
            ,{100,100,1400},{100,100,1200},{100,100,1000},{100,100,800},{100,100,600}
        };
        /// <summary>
        /// Same layout as FlashTiming, used for the DFlash mode, where the device report also sets
        /// CtrlOem0 to 2. Each row's column 2 is 200 larger than the matching FlashTiming row.
        /// </summary>
        public static int[,] DFlashTiming = new int[10, 3] {
            {100,100,2600},{100,100,2400},{100,100,2200},{100,100,2000},{100,100,1800}
            ,{100,100,1600},{100,100,1400},{100,100,1200},{100,100,1000},{100,100,800}
        };
        /// <summary>
        /// Two columns per speed level for ColorCycle, written to wTime_base0 and wTime_base1. Row
        /// 0 stands out at 2400/2200, and from row 1 on each row drops by 100 in both columns.
        /// </summary>
        public static int[,] CycleTiming = new int[10, 2] {
            {2400,2200},{1100,900},{1000,800},{900,700},{800,600}
            ,{700,500},{600,400},{500,300},{400,200},{300,100}
        };
        /// <summary>
        /// One value per speed level for the software wave modes. The value becomes
        /// ModeParam.speed, and the update threads divide it by a step count to get the frame
        /// delay. Start_SWaveMode1 also divides it to get its own loop delay.
        /// </summary>
        public static int[] WaveTiming = new int[10] { 300, 250, 205, 165, 130, 100, 75, 55, 40, 30 };
        /// <summary>
        /// For the scene-based digital modes, each value is passed as Speed and used unchanged as
        /// the millisecond sleep between frames in the update thread. For example, StarSlide at
        /// level 0 shows a new frame every 230 ms and at level 9 every 10 ms.
        /// </summary>
        public static int[] StarSlideTiming = new int[10] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };
        public static int[] MeteorTiming = new int[10] { 150, 130, 110, 90, 70, 50, 35, 20, 15, 10 };
        public static int[] ShakingTiming = new int[10] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };
        public static int[] ExplodeTiming = new int[10] { 1800, 1600, 1400, 1200, 1000, 800, 700, 600, 500, 400 };
        public static int[] RecoverTiming = new int[10] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };
        public static int[] DoubleMeteorTiming = new int[10] { 150, 130, 110, 90, 70, 50, 35, 20, 15, 10 };
        public static int[] ColorStackTiming = new int[10] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };
        /// <summary>
        /// Colour rain frame delays per speed level, ranging from 140 ms at level 0 to 30 ms at
        /// level 9.
        /// </summary>
        public static int[] ColorRainTiming = new int[10] { 140, 125, 110, 95, 80, 70, 60, 50, 40, 30 };
        /// <summary>
        /// Set to true only after LoadSpeedValFromXml found the file and read every section without
        /// an exception. A missing file or an exception leaves it unchanged.
        /// </summary>
        public static bool bSpXmlLoaded2 = false;
        /// <summary>
        /// Static path to sp.xml, shared by all instances. The first constructor to run sets it
        /// from its cur_path, and later instances keep that first path.
        /// </summary>
        private static string spXml2 = "";

        /// <summary>
        /// Chip revision read from the info report. Direct control of strip 1 and the separate
        /// strip 1 calibration are used only on BX.
        /// </summary>
        public enum ChipVer
        {
            AX = 0,
            BX = 1
        }

        /// <summary>
        /// Zero means connected. The constructor sets it to ERROR_INVALID_OPERATION when the handle
        /// is -1 or the info read does not return exactly 1.
        /// </summary>
        public uint uConnected { get; private set; }
        /// <summary>
        /// Set by GetFwVersion from the info report's FW_Ver with its byte order reversed.
        /// </summary>
        public uint uFwVer { get; private set; }
        /// <summary>
        /// In this class it is only read and cleared by Apply.
        /// </summary>
        public bool bClearParam { get; set; }
        /// <summary>
        /// ASCII product text from the info report with trailing NUL characters trimmed.
        /// </summary>
        public string ProductString { get; private set; }
        public MCU_8297.ChipVer chip_ver { get; private set; }

        /// <summary>
        /// Vendor and product ids passed to every HID read and write in this class.
        /// </summary>
        private ushort m_vid = 0x048d;          //vid
        private ushort m_pid = 0x8297;          //pid
        private ushort devUp = 0xff89;          //IC controller upload interface      
        /// <summary>
        /// First byte of every report this class sends.
        /// </summary>
        private byte m_reportId = 0xCC;         //IC controller report id
        /// <summary>
        /// Filled by GetMcuInfo with the info report and then marshalled into it8297_info.
        /// </summary>
        private byte[] info_array = new byte[64];
        /// <summary>
        /// Shared scratch report reused by write_to_mcu, Beat_Enable, Run_Random and
        /// CalibrateShowColor. swave_mode1_thread also reaches it through write_to_mcu, so its
        /// contents last only until the next write.
        /// </summary>
        private byte[] setting_buf = new byte[64];
        /// <summary>
        /// The value -1 means no device. Otherwise it is cast to byte for every HID call.
        /// </summary>
        private int devHandle = -1;             //HID handle;
        /// <summary>
        /// Last accepted speed level. Valid_Speed falls back to it for out-of-range input, and
        /// FlashThread reads it once when it starts.
        /// </summary>
        private int sp_level = 5;               //speed lever
        /// <summary>
        /// LED configuration id of the board, compared with fixed values to choose strip LED counts
        /// and wave data.
        /// </summary>
        private uint m_LedId;                   //mainboard led ids
        /// <summary>
        /// LED counts per digital strip. They are set through get_max_count when output counts are
        /// sent, and to 6 or 0 for particular boards. Init_DLED_Effect sizes the frame buffers as
        /// count × 3 bytes.
        /// </summary>
        private uint STRIP0_MAX_LED_COUNT;
        private uint STRIP1_MAX_LED_COUNT;
        /// <summary>
        /// Makes the first Enable_DLedStripCtrl call always send its report, whatever the cached
        /// bits hold.
        /// </summary>
        private bool bFirstRun = true;
        private string current_path = "";
        /// <summary>
        /// Serialises SetLedEffect calls. The other methods that change setting_data do not take
        /// it.
        /// </summary>
        private object lockObj3 = new object();
        /// <summary>
        /// Separate locks for the strip 0 and strip 1 display buffers, shared by each strip's show
        /// thread and update thread.
        /// </summary>
        private object display_buff_token0 = new object();
        private object display_buff_token1 = new object();

        //byte is used in order to read data 
        private IT8297_Info it8297_info = new IT8297_Info();
        /// <summary>
        /// Working settings for the division being written. SetLedEffect replaces it on each call;
        /// SetBrightness, SetSpeed and swave_mode1_thread change fields of the current value in
        /// place.
        /// </summary>
        private DataFormat_8297 setting_data = new DataFormat_8297();
        /// <summary>
        /// Cached digital strip control bits: bit 0 for strip 0 and bit 1 for strip 1. It is sent
        /// with command 0x32.
        /// </summary>
        private byte strip_ctrl_bit;

        //for digital LED
        private List<byte[]> lstDLedScene0 = new List<byte[]>();
        /// <summary>
        /// Prebuilt frames for strip 0 and strip 1. Each byte array is one whole-strip frame of LED
        /// count × 3 bytes, built from one scenario line by Init_DLED_Effect and shown in list
        /// order by the update thread.
        /// </summary>
        private List<byte[]> lstDLedScene1 = new List<byte[]>();
        /// <summary>
        /// Seven calibrated rainbow colours per strip. The digit characters '0' to '6' in a
        /// scenario token index into these lists.
        /// </summary>
        private List<myColorObj> lstRainbow0 = new List<myColorObj>(7);
        private List<myColorObj> lstRainbow1 = new List<myColorObj>(7);
        /// <summary>
        /// Wave generators for each strip. CopyWaveData reads their pattern, and the update threads
        /// read wStep.
        /// </summary>
        private WaveObject DStrip0_WavObj = new WaveObject();
        private WaveObject DStrip1_WavObj = new WaveObject();
        /// <summary>
        /// Direct-control helpers for each strip, used by the init_dstrip_direct_control,
        /// dstrip_direct_control_start, dstrip_direct_control_end and update_ddc_buffer methods.
        /// </summary>
        private DC_DLED dcStrip0 = new DC_DLED(LED_Strip.Strip_0);
        private DC_DLED dcStrip1 = new DC_DLED(LED_Strip.Strip_1);
        /// <summary>
        /// The frame currently shown on each strip. It is written by update threads or CopyWaveData
        /// and read by the show threads, always under the matching token lock except for FillColor
        /// and clear_dstrip_for_dc.
        /// </summary>
        private byte[] strip0_display_buff;
        private byte[] strip1_display_buff;
        /// <summary>
        /// Scratch buffers where CopyWaveData tiles the wave pattern before copying it into the
        /// display buffer.
        /// </summary>
        private byte[] strip0_wave_buff;
        private byte[] strip1_wave_buff;
        /// <summary>
        /// Frame size in bytes, LED count × 3, used as the copy length by access_display_buffer0/1.
        /// Both display and out buffers must be at least this long.
        /// </summary>
        private int STRIP0_MAX_DATA_BYTES;
        private int STRIP1_MAX_DATA_BYTES;
        /// <summary>
        /// Whole scenario groups that fit on the strip and the leftover LEDs. For example, 32 LEDs
        /// with a group of 10 gives out_times 3 and led_remainder 2.
        /// </summary>
        private int out_times;
        private int led_remainder;
        /// <summary>
        /// Full 57-byte reports and tail bytes per frame for strip 0 (times1, iLed1) and strip 1
        /// (times2, iLed2). For example, 32 LEDs gives 96 bytes, which is 1 full report and a
        /// 39-byte tail.
        /// </summary>
        private int times1;
        private int iLed1;
        private int times2;
        private int iLed2;
        /// <summary>
        /// LEDs per scenario pattern, read from the group_led_count attribute of the selected
        /// scenario node.
        /// </summary>
        private int group_led_count;
        /// <summary>
        /// Zero keeps a scenario group in token order; any other value reverses it.
        /// </summary>
        private int iDirection;
        /// <summary>
        /// Division chosen by SetCalibrationDivis. The calibration methods accept 1, 4, 5 and 6,
        /// which map to byte offsets 12, 8, 0 and 4 of the calibration arrays.
        /// </summary>
        private int calibr_divis = 0;            //dstrip selected for color calibration
        /// <summary>
        /// Four 4-byte slots of colour-order bytes. cal_strip_default starts from the info report;
        /// cal_strip is the working copy that SetStripPinDefine sends.
        /// </summary>
        private byte[] cal_strip_default = new byte[16];
        private byte[] cal_strip = new byte[16];

        /// <summary>
        /// Speed levels most recently given for divisions 5 and 6. Init_DLED_Effect passes them to
        /// the wave objects.
        /// </summary>
        private int strip0_speed_lv = 0;
        private int strip1_speed_lv = 0;

        private System.Threading.Thread FlashThd;
        private System.Threading.Thread DStrip0_ShowFrameThd;
        private System.Threading.Thread DStrip0_UpdateFrameThd;
        private System.Threading.Thread DStrip1_ShowFrameThd;
        private System.Threading.Thread DStrip1_UpdateFrameThd;
        private System.Threading.Thread SWaveMode1Thd;
        /// <summary>
        /// Mode, strip and speed saved by SetDStripParam. Apply passes them to Start_DLED_Effect to
        /// restart the frame threads.
        /// </summary>
        private ModeParam paramStrip0;
        private ModeParam paramStrip1;
        /// <summary>
        /// When true, every digit token in a scenario uses the foreground colour instead of a
        /// rainbow entry.
        /// </summary>
        private bool bColorToMonoc;                  //for 7/8 color stack/rain monochrome
        /// <summary>
        /// Set by Set_Digital_LED_Strip and cleared by non-digital modes. Apply restarts a strip's
        /// frame threads only while its flag is true.
        /// </summary>
        private bool bSetDigitalMode_0 = false;
        private bool bSetDigitalMode_1 = false;
        /// <summary>
        /// Set only after a successful info read. Init_DLED_Effect loads the embedded scenario XML
        /// from it.
        /// </summary>
        private System.Reflection.Assembly _assembly;
        /// <summary>
        /// Report length passed to each HID write, cast to byte.
        /// </summary>
        private ushort uFeatureLength;
        private MBIdentify MbId2;
        /// <summary>
        /// Records the last mode passed to Set_Digital_LED_Strip.
        /// </summary>
        private LMode_8297 CurrentMode_IT8297;
        /// <summary>
        /// Per-strip colour calibration filled from the info report and passed into every
        /// myColorObj built for that strip.
        /// </summary>
        public RGBCalibration Cal_For_DStrip0 = new RGBCalibration();
        public RGBCalibration Cal_For_DStrip1 = new RGBCalibration();


        /// <summary>
        /// Stores the handle and board details, then reads the info report. Only a GetMcuInfo
        /// result of exactly 1 counts as success: uConnected stays 0, the assembly is kept for
        /// resource loading, and the speed tables are refreshed. Any other result, or a handle of
        /// -1, leaves the instance marked as not connected.
        /// </summary>
        public MCU_8297(int iHandle, ushort FeatrueLen, uint uLedId, MBIdentify _mbid, string cur_path)
        {
            int iBytes = 0;
            devHandle = iHandle;
            uFeatureLength = FeatrueLen;
            uFwVer = 0;
            bClearParam = false;
            uConnected = 0;
            m_LedId = uLedId;
            MbId2 = _mbid;
            ProductString = "";
            current_path = cur_path;
            chip_ver = ChipVer.AX;             //first set AX configure,after get mcu info replace it.            

            // Only the first instance sets the shared path, because later constructors find it
            // non-empty.
            if (spXml2 == "")
            {
                spXml2 = current_path + "sp.xml";
            }

            if (devHandle != -1)
            {
                // GetMcuInfo also parses the info report, which sets chip_ver, the strip LED
                // counts and the calibration data before anything else runs.
                iBytes = GetMcuInfo();
                if (iBytes == 1)
                {
                    _assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    // The return value is ignored. A missing or bad sp.xml leaves the built-in or
                    // previously loaded tables in place.
                    LoadSpeedValFromXml();
                    return;
                }

                uConnected = ERROR_INVALID_OPERATION;
                return;
            }
            else
            {
                uConnected = ERROR_INVALID_OPERATION;
                return;
            }
        }

        /// <summary>
        /// Always returns false without touching the device; the connection is made through the
        /// handle given to the constructor.
        /// </summary>
        public bool Connect()
        {
            return false;
        }

        /// <summary>
        /// Returns true only when the HID layer reports a positive result for this vid/pid.
        /// </summary>
        public bool Disconnect()
        {
            if (InvkGHidApi.DisconnectDevice(m_vid, m_pid, 0) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Overwrites the static timing tables from sp.xml, one section per effect. Within a
        /// section, the sp nodes are read in document order into rows 0, 1, 2 and so on. A node
        /// whose values do not all parse is skipped without using a row. A missing attribute, or
        /// more than ten valid nodes, throws. The exception is caught, but rows written before it
        /// keep their new values.
        /// </summary>
        public static uint LoadSpeedValFromXml()
        {
            uint uRes = ERROR_SUCCESS;

            try
            {
                System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();

                // A missing file returns before any table is changed.
                if (!System.IO.File.Exists(spXml2))
                {
                    LogFile.wrLog("[warr_173]: sp.xml is not found.", true);
                    return ERROR_INVALID_OPERATION;
                }
                xdoc.Load(spXml2);

                System.Xml.XmlNodeList nList;
                int index;
                //pulse
                nList = xdoc.SelectNodes("html/IT8297/Breathing/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    int num_1 = 0;
                    int num_2 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    string val_1 = xn.Attributes["wtBase1"].Value;
                    string val_2 = xn.Attributes["wtBase2"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);
                    bool bRes_1 = int.TryParse(val_1, out num_1);
                    bool bRes_2 = int.TryParse(val_2, out num_2);

                    // The row is written and the index advanced only when all three values parse.
                    // For example, nodes valid, bad, valid fill rows 0 and 1 and leave rows 2 to 9
                    // unchanged.
                    if (bRes_0 && bRes_1 && bRes_2)
                    {
                        PluseTiming[index, 0] = num_0;
                        PluseTiming[index, 1] = num_1;
                        PluseTiming[index, 2] = num_2;
                        index++;
                    }

                }

                //flash
                nList = xdoc.SelectNodes("html/IT8297/Flash/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    int num_1 = 0;
                    int num_2 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    string val_1 = xn.Attributes["wtBase1"].Value;
                    string val_2 = xn.Attributes["wtBase2"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);
                    bool bRes_1 = int.TryParse(val_1, out num_1);
                    bool bRes_2 = int.TryParse(val_2, out num_2);

                    if (bRes_0 && bRes_1 && bRes_2)
                    {
                        FlashTiming[index, 0] = num_0;
                        FlashTiming[index, 1] = num_1;
                        FlashTiming[index, 2] = num_2;
                        index++;
                    }
                }

                //dflash
                nList = xdoc.SelectNodes("html/IT8297/DFlash/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    int num_1 = 0;
                    int num_2 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    string val_1 = xn.Attributes["wtBase1"].Value;
                    string val_2 = xn.Attributes["wtBase2"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);
                    bool bRes_1 = int.TryParse(val_1, out num_1);
                    bool bRes_2 = int.TryParse(val_2, out num_2);

                    if (bRes_0 && bRes_1 && bRes_2)
                    {
                        DFlashTiming[index, 0] = num_0;
                        DFlashTiming[index, 1] = num_1;
                        DFlashTiming[index, 2] = num_2;
                        index++;
                    }
                }

                //cycle
                nList = xdoc.SelectNodes("html/IT8297/Cycle/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    int num_1 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    string val_1 = xn.Attributes["wtBase1"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);
                    bool bRes_1 = int.TryParse(val_1, out num_1);

                    if (bRes_0 && bRes_1)
                    {
                        CycleTiming[index, 0] = num_0;
                        CycleTiming[index, 1] = num_1;
                        index++;
                    }
                }

                //wave
                nList = xdoc.SelectNodes("html/IT8297/Wave/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);

                    if (bRes_0)
                    {
                        WaveTiming[index] = num_0;
                        index++;
                    }
                }


                //StarSlide
                nList = xdoc.SelectNodes("html/IT8297/StarSlide/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);

                    if (bRes_0)
                    {
                        StarSlideTiming[index] = num_0;
                        index++;
                    }
                }

                //Meteor
                nList = xdoc.SelectNodes("html/IT8297/Meteor/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);

                    if (bRes_0)
                    {
                        MeteorTiming[index] = num_0;
                        index++;
                    }
                }

                //Shaking
                nList = xdoc.SelectNodes("html/IT8297/Shaking/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);

                    if (bRes_0)
                    {
                        ShakingTiming[index] = num_0;
                        index++;
                    }
                }

                //Explode
                nList = xdoc.SelectNodes("html/IT8297/Explode/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);

                    if (bRes_0)
                    {
                        ExplodeTiming[index] = num_0;
                        index++;
                    }
                }

                //Recover
                nList = xdoc.SelectNodes("html/IT8297/Recover/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);

                    if (bRes_0)
                    {
                        RecoverTiming[index] = num_0;
                        index++;
                    }
                }


                //DoubleMeteor
                nList = xdoc.SelectNodes("html/IT8297/DoubleMeteor/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);

                    if (bRes_0)
                    {
                        DoubleMeteorTiming[index] = num_0;
                        index++;
                    }
                }

                //ColorStack
                nList = xdoc.SelectNodes("html/IT8297/ColorStack/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);

                    if (bRes_0)
                    {
                        ColorStackTiming[index] = num_0;
                        index++;
                    }
                }

                //ColorRain
                nList = xdoc.SelectNodes("html/IT8297/ColorRain/sp");
                index = 0;
                foreach (System.Xml.XmlNode xn in nList)
                {
                    int num_0 = 0;
                    string val_0 = xn.Attributes["wtBase0"].Value;
                    bool bRes_0 = int.TryParse(val_0, out num_0);

                    if (bRes_0)
                    {
                        ColorRainTiming[index] = num_0;
                        index++;
                    }
                }


                // Reached only after every section is read without an exception.
                bSpXmlLoaded2 = true;
            }
            catch (Exception ex)
            {
                // A failure part way through leaves earlier sections and rows updated.
                LogFile.wrLog("[ex527]: LoadSpeedVal(), " + ex.Message, true);
                uRes = ERROR_INVALID_OPERATION;
            }
            return uRes;
        }

        /// <summary>
        /// Writes Static mode with colour 0, speed 0 and brightness level 9. With -1, the report
        /// for division 0 gets the all-zone mask and is applied at once. With a real division, only
        /// that division's report is written, so the caller must call Apply afterwards.
        /// </summary>
        public uint TurnOffLed(int iDivis = -1)
        {
            uint uRes = ERROR_SUCCESS;
            bool bApplyNow = true;

            if (uConnected == ERROR_INVALID_OPERATION)
            {
                return uConnected;
            }

            if (iDivis != -1)
            {
                bApplyNow = false;
            }

            uRes = SetLedEffect(LMode_8297.Static, 0, 0, 9, iDivis, bApplyNow);
            return uRes;
        }

        /// <summary>
        /// A mode and colour on all divisions, applied at once (the condition colour bands).
        /// </summary>
        public uint SetLedEffect(LMode_8297 mode, int iColor)
        {
            // Speed -1 keeps the previous sp_level through Valid_Speed, and brightness -1 leaves
            // MaxBrightness at its fresh default. Division -1 writes division 0's report with the
            // all-zone mask.
            return SetLedEffect(mode, iColor, -1, -1, -1, true);
        }

        //divisions == -1 means that MO_1/2/3.
        //divisions == -1 表示使用設定 MO_1/2/3
        public uint SetLedEffect(LMode_8297 mode, int iColor, int speed_Lv, int Brightness_Lv, int Divisions = -1, bool bApplyNow = false)
        {
            // Builds one division's settings from the mode and the speed and brightness levels,
            // writes them with write_to_mcu, and applies them when bApplyNow is true. Divisions 5
            // and 6 are the digital strips: modes 100 to 110 there are animated by software
            // threads that Apply starts. Other modes on those divisions stop the threads and hand
            // the strip back to the controller.
            uint uRes = ERROR_SUCCESS;
            lock (lockObj3)
            {
                int iapply_div = 0;
                LED_Strip _strip = LED_Strip.Strip_0;

                // Returning inside the lock releases it when the method exits.
                if (uConnected == ERROR_INVALID_OPERATION)
                {
                    return ERROR_INVALID_OPERATION;
                }

                // A fresh value each call, so no field from the previous mode carries over. The
                // methods that change fields in place, such as SetBrightness, work on whatever
                // this call left.
                setting_data = new DataFormat_8297();

                // The beat flash thread of an earlier beat mode is stopped before any new mode.
                if (FlashThd != null && FlashThd.IsAlive == true)
                {
                    FlashThd.Abort();
                    FlashThd = null;
                }

                // The software wave thread would otherwise keep overwriting divisions 0 to 3 with
                // its own colours.
                if (SWaveMode1Thd != null && SWaveMode1Thd.IsAlive == true)
                {
                    SWaveMode1Thd.Abort();
                    SWaveMode1Thd = null;
                }

                // Division -1 clears both strip control bits (CtrlBit 2) and both digital flags,
                // so a later Apply does not restart any frame threads.
                if (Divisions == -1)
                {
                    Enable_DLedStripCtrl(2, false);
                    bSetDigitalMode_0 = false;
                    bSetDigitalMode_1 = false;
                }
                else
                {
                    // A mode outside 100 to 110 on division 5 or 6 stops that strip's threads and
                    // clears its control bit, so the strip shows the controller's own effect.
                    if ((int)mode < 100 || (int)mode > 110)
                    {
                        switch (Divisions)
                        {
                            case 5:
                                bSetDigitalMode_0 = false;
                                StopFrameThread(1);
                                Enable_DLedStripCtrl(0, false);
                                break;
                            case 6:
                                bSetDigitalMode_1 = false;
                                StopFrameThread(2);
                                Enable_DLedStripCtrl(1, false);
                                break;
                        }
                    }
                }

                // Division 5 is strip 0 and division 6 is strip 1. Any other division keeps _strip
                // at Strip_0 and stores no strip speed.
                switch (Divisions)
                {
                    case 5:
                        _strip = LED_Strip.Strip_0;
                        strip0_speed_lv = speed_Lv;
                        break;
                    case 6:
                        _strip = LED_Strip.Strip_1;
                        strip1_speed_lv = speed_Lv;
                        break;
                }

                if (Divisions == -1)
                {
                    // The value 0xff sets all eight zone bits.
                    setting_data.Zone_Sel0 = COLOR_BLUE;
                }
                else
                {
                    // One bit per division; for example, division 5 gives 2^5 = 32 (0x20).
                    setting_data.Zone_Sel0 = (uint)Math.Pow(2, Divisions);
                }

                // Out-of-range speeds keep the previous sp_level. The digital cases below index
                // their tables with speed_Lv directly, not with sp_level.
                sp_level = Valid_Speed(speed_Lv);

                switch (mode)
                {
                    // Static has no timing; MaxBrightness is set only when a level is given,
                    // otherwise it keeps the fresh default.
                    case LMode_8297.Static:
                        setting_data.Mode_Sel = (byte)mode;
                        setting_data.wTime_base0 = 0;

                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        break;
                    // Pulse uses a fixed MaxBrightness of 90 and ignores Brightness_Lv.
                    case LMode_8297.Pulse:
                        setting_data.Mode_Sel = (byte)mode;
                        setting_data.wTime_base0 = (ushort)PluseTiming[sp_level, 0];
                        setting_data.wTime_base1 = (ushort)PluseTiming[sp_level, 1];
                        setting_data.wTime_base2 = (ushort)PluseTiming[sp_level, 2];
                        setting_data.MaxBrightness = 90;
                        setting_data.CtrlVal0 = 0;
                        setting_data.CtrlVal1 = 1;
                        break;
                    // Flash and DFlash send the same Mode_Sel value; only CtrlOem0 differs, 1 for
                    // Flash and 2 for DFlash, along with the timing table used.
                    case LMode_8297.Flash:
                        setting_data.Mode_Sel = (byte)mode;
                        sp_level = Valid_Speed(speed_Lv);
                        setting_data.wTime_base0 = (ushort)FlashTiming[sp_level, 0];
                        setting_data.wTime_base1 = (ushort)FlashTiming[sp_level, 1];
                        setting_data.wTime_base2 = (ushort)FlashTiming[sp_level, 2];
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.CtrlVal0 = 0;
                        setting_data.CtrlVal1 = 1;
                        setting_data.CtrlOem0 = 0x01;
                        break;
                    case LMode_8297.DFlash:
                        setting_data.Mode_Sel = (byte)LMode_8297.Flash;
                        setting_data.wTime_base0 = (ushort)DFlashTiming[sp_level, 0];
                        setting_data.wTime_base1 = (ushort)DFlashTiming[sp_level, 1];
                        setting_data.wTime_base2 = (ushort)DFlashTiming[sp_level, 2];
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.CtrlVal0 = 0;
                        setting_data.CtrlVal1 = 1;
                        setting_data.CtrlOem0 = 0x02;
                        break;
                    // No Mode_Sel is set here, so the report keeps its default mode. The flashing
                    // comes from the thread, which reads sp_level as already validated above.
                    case LMode_8297.FlashUseBeatMode:
                    case LMode_8297.DFlashUseBeatMode:
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        // The beat modes are timed in software. FlashThread toggles the beat GPIO
                        // until the next SetLedEffect call stops it.
                        Beat_Enable(true);
                        FlashThd = new System.Threading.Thread(FlashThread);
                        FlashThd.IsBackground = true;
                        FlashThd.Start(mode);
                        break;
                    // CtrlVal0 is set to 7 for ColorCycle, with the two CycleTiming columns as its
                    // timing.
                    case LMode_8297.ColorCycle:
                        setting_data.Mode_Sel = (byte)mode;
                        setting_data.wTime_base0 = (ushort)CycleTiming[sp_level, 0];
                        setting_data.wTime_base1 = (ushort)CycleTiming[sp_level, 1];
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.CtrlVal0 = 7;
                        break;
                    // Sent as Static with wTime_base0 set to 800.
                    case LMode_8297.Transition:
                        setting_data.Mode_Sel = (byte)LMode_8297.Static;
                        setting_data.wTime_base0 = 800;
                        break;
                    // CtrlVal0 ends as 5 because the later assignment replaces the 1.
                    case LMode_8297.Random:
                        setting_data.Mode_Sel = (byte)mode;
                        setting_data.wTime_base0 = 100;
                        setting_data.CtrlVal0 = 1;
                        setting_data.CtrlVal0 = 5;
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }

                        break;
                    // The wave modes zero both zone selects, which replaces the mask set above,
                    // and use fixed timings that do not depend on speed. A colour given in iColor
                    // still replaces dwColor0 after the switch.
                    case LMode_8297.Wava1:
                        setting_data.Zone_Sel0 = 0x00;
                        setting_data.Zone_Sel1 = 0x00;
                        setting_data.Mode_Sel = (byte)mode;
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.MinBrightness = 0;
                        setting_data.dwColor0 = 0x00;
                        setting_data.dwColor1 = 0x00;
                        setting_data.wTime_base0 = 1200;
                        setting_data.wTime_base1 = 100;
                        setting_data.wTime_base2 = 360;
                        setting_data.wTime_base3 = 1200;
                        setting_data.CtrlVal0 = 0x00;
                        setting_data.CtrlVal1 = 0x00;
                        setting_data.CtrlOem0 = 0x00;
                        setting_data.CtrlOem1 = 0x00;
                        break;
                    case LMode_8297.Wave2:
                    case LMode_8297.Wave4:
                        setting_data.Zone_Sel0 = 0x00;
                        setting_data.Zone_Sel1 = 0x00;
                        setting_data.Mode_Sel = (byte)mode;
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.MinBrightness = 0;
                        setting_data.dwColor0 = 0x00;
                        setting_data.dwColor1 = 0x00;
                        setting_data.wTime_base0 = 200;
                        setting_data.wTime_base1 = 0;
                        setting_data.wTime_base2 = 0;
                        setting_data.wTime_base3 = 0;
                        setting_data.CtrlVal0 = 7;
                        setting_data.CtrlVal1 = 0;
                        setting_data.CtrlOem0 = 0x00;
                        setting_data.CtrlOem1 = 0x00;
                        break;
                    case LMode_8297.Wave3:
                        setting_data.Zone_Sel0 = 0x00;
                        setting_data.Zone_Sel1 = 0x00;
                        setting_data.Mode_Sel = (byte)mode;
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.MinBrightness = 0;
                        setting_data.dwColor0 = 0x00;
                        setting_data.dwColor1 = 0x00;
                        setting_data.wTime_base0 = 840;
                        setting_data.wTime_base1 = 20;
                        setting_data.wTime_base2 = 200;
                        setting_data.wTime_base3 = 840;
                        setting_data.CtrlVal0 = 0x00;
                        setting_data.CtrlVal1 = 0x00;
                        setting_data.CtrlOem0 = 0x00;
                        setting_data.CtrlOem1 = 0x00;
                        break;
                    // Wave5 and Wave7 send Mode_Sel 9, while Wave6 and Wave8 send 10. The four
                    // differ only in their timing values.
                    case LMode_8297.Wave5:
                        setting_data.Zone_Sel0 = 0x00;
                        setting_data.Zone_Sel1 = 0x00;
                        setting_data.Mode_Sel = 9;
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.MinBrightness = 0;
                        setting_data.dwColor0 = 0x00;
                        setting_data.dwColor1 = 0x00;
                        setting_data.wTime_base0 = 100;
                        setting_data.wTime_base1 = 30;
                        setting_data.wTime_base2 = 0;
                        setting_data.wTime_base3 = 0;
                        setting_data.CtrlVal0 = 0x00;
                        setting_data.CtrlVal1 = 0x00;
                        setting_data.CtrlOem0 = 0x00;
                        setting_data.CtrlOem1 = 0x00;
                        break;
                    case LMode_8297.Wave6:
                        setting_data.Zone_Sel0 = 0x00;
                        setting_data.Zone_Sel1 = 0x00;
                        setting_data.Mode_Sel = 10;
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.MinBrightness = 0;
                        setting_data.dwColor0 = 0x00;
                        setting_data.dwColor1 = 0x00;
                        setting_data.wTime_base0 = 200;
                        setting_data.wTime_base1 = 30;
                        setting_data.wTime_base2 = 0;
                        setting_data.wTime_base3 = 0;
                        setting_data.CtrlVal0 = 0x00;
                        setting_data.CtrlVal1 = 0x00;
                        setting_data.CtrlOem0 = 0x00;
                        setting_data.CtrlOem1 = 0x00;
                        break;
                    case LMode_8297.Wave7:
                        setting_data.Zone_Sel0 = 0x00;
                        setting_data.Zone_Sel1 = 0x00;
                        setting_data.Mode_Sel = 9;
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.MinBrightness = 0;
                        setting_data.dwColor0 = 0x00;
                        setting_data.dwColor1 = 0x00;
                        setting_data.wTime_base0 = 120;
                        setting_data.wTime_base1 = 0;
                        setting_data.wTime_base2 = 0;
                        setting_data.wTime_base3 = 0;
                        setting_data.CtrlVal0 = 0x00;
                        setting_data.CtrlVal1 = 0x00;
                        setting_data.CtrlOem0 = 0x00;
                        setting_data.CtrlOem1 = 0x00;
                        break;
                    case LMode_8297.Wave8:
                        setting_data.Zone_Sel0 = 0x00;
                        setting_data.Zone_Sel1 = 0x00;
                        setting_data.Mode_Sel = 10;
                        if (Brightness_Lv != -1)
                        {
                            Brightness_Lv = IsValid_Brightness(Brightness_Lv);
                            setting_data.MaxBrightness = LedBrightness[Brightness_Lv];
                        }
                        setting_data.MinBrightness = 0;
                        setting_data.dwColor0 = 0x00;
                        setting_data.dwColor1 = 0x00;
                        setting_data.wTime_base0 = 30;
                        setting_data.wTime_base1 = 0;
                        setting_data.wTime_base2 = 0;
                        setting_data.wTime_base3 = 0;
                        setting_data.CtrlVal0 = 0x00;
                        setting_data.CtrlVal1 = 0x00;
                        setting_data.CtrlOem0 = 0x00;
                        setting_data.CtrlOem1 = 0x00;
                        break;
                    // SWave builds its colours from the wave object, so both colours passed are
                    // black. The table value becomes the frame period used by the update thread.
                    case LMode_8297.SWave:
                        Set_Digital_LED_Strip(_strip, mode, Color.Black, Color.Black, Brightness_Lv, WaveTiming[speed_Lv], 0);
                        break;
                    case LMode_8297.StarSlide:
                        // Foreground from iColor, background black. Set_Digital_LED_Strip builds
                        // the frames now, and Apply starts the threads later.
                        Set_Digital_LED_Strip(_strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, StarSlideTiming[speed_Lv], 0);
                        break;
                    case LMode_8297.SMeteor:
                        Set_Digital_LED_Strip(_strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, MeteorTiming[speed_Lv], 0);
                        break;
                    case LMode_8297.Shaking:
                        Set_Digital_LED_Strip(_strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, ShakingTiming[speed_Lv], 0);
                        break;
                    case LMode_8297.Recover:
                        Set_Digital_LED_Strip(_strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, RecoverTiming[speed_Lv], 0);
                        break;
                    case LMode_8297.DoubleMeteor:
                        Set_Digital_LED_Strip(_strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, DoubleMeteorTiming[speed_Lv], 0);
                        break;
                    case LMode_8297.ColorStack:
                        Set_Digital_LED_Strip(_strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, ColorStackTiming[speed_Lv], 0);
                        break;
                    case LMode_8297.ColorStack_Mono:
                        Set_Digital_LED_Strip(_strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, ColorStackTiming[speed_Lv], 0);
                        break;
                    case LMode_8297.ColorRain:
                        Set_Digital_LED_Strip(_strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, ColorRainTiming[speed_Lv], 0);
                        break;
                    case LMode_8297.ColorRain_Mono:
                        Set_Digital_LED_Strip(_strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, ColorRainTiming[speed_Lv], 0);
                        break;
                    case LMode_8297.DWave1:
                        Set_Digital_LED_Strip(_strip, mode, UIntToColor((uint)iColor), Color.Black, Brightness_Lv, WaveTiming[speed_Lv], 0);
                        break;
                    // Beat sets no fields, but the default report is still written below.
                    case LMode_8297.Beat:
                        break;
                    // Unknown modes return before any report is written.
                    default:
                        return ERROR_INVALID_OPERATION;
                }

                // Only the low 24 bits (RGB) are kept. With -1, dwColor0 keeps the value set
                // above, which is zero for a fresh structure.
                if (iColor != -1)
                {
                    setting_data.dwColor0 = (uint)(iColor & 0xffffff);
                }
                // Division -1 is written as division 0's report, with the zone mask set above.
                uRes = write_to_mcu(Divisions);
                if (bApplyNow)
                {
                    // Apply mask: with division -1, Wava1 and Wave2 apply bit 0 only and every
                    // other mode applies 0xff; a real division applies its own bit, so division 6
                    // applies 0x40.
                    if (Divisions == -1)
                    {
                        if (mode == LMode_8297.Wava1 || mode == LMode_8297.Wave2)
                        {
                            iapply_div = 1;
                        }
                        else
                        {
                            iapply_div = 0xff;
                        }
                    }
                    else
                    {
                        iapply_div = (int)Math.Pow(2, Divisions);
                    }

                    uRes = Apply(iapply_div);
                }
            }

            return uRes;
        }

        /// <summary>
        /// Changes only MaxBrightness of the current settings, writes them to division 0's report
        /// and applies all divisions. Levels outside 0 to 9 are rejected here rather than mapped to
        /// 6. The return value reflects only Apply.
        /// </summary>
        public uint SetBrightness(int _Lv)
        {
            uint uRes = ERROR_SUCCESS;
            if (uConnected == ERROR_INVALID_OPERATION)
            {
                return ERROR_INVALID_OPERATION;
            }

            if (_Lv < 0 || _Lv > 9)
            {
                return ERROR_INVALID_OPERATION;
            }

            setting_data.MaxBrightness = LedBrightness[_Lv];
            uRes = write_to_mcu();
            uRes = Apply(-1);
            return uRes;
        }

        /// <summary>
        /// Only re-times Pulse. Any other current mode returns an error without writing, though
        /// sp_level has already been updated. The report goes to division 0 and is applied to all
        /// divisions.
        /// </summary>
        public uint SetSpeed(int _Lv)
        {
            uint uRes = ERROR_SUCCESS;
            if (uConnected == ERROR_INVALID_OPERATION)
            {
                return ERROR_INVALID_OPERATION;
            }

            sp_level = Valid_Speed(_Lv);
            LMode_8297 mode = (LMode_8297)setting_data.Mode_Sel;
            if (mode == LMode_8297.Pulse)
            {
                setting_data.wTime_base0 = (ushort)PluseTiming[sp_level, 0];
                setting_data.wTime_base1 = (ushort)PluseTiming[sp_level, 1];
                setting_data.wTime_base2 = (ushort)PluseTiming[sp_level, 2];
            }
            else
            {
                return ERROR_INVALID_OPERATION;
            }

            uRes = write_to_mcu();
            uRes = Apply(-1);
            return uRes;
        }

        /// <summary>
        /// Sends command 0x31 with 1 or 0 in byte 2. SetLedEffect enables it before starting the
        /// flash thread.
        /// </summary>
        public uint Beat_Enable(bool bEnable)
        {
            uint uRes = ERROR_SUCCESS;
            int iRes = 0;
            if (uConnected == ERROR_INVALID_OPERATION)
            {
                return ERROR_INVALID_OPERATION;
            }

            Array.Clear(setting_buf, 0, setting_buf.Length);
            setting_buf[0] = m_reportId;
            setting_buf[1] = (byte)0x31;
            if (bEnable)
            {
                setting_buf[2] = 0x01;
            }
            else
            {
                setting_buf[2] = 0x00;
            }

            iRes = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, setting_buf, (byte)uFeatureLength);
            if (iRes != 1)
            {
                uRes = ERROR_INVALID_OPERATION;
            }

            return uRes;
        }

        /// <summary>
        /// Sends command 0x28 with a division bitmask, -1 meaning 0xff. It then restarts the frame
        /// threads of each strip still marked digital, using the parameters saved by
        /// SetDStripParam. The result depends only on the HID write: any non-zero value counts as
        /// success, and the thread restarts are not checked.
        /// </summary>
        public uint Apply(int iApplyBit)
        {
            int iRes = 0;
            byte[] Info_array = new byte[64];

            if (uConnected == ERROR_INVALID_OPERATION)
            {
                return ERROR_INVALID_OPERATION;
            }

            Info_array[0] = m_reportId;
            Info_array[1] = (byte)0x28;
            if (iApplyBit == -1)
            {
                Info_array[2] = 0xff;
            }
            else
            {
                Info_array[2] = (byte)iApplyBit;
            }

            iRes = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, Info_array, (byte)uFeatureLength);

            if (bSetDigitalMode_0)
            {
                Start_DLED_Effect(paramStrip0.ledstrip, paramStrip0.mode, paramStrip0.speed);
            }

            if (bSetDigitalMode_1)
            {
                Start_DLED_Effect(paramStrip1.ledstrip, paramStrip1.mode, paramStrip1.speed);
            }

            if (bClearParam)
            {
                bClearParam = false;
            }

            if (iRes == 0)
            {
                return ERROR_INVALID_OPERATION;
            }
            else
            {
                return ERROR_SUCCESS;
            }
        }

        /// <summary>
        /// Turns all zones off through division 0's report and applies at once.
        /// </summary>
        public void InitRandom()
        {
            TurnOffLed(-1);
        }

        /// <summary>
        /// Prepares a strip for host-driven colours. It stops that strip's frame threads, clears
        /// the digital flag, blanks the strip and sets its count code to 4 (1024 LEDs) while
        /// keeping the other strip's code, then hands the handle and LED count to the
        /// direct-control object. Code 1 is strip 0; code 2 is strip 1 and needs BX.
        /// </summary>
        public void init_dstrip_direct_control(int _selectStrip, int _max_led_count)
        {
            switch (_selectStrip)
            {
                case 1: //DStrip0
                    StopFrameThread(1);
                    bSetDigitalMode_0 = false;
                    clear_dstrip_for_dc(1);
                    SetDLedOutputCount1(4, -1);
                    dcStrip0.Initial((byte)this.devHandle, _max_led_count);
                    break;
                case 2: //DStrip1
                    if (chip_ver != ChipVer.BX)
                    {
                        return;
                    }
                    StopFrameThread(2);
                    bSetDigitalMode_1 = false;
                    clear_dstrip_for_dc(2);
                    SetDLedOutputCount1(-1, 4);
                    dcStrip1.Initial((byte)this.devHandle, _max_led_count);
                    break;
            }
        }

        /// <summary>
        /// Uses the same 1 or 2 codes as init; strip 1 is ignored unless the chip is BX.
        /// </summary>
        public void dstrip_direct_control_start(int _selectStrip)
        {
            switch (_selectStrip)
            {
                case 1://DStrip0      
                    dcStrip0.OutputLED(true);
                    break;
                case 2://DStrip1
                    if (chip_ver != ChipVer.BX)
                    {
                        return;
                    }
                    dcStrip1.OutputLED(true);
                    break;
            }
        }

        /// <summary>
        /// Takes a bitmask, unlike start: 1 ends strip 0, 2 ends strip 1 and 3 ends both. Strip 0
        /// goes back to count code 0 (32 LEDs). Strip 1 goes to code 2 (256) on the boards
        /// AllOnBoard_DLED_MB recognises, otherwise to code 0.
        /// </summary>
        public void dstrip_direct_control_end(int _selectStrip)
        {
            if ((_selectStrip & 1) != 0)
            {
                dcStrip0.OutputLED(false);
                SetDLedOutputCount1(0, -1);
            }
            if ((_selectStrip & 2) != 0)
            {
                dcStrip1.OutputLED(false);

                if (AllOnBoard_DLED_MB())
                {
                    SetDLedOutputCount1(-1, 2);
                }
                else
                {
                    SetDLedOutputCount1(-1, 0);
                }
            }
        }

        /// <summary>
        /// Bitmask as in dstrip_direct_control_end; with 3, the same array goes to both strips.
        /// </summary>
        public void update_ddc_buffer(int _selectStrip, byte[] dArray)
        {
            if ((_selectStrip & 1) != 0)
            {
                dcStrip0.update_buffer(dArray);
            }

            if ((_selectStrip & 2) != 0)
            {
                dcStrip1.update_buffer(dArray);
            }
        }

        //catalogue:static effect, single division, on D.strip
        public uint Run_Random(int iDivs, Color _c)
        {
            // Shows one division in a colour for about 400 ms. Every division 0 to 7 is written as
            // mode 1 at full brightness, black except iDivs, then applied; after the pause, iDivs
            // is written black and applied again. Unlike SetLedEffect, the colour is not masked,
            // so the ToArgb alpha byte sits in the top byte of dwColor0.
            uint uRes = ERROR_SUCCESS;
            DataFormat_8297 DataFmt_8297 = new DataFormat_8297();

            // The marshalled size, padding included, is the byte count copied after the two header
            // bytes.
            int iSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(DataFormat_8297));  //加上位元組對齊
            byte[] data = new byte[iSize];
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(iSize);

            // Only divisions 0 to 7 are accepted.
            if (uConnected == ERROR_INVALID_OPERATION || iDivs < 0 || iDivs > 7)
            {
                return ERROR_INVALID_OPERATION;
            }

            // Clears both strip control bits and digital flags so that the division data, not the
            // frame threads, drives the strips.
            Enable_DLedStripCtrl(2, false);
            bSetDigitalMode_0 = false;
            bSetDigitalMode_1 = false;
            //set to black
            for (int i = 0; i < 8; i++)
            {
                DataFmt_8297.Zone_Sel0 = (uint)(Math.Pow(2, i));
                DataFmt_8297.Mode_Sel = 1;
                DataFmt_8297.MaxBrightness = 100;
                if (i == iDivs)
                {
                    DataFmt_8297.dwColor0 = (uint)_c.ToArgb();
                }
                else
                {
                    DataFmt_8297.dwColor0 = 0;
                }

                // The same structure is marshalled again for each division, with only the zone bit
                // and colour changed.
                System.Runtime.InteropServices.Marshal.StructureToPtr(DataFmt_8297, ptr, true);
                System.Runtime.InteropServices.Marshal.Copy(ptr, data, 0, iSize);

                Array.Clear(setting_buf, 0, setting_buf.Length);
                setting_buf[0] = m_reportId;
                setting_buf[1] = (byte)(GROUP_LED_COUT + i);
                Array.Copy(data, 0, setting_buf, 2, data.Length);
                InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, setting_buf, (byte)uFeatureLength);
            }

            Apply(-1);
            // Keeps the colour visible before the division is set back to black.
            System.Threading.Thread.Sleep(400);
            DataFmt_8297.Zone_Sel0 = (uint)(Math.Pow(2, iDivs));
            DataFmt_8297.dwColor0 = 0;
            System.Runtime.InteropServices.Marshal.StructureToPtr(DataFmt_8297, ptr, true);
            System.Runtime.InteropServices.Marshal.Copy(ptr, data, 0, iSize);
            Array.Clear(setting_buf, 0, setting_buf.Length);
            setting_buf[0] = m_reportId;
            setting_buf[1] = (byte)(GROUP_LED_COUT + iDivs);
            Array.Copy(data, 0, setting_buf, 2, data.Length);
            InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, setting_buf, (byte)uFeatureLength);
            Apply(-1);

            // The unmanaged buffer is freed only on this path.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

            return uRes;
        }

        //for IT8297 calibration, mode 1 static effect.
        public uint CalibrateShowColor(Color _c)
        {
            // Like Run_Random but for calibr_divis, and the colour stays on. All eight divisions
            // are written as mode 1 at full brightness, black except the calibration division,
            // then applied. The result reflects only the last write, which is the one for division
            // 7.
            DataFormat_8297 DataFmt_8297 = new DataFormat_8297();

            int iSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(DataFormat_8297));  //加上位元組對齊
            byte[] data = new byte[iSize];
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(iSize);
            int iRes = 0;

            if (uConnected == ERROR_INVALID_OPERATION || calibr_divis < 0 || calibr_divis > 7)
            {
                return ERROR_INVALID_OPERATION;
            }

            Enable_DLedStripCtrl(2, false);
            bSetDigitalMode_0 = false;
            bSetDigitalMode_1 = false;
            //set to black
            for (int i = 0; i < 8; i++)
            {
                DataFmt_8297.Zone_Sel0 = (uint)(Math.Pow(2, i));
                DataFmt_8297.Mode_Sel = 1;
                DataFmt_8297.MaxBrightness = 100;
                if (i == calibr_divis)
                {
                    DataFmt_8297.dwColor0 = (uint)_c.ToArgb();
                }
                else
                {
                    DataFmt_8297.dwColor0 = 0x00;
                }

                System.Runtime.InteropServices.Marshal.StructureToPtr(DataFmt_8297, ptr, true);
                System.Runtime.InteropServices.Marshal.Copy(ptr, data, 0, iSize);

                Array.Clear(setting_buf, 0x00, setting_buf.Length);
                setting_buf[0x00] = m_reportId;
                setting_buf[0x01] = (byte)(GROUP_LED_COUT + i);
                Array.Copy(data, 0x00, setting_buf, 0x02, data.Length);
                iRes = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, setting_buf, (byte)uFeatureLength);
            }

            Apply(-1);

            if (iRes != 1)
            {
                return ERROR_INVALID_OPERATION;
            }

            return ERROR_SUCCESS;
        }

        //bEnable=True MCU can turn off the digital led by set led's data. bEnable=false MCU cannot turn off effect.
        public bool Enable_DLedStripCtrl(byte CtrlBit, bool bEnable)
        {
            // CtrlBit 0 is strip 0 (bit 0), 1 is strip 1 (bit 1) and 2 is both (bits 0 and 1). The
            // first call always sends: an enable replaces the cache with CtrlBit + 1, which gives
            // 1, 2 or 3. After that, a report is sent only when the requested bits change. Returns
            // true when nothing needed sending or the write returned 1.
            int Res = 0;
            bool bSendData = false;
            byte[] Info_array = new byte[64];

            if (CtrlBit < 0 && CtrlBit > 2)
            {
                return false;
            }

            if (bFirstRun)
            {
                bSendData = true;
                if (bEnable)
                {
                    strip_ctrl_bit = (byte)(CtrlBit + 1);
                }
                else
                {
                    switch (CtrlBit)
                    {
                        case 0:
                            strip_ctrl_bit &= 0xfe;
                            break;
                        case 1:
                            strip_ctrl_bit &= 0xfd;
                            break;
                        case 2:
                            strip_ctrl_bit &= 0xfc;
                            break;
                    }
                }
                bFirstRun = false;
            }
            else
            {
                //modify bit
                if (bEnable)
                {
                    // For CtrlBit 2, enabling sends only when neither bit is set. If one strip is
                    // already on, nothing is sent and the other bit stays off.
                    switch (CtrlBit)
                    {
                        case 0:
                            if ((strip_ctrl_bit & 1) == 0)
                            {
                                strip_ctrl_bit |= 1;
                                bSendData = true;
                            }
                            break;
                        case 1:
                            if ((strip_ctrl_bit & 2) == 0)
                            {
                                strip_ctrl_bit |= 2;
                                bSendData = true;
                            }
                            break;
                        case 2:
                            if ((strip_ctrl_bit & 3) == 0)
                            {
                                strip_ctrl_bit |= 3;
                                bSendData = true;
                            }
                            break;
                    }
                }
                else
                {
                    // For CtrlBit 2, disabling sends when either bit is set and clears both.
                    switch (CtrlBit)
                    {
                        case 0:
                            if ((strip_ctrl_bit & 1) != 0)
                            {
                                strip_ctrl_bit &= 0xfe;
                                bSendData = true;
                            }
                            break;
                        case 1:
                            if ((strip_ctrl_bit & 2) != 0)
                            {
                                strip_ctrl_bit &= 0xfd;
                                bSendData = true;
                            }
                            break;
                        case 2:
                            if ((strip_ctrl_bit & 3) != 0)
                            {
                                strip_ctrl_bit &= 0xfc;
                                bSendData = true;
                            }
                            break;
                    }
                }
            }

            if (bSendData)
            {
                // Once both strips are off, all frame threads stop, since nothing would show their
                // output.
                if (strip_ctrl_bit == 0x00)
                {
                    StopFrameThread();
                }

                Info_array[0] = m_reportId;
                // Command 0x32 carries the control bits in byte 2.
                Info_array[1] = (byte)0x32;
                Info_array[2] = strip_ctrl_bit;
                Res = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, Info_array, (byte)uFeatureLength);

                if (Res != 1)
                {
                    return false;
                }
                return true;

            }
            else
            {
                return true;
            }
        }

        //temp setting catalogue
        public uint AdvancedSetMode(int iDivision, LMode_8297 mode, List<LedLib2.LED_V4.Color_Sceenes_class> lstCSData)
        {
            // Applies the first entry of lstCSData to one division through SetLedEffect, without
            // applying it, so the caller must call Apply. An empty list throws on the first index.
            // When the registry value TestSpeed is non-zero, sp.xml is reloaded before every call
            // so the timing tables can be edited while the program runs.
            uint uRes = ERROR_SUCCESS;
            uint uColor = lstCSData[0].Color;
            object obj = new object();

            // GetRegVal sets obj to 0 when the key or value cannot be read.
            GetRegVal("TestSpeed", ref obj);
            int iTestFlg = 0;
            try
            {
                // A value that cannot convert is logged and treated as 0.
                iTestFlg = Convert.ToInt32(obj);
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex625]: AdvancedSetMode(), " + ex.Message, true);
            }

            if (iTestFlg != 0)
            {
                LoadSpeedValFromXml();
            }

            uRes = SetLedEffect(mode, (int)uColor, lstCSData[0].Speed, lstCSData[0].Bri, iDivision);
            return uRes;

        }

        public uint Start_DLED_Effect(LED_Strip _strip, LMode_8297 _mode, int _Speed)
        {
            // Restarts the two frame threads of one strip for the software-animated modes; any
            // other mode returns an error. The two threads share one ModeParam: the update thread
            // writes frames at the mode's pace into the display buffer, and the show thread sends
            // that buffer to the strip every 20 ms.
            uint uRes = ERROR_SUCCESS;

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
                    switch (_strip)
                    {
                        case LED_Strip.Strip_0:
                            // Old threads are aborted before the new ones start, so only one pair
                            // per strip writes its buffer at a time.
                            if ((DStrip0_ShowFrameThd != null) && DStrip0_ShowFrameThd.IsAlive)
                            {
                                DStrip0_ShowFrameThd.Abort();
                                DStrip0_ShowFrameThd = null;
                            }
                            if ((DStrip0_UpdateFrameThd != null) && DStrip0_UpdateFrameThd.IsAlive)
                            {
                                DStrip0_UpdateFrameThd.Abort();
                                DStrip0_UpdateFrameThd = null;
                            }

                            DStrip0_ShowFrameThd = new System.Threading.Thread(show_frame_thread0);
                            DStrip0_ShowFrameThd.IsBackground = true;
                            DStrip0_UpdateFrameThd = new System.Threading.Thread(udpate_frame_thread0);
                            DStrip0_UpdateFrameThd.IsBackground = true;
                            ModeParam mdp1 = new ModeParam(_strip, _mode, _Speed);
                            DStrip0_ShowFrameThd.Start(mdp1);
                            DStrip0_UpdateFrameThd.Start(mdp1);
                            break;
                        case LED_Strip.Strip_1:
                            if ((DStrip1_ShowFrameThd != null) && DStrip1_ShowFrameThd.IsAlive)
                            {
                                DStrip1_ShowFrameThd.Abort();
                                DStrip1_ShowFrameThd = null;
                            }
                            if ((DStrip1_UpdateFrameThd != null) && DStrip1_UpdateFrameThd.IsAlive)
                            {
                                DStrip1_UpdateFrameThd.Abort();
                                DStrip1_UpdateFrameThd = null;
                            }

                            DStrip1_ShowFrameThd = new System.Threading.Thread(show_frame_thread1);
                            DStrip1_ShowFrameThd.IsBackground = true;
                            DStrip1_UpdateFrameThd = new System.Threading.Thread(udpate_frame_thread1);
                            DStrip1_UpdateFrameThd.IsBackground = true;
                            ModeParam mdp2 = new ModeParam(_strip, _mode, _Speed);
                            DStrip1_ShowFrameThd.Start(mdp2);
                            DStrip1_UpdateFrameThd.Start(mdp2);
                            break;
                    }
                    break;
                default:
                    return ERROR_INVALID_OPERATION;

            }
            return uRes;
        }

        //calibration catalogue
        public uint SetStripPinDefine(int iFunc)
        {
            // Sends command 0x33 with all 16 colour-order bytes. With iFunc 0, the slot of the
            // current calibration division is first reset to the bytes 0, 1, 2, 0 in both arrays;
            // division codes other than 1, 4, 5 and 6 are rejected. With any other iFunc, the
            // current working copy is sent as it is.
            byte[] setting_buf2 = new byte[64];
            byte[] strip_setting = new byte[] { 0x00, 0x01, 0x02, 0x00 };
            int index_b;
            int iRes;

            setting_buf2[0] = m_reportId;
            setting_buf2[1] = (byte)0x33;

            if (iFunc == 0x00)//calibration
            {
                switch (calibr_divis)
                {
                    case 1:
                        index_b = 12; //start index
                        break;
                    case 4:
                        index_b = 8; //start index
                        break;
                    case 5:
                        index_b = 0x00; //start index
                        break;
                    case 6:
                        index_b = 4; //start index
                        break;
                    default:
                        return ERROR_INVALID_OPERATION;
                }

                Array.Copy(strip_setting, 0x00, cal_strip, index_b, strip_setting.Length);
                Array.Copy(strip_setting, 0x00, cal_strip_default, index_b, strip_setting.Length);
            }

            // After this copy, the defaults equal what is being sent, so the next
            // GetCalibrationValue swap starts from these values.
            Array.Copy(cal_strip, cal_strip_default, cal_strip.Length);
            Array.Copy(cal_strip, 0x00, setting_buf2, 0x02, cal_strip.Length);
            iRes = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, setting_buf2, (byte)uFeatureLength);
            // Runs even when the write failed, so the strip calibration follows cal_strip either
            // way.
            UpdateCorrectionValue();

            if (iRes != 1)
            {
                return ERROR_INVALID_OPERATION;
            }

            return ERROR_SUCCESS;
        }

        /// <summary>
        /// Selects which slot SetStripPinDefine, GetCalibrationValue and UpdateCorrectionValue use.
        /// </summary>
        public void SetCalibrationDivis(int _divis)
        {
            calibr_divis = _divis;
        }

        /// <summary>
        /// Copies one slot of cal_strip into the strip calibration used to build colours. Only
        /// divisions 5 and 6 change anything: byte 0 of the slot becomes B, byte 1 G and byte 2 R,
        /// the same byte order that ByteArray_To_IT8297_Info reads from the info words.
        /// </summary>
        public void UpdateCorrectionValue()
        {
            int start_index = -1;
            switch (calibr_divis)
            {
                case 5:
                    start_index = 0;
                    Cal_For_DStrip0.B = cal_strip[start_index + 0x00];
                    Cal_For_DStrip0.G = cal_strip[start_index + 0x01];
                    Cal_For_DStrip0.R = cal_strip[start_index + 0x02];
                    break;
                case 6:
                    start_index = 4;
                    Cal_For_DStrip1.B = cal_strip[start_index + 0x00];
                    Cal_For_DStrip1.G = cal_strip[start_index + 0x01];
                    Cal_For_DStrip1.R = cal_strip[start_index + 0x02];
                    break;
            }
        }

        //for gradual decrease
        public uint GetCalibrationValue(int iStep, int color_see)
        {
            // Changes one byte of the working colour-order copy and sends nothing. iStep picks the
            // source byte from the defaults: 1 is slot byte 2, 2 is byte 1 and 3 is byte 0.
            // color_see picks the target: 1 is byte 2, 2 is byte 1 and 3 is byte 0. For example,
            // division 5, step 1, color_see 2 sets cal_strip[1] to cal_strip_default[2]. Other
            // color_see values change nothing and still return success.
            uint uRes = ERROR_SUCCESS;
            int start_index = 0;
            int r_idx = 0;
            int g_idx = 0;
            int b_idx = 0;

            // Only divisions 1, 4, 5 and 6 pass this check; the switch below enforces the same
            // set.
            if (calibr_divis < 4 || calibr_divis > 6)
            {
                if (calibr_divis != 1)
                {
                    return ERROR_INVALID_OPERATION;
                }
            }

            switch (calibr_divis)
            {
                case 1:
                    r_idx = g_idx = b_idx = start_index = 12;
                    g_idx += 0x01;
                    b_idx += 0x02;
                    break;
                case 4:
                    r_idx = g_idx = b_idx = start_index = 8;
                    g_idx += 0x01;
                    b_idx += 0x02;
                    break;
                case 5:
                    r_idx = g_idx = b_idx = start_index = 0x00;
                    g_idx += 0x01;
                    b_idx += 0x02;
                    break;
                case 6:
                    r_idx = g_idx = b_idx = start_index = 4;
                    g_idx += 0x01;
                    b_idx += 0x02;
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            switch (iStep)
            {
                case 1: //RGB
                    switch (color_see)
                    {
                        case 0x02:
                            cal_strip[g_idx] = cal_strip_default[b_idx];
                            break;
                        case 0x03:
                            cal_strip[r_idx] = cal_strip_default[b_idx];
                            break;
                    }
                    break;
                case 2:
                    switch (color_see)
                    {
                        case 0x01:
                            cal_strip[b_idx] = cal_strip_default[g_idx];
                            break;
                        case 0x03:
                            cal_strip[r_idx] = cal_strip_default[g_idx];
                            break;
                    }
                    break;
                case 3:
                    switch (color_see)
                    {
                        case 0x01:
                            cal_strip[b_idx] = cal_strip_default[r_idx];
                            break;
                        case 0x02:
                            cal_strip[g_idx] = cal_strip_default[r_idx];
                            break;
                    }
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            return uRes;
        }

        /// <summary>
        /// Sends command 0x5E with no payload and returns success only for a write result of 1.
        /// </summary>
        public uint SaveSetting()
        {
            // A local buffer that hides the field of the same name, so the info data read at
            // startup is not touched.
            byte[] info_array = new byte[64];
            if (uConnected == ERROR_INVALID_OPERATION)
            {
                return ERROR_INVALID_OPERATION;
            }

            info_array[0] = m_reportId;
            info_array[1] = (byte)0x5E;
            int iRes = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, info_array, (byte)uFeatureLength);
            if (iRes != 1)
            {
                return ERROR_INVALID_OPERATION;
            }

            return ERROR_SUCCESS;
        }

        public void Start_SWaveMode1(int Direction, int Speed_Lv, int Brightness_Lv)
        {
            // Runs a software wave on divisions 0 to 3 through swave_mode1_thread. The loop delay
            // is WaveTiming[Speed_Lv] divided by 30 / threshold, where the threshold is 3 for
            // levels 2–3, 5 for levels 4–5 and 1 otherwise. For example, level 4 gives 130 / (30 /
            // 5) = 21 ms and level 0 gives 300 / 30 = 10 ms. A level outside 0 to 9 throws when
            // indexing WaveTiming.
            int iSp = 0;
            DStrip1_WavObj.Init_Data(Brightness_Lv, Speed_Lv, Direction, Cal_For_DStrip0);

            int speed_threadhold;
            switch (Speed_Lv)
            {
                case 2:
                case 3:
                    speed_threadhold = 3;
                    break;
                case 4:
                case 5:
                    speed_threadhold = 5;
                    break;
                default:
                    speed_threadhold = 1;
                    break;
            }

            int Times_Sum = 30 / speed_threadhold;
            iSp = WaveTiming[Speed_Lv] / Times_Sum;
            //mode
            if (SWaveMode1Thd != null && SWaveMode1Thd.IsAlive == true)
            {
                SWaveMode1Thd.Abort();
            }
            SWaveMode1Thd = new System.Threading.Thread(swave_mode1_thread);
            SWaveMode1Thd.IsBackground = true;
            SWaveMode1Thd.Start(iSp);
        }

        /// <summary>
        /// Writes an all-zero setting report to each division from `from` up to 7, then applies all
        /// divisions. A start of 8 or more writes nothing but still sends the Apply.
        /// </summary>
        public void ClearIT8297Parameter(int from)
        {
            int k;
            byte[] Info_array = new byte[64];
            int start = from;

            Array.Clear(Info_array, 0, Info_array.Length);
            Info_array[0] = m_reportId;

            for (k = start; k < 8; k++)
            {
                Info_array[1] = (byte)(GROUP_LED_COUT + k);
                InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, Info_array, (byte)uFeatureLength);
            }
            Apply(-1);
        }

        /// <summary>
        /// Clearing the flags first stops Apply from restarting the frame threads. The beat flash
        /// thread is stopped only by SetLedEffect.
        /// </summary>
        public void StopEffectThread()
        {
            bSetDigitalMode_0 = false;
            bSetDigitalMode_1 = false;
            StopFrameThread();

            if (SWaveMode1Thd != null && SWaveMode1Thd.IsAlive == true)
            {
                SWaveMode1Thd.Abort();
                SWaveMode1Thd = null;
            }
        }

        /// <summary>
        /// Writes black Static settings to divisions 5 and 6 without applying, then applies both
        /// together with mask 0x60 (bits 5 and 6). Only Apply's result is returned.
        /// </summary>
        public uint TurnOff_DStrip()
        {
            uint uRes = ERROR_SUCCESS;
            uRes = SetLedEffect(LMode_8297.Static, 0, 0, 9, 5, false);
            uRes = SetLedEffect(LMode_8297.Static, 0, 0, 9, 6, false);
            uRes = Apply(0x60);
            return uRes;
        }

        //private methods
        private uint GetRegVal(string ValName, ref object obj)
        {
            // Reads one value under a fixed HKLM subkey opened for writing, defaulting to 0 when
            // the value is absent. A missing key, denied access or a non-int IsFirstRun value sets
            // obj to 0 and returns an error. Reading IsFirstRun as 1 also rewrites it to 0, so the
            // flag reads as 1 only once.
            uint uRes = ERROR_SUCCESS;
            Microsoft.Win32.RegistryKey R_local = Microsoft.Win32.Registry.LocalMachine;
            string R_path = @"SOFTWARE\NORRANO\AppCenter\ApInfo\RGBFusion";

            try
            {

                R_local = R_local.OpenSubKey(R_path, true);  //true開啟可寫入

                if (R_local != null)
                {

                    obj = R_local.GetValue(ValName, 0);

                    if (ValName == "IsFirstRun" && (int)obj == 1) //原本是第一次執行，那就改設為0，下次不再執行了
                    {
                        R_local.SetValue("IsFirstRun", 0);
                    }
                }
                else
                {
                    obj = 0;
                    uRes = ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception ex)
            {
                obj = 0;
                uRes = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex339]: GetRegVal(), " + ex.Message, true);
            }
            finally
            {
                // Closes the opened subkey, or the base key when opening failed and R_local still
                // holds it.
                if (R_local != null)
                    R_local.Close();
            }
            return uRes;
        }

        /// <summary>
        /// Reads the info report with command 0x60 and returns the HID byte count unchanged; the
        /// constructor treats only 1 as success. The report is parsed only for a positive count. It
        /// runs while uConnected is still 0, so GetFwVersion does not skip its work.
        /// </summary>
        private int GetMcuInfo()
        {
            int iBytes = 0;

            if (devHandle == -1)
            {
                return 0;
            }

            Array.Clear(this.info_array, 0, this.info_array.Length);
            info_array[0x00] = m_reportId;
            info_array[0x01] = (byte)0x60;

            iBytes = InvkGHidApi.ReadDataFromDevice(m_vid, m_pid, (byte)devHandle, info_array, 64);
            if (iBytes > 0)
            {
                ByteArray_To_IT8297_Info(info_array);
                GetFwVersion();
            }
            return iBytes;
        }

        /// <summary>
        /// Turns a 4-bit count code into an LED count: 0→32, 1→64, 2→256, 3→512, 4→1024, anything
        /// else 0. Unlike get_max_count, unknown codes give 0, not 32.
        /// </summary>
        private uint GetLedCount(uint iVal)
        {
            switch (iVal)
            {
                case 0x00:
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

        /// <summary>
        /// Strip 0's code is in the low nibble and strip 1's in the high nibble; for example, 0x21
        /// gives 64 for strip 0 and 256 for strip 1. Other strip numbers give 0.
        /// </summary>
        private uint GetStripLedCount(uint uVal, int iStrip)
        {
            uint uRes = 0;

            switch (iStrip)
            {
                case 0:
                    uRes = GetLedCount(uVal & 0x0f);
                    break;
                case 1:
                    uRes = GetLedCount((uVal >> 4) & 0x0f);
                    break;
                default:
                    return 0;
            }

            return uRes;
        }

        /// <summary>
        /// Pins the raw report so Marshal can read it as IT8297_Info, then sets up the state that
        /// depends on it. It reads the product string, picks the chip version and sends the strip
        /// output counts for it, fills the default colour-order slots and copies them to the
        /// working copy, and sets both strips' RGB calibration. Any exception is logged, and fields
        /// set before it remain.
        /// </summary>
        private void ByteArray_To_IT8297_Info(byte[] ary)
        {
            System.Runtime.InteropServices.GCHandle hand = System.Runtime.InteropServices.GCHandle.Alloc(ary, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                this.it8297_info = (IT8297_Info)System.Runtime.InteropServices.Marshal.PtrToStructure(hand.AddrOfPinnedObject(), typeof(IT8297_Info));
                string s = System.Text.Encoding.ASCII.GetString(this.it8297_info.ProductString);
                ProductString = s.TrimEnd(new char[1]);

                uint uVal = this.it8297_info.ChipId;

                // Only this chip id selects BX; any other value is treated as AX.
                if (uVal == 0x82970100)
                {
                    chip_ver = ChipVer.BX;
                    if (AllOnBoard_DLED_MB())
                    {
                        // Strip 0 gets code 0 (32 LEDs) and strip 1 gets code 2 (256) on boards
                        // with all digital outputs on board, otherwise code 0. The count of 6
                        // below changes only the local limit, not what was sent.
                        SetDLedOutputCount1(0, 2);
                    }
                    else
                    {
                        SetDLedOutputCount1(0, 0);
                    }

                    if ((MbId2 == MBIdentify.A_X570) && m_LedId == 18874463)
                    {
                        STRIP1_MAX_LED_COUNT = 6;
                    }   
                }
                else//AX version,fill 0.
                {
                    chip_ver = ChipVer.AX;
                    // AX keeps the high nibble from the info report and sets strip 0 to code 0. A
                    // strip 1 count of 0 makes Init_DLED_Effect refuse strip 1.
                    SetDLedOutputCount(0, 0);

                    if ((MbId2 == MBIdentify.I_Z390) && m_LedId == 27263071)
                    {
                        STRIP1_MAX_LED_COUNT = 6;
                    }
                    else
                    {
                        STRIP1_MAX_LED_COUNT = 0;
                    }
                }

                // Slots 0 and 1 come from the info report. Slots 2 and 3 are fixed and, through
                // FillCalValue, hold the bytes 0, 1, 2, 0.
                FillCalValue(this.it8297_info.CalStrip0, 0x00);
                FillCalValue(this.it8297_info.CalStrip1, 0x04);
                FillCalValue(0x00020100, 0x08);
                FillCalValue(0x00020100, 0x0c);

                Array.Copy(this.cal_strip_default, this.cal_strip, this.cal_strip.Length);
                // R, G and B are bits 16–23, 8–15 and 0–7 of the info word, the same bytes
                // UpdateCorrectionValue later reads as slot bytes 2, 1 and 0.
                Cal_For_DStrip0.R = (byte)((it8297_info.CalStrip0 >> 16) & 0xff);
                Cal_For_DStrip0.G = (byte)((it8297_info.CalStrip0 >> 8) & 0xff);
                Cal_For_DStrip0.B = (byte)(it8297_info.CalStrip0 & 0xff);

                if (chip_ver == ChipVer.BX)
                {
                    Cal_For_DStrip1.R = (byte)((it8297_info.CalStrip1 >> 16) & 0xff);
                    Cal_For_DStrip1.G = (byte)((it8297_info.CalStrip1 >> 8) & 0xff);
                    Cal_For_DStrip1.B = (byte)(it8297_info.CalStrip1 & 0xff);
                }
                else
                {
                    // On AX, strip 1 reuses strip 0's calibration.
                    Cal_For_DStrip1.R = (byte)((it8297_info.CalStrip0 >> 16) & 0xff);
                    Cal_For_DStrip1.G = (byte)((it8297_info.CalStrip0 >> 8) & 0xff);
                    Cal_For_DStrip1.B = (byte)(it8297_info.CalStrip0 & 0xff);
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex257]: Conver to IT8297_Info fail, " + ex.Message, true);
            }
            finally
            {
                // The pin is released whether or not the parse succeeded.
                hand.Free();
            }
        }

        /// <summary>
        /// True only for two fixed board and LED id pairs. It decides whether strip 1 is given code
        /// 2 (256 LEDs) or code 0.
        /// </summary>
        private bool AllOnBoard_DLED_MB()
        {
            bool bAllOn = false;

            if ((this.MbId2 == MBIdentify.A_X570 && (m_LedId == 39845983)) || (MbId2 == MBIdentify.I_X299G && m_LedId == 0x024001DF))
            {
                bAllOn = true;
            }

            return bAllOn;
        }

        /// <summary>
        /// Writes uVal into four bytes, low byte first; for example, 0x00020100 becomes 00, 01, 02,
        /// 00 at start_idx.
        /// </summary>
        private void FillCalValue(uint uVal, int start_idx)
        {
            byte bVal;
            for (int k = 0; k < 0x04; k++)
            {
                int shift = k * 8;
                bVal = (byte)(uVal >> shift);
                cal_strip_default[start_idx + k] = bVal;
            }
        }

        /// <summary>
        /// Reverses the byte order of FW_Ver. On a little-endian machine, 0x01020304 gives the
        /// bytes 04 03 02 01, which reverse to 01 02 03 04 and read back as 0x04030201.
        /// </summary>
        private bool GetFwVersion()
        {
            bool bRes = true;
            if (uConnected == ERROR_INVALID_OPERATION)
            {
                return false;
            }

            try
            {
                byte[] temp = BitConverter.GetBytes(it8297_info.FW_Ver);
                Array.Reverse(temp);
                uFwVer = BitConverter.ToUInt32(temp, 0);
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex624]: GetFwVersion() fail, " + ex.Message, true);
                bRes = false;
            }

            return bRes;
        }

        /// <summary>
        /// Marshals setting_data into the per-division report 32 + iDivis and sends it. -1 is sent
        /// as division 0, and a division above 7 is rejected after the buffer is cleared. Nothing
        /// is applied here; the caller decides when to call Apply. Returns success only for a write
        /// result of 1.
        /// </summary>
        private uint write_to_mcu(int iDivis = -1)
        {
            uint uRes = ERROR_SUCCESS;
            if (uConnected == ERROR_INVALID_OPERATION)
            {
                return ERROR_INVALID_OPERATION;
            }

            try
            {
                int iSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(DataFormat_8297));  //加上位元組對齊
                byte[] data = new byte[iSize];
                IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(iSize);

                System.Runtime.InteropServices.Marshal.StructureToPtr(setting_data, ptr, true);
                System.Runtime.InteropServices.Marshal.Copy(ptr, data, 0, iSize);
                // The unmanaged copy is freed as soon as the bytes are in the managed array.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);//important!prevent memory leaks.

                Array.Clear(setting_buf, 0, setting_buf.Length);
                setting_buf[0] = m_reportId;
                if (iDivis > 7)
                {
                    return ERROR_INVALID_OPERATION;
                }

                if (iDivis == -1)//MO_1/2/3 is used.MO_1/2/3才會用到的設定
                {
                    iDivis = 0;
                }

                setting_buf[1] = (byte)(GROUP_LED_COUT + iDivis);
                Array.Copy(data, 0, setting_buf, 2, data.Length);
                int iRes = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, setting_buf, (byte)uFeatureLength);
                if (iRes != 1)
                {
                    uRes = ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex258]: write_to_mcu(), " + ex.Message, true);
                uRes = ERROR_INVALID_OPERATION;
            }
            return uRes;
        }

        /// <summary>
        /// Levels 0 to 9 pass through unchanged; anything else becomes 6, which gives a
        /// MaxBrightness of 70.
        /// </summary>
        private int IsValid_Brightness(int bri)
        {
            if (bri < 0 || bri > 9)
            {
                return 6;
            }
            else
            {
                return bri;
            }
        }

        /// <summary>
        /// Accepts 0 to 9. Other values return the current sp_level, so a bad input keeps the last
        /// speed; for example, sp_level 5 with input 12 gives 5.
        /// </summary>
        private int Valid_Speed(int _sp)
        {
            if (_sp >= 0 && _sp < 0x0a)
            {
                return _sp;
            }
            else
            {
                return sp_level;
            }
        }

        private uint Init_DLED_Effect(LED_Strip _strip, LMode_8297 _LMode, int _Brightness, myColorObj fgColor, myColorObj bgColor)
        {
            // Builds a strip's frames for one software mode. It sizes the buffers as count × 3
            // bytes and computes the 57-byte report split. Wave modes take their pattern from the
            // wave object. Scene modes read a scenario node from the embedded XML, turn each
            // content line into one group of colours, and tile it across the strip as one frame.
            // Returns an error for strip 1 with no LEDs, for unknown modes or strips, and when the
            // XML cannot be read.
            uint uRes = ERROR_SUCCESS;
            RGBCalibration strip_cal = (_strip == LED_Strip.Strip_1) ? Cal_For_DStrip1 : Cal_For_DStrip0;
            int LED_Count = 0;
            int s_size = 0;
            bool bFind = false;
            string R_path = "";
            System.IO.StreamReader R_file;
            System.Xml.XmlReaderSettings R_setting = new System.Xml.XmlReaderSettings();
            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            List<string> Scene = new List<string>();
            List<myColorObj> Scene_Color = new List<myColorObj>();

            switch (_strip)
            {
                case LED_Strip.Strip_0:
                    if (lstDLedScene0.Count > 0)
                    {
                        lstDLedScene0.Clear();
                    }
                    LED_Count = (int)STRIP0_MAX_LED_COUNT;
                    // For example, 32 LEDs gives 96 bytes. The buffers are replaced, so threads
                    // still holding the old arrays keep running on them until they are stopped.
                    s_size = STRIP0_MAX_DATA_BYTES = LED_Count * 3;
                    strip0_display_buff = new byte[STRIP0_MAX_DATA_BYTES];
                    strip0_wave_buff = new byte[STRIP0_MAX_DATA_BYTES];
                    break;
                case LED_Strip.Strip_1:
                    // A count below 1 (AX boards without the special case) means strip 1 has no
                    // output.
                    if (STRIP1_MAX_LED_COUNT < 1)
                    {
                        return ERROR_INVALID_OPERATION;
                    }
                    if (lstDLedScene1.Count > 0)
                    {
                        lstDLedScene1.Clear();
                    }
                    LED_Count = (int)STRIP1_MAX_LED_COUNT;
                    s_size = STRIP1_MAX_DATA_BYTES = LED_Count * 3;
                    strip1_display_buff = new byte[STRIP1_MAX_DATA_BYTES];
                    strip1_wave_buff = new byte[STRIP1_MAX_DATA_BYTES];
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            // Reset on each call so a monochrome mode does not carry over to the next mode.
            bColorToMonoc = false;
            switch (_LMode)
            {
                case LMode_8297.SWave:
                    switch (_strip)
                    {
                        case LED_Strip.Strip_0:
                            DStrip0_WavObj.Init_Data(_Brightness, strip0_speed_lv, 1, Cal_For_DStrip0);
                            CopyWaveData(0);
                            break;
                        case LED_Strip.Strip_1:
                            DStrip1_WavObj.Init_Data(_Brightness, strip1_speed_lv, 1, Cal_For_DStrip1);
                            CopyWaveData(1);
                            break;
                        default:
                            return ERROR_INVALID_OPERATION;
                    }
                    break;
                // DWave1 is accepted only on strip 1.
                case LMode_8297.DWave1:
                    if (_strip == LED_Strip.Strip_1)
                    {
                        DStrip1_WavObj.Init_Data(_Brightness, strip1_speed_lv, 1, Cal_For_DStrip1);
                        CopyWaveData(1);
                    }
                    else
                    {
                        return ERROR_INVALID_OPERATION;
                    }

                    break;
                case LMode_8297.StarSlide:
                    R_path = "scenario/mode_B_star_slide";
                    break;
                case LMode_8297.SMeteor:
                    R_path = "scenario/mode_D_meteor";
                    break;
                case LMode_8297.Shaking:
                    R_path = "scenario/mode_E_shaking";
                    break;
                case LMode_8297.Recover:
                    R_path = "scenario/mode_F_recover";
                    break;
                case LMode_8297.DoubleMeteor:
                    R_path = "scenario/mode_G_double_meteor";
                    break;
                case LMode_8297.ColorStack:
                    R_path = "scenario/mode_H_color_stack";
                    break;
                case LMode_8297.ColorStack_Mono:
                    R_path = "scenario/mode_H_color_stack";
                    bColorToMonoc = true;
                    break;
                case LMode_8297.ColorRain:
                    R_path = "scenario/mode_J_color_rain";
                    break;
                case LMode_8297.ColorRain_Mono:
                    R_path = "scenario/mode_J_color_rain";
                    bColorToMonoc = true;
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
                        // The embedded resource is parsed with comments ignored. The group size
                        // comes from the node's group_led_count attribute, and each child's
                        // content attribute is one frame line.
                        R_file = new System.IO.StreamReader(_assembly.GetManifestResourceStream("LedLib2.XmlResource.Scenario.xml"));
                        R_setting.IgnoreComments = true;
                        using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(R_file, R_setting))
                        {
                            xdoc.Load(reader);
                            System.Xml.XmlNode node = xdoc.SelectSingleNode(R_path);
                            System.Xml.XmlElement e_D = (System.Xml.XmlElement)node;
                            string s_D1 = e_D.GetAttribute("group_led_count");
                            group_led_count = int.Parse(s_D1);
                            foreach (System.Xml.XmlElement e_C in node.ChildNodes)
                            {
                                string s_C = e_C.GetAttribute("content");
                                Scene.Add(s_C);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // group_led_count is a field, so after a failed load it keeps the value
                        // from an earlier call; the check below catches only a value below 1.
                        uRes = ERROR_INVALID_OPERATION;
                        LogFile.wrLog("[ex542]: Get_LED_Scenario(), " + ex.Message, true);
                    }

                    if (group_led_count < 1)
                    {
                        return ERROR_INVALID_OPERATION;
                    }
                    // Whole groups and the leftover; for example, 32 LEDs with a group of 10 gives
                    // 3 groups and 2 leftover LEDs.
                    out_times = LED_Count / group_led_count;
                    led_remainder = LED_Count % group_led_count;
                    break;
            }

            if (_strip == LED_Strip.Strip_0)
            {
                // Each report carries at most 57 data bytes (19 LEDs); for example, 96 bytes gives
                // times1 = 1 and iLed1 = 39.
                times1 = s_size / 57;
                iLed1 = s_size % 57;
            }
            else
            {
                times2 = s_size / 57;
                iLed2 = s_size % 57;
            }

            // Each scenario line becomes one frame, appended to the strip's list in document
            // order.
            foreach (string data in Scene)
            {
                int i = 0;
                int r_idx = 0;
                int j = 0;
                int j1 = 0;
                Scene_Color.Clear();

                if (!bFind)
                {
                    j = 0;
                    // Reads group_led_count two-character tokens; a line shorter than 2 ×
                    // group_led_count throws from Substring outside the try block. The first
                    // character picks the colour: f for foreground, g for background, 0–6 for a
                    // rainbow entry, or the foreground in monochrome modes. Any other first
                    // character adds no colour and shortens the group.
                    for (; j < group_led_count; i += 2, j++)
                    {
                        string token = data.Substring(i, 2);
                        char c0 = token[0];
                        char c1 = token[1];
                        int bri_Lv = 0;
                        switch (c0)
                        {
                            case 'f':    //foreground color   
                                // A digit as the second character rebuilds the colour at that
                                // brightness level with the strip's calibration; anything else
                                // reuses the colour built at the call's brightness.
                                if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                {
                                    bri_Lv = (int)Char.GetNumericValue(c1);
                                    myColorObj fgColor2 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, strip_cal);
                                    Scene_Color.Add(fgColor2);
                                }
                                else
                                {
                                    Scene_Color.Add(fgColor);
                                }
                                break;
                            case 'g':       //background color
                                if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                {
                                    bri_Lv = (int)Char.GetNumericValue(c1);
                                    myColorObj bgColor2 = new myColorObj(bgColor.R, bgColor.G, bgColor.B, bri_Lv, strip_cal);
                                    Scene_Color.Add(bgColor2);
                                }
                                else
                                {
                                    Scene_Color.Add(bgColor);
                                }
                                break;
                            case '0':
                                // Monochrome modes draw every digit token in the foreground
                                // colour, keeping the scenario's brightness pattern.
                                if (bColorToMonoc)
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(fgColor0);
                                        }
                                        else
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(fgColor0);
                                        }
                                    }
                                    else
                                    {
                                        Scene_Color.Add(fgColor);
                                    }
                                }
                                else
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            // Rainbow entries come from lstRainbow0 or
                                            // lstRainbow1, which InitRainbowColorData fills before
                                            // this method for Recover, ColorStack and ColorRain.
                                            myColorObj rainbow0 = new myColorObj(lstRainbow0[0].R, lstRainbow0[0].G, lstRainbow0[0].B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(rainbow0);
                                        }
                                        else
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow1[0].R, lstRainbow1[0].G, lstRainbow1[0].B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(rainbow0);
                                        }
                                    }
                                    else
                                    {
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            Scene_Color.Add(lstRainbow0[0]);
                                        }
                                        else
                                        {
                                            Scene_Color.Add(lstRainbow1[0]);
                                        }
                                    }
                                }
                                break;

                            // Same as '0' but with rainbow index 1; the cases '2' to '6' follow
                            // with indexes 2 to 6.
                            case '1':
                                if (bColorToMonoc)
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(fgColor0);
                                        }
                                        else
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(fgColor0);
                                        }
                                    }
                                    else
                                    {
                                        Scene_Color.Add(fgColor);
                                    }
                                }
                                else
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow0[1].R, lstRainbow0[1].G, lstRainbow0[1].B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(rainbow0);
                                        }
                                        else
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow1[1].R, lstRainbow1[1].G, lstRainbow1[1].B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(rainbow0);
                                        }
                                    }
                                    else
                                    {
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            Scene_Color.Add(lstRainbow0[1]);
                                        }
                                        else
                                        {
                                            Scene_Color.Add(lstRainbow1[1]);
                                        }
                                    }
                                }
                                break;

                            case '2':
                                if (bColorToMonoc)
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(fgColor0);
                                        }
                                        else
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(fgColor0);
                                        }
                                    }
                                    else
                                    {
                                        Scene_Color.Add(fgColor);
                                    }
                                }
                                else
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow0[2].R, lstRainbow0[2].G, lstRainbow0[2].B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(rainbow0);
                                        }
                                        else
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow1[2].R, lstRainbow1[2].G, lstRainbow1[2].B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(rainbow0);
                                        }
                                    }
                                    else
                                    {
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            Scene_Color.Add(lstRainbow0[2]);
                                        }
                                        else
                                        {
                                            Scene_Color.Add(lstRainbow1[2]);
                                        }
                                    }
                                }
                                break;

                            case '3':
                                if (bColorToMonoc)
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(fgColor0);
                                        }
                                        else
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(fgColor0);
                                        }
                                    }
                                    else
                                    {
                                        Scene_Color.Add(fgColor);
                                    }
                                }
                                else
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow0[3].R, lstRainbow0[3].G, lstRainbow0[3].B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(rainbow0);
                                        }
                                        else
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow1[3].R, lstRainbow1[3].G, lstRainbow1[3].B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(rainbow0);
                                        }
                                    }
                                    else
                                    {
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            Scene_Color.Add(lstRainbow0[3]);
                                        }
                                        else
                                        {
                                            Scene_Color.Add(lstRainbow1[3]);
                                        }
                                    }
                                }
                                break;

                            case '4':
                                if (bColorToMonoc)
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(fgColor0);
                                        }
                                        else
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(fgColor0);
                                        }
                                    }
                                    else
                                    {
                                        Scene_Color.Add(fgColor);
                                    }
                                }
                                else
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow0[4].R, lstRainbow0[4].G, lstRainbow0[4].B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(rainbow0);
                                        }
                                        else
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow1[4].R, lstRainbow1[4].G, lstRainbow1[4].B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(rainbow0);
                                        }
                                    }
                                    else
                                    {
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            Scene_Color.Add(lstRainbow0[4]);
                                        }
                                        else
                                        {
                                            Scene_Color.Add(lstRainbow1[4]);
                                        }
                                    }
                                }
                                break;

                            case '5':
                                if (bColorToMonoc)
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(fgColor0);
                                        }
                                        else
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(fgColor0);
                                        }
                                    }
                                    else
                                    {
                                        Scene_Color.Add(fgColor);
                                    }
                                }
                                else
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow0[5].R, lstRainbow0[5].G, lstRainbow0[5].B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(rainbow0);
                                        }
                                        else
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow1[5].R, lstRainbow1[5].G, lstRainbow1[5].B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(rainbow0);
                                        }
                                    }
                                    else
                                    {
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            Scene_Color.Add(lstRainbow0[5]);
                                        }
                                        else
                                        {
                                            Scene_Color.Add(lstRainbow1[5]);
                                        }
                                    }
                                }
                                break;
                            case '6':
                                if (bColorToMonoc)
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(fgColor0);
                                        }
                                        else
                                        {
                                            myColorObj fgColor0 = new myColorObj(fgColor.R, fgColor.G, fgColor.B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(fgColor0);
                                        }
                                    }
                                    else
                                    {
                                        Scene_Color.Add(fgColor);
                                    }
                                }
                                else
                                {
                                    if (c1 != '-' && (c1 >= '0' && c1 <= '9'))
                                    {
                                        bri_Lv = (int)Char.GetNumericValue(c1);
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow0[6].R, lstRainbow0[6].G, lstRainbow0[6].B, bri_Lv, Cal_For_DStrip0);
                                            Scene_Color.Add(rainbow0);
                                        }
                                        else
                                        {
                                            myColorObj rainbow0 = new myColorObj(lstRainbow1[6].R, lstRainbow1[6].G, lstRainbow1[6].B, bri_Lv, Cal_For_DStrip1);
                                            Scene_Color.Add(rainbow0);
                                        }
                                    }
                                    else
                                    {
                                        if (_strip == LED_Strip.Strip_0)
                                        {
                                            Scene_Color.Add(lstRainbow0[6]);
                                        }
                                        else
                                        {
                                            Scene_Color.Add(lstRainbow1[6]);
                                        }
                                    }
                                }
                                break;
                        }
                    }

                    // Three bytes per LED, in the order each colour's GetArray gives them.
                    byte[] temp_buf = new byte[Scene_Color.Count * 3];

                    // For example, tokens A B C stay A B C when iDirection is 0 and become C B A
                    // otherwise.
                    if (iDirection == 0)
                    {
                        j1 = 0;
                        for (; j1 < Scene_Color.Count; j1++)
                        {
                            Array.Copy(Scene_Color[j1].GetArray(), 0x00, temp_buf, j1 * 3, 3);
                        }
                    }
                    else
                    {
                        r_idx = 0;
                        j1 = Scene_Color.Count - 1;
                        while (j1 > -1)
                        {
                            Array.Copy(Scene_Color[j1].GetArray(), 0x00, temp_buf, r_idx * 3, 3);
                            j1--;
                            r_idx++;
                        }
                    }

                    // The group is tiled out_times times, then its first led_remainder LEDs fill
                    // the rest. For example, 32 LEDs with a group of 10 gives 3 copies (90 bytes)
                    // plus 6 bytes.
                    byte[] temp_b = new byte[s_size];
                    r_idx = 0;
                    j1 = 0;

                    for (; j1 < out_times; j1++)
                    {
                        Array.Copy(temp_buf, 0, temp_b, r_idx, temp_buf.Length);
                        r_idx += temp_buf.Length;
                    }

                    if (led_remainder != 0)
                    {
                        Array.Copy(temp_buf, 0, temp_b, r_idx, led_remainder * 3);
                    }

                    if (_strip == LED_Strip.Strip_0)
                    {
                        lstDLedScene0.Add(temp_b);
                    }
                    else
                    {
                        lstDLedScene1.Add(temp_b);
                    }
                }
            }
            return uRes;
        }

        /// <summary>
        /// Turns a count code into an LED count: 1→64, 2→256, 3→512, 4→1024, and 0 or any other
        /// code→32. get_max_count_setting is the inverse.
        /// </summary>
        private uint get_max_count(int Val)
        {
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
        /// Turns an LED count back into its code. Counts not in the table, such as 0, 6 or 32, give
        /// code 0.
        /// </summary>
        private byte get_max_count_setting(uint led_count)
        {
            switch (led_count)
            {
                case 64:
                    return 0x01;
                case 256:
                    return 0x02;
                case 512:
                    return 0x03;
                case 1024:
                    return 0x04;
                default:
                    return 0x00;
            }
        }

        /// <summary>
        /// Starts from the code byte in the info report and replaces one nibble: low for strip 0,
        /// high for any other sel_strip. It stores the matching LED count and sends command 0x34.
        /// For example, a report value of 0x21 with strip 0 and code 0 sends 0x20.
        /// </summary>
        private bool SetDLedOutputCount(int sel_strip, int iVal)
        {
            byte[] Info_array = new byte[64];
            int iRes = 0;
            byte Val = (byte)it8297_info.Strip_Ctrl_Length0;//read value from current setting.
            uint output_count = 0;

            output_count = get_max_count(iVal);

            if (sel_strip == 0)
            {
                STRIP0_MAX_LED_COUNT = output_count;
                Val &= 0xf0;
                Val |= (byte)iVal;
            }
            else
            {
                STRIP1_MAX_LED_COUNT = output_count;
                Val &= 0x0f;
                Val |= (byte)(iVal << 4);
            }

            Info_array[0] = m_reportId;
            Info_array[1] = (byte)0x34;
            Info_array[2] = Val;
            iRes = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, Info_array, (byte)uFeatureLength);
            if (iRes != 1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Builds the code byte from scratch: strip 0 in the low nibble, strip 1 in the high
        /// nibble, and -1 keeps the code of that strip's current count. For example, (4, -1) with
        /// strip 1 at 256 sends 0x24. A board-specific count of 6 is re-sent as code 0, but the
        /// stored count stays 6.
        /// </summary>
        private bool SetDLedOutputCount1(int strip0, int strip1)
        {
            byte[] Info_array = new byte[64];
            int iRes = 0;
            byte Val = 0x00;
            uint output_count = 0;

            if (strip0 == -1)
            {
                Val |= this.get_max_count_setting(STRIP0_MAX_LED_COUNT);
            }
            else
            {
                output_count = get_max_count(strip0);
                STRIP0_MAX_LED_COUNT = output_count;
                Val |= (byte)strip0;
            }

            if (strip1 == -1)
            {
                Val |= (byte)(this.get_max_count_setting(STRIP1_MAX_LED_COUNT) << 4);
            }
            else
            {
                output_count = get_max_count(strip1);
                STRIP1_MAX_LED_COUNT = output_count;
                Val |= (byte)(strip1 << 4);
            }

            Info_array[0] = m_reportId;
            Info_array[1] = (byte)0x34;
            Info_array[2] = Val;
            iRes = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, Info_array, (byte)uFeatureLength);
            if (iRes != 1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Rebuilds the strip's seven rainbow entries at the given brightness with that strip's
        /// calibration. The list order matches the digits '0' to '6' used in scenario tokens.
        /// </summary>
        private void InitRainbowColorData(LED_Strip _strip, int _brightness)
        {
            //rainbow colors
            //red,orange,yellow,green,blue,indigo,purple
            //ff0000,ff7f00,ffff00,00ff00,0000ff,4b0082,9400d3
            if (_strip == LED_Strip.Strip_0)
            {
                if (lstRainbow0.Count > 0)
                {
                    lstRainbow0.Clear();
                }
                myColorObj rgb1 = new myColorObj((0xff), (0x00), (0x00), _brightness, Cal_For_DStrip0);
                lstRainbow0.Add(rgb1);

                myColorObj rgb2 = new myColorObj((0xff), (0x7f), (0x00), _brightness, Cal_For_DStrip0);
                lstRainbow0.Add(rgb2);

                myColorObj rgb3 = new myColorObj((0xff), (0xff), (0x00), _brightness, Cal_For_DStrip0);
                lstRainbow0.Add(rgb3);

                myColorObj rgb4 = new myColorObj((0x00), (0xff), (0x00), _brightness, Cal_For_DStrip0);
                lstRainbow0.Add(rgb4);

                myColorObj rgb5 = new myColorObj((0x00), (0x00), (0xff), _brightness, Cal_For_DStrip0);
                lstRainbow0.Add(rgb5);

                myColorObj rgb6 = new myColorObj((0x4b), (0x00), (0x82), _brightness, Cal_For_DStrip0);
                lstRainbow0.Add(rgb6);

                myColorObj rgb7 = new myColorObj((0x94), (0x00), (0xd3), _brightness, Cal_For_DStrip0);
                lstRainbow0.Add(rgb7);
            }
            else
            {
                if (lstRainbow1.Count > 0)
                {
                    lstRainbow1.Clear();
                }
                myColorObj rgb1 = new myColorObj((0xff), (0x00), (0x00), _brightness, Cal_For_DStrip1);
                lstRainbow1.Add(rgb1);

                myColorObj rgb2 = new myColorObj((0xff), (0x7f), (0x00), _brightness, Cal_For_DStrip1);
                lstRainbow1.Add(rgb2);

                myColorObj rgb3 = new myColorObj((0xff), (0xff), (0x00), _brightness, Cal_For_DStrip1);
                lstRainbow1.Add(rgb3);

                myColorObj rgb4 = new myColorObj((0x00), (0xff), (0x00), _brightness, Cal_For_DStrip1);
                lstRainbow1.Add(rgb4);

                myColorObj rgb5 = new myColorObj((0x00), (0x00), (0xff), _brightness, Cal_For_DStrip1);
                lstRainbow1.Add(rgb5);

                myColorObj rgb6 = new myColorObj((0x4b), (0x00), (0x82), _brightness, Cal_For_DStrip1);
                lstRainbow1.Add(rgb6);

                myColorObj rgb7 = new myColorObj((0x94), (0x00), (0xd3), _brightness, Cal_For_DStrip1);
                lstRainbow1.Add(rgb7);
            }
        }

        /// <summary>
        /// Toggles the beat GPIO in a loop until the thread is aborted, using timings read once
        /// from sp_level. DFlashUseBeatMode gives two pulses per cycle from FlashTiming;
        /// FlashUseBeatMode gives one pulse from DFlashTiming. For example, level 5 with
        /// DFlashUseBeatMode gives on 100, off 100 twice, then a 1200 ms pause. A pause below -1
        /// makes Sleep throw; -1 makes Sleep wait forever.
        /// </summary>
        private void FlashThread(object obj)
        {
            int Sum = 1;
            int Hz_M = 0, Hz_S = 0, Hz_0 = 0;
            LMode_8297 _mode = (LMode_8297)obj;

            if (_mode != LMode_8297.FlashUseBeatMode && _mode != LMode_8297.DFlashUseBeatMode)
            {
                return;
            }

            if (_mode == LMode_8297.DFlashUseBeatMode)
            {
                Sum = 2;
                Hz_M = FlashTiming[sp_level, 0];
                Hz_S = FlashTiming[sp_level, 1];
                Hz_0 = FlashTiming[sp_level, 2] - (FlashTiming[sp_level, 0] + FlashTiming[sp_level, 1]);
            }
            else
            {
                Hz_M = DFlashTiming[sp_level, 0];
                Hz_S = DFlashTiming[sp_level, 1];
                Hz_0 = DFlashTiming[sp_level, 2] - (DFlashTiming[sp_level, 0] + DFlashTiming[sp_level, 1]);
            }

            while (true)
            {
                for (int i = 0; i < Sum; i++)
                {
                    InvkSMBCtrl.BeatGpioCtrl(1);
                    System.Threading.Thread.Sleep(Hz_M);
                    InvkSMBCtrl.BeatGpioCtrl(0);
                    System.Threading.Thread.Sleep(Hz_S);
                }
                System.Threading.Thread.Sleep(Hz_0);
            }
        }

        //for digital led strip
        private void SetDStripParam(LED_Strip _strip, LMode_8297 _LMode, int iSp)
        {
            // Saves the parameters Apply later uses to restart the strip's threads; other strip
            // values are ignored.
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
            return;
        }

        /// <summary>
        /// Marks the strip as digital, enables its control bit and builds the frames. The threads
        /// are started later by Apply. Colours are built with the calibration of that strip.
        /// </summary>
        private uint Set_Digital_LED_Strip(LED_Strip strip, LMode_8297 mode, Color fgColor, Color bgColor, int Brightness, int Speed, int Direction)
        {
            // Both colours are built here at the given brightness. The scene modes then rebuild
            // colours per token from these objects.
            uint uRes = ERROR_SUCCESS;
            //calibration
            RGBCalibration strip_cal = (strip == LED_Strip.Strip_1) ? Cal_For_DStrip1 : Cal_For_DStrip0;
            myColorObj D_fg = new myColorObj(fgColor.R, fgColor.G, fgColor.B, Brightness, strip_cal);
            myColorObj D_bg = new myColorObj(bgColor.R, bgColor.G, bgColor.B, Brightness, strip_cal);

            switch (strip)
            {
                case LED_Strip.Strip_0:
                    bSetDigitalMode_0 = true;
                    Enable_DLedStripCtrl(0, true);//勾選此功能，才可以正常亮燈
                    break;
                case LED_Strip.Strip_1:
                    bSetDigitalMode_1 = true;
                    Enable_DLedStripCtrl(1, true);//勾選此功能，才可以正常亮燈
                    break;
                default:
                    break;
            }

            // Stops the threads of both strips, not only this one. Apply restarts every strip
            // whose digital flag is still set.
            StopFrameThread();
            CurrentMode_IT8297 = mode;
            iDirection = Direction;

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
                    // For these modes, a failed frame build clears the strip's digital flag, so
                    // Apply does not start threads on missing frames.
                    uRes = Init_DLED_Effect(strip, mode, Brightness, D_fg, D_bg);
                    if (uRes != ERROR_SUCCESS)
                    {
                        if (strip == LED_Strip.Strip_0)
                        {
                            bSetDigitalMode_0 = false;
                        }
                        else
                        {
                            bSetDigitalMode_1 = false;
                        }
                        return uRes;
                    }
                    SetDStripParam(strip, mode, Speed);
                    break;
                // The rainbow list must be filled before the frames are built, because digit
                // tokens index it. The frame build result is not checked for these modes.
                case LMode_8297.Recover:
                case LMode_8297.ColorStack:
                case LMode_8297.ColorRain:
                    InitRainbowColorData(strip, Brightness);//rainbow color    
                    Init_DLED_Effect(strip, mode, Brightness, D_fg, D_bg);
                    SetDStripParam(strip, mode, Speed);
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }
            return uRes;
        }

        /// <summary>
        /// Bit 0 stops strip 0's pair of threads and bit 1 strip 1's; the default stops both.
        /// </summary>
        private void StopFrameThread(int iStopBit = 0x03)
        {
            if ((iStopBit & 1) != 0)
            {
                if ((DStrip0_ShowFrameThd != null) && DStrip0_ShowFrameThd.IsAlive)
                {
                    DStrip0_ShowFrameThd.Abort();
                    DStrip0_ShowFrameThd = null;
                }
                if ((DStrip0_UpdateFrameThd != null) && DStrip0_UpdateFrameThd.IsAlive)
                {
                    DStrip0_UpdateFrameThd.Abort();
                    DStrip0_UpdateFrameThd = null;
                }
            }
            if ((iStopBit & 2) != 0)
            {
                if ((DStrip1_ShowFrameThd != null) && DStrip1_ShowFrameThd.IsAlive)
                {
                    DStrip1_ShowFrameThd.Abort();
                    DStrip1_ShowFrameThd = null;
                }
                if ((DStrip1_UpdateFrameThd != null) && DStrip1_UpdateFrameThd.IsAlive)
                {
                    DStrip1_UpdateFrameThd.Abort();
                    DStrip1_UpdateFrameThd = null;
                }
            }
        }

        /// <summary>
        /// rw 0 copies the display buffer out to OutData; any other value copies InData in. The
        /// copy length is always STRIP0_MAX_DATA_BYTES, so both arrays must be at least that long.
        /// The lock is released only if it was actually taken.
        /// </summary>
        private void access_display_buffer0(int rw, byte[] InData, ref byte[] OutData)
        {
            bool lockWasTaken = false;
            try
            {
                System.Threading.Monitor.Enter(display_buff_token0, ref lockWasTaken);
                {
                    if (rw == 0x00)
                    {
                        Array.Copy((strip0_display_buff), OutData, STRIP0_MAX_DATA_BYTES);
                    }
                    else
                    {
                        Array.Copy(InData, (strip0_display_buff), STRIP0_MAX_DATA_BYTES);
                    }
                }
            }
            finally
            {
                if (lockWasTaken)
                {
                    System.Threading.Monitor.Exit(display_buff_token0);
                }
            }
        }

        /// <summary>
        /// Strip 1 version of access_display_buffer0, using display_buff_token1 and
        /// STRIP1_MAX_DATA_BYTES.
        /// </summary>
        private void access_display_buffer1(int rw, byte[] InData, ref byte[] OutData)
        {
            bool lockWasTaken = false;
            try
            {
                System.Threading.Monitor.Enter(display_buff_token1, ref lockWasTaken);
                {
                    if (rw == 0x00)
                    {
                        Array.Copy((strip1_display_buff), OutData, STRIP1_MAX_DATA_BYTES);
                    }
                    else
                    {
                        Array.Copy(InData, (strip1_display_buff), STRIP1_MAX_DATA_BYTES);
                    }
                }
            }
            finally
            {
                if (lockWasTaken)
                {
                    System.Threading.Monitor.Exit(display_buff_token1);
                }
            }
        }

        /// <summary>
        /// Sends a strip 0 frame with command 0x58 in chunks. Each report holds a 16-bit
        /// little-endian byte offset, a length byte and up to 57 data bytes starting at index 5.
        /// For example, a 96-byte frame goes out at offset 0 with 57 bytes, then at offset 57 with
        /// 39. The tail report is sent even when iLed1 is 0.
        /// </summary>
        private void DStrip0_Out_LED(byte[] lBuf)
        {
            int temp = 0;
            int i;
            byte[] Info_array = new byte[64];
            byte index_b = 0x58;

            for (i = 0; i < times1; i++)
            {
                Array.Clear(Info_array, 0, Info_array.Length);
                Info_array[0x00] = m_reportId;
                Info_array[0x01] = index_b;

                Info_array[0x02] = (byte)((temp) & 0xff);
                Info_array[0x03] = (byte)(((temp) >> 8) & 0xff);

                Info_array[0x04] = (byte)57;
                Array.Copy(lBuf, temp, Info_array, 0x05, 57);
                InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, Info_array, (byte)uFeatureLength);
                temp += 57;
            }

            Array.Clear(Info_array, 0, Info_array.Length);
            Info_array[0x00] = m_reportId;
            Info_array[0x01] = index_b;
            Info_array[0x02] = (byte)((temp) & 0xff);
            Info_array[0x03] = (byte)(((temp) >> 8) & 0xff);
            Info_array[0x04] = (byte)iLed1;
            Array.Copy(lBuf, temp, Info_array, 0x05, iLed1);

            InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, Info_array, (byte)uFeatureLength);
        }

        /// <summary>
        /// Strip 1 version of DStrip0_Out_LED, with command 0x59 and the times2/iLed2 split.
        /// </summary>
        private void DStrip1_Out_LED(byte[] lBuf)
        {
            int temp = 0;
            int i;
            byte[] Info_array = new byte[64];
            byte index_b = 0x59;

            for (i = 0; i < times2; i++)
            {
                Array.Clear(Info_array, 0, Info_array.Length);
                Info_array[0x00] = m_reportId;
                Info_array[0x01] = index_b;

                Info_array[0x02] = (byte)((temp) & 0xff);
                Info_array[0x03] = (byte)(((temp) >> 8) & 0xff);

                Info_array[0x04] = (byte)57;
                Array.Copy(lBuf, temp, Info_array, 0x05, 57);
                InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, Info_array, (byte)uFeatureLength);
                temp += 57;
            }

            Array.Clear(Info_array, 0, Info_array.Length);
            Info_array[0x00] = m_reportId;
            Info_array[0x01] = index_b;
            Info_array[0x02] = (byte)((temp) & 0xff);
            Info_array[0x03] = (byte)(((temp) >> 8) & 0xff);
            Info_array[0x04] = (byte)iLed2;
            Array.Copy(lBuf, temp, Info_array, 0x05, iLed2);

            InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, Info_array, (byte)uFeatureLength);
        }

        /// <summary>
        /// Tiles the wave object's pattern across a strip, once per 12 LEDs plus remainder × 3
        /// bytes, and writes the result to the display buffer under its lock. For example, 32 LEDs
        /// gives 2 copies and then 24 more bytes. For strip 1, AX chips and one BX LED id take
        /// GetWaveData; other BX boards take GetWaveData1.
        /// </summary>
        private void CopyWaveData(int sel_strip)
        {
            int i;
            int sum = 0;
            int remainder = 0;
            int i_n = 0;
            int PtSiz = 0;
            byte[] Info_array = new byte[8];
            byte[] tmp;

            if (sel_strip == 0)
            {
                sum = (int)STRIP0_MAX_LED_COUNT / 12;
                remainder = (int)STRIP0_MAX_LED_COUNT % 12;
                tmp = DStrip0_WavObj.GetWaveData1();
                PtSiz = tmp.Length;
                i = 0;
                for (; i < sum; i++)
                {
                    Array.Copy(tmp, 0, strip0_wave_buff, i_n, PtSiz);
                    i_n += PtSiz;
                }
                Array.Copy(tmp, 0, strip0_wave_buff, i_n, remainder * 3);

                access_display_buffer0(0x01, strip0_wave_buff, ref Info_array);
            }
            else
            {
                sum = (int)STRIP1_MAX_LED_COUNT / 12;
                remainder = (int)STRIP1_MAX_LED_COUNT % 12;

                if ((chip_ver == ChipVer.AX) || ((chip_ver == ChipVer.BX) && (m_LedId == 0x0120007F)))
                {
                    tmp = DStrip1_WavObj.GetWaveData();
                }
                else
                {
                    tmp = DStrip1_WavObj.GetWaveData1();
                }

                PtSiz = tmp.Length;
                i = 0;
                for (; i < sum; i++)
                {
                    Array.Copy(tmp, 0, strip1_wave_buff, i_n, PtSiz);
                    i_n += PtSiz;
                }
                Array.Copy(tmp, 0, strip1_wave_buff, i_n, remainder * 3);
                access_display_buffer1(0x01, strip1_wave_buff, ref Info_array);
            }
        }

        /// <summary>
        /// Runs until aborted, copying the current frame under the lock and sending it every 20 ms.
        /// The out buffer is sized from the LED count when the thread starts, so the threads must
        /// be restarted after a count change.
        /// </summary>
        private void show_frame_thread0(object _obj)
        {
            int Leds = (int)STRIP0_MAX_LED_COUNT;
            ModeParam Param = (ModeParam)_obj;
            byte[] Info_array = new byte[8];
            byte[] out_Bank = new byte[Leds * 3];
            LogFile.wrLog("[msg_111]: show_frame_thread0 is called.", false);
            while (true)
            {
                access_display_buffer0(0x00, Info_array, ref out_Bank);
                DStrip0_Out_LED(out_Bank);
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Advances strip 0's frames until aborted. For SWave and DWave1, the delay is speed / (30
        /// / wStep); for example, 300 with wStep 3 gives 300 / 10 = 30 ms, and wStep 0 ends the
        /// thread at once. SWave recomputes the wave each tick. Other modes step through the
        /// prebuilt frames and wrap to the first; an empty list throws and ends the thread.
        /// </summary>
        private void udpate_frame_thread0(object _obj)
        {
            ModeParam mdp = (ModeParam)_obj;
            int time_stamp, index = 0;
            byte[] Info_array = new byte[8];
            LogFile.wrLog("[msg_119]: udpate_frame_thread0 is called. ", false);
            if (mdp.mode == LMode_8297.SWave || mdp.mode == LMode_8297.DWave1)
            {
                if (DStrip0_WavObj.wStep == 0)
                {
                    return;
                }
                int cycleTime = 30 / DStrip0_WavObj.wStep;
                time_stamp = mdp.speed / cycleTime;
            }
            else
            {
                time_stamp = mdp.speed;
            }

            while (true)
            {
                if (mdp.mode == LMode_8297.SWave)
                {
                    CopyWaveData(0);
                }
                else
                {
                    byte[] wbuf = lstDLedScene0[index];
                    access_display_buffer0(0x01, wbuf, ref Info_array);
                    if (index < lstDLedScene0.Count - 1)
                    {
                        index++;
                    }
                    else
                    {
                        index = 0;
                    }
                }
                System.Threading.Thread.Sleep(time_stamp);
            }
        }

        /// <summary>
        /// Strip 1 show loop, the same as strip 0's: read the frame under lock, send it, wait 20
        /// ms.
        /// </summary>
        private void show_frame_thread1(object _obj)
        {
            int Leds = (int)STRIP1_MAX_LED_COUNT;
            _ = (ModeParam)_obj;
            byte[] Info_array = new byte[8];
            byte[] out_Bank = new byte[Leds * 3];

            while (true)
            {
                access_display_buffer1(0x00, Info_array, ref out_Bank);
                DStrip1_Out_LED(out_Bank);
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Unlike strip 0, the wave delay here is speed / wStep; for example, 300 with wStep 3
        /// gives 100 ms. Both SWave and DWave1 recompute the wave each tick.
        /// </summary>
        private void udpate_frame_thread1(object _obj)
        {
            ModeParam mdp = (ModeParam)_obj;
            int time_stamp, index = 0;
            byte[] Info_array = new byte[8];

            if (mdp.mode == LMode_8297.SWave || mdp.mode == LMode_8297.DWave1)
            {
                if (DStrip1_WavObj.wStep == 0)
                {
                    return;
                }
                time_stamp = mdp.speed / DStrip1_WavObj.wStep;
            }
            else
            {
                time_stamp = mdp.speed;
            }

            while (true)
            {
                if (mdp.mode == LMode_8297.SWave || mdp.mode == LMode_8297.DWave1)
                {
                    CopyWaveData(1);
                }
                else
                {
                    byte[] wbuf = lstDLedScene1[index];
                    access_display_buffer1(0x01, wbuf, ref Info_array);

                    if (index < lstDLedScene1.Count - 1)
                    {
                        index++;
                    }
                    else
                    {
                        index = 0;
                    }
                }
                System.Threading.Thread.Sleep(time_stamp);
            }
        }

        /// <summary>
        /// Splits 0xAARRGGBB into its four bytes; for example, 0x00FF8000 gives A 0, R 255, G 128,
        /// B 0. A 24-bit colour value therefore has alpha 0, which Set_Digital_LED_Strip does not
        /// use since it reads only R, G and B.
        /// </summary>
        private System.Drawing.Color UIntToColor(uint _uColor)
        {
            byte A = (byte)(_uColor >> 0x18);
            byte R = (byte)(_uColor >> 0x10);
            byte G = (byte)(_uColor >> 0x8);
            byte B = (byte)(_uColor);
            return System.Drawing.Color.FromArgb(A, R, G, B);
        }

        /// <summary>
        /// Drives divisions 0 to 3 as Static at full brightness until aborted. Divisions 4 to 7 are
        /// zeroed once; then each pass writes four wave colours, one zone bit each, applies all
        /// divisions and sleeps iSp ms. It changes the shared setting_data in place, so a
        /// SetLedEffect call replaces what it is writing.
        /// </summary>
        private void swave_mode1_thread(object _obj)
        {
            int iSp = (int)_obj;
            int iUnits = 4;
            Color[] aColor = new Color[4];
            setting_data.Mode_Sel = (byte)LMode_8297.Static;
            setting_data.MaxBrightness = 100;
            setting_data.wTime_base0 = 0x00;
            ClearIT8297Parameter(iUnits);
            while (true)
            {
                DStrip1_WavObj.GetColorArray(iUnits, ref aColor);
                for (int i = 0; i < iUnits; i++)
                {
                    setting_data.Zone_Sel0 = (uint)(Math.Pow(2, i));
                    setting_data.dwColor0 = (uint)aColor[i].ToArgb();
                    write_to_mcu(i);
                }
                Apply(-1);
                System.Threading.Thread.Sleep(iSp);
            }
        }

        /// <summary>
        /// Fills every LED of strip 0's display buffer with one calibrated colour, without taking
        /// the buffer lock. Any other strip value does nothing, and a buffer shorter than one LED
        /// returns at once.
        /// </summary>
        private void FillColor(int strip, Color _c)
        {
            if (strip == 0)
            {
                if (strip0_display_buff.Length < 3)
                {
                    return;
                }
                myColorObj C_0 = new myColorObj(_c, Cal_For_DStrip0);
                int i = 0, ii = 0;
                while (i < STRIP0_MAX_LED_COUNT)
                {
                    Array.Copy(C_0.GetArray(), 0x00, strip0_display_buff, ii, 3);
                    i++;
                    ii += 3;
                }
            }
        }

        /// <summary>
        /// Blanks strip 0 before direct control. It enables the strip's control bit, sets count
        /// code 4 (1024 LEDs) and sends an all-black frame straight away. For example, 1024 LEDs
        /// gives 3072 bytes, sent as 53 full reports and a 51-byte tail. Code 2 does nothing here.
        /// </summary>
        private void clear_dstrip_for_dc(int selStrip)
        {
            switch (selStrip)
            {
                case 1://DStrip0
                    Enable_DLedStripCtrl(0, true);
                    SetDLedOutputCount1(4, -1);

                    strip0_display_buff = new byte[STRIP0_MAX_LED_COUNT * 3];
                    FillColor(0, Color.Black);
                    times1 = strip0_display_buff.Length / 57;
                    iLed1 = strip0_display_buff.Length % 57;
                    DStrip0_Out_LED(strip0_display_buff);
                    break;
                case 2://DStrip1
                    break;
            }
        }
    }
}
