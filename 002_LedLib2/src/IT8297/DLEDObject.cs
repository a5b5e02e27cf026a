/*
 * Drives the per-LED colors of up to four LED strips through a HID device by cycling precomputed
 * 60-byte color frames. InitDLEDeffect, Init_DGStaticMode or Init_DGPulseMode builds a strip's
 * frames from a mode, colors and brightness, and most modes expand a pattern read from an embedded
 * XML resource. StartLEDeffect then runs one updater thread per selected strip, which copies its
 * next frame into that strip's staging buffer under the strip's lock. A single output thread
 * copies the selected staging buffers into a shared 240-byte image every 20 ms and writes each
 * strip's slice to the device in two packets.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Reflection;
using Norrano;

namespace LedLib2.IT8297
{
    public class DLEDObject
    {
        /// <summary>
        /// Strip identifier given to the constructor; inner_out_led casts it to a byte and puts it
        /// in the second byte of every packet.
        /// </summary>
        public LED_Strip DLed { get; private set; }

        internal const uint ERROR_SUCCESS = 0;
        /// <summary>
        /// Returned by InitDLEDeffect for an unknown strip or mode. GetScenario returns it for a
        /// failed XML load or a group size below 1.
        /// </summary>
        internal const uint ERROR_INVALID_OPERATION = 4317;
        /// <summary>
        /// Four strips of 60 bytes each: 4 × 60 = 240, which is the last StripOffset entry (180)
        /// plus one strip.
        /// </summary>
        internal const int DISPLAY_BUFFER_SIZE = 240;
        internal const int STRIP_MAX_LED_COUNT = 20;
        /// <summary>
        /// Three bytes per LED, so 3 × 20 = 60 bytes per strip frame; every frame in the lists and
        /// every staging buffer uses this size.
        /// </summary>
        internal const int STRIP_BUFFER_SIZE = 3 * STRIP_MAX_LED_COUNT;

        /// <summary>
        /// First byte of every HID packet that inner_out_led builds.
        /// </summary>
        private byte m_reportId = 0xCC;

        /// <summary>
        /// Output image for all four strips, each occupying the 60 bytes that start at
        /// StripOffset[strip]; show_frame_thread fills it from the staging buffers and
        /// inner_out_led sends from it.
        /// </summary>
        private byte[] g_display_buffer = new byte[DISPLAY_BUFFER_SIZE];

        /// <summary>
        /// Staging buffers written by the updater threads and read by the output thread; each one
        /// is touched only inside a lock on the matching display_buff_tokenN.
        /// </summary>
        private byte[] display_buffer0 = new byte[STRIP_BUFFER_SIZE];
        private byte[] display_buffer1 = new byte[STRIP_BUFFER_SIZE];
        private byte[] display_buffer2 = new byte[STRIP_BUFFER_SIZE];
        private byte[] display_buffer3 = new byte[STRIP_BUFFER_SIZE];

        /// <summary>
        /// Reused for every packet; only show_frame_thread sends, through Out_LED. 64 bytes hold a
        /// 5-byte header plus up to 57 data bytes.
        /// </summary>
        private byte[] HID_Package = new byte[64];
        private byte[] tmpBuf = new byte[STRIP_BUFFER_SIZE];
        /// <summary>
        /// Placeholder passed as InData on reads, where access_display_buffer does not use it.
        /// </summary>
        private byte[] NullBuf = new byte[8];

        /// <summary>
        /// Per-strip scratch that CopyWaveData assembles before publishing it to the staging
        /// buffer; it is never cleared, so bytes beyond the copied range keep whatever they held
        /// before.
        /// </summary>
        private byte[] strip0_wave_buff = new byte[STRIP_BUFFER_SIZE];
        private byte[] strip1_wave_buff = new byte[STRIP_BUFFER_SIZE];
        private byte[] strip2_wave_buff = new byte[STRIP_BUFFER_SIZE];
        private byte[] strip3_wave_buff = new byte[STRIP_BUFFER_SIZE];

        private ushort m_vid = 0x048D;
        private ushort m_pid = 0x8297;
        /// <summary>
        /// Device handle from the constructor, passed with the vendor and product IDs to every
        /// write.
        /// </summary>
        private byte hDevice = 0;

        /// <summary>
        /// Packet count per strip and data byte count of the last packet; the constructor sets them
        /// to 2 and 3, so a 60-byte strip goes out as 57 + 3 bytes.
        /// </summary>
        private int times3 = 1;
        private int iLed3 = 3;
        /// <summary>
        /// Byte offset of each strip within g_display_buffer: 0, 60, 120 and 180.
        /// </summary>
        private int[] StripOffset = new int[] { 0, STRIP_BUFFER_SIZE, (2 * STRIP_BUFFER_SIZE), (3 * STRIP_BUFFER_SIZE) };

        private Thread UpdStrip0Thd;
        private Thread UpdStrip1Thd;
        private Thread UpdStrip2Thd;
        private Thread UpdStrip3Thd;
        private Thread ShowFrameThd;

        /// <summary>
        /// One lock per strip, so that strip's updater thread and the output thread never use
        /// display_bufferN at the same time.
        /// </summary>
        private object display_buff_token0 = new object();
        private object display_buff_token1 = new object();
        private object display_buff_token2 = new object();
        private object display_buff_token3 = new object();

        private RGBCalibration RGBCal = new RGBCalibration();
        /// <summary>
        /// Frame sequences, one per strip; the updater thread plays them in order and wraps back to
        /// index 0.
        /// </summary>
        private List<byte[]> lstDLedScene0 = new List<byte[]>();
        private List<byte[]> lstDLedScene1 = new List<byte[]>();
        private List<byte[]> lstDLedScene2 = new List<byte[]>();
        private List<byte[]> lstDLedScene3 = new List<byte[]>();
        /// <summary>
        /// Seven rainbow colors per strip, indexed 0–6 by the digit tokens of the XML patterns.
        /// </summary>
        private List<myColorObj> lstRainbow0 = new List<myColorObj>(7);
        private List<myColorObj> lstRainbow1 = new List<myColorObj>(7);
        private List<myColorObj> lstRainbow2 = new List<myColorObj>(7);
        private List<myColorObj> lstRainbow3 = new List<myColorObj>(7);
        /// <summary>
        /// LEDs per pattern row, read from the XML node by GetScenario and shared by all strips; it
        /// keeps the value from the most recent XML load.
        /// </summary>
        private int group_led_count;
        /// <summary>
        /// 0 keeps pattern order and any other value reverses each pattern row; every
        /// InitDLEDeffect call sets it, whatever the strip.
        /// </summary>
        private int iDirection2 = 0;
        /// <summary>
        /// When true, the rainbow digit tokens use the foreground color instead. Only the two _Mono
        /// modes set it, and every InitDLEDeffect call resets it first.
        /// </summary>
        private bool bColorToMonoc;

        /// <summary>
        /// Latest settings per strip. The updater threads read mode and lTime from here, and
        /// Init_DGStaticMode and Init_DGPulseMode read the foreground color.
        /// </summary>
        private FBoxLModeParam param_strip0 = new FBoxLModeParam();
        private FBoxLModeParam param_strip1 = new FBoxLModeParam();
        private FBoxLModeParam param_strip2 = new FBoxLModeParam();
        private FBoxLModeParam param_strip3 = new FBoxLModeParam();

        /// <summary>
        /// Wave generators for SWave mode; CopyWaveData reads their data and the updater threads
        /// derive their sleep time from wStep.
        /// </summary>
        private WaveObject Strip0_WavObj = new WaveObject();
        private WaveObject Strip1_WavObj = new WaveObject();
        private WaveObject Strip2_WavObj = new WaveObject();
        private WaveObject Strip3_WavObj = new WaveObject();
        /// <summary>
        /// Used by GetScenario to open the embedded scenario XML.
        /// </summary>
        private Assembly _assembly;

        //单灯器定义
        public DLEDObject(LED_Strip strip, byte hDev, RGBCalibration _rgbCal)
        {
            this.DLed = strip;
            this.hDevice = hDev;
            this.RGBCal = _rgbCal;
            // times3 starts at one packet and gains one more when iLed3 leaves a nonzero
            // remainder; with iLed3 = 3 this gives 2, so inner_out_led sends 57 bytes and then 3.
            this.times3 = 1;
            this.iLed3 = 3;
            if (iLed3 != 0)
            {
                this.times3++;
            }

            this._assembly = Assembly.GetExecutingAssembly();
        }

        //启动特效
        public void StartLEDeffect(byte start_bit)
        {
            // All five thread objects are recreated on every call. Only strips whose bit is set in
            // start_bit (bit 0 for strip0 through bit 3 for strip3) are started. Example: 0x05
            // starts strip0 and strip2, and the others stay unstarted.
            UpdStrip0Thd = new Thread(this.update_strip_frame_thread0);
            // Background threads do not keep the process alive once the foreground threads end.
            UpdStrip0Thd.IsBackground = true;

            UpdStrip1Thd = new Thread(this.update_strip_frame_thread1);
            UpdStrip1Thd.IsBackground = true;

            UpdStrip2Thd = new Thread(this.update_strip_frame_thread2);
            UpdStrip2Thd.IsBackground = true;

            UpdStrip3Thd = new Thread(this.update_strip_frame_thread3);
            UpdStrip3Thd.IsBackground = true;

            ShowFrameThd = new Thread(this.show_frame_thread);
            ShowFrameThd.IsBackground = true;

            if ((start_bit & 0x01) != 0)
            {
                UpdStrip0Thd.Start();
            }
            if ((start_bit & 0x02) != 0)
            {
                UpdStrip1Thd.Start();
            }
            if ((start_bit & 0x04) != 0)
            {
                UpdStrip2Thd.Start();
            }
            if ((start_bit & 0x08) != 0)
            {
                UpdStrip3Thd.Start();
            }

            // The output thread always starts and receives start_bit as a boxed byte. The thread
            // fields are overwritten on each call, so StopLEDeffect has to run before a second
            // call to keep the earlier threads reachable for stopping.
            ShowFrameThd.Start(start_bit);
        }

        //停止特效
        public void StopLEDeffect()
        {
            // Only live threads are aborted and cleared. A thread that has already returned, such
            // as an updater that found an empty frame list, keeps its field reference.
            if ((UpdStrip0Thd != null) && UpdStrip0Thd.IsAlive)
            {
                UpdStrip0Thd.Abort();
                UpdStrip0Thd = null;
            }
            if ((UpdStrip1Thd != null) && UpdStrip1Thd.IsAlive)
            {
                UpdStrip1Thd.Abort();
                UpdStrip1Thd = null;
            }
            if ((UpdStrip2Thd != null) && UpdStrip2Thd.IsAlive)
            {
                UpdStrip2Thd.Abort();
                UpdStrip2Thd = null;
            }
            if ((UpdStrip3Thd != null) && UpdStrip3Thd.IsAlive)
            {
                UpdStrip3Thd.Abort();
                UpdStrip3Thd = null;
            }
            if ((ShowFrameThd != null) && ShowFrameThd.IsAlive)
            {
                ShowFrameThd.Abort();
                ShowFrameThd = null;
            }
        }

        //初始化灯效载入缓冲区
        public uint InitDLEDeffect(SeletStrip selStrip, LMode_8297 _LMode, int _sp_Lv, int _bri_Lv, int fgColor, int bgColor, LEDTime lTime, int _direction = 0)
        {
            // iRet never changes. So once strip and mode are recognized, the method returns
            // ERROR_SUCCESS even if GetScenario fails; the frame list then stays empty.
            uint iRet = ERROR_SUCCESS;

            string xml_node = "";

            // Both integers are read as packed ARGB. The colors are then scaled by _bri_Lv through
            // myColorObj, which also receives the calibration.
            System.Drawing.Color _fg_color = UIntToColor((uint)fgColor);
            System.Drawing.Color _bg_color = UIntToColor((uint)bgColor);

            myColorObj fgCObj = new myColorObj(_fg_color.R, _fg_color.G, _fg_color.B, _bri_Lv, RGBCal);
            myColorObj bgCObj = new myColorObj(_bg_color.R, _bg_color.G, _bg_color.B, _bri_Lv, RGBCal);

            // Both fields are shared by all strips, but GetScenario reads them later in this same
            // call, so they only shape the frames built for the strip given here.
            bColorToMonoc = false;
            iDirection2 = _direction;

            // The strip's old frames are dropped first. An unknown strip returns before any
            // per-strip state changes; only the two shared fields above have been reset by then.
            switch (selStrip)
            {
                case SeletStrip.strip0:
                    if (lstDLedScene0.Count > 0)
                    {
                        lstDLedScene0.Clear();
                    }
                    break;
                case SeletStrip.strip1:
                    if (lstDLedScene1.Count > 0)
                    {
                        lstDLedScene1.Clear();
                    }
                    break;
                case SeletStrip.strip2:
                    if (lstDLedScene2.Count > 0)
                    {
                        lstDLedScene2.Clear();
                    }
                    break;
                case SeletStrip.strip3:
                    if (lstDLedScene3.Count > 0)
                    {
                        lstDLedScene3.Clear();
                    }
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            // Picks the XML node for the mode and prepares any mode-specific data. An unknown mode
            // returns ERROR_INVALID_OPERATION after the strip's frame list has already been
            // cleared.
            switch (_LMode)
            {
                // SWave needs no XML. It stores the parameters, initializes the strip's wave
                // object and publishes the first wave frame to the staging buffer right away.
                case LMode_8297.SWave:
                    {
                        switch (selStrip)
                        {
                            case SeletStrip.strip0:
                                param_strip0.SetMembers(selStrip, _LMode, fgColor, bgColor, _sp_Lv, _bri_Lv, lTime, RGBCal);
                                Strip0_WavObj.Init_Data(_bri_Lv, _sp_Lv, 1, RGBCal);
                                CopyWaveData(selStrip);
                                break;
                            case SeletStrip.strip1:
                                param_strip1.SetMembers(selStrip, _LMode, fgColor, bgColor, _sp_Lv, _bri_Lv, lTime, RGBCal);
                                Strip1_WavObj.Init_Data(_bri_Lv, _sp_Lv, 1, RGBCal);
                                CopyWaveData(selStrip);
                                break;
                            case SeletStrip.strip2:
                                param_strip2.SetMembers(selStrip, _LMode, fgColor, bgColor, _sp_Lv, _bri_Lv, lTime, RGBCal);
                                Strip2_WavObj.Init_Data(_bri_Lv, _sp_Lv, 1, RGBCal);
                                CopyWaveData(selStrip);
                                break;
                            case SeletStrip.strip3:
                                param_strip3.SetMembers(selStrip, _LMode, fgColor, bgColor, _sp_Lv, _bri_Lv, lTime, RGBCal);
                                Strip3_WavObj.Init_Data(_bri_Lv, _sp_Lv, 1, RGBCal);
                                CopyWaveData(selStrip);
                                break;
                        }
                    }
                    break;
                case LMode_8297.StarSlide:
                    xml_node = "scenario/mode_B_star_slide";
                    break;
                case LMode_8297.SMeteor:
                    xml_node = "scenario/mode_D_meteor";
                    break;
                case LMode_8297.Shaking:
                    xml_node = "scenario/mode_E_shaking";
                    break;
                // Rainbow modes fill the strip's seven colors before GetScenario runs, because
                // GetScenario copies that list and indexes it with the pattern digits.
                case LMode_8297.Recover:
                    xml_node = "scenario/mode_F_recover";
                    switch (selStrip)
                    {
                        case SeletStrip.strip0:
                            InitRainbowColorData(_bri_Lv, ref lstRainbow0);
                            break;
                        case SeletStrip.strip1:
                            InitRainbowColorData(_bri_Lv, ref lstRainbow1);
                            break;
                        case SeletStrip.strip2:
                            InitRainbowColorData(_bri_Lv, ref lstRainbow2);
                            break;
                        case SeletStrip.strip3:
                            InitRainbowColorData(_bri_Lv, ref lstRainbow3);
                            break;
                    }
                    break;
                case LMode_8297.DoubleMeteor:
                    xml_node = "scenario/mode_G_double_meteor";
                    break;
                case LMode_8297.ColorStack:
                    xml_node = "scenario/mode_H_color_stack";
                    switch (selStrip)
                    {
                        case SeletStrip.strip0:
                            InitRainbowColorData(_bri_Lv, ref lstRainbow0);
                            break;
                        case SeletStrip.strip1:
                            InitRainbowColorData(_bri_Lv, ref lstRainbow1);
                            break;
                        case SeletStrip.strip2:
                            InitRainbowColorData(_bri_Lv, ref lstRainbow2);
                            break;
                        case SeletStrip.strip3:
                            InitRainbowColorData(_bri_Lv, ref lstRainbow3);
                            break;
                    }
                    break;
                // Mono variants share the colored pattern node but set bColorToMonoc, so the digit
                // tokens fall back to the foreground color and the rainbow list is left untouched.
                case LMode_8297.ColorStack_Mono:
                    bColorToMonoc = true;
                    xml_node = "scenario/mode_H_color_stack";
                    break;
                case LMode_8297.ColorRain:
                    xml_node = "scenario/mode_J_color_rain";
                    switch (selStrip)
                    {
                        case SeletStrip.strip0:
                            InitRainbowColorData(_bri_Lv, ref lstRainbow0);
                            break;
                        case SeletStrip.strip1:
                            InitRainbowColorData(_bri_Lv, ref lstRainbow1);
                            break;
                        case SeletStrip.strip2:
                            InitRainbowColorData(_bri_Lv, ref lstRainbow2);
                            break;
                        case SeletStrip.strip3:
                            InitRainbowColorData(_bri_Lv, ref lstRainbow3);
                            break;
                    }
                    break;
                case LMode_8297.ColorRain_Mono:
                    bColorToMonoc = true;
                    xml_node = "scenario/mode_J_color_rain";
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            // Saves the parameters, a second time for SWave, and builds the frame list. For SWave,
            // GetScenario skips the XML, so the list stays empty and the updater thread uses
            // CopyWaveData instead.
            switch (selStrip)
            {
                case SeletStrip.strip0:
                    param_strip0.SetMembers(selStrip, _LMode, fgColor, bgColor, _sp_Lv, _bri_Lv, lTime, RGBCal);
                    GetScenario(selStrip, _LMode, xml_node, fgCObj, bgCObj, ref lstDLedScene0);
                    break;
                case SeletStrip.strip1:
                    param_strip1.SetMembers(selStrip, _LMode, fgColor, bgColor, _sp_Lv, _bri_Lv, lTime, RGBCal);
                    GetScenario(selStrip, _LMode, xml_node, fgCObj, bgCObj, ref lstDLedScene1);
                    break;
                case SeletStrip.strip2:
                    param_strip2.SetMembers(selStrip, _LMode, fgColor, bgColor, _sp_Lv, _bri_Lv, lTime, RGBCal);
                    GetScenario(selStrip, _LMode, xml_node, fgCObj, bgCObj, ref lstDLedScene2);
                    break;
                case SeletStrip.strip3:
                    param_strip3.SetMembers(selStrip, _LMode, fgColor, bgColor, _sp_Lv, _bri_Lv, lTime, RGBCal);
                    GetScenario(selStrip, _LMode, xml_node, fgCObj, bgCObj, ref lstDLedScene3);
                    break;
            }

            return iRet;
        }

        //处理静态模式
        public void Init_DGStaticMode(SeletStrip strip)
        {
            byte[] buff;
            byte[] _buff = new byte[STRIP_BUFFER_SIZE]; //temp变量
            int i, pos;

            // Every strip case builds the same solid frame; only the source parameters differ.
            int offset = StripOffset[(int)strip];

            switch (strip)
            {
                case SeletStrip.strip0:
                    buff = param_strip0.FgCObj.GetArray();
                    // Repeats the 3-byte foreground color 20 times; a color array {10,20,30}
                    // yields 10,20,30,10,20,30,… across 60 bytes.
                    for (i = 0, pos = 0; i < STRIP_MAX_LED_COUNT; i++, pos += 3)
                    {
                        System.Array.Copy(buff, 0, _buff, pos, 3);
                    }
                    // Written straight into the output image at the strip's offset (120 for
                    // strip2), bypassing the staging buffer and its lock. show_frame_thread
                    // overwrites this slice with display_bufferN for every strip whose bit was
                    // started.
                    System.Array.Copy(_buff, 0, g_display_buffer, offset, STRIP_BUFFER_SIZE);
                    break;
                case SeletStrip.strip1:
                    buff = param_strip1.FgCObj.GetArray();
                    for (i = 0, pos = 0; i < STRIP_MAX_LED_COUNT; i++, pos += 3)
                    {
                        System.Array.Copy(buff, 0, _buff, pos, 3);
                    }
                    System.Array.Copy(_buff, 0, g_display_buffer, offset, STRIP_BUFFER_SIZE);
                    break;
                case SeletStrip.strip2:
                    buff = param_strip2.FgCObj.GetArray();
                    for (i = 0, pos = 0; i < STRIP_MAX_LED_COUNT; i++, pos += 3)
                    {
                        System.Array.Copy(buff, 0, _buff, pos, 3);
                    }
                    System.Array.Copy(_buff, 0, g_display_buffer, offset, STRIP_BUFFER_SIZE);
                    break;
                case SeletStrip.strip3:
                    buff = param_strip3.FgCObj.GetArray();
                    for (i = 0, pos = 0; i < STRIP_MAX_LED_COUNT; i++, pos += 3)
                    {
                        System.Array.Copy(buff, 0, _buff, pos, 3);
                    }
                    System.Array.Copy(_buff, 0, g_display_buffer, offset, STRIP_BUFFER_SIZE);
                    break;
            }
        }

        //处理呼吸模式
        public void Init_DGPulseMode(SeletStrip strip)
        {
            // Builds a fade-out: the foreground's hue and saturation are kept while lightness
            // steps from 0.5 toward 0 in 0.01 steps, giving about 50 frames. The updater thread
            // then wraps from the darkest frame back to the brightest.
            double amount = 0.01;
            double h = 0, s = 0, l = 0;
            double i = 0.0;
            byte[] buff = new byte[3];
            byte[] _buff = new byte[STRIP_BUFFER_SIZE];
            int k, pos;

            int iStrip = (int)strip;

            switch (strip)
            {
                case SeletStrip.strip0:
                    // iFgColor is decoded as packed ARGB. The computed lightness l is not used,
                    // because the loop supplies its own.
                    ColorUtil.RGB2HSL(Color.FromArgb(param_strip0.iFgColor), out h, out s, out l);
                    lstDLedScene0.Clear();
                    for (i = 0.5; i >= 0.0; i -= amount)
                    {
                        Color c = ColorUtil.HSL2RGB(h, s, i);
                        myColorObj objc = new myColorObj(c, RGBCal);
                        buff = objc.GetArray();
                        // Each frame is one color repeated across all 20 LEDs.
                        lstDLedScene0.Add(FillStripFrame(buff));
                    }
                    // For strip0 only, the brightest frame is also placed in the output image, so
                    // it can be sent before the updater thread writes anything.
                    for (k = 0, pos = 0; k < STRIP_MAX_LED_COUNT; k++, pos += 3)
                    {
                        System.Array.Copy(lstDLedScene0[0], 0, _buff, pos, 3);
                    }
                    System.Array.Copy(_buff, 0, g_display_buffer, iStrip, STRIP_BUFFER_SIZE);
                    break;
                case SeletStrip.strip1:
                    ColorUtil.RGB2HSL(Color.FromArgb(param_strip1.iFgColor), out h, out s, out l);
                    lstDLedScene1.Clear();
                    for (i = 0.5; i >= 0.0; i -= amount)
                    {
                        Color c = ColorUtil.HSL2RGB(h, s, i);
                        myColorObj objc = new myColorObj(c, RGBCal);
                        objc.Set(c);
                        buff = objc.GetArray();
                        lstDLedScene1.Add(FillStripFrame(buff));
                    }
                    break;
                case SeletStrip.strip2:
                    ColorUtil.RGB2HSL(Color.FromArgb(param_strip2.iFgColor), out h, out s, out l);
                    lstDLedScene2.Clear();
                    for (i = 0.5; i >= 0.0; i -= amount)
                    {
                        Color c = ColorUtil.HSL2RGB(h, s, i);
                        myColorObj objc = new myColorObj(c, RGBCal);
                        objc.Set(c);
                        buff = objc.GetArray();
                        lstDLedScene2.Add(FillStripFrame(buff));
                    }
                    break;
                case SeletStrip.strip3:
                    ColorUtil.RGB2HSL(Color.FromArgb(param_strip3.iFgColor), out h, out s, out l);
                    lstDLedScene3.Clear();
                    for (i = 0.5; i >= 0.0; i -= amount)
                    {
                        Color c = ColorUtil.HSL2RGB(h, s, i);
                        myColorObj objc = new myColorObj(c, RGBCal);
                        objc.Set(c);
                        buff = objc.GetArray();
                        lstDLedScene3.Add(FillStripFrame(buff));
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns a new 60-byte frame with the first three bytes of color repeated for each of the
        /// 20 LEDs; color must hold at least three bytes.
        /// </summary>
        private byte[] FillStripFrame(byte[] color)
        {
            byte[] frame = new byte[STRIP_BUFFER_SIZE];
            for (int pos = 0; pos < STRIP_BUFFER_SIZE; pos += 3)
            {
                System.Array.Copy(color, 0, frame, pos, 3);
            }
            return frame;
        }

        //复制波型
        private void CopyWaveData(SeletStrip sStrip)
        {
            int wave = 0;
            int stableLedcount = 0;
            int tmpLength = 0;
            int i;
            int to_copyLength = 0;

            // One full copy of the wave data is followed by its first 8 LEDs (24 bytes). The total
            // must fit in 60 bytes: a 36-byte wave (12 LEDs) plus 24 bytes fills the strip
            // exactly. The wave data must also hold at least 24 bytes.
            wave = 1;
            stableLedcount = 8;

            byte[] _buff;

            switch (sStrip)
            {
                case SeletStrip.strip0:
                    _buff = Strip0_WavObj.GetWaveData1();
                    to_copyLength = _buff.Length;
                    for (i = 0; i < wave; i++)
                    {
                        // tmpLength starts at 0 on every call, so each call rebuilds the scratch
                        // buffer from its beginning.
                        System.Array.Copy(_buff, 0, strip0_wave_buff, tmpLength, to_copyLength);
                        tmpLength += to_copyLength;
                    }
                    System.Array.Copy(_buff, 0, strip0_wave_buff, tmpLength, stableLedcount * 3);
                    // Publishing goes through the strip's lock, so the output thread never copies
                    // a half-written frame.
                    access_display_buffer(sStrip, AccessBuffer.Write, strip0_wave_buff);
                    break;
                case SeletStrip.strip1:
                    _buff = Strip1_WavObj.GetWaveData1();
                    to_copyLength = _buff.Length;
                    for (i = 0; i < wave; i++)
                    {
                        System.Array.Copy(_buff, 0, strip1_wave_buff, tmpLength, to_copyLength);
                        tmpLength += to_copyLength;
                    }
                    System.Array.Copy(_buff, 0, strip1_wave_buff, tmpLength, stableLedcount * 3);
                    access_display_buffer(sStrip, AccessBuffer.Write, strip1_wave_buff);
                    break;
                case SeletStrip.strip2:
                    _buff = Strip2_WavObj.GetWaveData1();
                    to_copyLength = _buff.Length;
                    for (i = 0; i < wave; i++)
                    {
                        System.Array.Copy(_buff, 0, strip2_wave_buff, tmpLength, to_copyLength);
                        tmpLength += to_copyLength;
                    }
                    System.Array.Copy(_buff, 0, strip2_wave_buff, tmpLength, stableLedcount * 3);
                    access_display_buffer(sStrip, AccessBuffer.Write, strip2_wave_buff);
                    break;
                case SeletStrip.strip3:
                    _buff = Strip3_WavObj.GetWaveData1();
                    to_copyLength = _buff.Length;
                    for (i = 0; i < wave; i++)
                    {
                        System.Array.Copy(_buff, 0, strip3_wave_buff, tmpLength, to_copyLength);
                        tmpLength += to_copyLength;
                    }
                    System.Array.Copy(_buff, 0, strip3_wave_buff, tmpLength, stableLedcount * 3);
                    access_display_buffer(sStrip, AccessBuffer.Write, strip3_wave_buff);
                    break;
            }
        }

        //彩虹颜色
        private void InitRainbowColorData(int _brightness_Lv, ref List<myColorObj> lstArray)
        {
            // Clearing first keeps the list at exactly seven entries across repeated inits, so
            // indices 0–6 keep mapping to red through violet in this order.
            if (lstArray.Count > 0) lstArray.Clear();

            // Each color is scaled by the same brightness level and calibration as the foreground
            // and background colors.
            myColorObj _red = new myColorObj(255, 0, 0, _brightness_Lv, RGBCal);
            lstArray.Add(_red);

            myColorObj _orange = new myColorObj(255, 127, 0, _brightness_Lv, RGBCal);
            lstArray.Add(_orange);

            myColorObj _yellow = new myColorObj(255, 255, 0, _brightness_Lv, RGBCal);
            lstArray.Add(_yellow);

            myColorObj _green = new myColorObj(0, 255, 0, _brightness_Lv, RGBCal);
            lstArray.Add(_green);

            myColorObj _blue = new myColorObj(0, 0, 255, _brightness_Lv, RGBCal);
            lstArray.Add(_blue);

            myColorObj _indigo = new myColorObj(75, 0, 130, _brightness_Lv, RGBCal);
            lstArray.Add(_indigo);

            myColorObj _violet = new myColorObj(148, 0, 211, _brightness_Lv, RGBCal);
            lstArray.Add(_violet);
        }

        /// <summary>
        /// Unpacks ARGB from the high byte down; each byte cast keeps only the low 8 bits of its
        /// shift. Example: 0xFF336699 gives A=255, R=0x33, G=0x66, B=0x99.
        /// </summary>
        private System.Drawing.Color UIntToColor(uint _uColor)
        {
            byte a = (byte)(_uColor >> 24);
            byte r = (byte)(_uColor >> 16);
            byte g = (byte)(_uColor >> 8);
            byte b = (byte)(_uColor >> 0);
            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Turns the pattern strings of one XML node into full strip frames appended to lstArray,
        /// one frame per child element in document order. SWave and DWave1 read nothing, add no
        /// frame and return ERROR_SUCCESS.
        /// </summary>
        private uint GetScenario(SeletStrip sStrip, LMode_8297 ledMode, string xml_node, myColorObj fgColor, myColorObj bgColor, ref List<byte[]> lstArray)
        {
            uint iRet = ERROR_SUCCESS;

            int to_copyTitme = 0;
            int remainder = 0;
            List<string> lstContent = new List<string>();

            switch (ledMode)
            {
                case LMode_8297.SWave:
                case LMode_8297.DWave1:
                    break;
                default:
                    try
                    {
                        // The scenario comes from an embedded resource. A missing resource, a
                        // missing node or a bad group_led_count attribute throws inside this try;
                        // the exception is logged and ERROR_INVALID_OPERATION is returned with
                        // lstArray unchanged.
                        StreamReader rdXml = new StreamReader(_assembly.GetManifestResourceStream("LedLib2.XmlResource.Scenario_Fanbox.xml"));
                        XmlReaderSettings rdSetting = new XmlReaderSettings();
                        // Skipping comments keeps them out of ChildNodes, where the loop below
                        // casts every child to XmlElement.
                        rdSetting.IgnoreComments = true;
                        using (XmlReader reader = XmlReader.Create(rdXml, rdSetting))
                        {
                            XmlDocument document = new XmlDocument();
                            document.Load(reader);
                            XmlNode node = document.SelectSingleNode(xml_node);
                            XmlElement nodeElements = ((XmlElement)node);
                            // group_led_count is the number of 2-character tokens read from each
                            // content string.
                            string m_group_led_count = nodeElements.GetAttribute("group_led_count");
                            group_led_count = int.Parse(m_group_led_count);
                            foreach (XmlElement el in node.ChildNodes)
                            {
                                string m_content = el.GetAttribute("content");
                                lstContent.Add(m_content);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogFile.wrLog("[ex546]: GetScenario(), " + ex.Message, true);
                        return ERROR_INVALID_OPERATION;
                    }
                    // Keeps the division and modulo below from running with zero or a negative row
                    // size.
                    if (group_led_count < 1)
                    {
                        return ERROR_INVALID_OPERATION;
                    }
                    // Counts how many whole rows fit into 20 LEDs and how many LEDs are left over.
                    // A row of 6 gives 3 copies (18 LEDs) with 2 left over; a row of 20 gives 1
                    // copy with none left.
                    to_copyTitme = DLEDObject.STRIP_MAX_LED_COUNT / group_led_count;
                    remainder = DLEDObject.STRIP_MAX_LED_COUNT % group_led_count;
                    break;
            }

            // Only the rainbow modes load colors here; ToList takes a copy, so later changes to
            // lstRainbowN do not affect this build. For every other mode lstColor stays empty.
            List<myColorObj> lstColor = new List<myColorObj>();
            switch (ledMode)
            {
                case LMode_8297.Recover:
                case LMode_8297.ColorRain:
                case LMode_8297.ColorStack:
                    switch (sStrip)
                    {
                        case SeletStrip.strip0:
                            if (lstRainbow0.Count > 0) lstColor = lstRainbow0.ToList();
                            break;
                        case SeletStrip.strip1:
                            if (lstRainbow1.Count > 0) lstColor = lstRainbow1.ToList();
                            break;
                        case SeletStrip.strip2:
                            if (lstRainbow2.Count > 0) lstColor = lstRainbow2.ToList();
                            break;
                        case SeletStrip.strip3:
                            if (lstRainbow3.Count > 0) lstColor = lstRainbow3.ToList();
                            break;
                    }
                    break;
            }

            foreach (string strText in lstContent)
            {
                int i = 0;
                int n = 0, _n = 0;
                int z = 0;

                //1.字符串解析
                List<myColorObj> _color = new List<myColorObj>();
                _color.Clear();
                // Each LED takes two characters; i advances by 2 while n counts LEDs. Example:
                // "f9g-" with group_led_count 2 yields the foreground at level 9, then the
                // background object unchanged.
                for (n = 0; n < group_led_count; i += 2, n += 1)
                {
                    string token = strText.Substring(i, 2);
                    char charX = token[0];
                    char charY = token[1];
                    int percent = 0;

                    // 'f' and 'g' pick the foreground and background. '0' through '6' pick the
                    // matching rainbow color, or the foreground when bColorToMonoc is set. Any
                    // other first character adds nothing, which makes the row shorter than
                    // group_led_count.
                    switch (charX)
                    {
                        case 'f': //前景颜色
                            if (charY != '-' && charY >= '0' && charY <= '9')
                            {//指定亮度比例
                                // A second-character digit 0–9 is passed as the brightness level
                                // of a new color object, replacing the caller's level for this LED
                                // only.
                                percent = (int)(char.GetNumericValue(charY));
                                myColorObj obj = new myColorObj(fgColor.R, fgColor.G, fgColor.B, percent, RGBCal);
                                _color.Add(obj);
                            }
                            else
                            {//直接使用前景颜色
                                // The same fgColor object is added for every such token; no new
                                // object is created.
                                _color.Add(fgColor);
                            }
                            break;
                        case 'g': //背景颜色
                            if (charY != '-' && charY >= '0' && charY <= '9')
                            {//指定亮度比例
                                percent = (int)(char.GetNumericValue(charY));
                                myColorObj obj = new myColorObj(bgColor.R, bgColor.G, bgColor.B, percent, RGBCal);
                                _color.Add(obj);
                            }
                            else
                            {//直接使用背景颜色
                                _color.Add(bgColor);
                            }
                            break;
                        case '0':
                            if (bColorToMonoc)
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {
                                    //指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(fgColor.R, fgColor.G, fgColor.B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {
                                    //使用前景颜色
                                    _color.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(lstColor[0].R, lstColor[0].G, lstColor[0].B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用彩虹颜色
                                    // The index matches the token digit: '0' is red, '1' orange,
                                    // and so on to '6' violet, in the order InitRainbowColorData
                                    // adds them.
                                    _color.Add(lstColor[0]);
                                }
                            }
                            break;
                        case '1':
                            if (bColorToMonoc)
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(fgColor.R, fgColor.G, fgColor.B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用前景颜色
                                    _color.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(lstColor[1].R, lstColor[1].G, lstColor[1].B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用彩虹颜色
                                    _color.Add(lstColor[1]);
                                }
                            }
                            break;
                        case '2':
                            if (bColorToMonoc)
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(fgColor.R, fgColor.G, fgColor.B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用前景颜色
                                    _color.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(lstColor[2].R, lstColor[2].G, lstColor[2].B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用彩虹颜色
                                    _color.Add(lstColor[2]);
                                }
                            }
                            break;
                        case '3':
                            if (bColorToMonoc)
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(fgColor.R, fgColor.G, fgColor.B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用前景颜色
                                    _color.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(lstColor[3].R, lstColor[3].G, lstColor[3].B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用彩虹颜色
                                    _color.Add(lstColor[3]);
                                }
                            }
                            break;
                        case '4':
                            if (bColorToMonoc)
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(fgColor.R, fgColor.G, fgColor.B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用前景颜色
                                    _color.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(lstColor[4].R, lstColor[4].G, lstColor[4].B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用彩虹颜色
                                    _color.Add(lstColor[4]);
                                }
                            }
                            break;
                        case '5':
                            if (bColorToMonoc)
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(fgColor.R, fgColor.G, fgColor.B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用前景颜色
                                    _color.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(lstColor[5].R, lstColor[5].G, lstColor[5].B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用彩虹颜色
                                    _color.Add(lstColor[5]);
                                }
                            }
                            break;
                        case '6':
                            if (bColorToMonoc)
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(fgColor.R, fgColor.G, fgColor.B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用前景颜色
                                    _color.Add(fgColor);
                                }
                            }
                            else
                            {
                                if (charY != '-' && charY >= '0' && charY <= '9')
                                {//指定亮度比例
                                    percent = (int)(char.GetNumericValue(charY));
                                    myColorObj obj = new myColorObj(lstColor[6].R, lstColor[6].G, lstColor[6].B, percent, RGBCal);
                                    _color.Add(obj);
                                }
                                else
                                {//使用彩虹颜色
                                    _color.Add(lstColor[6]);
                                }
                            }
                            break;
                    }
                }

                //2.获取配置
                byte[] single = new byte[_color.Count * 3];

                // Direction 0 keeps token order; any other value reverses the row before it is
                // tiled. Red, green, blue becomes blue, green, red.
                if (this.iDirection2 == 0)  //Right
                {
                    for (z = 0; z < _color.Count; z++)
                    {
                        System.Array.Copy(_color[z].GetArray(), 0, single, z * 3, 3);
                    }
                }
                else    //Left
                {
                    for (z = _color.Count - 1, _n = 0; z > -1; z--, _n++)
                    {
                        System.Array.Copy(_color[z].GetArray(), 0, single, _n * 3, 3);
                    }
                }

                // The row is tiled across the frame, then a partial copy covers the leftover LEDs.
                // With 6 LEDs per row, three copies fill bytes 0–53, then the 2 leftover LEDs take
                // the row's first 6 bytes into 54–59.
                byte[] frame = new byte[DLEDObject.STRIP_BUFFER_SIZE];
                _n = 0;
                for (z = 0; z < to_copyTitme; z++) //to_copyTitme = STRIP_MAX_LED_COUNT / group_led_count
                {
                    System.Array.Copy(single, 0, frame, _n, single.Length);
                    _n += single.Length;
                }

                if (remainder != 0)
                {
                    System.Array.Copy(single, 0, frame, _n, remainder * 3);
                }

                // Each content string yields exactly one frame, so the frame count equals the
                // number of child elements.
                lstArray.Add(frame);
            }

            return iRet;
        }

        //数据操作
        private void access_display_buffer(SeletStrip sStrip, AccessBuffer rw, byte[] InData)
        {
            // Read moves the strip's staging buffer into its slice of g_display_buffer (strip N at
            // N × 60) and ignores InData. Write copies the first 60 bytes of InData into the
            // staging buffer, so InData needs at least 60 bytes. Strips have separate locks and
            // never block each other.
            switch (sStrip)
            {
                case SeletStrip.strip0:
                    lock (display_buff_token0)
                    {
                        if (rw == AccessBuffer.Read)
                            Array.Copy(display_buffer0, 0, g_display_buffer, 0, STRIP_BUFFER_SIZE);
                        else
                            Array.Copy(InData, display_buffer0, STRIP_BUFFER_SIZE);
                    }
                    break;
                case SeletStrip.strip1:
                    lock (display_buff_token1)
                    {
                        if (rw == AccessBuffer.Read)
                            Array.Copy(display_buffer1, 0, g_display_buffer, STRIP_BUFFER_SIZE, STRIP_BUFFER_SIZE);
                        else
                            Array.Copy(InData, display_buffer1, STRIP_BUFFER_SIZE);
                    }
                    break;
                case SeletStrip.strip2:
                    lock (display_buff_token2)
                    {
                        if (rw == AccessBuffer.Read)
                            Array.Copy(display_buffer2, 0, g_display_buffer, 2 * STRIP_BUFFER_SIZE, STRIP_BUFFER_SIZE);
                        else
                            Array.Copy(InData, display_buffer2, STRIP_BUFFER_SIZE);
                    }
                    break;
                case SeletStrip.strip3:
                    lock (display_buff_token3)
                    {
                        if (rw == AccessBuffer.Read)
                            Array.Copy(display_buffer3, 0, g_display_buffer, 3 * STRIP_BUFFER_SIZE, STRIP_BUFFER_SIZE);
                        else
                            Array.Copy(InData, display_buffer3, STRIP_BUFFER_SIZE);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends one strip's 60 bytes, starting at offset, as times3 packets. Each packet holds
        /// report ID, strip ID, offset low and high bytes, data length, then data from byte 5. For
        /// offset 60, packet one carries bytes 60–116 and packet two carries bytes 117–119 at
        /// offset 117.
        /// </summary>
        private void inner_out_led(ushort offset)
        {
            int i;
            byte length = 0;

            for (i = 0; i < times3; i++)
            {
                // Clearing leaves the unused tail at zero, so the short last packet carries zeros
                // after its 3 data bytes.
                Array.Clear(HID_Package, 0, HID_Package.Length);

                HID_Package[0] = m_reportId;
                HID_Package[1] = (byte)DLed;
                HID_Package[2] = (byte)(offset & 0xff);
                HID_Package[3] = (byte)((offset >> 8) & 0xff);

                if (i == (times3 - 1))
                {
                    length = (byte)iLed3;
                }
                else
                {
                    // 64 − 7 = 57 data bytes per full packet; 5 header bytes plus 57 data bytes
                    // leave the last 2 bytes as zero padding.
                    length = (byte)(HID_Package.Length - 7);
                }

                HID_Package[4] = length;
                Array.Copy(g_display_buffer, offset, HID_Package, 5, length);

                InvkGHidApi.WriteDataToDevice(m_vid, m_pid, hDevice, HID_Package, HID_Package.Length);
                // The offset advances by the full-packet size, which equals the data just sent for
                // every packet except the last.
                offset = (ushort)(offset + HID_Package.Length - 7);
            }
        }

        /// <summary>
        /// Sends each flagged strip in strip order. Every packet carries its own offset, so each
        /// strip's slice is sent on its own.
        /// </summary>
        private void Out_LED(bool bFlag0, bool bFlag1, bool bFlag2, bool bFlag3)
        {
            if (bFlag0)
            {
                inner_out_led((ushort)StripOffset[0]);
            }
            if (bFlag1)
            {
                inner_out_led((ushort)StripOffset[1]);
            }
            if (bFlag2)
            {
                inner_out_led((ushort)StripOffset[2]);
            }
            if (bFlag3)
            {
                inner_out_led((ushort)StripOffset[3]);
            }
        }

        private void update_strip_frame_thread0()
        {
            // index walks lstDLedScene0 and wraps, so the frames loop until the thread is aborted.
            int index = 0;
            int _time0;

            // The sleep interval is computed once when the thread starts, so a later change to
            // param_strip0's mode or time takes effect only after a restart.
            if (param_strip0.mode == LMode_8297.SWave)
            {
                // For SWave the base time is divided by 30 / wStep, using integer division.
                // Example: wStep 3 gives 10, so wTime0 100 becomes a 10 ms step.
                int _tmp = 30 / Strip0_WavObj.wStep;
                _time0 = param_strip0.lTime.wTime0 / _tmp;
            }
            else
            {
                _time0 = param_strip0.lTime.wTime0;
            }

            while (true)
            {
                if (param_strip0.mode == LMode_8297.SWave)
                {
                    // SWave rebuilds and publishes from the wave object on every tick instead of
                    // reading the frame list.
                    CopyWaveData(SeletStrip.strip0);
                }
                else
                {
                    // An empty list is logged and the thread ends, because there is no frame to
                    // play.
                    if (lstDLedScene0.Count == 0)
                    {
                        LogFile.wrLog("[warr_520]: lstDLedScene0.Count == 0", true);
                        return;
                    }
                    byte[] _data = lstDLedScene0[index];
                    access_display_buffer(SeletStrip.strip0, AccessBuffer.Write, _data);

                    // Wraps after the last frame; with 5 frames the order is 0,1,2,3,4,0,…
                    if (index < (lstDLedScene0.Count - 1))
                        index++;
                    else
                        index = 0;
                }
                // Each strip runs at its own interval, while the output thread samples the staging
                // buffer every 20 ms. Frames updated faster than that can be skipped, and slower
                // ones are sent again.
                Thread.Sleep(_time0);
            }
        }

        /// <summary>
        /// Same loop as the strip0 thread, using strip1's parameters, wave object, frame list and
        /// staging buffer.
        /// </summary>
        private void update_strip_frame_thread1()
        {
            int index = 0;
            int _time0;

            if (param_strip1.mode == LMode_8297.SWave)
            {
                int _tmp = 30 / Strip1_WavObj.wStep;
                _time0 = param_strip1.lTime.wTime0 / _tmp;
            }
            else
            {
                _time0 = param_strip1.lTime.wTime0;
            }

            while (true)
            {
                if (param_strip1.mode == LMode_8297.SWave)
                {
                    CopyWaveData(SeletStrip.strip1);
                }
                else
                {
                    // As on strip0, an empty list is logged and ends this thread.
                    if (lstDLedScene1.Count == 0)
                    {
                        LogFile.wrLog("[warr_521]: lstDLedScene1.Count == 0", true);
                        return;
                    }
                    byte[] _data = lstDLedScene1[index];
                    access_display_buffer(SeletStrip.strip1, AccessBuffer.Write, _data);

                    if (index < (lstDLedScene1.Count - 1))
                        index++;
                    else
                        index = 0;
                }
                Thread.Sleep(_time0);
            }
        }

        /// <summary>
        /// Same loop as the strip0 thread, using strip2's parameters, wave object, frame list and
        /// staging buffer.
        /// </summary>
        private void update_strip_frame_thread2()
        {
            int index = 0;
            int _time0;

            if (param_strip2.mode == LMode_8297.SWave)
            {
                int _tmp = 30 / Strip2_WavObj.wStep;
                _time0 = param_strip2.lTime.wTime0 / _tmp;
            }
            else
            {
                _time0 = param_strip2.lTime.wTime0;
            }

            while (true)
            {
                if (param_strip2.mode == LMode_8297.SWave)
                {
                    CopyWaveData(SeletStrip.strip2);
                }
                else
                {
                    if (lstDLedScene2.Count == 0)
                    {
                        LogFile.wrLog("[warr_522]: lstDLedScene2.Count == 0", true);
                        return;
                    }
                    byte[] _data = lstDLedScene2[index];
                    access_display_buffer(SeletStrip.strip2, AccessBuffer.Write, _data);

                    if (index < (lstDLedScene2.Count - 1))
                        index++;
                    else
                        index = 0;
                }
                Thread.Sleep(_time0);
            }
        }

        /// <summary>
        /// Same loop as the strip0 thread, using strip3's parameters, wave object, frame list and
        /// staging buffer.
        /// </summary>
        private void update_strip_frame_thread3()
        {
            int index = 0;
            int _time0;

            if (param_strip3.mode == LMode_8297.SWave)
            {
                int _tmp = 30 / Strip3_WavObj.wStep;
                _time0 = param_strip3.lTime.wTime0 / _tmp;
            }
            else
            {
                _time0 = param_strip3.lTime.wTime0;
            }

            while (true)
            {
                if (param_strip3.mode == LMode_8297.SWave)
                {
                    CopyWaveData(SeletStrip.strip3);
                }
                else
                {
                    if (lstDLedScene3.Count == 0)
                    {
                        LogFile.wrLog("[warr_523]: lstDLedScene3.Count == 0", true);
                        return;
                    }
                    byte[] _data = lstDLedScene3[index];
                    access_display_buffer(SeletStrip.strip3, AccessBuffer.Write, _data);

                    if (index < (lstDLedScene3.Count - 1))
                        index++;
                    else
                        index = 0;
                }
                Thread.Sleep(_time0);
            }
        }

        private void show_frame_thread(object _obj)
        {
            // StartLEDeffect passes a boxed byte, and this unboxing cast works only with exactly
            // that type.
            byte _start_bit = (byte)_obj;

            bool hasLed0 = false;
            bool hasLed1 = false;
            bool hasLed2 = false;
            bool hasLed3 = false;

            // Bits 0–3 select strips 0–3, the same bits StartLEDeffect used to start updaters.
            // Only those strips' slices are refreshed and sent.
            if ((_start_bit & 0x01) != 0)
            {
                hasLed0 = true;
            }
            if ((_start_bit & 0x02) != 0)
            {
                hasLed1 = true;
            }
            if ((_start_bit & 0x04) != 0)
            {
                hasLed2 = true;
            }
            if ((_start_bit & 0x08) != 0)
            {
                hasLed3 = true;
            }

            // Each pass copies every selected strip's staging buffer into g_display_buffer under
            // its lock, then sends. The locks are released before the HID writes, so updaters can
            // stage their next frame meanwhile.
            while (true)
            {
                if (hasLed0)
                {
                    access_display_buffer(SeletStrip.strip0, AccessBuffer.Read, NullBuf);
                }
                if (hasLed1)
                {
                    access_display_buffer(SeletStrip.strip1, AccessBuffer.Read, NullBuf);
                }
                if (hasLed2)
                {
                    access_display_buffer(SeletStrip.strip2, AccessBuffer.Read, NullBuf);
                }
                if (hasLed3)
                {
                    access_display_buffer(SeletStrip.strip3, AccessBuffer.Read, NullBuf);
                }

                Out_LED(hasLed0, hasLed1, hasLed2, hasLed3);
                // A fixed 20 ms pause gives at most about 50 passes per second, less the time the
                // writes take.
                Thread.Sleep(20);
            }
        }
    }
}
