/*
 * Drives the LED lighting of a monitor through an HID controller with vendor 0x48d and product
 * 0x8295, sending 64-byte reports that begin with report id 0xcc. The constructor queries the
 * controller, decodes its info block, reads the firmware version, names the attached display
 * through EnumDisplayDevices to choose a model and LED count, and loads per-speed timing tables
 * from sp.xml. SetLedEffect fills a DataFormat_8297 block and writes it with write_to_mcu for
 * firmware-run effects, or builds software frame lists for digital-strip effects. Apply sends a
 * 0x28 report and, in digital mode, starts two threads. One thread writes the next scene into a
 * shared display buffer at the effect speed, and the other sends that buffer to the strip about
 * every 50 ms; display_buff_token guards the buffer, and ThreadStop, Thread0 and StopFrameThread
 * stop both threads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Xml;
using LedLib2.IT8297;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace LedLib2.LedDevsUseIT8295
{
    /// <summary>
    /// Each instance drives one controller, chosen by the hIdx index given to the constructor.
    /// Public calls return ERROR_SUCCESS (0) or ERROR_INVALID_OPERATION (4317) and do not throw for
    /// device failures.
    /// </summary>
    public class MonitorLED
    {
        /// <summary>
        /// Vendor and product id, passed together with controlTarget to every ReadDataFromDevice
        /// and WriteDataToDevice call in this class.
        /// </summary>
        private ushort m_vid = 0x48d;
        private ushort m_pid = 0x8295;
        private ushort devUp = 0xff89;
        /// <summary>
        /// First byte of every report written or read here: query, effect block, beat, strip
        /// control, apply and LED data packets.
        /// </summary>
        private byte m_reportId = 0xcc;
        /// <summary>
        /// Scratch report buffer shared by Beat_Enable and write_to_mcu. Both clear it before use,
        /// so no earlier content carries over between calls.
        /// </summary>
        private byte[] setting_buf = new byte[64];
        /// <summary>
        /// Current speed row for the Pulse, Flash, DFlash and ColorCycle tables and for
        /// FlashThread. Valid_Speed keeps this value when a caller passes a speed outside 0..5, so
        /// the last good speed stays in effect.
        /// </summary>
        private int sp_level = 5;   //[0~5]:slow ~ fast

        //DLED Control 
        private byte strip_ctrl_bit;    //bit[0]=digital_LED_Strip0[1:enable, 0:disable], bit[1]=digital_LED_Strip1[..same as bit[0]..]
        /// <summary>
        /// Device index from the constructor's hIdx; it selects which matching HID device each read
        /// and write targets.
        /// </summary>
        private byte controlTarget;
        /// <summary>
        /// Report length for every write. The constructor narrows the ushort argument to a byte, so
        /// values above 255 wrap.
        /// </summary>
        private byte FeatureLength;
        /// <summary>
        /// Return code for success; uConnected is set to it when the constructor's query succeeds.
        /// </summary>
        internal const uint ERROR_SUCCESS = 0;
        /// <summary>
        /// Return code for any failure. When uConnected holds it, SetLedEffect, Beat_Enable and
        /// Apply return it at once without touching the device.
        /// </summary>
        internal const uint ERROR_INVALID_OPERATION = 0x10DD;          //4317
        /// <summary>
        /// Set until the first Enable_DLedStripCtrl call, which always sends the strip-control
        /// report and then clears this flag.
        /// </summary>
        private bool bFirstRun = true;

        /// <summary>
        /// Base command byte for effect blocks: write_to_mcu sends GROUP_LED_COUT + division, so
        /// division 0 uses 32 and division 1 uses 33.
        /// </summary>
        internal const int GROUP_LED_COUT = 32;
        internal const int MAX_OUT_LED = 17;
        private const uint COLOR_RED = 0xff0000;
        private const uint COLOR_ORANGE = 0xff8000;
        private const uint COLOR_YELLOW = 0xffff00;
        private const uint COLOR_GREEN = 0x00ff00;
        private const uint COLOR_BLUE = 0x0000ff;
        private const uint COLOR_INDIGO = 0x4b0082;
        private const uint COLOR_PURPLE = 0x9400d3;
        /// <summary>
        /// Folder prefix from the constructor; "sp.xml" is appended to it to locate the speed file.
        /// </summary>
        private string current_path = "";

        /// <summary>
        /// Sized STRIP0_MAX_DATA_BYTES (3 bytes per LED) by Init_DLED_Effect. Access it only
        /// through access_display_buffer, because the show and update threads run at the same time.
        /// </summary>
        private byte[] strip0_display_buff;     //completer LED one frame data

        private string m_ProductString = "";
        /// <summary>
        /// Serializes whole SetLedEffect calls, so two callers cannot interleave writes to
        /// setting_data and the strip state.
        /// </summary>
        private object lockObj3 = new object();
        /// <summary>
        /// Lock for strip0_display_buff, taken by access_display_buffer for each full-buffer read
        /// or write.
        /// </summary>
        private object display_buff_token = new object();
        private int                             DevsCount;
        /// <summary>
        /// Byte length of one strip frame, LED count * 3. For 40 LEDs it is 120, giving times1 = 2
        /// and iLed2 = 6, so Out_LED sends two 57-byte packets and one 6-byte packet.
        /// </summary>
        private int                             STRIP0_MAX_DATA_BYTES;
        /// <summary>
        /// Number of whole scenario groups that fit on the strip, and the leftover LEDs;
        /// Init_DLED_Effect sets both. Example: 40 LEDs and a group of 7 give 5 groups and 5
        /// leftover LEDs.
        /// </summary>
        private int                             out_times;
        private int                             led_remainder;
        private int                             times1;     //STRIP0_MAX_DATA_BYTES/57
        private int                             iLed2;      //STRIP0_MAX_DATA_BYTES%57
        /// <summary>
        /// LED count of one scenario pattern, read from the group_led_count attribute of the chosen
        /// scenario node.
        /// </summary>
        private int                             group_led_count;
        /// <summary>
        /// LED count of the strip, chosen by monitor name in the constructor: 30, 11 or 40 by
        /// default. It sizes every frame buffer and packet split.
        /// </summary>
        private uint                            STRIP0_MAX_LED_COUNT;
        /// <summary>
        /// True while a software-driven digital effect is selected. It makes Apply send apply bit 1
        /// and start the frame threads.
        /// </summary>
        private bool                            bSetDigitalMode_0;
        /// <summary>
        /// Loop condition of both frame threads; Start_DLED_Effect sets it and StopFrameThread
        /// clears it.
        /// </summary>
        private bool                            Thread0;

        private HID_ReportByteLengt[] MyReportLength = new HID_ReportByteLengt[256];
        /// <summary>
        /// Filled from the 64-byte query reply by ByteArray_To_IT8297_Info; the firmware version
        /// and strip calibration are read from it.
        /// </summary>
        private IT8297_Info it8297_info = new IT8297_Info();
        /// <summary>
        /// Effect block that SetLedEffect builds and write_to_mcu marshals into a report. Fields
        /// not set by the chosen mode keep their values from earlier calls.
        /// </summary>
        private DataFormat_8297 setting_data = new DataFormat_8297();

        //for FW control digital LED, use to_datetime()
        //Speed is time base, millisecond
        public static byte[] LedBrightness = new byte[] { 15, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
        /// <summary>
        /// Ten rows of {up, down, pause} milliseconds per speed for Pulse. LoadSpeedValFromXml
        /// overwrites rows from sp.xml; SetLedEffect reads row sp_level, which is 0..5.
        /// </summary>
        public static int[,] PluseTiming = new int[,] { //Beat/Breath/Ping-Pong
		                                    { 1600, 1600, 200}, { 1400, 1400, 200}, { 1200, 1200, 200}, { 1000, 1000, 200}, { 900, 900, 200},
                                            { 800, 800, 200}, { 700, 700, 200}, { 600, 600, 200}, { 500, 500, 200}, { 400, 400, 200}};

        /// <summary>
        /// Flash rows: {on, off, full period} ms. FlashThread sleeps for full period minus on minus
        /// off between bursts, e.g. row 5: 1400 − 200 = 1200 ms.
        /// </summary>
        public static int[,] FlashTiming = new int[,] { //Flash
		                                    { 100, 100, 2400}, { 100, 100, 2200}, { 100, 100, 2000}, { 100, 100, 1800}, { 100, 100, 1600},
                                            { 100, 100, 1400}, { 100, 100, 1200}, { 100, 100, 1000}, { 100, 100, 800}, { 100, 100, 600}};

        /// <summary>
        /// Double-flash rows, in the same layout as FlashTiming but with longer periods.
        /// </summary>
        public static int[,] DFlashTiming = new int[,] { //DFlash
		                                    { 100, 100, 2600}, { 100, 100, 2400}, { 100, 100, 2200}, { 100, 100, 2000}, { 100, 100, 1800},
                                            { 100, 100, 1600}, { 100, 100, 1400}, { 100, 100, 1200}, { 100, 100, 1000}, { 100, 100, 800}};

        /// <summary>
        /// ColorCycle rows of {wTime_base0, wTime_base1} ms, copied into the effect block
        /// unchanged.
        /// </summary>
        public static int[,] CycleTiming = new int[,] { //ColorCycle RGY, Rainbow
		                                    { 2400,  2200}, { 1100, 900 }, { 1000, 800 }, { 900,  700 }, { 800,  600 },
                                            { 700,  500 }, { 600,  400 }, { 500,  300 }, { 400,  200 }, { 300,  100 }};

        /// <summary>
        /// Single-value tables hold the frame step in ms for the digital effects. SetLedEffect
        /// indexes them with the raw speed argument, not sp_level, so the speed must be 0..9 there
        /// or the lookup throws.
        /// </summary>
        public static int[] WaveTiming = new int[] { 300, 250, 205, 165, 130, 100, 75, 55, 40, 30 };  //Wave
        public static int[] StarSlideTiming = new int[] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };       //Star slide
        public static int[] MeteorTiming = new int[] { 150, 130, 110,  90,  70,  50, 35, 20, 15, 10 };       //Meteor
        public static int[] ShakingTiming = new int[] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };       //Shaking
        public static int[] ExplodeTiming = new int[] { 1800, 1600, 1400, 1200, 1000, 800, 700, 600, 500, 400 };   //Explode
        public static int[] RecoverTiming = new int[] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };       //Recover
        public static int[] DoubleMeteorTiming = new int[] { 150, 130, 110, 90, 70, 50, 35, 20, 15, 10 };   //Double meteor
        public static int[] ColorStackTiming = new int[] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };    //Color stack
        public static int[] ColorRainTiming = new int[] { 140, 125, 110, 95, 80, 70, 60, 50, 40, 30 };      //Color rain

        /// <summary>
        /// One full-strip frame per scenario line, built by Init_DLED_Effect and cycled through by
        /// udpate_frame_thread.
        /// </summary>
        private System.Collections.Generic.List<byte[]> lstDLedScene = new System.Collections.Generic.List<byte[]>();
        /// <summary>
        /// Source of the embedded scenario XML resources read by Init_DLED_Effect; it is set only
        /// when the constructor's query succeeds.
        /// </summary>
        private Assembly        _assembly;

        /// <summary>
        /// Seven rainbow colours that scenario characters '0'..'6' refer to; InitRainbowColorData
        /// rebuilds it for the rainbow modes.
        /// </summary>
        private List<myColorObj_Old>    lstRainbow = new List<myColorObj_Old>(7);

        /// <summary>
        /// Produces the SWave pattern; CopyWaveData reads it on every update tick.
        /// </summary>
        private WaveObject      DStrip0_WavObj = new WaveObject();
        private WaveObject      DStrip1_WavObj = new WaveObject(); //no use now

        /// <summary>
        /// Toggles the beat GPIO for the BeatMode flash variants; SetLedEffect aborts it before
        /// applying any new mode.
        /// </summary>
        private Thread          FlashThd;
        /// <summary>
        /// Frame threads started by Start_DLED_Effect and aborted by StopFrameThread.
        /// </summary>
        private Thread          ShowFrameThd;
        private Thread          UpdateFrameThd;

        /// <summary>
        /// Last digital mode given to Set_Digital_LED_Strip for strip 0.
        /// </summary>
        private LMode_8297      CurrentMode_STRIP0;
        private LMode_8297      CurrentMode_STRIP1;

        /// <summary>
        /// Checked by both frame threads after each pass; setting it ends them at the next check,
        /// even without an abort.
        /// </summary>
        private bool            ThreadStop;         //show_frame_thread, udpate_frame_thread
        /// <summary>
        /// Set from the Direction argument of Set_Digital_LED_Strip; when non-zero,
        /// Init_DLED_Effect writes each scenario group in reverse LED order.
        /// </summary>
        private int             iDirection;         //0:from left to right, 1: from right to left

        /// <summary>
        /// Strip, mode and frame step saved by SetDStripParam; Apply hands them to
        /// Start_DLED_Effect.
        /// </summary>
        private ModeParam       paramStrip0;

        /// <summary>
        /// When set, scenario characters '0'..'6' use the foreground colour instead of lstRainbow
        /// entries.
        /// </summary>
        private bool            bColorToMonoc;      //for Rainbow color cycle, Colorstack, ColorRain => make to Mono.

        //only for Monitor use
        public int              iMaxDivs { get; private set; }
        /// <summary>
        /// 0 after a successful constructor query, 4317 otherwise. It is never reset, so a failed
        /// instance stays unusable.
        /// </summary>
        public uint             uConnected { get; private set; }         //0:yes, 4317:no
        /// <summary>
        /// Firmware version with its bytes reversed by GetFwVersion.
        /// </summary>
        public uint             uFwVer { get; private set; }
        /// <summary>
        /// Apply clears this flag after each call.
        /// </summary>
        public bool             bClearParam { get; set; }
        /// <summary>
        /// Picks the embedded scenario XML and some Monitor_Mode timings; the default is Inch_27
        /// unless the display name matches a case in the constructor.
        /// </summary>
        public MonitorModel     mModel { get; private set; }

        /// <summary>
        /// Module handle that the finalizer passes to FreeLibrary when it is non-zero.
        /// </summary>
        private int hGHidApi;
        //------PInvoke for .NET---------------------------------------------------------<S>
        [DllImport("kernel32.dll")]
        private static extern int LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string lpLibFileName);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(int hModule, [MarshalAs(UnmanagedType.LPStr)]string lpProcName);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(int hModule);

        /// <summary>
        /// Returns true without reading dllPath or loading any module.
        /// </summary>
        private bool ImportGHidApi(string dllPath)
        {
            return true;

        }
        //------PInvoke for .NET---------------------------------------------------------<E>
        //---Use EnumDisplayDevice to find the brand of monitor----------------<S>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DISPLAY_DEVICE
        {
            /// <summary>
            /// The Win32 call requires cb to hold the structure size before each EnumDisplayDevices
            /// call. The marshal attributes fix the string buffers at 32 or 128 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public int cb;                          //<---Don't change to uint, must be 'int' type, and must set to "int cb = 0;"
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            [MarshalAs(UnmanagedType.U4)]
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;

            /// <summary>
            /// Pads the strings to their fixed sizes and then sets cb last, so Marshal.SizeOf
            /// measures the finished layout.
            /// </summary>
            public DISPLAY_DEVICE(int flags)
            {
                cb = 0; //<---Set as 0, then call Marshal.SizeOf()
                StateFlags = flags;
                DeviceName = new string(' ', 32);
                DeviceString = new string(' ', 128);
                DeviceID = new string(' ', 128);
                DeviceKey = new string(' ', 128);
                cb = Marshal.SizeOf(this);
            }
        }
            // Device state information
            internal const int DISPLAY_DEVICE_ACTIVE = 0x00000001; //<--此设备和桌面相关联
            /// <summary>
            /// StateFlags bits tested by GetDisplayName: a display is kept only when it is active
            /// and this mirroring bit is clear.
            /// </summary>
            internal const int DISPLAY_DEVICE_MIRRORING_DRIVER = 0x00000008; //<--此设备是虚拟设备，实际是Mirroring设备

        [DllImport("user32.dll")]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);
        //---Use EnumDisplayDevice to find the brand of monitor----------------<E>
        public MonitorLED(byte hIdx, ushort featureLen, string CurPath)
        {
            // Sends one query report and reads the reply. Only a reply whose second byte is 0x03
            // counts as connected; then info, firmware version, model and speed tables are loaded
            // in that order.
            int     Result = 0;
            iMaxDivs = 2;
            uConnected = 0;

            controlTarget = hIdx;
            FeatureLength = (byte)featureLen;
            current_path = CurPath;
            mModel = MonitorModel.Inch_27;

            byte[] tmp_buff = new byte[64];

            System.Array.Clear(tmp_buff, 0, tmp_buff.Length);
            // Query report: report id at byte 0, command 0x60 at byte 1, and zeros in the rest.
            tmp_buff[0] = 0xcc;
            tmp_buff[1] = 0x60;     //IT8297 query

            // A positive result means bytes were read; the reply overwrites tmp_buff in place.
            Result = LedLib2.IT8297.InvkGHidApi.ReadDataFromDevice(m_vid, m_pid, controlTarget, tmp_buff, 64);
            if (Result > 0 && tmp_buff[1] == 0x03)
            {
                // spXml2 is static, so the first connected instance fixes the path of sp.xml for
                // all later ones.
                if (spXml2 == "")
                {
                    spXml2 = current_path + "sp.xml";
                }
                ByteArray_To_IT8297_Info(tmp_buff);
                GetFwVersion();

                // The lower-cased hardware id of the last active, non-mirroring display picks the
                // model; a name that matches no case keeps Inch_27 with 40 LEDs.
                string sMntName = GetDisplayName();
                LogFile.wrLog("[msg_051]: Monitor name is "+sMntName, true);

                switch (sMntName)
                {
                    case "gbt2400":
                        mModel = MonitorModel.Inch_25;
                        STRIP0_MAX_LED_COUNT = (uint)30;
                        break;
                    case "gbt2702":
                    case "gbt2703":
                    case "gbt2704":
                    case "gbt2705":
                        mModel = MonitorModel.Curved_27;
                        STRIP0_MAX_LED_COUNT = (uint)11;
                        break;
                    default:
                        STRIP0_MAX_LED_COUNT = (uint)40;
                        break;
                }

                // Must be set before any digital effect, since Init_DLED_Effect reads scenario
                // resources from this assembly.
                this._assembly = Assembly.GetExecutingAssembly();
                // The result is ignored; if sp.xml is missing or bad, the built-in timing tables
                // stay in use.
                LoadSpeedValFromXml();
            }
            else
            {
                // The constructor leaves every other field at its default, and all public calls
                // now fail fast.
                uConnected = ERROR_INVALID_OPERATION;
            }
        }

        /// <summary>
        /// Finalizer: releases the module handle when one is held.
        /// </summary>
        ~MonitorLED()
        {
            if(hGHidApi != 0)
            {
                FreeLibrary(hGHidApi);
            }
        }

        //讀MCU燒錄資訊, Read IT8295 -> firmware version.
        private bool GetMcuInfo()
        {
            // Repeats the constructor's query to refresh info and firmware version. It returns
            // true only for a positive read whose reply has 0x02 at byte 1.
            bool    bRes = false;
            int     r = 0; //result

            byte[] tmp_buff = new byte[64];
            System.Array.Clear(tmp_buff, 0, tmp_buff.Length);
            tmp_buff[0] = 0xcc;
            tmp_buff[1] = 0x60;     //IT8297 query

            r = LedLib2.IT8297.InvkGHidApi.ReadDataFromDevice(m_vid, m_pid, controlTarget, tmp_buff, 64);
            if (r > 0 && tmp_buff[1] == 0x02)
            {
                ByteArray_To_IT8297_Info(tmp_buff);
                GetFwVersion();
                bRes = true;
            }
            return bRes;
        }


        private void ByteArray_To_IT8297_Info(byte[] ary)
        {
            // The reply array is pinned so PtrToStructure can read it in place; Free in finally
            // unpins it even when conversion throws.
            GCHandle pinctr = GCHandle.Alloc(ary, GCHandleType.Pinned);
            try
            {
                it8297_info = (IT8297_Info)Marshal.PtrToStructure(pinctr.AddrOfPinnedObject(), typeof(IT8297_Info));

                // The product name bytes are read as ASCII with trailing NUL padding removed.
                m_ProductString = System.Text.Encoding.ASCII.GetString(it8297_info.ProductString).TrimEnd('\0');

                //Calibration LED Use
                myColorObj_Old.R_Cal = (byte)((it8297_info.CalStrip1 >> 16) & 0xff);
                // With the lines above, this splits CalStrip1 into bytes: bits 16..23 red, 8..15
                // green, 0..7 blue. For example 0x00FFC080 gives R 255, G 192, B 128. The static
                // fields are shared by every instance and used by later colour objects.
                myColorObj_Old.G_Cal = (byte)((it8297_info.CalStrip1 >> 8) & 0xff);
                myColorObj_Old.B_Cal = (byte)(it8297_info.CalStrip1 & 0xff);
            }
            catch(Exception e)
            {
                // On failure it_info and calibration keep their previous values; only a log line
                // is written.
                LogFile.wrLog("[ex257]: Conver to IT8297_Info fail, " + e.Message, true);
            }
            finally
            {
                pinctr.Free();
            }
        }

        private bool GetFwVersion()
        {
            bool bRet = true;

            try
            {
                byte[] tmp_arry;

                // Reverses the byte order of FW_Ver; for a four-byte value 0x01020304 the result
                // is 0x04030201.
                tmp_arry = BitConverter.GetBytes(it8297_info.FW_Ver);
                Array.Reverse(tmp_arry);
                uFwVer = System.BitConverter.ToUInt32(tmp_arry, 0);
            }
            catch (Exception e)
            {
                LogFile.wrLog("[ex624]: GetFwVersion() fail, " + e.Message, true);
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Static: it overwrites the shared timing tables from sp.xml, one section per effect. It
        /// returns 0, or 4317 when the file is missing or any read fails.
        /// </summary>
        public static uint LoadSpeedValFromXml()
        {
            uint            uRet = 0;
            int             i;
            XmlDocument     _doc = new XmlDocument();
            XmlNodeList     tmpList;

            // spXml2 is set only by a connected constructor, so it is empty before then.
            if (!File.Exists(spXml2))
            {
                LogFile.wrLog("[warr_173]: sp.xml is not found.", true);
                return ERROR_INVALID_OPERATION;
            }

            try 
            {
                _doc.Load(spXml2);

                // Valid <sp> nodes fill rows from index 0 in document order. A node whose values
                // fail to parse is skipped without using a row, and rows after the last valid node
                // keep their old values.
                tmpList = _doc.SelectNodes("html/Monitor_IT8295/Breathing/sp");
            i = 0;
            int wt_base0;
            int wt_base1;
            int wt_base2;
            string wt_base0_string;
            string wt_base1_string;
            string wt_base2_string;
            bool convert_result;
            bool convert_result2;
            bool convert_result3;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base1 = 0;
                wt_base2 = 0;
                // A missing attribute makes Attributes[...] return null, so .Value throws; the
                // outer catch then ends the whole load with 4317.
                wt_base0_string = node.Attributes["wtBase0"].Value;
                wt_base1_string = node.Attributes["wtBase1"].Value;
                wt_base2_string = node.Attributes["wtBase2"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                convert_result2 = Int32.TryParse(wt_base1_string, out wt_base1);
                convert_result3 = Int32.TryParse(wt_base2_string, out wt_base2);
                if ((convert_result == true) && (convert_result2 == true) && (convert_result3 == true))
                {
                    PluseTiming[i, 0] = wt_base0;
                    PluseTiming[i, 1] = wt_base1;
                    PluseTiming[i, 2] = wt_base2;
                    // More than ten valid nodes push i past the table bounds; the exception stops
                    // loading there, with the earlier rows already replaced.
                    i++;
                }
            }

            tmpList = _doc.SelectNodes("html/Monitor_IT8295/Flash/sp");
            i = 0;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base1 = 0;
                wt_base2 = 0;
                wt_base0_string = node.Attributes["wtBase0"].Value;
                wt_base1_string = node.Attributes["wtBase1"].Value;
                wt_base2_string = node.Attributes["wtBase2"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                convert_result2 = Int32.TryParse(wt_base1_string, out wt_base1);
                convert_result3 = Int32.TryParse(wt_base2_string, out wt_base2);
                if ((convert_result == true) && (convert_result2 == true) && (convert_result3 == true))
                {
                    FlashTiming[i, 0] = wt_base0;
                    FlashTiming[i, 1] = wt_base1;
                    FlashTiming[i, 2] = wt_base2;
                    i++;
                }
            }

            tmpList = _doc.SelectNodes("html/Monitor_IT8295/DFlash/sp");
            i = 0;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base1 = 0;
                wt_base2 = 0;
                wt_base0_string = node.Attributes["wtBase0"].Value;
                wt_base1_string = node.Attributes["wtBase1"].Value;
                wt_base2_string = node.Attributes["wtBase2"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                convert_result2 = Int32.TryParse(wt_base1_string, out wt_base1);
                convert_result3 = Int32.TryParse(wt_base2_string, out wt_base2);
                if ((convert_result == true) && (convert_result2 == true) && (convert_result3 == true))
                {
                    DFlashTiming[i, 0] = wt_base0;
                    DFlashTiming[i, 1] = wt_base1;
                    DFlashTiming[i, 2] = wt_base2;
                    i++;
                }
            }

            // The Cycle section uses two attributes per row, matching the two columns of
            // CycleTiming.
            tmpList = _doc.SelectNodes("html/Monitor_IT8295/Cycle/sp");
            i = 0;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base1 = 0;
                wt_base0_string = node.Attributes["wtBase0"].Value;
                wt_base1_string = node.Attributes["wtBase1"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                convert_result2 = Int32.TryParse(wt_base1_string, out wt_base1);
                if ((convert_result == true) && (convert_result2 == true))
                {
                    CycleTiming[i, 0] = wt_base0;
                    CycleTiming[i, 1] = wt_base1;
                    i++;
                }
            }

            // The remaining sections each fill a one-dimensional table from wtBase0 only, with the
            // same skip-invalid rule.
            tmpList = _doc.SelectNodes("html/Monitor_IT8295/Wave/sp");
            i = 0;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base0_string = node.Attributes["wtBase0"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                if (convert_result == true)
                {
                    WaveTiming[i] = wt_base0;
                    i++;
                }
            }

            tmpList = _doc.SelectNodes("html/Monitor_IT8295/StarSlide/sp");
            i = 0;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base0_string = node.Attributes["wtBase0"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                if (convert_result == true)
                {
                    StarSlideTiming[i] = wt_base0;
                    i++;
                }
            }

            tmpList = _doc.SelectNodes("html/Monitor_IT8295/Meteor/sp");
            i = 0;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base0_string = node.Attributes["wtBase0"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                if (convert_result == true)
                {
                    MeteorTiming[i] = wt_base0;
                    i++;
                }
            }

            tmpList = _doc.SelectNodes("html/Monitor_IT8295/Shaking/sp");
            i = 0;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base0_string = node.Attributes["wtBase0"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                if (convert_result == true)
                {
                    ShakingTiming[i] = wt_base0;
                    i++;
                }
            }

            tmpList = _doc.SelectNodes("html/Monitor_IT8295/Explode/sp");
            i = 0;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base0_string = node.Attributes["wtBase0"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                if (convert_result == true)
                {
                    ExplodeTiming[i] = wt_base0;
                    i++;
                }
            }

            tmpList = _doc.SelectNodes("html/Monitor_IT8295/Recover/sp");
            i = 0;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base0_string = node.Attributes["wtBase0"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                if (convert_result == true)
                {
                    RecoverTiming[i] = wt_base0;
                    i++;
                }
            }

            tmpList = _doc.SelectNodes("html/Monitor_IT8295/DoubleMeteor/sp");
            i = 0;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base0_string = node.Attributes["wtBase0"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                if (convert_result == true)
                {
                    DoubleMeteorTiming[i] = wt_base0;
                    i++;
                }
            }

            tmpList = _doc.SelectNodes("html/Monitor_IT8295/ColorStack/sp");
            i = 0;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base0_string = node.Attributes["wtBase0"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                if (convert_result == true)
                {
                    ColorStackTiming[i] = wt_base0;
                    i++;
                }
            }

            tmpList = _doc.SelectNodes("html/Monitor_IT8295/ColorRain/sp");
            i = 0;
            foreach (XmlNode node in tmpList)
            {
                wt_base0 = 0;
                wt_base0_string = node.Attributes["wtBase0"].Value;
                convert_result = Int32.TryParse(wt_base0_string, out wt_base0);
                if (convert_result == true)
                {
                    ColorRainTiming[i] = wt_base0;
                    i++;
                }
            }

            // Set only after every section loads without an exception.
            bSpXmlLoaded2 = true;

            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex527]: LoadSpeedVal(), " + ex.Message, true);
                uRet = ERROR_INVALID_OPERATION;
            }
            return uRet;
        }

        //旧点阵和Digital共用
        public uint SetLedEffect(LMode_8297 mode, int iColor, int speed, int Brightness, int Divisions = -1, bool bApplyNow = false)
        {
            // Dispatches one effect. Divisions −1 means the whole monitor, and 0 or 1 target one
            // output. Each handled case sets its own fields and then jumps with goto to the Beat
            // case, which applies the colour, writes the block and optionally calls Apply.
            uint    uRet = 0;
            bool    Apply_HP_to_LP = false;
            LED_Strip   ledstrip = LED_Strip.Strip_0;

            // An instance that failed its constructor query never reaches the device.
            if (uConnected == ERROR_INVALID_OPERATION)
                return ERROR_INVALID_OPERATION;

            // The whole dispatch runs under the lock, including device writes and thread start or
            // abort.
            lock (lockObj3)
            {
                bSetDigitalMode_0 = false;

                // Monitor-wide calls first clear strip bit 0, which also stops the frame threads;
                // a digital case below turns it on again.
                if (Divisions == -1) //monitor, 0~0xff02
                {
                    //When the LED strip is disabled, FW auto-enables LEDOut0 when LEDOut1 is enabled (hard LED only)
                    Enable_DLedStripCtrl(0, false);
                    bSetDigitalMode_0 = false;
                }
                else if ((mode >= LMode_8297.SWave) && (mode <= LMode_8297.ColorRain_Mono))
                {
                    //Only one output is set at a time.
                    ;//Do nothing ~~~~~~
                }
                else
                {
                    // Division 1 for a non-digital mode turns the digital strip off and asks for
                    // the effect block to be written to output 1.
                    switch (Divisions)
                    {
                        case 1: //for LED0
                            bSetDigitalMode_0 = false;
                            Enable_DLedStripCtrl(0, false); //disable DLedCtrl(), write strip_ctrl_bit ro zero value
                            Apply_HP_to_LP = true;
                            break;
                        default:
                            break;

                    }
                }

                // The beat flash thread is aborted on every call, so only the mode chosen now can
                // restart it.
                if (FlashThd != null && FlashThd.IsAlive)
                {
                    FlashThd.Abort();
                    FlashThd = null;
                }

                // Division 0 also asks the Beat tail to write the block, to output 0.
                if (Divisions != -1) //monitor, 0~0xff02
                {
                    switch (Divisions)
                    {
                        case 0:
                            Apply_HP_to_LP = true;
                            break;
                        case 1:
                            ledstrip = LED_Strip.Strip_0;
                            break;
                        default:
                            break;
                    }
                }


                // Speeds outside 0..5 keep the previous sp_level; for example speed 7 leaves it at
                // 5.
                sp_level = Valid_Speed(speed);
                
                switch (mode)
                {
                    // Off writes mode 1 with colour 0. The goto leads to the Beat tail, where a
                    // non −1 iColor still replaces that colour.
                    case LMode_8297.Off:
                        setting_data.Mode_Sel = 1;
                        setting_data.dwColor0 = 0;
                        setting_data.MaxBrightness = 100;
                        setting_data.wTime_base0 = 0;
                        goto case LMode_8297.Beat;

                    // A Brightness of −1 keeps the current MaxBrightness. Other values go through
                    // IsValid_Brightness and the LedBrightness table, so 3 gives 40.
                    case LMode_8297.Static:
                        setting_data.Mode_Sel = (byte)mode;
                        setting_data.wTime_base0 = 0;
                        if (Brightness != -1)
                        {
                            Brightness = IsValid_Brightness(Brightness);
                            setting_data.MaxBrightness = LedBrightness[Brightness];
                        }
                        goto case LMode_8297.Beat;

                    case LMode_8297.Pulse:
                        // With the default row 5 {800, 800, 200}: base0 = 800 − 400 = 400 and
                        // base1 = 400. The offset is 400 − 220 = 180, so wTime_base1 = 220 and
                        // wTime_base2 = 400 + 90 = 490.
                        ushort wTime_base0 = (ushort)((PluseTiming[sp_level, 0] - PluseTiming[sp_level, 0] / 2));
                        ushort wTime_base1 = (ushort)((PluseTiming[sp_level, 1] - PluseTiming[sp_level, 0] / 2));
                        ushort wTime_offset = 0;
                        
                        // Rows 0..7 subtract 220; rows 8 and 9 subtract 120 and 100. sp_level is
                        // at most 5 here, so only the 220 branch is reached.
                        switch (sp_level)
                        {
                            case 0:
                                wTime_offset = (ushort)(wTime_base0 - (220)); 
                                break;
                            case 1:
                                wTime_offset = (ushort)(wTime_base0 - (220)); 
                                break;
                            case 2:
                                wTime_offset = (ushort)(wTime_base0 - (220)); 
                                break;
                            case 3:
                                wTime_offset = (ushort)(wTime_base0 - (220)); 
                                break;
                            case 4:
                                wTime_offset = (ushort)(wTime_base0 - (220)); 
                                break;
                            case 5:
                                wTime_offset = (ushort)(wTime_base0 - (220)); 
                                break;
                            case 6:
                                wTime_offset = (ushort)(wTime_base0 - (220)); 
                                break;
                            case 7:
                                wTime_offset = (ushort)(wTime_base0 - (220)); 
                                break;
                            case 8:
                                wTime_offset = (ushort)(wTime_base0 - (120)); 
                                break;
                            default:
                                wTime_offset = (ushort)(wTime_base0 - (100)); 
                                break;
                        }

                        setting_data.Mode_Sel = (byte)mode;
                        setting_data.wTime_base0 = wTime_base0;
                        setting_data.wTime_base1 = (ushort)(wTime_base1 - wTime_offset);        //breathing => (Pause)
                        setting_data.wTime_base2 = (ushort)(wTime_base0 + wTime_offset/2);      //pulse => (Up-down)
                        setting_data.MaxBrightness = 100;
                        setting_data.MinBrightness = 0;
                        setting_data.CtrlVal0 = 0;
                        setting_data.CtrlVal1 = 1;
                        goto case LMode_8297.Beat;

                    case LMode_8297.Flash:
                        setting_data.Mode_Sel = (byte)mode;
                        // Re-validating gives the same sp_level as above, because the speed is
                        // unchanged.
                        sp_level = Valid_Speed(speed);
                        setting_data.wTime_base0 = (ushort)(FlashTiming[sp_level, 0]);
                        setting_data.wTime_base1 = (ushort)(FlashTiming[sp_level, 1]);
                        setting_data.wTime_base2 = (ushort)(FlashTiming[sp_level, 2]);
                        LogFile.wrLog(string.Format("[msg_57]: iDiv = {0}, tBase0 = {1}, tBase1 = {2}, tBase2 = {3}, sp_level = {4}",
                            Divisions, setting_data.wTime_base0, setting_data.wTime_base1, setting_data.wTime_base2, sp_level), true);
                        if (Brightness != -1)
                        {
                            Brightness = IsValid_Brightness(Brightness);
                            setting_data.MaxBrightness = LedBrightness[Brightness];
                        }
                        setting_data.CtrlVal0 = 0;
                        setting_data.CtrlVal1 = 1;
                        setting_data.CtrlOem0 = 1;     //DB flash
                        goto case LMode_8297.Beat;

                    case LMode_8297.DFlash:
                        // Double flash uses Mode_Sel 3 and tells itself apart from Flash through
                        // CtrlOem0 = 2.
                        setting_data.Mode_Sel = 3;
                        setting_data.wTime_base0 = (ushort)(DFlashTiming[sp_level, 0]);
                        setting_data.wTime_base1 = (ushort)(DFlashTiming[sp_level, 1]);
                        setting_data.wTime_base2 = (ushort)(DFlashTiming[sp_level, 2]);
                        LogFile.wrLog(string.Format("[msg_58]: iDiv = {0}, tBase0 = {1}, tBase1 = {2}, tBase2 = {3}, sp_level = {4}",
                            Divisions, setting_data.wTime_base0, setting_data.wTime_base1, setting_data.wTime_base2, sp_level), true);
                        if (Brightness != -1)
                        {
                            Brightness = IsValid_Brightness(Brightness);
                            setting_data.MaxBrightness = LedBrightness[Brightness];
                        }
                        setting_data.CtrlVal0 = 0;
                        setting_data.CtrlVal1 = 1;
                        setting_data.CtrlOem0 = 2;     //DB double flash
                        goto case LMode_8297.Beat;

                    // These variants do not change Mode_Sel. They turn on beat mode and start
                    // FlashThread, which drives the GPIO in software using sp_level.
                    case LMode_8297.FlashUseBeatMode:
                    case LMode_8297.DFlashUseBeatMode:
                        if (Brightness != -1)
                        {
                            Brightness = IsValid_Brightness(Brightness);
                            setting_data.MaxBrightness = LedBrightness[Brightness];
                        }
                        Beat_Enable(true);
                        FlashThd = new Thread(FlashThread);
                        FlashThd.IsBackground = true;
                        FlashThd.Start(mode);
                        goto case LMode_8297.Beat;

                    // CtrlVal0 = 7 selects seven colours in the cycle; the two time bases come
                    // from the CycleTiming row.
                    case LMode_8297.ColorCycle:
                        setting_data.Mode_Sel = (byte)mode;
                        setting_data.wTime_base0 = (ushort)(CycleTiming[sp_level, 0]); //TimeBase 0
                        setting_data.wTime_base1 = (ushort)(CycleTiming[sp_level, 1]);
                        if (Brightness != -1)
                        {
                            Brightness = IsValid_Brightness(Brightness);
                            setting_data.MaxBrightness = LedBrightness[Brightness];
                        }
                        setting_data.CtrlVal0 = 0x07;   //7 color circle
                        goto case LMode_8297.Beat;

                    // Fixed timings and colour, not affected by speed or brightness arguments. A
                    // non −1 iColor still overrides dwColor0 in the Beat tail.
                    case LMode_8297.Monitor_Mode0:
                        setting_data.Mode_Sel = 8;
                        setting_data.MaxBrightness = 100;
                        setting_data.dwColor0 = 0xff4000;
                        setting_data.dwColor1 = 0;
                        setting_data.wTime_base0 = 200;
                        setting_data.wTime_base1 = 200;
                        setting_data.wTime_base2 = 10;
                        setting_data.CtrlVal0 = 0;
                        goto case LMode_8297.Beat;

                    // Curved_27 uses MaxBrightness 80 and a larger wTime_base2 (64 here, 80 in
                    // Mode2). Other models use 100 and 16.
                    case LMode_8297.Monitor_Mode1:
                        setting_data.Mode_Sel = 9;
                        setting_data.dwColor0 = 0;
                        setting_data.wTime_base0 = 400;
                        setting_data.wTime_base1 = 400;
                        if (mModel == MonitorModel.Curved_27)
                        {
                            setting_data.MaxBrightness = 80;
                            setting_data.wTime_base2 = 64;
                        }
                        else
                        {
                            setting_data.MaxBrightness = 100;
                            setting_data.wTime_base2 = 16;
                        }
                        setting_data.CtrlVal0 = 0x07;
                        goto case LMode_8297.Beat;

                    case LMode_8297.Monitor_Mode2:
                        setting_data.Mode_Sel = 9;
                        setting_data.dwColor0 = 0;
                        setting_data.wTime_base0 = 400;
                        setting_data.wTime_base1 = 400;
                        if(mModel == MonitorModel.Curved_27)
                        {
                            setting_data.MaxBrightness = 80;
                            setting_data.wTime_base2 = 80;
                        }
                        else
                        {
                            setting_data.MaxBrightness = 100;
                            setting_data.wTime_base2 = 16;
                        }
                        setting_data.CtrlVal0 = 0x07;
                        goto case LMode_8297.Beat;

                    // Mode 1 with an 800 ms time base, and the rest of the block left from earlier
                    // calls.
                    case LMode_8297.Transition:
                        setting_data.Mode_Sel = 1;
                        setting_data.wTime_base0 = 800;
                        goto case LMode_8297.Beat;

                    // SWave ignores iColor and passes black. The step time is WaveTiming[speed],
                    // so speed 0 gives 300 ms.
                    case LMode_8297.SWave:
                        Color reverColor = Color.Black;
                        Set_Digital_LED_Strip(ledstrip, mode, reverColor, reverColor, Brightness, WaveTiming[speed], 0); //direction 0
                        goto case LMode_8297.Beat;

                    case LMode_8297.StarSlide:
                        // Each digital case turns the 0xRRGGBB iColor into a Color and uses its
                        // table entry as the frame step in ms.
                        Set_Digital_LED_Strip(ledstrip, mode, UIntToColor((uint)iColor), Color.Black, Brightness, StarSlideTiming[speed], 0);
                        goto case LMode_8297.Beat;

                    case LMode_8297.SMeteor:
                        Set_Digital_LED_Strip(ledstrip, mode, UIntToColor((uint)iColor), Color.Black, Brightness, MeteorTiming[speed], 0);
                        goto case LMode_8297.Beat;

                    case LMode_8297.Shaking:
                        Set_Digital_LED_Strip(ledstrip, mode, UIntToColor((uint)iColor), Color.Black, Brightness, ShakingTiming[speed], 0);
                        goto case LMode_8297.Beat;

                    case LMode_8297.Recover:
                        Set_Digital_LED_Strip(ledstrip, mode, UIntToColor((uint)iColor), Color.Black, Brightness, RecoverTiming[speed], 0);
                        goto case LMode_8297.Beat;

                    case LMode_8297.DoubleMeteor:
                        Set_Digital_LED_Strip(ledstrip, mode, UIntToColor((uint)iColor), Color.Black, Brightness, DoubleMeteorTiming[speed], 0);
                        goto case LMode_8297.Beat;

                    case LMode_8297.ColorStack:
                        Set_Digital_LED_Strip(ledstrip, mode, UIntToColor((uint)iColor), Color.Black, Brightness, ColorStackTiming[speed], 0);
                        goto case LMode_8297.Beat;

                    case LMode_8297.ColorStack_Mono:
                        Set_Digital_LED_Strip(ledstrip, mode, UIntToColor((uint)iColor), Color.Black, Brightness, ColorStackTiming[speed], 0);
                        goto case LMode_8297.Beat;
                    
                    case LMode_8297.ColorRain:
                        Set_Digital_LED_Strip(ledstrip, mode, UIntToColor((uint)iColor), Color.Black, Brightness, ColorRainTiming[speed], 0);
                        goto case LMode_8297.Beat;

                    case LMode_8297.ColorRain_Mono:
                        Set_Digital_LED_Strip(ledstrip, mode, UIntToColor((uint)iColor), Color.Black, Brightness, ColorRainTiming[speed], 0);
                        goto case LMode_8297.Beat;
                    
                    // Modes without a case, such as Explode, return 4317 before any block is
                    // written.
                    default:
                        return ERROR_INVALID_OPERATION;

                    // The shared tail of every case. Bits above 24 of iColor are masked off, so
                    // 0x12FF8000 stores 0xFF8000.
                    case LMode_8297.Beat:
                        if (iColor != -1)
                        {
                            setting_data.dwColor0 = (uint)(iColor & 0x00FFFFFF);
                        }

                        // The block is written for monitor-wide calls, or for a division when
                        // Apply_HP_to_LP was set; digital calls on a division write no block.
                        if (Divisions == -1)    //Monitor
                        {
                            uRet = write_to_mcu();
                        }
                        else if (Apply_HP_to_LP)
                        {
                            uRet = write_to_mcu(Divisions);
                        }

                        // Apply(3) becomes apply bit 1 when a digital mode was just set, because
                        // Apply checks bSetDigitalMode_0.
                        if (bApplyNow)
                        {
                            uRet = Apply(3);       //3
                        }
                        return uRet;
                }
            }
        }

        /// <summary>
        /// Sends command 0x31 with 1 or 0 in byte 2. Any write result other than 1 gives 4317.
        /// </summary>
        public uint Beat_Enable(bool bEnable)
        {
            uint    uRet = 0;
            int     r = 0; //result

            if (uConnected == ERROR_INVALID_OPERATION)
                return ERROR_INVALID_OPERATION;

            System.Array.Clear(setting_buf, 0, setting_buf.Length);
            setting_buf[0] = m_reportId;
            setting_buf[1] = 0x31;      //Beat enable
            if(bEnable)
            {
                setting_buf[2] = 1;
            }
            else
            {
                setting_buf[2] = 0;
            }
            r = LedLib2.IT8297.InvkGHidApi.WriteDataToDevice(m_vid, m_pid, controlTarget, setting_buf, FeatureLength);
            if (r != 1)
            {
                uRet = ERROR_INVALID_OPERATION;
            }
            return uRet;
        }

        /// <summary>
        /// Keeps strip_ctrl_bit (bit 0 strip 0, bit 1 strip 1, CtrlBit 2 meaning both). It sends a
        /// 0x32 report only on the first call or when the requested change alters a bit, and
        /// returns false only when that write fails.
        /// </summary>
        public bool Enable_DLedStripCtrl(byte CtrlBit, bool bEnable)  //CtrlBit(DB1~DB2):0, 1
        {
            int     r = 0;
            bool    ret = false;
            bool    bSend = false;

            byte[] sendBuf = new byte[64];
            if ((CtrlBit < 0) && (CtrlBit > 2))
                return false;

            // The first call always sends. Enabling sets the mask to CtrlBit + 1, so 0→1, 1→2 and
            // 2→3, replacing any earlier bits.
            if (bFirstRun)
            {
                bSend = true;
                if (bEnable)
                {
                    strip_ctrl_bit = (byte)(CtrlBit + 1);
                }
                else
                {
                    switch (CtrlBit)
                    {
                        case 0:
                            strip_ctrl_bit &= (byte)0xfe;
                            break;
                        case 1:
                            strip_ctrl_bit &= (byte)0xfd;
                            break;
                        case 2:
                            strip_ctrl_bit &= (byte)0xfc;
                            break;
                    }
                }
                bFirstRun = false;
            }
            else
            {
                // Later calls send only on a change: enabling strip 0 with mask 0b10 gives 0b11
                // and sends, while enabling it again sends nothing.
                if (bEnable)
                {
                    switch (CtrlBit)    //DLED 0 or DLED 1
                    {
                        case 0:
                            if ((strip_ctrl_bit & 0x01) == 0)
                            {
                                strip_ctrl_bit |= 0x01;
                                bSend = true;
                            }
                            break;
                        case 1:
                            if ((strip_ctrl_bit & 0x02) == 0)
                            {
                                strip_ctrl_bit |= 0x02;
                                bSend = true;
                            }
                            break;
                        case 2:
                            // CtrlBit 2 sets both bits only when neither was set; one bit already
                            // set means no change and no send.
                            if ((strip_ctrl_bit & 0x03) == 0)
                            {
                                strip_ctrl_bit |= 0x03;
                                bSend = true;
                            }
                            break;
                    }
                }
                else        //DLED Disable
                {
                    switch (CtrlBit)    //DLED 0 or DLED 1
                    { 
                        case 0: 
                            if ((strip_ctrl_bit & 0x01) != 0)
                            {
                                strip_ctrl_bit &= 0xfe;
                                bSend = true;
                            }
                            break;
                        case 1:
                            if ((strip_ctrl_bit & 0x02) != 0)
                            {
                                strip_ctrl_bit &= 0xfd;
                                bSend = true;
                            }
                            break;
                        case 2:
                            if ((strip_ctrl_bit & 0x03) != 0)
                            {
                                strip_ctrl_bit &= 0xfc;
                                bSend = true;
                            }
                            break;
                    }
                }
            }

            if (bSend)
            {
                // A mask of zero stops the software frame threads before the device is told.
                if (strip_ctrl_bit == 0)
                {
                    StopFrameThread(LED_Strip.Strip_0);
                }
                sendBuf[0] = m_reportId;
                sendBuf[1] = 0x32;      //DLED strip control
                sendBuf[2] = strip_ctrl_bit; //DB1
                // Byte 2 carries the full mask, so every send states both strips at once.
                r = LedLib2.IT8297.InvkGHidApi.WriteDataToDevice(m_vid, m_pid, controlTarget, sendBuf, FeatureLength);
                if (r != 1)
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

        /// <summary>
        /// Walks adapters and then the displays on each, keeping the model part of the hardware id
        /// of the last active, non-mirroring display. It returns "unknown" if none match,
        /// lower-cased.
        /// </summary>
        private string GetDisplayName()
        {
            string sRet = "unknown";
            try
            {
                // Querying
                string elArr;

                // Call the unmanaged version
                DISPLAY_DEVICE DevObj = new DISPLAY_DEVICE();
                // cb must be set before each EnumDisplayDevices call; the call may change it, so
                // it is set again after each step.
                DevObj.cb = Marshal.SizeOf<DISPLAY_DEVICE>(DevObj);

                // The outer loop ends when Windows reports no adapter at the next index.
                for (uint iDevNum = 0; EnumDisplayDevices(null, iDevNum, ref DevObj, 0); iDevNum++)
                {
                    // Created inside the loop so each adapter's display query starts from an empty
                    // structure.
                    DISPLAY_DEVICE DispObj = new DISPLAY_DEVICE();  //寫在迴圈內才會歸零
                    DispObj.cb = Marshal.SizeOf(DispObj);

                    uint iMonNum = 0;
                    while (EnumDisplayDevices(DevObj.DeviceName, iMonNum, ref DispObj, 0))
                    {
                        Boolean BoolActive = Convert.ToBoolean(DispObj.StateFlags & DISPLAY_DEVICE_ACTIVE);
                        Boolean BoolFake = Convert.ToBoolean(DispObj.StateFlags & DISPLAY_DEVICE_MIRRORING_DRIVER);
                        // Inactive and mirroring entries are skipped; each later match overwrites
                        // sRet.
                        if (BoolActive && (BoolFake == false))
                        {
                            elArr = DispObj.DeviceID;
                            string tstr;
                            int iPos;
                            // Drops the first 8 characters and cuts at the next backslash, e.g.
                            // "MONITOR\ABC1234\{…}" gives "ABC1234". Without a later backslash,
                            // Remove throws and the empty catch keeps the earlier sRet.
                            tstr = elArr.Substring(8);
                            iPos = tstr.IndexOf("\\");
                            tstr = tstr.Remove(iPos, tstr.Length - iPos);
                            sRet = tstr;
                        }
                        iMonNum++;
                        DispObj.cb = Marshal.SizeOf(DispObj);
                    }
                    DevObj.cb = Marshal.SizeOf(DevObj);
                }
            }
            catch
            {
            }
            // Lower-casing makes the constructor's name cases match whatever case Windows reports.
            return sRet.ToLower();
        }

        /// <summary>
        /// Signals and aborts both frame threads for strip 0, then clears Thread0; other strips are
        /// ignored.
        /// </summary>
        private void StopFrameThread(LED_Strip strip)
        {
            if (strip == LED_Strip.Strip_0)
            {
                // Set before aborting, so a thread between checks also sees the stop request.
                ThreadStop = true;
                if (ShowFrameThd != null && ShowFrameThd.IsAlive)
                {
                    ShowFrameThd.Abort();
                    ShowFrameThd = null;
                }
                if (UpdateFrameThd != null && UpdateFrameThd.IsAlive)
                {
                    UpdateFrameThd.Abort();
                    UpdateFrameThd = null;
                }
                Thread0 = false;
            }
        }

        /// <summary>
        /// Accepts brightness indexes 0..9 for LedBrightness; anything else becomes 6, which is 70.
        /// </summary>
        private int IsValid_Brightness(int bri)
        {
            if (bri < 0 || bri > 9)
            {
                return 6;
            }
            return bri;
        }

        /// <summary>
        /// Accepts 0..5 only, even though the tables have ten rows; other values return the current
        /// sp_level unchanged.
        /// </summary>
        private int Valid_Speed(int _sp)
        {
            if (_sp >= 0 && _sp < 6)
            {
                return _sp;
            }
            return sp_level;
        }

        /// <summary>
        /// Runs until aborted, pulsing the beat GPIO: one pulse per cycle for FlashUseBeatMode and
        /// two for DFlashUseBeatMode, then a rest for the rest of the period.
        /// </summary>
        private void FlashThread(object obj)
        {
            int Loop = 1;
            int DivisionMs = 0;
            int PauseMs = 0;
            int AllDuty = 0;
            LMode_8297 mode = (LMode_8297)obj;

            if ((mode != LMode_8297.FlashUseBeatMode) && (mode != LMode_8297.DFlashUseBeatMode))
                return;

            // The double variant reads FlashTiming with two pulses; the single variant reads
            // DFlashTiming. For row 5 the rest is 1400 − 200 = 1200 ms or 1600 − 200 = 1400 ms.
            if (mode == LMode_8297.DFlashUseBeatMode)
            {
                Loop = 2;
                DivisionMs = FlashTiming[sp_level, 0];
                PauseMs = FlashTiming[sp_level, 1];
                AllDuty = FlashTiming[sp_level, 2] - (FlashTiming[sp_level, 0] + FlashTiming[sp_level, 1]);
            }
            else
            {
                DivisionMs = DFlashTiming[sp_level, 0];
                PauseMs = DFlashTiming[sp_level, 1];
                AllDuty = DFlashTiming[sp_level, 2] - (DFlashTiming[sp_level, 0] + DFlashTiming[sp_level, 1]);
            }

            while (true)        //使用二個(暫用編號0,1表示) GPIO
            {    
                // Each pulse holds the GPIO at 1 for DivisionMs and at 0 for PauseMs.
                for (int i = 0; i < Loop; i++)
                {
                    LedLib2.LED_V4.InvkSMBCtrl.BeatGpioCtrl(1);
                    Thread.Sleep(DivisionMs);
                    LedLib2.LED_V4.InvkSMBCtrl.BeatGpioCtrl(0);
                    Thread.Sleep(PauseMs);
                }
                Thread.Sleep(AllDuty);  //if AllDuty = 0, Flash Signal will stop....
            }
        }

        /// <summary>
        /// Splits 0xAARRGGBB into a Color. Plain 0xRRGGBB values give alpha 0, e.g. 0xFF8000 gives
        /// A 0, R 255, G 128, B 0; only R, G and B are used later.
        /// </summary>
        private Color UIntToColor(uint _uColor)
        {
            byte a = (byte)(_uColor >> 24);
            byte r = (byte)(_uColor >> 16);
            byte g = (byte)(_uColor >> 8);
            byte b = (byte)(_uColor);
            return Color.FromArgb(a, r, g, b);
        }
 
        /// <summary>
        /// Sets up a software digital effect on strip 0: it marks digital mode, turns the strip on,
        /// stops old frame threads, builds the scene frames and stores the parameters that Apply
        /// later starts. Speed here is the frame step in ms.
        /// </summary>
        private uint Set_Digital_LED_Strip(LED_Strip strip, LMode_8297 mode, Color fgColor, Color bgColor, int Brightness, int Speed, int Direction)
        {
            uint            uRet = 0;
            myColorObj_Old  fg = new myColorObj_Old(fgColor.R, fgColor.G, fgColor.B, Brightness);
            myColorObj_Old  bg = new myColorObj_Old(bgColor.R, bgColor.G, bgColor.B, Brightness);

            if(strip == LED_Strip.Strip_0)
            {
                // For strip 0 these run before the threads are stopped, so Enable_DLedStripCtrl
                // does not stop them again with a zero mask.
                bSetDigitalMode_0 = true;
                Enable_DLedStripCtrl(0, true);
                CurrentMode_STRIP0 = mode;
            }

            // Old threads must end before Init_DLED_Effect replaces lstDLedScene and the display
            // buffer they read.
            StopFrameThread(strip);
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
                    Init_DLED_Effect(strip, mode, Brightness, fg, bg);
                    SetDStripParam(strip, mode, Speed);
                    break;

                // These modes use scenario characters '0'..'6' as rainbow indexes, so lstRainbow
                // is built first.
                case LMode_8297.Recover:
                case LMode_8297.ColorStack:
                case LMode_8297.ColorRain:
                    InitRainbowColorData(Brightness);
                    Init_DLED_Effect(strip, mode, Brightness, fg, bg);
                    SetDStripParam(strip, mode, Speed);
                    break;

                default:
                    return ERROR_INVALID_OPERATION;
            }

            return uRet;
        }

        /// <summary>
        /// Converts one scenario from the model's embedded XML into full-strip frames in
        /// lstDLedScene. Each content string has two characters per LED: a colour code, then an
        /// optional brightness digit.
        /// </summary>
        private uint Init_DLED_Effect(LED_Strip _strip, LMode_8297 _LMode, int _Brightness, myColorObj_Old fgColor, myColorObj_Old bgColor)
        {

            uint        uRet = 0;
            int         _LEDCount = 0;
            int         i,j;
            byte[]      lStrip0ScenData;
            string      _inStr = "";
            StreamReader _myReader = null;
            XmlReaderSettings _settings = new XmlReaderSettings();
            XmlDocument     _doc = new XmlDocument();
            List<string>    LedScenStr = new List<string>();

            List<myColorObj_Old> group;
            byte[]          lScenBuff;
            
            int             p;

            //RGB-Calibration
            RGBCalibration          cal;
            XmlNode                 rootNode;
            XmlElement              array;
            string                  att_01;

            // Only strip 0 is handled; its old frames are dropped here.
            switch (_strip)
            {
                case LED_Strip.Strip_0:
                    _LEDCount = (int)STRIP0_MAX_LED_COUNT;
                    if (lstDLedScene.Count > 0)
                    {
                        lstDLedScene.Clear();
                    }
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }
            // Frame size is 3 bytes per LED. bColorToMonoc is reset so only the Mono cases below
            // set it.
            STRIP0_MAX_DATA_BYTES = _LEDCount * 3;
            bColorToMonoc = false;

            switch (_LMode)
            {
                // SWave uses the wave generator instead of XML: it fills the display buffer once
                // and returns without building scene frames.
                case LMode_8297.SWave:
                    switch(_strip)
                    {
                        case LED_Strip.Strip_0:
                            strip0_display_buff = new byte[STRIP0_MAX_DATA_BYTES];
                            // The packet split is computed here too, because Out_LED reads times1
                            // and iLed2 from fields.
                            times1 = STRIP0_MAX_DATA_BYTES / 57;
                            iLed2 = STRIP0_MAX_DATA_BYTES % 57;
                            cal = new RGBCalibration(myColorObj_Old.R_Cal,  myColorObj_Old.G_Cal,  myColorObj_Old.B_Cal);
                            DStrip0_WavObj.Init_Data(0, _Brightness, 0, cal);
                            CopyWaveData(0);
                            break;
                        default:
                            return ERROR_INVALID_OPERATION;
                    }
                    return uRet;

                case LMode_8297.StarSlide:
                    // XPath of the scenario node; the Mono variants share their colour versions'
                    // node.
                    _inStr = "scenario/mode_B_star_slide";
                    break;

                case LMode_8297.SMeteor:
                    _inStr = "scenario/mode_D_meteor";
                    break;

                case LMode_8297.Shaking:
                    _inStr = "scenario/mode_E_shaking";
                    break;

                case LMode_8297.Recover:
                    _inStr = "scenario/mode_F_recover";
                    break;

                case LMode_8297.DoubleMeteor:
                    _inStr = "scenario/mode_G_double_meteor";
                    break;

                case LMode_8297.ColorStack:
                    _inStr = "scenario/mode_H_color_stack";
                    break;

                case LMode_8297.ColorStack_Mono:
                    _inStr = "scenario/mode_H_color_stack";
                    bColorToMonoc = true;
                    break;

                case LMode_8297.ColorRain:
                    _inStr = "scenario/mode_J_color_rain";
                    break;

                case LMode_8297.ColorRain_Mono:
                    _inStr = "scenario/mode_J_color_rain";
                    bColorToMonoc = true;
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            try
            {
                // Each model has its own scenario resource, so the same mode can differ in pattern
                // length per monitor.
                switch (mModel)
                {
                    case MonitorModel.Inch_25:
                        _myReader = new StreamReader(_assembly.GetManifestResourceStream("LedLib2.XmlResource.Scenario_AorMonitor25.xml"));
                        break;
                    case MonitorModel.Inch_27:
                        _myReader = new StreamReader(_assembly.GetManifestResourceStream("LedLib2.XmlResource.Scenario_AorMonitor.xml"));
                        break;
                    case MonitorModel.Curved_27:
                        _myReader = new StreamReader(_assembly.GetManifestResourceStream("LedLib2.XmlResource.Scenario_AorCurMnt27.xml"));
                        break;
                    default:
                        return ERROR_INVALID_OPERATION;
                }
                _settings.IgnoreComments = true;
                using (XmlReader _reader = XmlReader.Create(_myReader, _settings))
                {
                    _doc.Load(_reader);
                    // A missing node gives null and the cast or GetAttribute throws; the catch
                    // logs it and LedScenStr stays empty, so no frames are added.
                    rootNode = _doc.SelectSingleNode(_inStr);
                    array = (XmlElement)rootNode;
                    att_01 = array.GetAttribute("group_led_count");
                    group_led_count = int.Parse(att_01);

                    // Each child's content attribute becomes one frame, in document order.
                    foreach (XmlElement Par in rootNode.ChildNodes)
                    {
                        _inStr = Par.GetAttribute("content");
                        LedScenStr.Add(_inStr);
                    }
                }

            }
            catch (Exception ex)
            {
                uRet = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex542]: Get_LED_Scenario(), " + ex.Message, true);
            }

            // The count below is a divisor, so values under 1 stop here.
            if(group_led_count < 1)
            {
                return ERROR_INVALID_OPERATION;
            }
            group = new List<myColorObj_Old>();

            // Example: 40 LEDs with a 7-LED group give 5 full copies and 5 leftover LEDs.
            out_times = _LEDCount / group_led_count;
            led_remainder = _LEDCount % group_led_count;
            
            // The buffer is resized for this strip; the frame threads copy exactly
            // STRIP0_MAX_DATA_BYTES from it.
            strip0_display_buff = new byte[STRIP0_MAX_DATA_BYTES];
            times1 = STRIP0_MAX_DATA_BYTES / 57;
            iLed2 = STRIP0_MAX_DATA_BYTES % 57;

            //=>ScenBuf_FW2Led[STRIP0_MAX_LED_COUNT] = scene group * (out_times) + remainder(led_remainder LEDs, 3-bytes each)

            foreach (string lstr in LedScenStr)
            {
                 i = 0;
                 j = 0;
                 p = 0;
                group.Clear();

                // i counts LEDs and j steps two characters per LED, so a string must hold at least
                // 2 × group_led_count characters or Substring throws.
                for (j = 0; i < group_led_count; j+=2, i++)
                {
                    // The first character picks the colour and the second may give a brightness
                    // digit 0..9 that replaces the default brightness for this LED.
                    string execStr = lstr.Substring(j, 2);
                    char _char = execStr[0];
                    char _charBright = execStr[1];

                    int _number = 0;
                    switch (_char)
                    {
                        // 'f' is foreground and 'g' background. Characters with no case add no
                        // LED, which shortens the group.
                        case 'f':
                            if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                            {
                                _number = (int)Char.GetNumericValue(_charBright);
                                myColorObj_Old ledColor = new myColorObj_Old(fgColor.R, fgColor.G, fgColor.B, _number);
                                group.Add(ledColor);
                            }
                            else
                            {
                                group.Add(fgColor);
                            }
                           break;

                        case 'g':
                            if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                            {
                                _number = (int)Char.GetNumericValue(_charBright);
                                myColorObj_Old ledColor = new myColorObj_Old(bgColor.R, bgColor.G, bgColor.B, _number);
                                group.Add(ledColor);
                            }
                            else
                            {
                                group.Add(bgColor);
                            }
                           break;

                        // '0'..'6' take rainbow colours red through purple, or the foreground
                        // colour in the Mono modes.
                        case '0':
                            if (bColorToMonoc)
                            {
                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(fgColor.R, fgColor.G, fgColor.B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(fgColor);
                                }
                            }
                            else
                            {

                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(lstRainbow[0].R, lstRainbow[0].G, lstRainbow[0].B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(lstRainbow[0]);
                                }
                            }
                           break;


                        case '1':
                            if (bColorToMonoc)
                            {
                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(fgColor.R, fgColor.G, fgColor.B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(fgColor);
                                }
                            }
                            else
                            {
                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(lstRainbow[1].R, lstRainbow[1].G, lstRainbow[1].B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(lstRainbow[1]);
                                }
                             }
                           break;

                        case '2':
                            if (bColorToMonoc)
                            {
                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(fgColor.R, fgColor.G, fgColor.B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(fgColor);
                                }
                            }
                            else
                            {

                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(lstRainbow[2].R, lstRainbow[2].G, lstRainbow[2].B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(lstRainbow[2]);
                                }
                            }
                           break;

                        case '3':
                            if (bColorToMonoc)
                            {
                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(fgColor.R, fgColor.G, fgColor.B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(fgColor);
                                }
                            }
                            else
                            {
                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(lstRainbow[3].R, lstRainbow[3].G, lstRainbow[3].B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(lstRainbow[3]);
                                }
                            }
                            break;

                        case '4':
                            if (bColorToMonoc)
                            {
                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(fgColor.R, fgColor.G, fgColor.B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(fgColor);
                                }
                            }
                            else
                            {
                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(lstRainbow[4].R, lstRainbow[4].G, lstRainbow[4].B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(lstRainbow[4]);
                                }
                            }
                            break;

                        case '5':
                            if (bColorToMonoc)
                            {
                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(fgColor.R, fgColor.G, fgColor.B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(fgColor);
                                }
                            }
                            else
                            {
                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(lstRainbow[5].R, lstRainbow[5].G, lstRainbow[5].B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(lstRainbow[5]);
                                }
                            }
                            break;

                        case '6':
                            if (bColorToMonoc)
                            {
                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(fgColor.R, fgColor.G, fgColor.B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(fgColor);
                                }
                            }
                            else
                            {
                                if ((_charBright != '-') && (_charBright >= '0' && _charBright <= '9'))  //Calibration user input.
                                {
                                    _number = (int)Char.GetNumericValue(_charBright);
                                    myColorObj_Old ledColor = new myColorObj_Old(lstRainbow[6].R, lstRainbow[6].G, lstRainbow[6].B, _number);
                                    group.Add(ledColor);
                                }
                                else
                                {
                                    group.Add(lstRainbow[6]);
                                }
                            }
                            break;

                    }
                    
                }
                
                // The group's colours are packed as 3 bytes per LED with GetArray, in scenario
                // order or reversed when iDirection is non-zero.
                lScenBuff = new byte[group.Count * 3];
                if (iDirection == 0)    //out _right
                {
                    p = 0;
                    for (i = 0; i < group.Count; i++)
                    {
                        Array.Copy(group[i].GetArray(), 0, lScenBuff, p, 3);
                        p += 3;
                    }
                }
                else   //outleft
                {
                    p = 0;
                    for (i = (group.Count) - 1; i > -1; i--)
                    {
                        Array.Copy(group[i].GetArray(), 0, lScenBuff, p, 3);
                        p += 3;
                    }
                }


                // Tiles the group across the strip: for 40 LEDs and a 7-LED group, bytes 0..104
                // are five copies and bytes 105..119 are its first 5 LEDs.
                lStrip0ScenData = new byte[STRIP0_MAX_DATA_BYTES];
                p = 0;

                //dst[] = scene[] * out_times + remainder[]
                for (i = 0; i < out_times; i++)
                {
                    Array.Copy(lScenBuff, 0, lStrip0ScenData, p, lScenBuff.Length);
                    p = p + lScenBuff.Length;
                }
                // The leftover copy assumes the group has at least led_remainder LEDs, which holds
                // when no characters were skipped.
                if (led_remainder != 0)
                {
                    Array.Copy(lScenBuff, 0, lStrip0ScenData, p, led_remainder*3);
                }

                if (_strip == LED_Strip.Strip_0)
                {
                    lstDLedScene.Add(lStrip0ScenData);
                }
            }

            return uRet;
        }

        /// <summary>
        /// Tiles the current wave data across the strip in 7-LED steps and writes it to the display
        /// buffer. The tiling fills exactly STRIP0_MAX_DATA_BYTES only when GetWaveData returns 21
        /// bytes.
        /// </summary>
        private void CopyWaveData(int sel_strip)
        {
            int outTimes = 0;
            int remindLed = 0;
            int offset = 0;
            int i;

            byte[] ledBuff = new byte[8];
            byte[] WaveBuff = new byte[STRIP0_MAX_DATA_BYTES];

            // For 40 LEDs: 5 full copies and 5 leftover LEDs, i.e. 105 + 15 = 120 bytes.
            outTimes = (int)STRIP0_MAX_LED_COUNT / 7;
            remindLed = (int)STRIP0_MAX_LED_COUNT % 7;

            byte[] ledResult = DStrip0_WavObj.GetWaveData();

            int _localLen = ledResult.Length;

            for (i = 0; i < outTimes; i++)
            {
                Array.Copy(ledResult, 0, WaveBuff, offset, _localLen);
                offset += _localLen;
            }
            Array.Copy(ledResult, 0, WaveBuff, offset, remindLed * 3);
            
            // Mode 1 writes; ledBuff is only a placeholder for the unused output argument.
            access_display_buffer(LED_Strip.Strip_0, 1, WaveBuff, ref ledBuff);    

        }

        /// <summary>
        /// rw 0 copies the display buffer into OutData; any other value copies InData into it. Both
        /// copy STRIP0_MAX_DATA_BYTES, so each array must be at least that long.
        /// </summary>
        private void access_display_buffer(LED_Strip Strip, int rw, byte[] InData, ref byte[] OutData)
        {
            bool    _lockTaken = false;
            try
            {
                Monitor.Enter(display_buff_token, ref _lockTaken);
                // The lock is taken with the lockTaken pattern, so Exit runs only when Enter
                // succeeded, even if an exception is thrown.
                if (rw == 0)  // read
                {
                    Array.Copy(strip0_display_buff, OutData, STRIP0_MAX_DATA_BYTES);
                }
                else  // write
                {
                    Array.Copy(InData, strip0_display_buff, STRIP0_MAX_DATA_BYTES);
                }
            }
            finally
            {
                if (_lockTaken)
                    Monitor.Exit(display_buff_token);
            }
        }

        /// <summary>
        /// Sends one frame in packets: byte 1 strip, bytes 2..3 the byte offset (low byte first),
        /// byte 4 the data length, and up to 57 data bytes from byte 5. Write results are not
        /// checked.
        /// </summary>
        private void Out_LED(LED_Strip lstrip, byte[] lBuf)
        {
            int     i;
            int     r;
            int     pos    = 0;

            byte[]  tmp_buf = new byte[64];

            // For 40 LEDs (120 bytes) two packets go out, at offsets 0 and 57.
            for (i = 0; i < times1; i++)
            {
                System.Array.Clear(tmp_buf, 0, tmp_buf.Length);
                tmp_buf[0] = m_reportId;
                tmp_buf[1] = (byte)lstrip;
                tmp_buf[2] = (byte)(pos & 0xFF);
                tmp_buf[3] = (byte)(pos >> 8 & 0xFF);
                tmp_buf[4] = 0x39;
                Array.Copy(lBuf, pos, tmp_buf, 5, 0x39);   //57-byte
                r = LedLib2.IT8297.InvkGHidApi.WriteDataToDevice(m_vid, m_pid, controlTarget, tmp_buf, FeatureLength);
                pos += 57;
            }

            // The last packet always goes out, even with length 0; for 120 bytes it carries 6
            // bytes from offset 114.
            System.Array.Clear(tmp_buf, 0, tmp_buf.Length);
            tmp_buf[0] = m_reportId;
            tmp_buf[1] = (byte)lstrip;
            tmp_buf[2] = (byte)(pos & 0xFF);
            tmp_buf[3] = (byte)(pos >> 8 & 0xFF);
            tmp_buf[4] = (byte)iLed2;
            Array.Copy(lBuf, pos, tmp_buf, 5, iLed2);
            r = LedLib2.IT8297.InvkGHidApi.WriteDataToDevice(m_vid, m_pid, controlTarget, tmp_buf, FeatureLength);
        }

        /// <summary>
        /// Saves strip, mode and step for Apply; strips other than Strip_0 are ignored and keep the
        /// earlier parameters.
        /// </summary>
        private void SetDStripParam(LED_Strip _strip, LMode_8297 _LMode, int iSp)
        {
            switch (_strip)
            {
                case LED_Strip.Strip_0:
                    break;
                default:
                    return;
            }
            paramStrip0 = new ModeParam(_strip, _LMode, iSp);
        }

        /// <summary>
        /// Rebuilds the seven rainbow entries in the order that scenario characters '0'..'6' index,
        /// all at the given brightness.
        /// </summary>
        private void InitRainbowColorData(int _brightness)
        {
            if (lstRainbow != null && lstRainbow.Count > 0)
            {
                lstRainbow.Clear();
            }
            myColorObj_Old red = new myColorObj_Old(0xFF, 0, 0, _brightness);
            lstRainbow.Add(red);
            myColorObj_Old orange = new myColorObj_Old(0xFF, 0x7F, 0, _brightness);
            lstRainbow.Add(orange);
            myColorObj_Old yellow = new myColorObj_Old(0xFF, 0xFF, 0, _brightness);
            lstRainbow.Add(yellow);
            myColorObj_Old gree = new myColorObj_Old(0x00, 0xFF, 0, _brightness);
            lstRainbow.Add(gree);
            myColorObj_Old blue = new myColorObj_Old(0x00, 0x00, 0xFF, _brightness);
            lstRainbow.Add(blue);
            myColorObj_Old indigo = new myColorObj_Old(0x4B, 0x00, 0x82, _brightness);
            lstRainbow.Add(indigo);
            myColorObj_Old purple = new myColorObj_Old(0x94, 0x00, 0xD3, _brightness);
            lstRainbow.Add(purple);
        }

        /// <summary>
        /// Marshals setting_data into a report with the command at byte 1 and the structure from
        /// byte 2. With −1 it writes both outputs; otherwise it writes only division iDivis.
        /// </summary>
        private uint write_to_mcu(int iDivis = -1)
        {
            uint    uRet = 0;
            int     r = 0; //result
            int     struct_size;
            byte[]  td;
            IntPtr  tptr;
            try
            {
                // The marshalled size must fit in 62 bytes, or the copy into the 64-byte report
                // throws and the catch returns 4317.
                struct_size = Marshal.SizeOf(typeof(DataFormat_8297));
                td = new byte[struct_size];
                tptr = Marshal.AllocHGlobal(struct_size);
                Marshal.StructureToPtr(setting_data, tptr, true);
                Marshal.Copy(tptr, td, 0, struct_size);
                Marshal.FreeHGlobal(tptr);
                System.Array.Clear(setting_buf, 0, setting_buf.Length);
                setting_buf[0] = m_reportId;
                // Byte 2 is then overwritten by the output mask, so the structure's first byte
                // never reaches the device.
                Array.Copy(td, 0, setting_buf, 2, td.Length);
                if (iDivis == -1)   //Monitor
                {
                    // Monitor mode sends the same block twice: command 32 with mask 1, then
                    // command 33 with mask 2.
                    for (int i = 0; i < 2; i++)
                    {
                        setting_buf[1] = (byte)(GROUP_LED_COUT+i);
                        setting_buf[2] = (byte)(1 << i);
                        r = LedLib2.IT8297.InvkGHidApi.WriteDataToDevice(m_vid, m_pid, controlTarget, setting_buf, FeatureLength);
                    }
                }
                else
                {
                    // Division 0 gives command 32 and mask 1; division 1 gives command 33 and mask
                    // 2.
                    setting_buf[1] = (byte)(GROUP_LED_COUT + iDivis);
                    setting_buf[2] = (byte)Math.Pow(2, iDivis);
                    r = LedLib2.IT8297.InvkGHidApi.WriteDataToDevice(m_vid, m_pid, controlTarget, setting_buf, FeatureLength);

                }

                // Only the last write's result is checked.
                if (r != 1)
                {
                    uRet = ERROR_INVALID_OPERATION;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex258]: write_to_mcu(), " + ex.Message, true);
                uRet = ERROR_INVALID_OPERATION;
            }
            return uRet;
        }

        /// <summary>
        /// Sends command 0x28 with an apply bit. In digital mode it then starts the frame threads
        /// with the stored paramStrip0, and it returns 4317 only when the write returns 0.
        /// </summary>
        public uint Apply(int iApplyBit)
        {
            int r = 0; //result
            byte[] MCUsend = new byte[64];

            if (uConnected == ERROR_INVALID_OPERATION)
                return ERROR_INVALID_OPERATION;

            MCUsend[0] = m_reportId;
            MCUsend[1] = 0x28;
            // −1 is changed to 3; otherwise a selected digital mode forces 1, whatever value was
            // passed.
            if (iApplyBit == -1)    //Upgrade mode
            {
                iApplyBit = 3;
            }
            else if (bSetDigitalMode_0)
            {
                iApplyBit = 1;
            }
            MCUsend[2] = (byte)iApplyBit;  //1=>0xcc2801,2=>0xcc2802,3=>0xcc2803
            r = LedLib2.IT8297.InvkGHidApi.WriteDataToDevice(m_vid, m_pid, controlTarget, MCUsend, FeatureLength);

            // The threads start even if the write failed; paramStrip0 must have been set by an
            // earlier Set_Digital_LED_Strip.
            if (bSetDigitalMode_0)
            {
                Start_DLED_Effect(paramStrip0.ledstrip, paramStrip0.mode, paramStrip0.speed);
            }
            if (bClearParam)
                bClearParam = false;

            if (r == 0)
            {
                return ERROR_INVALID_OPERATION;
            }
            return 0;
        }

        /// <summary>
        /// Starts the show and update threads for a digital mode on strip 0. Other strips succeed
        /// without doing anything, and unlisted modes such as Explode return 4317.
        /// </summary>
        public uint Start_DLED_Effect(LED_Strip _strip, LMode_8297 _mode, int _Speed)
        {
            uint uRet = 0;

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
                    if (_strip == LED_Strip.Strip_0)
                    {
                        // Flags are reset before the threads start, so neither thread exits on its
                        // first check.
                        ThreadStop = false;

                        ShowFrameThd = new Thread(show_frame_thread);
                        ShowFrameThd.IsBackground = true;
                        UpdateFrameThd = new Thread(udpate_frame_thread);
                        UpdateFrameThd.IsBackground = true;

                        // Both threads get the same parameters; speed is the frame step in ms.
                        ModeParam param = new ModeParam(_strip, _mode, _Speed);
                        Thread0 = true;
                        ShowFrameThd.Start(param);
                        UpdateFrameThd.Start(param);
                    }
                    break;

                case LMode_8297.Explode:
                default:
                    return ERROR_INVALID_OPERATION;
            }
            return uRet;
        }

        /// <summary>
        /// Sends the display buffer to the strip repeatedly, pausing 50 ms after each frame, until
        /// ThreadStop is set or Thread0 is cleared.
        /// </summary>
        private void show_frame_thread(object _obj)
        {
            int                 _length = 0;

            ModeParam           param = (ModeParam)_obj;
            LED_Strip           _strip = param.ledstrip;
            byte[] _tBuf;
            byte[] _rBuf = new byte[8];

            switch (_strip)
            {
                case LED_Strip.Strip_0:
                    _length = (int)STRIP0_MAX_LED_COUNT;
                    // The local buffer matches the display buffer's size, so the copy in
                    // access_display_buffer fits.
                    _tBuf = new byte[_length*3];
                    break;
                default:
                    return;
            }

            // The read goes through the lock, so a frame is never sent while half updated.
            while (Thread0)
            {
                switch (_strip)
                {
                    case LED_Strip.Strip_0:
                        access_display_buffer(_strip, 0, _rBuf, ref _tBuf);
                        Out_LED(_strip, _tBuf);
                        Thread.Sleep(50);
                        break;
                    default:
                        break;
                }

                // quit when thread stopped
                if (ThreadStop)
                {
                    return;
                }
            }

        }

        /// <summary>
        /// Advances the animation: each tick it regenerates the wave or writes the next scene frame
        /// into the display buffer, wrapping to frame 0 after the last.
        /// </summary>
        private void udpate_frame_thread(object _obj)
        {
            ModeParam       param = (ModeParam)_obj;
            LED_Strip       _strip = param.ledstrip;
            int             tSpLen = param.speed;
            int             _nLength = 0;

            byte[] _rBuf = new byte[8];
            
            // Curved_27 doubles the step, e.g. a 140 ms ColorRain step becomes 280 ms.
            if(mModel == MonitorModel.Curved_27)
            {
                tSpLen *= 2;
            }
            while (Thread0)
            {
                switch (_strip)
                {
                    case LED_Strip.Strip_0:
                        // SWave frames come from the wave object at each tick; the other modes
                        // replay the prebuilt lstDLedScene frames.
                        if (param.mode == LMode_8297.SWave)
                        {
                            CopyWaveData(0);
                        }

                        else
                        {
                            byte[] _ScenBuf = lstDLedScene[_nLength];
                            access_display_buffer(_strip, 1, _ScenBuf, ref _rBuf);
                            // With 4 frames the index runs 0, 1, 2, 3, 0, …
                            if (_nLength < (lstDLedScene.Count - 1))
                            {
                                _nLength++;
                            }
                            else
                            {
                                _nLength = 0;
                            }
                        }
                        Thread.Sleep(tSpLen);
                        break;
                    default:
                        break;
                }

                // quit when thread stopped
                if (ThreadStop)
                {
                    return;
                }
            }

        }
        /// <summary>
        /// Set by LoadSpeedValFromXml only after every section loads without an exception.
        /// </summary>
        public static bool bSpXmlLoaded2 = false;
        /// <summary>
        /// Static path to sp.xml, set by the first connected instance; it is shared because
        /// LoadSpeedValFromXml is static.
        /// </summary>
        private static string spXml2 = "";

        /// <summary>
        /// Passed by value to both frame threads and kept in paramStrip0; speed is the frame step
        /// in ms.
        /// </summary>
        private struct ModeParam
        {
            public LED_Strip    ledstrip;
            public LMode_8297   mode;
            public int          speed;
            public ModeParam(LED_Strip _lstrip, LMode_8297 _m, int _sp)
            {
                ledstrip = _lstrip;
                mode = _m;
                speed = _sp;
            }
        }
    }
}
