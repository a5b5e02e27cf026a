/*
 * Drives RAM module lighting through a native SMBus library. The constructor decides once whether
 * control is possible: every module's manufacturer string must match, then every SPD entry in an
 * XML file must match, and only then is the bus initialized. SetLedEffect sends Off and Static
 * colors directly. Breathing, Flash, DoubleFlash and Rainbow instead start a background thread
 * that loops forever, writing one color after another through SetGalaxEffect. The thread reads its
 * mode, color and speed from shared fields set just before it starts, and each SetLedEffect call
 * first aborts any running thread so a new effect replaces the old one.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Xml;
using System.Management;
using Microsoft.Win32;

using LedLib2;
using LedLib2.IT8297;
using LedLib2.RAMLed;

namespace LedLib2.RAMLed
{
    public class GalaxRamLedObject
    {
        private const string ModuleName = "MsIo32_Galax.dll";
        public const uint ERROR_INVALID_OPERATION = 4317;
        public const uint ERROR_NOT_SUPPORTED = 50;
        public const uint ERROR_SUCCESS = 0;

        /// <summary>
        /// Set in the constructor from CheckRamModule; true only when the brand check, the SPD
        /// check and bus initialization all passed.
        /// </summary>
        public bool bCanControl { get; private set; }

        #region PInvoke
        /* Galax driver define. */
        // MsIo32_Galax.dll MsIo32_Galax.h
        [DllImport("MsIo32_Galax.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool InitializeSMB(IntPtr hwnd);
        [DllImport("MsIo32_Galax.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetGAEffect(byte Reserve0, byte LedMode, byte MaxBrightness, byte MinBrightness, uint dwColor, ushort wTime0, ushort wTime1, ushort wTime2, byte CtrlVal0, byte CtrlVal1);
        [DllImport("MsIo32_Galax.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void RGBSMBCMD(byte para_1, byte para_2, byte para_3, byte para_4);
        [DllImport("MsIo32_Galax.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetGalaxEffect(byte LedMode, ushort Speed, byte ColorIndex, uint dwColor);
        [DllImport("MsIo32_Galax.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ShutdownSMB();
        #endregion

        /// <summary>
        /// Breathing speed levels 0 to 5 index this table. The chosen entry is the length of one
        /// dimming or brightening half, which the thread divides by its 25 frames; for example,
        /// level 2 gives 800 / 25 = 32 ms per frame.
        /// </summary>
        ushort[] BreathTiming = { 1200, 1000, 800, 600, 400, 200 };
        ushort[] RainbowTiming = { 60, 50, 40, 30, 20, 10 };
        /// <summary>
        /// Effect parameters handed to the background thread; SetLedEffect writes them before
        /// starting the thread, and the thread reads them.
        /// </summary>
        ushort galSp = 0;
        uint galColor = 0;
        bool bPollingLED = false;
        GalaxLedMode galMode = 0;
        /// <summary>
        /// The running effect thread, or null. Each animated mode replaces it, and
        /// StopLedEffectThread aborts it.
        /// </summary>
        Thread galLedEffThd = null;

        string CurrentPath4 = "";


        string spdXml = "";
        GalaxLedMode curMode = GalaxLedMode.Static;

        /// <summary>
        /// The SPD XML path is stored before CheckRamModule runs because ChkCondition2 loads it.
        /// </summary>
        public GalaxRamLedObject(string _spdxml, List<RamModuleInfo> lstRamInfos)
        {
            bCanControl = false;
            spdXml = _spdxml;
            bCanControl = CheckRamModule(lstRamInfos);
        }

        /// <summary>
        /// ShutdownSMB is called from the finalizer only when InitializeSMB succeeded.
        /// </summary>
        ~GalaxRamLedObject()
        {
            if (bCanControl)
            {
                ShutdownSMB();
            }
        }

        #region Galax effects

        /// <summary>
        /// Galax Ram control.
        /// </summary>
        /// <param name="speed_Lv"> Speed level for Breathing, Flash, Rainbow</param>
        public uint SetLedEffect(byte R, byte G, byte B, GalaxLedMode mode, byte speed_Lv)
        {
            uint ret = ERROR_SUCCESS;
            // Packs the channels as 0xAARRGGBB with alpha fixed at 0xFF. For example, R=0x12,
            // G=0x34, B=0x56 gives 0xFF123456, which Color.FromArgb in the thread unpacks the same
            // way.
            uint dwColor = (uint)((0xFF << 24) | (R << 16) | (G << 8) | B);
            // Stopping first keeps a still-running animation from overwriting a static color, and
            // gives each animated mode a fresh thread.
            StopLedEffectThread();
            switch (mode)
            {
                case GalaxLedMode.OFF:
                case GalaxLedMode.Static:
                    // OFF and Static pass the enum value itself as the mode byte, with zero speed
                    // and zero color index.
                    SetGalaxEffect((byte)mode, 0, 0, dwColor);
                    break;
                case GalaxLedMode.Breathing:
                    galMode = mode;
                    galColor = dwColor;
                    // speed_Lv must be 0 to 5 here; a larger value throws IndexOutOfRangeException
                    // from the table lookup before any thread starts.
                    galSp = BreathTiming[(int)speed_Lv];
                    galLedEffThd = new Thread(GalaxLedEffThread);
                    // A background thread does not keep the process alive. The effect loop never
                    // returns on its own and ends only when aborted.
                    galLedEffThd.IsBackground = true;
                    galLedEffThd.Start();
                    break;
                case GalaxLedMode.Flash:
                case GalaxLedMode.DoubleFlash:
                    galMode = mode;
                    galColor = dwColor;
                    // galSp keeps the raw level, which the thread uses as the row into the flash
                    // timing tables.
                    galSp = speed_Lv;                // Flash, DoubleFlash 0-13
                    galLedEffThd = new Thread(GalaxLedEffThread);
                    galLedEffThd.IsBackground = true;
                    galLedEffThd.Start();
                    break;
                case GalaxLedMode.Rainbow:
                    galMode = mode;
                    galColor = dwColor;
                    // Stored as a level; the thread uses it as the row into MCU_8297.CycleTiming.
                    galSp = speed_Lv;                // Rainbow 0-5
                    galLedEffThd = new Thread(GalaxLedEffThread);
                    galLedEffThd.IsBackground = true;
                    galLedEffThd.Start();
                    break;
                // ------------------------New Colorful Mode------------------------
                case GalaxLedMode.Aurora:
                    break;
                case GalaxLedMode.Marquee:
                    break;
                case GalaxLedMode.Twinkling:
                    break;
                case GalaxLedMode.ColorCycle:
                    break;
                // ------------------------New Colorful End------------------------
                default:
                    // Any other mode value falls back to a static color with mode byte 1.
                    SetGalaxEffect(1, 0, 0, dwColor);
                    break;
            }

            return ret;
        }

        public uint DarkOff()
        {
            // Off is sent as black; the speed level is not used for this mode.
            return SetLedEffect(0, 0, 0, GalaxLedMode.OFF, 0);
        }

        //Ram brand must be 'Galaxy Microsystems' or 'HT Micron'
        private bool CheckRamModule(List<RamModuleInfo> lstRam)
        {
            bool bResult = true;
            // An empty list gives false without touching the bus, so the finalizer will not call
            // ShutdownSMB.
            if (lstRam.Count < 1)
            {
                return false;
            }

            try
            {
                foreach (RamModuleInfo ram in lstRam)
                {

                    #region Requirements:
                    //註1. Brand為 'Galaxy Microsystems' or 'HT Micron'
                    //註3. Galax led lib內部會檢查是否支援

                    #endregion

                    string brand = ram.mManufacture.ToLower().Trim();

                    // Compared lower-cased and trimmed. A single module with any other
                    // manufacturer rejects the whole set.
                    if ((brand != "galaxy microsystems") && (brand != "ht micron"))
                    {
                        return false;
                    }
                }

                // The SPD check runs only after all brands match, and bus initialization only
                // after both checks pass. InitializeSMB is therefore called only when bCanControl
                // can become true, which is what the finalizer relies on.
                bResult = ChkCondition2();

                if (bResult)
                {
                    // Called with a null window handle; its boolean result becomes the control
                    // flag.
                    bResult = InitializeSMB(IntPtr.Zero);
                }
                                
            }
            catch (Exception)
            {
                // Any exception, including one from loading the native library, yields false
                // instead of failing the constructor.
                bResult = false;
            }

            return bResult;
        }

        private bool ChkCondition2()
        {
            bool bResult = true;
            XmlDocument xmldoc = new XmlDocument();
            // A null resolver stops the loader from fetching external entities or DTDs.
            xmldoc.XmlResolver = null;

            try
            {
                if (!File.Exists(spdXml))
                {
                    return false;
                }

                xmldoc.Load(spdXml);

                // For the i-th child of the root MemorySPDInfos, this takes the i-th match of each
                // tag anywhere in the document, so every entry must carry every tag. A missing
                // root or tag leads to a null reference, and the resulting exception is caught as
                // false.
                for (int i = 0; i < xmldoc.SelectSingleNode("MemorySPDInfos").ChildNodes.Count; i++)
                {
                    string major_code = xmldoc.SelectNodes("//X140")[i].InnerText;
                    string minor_code = xmldoc.SelectNodes("//X141")[i].InnerText;
                    string register_revision = xmldoc.SelectNodes("//X161")[i].InnerText;
                    string MicronFlag = xmldoc.SelectNodes("//X162")[i].InnerText;
                    string ApiVenderID = xmldoc.SelectNodes("//X168")[i].InnerText;

                    // Every entry must hold exactly these texts, with the last tag allowed either
                    // of two values. One mismatch rejects all modules.
                    if ((major_code != "136") ||
                        (minor_code != "146") ||
                        (register_revision != "77") ||
                        (MicronFlag != "73") ||
                        (ApiVenderID != "69" && ApiVenderID != "70"))
                    {
                        return false;
                    }

                }
            }
            catch (Exception)
            {
                bResult = false;
            }

            return bResult;
        }

        private bool GetSpdXmlPath()
        {
            bool retVal = true;
            RegistryKey key;
            key = Registry.LocalMachine;
            string fullpath_v2 = @"SOFTWARE\NORRANO\AppCenter\ApInfo\EasyTuneEngineService";
            object path = new object();
            try
            {
                key = key.OpenSubKey(fullpath_v2, true);
                if (key != null)
                {
                    path = key.GetValue("Path", "");

                    string tmp1 = path.ToString();
                    int pos = tmp1.LastIndexOf('\\');
                    if (pos != -1)
                    {
                        string tgt = tmp1.Substring(0, (pos + 1));
                        spdXml = spdXml.Insert(0, tgt);
                    }
                    else
                    {
                        retVal = false;
                    }
                }
                else
                {
                    retVal = false;
                }


            }
            catch (Exception)
            {
                path = 0;
                retVal = false;
            }
            finally
            {
                // Closes whichever key is current at that point; if OpenSubKey returned null,
                // nothing is closed.
                if (key != null)
                    key.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Runs the effect chosen by galMode. Each branch is an endless loop, so the thread only
        /// stops through StopLedEffectThread.
        /// </summary>
        void GalaxLedEffThread()
        {
            const int frame = 25;   // 40 fps
            int iTwSlope = 1;       // [0,1]

            int sleepTime, i;
            // Pause in ms held at each end of a breath. The Rainbow branch reuses it as the pause
            // at every 30-degree mark.
            int iTw = 100;
            int intcolor = 0x00;

            double h = 0;
            double s = 0;
            double l = 0;
            // Lightness starts at 0.5 and moves 0.02 per frame, so 25 frames cover the range from
            // 0.5 down to 0.0.
            double lMin = 0.5;
            double lStep = 0.02;

            Color c = Color.FromArgb((int)galColor);
            if (galMode == GalaxLedMode.Breathing)
            {
                // Only hue and saturation from the conversion are used; lightness is driven by
                // lMin, not by the chosen color's own value.
                ColorUtil.RGB2HSL(c, out h, out s, out l);

                // the color distribute to 2*[0~12], maximam speed = 24 ms, half period < 50 ms, block 40ms, limit limit with green period.
                sleepTime = (int)galSp / frame;

                // The full color is shown first and held for iTw before dimming starts.
                SetGalaxEffect(1, 0, 0, galColor);
                if (iTw > 0) Thread.Sleep(iTw);

                for (; ; )
                {
                    if (iTwSlope == 1) // 2*[0~1]
                    {
                        // Dimming half: each of 25 frames lowers lightness by lStep, going 0.48,
                        // 0.46 and so on down to 0.0.
                        for (i = frame - 1; i > -1; i--)
                        {
                            lMin -= lStep;
                            c = ColorUtil.HSL2RGB(h, s, lMin);
                            intcolor = c.ToArgb();
                            SetGalaxEffect(1, 0, 0, (uint)intcolor);
                            Thread.Sleep(sleepTime);
                        }

                        iTwSlope = 0;
                        if (iTw > 0) Thread.Sleep(iTw);

                    }
                    else                        //2*[1~2]
                    {
                        // Brightening half: the same 25 steps raise lightness back to 0.5, so
                        // every cycle starts from the same point.
                        for (i = 1; i < frame + 1; i++)
                        {
                            CancellationTokenSource cts = new CancellationTokenSource();
                            CancellationToken ct = cts.Token;
                            {
                                lMin += lStep;
                                c = ColorUtil.HSL2RGB(h, s, lMin);
                                intcolor = c.ToArgb();
                                SetGalaxEffect(1, 0, 0, (uint)intcolor);
                                Thread.Sleep(sleepTime);
                            }

                        }

                        iTwSlope = 1;
                        if (iTw > 0) Thread.Sleep(iTw);
                    }
                }

            }
            if ((galMode == GalaxLedMode.Flash) || (galMode == GalaxLedMode.DoubleFlash))
            {
                int iOn = 0, iOff = 0, iAll = 0;
                int offTime = 0;
                int repeat = 1;
                if (galMode == GalaxLedMode.Flash)
                {
                    repeat = 1;
                    // galSp must be a valid row of the table, or the lookup throws on this thread.
                    iOn = LEDTiming.DDR_FlashTiming[(int)galSp, 0];
                    iOff = LEDTiming.DDR_FlashTiming[(int)galSp, 1];
                    iAll = LEDTiming.DDR_FlashTiming[(int)galSp, 2];
                }
                else
                {
                    repeat = 2;
                    iOn = LEDTiming.DDR_DFlashTiming[(int)galSp, 0];
                    iOff = LEDTiming.DDR_DFlashTiming[(int)galSp, 1];
                    iAll = LEDTiming.DDR_DFlashTiming[(int)galSp, 2];
                }
                // offTime is the dark gap after each lit phase. waitTime is what remains of the
                // full cycle after repeat periods of length iOff. With row values 100, 300, 1000
                // in Flash mode, the LEDs are lit 100 ms, dark 200 ms, then wait 700 ms;
                // DoubleFlash with the same row waits 400 ms after two flashes.
                offTime = iOff - iOn;
                int waitTime = iAll - iOff * repeat;

                for (; ; )
                {
                    for (i = 0; i < repeat; i++)
                    {
                        SetGalaxEffect(1, 0, 0, galColor);
                        Thread.Sleep(iOn);

                        // Black with full alpha turns the LEDs dark between flashes.
                        SetGalaxEffect(1, 0, 0, 0xFF000000);
                        Thread.Sleep(offTime);
                    }

                    // A non-positive remainder skips the wait, so the next flash starts at once.
                    if (waitTime > 0)
                        Thread.Sleep(waitTime);
                }
            }

            if (galMode == GalaxLedMode.Rainbow)
            {
                int slope = 0;
                int divide = 3; // each time change n degree
                #region Rainbow Timing calculation
                int BreathTime = (int)galSp;
                // The level's Rainbow_t1 is split over 30 / 3 = 10 steps to give the sleep between
                // 3-degree moves. iTw becomes the amount by which Rainbow_t0 exceeds Rainbow_t1.
                int dwColorTimer = MCU_8297.CycleTiming[BreathTime, (int)en_Timing.Rainbow_t1] / (30 / divide);
                iTw = MCU_8297.CycleTiming[BreathTime, (int)en_Timing.Rainbow_t0] - MCU_8297.CycleTiming[BreathTime, (int)en_Timing.Rainbow_t1];
                #endregion

                HSLObject hObj = new HSLObject();
                hObj.Init_Obj(0, 9, 3);
                for (; ; )
                {
                    // The displayed color comes from hObj. slope is never passed to it; slope only
                    // chooses the sleep length.
                    intcolor = hObj.GetColor().ToArgb();
                    SetGalaxEffect(1, 0, 0, (uint)intcolor);


                    #region calculate next color's hsl coordination
                    // slope moves 3 per frame, so every tenth frame (slope 0, 30, 60, ...) sleeps
                    // iTw and the other frames sleep dwColorTimer.
                    if ((slope % 30) != 0)
                        Thread.Sleep(dwColorTimer);
                    else
                        Thread.Sleep(iTw);

                    slope += divide;
                    // Wraps after 120 frames; 360 is a multiple of 3, so the equality is always
                    // reached.
                    if (slope == 360)
                    {
                        slope = 0;
                    }
                    #endregion
                }
            }
        }



        private void StopLedEffectThread()
        {
            // Abort is the only way out of the endless effect loops. The field is cleared so the
            // next animated mode starts a new thread.
            if ((galLedEffThd != null) && (galLedEffThd.IsAlive))
            {
                galLedEffThd.Abort();
                galLedEffThd = null;
            }
        }
        #endregion
    }
}
