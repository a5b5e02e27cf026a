/*
 * Works out which LED controller, firmware and lighting modes the board offers, and sets up the
 * objects that drive RAM, disk and onboard lighting. LedFuncSupported decodes LedIdv4 and the
 * board id into capability fields such as siv_Pid, LedFuncType, the b…Support mode flags, NumOfMcu
 * and the per-chip division counts. UseIT8295, GetLedCtrlBy and InitToConditionMode read those
 * fields, so LedFuncSupported has to run before them. RAM LED setup reads the spddumpXml file
 * through GetMemorySpdInfo and uses the chip flags to pick an MCU type, either inline or on a
 * background task. Boot-state helpers compare the WMI last-boot time with a registry value and
 * read the System event log.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Management;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows;
using System.Xml;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using Norrano.ULightingEffects.Devices;
using LedUsbDongle;
using LedLib2.IT8295;
using LedLib2.IT8297;
using LedLib2.LED_V4;
using LedLib2.H2Ram;
using LedLib2.GBPeripheralsLedAPI;

namespace LedLib2
{
    public partial class LedObject
    {
        /// <summary>
        /// Asks WMI for the primary operating system's LastBootUpTime and turns the DMTF timestamp
        /// string into a local DateTime.
        /// </summary>
        private DateTime GetLastBootTime()
        {
            // If the query returns no rows, the default DateTime is returned unchanged.
            DateTime dt = new DateTime();
            SelectQuery query = new SelectQuery("SELECT LastBootUpTime FROM Win32_OperatingSystem WHERE Primary='true'");

            // If several rows came back, the last one read would win, because each iteration
            // overwrites dt.
            using (ManagementObjectSearcher worker = new ManagementObjectSearcher(query))
                foreach (ManagementObject res in worker.Get())
                    dt = ManagementDateTimeConverter.ToDateTime(
                        res.Properties["LastBootUpTime"].Value.ToString()
                    );

            return dt;
        }

        /// <summary>
        /// Returns true the first time it is called after each boot. It stores the current boot
        /// time under the "LastBT" registry value and reports first run whenever the stored text
        /// differs from it.
        /// </summary>
        private bool ChkIsFirstRun()
        {
            bool bIsFirstRun = true;
            uint tdResult = 0;
            Object objRegVal = new object();
            StringBuilder regVal = new StringBuilder(256);
            DateTime lastbt = GetLastBootTime();
            
            // If the registry read reports ERROR_INVALID_OPERATION, the call counts as a first run
            // and nothing is written, so the next call will also see a first run.
            tdResult = GetRegVal("LastBT", ref objRegVal);
            if(tdResult == ERROR_INVALID_OPERATION)
            {
                return bIsFirstRun;
            }
            string s_regVal = "";

            // A stored value that is not a string leaves s_regVal empty. The comparison below then
            // fails, and the value is overwritten with the formatted boot time.
            try
            {
                s_regVal = (string)objRegVal;
            }
            catch(Exception ex)
            { }

            // The custom format gives year/month/day and a 24-hour clock to the second. In .NET
            // the "/" in the pattern is the current culture's date separator, so the stored text
            // depends on that culture.
            string strLastBT = lastbt.ToString("yyyy/MM/dd HH:mm:ss");
            // The registry is written only when the value differs, so repeated calls in one boot
            // session return false after the first.
            if (s_regVal != strLastBT)
            {
                SetRegStrValue("LastBT", strLastBT);
            }
            else
            {
                bIsFirstRun = false;
            }
            return bIsFirstRun;
        }

        /// <summary>
        /// Reads every System-log event with ID 27 created before now. The newest event decides the
        /// result: true if its first data value is "1", otherwise false.
        /// </summary>
        private bool BootFromShutdown()
        {
            bool bIsShutdown = false;
            DateTime nowTime = DateTime.Now;
            List<EVT_LOG_DATA> logDatas = new List<EVT_LOG_DATA>();

            // The XPath filter compares against SystemTime in UTC, so the local time is converted
            // and written in round-trip ("o") ISO 8601 form.
            string query = string.Format("*[System/EventID=27] and *[System[TimeCreated[@SystemTime < '{0}']]]", nowTime.ToUniversalTime().ToString("o"));
            EventLogQuery eventsQuery = new EventLogQuery("System", PathType.LogName, query);

            try
            {
                EventLogReader eventsInsLogReader = new EventLogReader(eventsQuery);

                // The selector pulls only the EventData Data values, so values[0] is the first
                // data item of each event.
                IEnumerable<string> queryList = new string[] { "Event/EventData/Data" };

                EventLogPropertySelector queryFilter = new EventLogPropertySelector(queryList);
                // ReadEvent returns null once the result set is exhausted, which ends the loop.
                EventRecord record = eventsInsLogReader.ReadEvent();

                while (record != null)
                {
                    var values = ((EventLogRecord)record).GetPropertyValues(queryFilter);
                    // A record with no data values makes this indexing throw, and that lands in
                    // the catch below with a false result.
                    string sType = values[0].ToString();
                    DateTime dt = record.TimeCreated.Value;
                    logDatas.Add(new EVT_LOG_DATA(sType, dt));
                    record = eventsInsLogReader.ReadEvent();
                }

                // Without reverse direction, the reader yields events oldest first, so the loop
                // starts at the newest. Both switch arms return, so only that one entry is ever
                // examined.
                for (int i = (logDatas.Count - 1); i >= 0; i--)
                {
                    EVT_LOG_DATA evtLog = logDatas[i];

                    switch (evtLog.sType)
                    {
                        case "1":
                            {
                                bIsShutdown = true;
                            }
                            return bIsShutdown;
                        default:
                            {
                                bIsShutdown = false;
                            }
                            return bIsShutdown;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in querying or reading is logged, and the result is treated as not
                // booted from shutdown.
                LogFile.wrLog("[ex352]: BootFromShutdown(), " + ex.Message, true);
                bIsShutdown = false;
            }
            // Reached only when no matching event exists or an exception was caught, and in both
            // cases the value is false.
            return bIsShutdown;
        }

        /// <summary>
        /// Builds ram_led_obj synchronously from the SPD XML. It does nothing when the file is
        /// missing or lists no modules.
        /// </summary>
        private void InitRamLedObj()
        {
            List<RamModuleInfo> lstRamInfo = new List<RamModuleInfo>();
            List<UleRamModuleInformation> ldataRamInfo = new List<UleRamModuleInformation>();

            // GetMemorySpdInfo returns false for a missing file and leaves the list empty, so the
            // Count test below covers that case too.
            GetMemorySpdInfo(ref lstRamInfo);
            if (lstRamInfo.Count > 0)
            {            
                // The MCU type is chosen in priority order IT8297, then IT8295, then IT7236. With
                // none of the flags set it stays Mcu_Unknown, so the chip flags from
                // LedFuncSupported should already be set.
                McuOnMB mcuType = McuOnMB.Mcu_Unknown;
                if (bUseIT8297)
                {
                    mcuType = McuOnMB.Mcu_IT8297;
                }
                else if (bUseIT8295)
                {
                    mcuType = McuOnMB.Mcu_IT8295;
                }
                else if (bUseIT7236)
                {
                    mcuType = McuOnMB.Mcu_IT7236;
                }
                LogFile.wrLog("[msg_348]: Initial ram_led_obj start.", false);
                ram_led_obj = new PeripheralDeviceManagement();

                // Converts the module entries into the RAM LED library's own module type before
                // they are handed over.
                LedConverter.To(lstRamInfo, ref ldataRamInfo);
                // The McuOnMB and MBIdentify values are cast by their numeric value into the
                // library's enums, so the two enum sets must keep matching numbers.
                ram_led_obj.RAM_LED_Object(CurrentPath, spddumpXml, ldataRamInfo, (UleMcuTypes)mcuType, uIT8295_FwVer, (UleMBIdentifyNumber)MB_Id, bIsX299_SKX);
                // Only a supported module turns on RAM syncing and records the DDR manufacturer.
                // Otherwise the object is kept, but bSyncRAM is left as it was.
                if (ram_led_obj.IsSupported)
                {
                    this.DDR_Manufacturer = ram_led_obj.szManufacturer;
                    bSyncRAM = true;
                    LogFile.wrLog("[msg_545]: RAM LED control is supported, Manafacture = " + ram_led_obj.szManufacturer, true);
                }
                else
                {
                    LogFile.wrLog("[msg_592]: RAM LED control is not supported.", true);
                }
            }
        }

        /// <summary>
        /// Scans external LED devices on the calling thread. It then returns at once while a
        /// background task sets up RAM LED control and the disk LED object.
        /// </summary>
        private void ScanPeripherals()
        {
            bool bRes = true;
            bool wait_spd_timeout = true;
            LogFile.wrLog("[msg_340]: ScanPeripherals() start.", false);
            ScanExtLedDevs();


            var lstRamInfoEx = new List<UleRamModuleInformation>();

            // The task is not awaited, so callers must rely on bReadSpdDone and on pdmDisk being
            // non-null to know how far it has got.
            Task.Factory.StartNew(() =>
            {
                {
                    List<RamModuleInfo> lstRamInfo = new List<RamModuleInfo>();
                    // Unlike InitRamLedObj, this path goes ahead whenever the XML file exists,
                    // even if it lists no modules.
                    if (GetMemorySpdInfo(ref lstRamInfo))
                    {
                        LogFile.wrLog("[msg_340]: ScanPeripherals() GetMemorySpdInfo is done.", false);

                        List<UleRamModuleInformation> lstRamUaseInfo = new List<UleRamModuleInformation>();

                        LedConverter.To(lstRamInfo, ref lstRamUaseInfo);

                        // Uses the same chip priority as InitRamLedObj: IT8297, then IT8295, then
                        // IT7236.
                        McuOnMB mcuType = McuOnMB.Mcu_Unknown;

                        if (bUseIT8297)
                            mcuType = McuOnMB.Mcu_IT8297;

                        else if (bUseIT8295)
                            mcuType = McuOnMB.Mcu_IT8295;

                        else if (bUseIT7236)
                            mcuType = McuOnMB.Mcu_IT7236;

                        LogFile.wrLog("[msg_348]: Initial ram_led_obj start.", false);
                        ram_led_obj = new PeripheralDeviceManagement();

                        ram_led_obj.RAM_LED_Object(CurrentPath, spddumpXml, lstRamUaseInfo, (UleMcuTypes)mcuType, uIT8295_FwVer, (UleMBIdentifyNumber)MB_Id, bIsX299_SKX);

                        // Same outcome handling as InitRamLedObj, except that the unsupported case
                        // is logged with false as the second argument instead of true.
                        if (ram_led_obj.IsSupported)
                        {
                            this.DDR_Manufacturer = ram_led_obj.szManufacturer;
                            bSyncRAM = true;
                            LogFile.wrLog("[msg_545]: RAM LED control is supported, Manafacture = " + ram_led_obj.szManufacturer, true);
                        }
                        else
                        {
                            LogFile.wrLog("[msg_592]: RAM LED control is not supported.", false);
                        }
                    }
                    else
                    {
                        // A missing SPD XML file ends up here, and no RAM LED object is created.
                        LogFile.wrLog("[ex585]: ScanPeripherals(), GetMemorySpdInfo is false.", false);
                    }
                    // the SPD read is over: the random task may start
                    bReadSpdDone = true;
                }

                // the ENE M.2 SSD LED that the pdmDisk paths drive
                PeripheralDeviceManagement disk = new PeripheralDeviceManagement();
                // The disk object is always set up with Mcu_Unknown, whatever chip flags are set.
                disk.Disk_LED_Object((UleMcuTypes)McuOnMB.Mcu_Unknown, uIT8295_FwVer, (UleMBIdentifyNumber)MB_Id, bIsX299_SKX);
                // pdmDisk is assigned only after Disk_LED_Object has returned, so a non-null
                // pdmDisk refers to an object whose setup call has finished. An exception earlier
                // in the task ends it before bReadSpdDone and pdmDisk are set.
                pdmDisk = disk;
            });
        }

        /// <summary>
        /// Starts Exe with strCmd through the shell. With bWait it blocks until the process ends
        /// and returns the exit code; without it, it returns 0 if a process was started and 1 if
        /// not.
        /// </summary>
        private int LaunchApp(string Exe, string strCmd, bool bWait = false)
        {
            int nRet = 0;
            bool bReturn = true;
            Process p = new Process();


            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
            psi.FileName = Exe;
            psi.Arguments = strCmd;
            psi.CreateNoWindow = false;
            // With shell execute on, Start can return false when no new process is created, for
            // example when an existing one handles the request. That case gives 1 below.
            psi.UseShellExecute = true;
            psi.WindowStyle = ProcessWindowStyle.Normal;
            p.StartInfo = psi;
            try
            {
                bReturn = p.Start();
                // The exit code is only meaningful when waiting. Without bWait, the result
                // reflects only whether Start reported a new process.
                if (bWait)
                {
                    p.WaitForExit();
                    nRet = p.ExitCode;
                }
                else
                {
                    nRet = bReturn ? 0 : 1;
                }
            }
            catch(Exception ex)
            {
                // A failed start is logged, and nRet keeps its initial 0, the same value as a
                // successful launch.
                LogFile.wrLog("[ex571]: Launch spddump.exe fail, " + ex.Message, false);
            }
            // Close releases the Process component's resources. It does not end a process that is
            // still running.
            p.Close();

            return nRet;
        }

        /// <summary>
        /// Appends one RamModuleInfo per child of the MemorySPDInfos root in spddumpXml and returns
        /// false only when the file does not exist. The list is added to, not cleared.
        /// </summary>
        private bool GetMemorySpdInfo(ref List<RamModuleInfo> lstInfo)
        {
            bool bRes = true;
            // A missing file gives false before anything is added, which is how both RAM LED setup
            // paths tell that the SPD data is absent.
            if (!File.Exists(spddumpXml))
            {
                return false;
            }

            // Load and the node lookups are not guarded, so a malformed file, or a root element
            // not named MemorySPDInfos, throws to the caller.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(spddumpXml);
            // The loop count comes from the root's children, but the values come from
            // document-wide searches. The i-th Manufacture is paired with the i-th PartNumber, so
            // every child must hold exactly one of each.
            for (int i = 0; i < xmlDoc.SelectSingleNode("MemorySPDInfos").ChildNodes.Count; i++)
            {
                string strManufacture = xmlDoc.SelectNodes("//Manufacture")[i].InnerText;
                string strPartNumber = xmlDoc.SelectNodes("//PartNumber")[i].InnerText;
                LogFile.wrLog(string.Format("[msg_774]: DDR Info, Manufacture = {0}, PartNumber = {1}", strManufacture, strPartNumber), true);
                lstInfo.Add(new RamModuleInfo(strManufacture, strPartNumber));
            }
            // Returns true even when the root has no children, in which case the list is
            // unchanged.
            return bRes;
        }

        /// <summary>
        /// Decodes LedIdv4 into the chip id and capability fields, may raise siv_Pid for certain
        /// boards, then sets the mode flags and counts for the detected controller. Returns
        /// LedFuncType, or 0 for a board that a siv_Pid 3 or higher branch does not list.
        /// </summary>
        private uint LedFuncSupported()
        {
            int iMaxDivs = 0;
            // Bit layout: bits 27 and up give the chip id, bits 24-26 ModelType, bits 20-23
            // LedFuncType and bits 16-19 the IO pin config. For LedIdv4 = 0x0A70003F this gives
            // chip 1, ModelType 2, LedFuncType 7, pin config 0, and low mode bits 0x3F.
            uChipId = LedIdv4 >> 27;
            LedFuncType = (LedIdv4 >> 20) & 0xF;
            ModelType = (LedIdv4 >> 24) & 0x7;
            ioPinConfigType = (LedIdv4 >> 16) & 0xF;

            // For these boards the chip id overrides siv_Pid before the branches below run. That
            // sends them to the siv_Pid 3 or siv_Pid 4 handling, and for X299 and B365 it marks
            // IT8297 use for GetLedCtrlBy.
            if (MB_Id == MBIdentify.A_AX370)
            {
                if (uChipId == 1)
                {
                    siv_Pid = 3;
                }
            }
            else if (MB_Id == MBIdentify.I_X299)
            {
                if (uChipId == 1)
                {
                    siv_Pid = 4;
                    bX299_Ues_IT8297 = true;
                }
            }
            else if (MB_Id == MBIdentify.I_C621)
            {
                siv_Pid = 4;
            }
            else if (MB_Id == MBIdentify.A_B450)
            {
                if (uChipId == 2 || uChipId == 3)
                {
                    siv_Pid = 4;
                }
            }
            else if (MB_Id == MBIdentify.I_B365 && uChipId == 3)
            {
                siv_Pid = 4;
                bB365_Use_IT8297 = true;
            }

            // siv_Pid 1: LedFuncType 5 to 8 means IT7236 MCUs; any other non-zero type gets the
            // mono setup for the A_AM4 platform.
            if (siv_Pid == 1)
            {
                if (LedFuncType > 0)
                {
                    bBreathSupport = ModeSupport(1);
                    bBeatSupport = ModeSupport(2);
                }
                // Auto mode is only considered from type 4 up, but it is set before the
                // IT7236/mono split below, so it also applies to mono types 4 and 9 or more.
                if (LedFuncType >= 4)
                {
                    bAutoSupport = ModeSupport(4);
                }
                if (LedFuncType >= 5 && LedFuncType < 9)
                {
                    bUseIT7236 = true;
                    bFlashSupport = ModeSupport(8);
                    bRandomSupport = ModeSupport(16);
                    bWaveSupport = ModeSupport(32);
                    // MCU and PH counts per type: 5 gives 1/1, 6 gives 2/1, 7 gives 3/1 and 8
                    // gives 5/2.
                    switch (LedFuncType)
                    {
                        case 5:
                            NumOfMcu = 1;
                            NumOfPH = 1;
                            break;
                        case 6:
                            NumOfMcu = 2;
                            NumOfPH = 1;
                            break;
                        case 7:
                            NumOfMcu = 3;
                            NumOfPH = 1;
                            break;
                        case 8:
                            NumOfMcu = 5;
                            NumOfPH = 2;
                            break;
                    }
                    // Two divisions per MCU, so type 8 with 5 MCUs gives it7236_max_divs = 10.
                    it7236_max_divs = NumOfMcu * 2;
                }
                else if (LedFuncType > 0)
                {
                    // Any non-zero type outside 5 to 8 lands here as mono, with only breath and
                    // beat modes.
                    bBreathSupport = ModeSupport(1);
                    bBeatSupport = ModeSupport(2);
                    monoPaltform = MonocPlatform.A_AM4_Mono;
                }
            }
            else if (siv_Pid == 2)
            {
                // siv_Pid 2 means an IT8295 whenever LedFuncType is non-zero. Its firmware version
                // decides the division count and the extra features.
                if (LedFuncType > 0)
                {
                    bUseIT8295 = true;
                    uIT8295_FwVer = MCU_8295.GetFWVersion();
                    // A zero firmware version skips the registry write and leaves it8295_max_divs
                    // at its previous value.
                    if (uIT8295_FwVer != 0)
                    {
                        SetRegVal("MCUFwVer", (int)uIT8295_FwVer);
                        // Versions 0x10000–0x1FFFF give 8 divisions and 0x20000–0x3FFFF give 9. A
                        // version outside both ranges leaves it8295_max_divs unchanged.
                        if (uIT8295_FwVer >= 0x10000 && uIT8295_FwVer < 0x20000)
                        {
                            it8295_max_divs = iMaxDivs = 8;
                        }
                        else if (uIT8295_FwVer >= 0x20000 && uIT8295_FwVer < 0x40000)
                        {
                            it8295_max_divs = iMaxDivs = 9;
                            // Array control is enabled only for exactly 0x20201, not for any other
                            // 2.x version.
                            if (uIT8295_FwVer == 0x20201)
                            {
                                bArrayCtrlSupport = true;
                            }
                            // The bounds are strict, so 0x30000 itself does not enable bAllWave,
                            // but 0x30001 up to 0x3FFFF does.
                            if (uIT8295_FwVer > 0x30000 && uIT8295_FwVer < 0x40000)
                            {
                                bAllWave = true;
                            }
                        }
                    }
                    bBreathSupport = ModeSupport(1);
                    bBeatSupport = ModeSupport(2);
                    bAutoSupport = ModeSupport(4);
                    bFlashSupport = ModeSupport(8);
                    bRandomSupport = ModeSupport(16);
                    bWaveSupport = ModeSupport(32);
                    bDFlashSupport = ModeSupport(64);
                    // Types 1, 2, 4 and 8 use one MCU; types 3, 5, 6 and 7 use three. Any other
                    // type leaves NumOfMcu unchanged.
                    switch (LedFuncType)
                    {
                        case 1:
                        case 2:
                        case 4:
                        case 8:
                            NumOfMcu = 1;
                            break;
                        case 3:
                        case 5:
                        case 6:
                        case 7:
                            NumOfMcu = 3;
                            break;
                        default:
                            break;
                    }
                }
            }
            else if (siv_Pid == 3)
            {
                // siv_Pid 3: each board has its own LedFuncType threshold that separates an IT8295
                // from a mono setup. UseIT8295 follows the same thresholds. An unlisted board
                // returns 0 with no flags set.
                switch (MB_Id)
                {
                    // H310 with type 7 or below is always mono. Above 7, this method sets nothing.
                    case MBIdentify.I_H310:
                        if (LedFuncType <= 7)
                        {
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            monoPaltform = MonocPlatform.I_H310_Mono;
                        }
                        break;
                    case MBIdentify.I_B360:
                        // B360 uses the IT8295 only for types 4, 5, 6 and 11. Every other type, 0
                        // included, takes the mono branch.
                        if (LedFuncType == 11 || (LedFuncType > 3 && LedFuncType < 7))
                        {
                            bUseIT8295 = true;
                            uIT8295_FwVer = MCU_8295.GetFWVersion();
                            if (uIT8295_FwVer != 0)
                            {
                                SetRegVal("MCUFwVer", (int)uIT8295_FwVer);
                                if (uIT8295_FwVer >= 0x10000 && uIT8295_FwVer < 0x20000)
                                {
                                    // Here only versions up to 0x2FFFF are mapped, so a 3.x
                                    // firmware leaves iMaxDivs at 0.
                                    iMaxDivs = 8;
                                }
                                else if (uIT8295_FwVer >= 0x20000 && uIT8295_FwVer < 0x30000)
                                {
                                    iMaxDivs = 9;
                                    if (uIT8295_FwVer == 0x20201)
                                    {
                                        bArrayCtrlSupport = true;
                                    }
                                }
                            }
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            bAutoSupport = ModeSupport(4);
                            bFlashSupport = ModeSupport(8);
                            bRandomSupport = ModeSupport(16);
                            bWaveSupport = ModeSupport(32);
                            bDFlashSupport = ModeSupport(64);
                            switch (LedFuncType)
                            {
                                case 4:
                                case 5:
                                case 6:
                                    NumOfMcu = 1;
                                    it8295_max_divs = 9;
                                    break;
                                // Type 11 ends up here: it takes the division count from the
                                // firmware (8, 9, or 0 when the version is zero or unmapped) and
                                // is logged as unsupported.
                                default:
                                    it8295_max_divs = iMaxDivs;
                                    LogFile.wrLog("[Err_1000]: LedFuncType is not support type.", true);
                                    break;
                            }
                        }
                        else
                        {
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            monoPaltform = MonocPlatform.I_B360_Mono;
                        }
                        break;
                    case MBIdentify.I_B365:
                        // B365 uses the IT8295 from type 5 upwards and is mono for types 1 to 4.
                        // Type 0 sets nothing.
                        if (LedFuncType > 4)
                        {
                            bUseIT8295 = true;
                            uIT8295_FwVer = MCU_8295.GetFWVersion();
                            if (uIT8295_FwVer != 0)
                            {
                                SetRegVal("MCUFwVer", (int)uIT8295_FwVer);
                                if (uIT8295_FwVer >= 0x10000 && uIT8295_FwVer < 0x20000)
                                {
                                    iMaxDivs = 8;
                                }
                                else if (uIT8295_FwVer >= 0x20000 && uIT8295_FwVer < 0x30000)
                                {
                                    iMaxDivs = 9;
                                    if (uIT8295_FwVer == 0x20201)
                                    {
                                        bArrayCtrlSupport = true;
                                    }
                                }
                            }
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            bAutoSupport = ModeSupport(4);
                            bFlashSupport = ModeSupport(8);
                            bRandomSupport = ModeSupport(16);
                            bWaveSupport = ModeSupport(32);
                            bDFlashSupport = ModeSupport(64);
                            // Only type 5 sets NumOfMcu. Higher types still get 9 divisions, but
                            // they are logged as unsupported.
                            if (LedFuncType == 5)
                            {
                                NumOfMcu = 1;
                                it8295_max_divs = 9;
                            }
                            else
                            {
                                it8295_max_divs = 9;
                                LogFile.wrLog("[Err_999]: LedFuncType is not support type.", true);
                            }
                        }
                        else if (LedFuncType > 0 && LedFuncType < 5)
                        {
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            monoPaltform = MonocPlatform.I_B365_Mono;
                        }
                        break;
                    case MBIdentify.I_Z370:
                        // Z370 uses the IT8295 from type 4 upwards (4 to 9 fully mapped) and is
                        // mono for types 1 to 3.
                        if (LedFuncType > 3)
                        {
                            bUseIT8295 = true;
                            uIT8295_FwVer = MCU_8295.GetFWVersion();
                            if (uIT8295_FwVer != 0)
                            {
                                SetRegVal("MCUFwVer", (int)uIT8295_FwVer);
                                if (uIT8295_FwVer >= 0x10000 && uIT8295_FwVer < 0x20000)
                                {
                                    iMaxDivs = 8;
                                }
                                else if (uIT8295_FwVer >= 0x20000 && uIT8295_FwVer < 0x30000)
                                {
                                    iMaxDivs = 9;
                                    if (uIT8295_FwVer == 0x20201)
                                    {
                                        bArrayCtrlSupport = true;
                                    }
                                }
                            }
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            bAutoSupport = ModeSupport(4);
                            bFlashSupport = ModeSupport(8);
                            bRandomSupport = ModeSupport(16);
                            bWaveSupport = ModeSupport(32);
                            bDFlashSupport = ModeSupport(64);
                            switch (LedFuncType)
                            {
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                case 8:
                                case 9:
                                    NumOfMcu = 1;
                                    it8295_max_divs = 9;
                                    break;
                                default:
                                    it8295_max_divs = 9;
                                    LogFile.wrLog("[Err_999]: LedFuncType is not support type.", true);
                                    break;
                            }
                        }
                        else if (LedFuncType > 0 && LedFuncType < 4)
                        {
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            monoPaltform = MonocPlatform.I_Z370_Mono;
                        }
                        break;
                    case MBIdentify.I_H370:
                        // H370 uses the IT8295 from type 4 upwards, with only types 4 and 5
                        // mapped. Anything lower, including 0, goes to mono.
                        if (LedFuncType > 3)
                        {
                            bUseIT8295 = true;
                            uIT8295_FwVer = MCU_8295.GetFWVersion();
                            if (uIT8295_FwVer != 0)
                            {
                                SetRegVal("MCUFwVer", (int)uIT8295_FwVer);
                                if (uIT8295_FwVer >= 0x10000 && uIT8295_FwVer < 0x20000)
                                {
                                    iMaxDivs = 8;
                                }
                                else if (uIT8295_FwVer >= 0x20000 && uIT8295_FwVer < 0x30000)
                                {
                                    iMaxDivs = 9;
                                    if (uIT8295_FwVer == 0x20201)
                                    {
                                        bArrayCtrlSupport = true;
                                    }
                                }
                            }
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            bAutoSupport = ModeSupport(4);
                            bFlashSupport = ModeSupport(8);
                            bRandomSupport = ModeSupport(16);
                            bWaveSupport = ModeSupport(32);
                            bDFlashSupport = ModeSupport(64);
                            switch (LedFuncType)
                            {
                                case 4:
                                case 5:
                                    NumOfMcu = 1;
                                    it8295_max_divs = 9;
                                    break;
                                default:
                                    it8295_max_divs = 9;
                                    LogFile.wrLog("[Err_1000]: LedFuncType is not support type.", true);
                                    break;
                            }
                        }
                        else
                        {
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            monoPaltform = MonocPlatform.I_H370_Mono;
                        }
                        break;
                    case MBIdentify.A_AX370:
                        // AX370 reads the firmware version but does not store it in the registry
                        // or map version ranges. Array control still depends on exactly 0x20201,
                        // and types 3 and below set nothing.
                        if (LedFuncType > 3)
                        {
                            bUseIT8295 = true;
                            uIT8295_FwVer = MCU_8295.GetFWVersion();
                            if (uIT8295_FwVer == 0x20201)
                            {
                                bArrayCtrlSupport = true;
                            }
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            bAutoSupport = ModeSupport(4);
                            bFlashSupport = ModeSupport(8);
                            bRandomSupport = ModeSupport(16);
                            bWaveSupport = ModeSupport(32);
                            bDFlashSupport = ModeSupport(64);
                            switch (LedFuncType)
                            {
                                case 4:
                                case 5:
                                    NumOfMcu = 1;
                                    it8295_max_divs = 9;
                                    break;
                                default:
                                    it8295_max_divs = 9;
                                    LogFile.wrLog("[Err_1000]: LedFuncType is not support type.", true);
                                    break;
                            }
                        }
                        break;
                    case MBIdentify.A_AX470:
                        // AX470 uses the IT8295 only above type 6, with types 7 to 9 mapped. There
                        // is no mono branch, so lower types set nothing.
                        if (LedFuncType > 6)
                        {
                            bUseIT8295 = true;
                            uIT8295_FwVer = MCU_8295.GetFWVersion();
                            if (uIT8295_FwVer == 0x20201)
                            {
                                bArrayCtrlSupport = true;
                            }
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            bAutoSupport = ModeSupport(4);
                            bFlashSupport = ModeSupport(8);
                            bRandomSupport = ModeSupport(16);
                            bWaveSupport = ModeSupport(32);
                            bDFlashSupport = ModeSupport(64);
                            switch (LedFuncType)
                            {
                                case 7:
                                case 8:
                                case 9:
                                    NumOfMcu = 1;
                                    it8295_max_divs = 9;
                                    break;
                                default:
                                    it8295_max_divs = 9;
                                    LogFile.wrLog("[Err_1000]: LedFuncType is not support type.", true);
                                    break;
                            }
                        }
                        break;
                    case MBIdentify.A_B450:
                        // B450 uses the IT8295 above type 6 (7 to 10 mapped). Otherwise it is
                        // mono, and unlike the other mono boards it also gets auto mode.
                        if (LedFuncType > 6)
                        {
                            bUseIT8295 = true;
                            uIT8295_FwVer = MCU_8295.GetFWVersion();
                            if (uIT8295_FwVer == 0x20201)
                            {
                                bArrayCtrlSupport = true;
                            }
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            bAutoSupport = ModeSupport(4);
                            bFlashSupport = ModeSupport(8);
                            bRandomSupport = ModeSupport(16);
                            bWaveSupport = ModeSupport(32);
                            bDFlashSupport = ModeSupport(64);
                            switch (LedFuncType)
                            {
                                case 7:
                                case 8:
                                case 9:
                                case 10:
                                    NumOfMcu = 1;
                                    it8295_max_divs = 9;
                                    break;
                                default:
                                    it8295_max_divs = 9;
                                    LogFile.wrLog("[Err_1000]: LedFuncType is not support type.", true);
                                    break;
                            }
                        }
                        else
                        {
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            bAutoSupport = ModeSupport(4);
                            monoPaltform = MonocPlatform.A_B450_Mono;
                        }
                        break;
                    default:
                        // Returning 0 here also skips the final return, so callers see "no LED
                        // function" for boards missing from this list.
                        return 0;
                }
            }
            else if (siv_Pid >= 4)
            {
                // siv_Pid 4 and up means an IT8297 with 8 divisions. These boards also check the
                // wave1 and wave2 mode bits 128 and 256.
                switch (MB_Id)
                {
                    case MBIdentify.I_X299:
                    case MBIdentify.I_B365:
                    case MBIdentify.I_C621:
                    case MBIdentify.I_X299G:
                    case MBIdentify.A_B450:
                    case MBIdentify.A_X570:
                    case MBIdentify.A_X599:
                        // For the listed boards any non-zero type selects the IT8297. One specific
                        // model name forces both extra wave modes on, whatever the mode bits say.
                        if (LedFuncType > 0)
                        {
                            NumOfMcu = 1;
                            it8297_max_divs = 8;
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            bAutoSupport = ModeSupport(4);
                            bFlashSupport = ModeSupport(8);
                            bRandomSupport = ModeSupport(16);
                            bWaveSupport = ModeSupport(32);
                            bDFlashSupport = ModeSupport(64);
                            bWave1Support = ModeSupport(128);
                            bWave2Support = ModeSupport(256);
                            // Exact, case-sensitive match against modelName, so only this exact
                            // lower-case string triggers the override.
                            if (modelName == "x570 seltevia xtreme")
                            {
                                bWave1Support = bWave2Support = true;
                            }
                        }
                        break;
                    case MBIdentify.I_Z390:
                        // Z390 uses the IT8297 above type 6. Here the extra wave modes are never
                        // read from the mode bits and come only from the model-name or waterforce
                        // check.
                        if (LedFuncType > 6)
                        {
                            NumOfMcu = 1;
                            it8297_max_divs = 8;
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            bAutoSupport = ModeSupport(4);
                            bFlashSupport = ModeSupport(8);
                            bRandomSupport = ModeSupport(16);
                            bWaveSupport = ModeSupport(32);
                            bDFlashSupport = ModeSupport(64);
                            if (modelName == "z390 seltevia xtreme" || bIsZ390SelteviaXtremetWaterforce)
                            {
                                bWave1Support = bWave2Support = true;
                            }
                        }
                        else if (LedFuncType > 3 && LedFuncType < 7)
                        {
                            // Z390 types 4 to 6 use the mono setup for the IT8688 platform, with a
                            // wider mode set than the other mono boards.
                            bBreathSupport = ModeSupport(1);
                            bBeatSupport = ModeSupport(2);
                            bAutoSupport = ModeSupport(4);
                            bFlashSupport = ModeSupport(8);
                            bDFlashSupport = ModeSupport(64);
                            monoPaltform = MonocPlatform.I_Z390_Mono_IT8688;
                        }
                        break;
                    default:
                        // An unlisted board returns 0, the same as in the siv_Pid 3 branch.
                        return 0;
                }
            }

            // For siv_Pid 0 or any other value not handled above, no flags are set, but the
            // decoded LedFuncType is still returned.
            return LedFuncType;
        }

        /// <summary>
        /// The SMBus control library reports success with a return value of 0, which is mapped to
        /// true.
        /// </summary>
        private bool InitSMBCtrl()
        {
            if (InvkSMBCtrl.LibInitial() == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Puts every LED target into a static colour taken from sGreen: RAM first, then
        /// peripherals and fan devices on background tasks, then the onboard controller. Always
        /// returns true.
        /// </summary>
        private bool InitToConditionMode()
        {
            bool bRes = true;
            // Color.FromArgb(int) reads the packed value as ARGB, so the alpha comes from the top
            // byte of sGreen.
            Color color = Color.FromArgb((int)sGreen);
            // RAM is updated on the calling thread before the tasks start. The two tasks are not
            // awaited, so this method can return before peripherals and fans have changed.
            SyncRam(color);

            // The null check lets this run before the peripheral object exists. In that case it
            // does nothing.
            Task.Factory.StartNew(() =>
            {
                if (gb_led_periphs != null)
                {
                    gb_led_periphs.SetPphsEffect(GB_LED_PERIPHERALS.DEVICE_ALL, PERIPHERAL_LED_MODE.STATIC, sGreen, -1, 10, true);
                }
            });

            Task.Factory.StartNew(() =>
            {
                // The still-mode call with colour 0 comes first, and the Unknown-mode call then
                // applies sGreen. The order of these two calls is kept.
                SyncFenrotorLDev(LedMode.StillMode, 0, false);
                SyncFenrotorLDev(LedMode.Unknown, sGreen, false);
                if (fanboxObj != null)
                {
                    fanboxObj.SetLedEffect(LMode_8297.Static, (int)sGreen, -1, 7, true);
                }
            });

            // Only one onboard controller is driven, chosen in the order IT7236, IT8295, IT8297.
            // That order differs from the IT8297-first priority used for the RAM MCU type.
            if (bUseIT7236)
            {
                // Each MCU is started, switched to still mode, given its colour table and reloaded
                // before any of them is told to start output.
                for (int i = 0; i < lstMcu.Count; i++)
                {
                    MCU mcu = lstMcu[i];
                    mcu.Start(false);
                    mcu.Set_Mcu_StillMode();
                    mcu.FillMCUColorTable(Color.FromArgb((int)sGreen), 0, false);
                    mcu.ReloadSetting();
                }
                // AllStart is called through the first MCU only, so lstMcu must contain at least
                // one entry when bUseIT7236 is set.
                lstMcu[0].AllStart();
            }
            else if (bUseIT8295)
            {
                mcu8295.SetLedMode(LMode_8295.Static, sGreen, true, -1, true);
            }
            else if (bUseIT8297)
            {
                mcu8297.SetLedEffect(LMode_8297.Static, (int)sGreen, -1, 7, -1, true);
            }
            // Records the colour now shown, so other code can compare against it.
            hwmColorNow = sGreen;
            return bRes;
        }

        /// <summary>
        /// Tests one bit of the mode mask in the low bits of LedIdv4. A zero LedFuncType disables
        /// every mode, whatever the bits say.
        /// </summary>
        private bool ModeSupport(uint bitmask)
        {
            if (LedFuncType == 0)
            {
                return false;
            }
            // With low bits 0x3F, ModeSupport(32) gives 32 and so true, while ModeSupport(64)
            // gives 0 and so false.
            uint uRes = LedIdv4 & bitmask;
            // uRes is unsigned, so this test is true only when the masked bit is 0.
            if (uRes <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns 1 if the board uses an IT8295, 0 if it does not, and -1 if this cannot be
        /// decided, meaning siv_Pid is not 3 or the board is not listed.
        /// </summary>
        private int UseIT8295()
        {
            int iRes = -1;
            // Valid only after LedFuncSupported, because that call can change siv_Pid and sets
            // LedFuncType.
            if (siv_Pid == 3)
            {
                switch (MB_Id)
                {
                    // X299 counts as an IT8295 board for any non-zero type. Type 0 gives 0.
                    case MBIdentify.I_X299:
                        iRes = LedFuncType > 0 ? 1 : 0;
                        break;
                    case MBIdentify.I_H310:
                        iRes = LedFuncType > 7 ? 1 : 0;
                        break;
                    // Matches the set of B360 types that LedFuncSupported treats as IT8295.
                    case MBIdentify.I_B360:
                        if (LedFuncType == 4 || LedFuncType == 5 || LedFuncType == 6 || LedFuncType == 11)
                        {
                            iRes = 1;
                        }
                        else
                        {
                            iRes = 0;
                        }
                        break;
                    case MBIdentify.I_B365:
                        iRes = LedFuncType > 4 ? 1 : 0;
                        break;
                    case MBIdentify.I_Z370:
                    case MBIdentify.I_H370:
                    case MBIdentify.I_Z390:
                        iRes = LedFuncType > 3 ? 1 : 0;
                        break;
                    case MBIdentify.A_AX470:
                    case MBIdentify.A_B450:
                        iRes = LedFuncType > 6 ? 1 : 0;
                        break;
                    // Boards not listed, AX370 included, give -1 rather than 0.
                    default:
                        iRes = -1;
                        break;
                }
            }
            else
            {
                iRes = -1;
            }
            return iRes;
        }

        /// <summary>
        /// Picks the chip that drives the onboard LEDs from siv_Pid, the board id, LedFuncType and
        /// the IT8297 flags set in LedFuncSupported. If no rule matches, the result is Unknown.
        /// </summary>
        private LED_CTRL_BY GetLedCtrlBy()
        {
            LED_CTRL_BY ctrlBy = LED_CTRL_BY.Unknown;
            // Only siv_Pid 4 and 5 are mapped; any other value returns Unknown.
            switch (siv_Pid)
            {
                // The rules are tried in order and the first match wins. For a Z390 board, type 7
                // gives IT8297 through the "above 6" rule, type 5 gives IT8688 and type 2 gives
                // CannonLake_PCH.
                case 4:
                    if (bX299_Ues_IT8297 && LedFuncType > 0)
                    {
                        ctrlBy = LED_CTRL_BY.IT8297;
                    }
                    else if (MB_Id == MBIdentify.I_C621 && LedFuncType > 0)
                    {
                        ctrlBy = LED_CTRL_BY.IT8297;
                    }
                    else if (MB_Id == MBIdentify.A_B450 && LedFuncType > 0)
                    {
                        ctrlBy = LED_CTRL_BY.IT8297;
                    }
                    else if (bB365_Use_IT8297 && LedFuncType > 0)
                    {
                        ctrlBy = LED_CTRL_BY.IT8297;
                    }
                    else if (LedFuncType > 6)
                    {
                        // Any board reaching this rule with a type above 6 is IT8297, whatever its
                        // id.
                        ctrlBy = LED_CTRL_BY.IT8297;
                    }
                    else if (MB_Id == MBIdentify.A_X570 && LedFuncType > 0)
                    {
                        ctrlBy = LED_CTRL_BY.IT8297;
                    }
                    else if (LedFuncType > 3 && LedFuncType < 7)
                    {
                        // Only reached for boards without an earlier IT8297 match, so types 4 to 6
                        // here mean the IT8688 controller.
                        ctrlBy = LED_CTRL_BY.IT8688;
                    }
                    else if (LedFuncType > 0 && LedFuncType < 4)
                    {
                        // Types 1 to 3 on the remaining boards are driven by the chipset, and type
                        // 0 stays Unknown.
                        ctrlBy = LED_CTRL_BY.CannonLake_PCH;
                    }
                    break;
                // siv_Pid 5 covers only X299G and X599, each with any non-zero type.
                case 5:
                    if (MB_Id == MBIdentify.I_X299G && LedFuncType > 0)
                    {
                        ctrlBy = LED_CTRL_BY.IT8297;
                    }
                    else if (MB_Id == MBIdentify.A_X599 && LedFuncType > 0)
                    {
                        ctrlBy = LED_CTRL_BY.IT8297;
                    }
                    break;
            }
            return ctrlBy;
        }

        /// <summary>
        /// Turns off shared memory through the ISA bridge singleton and returns the result of that
        /// call.
        /// </summary>
        private bool CloseH2Ram()
        {
            bool bRes = true;
            bool bEnabled = false;
            ISABridgeManagement isaBridge = ISABridgeManagement.Instance;
            // The out flag is filled by the call, but only the returned status decides the result.
            bRes = isaBridge.EnableShareMemory(false, out bEnabled);
            return bRes;
        }
    }
}
