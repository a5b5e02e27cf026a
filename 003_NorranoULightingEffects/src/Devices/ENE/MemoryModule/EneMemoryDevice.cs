/*
 * Drives the RGB lighting of memory modules through a native ENE library. The constructor writes a
 * COM registry value, works out the module type from the manufacturer string in an SPD dump found
 * through an XML path, and asks the native layer whether that type is supported. SetLedEffect
 * stops any running effect and maps a generic effect mode to an ENE mode. It then either makes one
 * native SetMode call (off, still, default) or starts a background thread that loops forever,
 * sending SetMode frames (breath, flash, double flash, cycle, wave). The effect threads read
 * sp_level, IsDoubleFlash and gCurDDRType, so SetLedEffect sets these before it starts a thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
namespace Norrano.ULightingEffects.Devices.ENE.MemoryModule
{
    /// <summary>
    /// One lighting device backed by the native AACDDR calls. SetLedEffect checks IsSupported, but
    /// DarkOff and Reset do not, and only one effect thread reference is kept at a time.
    /// </summary>
    public class EneMemoryDevice : IUleDevice
    {
        /// <summary>
        /// Order matters here: the registry value is written first, then the type is detected, and
        /// only a known type reaches AACDDR_Fun. On an unknown type the constructor returns early,
        /// so Vendor and Type keep their default values.
        /// </summary>
        public EneMemoryDevice(string spdxml)
        {
            this.gCurDDRType = EneDDRType.UNKNOWN_DDR;
            this.IsDoubleFlash = false;
            // Default speed level until SetLedEffect receives a speed other than -1. The flash
            // timing tables and the breath reference table are indexed with this value.
            this.sp_level = 6;

            // Runs before detection and before the first native call in this class.
            this.SetCOMRegister();

            // Name-based detection also sets the Manufacturer property as a side effect when it
            // finds a match.
            EneDDRType ddrType = this.ChkSpdCondition4Name(spdxml);
            if (ddrType ==  EneDDRType.UNKNOWN_DDR)
            {
                this.IsSupported = false;
                return;
            }

            this.gCurDDRType = ddrType;

            // The DDR type is passed as its enum integer. Only a return of -1 marks the device
            // unsupported; any other value counts as supported.
            if ((EneNativeMethods.AACDDR_Fun((int)ddrType)) != -1)
            {
                this.IsSupported = true;
                this.Vendor = UleDeviceVendor.ENE;
                this.Type = UleDeviceTypes.MemoryModule;
            }
            else
            {
                this.IsSupported = false;
            }            
        }

        #region Public 

        public bool IsSupported { get; set; }
        public UleDeviceVendor Vendor { get; set; }
        public UleDeviceTypes Type { get; set; }
        public string Manufacturer { get; set; }

        /// <summary>
        /// Returns 0 on every path that gets past the support check, and 4317 when the device is
        /// unsupported. A speed of -1 keeps the previously stored level, and any other value
        /// replaces it before the running effect is stopped and the new one is dispatched.
        /// </summary>
        public UInt32 SetLedEffect(UleLightingEffectModes effectMode, int newColor, int newBrightness, int newSpeed)
        {
            UInt32 dwRetCode = 0;
            // The int is read as packed ARGB, so 0x00FF8000 gives R=255, G=128, B=0. Alpha is
            // never forwarded to the native calls.
            System.Drawing.Color color = System.Drawing.Color.FromArgb(newColor);
            EneLedMode ledMode = EneLedMode.Unspecified;
            UleLedEffectConfig effectCfg = new UleLedEffectConfig(0, color, 0);

            if (!IsSupported)
            {
                dwRetCode = 4317;
                return dwRetCode;
            }

            // Storing the level here matters because the flash and cycle threads take their timing
            // from sp_level, not from the speed argument.
            if (newSpeed != -1)
            {
                sp_level = newSpeed;
            }

            // Stopping first keeps two effect loops from interleaving SetMode calls. It also
            // matters because gModeLedEffThd holds only one thread, so overwriting it would lose
            // the old reference.
            this.StopLedEffectThread();

            ledMode = ConvertToEne_LedMode(effectMode);

            // The flash thread reads this flag when it starts, so it has to be set before the
            // thread is created below.
            if (ledMode == EneLedMode.DoubleFlash)
                this.IsDoubleFlash = true;
            else
                this.IsDoubleFlash = false;

            if (color.R >= 0 && color.G >= 0 && color.B >= 0)
            {
                effectCfg.LedColor.Red = color.R;
                effectCfg.LedColor.Green = color.G;
                effectCfg.LedColor.Blue = color.B;
            }

            effectCfg.Brightness = newBrightness;

            // Off, Still and the default case each send one native frame and return. The animated
            // modes start a background loop instead.
            switch (ledMode)
            {
                case EneLedMode.OFF:
                    // Off is sent as native mode 1 with all-zero RGB, the same mode number the
                    // effect threads use for lit frames, and keeps the caller's brightness.
                    EneNativeMethods.AACDDR_SetMode(1, 0, 0, 0, 0, newBrightness);
                    break;
                case EneLedMode.Still:
                    EneNativeMethods.AACDDR_SetMode((int)ledMode, effectCfg.LedColor.Red, effectCfg.LedColor.Green,
                                                           effectCfg.LedColor.Blue, newSpeed, newBrightness);
                    break;
                case EneLedMode.Breath:
                    // Negative speeds become 0 before UleBreathTiming.To turns the level into the
                    // period that the breath thread halves and spreads over Thread.Sleep calls.
                    newSpeed = newSpeed < 0 ? 0 : newSpeed;
                    effectCfg.Speed = UleBreathTiming.To(newSpeed);
                    gModeLedEffThd = new Thread(pParam =>
                    {
                        this.EneModeLedEffBreathThd(effectCfg);
                    });

                    // Effect loops never return, so marking them as background threads keeps them
                    // from holding the process open.
                    gModeLedEffThd.IsBackground = true;
                    gModeLedEffThd.Start();
                    break;
                case EneLedMode.Flash:
                case EneLedMode.DoubleFlash:
                    // Clamps the speed to 0..9: -3 becomes 0 and 12 becomes 9. The flash thread
                    // itself still takes its timing from sp_level.
                    newSpeed = newSpeed >= 0 ? newSpeed : 0;
                    effectCfg.Speed = (newSpeed) >= 9 ? 9 : newSpeed;
                    gModeLedEffThd = new Thread(pParam =>
                    {
                        this.EneModeLedEffFlashThd(effectCfg);
                    });
                    gModeLedEffThd.IsBackground = true;
                    gModeLedEffThd.Start();
                    break;
                case EneLedMode.Auto:
                    // Brightness matters here because the cycle thread passes it to
                    // HSLObject.Init_Obj as well as to every SetMode frame.
                    effectCfg.Brightness = newBrightness;
                    // the stored level, so a pattern-only call (speed -1) keeps the last speed
                    effectCfg.Speed = sp_level;
                    gModeLedEffThd = new Thread(pParam =>
                    {
                        this.EneModeLedEffAutoThd(effectCfg);
                    });
                    gModeLedEffThd.IsBackground = true;
                    gModeLedEffThd.Start();
                    break;
                case EneLedMode.Wave:
                    // Negative speeds are clamped to 0. The wave thread sends the stored color and
                    // brightness with a speed argument of 0.
                    effectCfg.Speed = newSpeed >= 0 ? newSpeed : 0;
                    gModeLedEffThd = new Thread(pParam =>
                    {
                        this.EneModeLedEffWaveThd(effectCfg);
                    });
                    gModeLedEffThd.IsBackground = true;
                    gModeLedEffThd.Start();
                    break;
                // After the earlier stop, no frame is sent, so the LEDs keep whatever the stopped
                // thread last wrote.
                case EneLedMode.Unspecified:
                    break;
                default:
                    // Any other ENE mode is shown as a static color using native mode 1.
                    EneNativeMethods.AACDDR_SetMode(1, effectCfg.LedColor.Red, effectCfg.LedColor.Green,
                                                           effectCfg.LedColor.Blue, newSpeed, newBrightness);
                    break;
            }
            return dwRetCode;
        }

        /// <summary>
        /// Has an empty body: calling it changes neither the LEDs nor the effect thread.
        /// </summary>
        public void Reset()
        {            
        }
        /// <summary>
        /// Stops the effect and sends mode 1 with black and zero brightness. It does not check
        /// IsSupported and returns 0 on every path.
        /// </summary>
        public UInt32 DarkOff()
        {
            int dwRetCode = 0;
            this.StopLedEffectThread();
            EneNativeMethods.AACDDR_SetMode(1, 0, 0, 0, 0, 0);

            return (uint)dwRetCode;
        }

        #endregion

        #region Private 

        private EneDDRType gCurDDRType { get; set; }
        private bool IsDoubleFlash { get; set; }
        private Thread gModeLedEffThd { get; set; }
        private int sp_level { get; set; }
      
        /// <summary>
        /// Opens the key under HKLM with full control and sets ThreadingModel to "Both". If the key
        /// is missing, OpenSubKey returns null and nothing is written. Access exceptions are not
        /// caught here, so they leave the constructor.
        /// </summary>
        private void SetCOMRegister()
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Wow6432Node\CLSID\{5CD6350A-3F56-477C-B333-4DF717F944CB}\InprocServer32", RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
            if (rk != null)
            {
                rk.SetValue("ThreadingModel", "Both", RegistryValueKind.String);
                rk.Flush();
                rk.Close();
                rk = null;
            }
        }

        /// <summary>
        /// Compares the lists element by element. Lists of different length give false, and two
        /// empty lists give true.
        /// </summary>
        private Boolean ArraysEqual(List<Int32> a1, List<Int32> a2)
        {
            if (a1.Count == a2.Count)
            {
                for (int i = 0; i < a1.Count; i++)
                {
                    if (!a1[i].Equals(a2[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Detects the type from five SPD fields instead of the manufacturer name. Every module
        /// entry in the dump must carry the same five values as the first, and that tuple is then
        /// matched against a fixed table.
        /// </summary>
        private EneDDRType ChkSpdCondition4ID(string xmlFilePath)
        {
            int iIndex = 0;
            string strSpdFilePath;
            EneDDRType ddrType = EneDDRType.UNKNOWN_DDR;
            strSpdFilePath = string.Empty;
            Metadata.SPD.MemorySPDDumpFile xDumpFile = null;
            List<Int32> xConditions = new List<int>();
            try
            {
                // A path that cannot be resolved, or that is blank, gives UNKNOWN_DDR without
                // touching the dump file.
                if (!Metadata.SPD.SPDDumpFilePath.Get(xmlFilePath, out strSpdFilePath))
                {
                    return ddrType;
                }

                if (string.IsNullOrEmpty(strSpdFilePath) || string.IsNullOrWhiteSpace(strSpdFilePath))
                {
                    return ddrType;
                }

                // If the returned instance points at a different file (compared
                // case-insensitively), it is repointed and refreshed so that SPDInfos reflect the
                // requested path.
                xDumpFile = Metadata.SPD.MemorySPDDumpFile.CreateInstance(strSpdFilePath);
                if (String.Compare(xDumpFile.FilePath, strSpdFilePath, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                {
                    xDumpFile.FilePath = strSpdFilePath;
                    xDumpFile.Refresh();
                }

                // The first entry seeds xConditions, and every entry, including the first, is
                // compared against it. One mismatching module, such as a mixed kit, returns
                // UNKNOWN_DDR immediately.
                foreach (Metadata.SPD.MemorySPDInfo item in xDumpFile.SPDInfos)
                {
                    List<Int32> xTemp = new List<int>();

                    if (iIndex == 0)
                    {
                        xConditions.Add(item.X140);
                        xConditions.Add(item.X141);
                        xConditions.Add(item.X161);
                        xConditions.Add(item.X162);
                        xConditions.Add(item.X168);
                    }

                    xTemp.Add(item.X140);
                    xTemp.Add(item.X141);
                    xTemp.Add(item.X161);
                    xTemp.Add(item.X162);
                    xTemp.Add(item.X168);

                    if (!ArraysEqual(xConditions, xTemp))
                    {
                        return ddrType;
                    }
                    iIndex++;
                }

                // An empty SPDInfos leaves xConditions empty, so indexing it throws. The catch
                // below turns that into UNKNOWN_DDR with a log line.
                if (xConditions[0] == 7 && xConditions[1] == 16 && xConditions[2] == 77 && xConditions[3] == 73 && xConditions[4] == 2)
                {
                    ddrType = EneDDRType.TIGO_DDR;
                    Manufacturer = "King Tiger DDR";
                }
                else if (xConditions[0] == 131 && xConditions[1] == 19 && xConditions[2] == 0 && xConditions[3] == 0 && xConditions[4] == 0)
                {
                    ddrType = EneDDRType.GEIL_2_DDR;
                    Manufacturer = "Geil DDR";
                }
                else if (xConditions[0] == 131 && xConditions[1] == 37 && xConditions[2] == 0 && xConditions[3] == 0 && xConditions[4] == 0)
                {
                    ddrType = EneDDRType.KING_MAX_DDR;
                    Manufacturer = "Kingmax DDR";
                }
                else if (xConditions[0] == 134 && xConditions[1] == 211 && xConditions[2] == 0 && xConditions[3] == 0 && xConditions[4] == 3)
                {
                    ddrType = EneDDRType.POWERX_DDR;
                    Manufacturer = "Silicon Power DDR";
                }
                else if (xConditions[0] == 1 && xConditions[1] == 122 && xConditions[2] == 0 && xConditions[3] == 0 && xConditions[4] == 0)
                {
                    ddrType = EneDDRType.APACER_DDR;
                    Manufacturer = "Apacer DDR";
                }
                else if (xConditions[0] == 255 && xConditions[1] == 255 && xConditions[2] == 77 && xConditions[3] == 73 && xConditions[4] == 4)
                {
                    ddrType = EneDDRType.ANACOMDA_DDR;
                    Manufacturer = "Anacomda DDR";
                }
                else if (xConditions[0] == 4 && xConditions[1] == 205 && xConditions[2] == 0 && xConditions[3] == 0 && xConditions[4] == 0)
                {
                    ddrType = EneDDRType.ZALLERA_DDR;
                    Manufacturer = "ZalleRa DDR";
                }
                else if ((xConditions[0] == 4 && xConditions[1] == 203 && xConditions[2] == 50 && xConditions[3] == 73 && xConditions[4] == 53) ||
                    (xConditions[0] == 4 && xConditions[1] == 203 && xConditions[2] == 50 && xConditions[3] == 73 && xConditions[4] == 48) ||
                    (xConditions[0] == 4 && xConditions[1] == 203 && xConditions[2] == 50 && xConditions[3] == 73 && xConditions[4] == 57))
                {
                    ddrType = EneDDRType.ADATA_DDR;
                    Manufacturer = "ADATA DDR";
                }
                else if ((xConditions[0] == 4 && xConditions[1] == 239 && xConditions[2] == 24 && xConditions[3] == 23 && xConditions[4] == 0) ||
                         (xConditions[0] == 4 && xConditions[1] == 239 && xConditions[2] == 16 && xConditions[3] == 25 && xConditions[4] == 0))
                {
                    ddrType = EneDDRType.TEAMGROUP_DDR;
                    Manufacturer = "TeamGroup DDR";
                }
                else if (xConditions[0] == 8 && xConditions[1] == 152 && xConditions[2] == 8 && xConditions[3] == 162 && xConditions[4] == 0)
                {
                    ddrType = EneDDRType.KLEVV_DDR;
                    Manufacturer = "KLEVV DDR";
                }
                else
                {
                    // When no tuple matches, the method returns UNKNOWN_DDR without setting
                    // Manufacturer.
                    return ddrType;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including file access or parse errors inside the SPD helpers, ends
                // as UNKNOWN_DDR and a logged message.
                ddrType = EneDDRType.UNKNOWN_DDR;

                LedLib2.LogFile.wrLog("Ene.ChkSpdCondition4ID get exception:" + ex.Message, true);
            }
            return ddrType;
        }

        /// <summary>
        /// Detection used by the constructor. It reads the manufacturer and part number of the
        /// first SPD entry, upper-cases and trims them with the current culture, and compares them
        /// through CompareTo against a fixed list. On a match it also sets the public Manufacturer
        /// label.
        /// </summary>
        private EneDDRType ChkSpdCondition4Name(string xmlFilePath)
        {
            string strSpdFilePath = string.Empty;
            string manufacturer = string.Empty;
            string partNumber = string.Empty;
            EneDDRType ddrType;
            ddrType = EneDDRType.UNKNOWN_DDR;
            Metadata.SPD.MemorySPDDumpFile xDumpFile = null;
            try
            {
                // An unresolvable or blank SPD path returns UNKNOWN_DDR before the dump file is
                // opened.
                if (!Metadata.SPD.SPDDumpFilePath.Get(xmlFilePath, out strSpdFilePath))
                {
                    return ddrType;
                }

                if (string.IsNullOrEmpty(strSpdFilePath) || string.IsNullOrWhiteSpace(strSpdFilePath))
                {
                    return ddrType;
                }

                xDumpFile = Metadata.SPD.MemorySPDDumpFile.CreateInstance(strSpdFilePath);
                if (String.Compare(xDumpFile.FilePath, strSpdFilePath, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                {
                    xDumpFile.FilePath = strSpdFilePath;
                    xDumpFile.Refresh();
                }

                // Only the first module is read, so the others are not checked. An empty list
                // leaves both strings empty, which matches nothing and gives UNKNOWN_DDR.
                foreach (Metadata.SPD.MemorySPDInfo spdInfo in xDumpFile.SPDInfos)
                {
                    // A null Manufacture or PartNumber throws here, and the catch below turns it
                    // into UNKNOWN_DDR.
                    manufacturer = spdInfo.Manufacture.ToUpper().Trim();
                    partNumber = spdInfo.PartNumber.ToUpper().Trim();
                    break;
                }

                // Because of the upper-casing and trimming, a value with lower case or stray
                // spaces still matches. Different strings can map to one type: the "0" entry
                // further down reaches the same type through its part number.
                if (manufacturer.CompareTo("KING TIGER TECHNOLOGY") == 0) { ddrType = EneDDRType.TIGO_DDR; Manufacturer = "King Tiger DDR"; }
                else if (manufacturer.CompareTo("GEIL") == 0) { ddrType = EneDDRType.GEIL_2_DDR; Manufacturer = "Geil DDR"; }
                else if (manufacturer.CompareTo("KINGMAX SEMICONDUCTOR") == 0) { ddrType = EneDDRType.KING_MAX_DDR; Manufacturer = "Kingmax DDR"; }
                else if (manufacturer.CompareTo("SILICON POWER COMPUTER & COMMUNICATIONS") == 0) { ddrType = EneDDRType.POWERX_DDR; Manufacturer = "Silicon Power DDR"; }
                else if (manufacturer.CompareTo("APACER TECHNOLOGY") == 0) { ddrType = EneDDRType.APACER_DDR; Manufacturer = "Apacer DDR"; }
                else if (manufacturer.CompareTo("ANACOMDA ET") == 0) { ddrType = EneDDRType.ANACOMDA_DDR; Manufacturer = "Anacomda DDR"; }
                else if (manufacturer.CompareTo("G SKILL INTL") == 0) { ddrType = EneDDRType.ZALLERA_DDR; Manufacturer = "ZalleRa DDR"; }
                else if (manufacturer.CompareTo("A-DATA TECHNOLOGY") == 0) { ddrType = EneDDRType.ADATA_DDR; Manufacturer = "ADATA DDR"; }
                else if (manufacturer.CompareTo("TEAM GROUP INC") == 0) { ddrType = EneDDRType.TEAMGROUP_DDR; Manufacturer = "TeamGroup DDR"; }
                else if (manufacturer.CompareTo("KLEVV") == 0) { ddrType = EneDDRType.KLEVV_DDR; Manufacturer = "KLEVV DDR"; }
                else if (manufacturer.CompareTo("0") == 0 && partNumber.CompareTo("ANACOMDA ET") == 0) { ddrType = EneDDRType.ANACOMDA_DDR; Manufacturer = "Anacomda DDR"; }
                else if (manufacturer.CompareTo("KIMTIGO") == 0) { ddrType = EneDDRType.KIMTIGO_DDR; Manufacturer = "Kimtigo DDR"; }
                else if (manufacturer.CompareTo("HMD ELECTRONICS AG") == 0) { ddrType = EneDDRType.OLOY_DDR; Manufacturer = "OLOy DDR"; }
                else if (manufacturer.CompareTo("ASGARD") == 0) { ddrType = EneDDRType.GLOWAY_DDR; Manufacturer = "Gloway DDR"; }
                else { return ddrType; }
            }
            catch (Exception ex)
            {
                // Logs the exception message and falls back to UNKNOWN_DDR, so the constructor
                // then reports the device as unsupported.
                ddrType = EneDDRType.UNKNOWN_DDR;
                LedLib2.LogFile.wrLog("Ene.ChkSpdCondition4Name get exception:" + ex.Message, true);
            }
            return ddrType;
        }

        /// <summary>
        /// Each listed generic mode maps one-to-one, Cycle becomes Auto and Rainbow becomes Wave.
        /// Any other value falls back to Still, so this method never returns Unspecified.
        /// </summary>
        internal static EneLedMode ConvertToEne_LedMode(UleLightingEffectModes iPattern)
        {
            switch (iPattern)
            {
                case UleLightingEffectModes.Off:
                    return EneLedMode.OFF;
                case UleLightingEffectModes.Still:
                    return EneLedMode.Still;
                case UleLightingEffectModes.Breath:
                    return EneLedMode.Breath;
                case UleLightingEffectModes.Flash:
                    return EneLedMode.Flash;
                case UleLightingEffectModes.DFlash:
                    return EneLedMode.DoubleFlash;
                case UleLightingEffectModes.Cycle:
                    return EneLedMode.Auto;
                case UleLightingEffectModes.Rainbow:
                    return EneLedMode.Wave;
                default:
                    return EneLedMode.Still;         
            }
        }

        /// <summary>
        /// Breathing effect: the configured color goes to HSL, its hue and saturation are kept, and
        /// lightness is stepped between 0.5 and about 0 in 25 steps of 0.02 each way, with a pause
        /// at each end. For example, Speed 3000 gives a 60 ms step sleep (1500/25) and a 1200 ms
        /// end pause (1500-300).
        /// </summary>
        private void EneModeLedEffBreathThd(UleLedEffectConfig newLedEffectConfig)
        {
            bool brightnessUp = true;
            int i = 0;
            int orgStep = 25;
            int sleepInterval = 0;
            int delayForClearance = 100;

            double hsl_h = 0.0;
            double hsl_s = 0.0;
            double hsl_l = 0.0;

            double minimumLightness = 0.5;
            double stepRatio = 0.02;

            System.Drawing.Color cLed = System.Drawing.Color.FromArgb(0, 0, 0);

            cLed = System.Drawing.Color.FromArgb((int)Convert.ToUInt32(newLedEffectConfig.LedColor));
            // The color's own lightness is discarded; the loop always starts from 0.5, so only hue
            // and saturation carry over.
            LedLib2.ColorUtil.RGB2HSL(cLed, out hsl_h, out hsl_s, out hsl_l);

            // the delay time is balanced by a reference table 
            UInt16[] refTbl = {300, 300, 300, 300, 300, 300};


            //Thread sleep value 
            sleepInterval = (newLedEffectConfig.Speed / 2) / orgStep;

            // The lead-in and trailing pause is half the Speed period minus the reference entry
            // for sp_level. refTbl has six entries; levels above 5 (the constructor's default 6
            // included) take the last one.
            delayForClearance = (newLedEffectConfig.Speed / 2) - refTbl[Math.Min(sp_level, refTbl.Length - 1)];

            // Shows the full configured color once, then waits out the lead-in pause before the
            // dimming starts.
            EneNativeMethods.AACDDR_SetMode(1, cLed.R, cLed.G, cLed.B, 0, newLedEffectConfig.Brightness);

            // When Speed/2 is at or below the reference entry, the pause is skipped instead of
            // sleeping a negative time.
            if (delayForClearance > 0)
            {
                Thread.Sleep(delayForClearance);
            }

            while (true)
            {
                if (brightnessUp)
                {
                    // This branch dims: 25 steps take the lightness from 0.5 down to about 0.0,
                    // each sent with the unchanged brightness.
                    for (i = orgStep - 1; i > -1; i--)
                    {
                        minimumLightness -= stepRatio;
                        cLed = LedLib2.ColorUtil.HSL2RGB(hsl_h, hsl_s, minimumLightness);

                        EneNativeMethods.AACDDR_SetMode(1, cLed.R, cLed.G, cLed.B, 0, newLedEffectConfig.Brightness);

                        Thread.Sleep(sleepInterval);
                    }

                    brightnessUp = false;

                    if (delayForClearance > 0)
                    {
                        Thread.Sleep(delayForClearance);
                    }
                }
                else
                {
                    // The mirror branch adds 0.02 25 times, bringing the lightness back to about
                    // 0.5, so the two halves form one breath.
                    for (i = 1; i < orgStep + 1; i++)
                    {
                        CancellationTokenSource ts = new CancellationTokenSource();
                        CancellationToken t = ts.Token;

                        minimumLightness += stepRatio;
                        cLed = LedLib2.ColorUtil.HSL2RGB(hsl_h, hsl_s, minimumLightness);

                        EneNativeMethods.AACDDR_SetMode(1, cLed.R, cLed.G, cLed.B, 0, newLedEffectConfig.Brightness);

                        Thread.Sleep(sleepInterval);
                    }

                    brightnessUp = true;

                    if (delayForClearance > 0)
                    {
                        Thread.Sleep(delayForClearance);
                    }
                }
            }
        }

        /// <summary>
        /// Flash and double flash share this loop. One timing row, indexed by sp_level, holds the
        /// lit time, the period of one flash and the full cycle length. With an example row of 100,
        /// 300, 1000, a single flash is on for 100 ms, off for 200 ms and then dark for 700 ms
        /// more, while a double flash leaves 1000-600=400 ms of extra dark.
        /// </summary>
        private void EneModeLedEffFlashThd(UleLedEffectConfig newLedEffectConfig)
        {
            int tmFlashBright;
            int tmFlashTotal;
            int tmFlashBreakInterval;
            int intervalSum;
            int flashBrightIdx = 0;

            tmFlashBright = 0;
            tmFlashTotal = 0;
            tmFlashBreakInterval = 0;
            intervalSum = 0;
            int lightCount = 1;

            if (!this.IsDoubleFlash)
            {
                lightCount = 1;

                tmFlashBright = LedLib2.LEDTiming.DDR_FlashTiming[this.sp_level, 0];
                tmFlashTotal = LedLib2.LEDTiming.DDR_FlashTiming[this.sp_level, 1];
                tmFlashBreakInterval = LedLib2.LEDTiming.DDR_FlashTiming[this.sp_level, 2];
            }
            else
            {
                lightCount = 2;

                tmFlashBright = LedLib2.LEDTiming.DDR_DFlashTiming[this.sp_level, 0];
                tmFlashTotal = LedLib2.LEDTiming.DDR_DFlashTiming[this.sp_level, 1];
                tmFlashBreakInterval = LedLib2.LEDTiming.DDR_DFlashTiming[this.sp_level, 2];
            }

            // The off time after each lit frame is the flash period minus the lit time.
            intervalSum = (tmFlashTotal - tmFlashBright);
            // The remaining dark time of the cycle after lightCount full flash periods. It is
            // skipped when it is zero or negative.
            flashBrightIdx = tmFlashBreakInterval - (tmFlashTotal * lightCount);

            while (true)
            {
                for (int i = 0; i < lightCount; i++)
                {
                    EneNativeMethods.AACDDR_SetMode(1, newLedEffectConfig.LedColor.Red, newLedEffectConfig.LedColor.Green,
                                                    newLedEffectConfig.LedColor.Blue, 0, newLedEffectConfig.Brightness);  // indicate in Still
                    Thread.Sleep(tmFlashBright);

                    // Off frames use native mode 0 with black, while lit frames use mode 1.
                    EneNativeMethods.AACDDR_SetMode(0, 0, 0, 0, 0, newLedEffectConfig.Brightness);                        // indicate in OFF
                    Thread.Sleep(intervalSum);
                }

                // in OFF status
                if (flashBrightIdx > 0)
                {
                    // The extra dark gap closes one cycle before the flashes repeat.
                    Thread.Sleep(flashBrightIdx);
                }             
            }
        }

        /// <summary>
        /// A color cycle with a fixed hue step of 3. With 30/3=10 frames per 30 degrees, each frame
        /// sleeps CycleTiming column 1 divided by 10. At every multiple of 30 degrees it sleeps
        /// column 0 minus column 1 instead.
        /// </summary>
        private void EneModeLedEffAutoThdEx(UleLedEffectConfig newLedEffectConfig) // new algorithm
        {
            int tmHueOnce = 0;
            int tmSleepTime = 0;
            int tmDelayPoint = 0;
            int i = 0;
            int color_code;
            int speed_level = 0;
            System.Drawing.Color cLed = System.Drawing.Color.FromArgb(0, 0, 0);

            if (newLedEffectConfig.Speed <= 0)
            {
                speed_level = 0;
            }
            else if (newLedEffectConfig.Speed >= 9)
            {
                speed_level = 9;
            }

            tmHueOnce = 3;
            double out_value = 30 / tmHueOnce;
            tmSleepTime = LedLib2.IT8297.MCU_8297.CycleTiming[speed_level, 1] / (int)out_value;
            tmDelayPoint = LedLib2.IT8297.MCU_8297.CycleTiming[speed_level, 0] - LedLib2.IT8297.MCU_8297.CycleTiming[speed_level, 1];

            LedLib2.HSLObject m_hslColor = new LedLib2.HSLObject();
            m_hslColor.Init_Obj(0, 9, tmHueOnce);
            while (true)
            {
                color_code = m_hslColor.GetColor().ToArgb();

                // Rebuilds the color from its packed ARGB bytes (alpha, red, green, blue, in that
                // order), which gives the same components that GetColor returned.
                cLed = System.Drawing.Color.FromArgb((byte)(color_code >> 24), (byte)(color_code >> 16), (byte)(color_code >> 8), (byte)color_code);

                // The listed types receive R, G, B in order, and any other type receives R, B, G.
                // Of the types this class assigns, only ZALLERA_DDR reaches the swapped branch.
                if ((gCurDDRType == EneDDRType.UNKNOWN_DDR) || (gCurDDRType == EneDDRType.KLEVV_DDR) || (gCurDDRType == EneDDRType.APACER_DDR) ||
                   (gCurDDRType == EneDDRType.GEIL_2_DDR) || (gCurDDRType == EneDDRType.ANACOMDA_DDR) || (gCurDDRType == EneDDRType.POWERX_DDR) || (gCurDDRType == EneDDRType.TIGO_DDR) ||
                   (gCurDDRType == EneDDRType.TEAMGROUP_DDR) || (gCurDDRType == EneDDRType.ADATA_DDR) || (gCurDDRType == EneDDRType.KING_MAX_DDR) || (gCurDDRType == EneDDRType.KIMTIGO_DDR)
                   || (gCurDDRType == EneDDRType.OLOY_DDR) || (gCurDDRType == EneDDRType.GLOWAY_DDR))
                {
                    EneNativeMethods.AACDDR_SetMode(1, cLed.R, cLed.G, cLed.B, 0, newLedEffectConfig.Brightness);
                }
                else
                {
                    EneNativeMethods.AACDDR_SetMode(1, cLed.R, cLed.B, cLed.G, 0, newLedEffectConfig.Brightness);
                }

                if ((i % 30) != 0)
                {
                    Thread.Sleep(tmSleepTime);
                }
                else
                {
                    Thread.Sleep(tmDelayPoint);
                }

                // Stepping by 3 lands exactly on 360, so the counter wraps to 0 there.
                i = i + tmHueOnce;
                if (i == 360)
                {
                    i = 0;
                }
            }
        }

        /// <summary>
        /// The cycle effect used by SetLedEffect. Speeds 2–3 step the hue by 3, speeds 4–5 by 5,
        /// and all others by 1. The speed also picks the CycleTiming row, whose column 0 is split
        /// over 30/step frames: 30, 10 or 6 frames. Past hue 135 the step grows, and the color
        /// object is re-initialized with the larger step.
        /// </summary>
        private void EneModeLedEffAutoThd(UleLedEffectConfig newLedEffectConfig)
        {
            int tmHueOnce = 0;
            int tmSleepTime = 0;
            int tmDelayPoint = 0;
            int i = 0;
            int color_code;
            int speed_level = 0;
            System.Drawing.Color cLed = System.Drawing.Color.FromArgb(0, 0, 0);

            switch (newLedEffectConfig.Speed)
            {
                case 2:
                case 3:
                    tmHueOnce = 3;
                    break;
                case 4:
                case 5:
                    tmHueOnce = 5;
                    break;
                default:
                    tmHueOnce = 1;
                    break;
            }

            speed_level = newLedEffectConfig.Speed;

            // The division is done in integers: 30/1=30, 30/3=10 and 30/5=6, so each frame sleeps
            // one thirtieth, tenth or sixth of the row's column-0 time.
            double out_value = 30 / tmHueOnce;
            tmSleepTime = LedLib2.IT8297.MCU_8297.CycleTiming[speed_level, 0] / (int)out_value;
            // With a delay point of 0, frames at multiples of 30 call Sleep(0), which only yields
            // the thread instead of adding a pause.
            tmDelayPoint = 0;

            LedLib2.HSLObject m_hslColor = new LedLib2.HSLObject();
            // Brightness is handed to the HSL object here as well as to every SetMode frame.
            m_hslColor.Init_Obj(0, (uint)newLedEffectConfig.Brightness, tmHueOnce);
            while (true)
            {
                color_code = m_hslColor.GetColor().ToArgb();

                cLed = System.Drawing.Color.FromArgb((byte)(color_code >> 24), (byte)(color_code >> 16), (byte)(color_code >> 8), (byte)color_code);

                if ((gCurDDRType == EneDDRType.UNKNOWN_DDR) || (gCurDDRType == EneDDRType.KLEVV_DDR) || (gCurDDRType == EneDDRType.APACER_DDR) ||
                   (gCurDDRType == EneDDRType.GEIL_2_DDR) || (gCurDDRType == EneDDRType.ANACOMDA_DDR) || (gCurDDRType == EneDDRType.POWERX_DDR) || (gCurDDRType == EneDDRType.TIGO_DDR) ||
                   (gCurDDRType == EneDDRType.TEAMGROUP_DDR) || (gCurDDRType == EneDDRType.ADATA_DDR) || (gCurDDRType == EneDDRType.KING_MAX_DDR) || (gCurDDRType == EneDDRType.KIMTIGO_DDR)
                   || (gCurDDRType == EneDDRType.OLOY_DDR) || (gCurDDRType == EneDDRType.GLOWAY_DDR))
                {
                    EneNativeMethods.AACDDR_SetMode(1, cLed.R, cLed.G, cLed.B, 0, newLedEffectConfig.Brightness);
                }
                else
                {
                    EneNativeMethods.AACDDR_SetMode(1, cLed.R, cLed.B, cLed.G, 0, newLedEffectConfig.Brightness);
                }

                if ((i % 30) != 0)
                {
                    Thread.Sleep(tmSleepTime);
                }
                else
                {
                    Thread.Sleep(tmDelayPoint);
                }

                //change hue value
                int Hue_180 = 360 / 2 - 45;   //(180 - 45)  Length of Red to Green
                int plus_hue = 0;
                // Below 135 degrees the counter advances by the base step. From 135 on it adds 2,
                // 4 or 5 more, giving steps of 3, 7 or 10.
                if (i < Hue_180)
                {
                    plus_hue = tmHueOnce;
                }
                else
                {
                    int tmPlus = 0;

                    if (tmHueOnce == 1)
                    {
                        tmPlus = 2;
                    }
                    else if (tmHueOnce == 3)
                    {
                        tmPlus = 2 * 2;
                    }
                    else if (tmHueOnce == 5)
                    {
                        tmPlus = 1 * 5;
                    }
                    plus_hue = tmHueOnce + tmPlus;
                }
                // The counter itself only tracks progress; the color shown comes from m_hslColor.
                i = i + plus_hue;


                // Once the counter passes 360 it restarts at 0, but the color object keeps its
                // last initialization.
                if (i > 360)
                {
                    i = 0;
                }

                // The counter hits this value once per lap, because each step divides 135. With
                // step 1 it reaches 135 and then 138, so the object is re-initialized at hue 139
                // with step 3. Step 3 leads to 142, giving hue 143 with step 7, and step 5 leads
                // to 145, giving hue 146 with step 10.
                if (i == Hue_180 + plus_hue)
                {
                    m_hslColor.Init_Obj((double)(Hue_180 + plus_hue + 1), (uint)newLedEffectConfig.Brightness, plus_hue);
                }
            }
        }

        /// <summary>
        /// Resends native mode 5 with the stored color and brightness every 3300 ms. The first send
        /// comes only after the first wait, so until then the LEDs keep their previous state.
        /// </summary>
        private void EneModeLedEffWaveThd(UleLedEffectConfig newLedEffectConfig)
        {
            while (true)
            {
                Thread.Sleep(3300);
                EneNativeMethods.AACDDR_SetMode(5, newLedEffectConfig.LedColor.Red, newLedEffectConfig.LedColor.Green,
                                                      newLedEffectConfig.LedColor.Blue, 0, newLedEffectConfig.Brightness);
            }
        }

        /// <summary>
        /// Aborts the stored effect thread only while it is alive, then clears the reference. A
        /// thread that has already ended keeps its reference until the next effect overwrites it.
        /// </summary>
        private void StopLedEffectThread()
        {
            if (this.gModeLedEffThd != null)
            {
                if (this.gModeLedEffThd.IsAlive)
                {
                    gModeLedEffThd.Abort();
                    gModeLedEffThd = null;
                }
            }
        }

        #endregion
    }
}
