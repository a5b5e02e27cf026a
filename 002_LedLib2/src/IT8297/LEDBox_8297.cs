/*
 * Drives a USB HID lighting controller by packing per-zone settings into a marshalled struct,
 * sending it as 64-byte reports through InvkGHidApi, and then sending an Apply command so the
 * settings take effect. The constructor reads device info (calibration bytes and firmware version)
 * and loads the speed tables from sp.xml. Public calls such as SetLedEffect, SetBrightness and
 * SetSpeed funnel into SetParameter and write_to_mcu, which share the one setting_data struct and
 * the setting_buf report buffer. Effects for the two digital strips are handed to two DLEDObject
 * instances, and d_start_bit records which of them Apply must start. Most public calls first check
 * uConnected and return ERROR_INVALID_OPERATION without touching the device once it holds that
 * code.
 */
namespace LedLib2.IT8297
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Runtime.InteropServices;
    using System.Reflection;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Drawing;
    using System.Xml;
    using Microsoft.Win32;
    using LedLib2.LED_V4;


    public class LEDBox_8297
    {
        //==Devices
        internal const uint ERROR_SUCCESS = 0;
        /// <summary>
        /// Generic failure code returned by most methods; uConnected also holds it to mark the
        /// device as unusable.
        /// </summary>
        internal const uint ERROR_INVALID_OPERATION = 4317;
        internal const int GROUP_LED_COUT = 32;
        internal const int MAX_OUT_LED = 17;

        private ushort m_vid = 0x048D;
        private ushort m_pid = 0x8297;
        /// <summary>
        /// Byte 0 of every report this class builds.
        /// </summary>
        private byte m_reportId = (byte)USB_HID_ReportId.IT8297_Command;
        /// <summary>
        /// Shared report buffer reused by write_to_mcu, Beat_Enable and Run_Random. Byte 0 holds
        /// the report id, byte 1 the command, and the marshalled struct starts at byte 2. It is
        /// cleared before each use.
        /// </summary>
        private byte[] setting_buf = new byte[64];
        /// <summary>
        /// Three 4-byte slots: offset 0 for strip 0, offset 4 for strip 1, offset 8 for the RGB
        /// header. They are filled from device info by FillCalValue and rebased by
        /// SetStripPinDefine.
        /// </summary>
        private byte[] cal_strip_default = new byte[12]; //strip_0 + strip_1 + strip_RGB
        /// <summary>
        /// Working copy of the channel map, edited by GetCalibrationValue and sent to the device by
        /// SetStripPinDefine.
        /// </summary>
        private byte[] cal_strip = new byte[12];
        /// <summary>
        /// Command byte per zone index. Zones 0-7 use 0x20-0x27 and zones 8-15 use 0x40-0x47, so
        /// commandOrder[i] addresses zone i in every write loop.
        /// </summary>
        private byte[] commandOrder =
            new byte[16] {
                0x20, 0x21, 0x22, 0x23,
                0x24, 0x25, 0x26, 0x27,
                0x40, 0x41, 0x42, 0x43,
                0x44, 0x45, 0x46, 0x47
            };
        /// <summary>
        /// A value of -1 means no device. The handle is cast to byte for every HID call.
        /// </summary>
        private int devHandle = -1;
        /// <summary>
        /// Current speed index 0-9, used as the row into the timing tables. It keeps its old value
        /// when an out-of-range speed is passed.
        /// </summary>
        private int sp_level = (int)speedLv.Lv5;
        /// <summary>
        /// Current brightness index 0-9 into LedBrightness.
        /// </summary>
        private int bri_level = 5;
        /// <summary>
        /// Makes the first Enable_DLedStripCtrl call always send. Later calls are skipped when the
        /// value is unchanged.
        /// </summary>
        private bool bFirstRun = true;
        private string current_path = "";
        /// <summary>
        /// Serialises SetLedEffect only. Other public methods do not take this lock.
        /// </summary>
        private object lockObj3 = new object();
        private object display_buff_token0 = new object();
        private object display_buff_token1 = new object();

        HID_ReportByteLengt[] MyReportLength = new HID_ReportByteLengt[256];

        //==Classes==
        private LEDBox_IT8297_Info it8297_info = new LEDBox_IT8297_Info();    //IT8297 info
        /// <summary>
        /// Single settings struct shared by all modes. SetParameter sets only the fields a mode
        /// needs, so fields it does not touch keep the value from an earlier call.
        /// </summary>
        private DataFormat_8297 setting_data = new DataFormat_8297();

        //==Timing==
        public static byte[] LedBrightness =  new byte[10] {15, 20, 30, 40, 50, 60, 70, 80, 90, 100};
        /// <summary>
        /// One row per speed level, giving the three time bases that Pulse writes to
        /// wTime_base0..2. Rows are replaced from the Breathing section of sp.xml.
        /// </summary>
        public static Int32[,] PluseTiming =
                new Int32[10, 3] { { 1600, 1600, 200 }, { 1400, 1400, 200 }, { 1200, 1200, 200 }, { 1000, 1000, 200 }, { 900, 900, 200 },
                                  { 800, 800, 200 }, { 700, 700, 200 }, { 600, 600, 200 }, { 500, 500, 200 }, { 400, 400, 200 } };
        /// <summary>
        /// Flash rows keep 100/100 in the first two columns while the third shrinks from 2400 at
        /// level 0 to 600 at level 9. Rows are replaced from the Flash section of sp.xml.
        /// </summary>
        public static Int32[,] FlashTiming =
                new Int32[10, 3] { {100, 100, 2400}, {100, 100, 2200}, {100, 100, 2000}, {100, 100, 1800},  {100, 100, 1600},
                                   {100, 100, 1400 }, {100, 100, 1200}, {100, 100, 1000}, {100, 100, 800},  {100, 100, 600} };
        /// <summary>
        /// Filled from the DFlash section of sp.xml by LoadSpeedValFromXml.
        /// </summary>
        public static Int32[,] DFlashTiming =
                new Int32[10, 3] { { 100, 100, 2600 }, { 100, 100, 2400 }, { 100, 100, 2200 }, { 100, 100, 2000 },  { 100, 100, 1800 },
                                   { 100, 100, 1600 }, { 100, 100, 1400 }, { 100, 100, 1200 }, { 100, 100, 1000 },  { 100, 100, 800 } };
        /// <summary>
        /// Two time bases per speed level, used by ColorCycle for wTime_base0 and wTime_base1.
        /// </summary>
        public static Int32[,] CycleTiming =
                    new Int32[10, 2] { { 2400, 2200 }, { 1100, 900 }, { 1000, 800 }, { 900, 700 }, { 800, 600 },
                                       { 700, 500 }, {600, 400 }, { 500, 300 }, { 400, 200 }, { 300, 100 } };
        /// <summary>
        /// Single-value tables, one per digital-strip effect, indexed by sp_level. SetParameter
        /// passes the value as the first LEDTime argument.
        /// </summary>
        public static Int32[] WaveTiming =
                new Int32[10] { 300, 250,  205, 165, 130, 100, 75, 55, 40, 30};
        public static Int32[] StarSlideTiming =
                new Int32[10] { 230, 185,  145, 110, 80, 55, 35, 20, 15, 10 };
        public static Int32[] MeteorTiming =
                new Int32[10] { 150, 130, 110, 90, 70, 50, 35, 20, 15, 10 };
        public static Int32[] ShakingTiming =
                new Int32[10] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };
        public static Int32[] ExplodeTiming =
                new Int32[10] { 1800, 1600, 1400, 1200, 1000, 800, 700, 600, 500, 400 };
        public static Int32[] RecoverTiming =
                new Int32[10] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };
        public static Int32[] DoubleMeteorTiming =
                new Int32[10] { 150, 130, 110, 90, 70, 50, 35, 20, 15, 10 };
        public static Int32[] ColorStackTiming =
            new Int32[10] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };
        public static Int32[] ColorRainTiming =
            new Int32[10] { 140, 125, 110, 95, 80, 70, 60, 50, 40, 30 };

        //==for DIY++ advanced
        List<byte[]> lstDLedScene0 = new List<byte[]>();
        List<byte[]> lstDLedScene1 = new List<byte[]>();
        List<myColorObj> lstRainbow = new List<myColorObj>(7);
        WaveObject DStrip0_WavObj = new WaveObject();
        WaveObject DStrip1_WavObj = new WaveObject();

        /// <summary>
        /// Zone group chosen by SetCalibrationDivis. In the calibration switches, 0x8 picks strip
        /// 0's slot, 0x0C picks strip 1's slot and 0x0 picks the RGB slot; any other value makes
        /// those methods fail or do nothing.
        /// </summary>
        private int fb_calibr_divis;
        /// <summary>
        /// Zero when the device is usable. It is set to ERROR_INVALID_OPERATION when the handle is
        /// -1 or the info read fails.
        /// </summary>
        public uint uConnected { get; private set; }
        /// <summary>
        /// Firmware version with the byte order of the device's FW_Ver field reversed; see
        /// GetFwVersion.
        /// </summary>
        public uint uFwVer { get; private set; }
        //==Members
        private uint STRIP0_MAX_LED_COUNT;
        private uint STRIP1_MAX_LED_COUNT;
        /// <summary>
        /// When true, the next SetLedEffect clears zones 1-15 before writing. AdvancedSetMode sets
        /// it and SetLedEffect resets it.
        /// </summary>
        public bool bClearParam { get; set; }
        /// <summary>
        /// Set only after every section of sp.xml has been parsed without an exception.
        /// </summary>
        public static bool bSpXmlLoaded2 = false;
        /// <summary>
        /// Static path to sp.xml, assigned by the first constructor while it is empty. Later
        /// instances keep that path.
        /// </summary>
        private static string spXml2 = "";
        /// <summary>
        /// True after AdvancedSetMode and false after SetLedEffect. While true, SetParameter writes
        /// only the requested zone and Apply also starts the digital-strip effects.
        /// </summary>
        private bool bInAdvMode = false;
        /// <summary>
        /// Passed as the report length to every HID write.
        /// </summary>
        private ushort uFeatureLength = 0;

        /// <summary>
        /// Calibration bytes per output. Strip 0 and strip 1 values are handed to the DLEDObject
        /// constructors and later set again by UpdateCorrectionValue.
        /// </summary>
        private RGBCalibration Cal_For_RGBStrip = new RGBCalibration();
        private RGBCalibration Cal_For_DStrip0 = new RGBCalibration();
        private RGBCalibration Cal_For_DStrip1 = new RGBCalibration();
        /// <summary>
        /// Last value sent with the DRGB_Ctrl command.
        /// </summary>
        private byte strip_ctrl_bit = 0;
        /// <summary>
        /// Low nibble bits 0-3 mark strip positions 0-3 set through divisions 8-11; high nibble
        /// bits mark the same positions set through divisions 12-15. Apply passes the low nibble to
        /// digit_strip0 and the high nibble to digit_strip1.
        /// </summary>
        private byte d_start_bit = 0;

        //==MB Info
        private MBIdentify MbId2;
        private Assembly _assembly;

        //==Thread
        private Thread FlashThd;
        private Thread ShowFrameThd;
        private Thread UpdateFrameThd;
        private Thread ShowFrameThd_1;
        private Thread UpdateFrameThd_1;

        //== Duplicated resolve for error 0x1d.
        private ModeParam paramStrip0 = default(ModeParam);
        private ModeParam paramStrip1 = default(ModeParam);
        /// <summary>
        /// Both stay null unless GetMcuInfo succeeds in the constructor.
        /// </summary>
        private DLEDObject digit_strip0 = null;
        private DLEDObject digit_strip1 = null;


        public LEDBox_8297(int iHandle, UInt16 FeatrueLen, uint uLedId, MBIdentify _mbid, string cur_path)
        {
            // uConnected is still 0 here, which lets GetMcuInfo pass its own guard on this first
            // call.
            devHandle = iHandle;
            uFeatureLength = FeatrueLen;
            uFwVer = 0;
            bClearParam = false;
            uConnected = 0;
            MbId2 = _mbid;
            current_path = cur_path;

            // current_path is concatenated with no separator added, so it must already end with
            // one.
            if (spXml2 == "")
            {
                spXml2 = current_path + @"sp.xml";
            }

            if (devHandle != -1)
            {
                // The digital-strip objects and speed tables are set up only after the device
                // answered the info request. On failure the instance is marked unusable, and every
                // method that checks uConnected returns early.
                if (GetMcuInfo())
                {
                    digit_strip0 = new DLEDObject(LED_Strip.Strip_0, (byte)devHandle, Cal_For_DStrip0);
                    digit_strip1 = new DLEDObject(LED_Strip.Strip_1, (byte)devHandle, Cal_For_DStrip1);
                    _assembly = Assembly.GetExecutingAssembly();
                    LoadSpeedValFromXml();
                }
                else
                {
                    uConnected = ERROR_INVALID_OPERATION;
                }
            }
            else
            {
                uConnected = ERROR_INVALID_OPERATION;
            }
        }

        //==dup API==
        public bool Connect()
        {
            // Always reports false; the device is opened through the handle given to the
            // constructor.
            return false;
        }

        public bool Disconnect()
        {
            // Succeeds only when DisconnectDevice returns a positive value.
            if (InvkGHidApi.DisconnectDevice(m_vid, m_pid, (byte)devHandle) > 0)
            {
                return true;
            }else
            {
                return false;
            }
        }

        public static uint LoadSpeedValFromXml()
        {
            // Returns 0 on success. The timing tables it fills are static, so every instance sees
            // the new values.
            uint _return = 0;
            Int32 i = 0;
            XmlDocument doc = new XmlDocument();
            // A null resolver stops the document from loading external resources while parsing.
            doc.XmlResolver = null;

            if (!File.Exists(spXml2))
            {
                // A missing file returns an error and leaves every table at its current values.
                LogFile.wrLog(@"[warr_173]: sp.xml is not found.", true);
                return ERROR_INVALID_OPERATION; ;
            }

            try
            {
                doc.Load(spXml2);

                //Breathing 0
                XmlNodeList nl = doc.SelectNodes("html/IT8297/Breathing/sp");

                i = 0;
                // The row index i advances only on a fully parsed node, so a bad node is skipped
                // and the next good one takes its row. Fewer than 10 nodes leave the remaining
                // rows unchanged. More than 10 nodes, or a node missing an attribute, throws; the
                // catch below then returns an error with the tables partly updated and
                // bSpXmlLoaded2 left false.
                foreach (XmlNode node in nl)
                {
                    int _V_0 = 0, _V_1 = 0, _V_2 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;
                    string s_V1 = node.Attributes["wtBase1"].Value;
                    string s_V2 = node.Attributes["wtBase2"].Value;
                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);
                    bool b_r1 = Int32.TryParse(s_V1, out _V_1);
                    bool b_r2 = Int32.TryParse(s_V2, out _V_2);

                    if (b_r0 && b_r1 && b_r2)
                    {
                        PluseTiming[i, 0] = _V_0;
                        PluseTiming[i, 1] = _V_1;
                        PluseTiming[i, 2] = _V_2;
                        i++;
                    }
                }


                //Flash 1
                nl = doc.SelectNodes("html/IT8297/Flash/sp");

                // Same row rule as above, for the Flash section.
                i = 0;
                foreach (XmlNode node in nl)
                {
                    int _V_0 = 0, _V_1 = 0, _V_2 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;
                    string s_V1 = node.Attributes["wtBase1"].Value;
                    string s_V2 = node.Attributes["wtBase2"].Value;
                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);
                    bool b_r1 = Int32.TryParse(s_V1, out _V_1);
                    bool b_r2 = Int32.TryParse(s_V2, out _V_2);

                    if (b_r0 && b_r1 && b_r2)
                    {
                        FlashTiming[i, 0] = _V_0;
                        FlashTiming[i, 1] = _V_1;
                        FlashTiming[i, 2] = _V_2;
                        i++;
                    }
                }

                //DFlash (3)
                nl = doc.SelectNodes("html/IT8297/DFlash/sp");

                // Same row rule, for the DFlash section.
                i = 0;
                foreach (XmlNode node in nl)
                {
                    Int32 _V_0 = 0, _V_1 = 0, _V_2 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;
                    string s_V1 = node.Attributes["wtBase1"].Value;
                    string s_V2 = node.Attributes["wtBase2"].Value;
                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);
                    bool b_r1 = Int32.TryParse(s_V1, out _V_1);
                    bool b_r2 = Int32.TryParse(s_V2, out _V_2);

                    if (b_r0 && b_r1 && b_r2)
                    {
                        DFlashTiming[i, 0] = _V_0;
                        DFlashTiming[i, 1] = _V_1;
                        DFlashTiming[i, 2] = _V_2;
                        i++;
                    }
                }

                //ColorCycle 2
                nl = doc.SelectNodes("html/IT8297/Cycle/sp");
                // Cycle rows carry only two attributes, matching CycleTiming's two columns.
                i = 0;
                foreach (XmlNode node in nl)
                {
                    Int32 _V_0 = 0, _V_1 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;
                    string s_V1 = node.Attributes["wtBase1"].Value;
                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);
                    bool b_r1 = Int32.TryParse(s_V1, out _V_1);

                    if (b_r0 && b_r1)
                    {
                        CycleTiming[i, 0] = _V_0;
                        CycleTiming[i, 1] = _V_1;
                        i++;
                    }
                }

                //Wave 6
                nl = doc.SelectNodes("html/IT8297/Wave/sp");

                // Sections from here on have one attribute per node, filling the one-dimensional
                // tables with the same skip-and-advance rule.
                i = 0;
                foreach (XmlNode node in nl)
                {
                    Int32 _V_0 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;
                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);
                    if (b_r0)
                    {
                        WaveTiming[i] = _V_0;
                        i++;
                    }
                }
                //StarSlide 7
                nl = doc.SelectNodes("html/IT8297/StarSlide/sp");

                i = 0;
                foreach (XmlNode node in nl)
                {
                    Int32 _V_0 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;

                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);

                    if (b_r0)
                    {
                        StarSlideTiming[i] = _V_0;
                        i++;
                    }
                }
                //Meteor 8
                nl = doc.SelectNodes("html/IT8297/Meteor/sp");

                i = 0;
                foreach (XmlNode node in nl)
                {
                    Int32 _V_0 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;

                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);

                    if (b_r0)
                    {
                        MeteorTiming[i] = _V_0;
                        i++;
                    }
                }
                //Shake 9
                nl = doc.SelectNodes("html/IT8297/Shaking/sp");

                i = 0;
                foreach (XmlNode node in nl)
                {
                    Int32 _V_0 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;

                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);

                    if (b_r0)
                    {
                        ShakingTiming[i] = _V_0;
                        i++;
                    }
                }
                //Explode 10
                nl = doc.SelectNodes("html/IT8297/Explode/sp");

                i = 0;
                foreach (XmlNode node in nl)
                {
                    Int32 _V_0 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;

                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);

                    if (b_r0)
                    {
                        ExplodeTiming[i] = _V_0;
                        i++;
                    }
                }

                //Recover 11
                nl = doc.SelectNodes("html/IT8297/Recover/sp");

                i = 0;
                foreach (XmlNode node in nl)
                {
                    Int32 _V_0 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;

                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);

                    if (b_r0)
                    {
                        RecoverTiming[i] = _V_0;
                        i++;
                    }
                }
                //DoubleMeteor 12
                nl = doc.SelectNodes("html/IT8297/DoubleMeteor/sp");

                i = 0;
                foreach (XmlNode node in nl)
                {
                    Int32 _V_0 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;

                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);

                    if (b_r0)
                    {
                        DoubleMeteorTiming[i] = _V_0;
                        i++;
                    }
                }

                //ColorStack 13 or 102
                nl = doc.SelectNodes("html/IT8297/ColorStack/sp");

                i = 0;
                foreach (XmlNode node in nl)
                {
                    Int32 _V_0 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;

                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);

                    if (b_r0)
                    {
                        ColorStackTiming[i] = _V_0;
                        i++;
                    }
                }

                //ColorRain 15 or 19
                nl = doc.SelectNodes("html/IT8297/ColorRain/sp");

                i = 0;
                foreach (XmlNode node in nl)
                {
                    Int32 _V_0 = 0;
                    string s_V0 = node.Attributes["wtBase0"].Value;

                    bool b_r0 = Int32.TryParse(s_V0, out _V_0);

                    if (b_r0)
                    {
                        ColorRainTiming[i] = _V_0;
                        i++;
                    }
                }

                // Reached only if no section threw.
                bSpXmlLoaded2 = true;
            }
            catch (Exception ex)
            {
                // Any parse or index failure lands here. Tables written before the failure keep
                // their new values.
                LogFile.wrLog("[ex527]: LoadSpeedVal(), " + ex.Message, true);
                _return = ERROR_INVALID_OPERATION;
            }
            return _return;
        }

        //==LTP_Function==
        public uint TurnOffLed(int iDivis = -1, bool bApplyNow = true)
        {
            uint _return = 0;

            if (uConnected == ERROR_INVALID_OPERATION)
            { return uConnected; }

            // Static black with speed and brightness left unchanged. Outside advanced mode
            // SetParameter writes all 16 zones whatever iDivis is; iDivis narrows the write only
            // after AdvancedSetMode. A value of 8-15 must map through getStrip, or the call fails.
            _return = SetParameter(LMode_8297.Static, 0x0000, -1, -1, iDivis, bApplyNow);
            return _return;
        }

        public uint TurnOffAll()
        {
            uint _return = 0;

            if (uConnected == ERROR_INVALID_OPERATION)
            { return uConnected; }

            // Goes through SetLedEffect, so it also stops digital effects, leaves advanced mode
            // and applies to all zones at brightness index 9.
            _return = SetLedEffect(LMode_8297.Static, 0x0000, -1, 9, true);
            return _return;
        }

        public uint SetLedEffect(LMode_8297 mode, int iColor, int speed_Lv = -1, int Brightness_Lv = -1, bool bApplyNow = false)
        {
            uint _return = 0;

            if (uConnected == ERROR_INVALID_OPERATION)
            { return ERROR_INVALID_OPERATION; }

            // The order matters: leave advanced mode, stop the software strip effects and turn off
            // DRGB control before the hardware mode is written, so no strip effect keeps drawing
            // over it.
            lock (lockObj3)
            {
                bInAdvMode = false;
                StopDLED();
                Enable_DLedStripCtrl(0);

                // Clearing starts at zone 1. SetParameter then writes all 16 zones anyway.
                if (bClearParam)
                { ClearIT8297Parameter(1);  bClearParam = false; }

                // With bApplyNow false (the default), nothing shows until the caller calls Apply.
                _return = SetParameter(mode, iColor, speed_Lv, Brightness_Lv, -1, bApplyNow);
            }
            return _return;
        }

        public uint SetBrightness(int _Lv)
        {
            uint _return = 0;

            if (uConnected == ERROR_INVALID_OPERATION)
            { return ERROR_INVALID_OPERATION; }

            // Out-of-range levels are rejected here rather than clamped as in SetParameter.
            if (_Lv < 0  || _Lv > 9)
            {  return ERROR_INVALID_OPERATION;  }

            // Writes the whole current struct to all zones, then applies all. The code returned is
            // Apply's, which replaces write_to_mcu's.
            setting_data.MaxBrightness = LedBrightness[_Lv];
            _return = write_to_mcu();
            _return = Apply(-1);

            return _return;
        }

        public uint SetSpeed(int _Lv)
        {
            uint _return = 0;

            if (uConnected == ERROR_INVALID_OPERATION)
            { return ERROR_INVALID_OPERATION; }

            // An invalid level keeps the previous speed.
            sp_level = Valid_Speed(_Lv);

            LMode_8297 _mode = (LMode_8297)setting_data.Mode_Sel;
            // Only Pulse is re-timed here. Any other mode returns an error without writing, but
            // sp_level has already changed, so the next SetParameter call uses the new level.
            if (_mode == LMode_8297.Pulse)
            {
                setting_data.wTime_base0 = (ushort)PluseTiming[sp_level, 0];
                setting_data.wTime_base1 = (ushort)PluseTiming[sp_level, 1];
                setting_data.wTime_base2 = (ushort)PluseTiming[sp_level, 2];
            }
            else { return ERROR_INVALID_OPERATION; }

            _return = write_to_mcu();
            _return = Apply(-1);

            return _return;
        }

        public uint Beat_Enable(bool bEnable)
        {
            uint _return = 0;
            if (uConnected == ERROR_INVALID_OPERATION)
            { return ERROR_INVALID_OPERATION; }

            // Byte 2 carries the enable flag for the IT8297_XTM command. The write must return 1
            // to count as success.
            Array.Clear(setting_buf, 0, setting_buf.Length);
            setting_buf[0] = m_reportId;
            setting_buf[1] = (byte)Command.IT8297_XTM;
            if (bEnable) { setting_buf[2] = 1; }
            else { setting_buf[2] = 0; }

            int val = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, setting_buf, (byte)uFeatureLength); //ACPI
            if (val != 1)
            {
                _return = ERROR_INVALID_OPERATION;
            }
            return _return;
        }

        public uint Apply(int iApplyBit)
        {
            Int32 _return = 0;
            byte[] _data = new byte[64];

            if (uConnected == ERROR_INVALID_OPERATION)
            { return ERROR_INVALID_OPERATION; }

            // Bytes 2-3 carry a 16-bit zone mask, low byte first. -1 becomes 0xFFFF (all zones).
            // For example, 0xF00 gives byte 2 = 0x00 and byte 3 = 0x0F, selecting zones 8-11.
            _data[0] = m_reportId;
            _data[1] = (byte)Command.Apply;
            if(iApplyBit == -1)
            { iApplyBit = 0xFFFF;   }
            _data[2] = (byte)(iApplyBit & 0xFF);
            _data[3] = (byte)(iApplyBit >> 8);

            _return = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, _data, (byte)uFeatureLength);   //send start cmd

            // In advanced mode the digital strips are started after the Apply report, whatever
            // that write returned. For example, d_start_bit 0x21 enables DRGB control with 0x21,
            // then starts digit_strip0 with 1 and digit_strip1 with 2.
            if (bInAdvMode)
            {
                if (d_start_bit != 0)
                {
                    Enable_DLedStripCtrl(d_start_bit);
                    byte s0 = (byte)(d_start_bit & 0xF);
                    byte s1 = (byte)((d_start_bit >> 4) & 0xF);

                    if (s0 > 0x0) { digit_strip0.StartLEDeffect(s0); }
                    if (s1 > 0x0) { digit_strip1.StartLEDeffect(s1); }
                }
            }
            // Only a zero result from the Apply write is treated as failure.
            if (_return == 0)
            {
                return ERROR_INVALID_OPERATION;
            }
            return 0;
        }

        //==LT_Calibrate==
        public void InitRandom()
        {
            // Turns every zone off with static black so a calibration run starts dark.
            TurnOffLed();
        }

        public uint Run_Random(int iDivs, Color _c)
        {
            uint _return = 0;
            // A local struct is used, so setting_data and the shared settings are left as they
            // were.
            DataFormat_8297 d = new DataFormat_8297();
            int size = Marshal.SizeOf(typeof(DataFormat_8297));
            byte[] rawData = new byte[size];
            IntPtr p = Marshal.AllocHGlobal(size);

            // Only divisions 0-9 are accepted, although the loop below writes all 16 zones. The
            // unmanaged buffer is freed on this early return too.
            if (uConnected == ERROR_INVALID_OPERATION || iDivs < 0 || iDivs > 9)
            {
                Marshal.FreeHGlobal(p);
                return ERROR_INVALID_OPERATION;
            }

            // Stops the software strip effects so they cannot repaint the zone being tested.
            StopDLED();
            Enable_DLedStripCtrl(0);

            // Writes a static full-brightness frame to each zone with a one-hot Zone_Sel0 (2^i),
            // lighting only zone iDivs. For example, iDivs 3 gives Zone_Sel0 8 and command 0x23.
            // The write results are not checked.
            for (int i = 0; i < commandOrder.Length; i++)
            {
                d.Zone_Sel0 = (uint)Math.Pow(2, i);
                d.Mode_Sel = (byte)LMode_8297.Static;// 1;
                d.MaxBrightness = 100;

                if (i == iDivs)
                {
                    // ToArgb keeps the alpha byte in dwColor0, whereas SetParameter masks colours
                    // to 24 bits.
                    d.dwColor0 = (uint)_c.ToArgb();
                }
                else
                {
                    d.dwColor0 = 0x00000000;
                }

                Marshal.StructureToPtr(d, p, true);
                Marshal.Copy(p, rawData, 0, size);

                Array.Clear(setting_buf, 0, setting_buf.Length);
                setting_buf[0] = m_reportId;
                setting_buf[1] = commandOrder[i];
                Array.Copy(rawData, 0, setting_buf, 2, rawData.Length);
                InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, setting_buf, (byte)uFeatureLength); //ACPI
            }

            // The lit zone is shown for about 100 ms and then written back to black and applied
            // again.
            Apply(-1);
            Thread.Sleep(100);

            //turn off      
            d.Zone_Sel0 = (uint)Math.Pow(2, iDivs);
            d.dwColor0 = 0x00000000;
            Marshal.StructureToPtr(d, p, true);
            Marshal.Copy(p, rawData, 0, size);

            Array.Clear(setting_buf, 0, setting_buf.Length);
            setting_buf[0] = m_reportId;
            setting_buf[1] = commandOrder[iDivs];
            Array.Copy(rawData, 0, setting_buf, 2, rawData.Length);
            InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, setting_buf, (byte)uFeatureLength); //ACPI

            Apply(-1);
            Marshal.FreeHGlobal(p);
            return _return;
        }

        public bool Enable_DLedStripCtrl(int CtrlBit)
        {
            int _return = 0;
            byte[] _data = new byte[64];

            // The first call always sends and stores the value. A -1 on that first call is stored
            // as 0xFF.
            if (bFirstRun)
            {
                bFirstRun = false;
                strip_ctrl_bit = (byte)CtrlBit;
            }
            else
            {
                // Later calls skip the write when the value matches. -1 resends the stored value
                // without changing it.
                if (strip_ctrl_bit == ((byte)CtrlBit)) { return true; }
                if (CtrlBit != -1)
                { strip_ctrl_bit = (byte)CtrlBit; }
            }

            _data[0] = m_reportId;
            _data[1] = (byte)Command.DRGB_Ctrl;
            _data[2] = strip_ctrl_bit;
            _return = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, _data, (byte)uFeatureLength);   //send start cmd

            // Success means the write returned exactly 1.
            if (_return != 1)
            {
                return false;
            }
            else {  return true; }
        }

        public void ClearDLedStartFlag()
        {
            // With no bits set, the next Apply in advanced mode starts no digital-strip effect.
            d_start_bit = 0x0;
        }

        public uint AdvancedSetMode(int iDivision, LMode_8297 mode, List<Color_Sceenes_class> lstCSData)
        {
            uint _return = 0;

            if (uConnected == ERROR_INVALID_OPERATION)
            { return ERROR_INVALID_OPERATION; }

            //speed
            object valSpeedx = new object();

            // A missing registry value or key leaves 0 here, so the tables are not reloaded.
            GetRegVal("TestSpeed", ref valSpeedx);
            int _val = 0;

            try
            {
                // A value that cannot convert is logged and treated as 0.
                _val = Convert.ToInt32(valSpeedx);
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex625]: AdvancedSetMode(), " + ex.Message, true);
            }

            // A non-zero registry value makes every call re-read sp.xml before the mode is set.
            if (_val != 0)
            {
                LoadSpeedValFromXml();
            }

            // bClearParam makes the next SetLedEffect clear zones 1-15. bInAdvMode limits the
            // following write to iDivision.
            StopDLED();
            bClearParam = true;
            bInAdvMode = true;
            // Only the first entry of lstCSData is used, and an empty list throws here. Apply is
            // not sent, so the caller must call Apply.
            _return = SetParameter(mode, (int)lstCSData[0].Color, lstCSData[0].Speed, lstCSData[0].Bri, iDivision, false);

            return _return;
        }

        public uint SaveSetting()
        {
            byte[] _data = new byte[64];
            if (uConnected == ERROR_INVALID_OPERATION)
            { return ERROR_INVALID_OPERATION; }

            // The SaveSetting command carries no payload.
            _data[0] = m_reportId;
            _data[1] = (byte)Command.SaveSetting;
            int _r = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, _data, (byte)uFeatureLength); //ACPI
            if (_r != 1)
            {
                return ERROR_INVALID_OPERATION;
            }

            return ERROR_SUCCESS;
        }

        public void ClearIT8297Parameter(int ifrom)
        {
            byte[] _data = new byte[64];
            int i = ifrom;

            Array.Clear(_data, 0, _data.Length);
            _data[0] = m_reportId;

            // Sends an all-zero payload to zones ifrom through 15. If ifrom is 16 or more nothing
            // is sent; a negative ifrom throws. Write results are ignored.
            for(; i < 16; i++)
            {
                _data[1] = commandOrder[i];
                InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, _data, (byte)uFeatureLength); //ACPI
            }            
        }

        //==Calibration Tool==
        public void SetCalibrationDivis(int _divis)
        {
            // Stops running strip effects before switching the calibration target.
            StopDLED();
            fb_calibr_divis = _divis;
            switch (_divis)
            {
                // Clears strip 0's start bits (low nibble) for this group, or strip 1's (high
                // nibble) for the next, so a later Apply does not restart that strip's effect.
                case (int)zone_sel.sel_div8:
                    d_start_bit &= 0xF0;
                    break;
                case (int)zone_sel.sel_div12:
                    d_start_bit &= 0x0F;
                    break;
            }            
        }

        public uint SetStripPinDefine(int iFunc)
        {
            byte[] _data = new byte[64];
            byte[] _cal = new byte[] { (byte)DStrip_Function.R, (byte)DStrip_Function.G, (byte)DStrip_Function.B, 0 };
            
            _data[0] = m_reportId;
            _data[1] = (byte)Command.StripColorDefine;

            // iFunc 0 resets the current group's 4-byte slot to the R, G, B, 0 order in both
            // arrays. For example, fb_calibr_divis 0x0C resets bytes 4-7. Any other iFunc sends
            // cal_strip as edited by GetCalibrationValue.
            if (iFunc == 0)
            {
                int _copy_j;
                switch (fb_calibr_divis)
                {
                    case 0x8:
                        _copy_j = 0;
                        break;
                    case 0x0C:
                        _copy_j = 4;
                        break;
                    case 0x0:
                        _copy_j = 8;
                        break;
                    default:
                        return ERROR_INVALID_OPERATION;
                }
                Array.Copy(_cal, 0, cal_strip, _copy_j, _cal.Length);
                Array.Copy(_cal, 0, cal_strip_default, _copy_j, _cal.Length);
            }

            // Copying the edited map into the defaults makes it the base that later
            // GetCalibrationValue steps read from.
            Array.Copy(cal_strip, cal_strip_default, cal_strip.Length);

            // All 12 bytes go out at offset 2. UpdateCorrectionValue runs even when the write
            // fails.
            Array.Copy(cal_strip, 0, _data, 2, cal_strip.Length);
            int _r = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, _data, (byte)uFeatureLength); //ACPI
            UpdateCorrectionValue();

            if (_r != 1)
            {
                return ERROR_INVALID_OPERATION;
            }

            return ERROR_SUCCESS;
        }

        public int CalibrateShowColor(int iColor)
        {
            int _return = 0;

            // Lights the zones of the current group in static colour at brightness index 9, then
            // applies only their mask: group 0x0 uses zones 0-7 and mask 0xFF, 0x8 uses 8-11 and
            // 0xF00, 0x0C uses 12-15 and 0xF000. Any other group does nothing, and 0 is always
            // returned.
            switch (fb_calibr_divis)
            {
                case 0x0:
                    for (int i = 0; i < 8; i++)
                    {
                        SetParameter(LMode_8297.Static, iColor, -1, 9, i, false);
                    }
                    Apply(0xFF);
                    break;
                case 0x8:
                    for (int i = 8; i < 12; i++)
                    {
                        SetParameter(LMode_8297.Static, iColor, -1, 9, i, false);
                    }
                    Apply(0xF00);
                    break;
                case 0x0C:
                    for (int i = 12; i < 16; i++)
                    {
                        SetParameter(LMode_8297.Static, iColor, -1, 9, i);
                    }
                    Apply(0xF000);
                    break;
            }

            return _return;
        }

        public uint GetCalibrationValue(int iStep, int color_see)
        {
            uint _return = 0;
            int r = 0, r0 = 0, g0 = 0, b0 = 0;
            // Sets the base index of the group's slot (0x0 → 8, 0x8 → 0, 0x0C → 4). r is the base,
            // g0 is base+1, and b0 ends as base+2.
            switch (fb_calibr_divis)
            {
                case 0x0:
                    r0 = b0 = r = 0x8;
                    g0 = r0 + 1;
                    b0 = r0 + 2;
                    break;
                case 0x8:
                    r0 = b0 = r = 0x0;
                    g0 = r0 + 1;
                    b0 = r0 + 2;
                    break;
                case 0x0C:
                    r0 = b0 = r = 0x4;
                    g0 = r0 + 1;
                    b0 = r0 + 2;
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            // The step picks the source byte in the defaults (1 → base+2, 2 → base+1, 3 → base).
            // color_see picks the destination in cal_strip (1 → base+2, 2 → base+1, 3 → base). For
            // example, group 0x8, step 1, see 3 sets cal_strip[0] = cal_strip_default[2]. An
            // unlisted color_see changes nothing and still returns 0. Nothing is sent until
            // SetStripPinDefine.
            switch (iStep)
            {
                case 1:
                    switch (color_see)
                    {
                        case 2:     //see G
                            cal_strip[g0] = cal_strip_default[b0]; break;
                        case 3:     //see B
                            cal_strip[r] = cal_strip_default[b0]; break;
                    }
                    break;
                case 2:
                    switch (color_see)
                    {
                        case 1:     //see R
                            cal_strip[b0] = cal_strip_default[g0]; break;
                        case 3:     //see B
                            cal_strip[r] = cal_strip_default[g0]; break;
                    }
                    break;
                case 3:
                    switch (color_see)
                    {
                        case 1:     //see R
                            cal_strip[b0] = cal_strip_default[r]; break;
                        case 2:     //see G
                            cal_strip[g0] = cal_strip_default[r]; break;
                    }
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            return _return;
        }

        //==private==
        private uint GetRegVal(string ValName, ref object obj)
        {
            uint _return = ERROR_SUCCESS;
            Microsoft.Win32.RegistryKey key;
            key = Microsoft.Win32.Registry.LocalMachine;
            string _path = @"SOFTWARE\NORRANO\AppCenter\ApInfo\RGBFusion";
            try
            {
                // The key is opened writable so IsFirstRun can be reset. Failure to open throws
                // and is caught below, returning 0 in obj.
                key = key.OpenSubKey(_path, true);
                if (key != null)
                {
                    // A missing value yields the default 0.
                    obj = key.GetValue(ValName, 0);

                    // Reading IsFirstRun as 1 also writes it back as 0, so only the first read
                    // after it is set sees 1. A non-int value throws and is caught.
                    if (ValName == "IsFirstRun")
                    {
                        if ((int)obj == 1)
                        {
                            key.SetValue("IsFirstRun", 0x00);
                        }
                    }
                }
                else
                {
                    obj = 0;
                    _return = ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception ex)
            {
                obj = 0;
                _return = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex339]: GetRegVal(), " + ex.Message, true);
            }
            finally
            {
                // Closes whichever key the variable holds at this point.
                if (key != null)
                {
                    key.Close();
                }
            }
            return _return;
        }

        private bool GetMcuInfo()
        {
            bool bRet = false;
            Int32 ir = 0;
            byte[] buffer_tempData = new byte[64];
            if (uConnected == ERROR_INVALID_OPERATION)
            { return bRet; }

            Array.Clear(buffer_tempData, 0, buffer_tempData.Length);
            // The request carries the report id and the GetMcuInfo command. The reply is read back
            // into the same 64-byte buffer.
            buffer_tempData[0] = m_reportId;
            buffer_tempData[1] = (byte)Command.GetMcuInfo;

            ir = InvkGHidApi.ReadDataFromDevice(m_vid, m_pid, (byte)devHandle, buffer_tempData, 64);
            // True only means the read returned data. Parse failures are logged inside
            // ByteArray_To_IT8297_Info.
            if (ir > 0) 
            {
                ByteArray_To_IT8297_Info(buffer_tempData);
                GetFwVersion();
                bRet = true;
            }

            return bRet;
        }

        private uint GetLedCount(uint iVal)
        {  
            // Maps a 4-bit size code to an LED count: 0 → 32, 1 → 64, 2 → 256, 3 → 512, 4 → 1024,
            // anything else → 0.
            uint _return = iVal;
            switch (_return)
            { 
                case 0: return 32;
                case 1: return 64;
                case 2: return 256;
                case 3: return 512;
                case 4: return 1024;
            }
            return 0;
        }

        private uint GetStripLedCount(uint uVal, int iStrip)
        {
            uint uRet = 0;
            // Strip 0's code sits in the low nibble and strip 1's in the high nibble. For example,
            // 0x21 gives strip 0 code 1 (64 LEDs) and strip 1 code 2 (256 LEDs).
            switch (iStrip)
            {
                case (int)LED_Strip.Strip_0:
                    uRet = GetLedCount((uVal & 0xF));
                    break;

                case (int)LED_Strip.Strip_1:
                    uRet = GetLedCount(((uVal >> 4) & 0xF));
                    break;

                default: return 0;
            }

            return uRet;
        }

        private void FillCalValue(uint uVal, int start_idx)
        {
            // Stores the value little-endian in a 4-byte slot. For example, 0x00010203 becomes 03,
            // 02, 01, 00. Byte 0 therefore holds the B component, byte 1 G and byte 2 R, matching
            // the shifts in ByteArray_To_IT8297_Info.
            for (int i = 0; i < 4; i++)
            {
                int shift = i * 8;
                byte _v = (byte)(uVal >> shift);
                cal_strip_default[start_idx + i] = _v;
            }
        }

        public void UpdateCorrectionValue()
        {
            int _index = -1;

            // Copies the current group's slot into the matching strip calibration in B, G, R byte
            // order. Group 0x0 (the RGB slot) has no case and changes nothing.
            switch (fb_calibr_divis)
            {
                case (int)zone_sel.sel_div8:
                    _index = 0;
                    Cal_For_DStrip0.B = cal_strip[_index];
                    Cal_For_DStrip0.G = cal_strip[_index + 1];
                    Cal_For_DStrip0.R = cal_strip[_index + 2];
                    break;
                case (int)zone_sel.sel_div12:
                    _index = 4;
                    Cal_For_DStrip1.B = cal_strip[_index];
                    Cal_For_DStrip1.G = cal_strip[_index + 1];
                    Cal_For_DStrip1.R = cal_strip[_index + 2];
                    break;
            }
        }

        private void ByteArray_To_IT8297_Info(byte[] ary)
        {
            // The buffer is pinned so PtrToStructure can read the struct from its address. The
            // handle is freed in finally even when parsing throws.
            GCHandle pinnedPacket = GCHandle.Alloc(ary, GCHandleType.Pinned);
            try
            {
                it8297_info = (LEDBox_IT8297_Info)Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(),
                                                                   typeof(LEDBox_IT8297_Info));

                // Both strip counts are set to 20 here, whatever the device reports.
                STRIP0_MAX_LED_COUNT = STRIP1_MAX_LED_COUNT = 20;

                FillCalValue(it8297_info.CalStrip0, 0);
                FillCalValue(it8297_info.CalStrip1, 4);
                FillCalValue(it8297_info.RGBCali, 8);
                // The working map starts as a copy of the device's calibration bytes.
                Array.Copy(cal_strip_default, cal_strip, cal_strip.Length);

                // Strip 1 first takes strip 0's bytes, then the lines below replace them with
                // CalStrip1. The net result is that each strip gets its own calibration.
                Cal_For_DStrip0.R = Cal_For_DStrip1.R = (byte)((it8297_info.CalStrip0 >> 16) & 0xFF);
                Cal_For_DStrip0.G = Cal_For_DStrip1.G = (byte)((it8297_info.CalStrip0 >> 8) & 0xFF);
                Cal_For_DStrip0.B = Cal_For_DStrip1.B = (byte)(it8297_info.CalStrip0);

                Cal_For_DStrip1.R = (byte)((it8297_info.CalStrip1 >> 16) & 0xFF);
                Cal_For_DStrip1.G = (byte)((it8297_info.CalStrip1 >> 8) & 0xFF);
                Cal_For_DStrip1.B = (byte)(it8297_info.CalStrip1);

                Cal_For_RGBStrip.R = (byte)((it8297_info.RGBCali >> 16) & 0xFF);
                Cal_For_RGBStrip.G = (byte)((it8297_info.RGBCali >> 8) & 0xFF);
                Cal_For_RGBStrip.B = (byte)(it8297_info.RGBCali);
            }
            catch (Exception e)
            {
                LogFile.wrLog("[ex257]: Conver to IT8297_Info fail, " + e.Message, true);
            }
            finally
            {
                pinnedPacket.Free();
            }
        }

        private bool GetFwVersion()
        {
            bool _return = true;
            if (uConnected == ERROR_INVALID_OPERATION)
            { return false; }

            try
            {
                // Reverses the field's byte order. For a 4-byte value, FW_Ver 0x01020304 gives
                // uFwVer 0x04030201.
                byte[] arr = BitConverter.GetBytes(it8297_info.FW_Ver);
                Array.Reverse(arr);
                uFwVer = BitConverter.ToUInt32(arr, 0);
            }
            catch(Exception ex)
            {
                LogFile.wrLog("[ex624]: GetFwVersion() fail, " + ex.Message, true);
                _return = false;
            }            
            return _return;
        }

        private uint write_to_mcu(int iDivis = -1)
        {
            uint _return = 0;
            int r = 0;

            if (uConnected == ERROR_INVALID_OPERATION)
            { return ERROR_INVALID_OPERATION; }
            try
            {
                int size = Marshal.SizeOf(typeof(DataFormat_8297));
                byte[] rawData = new byte[size];
                IntPtr p = Marshal.AllocHGlobal(size);

                // The struct is marshalled to bytes and copied in at byte 2. The unmanaged block
                // is freed right after the copy.
                Marshal.StructureToPtr(setting_data, p, true);
                Marshal.Copy(p, rawData, 0, size);
                Marshal.FreeHGlobal(p);

                Array.Clear(setting_buf, 0, setting_buf.Length);
                setting_buf[0] = m_reportId;
                Array.Copy(rawData, 0, setting_buf, 2, rawData.Length);

                if (iDivis == -1)
                {
                    // Each zone gets its own command and a one-hot zone bit written over bytes
                    // 2-3, the start of the struct copy. For example, i = 10 gives command 0x42,
                    // byte 2 = 0 and byte 3 = 0x04. For zones 0-7, byte 3 keeps the struct's
                    // value.
                    for (int i = 0; i < 16; i++)
                    {
                        setting_buf[1] = commandOrder[i];
                        if (i < 8) { setting_buf[2] = (byte)(1 << i); }
                        else
                        {
                            setting_buf[2] = 0x00;
                            setting_buf[3] = (byte)(1 << (i - 8));
                        }
                        r = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, setting_buf, (byte)uFeatureLength); //ACPI
                    }
                }
                else
                {
                    // Single-zone write. An index above 15 throws, and the catch reports an error.
                    setting_buf[1] = commandOrder[iDivis];
                    if (iDivis < 8) { setting_buf[2] = (byte)(1 << iDivis); }
                    else
                    {
                        setting_buf[2] = 0x00;
                        setting_buf[3] = (byte)(1 << (iDivis - 8));
                    }
                    r = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, setting_buf, (byte)uFeatureLength); //ACPI
                }

                // r holds only the last write's result, which decides the return code.
                if (r != 1) { _return = ERROR_INVALID_OPERATION; }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex958]: write_to_mcu(), " + ex.Message, true);
                _return = ERROR_INVALID_OPERATION;
            }
            return _return;
        }

        private int IsValid_Brightness(int bri)
        {
            // Out-of-range brightness falls back to index 6 rather than to the previous level. For
            // example, 12 gives LedBrightness[6] = 70.
            if (bri < 0 || bri > 9)
            { return 6; }

            return bri;
        }

        private int Valid_Speed(int _sp)
        {
            // Out-of-range speed falls back to the current sp_level.
            if (_sp >= 0 && _sp < 10)
            {
                return _sp;
            }
            else
            {
                return sp_level;
            }
        }      

        private SeletStrip getStrip(int iDiv)
        {
            // Divisions 8-11 and 12-15 map to the same four strip positions. Any other value is
            // dont_care.
            switch (iDiv)
            {
                case 8:  //div8
                case 12:     //div12
                    return SeletStrip.strip0;

                case 9:  //div8
                case 13:     //div12
                    return SeletStrip.strip1;

                case 10:  //div8
                case 14:     //div12
                    return SeletStrip.strip2;

                case 11:  //div8
                case 15:     //div12
                    return SeletStrip.strip3;

                default:
                    return SeletStrip.dont_care;
            }
        }

        private uint SetParameter(LMode_8297 mode, int iColor, int speed_Lv, int Brightness_Lv, int Divisions = -1, bool bApplyNow = false)
        {  
            uint _return = 0;
            LEDTime myTime;
            SeletStrip _digi_strip = SeletStrip.dont_care;

            // Zone selectors are cleared. write_to_mcu sets the zone bit per report.
            setting_data.Zone_Sel0 = 0;
            setting_data.Zone_Sel1 = 0;

            // -1 keeps the previous colour. Other values lose the top byte, so 0x80FF0000 becomes
            // 0xFF0000.
            if (iColor != -1) { setting_data.dwColor0 = (uint)(iColor & 0xFFFFFF); }
            if (speed_Lv != -1)
            {
                sp_level = Valid_Speed(speed_Lv);
            }
            if (Brightness_Lv != -1)
            {
                bri_level = IsValid_Brightness(Brightness_Lv);
            }

            // Divisions 8-15 must map to a strip position. Values of 7 or less, including -1, skip
            // this check.
            if (Divisions > 7)
            {
                _digi_strip = getStrip(Divisions);
                if (_digi_strip == SeletStrip.dont_care)
                {
                    return ERROR_INVALID_OPERATION;
                }
            }

            switch (mode)
            {
                case LMode_8297.Static:
                    // Hardware modes set Mode_Sel, timing and brightness in setting_data.
                    // Digital-strip modes further down initialise a DLEDObject instead.
                    setting_data.Mode_Sel = (byte)mode;
                    setting_data.wTime_base0 = 0;
                    setting_data.MaxBrightness = LedBrightness[bri_level];
                    break;
                case LMode_8297.Pulse:
                    setting_data.Mode_Sel = (byte)mode;
                    setting_data.wTime_base0 = (ushort)PluseTiming[sp_level, 0];
                    setting_data.wTime_base1 = (ushort)PluseTiming[sp_level, 1];
                    setting_data.wTime_base2 = (ushort)PluseTiming[sp_level, 2];
                    // Pulse always uses full brightness and ignores bri_level.
                    setting_data.MaxBrightness = 100;
                    setting_data.CtrlVal0 = 0x0;
                    setting_data.CtrlVal1 = 0x1;
                    break;
                case LMode_8297.Flash:
                    setting_data.Mode_Sel = (byte)mode;
                    setting_data.wTime_base0 = (ushort)FlashTiming[sp_level, 0];
                    setting_data.wTime_base1 = (ushort)FlashTiming[sp_level, 1];
                    setting_data.wTime_base2 = (ushort)FlashTiming[sp_level, 2];
                    setting_data.MaxBrightness = LedBrightness[bri_level];
                    setting_data.CtrlVal0 = 0x0;
                    setting_data.CtrlVal1 = 0x1;
                    setting_data.CtrlOem0 = 0x1;
                    break;
                case LMode_8297.DFlash:
                    // DFlash writes Mode_Sel 3 and takes its time bases from FlashTiming rows. It
                    // differs from Flash in CtrlOem0 (2 instead of 1).
                    setting_data.Mode_Sel = (byte)3;
                    setting_data.wTime_base0 = (ushort)FlashTiming[sp_level, 0];
                    setting_data.wTime_base1 = (ushort)FlashTiming[sp_level, 1];
                    setting_data.wTime_base2 = (ushort)FlashTiming[sp_level, 2];
                    setting_data.MaxBrightness = LedBrightness[bri_level];
                    setting_data.CtrlVal0 = 0x0;
                    setting_data.CtrlVal1 = 0x1;
                    setting_data.CtrlOem0 = 0x2;
                    break;
                case LMode_8297.ColorCycle:
                    setting_data.Mode_Sel = (byte)mode;
                    setting_data.wTime_base0 = (ushort)CycleTiming[sp_level, 0];
                    setting_data.wTime_base1 = (ushort)CycleTiming[sp_level, 1];
                    setting_data.MaxBrightness = LedBrightness[bri_level];
                    setting_data.CtrlVal0 = 0x7;
                    break;
                case LMode_8297.Transition:
                    // Transition uses Mode_Sel 1 and a fixed time base of 800, ignoring speed and
                    // brightness.
                    setting_data.Mode_Sel = (byte)0x1;
                    setting_data.wTime_base0 = 800;
                    break;
                case LMode_8297.SWave:
                    myTime = new LEDTime((ushort)WaveTiming[sp_level], 0, 0, 0);
                    // Divisions below sel_div12 go to strip 0's object, the rest to strip 1's.
                    // With Divisions -1 the strip is dont_care, so strip 0 is initialised but
                    // set_digi_start_bit records nothing.
                    if (Divisions < (int)zone_sel.sel_div12)
                    { digit_strip0.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    else { digit_strip1.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    set_digi_start_bit(_digi_strip, Divisions);
                    break;
                case LMode_8297.StarSlide:
                    myTime = new LEDTime((ushort)StarSlideTiming[sp_level], 0, 0, 0);
                    if (Divisions < (int)zone_sel.sel_div12)
                    { digit_strip0.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    else { digit_strip1.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    set_digi_start_bit(_digi_strip, Divisions);
                    break;
                case LMode_8297.SMeteor:
                    myTime = new LEDTime((ushort)MeteorTiming[sp_level], 0, 0, 0);
                    if (Divisions < (int)zone_sel.sel_div12)
                    { digit_strip0.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    else { digit_strip1.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    set_digi_start_bit(_digi_strip, Divisions);
                    break;
                case LMode_8297.Shaking:
                    myTime = new LEDTime((ushort)ShakingTiming[sp_level], 0, 0, 0);
                    if (Divisions < (int)zone_sel.sel_div12)
                    { digit_strip0.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    else { digit_strip1.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    set_digi_start_bit(_digi_strip, Divisions);
                    break;
                case LMode_8297.Recover:
                    myTime = new LEDTime((ushort)RecoverTiming[sp_level], 0, 0, 0);
                    if (Divisions < (int)zone_sel.sel_div12)
                    { digit_strip0.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    else { digit_strip1.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    set_digi_start_bit(_digi_strip, Divisions);
                    break;
                case LMode_8297.DoubleMeteor:
                    myTime = new LEDTime((ushort)DoubleMeteorTiming[sp_level], 0, 0, 0);
                    if (Divisions < (int)zone_sel.sel_div12)
                    { digit_strip0.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    else { digit_strip1.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    set_digi_start_bit(_digi_strip, Divisions);
                    break;
                case LMode_8297.ColorStack:
                    myTime = new LEDTime((ushort)ColorStackTiming[sp_level], 0, 0, 0);
                    if (Divisions < (int)zone_sel.sel_div12)
                    { digit_strip0.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    else { digit_strip1.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    set_digi_start_bit(_digi_strip, Divisions);
                    break;
                case LMode_8297.ColorStack_Mono:
                    myTime = new LEDTime((ushort)ColorStackTiming[sp_level], 0, 0, 0);
                    if (Divisions < (int)zone_sel.sel_div12)
                    { digit_strip0.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    else { digit_strip1.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    set_digi_start_bit(_digi_strip, Divisions);
                    break;
                case LMode_8297.ColorRain:
                    myTime = new LEDTime((ushort)ColorRainTiming[sp_level], 0, 0, 0);
                    if (Divisions < (int)zone_sel.sel_div12)
                    { digit_strip0.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    else { digit_strip1.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    set_digi_start_bit(_digi_strip, Divisions);
                    break;
                case LMode_8297.ColorRain_Mono:
                    myTime = new LEDTime((ushort)ColorRainTiming[sp_level], 0, 0, 0);
                    if (Divisions < (int)zone_sel.sel_div12)
                    { digit_strip0.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    else { digit_strip1.InitDLEDeffect(_digi_strip, mode, sp_level, bri_level, iColor, 0, myTime, 0); }
                    set_digi_start_bit(_digi_strip, Divisions);
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            // Outside advanced mode all 16 zones get the struct. In advanced mode only the
            // requested zone is written, or all zones if Divisions is -1, and modes with an enum
            // value of 100 or more skip the hardware write.
            if (!bInAdvMode)
            {
                _return = write_to_mcu(); 
            }
            else
            {
                if ((byte)mode < 100)
                {
                    _return = write_to_mcu(Divisions);
                }
            }
            
            // Applies to all zones, and the returned code becomes Apply's result.
            if (bApplyNow)
            {
                _return = Apply(-1);
            }

            return _return;
        }

        private void set_digi_start_bit(SeletStrip _strip, int iDivs)
        {
            // Division 8+n sets bit n of the low nibble; any other division for that position sets
            // bit n of the high nibble. For example, division 13 maps to strip1 and is not 9, so
            // it ORs in 0x20. Bits accumulate until ClearDLedStartFlag or SetCalibrationDivis
            // clears them.
            switch (_strip)
            {
                case SeletStrip.strip0:
                    if (iDivs == 0x8) {d_start_bit |= 0x1;}
                    else{ d_start_bit |= 0x10;} break;
                case SeletStrip.strip1:
                    if (iDivs == 0x9) { d_start_bit |= 0x2; }
                    else { d_start_bit |= 0x20; }  break;
                case SeletStrip.strip2:
                    if (iDivs == 0xA) { d_start_bit |= 0x4; }
                    else { d_start_bit |= 0x40; }  break;
                case SeletStrip.strip3:
                    if (iDivs == 0xB) { d_start_bit |= 0x8; }
                    else { d_start_bit |= 0x80; }  break;
            }
        }

        private bool SetDLedOutputCount(int sel_strip, int iVal)
        {
            byte[] _data = new byte[64];
            byte _set = (byte)STRIP0_MAX_LED_COUNT;
            UInt32 _v = 0;

            // Uses the same size codes as GetLedCount, except an unknown code counts as 32 here.
            switch (iVal)
            {
                case 1: _v = 64; break;
                case 2: _v = 256; break;
                case 3: _v = 512; break;
                case 4: _v = 1024; break;
                default: _v = 32; break;
            }

            // _set starts from the low byte of STRIP0_MAX_LED_COUNT. Strip 0 replaces its low
            // nibble with iVal; otherwise the high nibble takes iVal << 4. For example, count 20
            // (0x14) with strip 1 and iVal 2 gives 0x24.
            if (sel_strip == 0)
            {
                STRIP0_MAX_LED_COUNT = _v;
                _set &= 0xF0;
                _set |= (byte)iVal;
            }
            else
            {
                STRIP1_MAX_LED_COUNT = _v;
                _set &= 0x0F;
                _set |= (byte)(iVal << 4);
            }

            _data[0] = m_reportId;
            _data[1] = (byte)Command.Set_CountOfLed;
            _data[2] = _set;
            // The new counts are stored before the write, so they stay changed even when it fails.
            int _ret = InvkGHidApi.WriteDataToDevice(m_vid, m_pid, (byte)devHandle, _data, (byte)uFeatureLength);
            if (_ret != 1)
            {
                return false;
            }
            return true;
        }

        private void SetDStripParam(LED_Strip _strip, LMode_8297 _LMode, int iSp)
        {
            // Strips other than 0 and 1 are ignored.
            switch (_strip)
            {
                case LED_Strip.Strip_0:
                    paramStrip0 = new ModeParam(_strip, _LMode, iSp);
                    break;

                case LED_Strip.Strip_1:
                    paramStrip1 = new ModeParam(_strip, _LMode, iSp);
                    break;
            }
        }

        private void StopDLED()
        {
            // Either object may be null when device info was never read. The DRGB control write is
            // skipped when the stored value is already 0.
            if (digit_strip0 != null) { digit_strip0.StopLEDeffect(); }
            if (digit_strip1 != null) { digit_strip1.StopLEDeffect(); }
            Enable_DLedStripCtrl(0);
        }

        private Color UIntToColor(uint _uColor)
        {
            // Splits an ARGB value into bytes. For example, 0xFF102030 gives A 255, R 0x10, G
            // 0x20, B 0x30.
            byte a = (byte)(_uColor >> 24);
            byte r = (byte)(_uColor >> 16);
            byte g = (byte)(_uColor >> 8);
            byte b = (byte)(_uColor >> 0);
            
            return Color.FromArgb(a, r, g, b);
        }
    }
}
