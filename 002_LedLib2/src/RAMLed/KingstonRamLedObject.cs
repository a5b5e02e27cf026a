/*
 * Controls the LEDs on a set of memory modules by writing registers over a bus-level interface,
 * after deciding from SPD data whether every module qualifies. A constructor sets bCanControl from
 * that check, and every public call does nothing but return ERROR_INVALID_OPERATION while it is
 * false. SetLedEffect is the entry point: it stops any running effect thread, then either starts a
 * background thread for Breath, Blink and DBlink, or runs one hardware transaction for the other
 * modes. That transaction always goes StartSetCmd, then set_mode, set_color, set_bright and
 * set_speed, then SetCmdDone and Apply. The mode, speed level and packed colour live in shared
 * fields that the thread, the register writers and SetLedEffect all read and change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Management;
using System.Threading;
using Microsoft.Win32;
using System.ServiceProcess;
using LedLib2.LED_V4;

namespace LedLib2.RAMLed
{
    /// <summary>
    /// Each low-level write goes either to two targets through Skx_SMB_ByteRW (first argument 0,
    /// then 1) or to one target through MCU_Rw, chosen by bIsSkxCpu, with a 10 ms sleep after each
    /// write.
    /// </summary>
    public class KingstonRamLedObject
    {
        // const value
        public const uint ERROR_INVALID_OPERATION = 0x10DD;
        /// <summary>
        /// A zero result code, kept beside ERROR_INVALID_OPERATION, which the public methods return
        /// when control is not allowed and which the set_* writers return for a mode they do not
        /// handle.
        /// </summary>
        public const uint ERROR_SUCCESS = 0x00000000;

        // public var
        public bool bCanControl { get; private set; }
        public KingstonLedMode CurrentLedMode { get; private set; }

        // private var
        private bool bIsSkxCpu = false;
        // default value
        private int ramPatt = 2;
        /// <summary>
        /// Speed level. It indexes BreathTiming and the LEDTiming tables, so it must stay within
        /// their bounds. SetLedEffect changes it directly when it gets a Speed other than -1, and
        /// set_speed changes it after its writes.
        /// </summary>
        private int sp_level = 6;
        /// <summary>
        /// Brightness level used by the breath and blink thread. It is sent as (level + 1) * 10, so
        /// the default 9 gives 100.
        /// </summary>
        private int ksBrig_Lv = 9;
        private byte mcuSAddr = 0x4E; // 7 bits, 0x4E = 0x9C(8 bits)
        /// <summary>
        /// Colour packed as 0xRRGGBB. For example, R=255, G=128, B=0 packs to 0xFF8000. The thread
        /// unpacks it again in PollingLedEffect.
        /// </summary>
        private int ksColor = 0;  // new_color;
        // MB_MCU
        private uint MbMcuFwVer = 0;
        // default value
        private UInt16[] BreathTiming = new UInt16[6] { 1200, 1000, 800, 600, 400, 200 };

        // dynamic value
        private KingstonLedMode curMode = KingstonLedMode.Static;
        /// <summary>
        /// Last colour written by set_color. It is updated only when that write path was taken.
        /// </summary>
        private byte cR = 100;
        private byte cG, cB;
        /// <summary>
        /// Last value passed to set_bright, stored before the *10 scaling.
        /// </summary>
        private byte curBright = 7;

        /// <summary>
        /// Passed by ref as the data byte of every bus call.
        /// </summary>
        private byte pNull = 0x00;
        /// <summary>
        /// Breath period in ms taken from BreathTiming. The thread divides it into 25 steps.
        /// </summary>
        private UInt16 ksSpeed;
        /// <summary>
        /// MCU type and firmware version for the motherboard. set_speed uses them only to adjust
        /// the Breath timing. Only the second constructor sets them.
        /// </summary>
        private McuOnMB MbMcuType;
        /// <summary>
        /// Background thread that runs the software Breath, Blink and DBlink effects. It is
        /// replaced on every SetLedEffect call.
        /// </summary>
        private Thread ksLedEffThd;

        //private
        private string CurrentPath5 = "";
        /// <summary>
        /// Path of the SPD dump XML read by both module checks. GetSpdXmlPath prefixes it with a
        /// directory taken from the registry.
        /// </summary>
        private string spdXml = "";
        /// <summary>
        /// Its Elapsed handler and 10 s interval are set in the second constructor.
        /// </summary>
        private System.Timers.Timer RamLedSyncTimer = new System.Timers.Timer();


        /// <summary>
        /// Decides whether control is allowed from the SPD XML file alone. The MCU type, firmware
        /// version and bus flag keep their defaults here, so bIsSkxCpu is false and every write
        /// takes the single MCU_Rw path.
        /// </summary>
        public KingstonRamLedObject(string _spdxml)
        {
            bCanControl = false;
            CurrentLedMode = KingstonLedMode.Unknown;
            spdXml = _spdxml;

            bCanControl = IsKingsLedRamModule(spdXml);
        }

        /// <summary>
        /// Decides whether control is allowed from the module list and then the X168 check on
        /// _spdxml. It also records the bus flag and the MCU type and firmware that set_speed's
        /// Breath timing depends on.
        /// </summary>
        public KingstonRamLedObject(
            string _cur_path2,
            string _spdxml,
            List<RamModuleInfo> lstRamInfos,
            McuOnMB mom,
            uint uMcuOnMBFwVer,
            bool _bIsSkx)
        {
            bCanControl = false;
            bIsSkxCpu = _bIsSkx;
            CurrentPath5 = _cur_path2;
            CurrentLedMode = KingstonLedMode.Unknown;
            MbMcuType = mom;
            MbMcuFwVer = uMcuOnMBFwVer;
            spdXml = _spdxml;

            bCanControl = IsKingsLedRamModule(lstRamInfos);

            // The handler is attached and the interval set here, but Start is not called in this
            // constructor.
            RamLedSyncTimer.Elapsed += new ElapsedEventHandler(RamLedSyncTimer_Tick);
            RamLedSyncTimer.Interval = 10000;
        }

        /// <summary>
        /// Turns the LEDs off by passing only the Off mode. All -1 arguments leave colour,
        /// brightness and speed unchanged and skip their writes.
        /// </summary>
        public uint TurnOff()
        {
            uint r = 0;

            if (!bCanControl)
            {
                LogFile.wrLog("[msg_628]: KingstonRamLedObject.TurnOff() - bCanControl is false.", true);
                return ERROR_INVALID_OPERATION;
            }

            // Off is not a thread mode, so this runs the hardware transaction. Inside it,
            // set_mode's follow-up set_speed returns ERROR_INVALID_OPERATION for Off without
            // writing anything.
            r = SetLedEffect(KingstonLedMode.Off, -1, -1, -1, -1, -1);

            return r;
        }

        /// <summary>
        /// Unlike TurnOff, keeps the Static mode and writes black. Brightness 9 becomes
        /// set_bright(10), which sends the byte 100.
        /// </summary>
        public uint DarkOff()
        {
            uint r = 0;

            if (!bCanControl)
            {
                LogFile.wrLog("[msg_629]: KingstonRamLedObject.DarkOff() - bCanControl is false.", true);
                return ERROR_INVALID_OPERATION;
            }

            r = SetLedEffect(KingstonLedMode.Static, 0, 0, 0, 9, -1);

            return r;
        }

        /// <summary>
        /// Any argument of -1 means keep the current value and skip that register write. The colour
        /// channels are tested only through color_R, so G and B are used whenever R is not -1. The
        /// code returned is the one from the last write, which is Apply on the hardware path and 0
        /// on the thread path.
        /// </summary>
        public uint SetLedEffect(KingstonLedMode m, int color_R, int color_G, int color_B, int Brightness, int Speed)
        {
            uint r = 0;

            if (!bCanControl)
            {
                LogFile.wrLog("KingstonRamLedObject.SetPattern() - bCanControl is false.", true);
                return ERROR_INVALID_OPERATION;
            }

            // 如果此時正在跑 ksLedEffThd，必須先停止這個 Thread
            StopLedEffectThread();

            // Packed before the mode branch so that the thread always sees the newest colour.
            if (color_R != -1) ksColor = (color_R << 16) | (color_G << 8) | color_B;

            if (Speed != -1)
            {
                sp_level = Speed;
            }

            // These three modes are handled in software. The thread rewrites the colour on a
            // timer, and this path makes no register writes of its own.
            if (m == KingstonLedMode.Breath || m == KingstonLedMode.Blink ||
                m == KingstonLedMode.DBlink)
            {
                curMode = m;
                if (Brightness != -1) ksBrig_Lv = Brightness;
                // BreathTiming has six entries for the levels 0 to 9 (the default is 6), so the
                // levels past 5 take its last entry. Level 0 gives 1200 ms and level 5 gives 200
                // ms, so a higher level means a faster effect.
                ksSpeed = BreathTiming[Math.Min(sp_level, BreathTiming.Length - 1)];

                // 在這個 Thread 實作軟體線呼吸燈
                ksLedEffThd = new Thread(KsLedEffThread);
                // A background thread does not keep the process alive. It loops forever and ends
                // only through StopLedEffectThread.
                ksLedEffThd.IsBackground = true;
                ksLedEffThd.Start();
                // 呼吸燈會用 ksBrig_Lv, ksColor,
            }
            else
            {
                // The order matters: set_mode must run before set_color, set_bright and set_speed,
                // because each of those checks curMode and refuses modes it does not handle.
                r = StartSetCmd();

                // This test uses the numeric value of the mode, so a mode whose value is 0 skips
                // set_mode and keeps the previous curMode.
                if ((int)m != 0)
                {
                    r = set_mode(m);  
                }

                if (color_R != -1)
                {
                    r = set_color((byte)color_R, (byte)color_G, (byte)color_B);
                }

                if (Brightness != -1)
                {
                    // The caller's level is shifted by one before set_bright scales it by 10. For
                    // example, 4 becomes 5, which sends 50.
                    r = set_bright(Brightness + 1);
                }

                if(Speed != -1)
                {
                    r = set_speed(Speed);
                }

                // SetCmdDone and Apply then close the transaction that StartSetCmd opened. Each of
                // them overwrites r, so earlier write results are not returned.
                r = SetCmdDone();
                r = Apply();
            }

            return r;
        }

        // Check ram spd 中 Manufacture 內容僅可為 "Kingston"
        //       Check ram spd 中 PartNumber 最後一碼為 'l'

        private bool IsKingsLedRamModule(string xmlFile)
        {
            // Both conditions must hold for every module in the file. The manufacturer must match
            // a fixed lowercase name, and the trimmed part number must end in 'l'. If the file
            // does not exist, or any step throws, the result is false.
            bool r = true;
            XmlDocument xmlDoc = new XmlDocument();
            // Together with the 1 s sleep, the load is retried for up to about 40 s while the file
            // cannot be opened.
            int retry = 40; // (40秒)，這個手法與 CFL 64GB 有關
            bool bOpenSpdOk = false;
            
            try
            {
                if (File.Exists(xmlFile))
                {
                    while(!bOpenSpdOk && (retry > 0))
                    {
                        try
                        {
                            xmlDoc.Load(xmlFile);
                            bOpenSpdOk = true;
                        }
                        catch(Exception)
                        {
                            retry -= 1;
                            Thread.Sleep(1000);
                        }
                    }

                    if (!bOpenSpdOk)
                    {
                        LogFile.wrLog("[err_487]: IsKingsLedRamModule(), Open SPD_Dump.xml fail.", true);
                        r = false;
                        return r;
                    }

                    // X170(manufacture) & X175(part number)
                    XmlNodeList mans = xmlDoc.SelectNodes("MemorySPDInfos/MemorySPDInfo/Manufacture");
                    // With more than one module, each manufacturer must equal the name exactly
                    // after lowercasing, without trimming. Every part number is still checked even
                    // after one fails.
                    if (mans.Count > 1)
                    {
                        foreach(XmlNode x in mans)
                        {
                            string m = x.InnerText;
                            if(m.ToLower() != "kingston")
                            {
                                return false;
                            }
                        }

                        XmlNodeList pns = xmlDoc.SelectNodes("MemorySPDInfos/MemorySPDInfo/PartNumber");
                        foreach(XmlNode x in pns)
                        {
                            string n = x.InnerText.ToLower();
                            n = n.Trim();
                            // An empty part number makes Substring throw. The outer catch turns
                            // that into false.
                            string p = n.Substring(n.Length - 1);
                            if (p != "l")
                            {
                                r = false;
                            }
                        }
                    }
                    else
                    {
                        // With one module or none, only the first matching node is read. The
                        // manufacturer only needs to contain the name. A missing node throws and
                        // is caught, giving false.
                        XmlNode node = xmlDoc.DocumentElement.SelectSingleNode("/MemorySPDInfos/MemorySPDInfo/Manufacture");
                        string manufacture = node.InnerText.ToLower();
                        if (manufacture.Contains("kingston"))
                        {
                            node = xmlDoc.DocumentElement.SelectSingleNode("/MemorySPDInfos/MemorySPDInfo/PartNumber");
                            string partNumber = node.InnerText.ToLower();
                            partNumber = partNumber.Trim();
                            string part_last = partNumber.Substring(partNumber.Length - 1);
                            if (part_last != "l")
                            {
                                r = false;
                            }
                        }
                        else
                        {
                            r = false;
                        }
                    }
                }
                else
                {
                    r = false;
                }
            }
            catch (Exception x)
            {
                // The log message in each branch records the outcome.
                r = false;
                LogFile.wrLog("[ex424]: IsKingsLedRamModule() thrown an exception, " + x.Message, true);
            }

            if (r)
            {
                LogFile.wrLog("[dbg_424]: IsKingsLedRamModule() return TRUE.", true);
            }
            else
            {
                LogFile.wrLog("[dbg_425]: IsKingsLedRamModule() return FALSE.", true);
            }

            return r;
        }

        /// <summary>
        /// Requires at least one module in the list. Every module's manufacturer, trimmed and
        /// lowercased, must equal the fixed name, and then the SPD file must also pass
        /// ChkCondition2. Any exception, such as a null manufacturer string, gives false.
        /// </summary>
        private bool IsKingsLedRamModule(List<RamModuleInfo> lstRam)
        {
            bool r = true;

            if (lstRam.Count < 1)
            {
                return false;
            }

            try
            {
                foreach(RamModuleInfo info in lstRam)
                {
                    string s = info.mManufacture.ToLower().Trim();
                    if (s != "kingston")
                    {
                        return false;
                    }
                }

                // This is reached only when every manufacturer matched, so the file is read only
                // for lists that already pass.
                r = ChkCondition2();
            }
            catch(Exception)
            {
                r = false;
            }

            return r;
        }

        /// <summary>
        /// 2019-03-19
        /// Condition2:(檢查完 FW 後, 才會檢查 DDR)
        /// 檢查 SPD X168
        /// 條件式: X168 = 16 
        /// </summary>
        /// <returns></returns>
        private bool ChkCondition2()
        {
            bool r = true;
            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                // With no file the check fails without logging.
                if (!File.Exists(spdXml))
                {
                    return false;
                }

                xmlDoc.Load(spdXml);

                // get x168
                for (int i = 0; i < xmlDoc.SelectSingleNode("MemorySPDInfos").ChildNodes.Count; i++)
                {
                    string x168 = xmlDoc.SelectNodes("//X168")[i].InnerText;
                    LogFile.wrLog(string.Format("[msg_593]: DDR_{0}, X168 = {1}", i, x168), false);
                    if (x168 != "16")
                    {
                        return false;
                    }
                }
            }
            catch(Exception x)
            {
                LogFile.wrLog("[ex705]: KingstonRamLedObject.ChkCondition2(), " + x.Message, true);
                r = false;
            }
            
            return r;
        }

        private bool GetSpdXmlPath()
        {
            bool r = true;
            RegistryKey key = Registry.LocalMachine;
            string keyPath = @"SOFTWARE\NORRANO\AppCenter\ApInfo\EasyTuneEngineService";
            object pValue = new object();

            try
            {
                // Opened writable. key now refers to the subkey, or to null when it does not
                // exist, and the finally block closes whichever is non-null.
                key = key.OpenSubKey(keyPath, true);
                               
                if(key != null)
                {
                    pValue = key.GetValue("Path", "");
                    string s = pValue.ToString();
                    int index = s.LastIndexOf('\\');
                    if (index != -1)
                    {
                        /// @2019-09-05，經由 SPD guy 確認，本案 ET6 SPD path
                        /// 與 RGB App 是在同一個目錄中
                        string s2 = s.Substring(0, index+1);
                        // The directory is prefixed once on each successful call, so calling again
                        // would prefix it twice.
                        spdXml = spdXml.Insert(0, s2);
                    }
                    else
                    {
                        r = false;
                    }
                }
                else
                {
                    r = false;
                }
            }
            catch (Exception x)
            {
                pValue = 0;
                r = false;
                LogFile.wrLog("[ex316]: GetRegVal(), " + x.Message, true);
            }
            finally
            {
                if (key != null) key.Close();
            }

            return r;
        }

        /// <summary>
        /// High byte of a 16-bit timing. For example, 1200 = 0x04B0 gives 0x04.
        /// </summary>
        private byte GetMSB(UInt16 uVal)
        {
            UInt16 msb = (UInt16)(uVal >> 8);
            return (byte)msb;
        }

        /// <summary>
        /// Low byte of a 16-bit timing. For example, 1200 = 0x04B0 gives 0xB0.
        /// </summary>
        private byte GetLSB(UInt16 uVal)
        {
            UInt16 lsb = 0x00FF;
            lsb &= uVal;
            return (byte)lsb;
        }


        /// </ LED Driver 底層控制 start >
        ///  KS DRAM LED 的設定，必需由 KS_SmBusRW 來控制
        /// <returns></returns>
        private uint StartSetCmd()
        {
            // Writes 1 to register 0xE1 to open a settings transaction. SetCmdDone then writes 2
            // and Apply writes 3, and the writes in between are expected to fall between these.
            uint r = 0;

            // The bus flag sends the same command to both targets, 0 then 1. Otherwise it goes
            // once through MCU_Rw.
            if (bIsSkxCpu)
            {
                r = InvkSMBCtrl.Skx_SMB_ByteRW(0, mcuSAddr, 0xE1, 1, ref pNull, 0);
                Thread.Sleep(10);
                r = InvkSMBCtrl.Skx_SMB_ByteRW(1, mcuSAddr, 0xE1, 1, ref pNull, 0);
                Thread.Sleep(10);
            }
            else
            {
                // skip r value
                r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xE1, 1, ref pNull, 0, 0);
            }
            return r;
        }

        /// <summary>
        /// Writes 2 to register 0xE1 after the settings writes and before Apply.
        /// </summary>
        private uint SetCmdDone()
        {
            uint r = 0;

            if (bIsSkxCpu)
            {
                r = InvkSMBCtrl.Skx_SMB_ByteRW(0, mcuSAddr, 0xE1, 2, ref pNull, 0);
                Thread.Sleep(10);
                r = InvkSMBCtrl.Skx_SMB_ByteRW(1, mcuSAddr, 0xE1, 2, ref pNull, 0);
                Thread.Sleep(10);
            }
            else
            {
                r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xE1, 2, ref pNull, 0, 0);
            }
            return r;
        }

        /// <summary>
        /// Writes 3 to register 0xE1 as the last step of a transaction.
        /// </summary>
        private uint Apply()
        {
            uint r = 0;

            if (bIsSkxCpu)
            {
                r = InvkSMBCtrl.Skx_SMB_ByteRW(0, mcuSAddr, 0xE1, 3, ref pNull, 0);
                Thread.Sleep(10);
                r = InvkSMBCtrl.Skx_SMB_ByteRW(1, mcuSAddr, 0xE1, 3, ref pNull, 0);
                Thread.Sleep(10);
            }
            else
            {
                r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xE1, 3, ref pNull, 0, 0);
            }

            return r;
        }

        /// <summary>
        /// Writes the mode value to a register that depends on the mode: 0xE4 for Off, Breath,
        /// Blink, DBlink and Static, 0xE3 for ColorCycle, and 0xE2 for Rainbow. Any other mode
        /// returns ERROR_INVALID_OPERATION and leaves curMode unchanged.
        /// </summary>
        private uint set_mode(KingstonLedMode m)
        {
            uint r = 0;

            switch (m)
            {
                case KingstonLedMode.Off:
                case KingstonLedMode.Breath:
                case KingstonLedMode.Blink:
                case KingstonLedMode.DBlink:
                case KingstonLedMode.Static:
                    if (bIsSkxCpu)
                    {
                        r = InvkSMBCtrl.Skx_SMB_ByteRW(0, mcuSAddr, 0xE4, (byte)m, ref pNull, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.Skx_SMB_ByteRW(1, mcuSAddr, 0xE4, (byte)m, ref pNull, 0);
                        Thread.Sleep(10);
                        curMode = m;
                    }
                    else
                    {
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xE4, (byte)m, ref pNull, 0,0);
                        Thread.Sleep(10);
                        curMode = m;
                    }
                    // Resends the current speed level for the new mode. For Off and Static,
                    // set_speed returns ERROR_INVALID_OPERATION without writing, and that result
                    // is dropped.
                    set_speed(sp_level);
                    break;

                // ColorCycle also writes 100 to register 0xDD and resends the speed. curMode is
                // set before set_speed because set_speed picks its timings by curMode.
                case KingstonLedMode.ColorCycle:
                    if (bIsSkxCpu)
                    {
                        r = InvkSMBCtrl.Skx_SMB_ByteRW(0, mcuSAddr, 0xE3, (byte)m, ref pNull, 0);
                        Thread.Sleep(10);
                        curMode = m;
                        r = InvkSMBCtrl.Skx_SMB_ByteRW(1, mcuSAddr, 0xE3, (byte)m, ref pNull, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.Skx_SMB_ByteRW(1, mcuSAddr, 0xDD, 100, ref pNull, 0);
                        Thread.Sleep(10);
                        set_speed(sp_level);
                    }
                    else
                    {
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xE3, (byte)m, ref pNull, 0, 0);
                        Thread.Sleep(10);
                        curMode = m;
                        r = set_speed(sp_level);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xDD, 100, ref pNull, 0, 0);
                        Thread.Sleep(10);
                    }
                    break;

                // Rainbow writes only the mode. No speed is sent here.
                case KingstonLedMode.Rainbow:
                    if (bIsSkxCpu)
                    {
                        r = InvkSMBCtrl.Skx_SMB_ByteRW(0, mcuSAddr, 0xE2, (byte)m, ref pNull, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.Skx_SMB_ByteRW(1, mcuSAddr, 0xE2, (byte)m, ref pNull, 0);
                        Thread.Sleep(10);
                    }
                    else
                    {
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xE2, (byte)m, ref pNull, 0, 0);
                        Thread.Sleep(10);
                    }
                    curMode = m;
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }

            // curMode is set again here for every mode that was handled.
            curMode = m;
            return r;
        }

        /// <summary>
        /// Writes red, green and blue to registers 0xEC, 0xED and 0xEE in that order. It works only
        /// while curMode is Breath, Blink, DBlink or Static. Otherwise it returns
        /// ERROR_INVALID_OPERATION and makes no writes.
        /// </summary>
        private uint set_color(byte r, byte g, byte b)
        {
            uint rv = 0;

            switch (curMode)
            {
                case KingstonLedMode.Breath:
                case KingstonLedMode.Blink:
                case KingstonLedMode.DBlink:
                case KingstonLedMode.Static:
                    if (bIsSkxCpu)
                    {
                        // On the two-target path, all three channels go to target 0 before any go
                        // to target 1.
                        rv = InvkSMBCtrl.Skx_SMB_ByteRW(0, mcuSAddr, 0xEC, r, ref pNull, 0);
                        Thread.Sleep(10);
                        rv = InvkSMBCtrl.Skx_SMB_ByteRW(0, mcuSAddr, 0xED, g, ref pNull, 0);
                        Thread.Sleep(10);
                        rv = InvkSMBCtrl.Skx_SMB_ByteRW(0, mcuSAddr, 0xEE, b, ref pNull, 0);
                        Thread.Sleep(10);

                        rv = InvkSMBCtrl.Skx_SMB_ByteRW(1, mcuSAddr, 0xEC, r, ref pNull, 0);
                        Thread.Sleep(10);
                        rv = InvkSMBCtrl.Skx_SMB_ByteRW(1, mcuSAddr, 0xED, g, ref pNull, 0);
                        Thread.Sleep(10);
                        rv = InvkSMBCtrl.Skx_SMB_ByteRW(1, mcuSAddr, 0xEE, b, ref pNull, 0);
                        Thread.Sleep(10);
                    }
                    else
                    {
                        rv = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xEC, r, ref pNull, 0, 0);
                        Thread.Sleep(10); 
                        rv = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xED, g, ref pNull, 0, 0);
                        Thread.Sleep(10);
                        rv = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xEE, b, ref pNull, 0, 0);
                        Thread.Sleep(10);
                    }
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }
            cR = r;
            cG = g;
            cB = b;
            return rv;
        }

        // brightness 亮度
        private uint set_bright(int iBright)
        {
            // Writes iBright * 10 to register 0xDD in ColorCycle, Blink, DBlink and Static. Any
            // other mode, including Breath, returns ERROR_INVALID_OPERATION.
            uint r = 0;
            // The cast to byte keeps only the low 8 bits. So 10 gives 100, but 26 gives 260, which
            // becomes 4.
            byte by = (byte)(iBright*10);
            
            switch (curMode)
            {
                case KingstonLedMode.ColorCycle:
                case KingstonLedMode.Blink:
                case KingstonLedMode.DBlink:
                case KingstonLedMode.Static:
                    if (bIsSkxCpu)
                    {
                        r = InvkSMBCtrl.Skx_SMB_ByteRW(0, mcuSAddr, 0xDD, by, ref pNull, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.Skx_SMB_ByteRW(1, mcuSAddr, 0xDD, by, ref pNull, 0);
                        Thread.Sleep(10);
                    }
                    else
                    {
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xDD, by, ref pNull, 0, 0);
                        Thread.Sleep(10);
                    }
                    break;
                default:
                    return ERROR_INVALID_OPERATION;
            }
            curBright = (byte)iBright;
            return r;
        }

        /// <summary>
        /// Turns a speed level into 16-bit on, off and full times for the current mode, then writes
        /// each time as a high/low byte pair. Modes other than Breath, Blink, DBlink and ColorCycle
        /// return ERROR_INVALID_OPERATION and leave sp_level unchanged. iSp indexes the LEDTiming
        /// tables directly.
        /// </summary>
        private uint set_speed(int iSp)
        {
            // LED_Driver 的 Data 都是 UINt16
            uint r = 0;
            UInt16 on = 0, off = 0, full = 0;
            int t1 = 0, t2 = 0;
            byte p;
            LogFile.wrLog(string.Format("[msg_745]: KingstonRamLedObject.set_speed({0}).", iSp), false);
            switch (curMode)
            {
                case KingstonLedMode.Breath:
                    // 根據 MB_MCU type & firmware version 調整 LED Timing
                    switch (MbMcuType)
                    {
                        case McuOnMB.Mcu_IT8295:
                            // Only the firmware bits masked by 0x000F0000 choose the adjustment.
                            // For firmware values that match neither case, on, off and full all
                            // stay 0.
                            switch (MbMcuFwVer & 0x000F0000)
                            {
                                // 1.6_x_x 才作調整
                                case 0x00010000: 
                                    // full is left at 0 in this case.
                                    on  = (UInt16)(LEDTiming.PluseTiming[iSp, 0] - 20);
                                    off = (UInt16)(LEDTiming.PluseTiming[iSp, 1] - 20);
                                    break;

                                // 1.7_x_x
                                case 0x00020000:
                                    // Each pair of levels takes different offsets. For example,
                                    // level 2 with a table pair of 1000 and 1200 gives on 840, off
                                    // 700 and full 700. A difference below zero wraps in the
                                    // UInt16 cast to a value above 2000, and the clamp below then
                                    // sets it to 2000.
                                    t1 = LEDTiming.PluseTiming[iSp, 0];
                                    t2 = LEDTiming.PluseTiming[iSp, 1];
                                    switch (iSp)
                                    {
                                        case 0: case 1:
                                            on = (UInt16)(t1 - 120);
                                            off = (UInt16)(t2 - 700);
                                            full = 800;
                                            break;
                                        case 2: case 3:
                                            on = (UInt16)(t1 - 160);
                                            off = (UInt16)(t2 - 500);
                                            full = 700;
                                            break;
                                        case 4: case 5:
                                            on = (UInt16)(t1 - 160);
                                            off = (UInt16)(t2 - 300);
                                            full = 460;
                                            break;
                                        default:
                                            on = (UInt16)t1;
                                            off = (UInt16)t2;
                                            full = 50;
                                            break;
                                    }
                                    break;

                                // 1.0, 1.1, ...
                                default:
                                    break;
                            }
                            break;
                        // Other MCU types use the table values unchanged, with full fixed at 100.
                        default:
                            on = (UInt16)LEDTiming.PluseTiming[iSp, 0];
                            off = (UInt16)LEDTiming.PluseTiming[iSp, 1];
                            full = 100;
                            break;
                    }

                    // 根據 SKX or LGA1151(100_300_400) set_Register Timing
                    // 避免 on, off 兩個值過大(IT8295 对时间做了限制<2000ms), MCU會怪怪的
                    if(on > 2000)
                    {
                        // Both times are limited to 2000 ms before they are written.
                        on = 2000;
                    }

                    if(off > 2000)
                    {
                        off = 2000;
                    }

                    // 以 MCU 為單位，決定把 BreathStartTime/BreathFullOnTime/BreathOffTime
                    // 三個 Timing 註冊到每個 MCU 還是 MCU 0 上 
                    if (bIsSkxCpu)
                    {
                        // On the two-target path, registers 0xDB and 0xDC get the fixed 0 and 50
                        // rather than full. The single path writes full.
                        for (p = 0; p < 2; p++)
                        {
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xD7, GetMSB(on), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xD8, GetLSB(on), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xD9, GetMSB(off), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xDA, GetLSB(off), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xDB, 0, ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xDC, 50, ref pNull, 0);
                            Thread.Sleep(10);

                            //------- 在RAM斷電時，2Ba:DE會死掉，因此設定一個時間交給 2Ba:DF，讓它自己定時DE
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xDE, 100, ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xDF, 0, ref pNull, 0);
                            Thread.Sleep(10);
                        }
                    }
                    else
                    {
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xD7, GetMSB(on), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xD8, GetLSB(on), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xD9, GetMSB(off), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xDA, GetLSB(off), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xDB, GetMSB(full), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xDC, GetLSB(full), ref pNull, 0, 0);
                        Thread.Sleep(10);
                      
                        //------- 在RAM斷電時，2Ba:DE會死掉，因此設定一個時間交給 2Ba:DF，讓它自己定時DE
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xDE, 100, ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xDF, 0, ref pNull, 0, 0);
                        Thread.Sleep(10);
                    }
                    break;

                case KingstonLedMode.Blink:
                    // Blink uses only on and full. The off-time written to 0xDB and 0xDC is full -
                    // on + 20. For example, on 200 and full 1000 give 820.
                    on = (UInt16)LEDTiming.FlashTiming[iSp, 0];
                    off = (UInt16)LEDTiming.FlashTiming[iSp, 1];
                    full = (UInt16)LEDTiming.FlashTiming[iSp, 2];
                    UInt16 BlickOffTime = (UInt16)(full-on);
                    BlickOffTime = (UInt16)(BlickOffTime + 20);
                    if (bIsSkxCpu)
                    {
                        for (p = 0; p < 2; p++)
                        {
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xD3, GetMSB(on), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xD4, GetLSB(on), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xDB, GetMSB(BlickOffTime), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xDC, GetLSB(BlickOffTime), ref pNull, 0);
                            Thread.Sleep(10);
                        }
                    }
                    else
                    {
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xD3, GetMSB(on), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xD4, GetLSB(on), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xDB, GetMSB(BlickOffTime), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xDC, GetLSB(BlickOffTime), ref pNull, 0, 0);
                        Thread.Sleep(10);
                    }
                    break;

                case KingstonLedMode.DBlink:
                    on = (UInt16)LEDTiming.FlashTiming[iSp, 0];
                    off = (UInt16)LEDTiming.FlashTiming[iSp, 1];
                    full = (UInt16)LEDTiming.FlashTiming[iSp, 2];
                    // For a double blink, the gap between flashes is off - on. The extra time at
                    // the end is full - 2*on - gap + 220. For example, on 100, off 300 and full
                    // 1500 give a gap of 200 and DBAT = 1500 - 200 - 200 + 220 = 1320.
                    UInt16 DBlickOffTime = (UInt16)(off-on);
                    UInt16 DBAT = (UInt16)(full-(2*on)-DBlickOffTime);
                    DBAT = (UInt16)(DBAT + 220);
                    if (bIsSkxCpu)
                    {
                        for (p = 0; p < 2; p++)
                        {
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xD3, GetMSB(on), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xD4, GetLSB(on), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xDB, GetMSB(DBlickOffTime), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xDC, GetLSB(DBlickOffTime), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xEA, GetMSB(DBAT), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xEB, GetLSB(DBAT), ref pNull, 0);
                            Thread.Sleep(10);
                        }
                    }
                    else
                    {
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xD3, GetMSB(on), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xD4, GetLSB(on), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xDB, GetMSB(DBlickOffTime), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xDC, GetLSB(DBlickOffTime), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xEA, GetMSB(DBAT), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xEB, GetLSB(DBAT), ref pNull, 0, 0);
                        Thread.Sleep(10);
                    }
                    break;

                case KingstonLedMode.ColorCycle:
                    // The cycle time is the table value minus 40, limited to 2000. It goes to 0xD5
                    // and 0xD6, while 0xD3 and 0xD4 get the fixed bytes 0 and 50.
                    on = (UInt16)(LEDTiming.CycleTiming[iSp] - 40);   // 自己 SET 的時間小於 50MS，MCU會怪怪的
                    if(on > 2000)   // 有對 IT8295 利用 timer1 實作的 speed control 上限
                    {
                        on = 2000;
                    }

                    if (bIsSkxCpu)
                    {
                        for (p = 0; p < 2; p++)
                        {
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xD3, 0, ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xD4, 50, ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xD5, GetMSB(on), ref pNull, 0);
                            Thread.Sleep(10);
                            r = InvkSMBCtrl.Skx_SMB_ByteRW(p, mcuSAddr, 0xD6, GetLSB(on), ref pNull, 0);
                            Thread.Sleep(10);
                        }
                    }
                    else
                    {
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xD3, 0, ref pNull, 0,0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xD4, 50, ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xD5, GetMSB(on), ref pNull, 0, 0);
                        Thread.Sleep(10);
                        r = InvkSMBCtrl.MCU_Rw(mcuSAddr, 0xD6, GetLSB(on), ref pNull, 0, 0);
                        Thread.Sleep(10);
                    }
                    break;

                default:
                    return ERROR_INVALID_OPERATION;
            }
            // sp_level is stored only after a handled mode.
            sp_level = iSp;
            return r;
        }
        /// </ LED Driver 底層控制 end >

        

        /// <summary>
        /// PollingLedEffect() 只有 StaticOn/Breath/SingleBlink/DoubleBlink 採用
        /// 一旦發 KSBreath，必需周期性地將 Reg 每間隔 t ms，往上寫一次
        /// 因此"ksLedEffThd"的功能，就是做這件事
        /// </summary>
        /// <param name="bInit"></param>
        private void PollingLedEffect(bool bInit, int iColor)  
        {
            // Runs one complete transaction that writes the given packed 0xRRGGBB colour. When
            // bInit is true it first sets the Static mode and afterwards the brightness from
            // ksBrig_Lv. It is used by the effect thread for each frame.
            StartSetCmd();
            
            // Static must be set first, because set_color refuses other modes. Once curMode is
            // Static, later calls with bInit false can write the colour alone.
            if (bInit)
            {
                set_mode(KingstonLedMode.Static);
            }
                        
            // 1.pollingledeffect 只有當 run 呼吸、閃爍燈才會用到
            // 2.呼吸、閃爍 燈主要是靠 timer 把預期顏色 set 到 DDR SPD X243~X245
            // 3.因為前一點的情況，把 pollingLedEffect()的顏色 set，放在這裏做
            set_color((byte)((iColor & 0x00FF0000) >> 16), (byte)((iColor & 0x00FF00) >> 8), (byte)(iColor & 0x000000FF));

            // Brightness is sent only on the first frame. Later frames change only the colour.
            if (bInit)
            {
                set_bright(ksBrig_Lv + 1);
            }

            // Every frame is committed with SetCmdDone and Apply.
            SetCmdDone();
            Apply();
        }

        /// <summary>
        /// 用這個 thread 進行 KsBreath 的 実作
        /// 邏輯必需如 KsR_OutStep/KsR_InStep 這兩隻 functions
        /// 這裏統一用 KsLedEffThread 實作 KsBreath in/out
        /// </summary>
        private void KsLedEffThread()
        {
            // Runs the software effect chosen by curMode when the thread starts, and loops until
            // aborted. Breath fades the lightness of ksColor down and up in 25 steps. Blink and
            // DBlink switch between ksColor and black, using the timing tables.
            int KsBreathMaxStep = 25;
            int curKsBreathStep = 1;

            int i;
            // The pause after each half of a breath cycle is fixed at 100 ms.
            int i_Delayms = 100; // 100ms delay
            int i_帶入之full_color = 0;
            int ri_帶入之full_color;

            double hi_顏色 = 0;
            double hi_顏色s = 0;
            double hi_顏色l = 0;
            double hi_顏色l_val = 0.5; // default value
            // Each step changes the HSL lightness by 0.02. Starting from 0.5, 25 steps bring it to
            // about 0 and 25 more bring it back to 0.5.
            double hi_顏色l_curve = 0.02;

            bool blBlinkOn = true;
            // Color.FromArgb on the packed int gives alpha 0 and keeps the R, G and B bytes. Only
            // those bytes are used later.
            Color c_帶入之full_color = Color.FromArgb(ksColor);           

            // curMode is read only here at the start. The first PollingLedEffect switches it to
            // Static, but this loop never checks it again.
            if(curMode == KingstonLedMode.Breath)
            {
                ColorUtil.RGB2HSL(c_帶入之full_color, out hi_顏色, out hi_顏色s, out hi_顏色l);
                // Integer division spreads one breath period over the steps. For example, 1200 ms
                // / 25 = 48 ms per step, and 200 ms gives 8 ms.
                ri_帶入之full_color = ksSpeed / KsBreathMaxStep; // 20, 毎次加 20ms

                // The first frame sets the Static mode, the full colour and the brightness. Later
                // frames send only the colour.
                PollingLedEffect(true, ksColor);
                // 2019-10-02, 依 SPD guy 要求先 hard-code 100ms
                if (i_Delayms > 0) Thread.Sleep(i_Delayms);

                // The loop alternates between fading down (step 1) and fading up (step 0). Hue and
                // saturation stay fixed and only lightness changes.
                while (1 > 0)
                {
                    if (curKsBreathStep == 1)
                    {
                        for (i = KsBreathMaxStep -1; i > -1; i--)
                        {
                            hi_顏色l_val -= hi_顏色l_curve;
                            // 使用 hi_顏色 來決定燈色曲線
                            c_帶入之full_color = ColorUtil.HSL2RGB(hi_顏色, hi_顏色s, hi_顏色l_val);
                            i_帶入之full_color = c_帶入之full_color.ToArgb();
                            PollingLedEffect(false, i_帶入之full_color);
                            Thread.Sleep(ri_帶入之full_color);
                        }
                        curKsBreathStep = 0;
                        if (i_Delayms > 0) Thread.Sleep(i_Delayms);
                    }
                    else
                    {
                        for (i = 1; i < KsBreathMaxStep + 1; i++)
                        {
                            hi_顏色l_val += hi_顏色l_curve;

                            // 使用 hi_顏色 來決定燈色曲線
                            c_帶入之full_color = ColorUtil.HSL2RGB(hi_顏色, hi_顏色s, hi_顏色l_val);
                            i_帶入之full_color = c_帶入之full_color.ToArgb();
                            PollingLedEffect(false, i_帶入之full_color);
                            Thread.Sleep(ri_帶入之full_color);
                        }
                        curKsBreathStep = 1;
                        if (i_Delayms > 0) Thread.Sleep(i_Delayms);
                    }
                }
            }

            // Because the Breath loop never ends, this is reached only when the thread starts in
            // Blink or DBlink.
            if(curMode == KingstonLedMode.Blink || curMode == KingstonLedMode.DBlink)
            {
                int on_timing, off_timing, full_timing;
                int bdly;
                int bdly_tot = 0;
                int d_count = 1; // light blink = 1, double blink = 2

                if ( curMode == KingstonLedMode.Blink)
                {
                    d_count = 1;
                    // The DDR timing tables are read at the sp_level value the thread starts with.
                    // A later speed change takes effect only through a new SetLedEffect, which
                    // restarts the thread.
                    on_timing = LEDTiming.DDR_FlashTiming[sp_level, 0];
                    off_timing = LEDTiming.DDR_FlashTiming[sp_level, 1];
                    full_timing = LEDTiming.DDR_FlashTiming[sp_level, 2];
                }
                else
                {
                    d_count = 2;
                    on_timing = LEDTiming.DDR_DFlashTiming[sp_level, 0];
                    off_timing = LEDTiming.DDR_DFlashTiming[sp_level, 1];
                    full_timing = LEDTiming.DDR_DFlashTiming[sp_level, 2];
                }
                // bdly is the dark time after each flash. bdly_tot is what remains of the full
                // period after d_count on/off pairs. For example, a single blink with on 100, off
                // 300 and full 1000 gives 100 ms lit, 200 ms dark and 700 ms more dark.
                bdly = off_timing - on_timing;
                bdly_tot = full_timing - off_timing * d_count;
                while (true)
                {
                    for (i = 0; i < d_count; i++)
                    {
                        // Only the first flash of the thread sets the mode and brightness. Later
                        // flashes rewrite just the colour.
                        if(blBlinkOn)
                        {
                            PollingLedEffect(true, ksColor);
                            blBlinkOn = false;
                        }
                        else
                        {
                            PollingLedEffect(false, ksColor);  // 2017-11-23 Improve about Blick Exclusive problem
                        }
                        // if fixed color, should be keep running
                        Thread.Sleep(on_timing);
                        // Writing colour 0 turns the LEDs dark between flashes.
                        PollingLedEffect(false, 0);
                        Thread.Sleep(bdly);
                    }
                    // A zero or negative remainder adds no extra pause.
                    if (bdly_tot > 0)
                    {
                        Thread.Sleep(bdly_tot);
                    }
                }
            }
        }

        /// <summary>
        /// Called at the start of every SetLedEffect, so a new effect never runs alongside the old
        /// thread. A thread that has already ended is left as it is and keeps its reference.
        /// </summary>
        private void StopLedEffectThread()
        {
            if(ksLedEffThd != null && ksLedEffThd.IsAlive)
            {
                ksLedEffThd.Abort();
                ksLedEffThd = null;
            }
        }

        /// <summary>
        /// Handler for RamLedSyncTimer's Elapsed event. Its body is empty, so a tick changes
        /// nothing.
        /// </summary>
        private void RamLedSyncTimer_Tick(object sender, EventArgs e)
        {
        }
    }
}
