/*
 * Gathers system readings: CPU usage from WMI, CPU temperature, system temperature and CPU fan
 * speed from a hardware monitor module, memory overclock state and RAM modules, SATA mode from
 * ppch.dll, and Ethernet speed. The constructor prepares a 2-second CPU usage timer, initializes
 * ppch.dll and calls InitHMObj. InitHMObj either starts the engine service or, if the service
 * already runs, loads the monitor modules at once; otherwise the service's Running event loads
 * them, and HasLoaded makes sure this happens only once. Loading sets bInitHMFinish and
 * bInitHMSucc, which StartHwMonitor waits on before starting the 3-second monitor timer. Calling
 * either Start method stops the other timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Text;
using System.Diagnostics;
using System.Timers;
using System.Runtime.InteropServices;
using System.Management;

using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock;
using Norrano.Engine.EasyTune.Overclock;
using Norrano.Engine.ServiceProcess;
using Norrano.Engine.EnvironmentControl.HardwareMonitor;
using Norrano.Engine.EnvironmentControl.Mainboard;
using Norrano.EnvironmentControl.Common.HardwareMonitor;
using Norrano.EnvironmentControl.Common.Mainboard;

namespace LedLib2.condition
{
    public class ConditionClass
    {
        /// <summary>
        /// Becomes true only when module loading ends, either by success or through a caught
        /// exception; StartHwMonitor polls it.
        /// </summary>
        public bool bInitHMFinish { get; private set; }
        /// <summary>
        /// Starts true and is cleared by any setup failure. It is meaningful only once
        /// bInitHMFinish is true.
        /// </summary>
        public bool bInitHMSucc { get; private set; }
        /// <summary>
        /// True once the RAM module list has been filled during module loading.
        /// </summary>
        public bool bSPDReady { get; private set; }
        /// <summary>
        /// iCpuUsage, iCpuTemp, iSysTemp and iCpuFanSpeed hold the last values written by the timer
        /// ticks, and stay 0 until a tick succeeds.
        /// </summary>
        public int iCpuUsage { get; private set; }
        public int iCpuTemp { get; private set; }
        public int iSysTemp { get; private set; }
        public int iCpuFanSpeed { get; private set; }
        /// <summary>
        /// Starts as Normal; AnalysisMemoryState can raise it to Overclock or XmpOn.
        /// </summary>
        public MEMORY_STATE memoryState { get; private set; }
        /// <summary>
        /// Filled by both AsyncInitModuleObjects and GetMemoryInfo, each of which appends without
        /// clearing.
        /// </summary>
        public List<RamModuleInfo> lstRaModu = new List<RamModuleInfo>();
        private List<TuningConfigData> m_memoryConfigs = new List<TuningConfigData>();
        /// <summary>
        /// The return code of InvokePpch.Initial; GetSATAMode treats any non-zero value as
        /// unusable.
        /// </summary>
        private uint uPpchInit;
        /// <summary>
        /// Keeps InitHMObj and the Running handler from both running AsyncInitModuleObjects.
        /// </summary>
        private bool HasLoaded = false;
        private PerformanceCounter cpuCounter;
        private System.Timers.Timer CpuUsageTimer;
        private System.Timers.Timer m_hardwareMonitorDispatcherTimer = null;
        private EasyTuneEngineServiceAsynchronizeManagement m_easyTuneEngineMgr = null;
        private OverclockAdvancedControlModule m_overclockAdvancedMgr = null;
        private HardwareMonitorControlModule m_hardwareMonitorMgr = null;

        public ConditionClass()
        {
            this.bInitHMFinish = false;
            this.bInitHMSucc = true;
            this.bSPDReady = false;
            this.memoryState = MEMORY_STATE.Normal;

            try
            {
                this.CpuUsageTimer = new System.Timers.Timer();
                this.CpuUsageTimer.Elapsed += new ElapsedEventHandler(GetCpuUsageTimer_Tick);
                this.CpuUsageTimer.Interval = 2000;
                // If Initial throws, the exception is logged, uPpchInit stays 0, and the
                // constructor still goes on to InitHMObj.
                this.uPpchInit = InvokePpch.Initial();
            }
            catch (Exception ex) { LogFile.wrLog("[ex150]: Initial PerformanceCounter fail, " + ex.Message, true); }

            InitHMObj();
        } // ConditionClass       

        /// <summary>
        /// Reads the _Total row of the formatted processor counters through WMI. SingleOrDefault
        /// gives null when no row matches, which Convert.ToInt32 turns into 0; it throws if more
        /// than one row is named _Total.
        /// </summary>
        public int CurrentCPUUsage()
        {
            ManagementObjectSearcher Searcher = new ManagementObjectSearcher("select * from Win32_PerfFormattedData_PerfOS_Processor");

            var result =
                Searcher.Get()
                    .Cast<ManagementObject>()
                    .Select(mo => new
                    {
                        Name = mo["Name"],
                        Usage = mo["PercentProcessorTime"]
                    }).ToList();

            IEnumerable<object> list =
                    from x in result
                    where x.Name.ToString() == "_Total"
                    select x.Usage;

            var cpuPercent = list.SingleOrDefault();

            return Convert.ToInt32(cpuPercent);
        }

        /// <summary>
        /// Reports the Speed of the last Ethernet adapter in enumeration order, whatever its
        /// status, or "No connection" when no adapter is Ethernet.
        /// </summary>
        public string ShowInterfaceSpeedAndQueue()
        {
            string out_str = "No connection";
            long speedInMbps = -1;
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface ni in interfaces)
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    IPInterfaceProperties adapterProperties = ni.GetIPProperties();
                    IPv4InterfaceStatistics ipv4stats = ni.GetIPv4Statistics();

                    string di = ni.Description;
                    long spd = ni.Speed;
                    speedInMbps = spd;
                }
            }

            if (speedInMbps != -1)
            {
                // Speed is in bits per second and uses integer division: 1,000,000,000 gives "1
                // Gbps", 2,500,000,000 gives "2 Gbps", and 100,000,000 gives 0 here, so it falls
                // through to "100 Mbps".
                long buf = speedInMbps / 1000000000;
                if (buf == 0)
                {
                    buf = speedInMbps / 1000000;
                    out_str = buf.ToString() + " Mbps";
                }
                else
                {
                    out_str = buf.ToString() + " Gbps";
                }
            }
            return out_str;
        }

        /// <summary>
        /// A non-zero uPpchInit returns "Unknown" without calling the DLL. Otherwise GetPchMode
        /// writes an ANSI string into the 32-character satamode buffer.
        /// </summary>
        public string GetSATAMode()
        {
            int bufCount = 32;
            StringBuilder satamode = new StringBuilder(bufCount);

            if (this.uPpchInit != 0)
                return "Unknown";

            InvokePpch.GetPchMode(satamode, bufCount);

            return satamode.ToString();
        }

        /// <summary>
        /// Stops the CPU usage timer whatever bStart is, then blocks the calling thread in 1-second
        /// sleeps for up to 60 seconds until setup finishes. It returns false on timeout, on failed
        /// setup, or when the monitor timer was never created; otherwise it starts or stops that
        /// timer and returns true.
        /// </summary>
        public bool StartHwMonitor(bool bStart)
        {
            int waitLimitTime = 60;
            LogFile.wrLog("StartHwMonitor() is called.");

            if (CpuUsageTimer.Enabled)
                CpuUsageTimer.Stop();

            while (!bInitHMFinish && waitLimitTime > 0)
            {
                System.Threading.Thread.Sleep(1000);
                waitLimitTime--;
            }

            if (!bInitHMFinish)
            {
                LogFile.wrLog("StartHwMonitor(), Wait for InitHWFinish time out.", true);
                return false;
            }
            else
            {
                if (!bInitHMSucc)
                {
                    LogFile.wrLog("StartHwMonitor(), InitHMSucc is fail.", true);
                    return false;
                }
            }

            if (m_hardwareMonitorDispatcherTimer == null)
            {
                LogFile.wrLog("m_hardwareMonitorDispatcherTimer is null.", true);
                return false;
            }
                

            if (bStart)
            {
                if (!m_hardwareMonitorDispatcherTimer.Enabled)
                {
                    m_hardwareMonitorDispatcherTimer.Start();
                    LogFile.wrLog("m_hardwareMonitorDispatcherTimer.Start() is called.");
                }                    
            }
            else
            {
                if (m_hardwareMonitorDispatcherTimer.Enabled)
                    m_hardwareMonitorDispatcherTimer.Stop();
            }

            return true;
        }

        /// <summary>
        /// Stops the hardware monitor timer whatever bStart is, so only the CPU usage timer can run
        /// afterwards. It returns false only when CpuUsageTimer was never created.
        /// </summary>
        public bool StartCpuUsageTimer(bool bStart)
        {
            if (this.CpuUsageTimer == null)
                return false;

            if (m_hardwareMonitorDispatcherTimer != null && m_hardwareMonitorDispatcherTimer.Enabled)
            {
                m_hardwareMonitorDispatcherTimer.Stop();
            }

            if (this.CpuUsageTimer != null)
            {
                if (bStart)
                {
                    if (!this.CpuUsageTimer.Enabled)
                        this.CpuUsageTimer.Start();
                }
                    
                else
                {
                    if (this.CpuUsageTimer.Enabled)
                        this.CpuUsageTimer.Stop();
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        public MEMORY_STATE GetMemoryState()
        {
            return this.memoryState;
        }

        /// <summary>
        /// Reads manufacturer and part number again and appends them, so a second call lists the
        /// same modules twice. Errors are logged rather than thrown.
        /// </summary>
        public void GetMemoryInfo()
        {
            try
            {
                SystemInfoControlModule m_systemInfoMgr = new SystemInfoControlModule();
                MemoryInfoCollection _memorys = new MemoryInfoCollection();
                m_systemInfoMgr.GetMemoryInfos(ref _memorys);

                foreach (Norrano.EnvironmentControl.Common.Mainboard.MemoryInfo _memory in _memorys)
                {
                    LogFile.wrLog(string.Format("[msg_137]: Memory Manufacture: {0}, PartNumber : {1}", _memory.Manufacture, _memory.PartNumber));
                    this.lstRaModu.Add(new RamModuleInfo(_memory.Manufacture, _memory.PartNumber));
                }
            }
            catch(Exception ex)
            {
                LogFile.wrLog("[ex437]: GetMemoryInfo(), " + ex.Message, true);
            }
        }

        /// <summary>
        /// The event handlers are attached before Start so that loading can follow from a Running
        /// event. Only the exception path sets bInitHMFinish here, so if the service never reaches
        /// Running and nothing throws, StartHwMonitor waits its full 60 seconds.
        /// </summary>
        private void InitHMObj()
        {
            LogFile.wrLog("[msg_471]: Start InitHMObj().");
            try
            {
                m_easyTuneEngineMgr = new EasyTuneEngineServiceAsynchronizeManagement();

                // A missing service clears bInitHMSucc but does not stop the method; a later
                // successful load sets it back to true.
                if (!m_easyTuneEngineMgr.IsInstall())
                {
                    LogFile.wrLog("InitHMObj(), EZTune Service not installed.", true);
                    this.bInitHMSucc = false;
                }
              
                m_easyTuneEngineMgr.Running += new EventHandler(EasyTuneEngineService_Running);
                m_easyTuneEngineMgr.Stopped += new EventHandler(EasyTuneEngineService_Stopped);

                // When the service is already running, no Running event is awaited, so loading
                // happens here on the caller's thread.
                if (m_easyTuneEngineMgr.Status != ServiceControllerStatus.Running)
                {
                    m_easyTuneEngineMgr.Start();
                }
                else
                {
                    if (!HasLoaded)
                    {
                        HasLoaded = true;
                        AsyncInitModuleObjects();
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex420]: InitHMObj(), " + ex.Message, true);
                this.bInitHMFinish = true;
                this.bInitHMSucc = false;
            }
            LogFile.wrLog("[msg_472]: InitHMObj() initial finish");
        }

        /// <summary>
        /// Uses only fan and temperature entries. Titles are compared upper-cased, so "Cpu" and
        /// "CPU" match alike, and float values are truncated, so 45.8 becomes 45.
        /// </summary>
        private void GetHardwareMonitoredData(ref HardwareMonitoredDataCollection hardwareMonitoredDatas)
        {
            if (hardwareMonitoredDatas.Count == 0)
            {
                LogFile.wrLog("Err002");
                return;
            }

            HardwareMonitoredDataCollection hardwareMonitoredDataCollection_fans = new HardwareMonitoredDataCollection();
            HardwareMonitoredDataCollection hardwareMonitoredDataCollection_temperatures = new HardwareMonitoredDataCollection();
            foreach (HardwareMonitoredData hardwareMonitoredData in hardwareMonitoredDatas)
            {
                if (hardwareMonitoredData.Type == SensorTypes.fans)
                {
                    hardwareMonitoredDataCollection_fans.Add(hardwareMonitoredData);
                }
                if (hardwareMonitoredData.Type == SensorTypes.temperatures)
                {
                    hardwareMonitoredDataCollection_temperatures.Add(hardwareMonitoredData);
                }
            }
            
            foreach (HardwareMonitoredData hardwareMonitoredData in hardwareMonitoredDataCollection_fans)
            {
                string title = hardwareMonitoredData.Title.ToUpper();
                float num = hardwareMonitoredData.Value;
                
                // Only the first fan titled CPU is used.
                if (title == "CPU")
                {
                    this.iCpuFanSpeed = (int)num;
                    break;
                }
            }

            // '2' indicates to find 2 type specific objects: CPU temperature & SYS temperature
            int to_find = 2;
            // The loop ends once two matches have been counted. Titles PCH and CHIPSET both feed
            // iSysTemp, and a later match overwrites an earlier one.
            foreach (HardwareMonitoredData hardwareMonitoredData in hardwareMonitoredDataCollection_temperatures)
            {
                string title = hardwareMonitoredData.Title.ToUpper();
                float num = hardwareMonitoredData.Value;
               
                if (title == "CPU")
                {
                    this.iCpuTemp = (int)num;
                    to_find--;
                    if (to_find == 0)
                        break;
                }
                if ((title == "PCH") || (title == "CHIPSET"))
                {
                    this.iSysTemp = (int)num;
                    to_find--;
                    if (to_find == 0)
                        break;
                }               
            }
        }

        /// <summary>
        /// Runs synchronously on whichever thread calls it. It forces the monitor to the
        /// CommandInterface source, builds the monitor timer, reads memory tuning data and the
        /// module list, and sets bInitHMSucc before bInitHMFinish, so a waiter that sees Finish
        /// also sees the result.
        /// </summary>
        private void AsyncInitModuleObjects()
        {
            LogFile.wrLog("[msg_473]: AsyncInitModuleObjects() is called.");
            try
            {
                SystemInfoControlModule m_systemInfoMgr = new SystemInfoControlModule();
                MemoryInfoCollection _memorys = new MemoryInfoCollection();

                m_hardwareMonitorMgr = new HardwareMonitorControlModule();
                m_overclockAdvancedMgr = new OverclockAdvancedControlModule();
                if (m_hardwareMonitorMgr.SourceType != HardwareMonitorSourceTypes.CommandInterface)
                {
                    m_hardwareMonitorMgr.Initialize(HardwareMonitorSourceTypes.CommandInterface);
                }

                if (m_hardwareMonitorMgr == null || m_overclockAdvancedMgr == null)
                {
                    bInitHMSucc = false;
                    bInitHMFinish = true;
                    LogFile.wrLog("Err001");
                    return;
                }

                m_hardwareMonitorDispatcherTimer = new System.Timers.Timer();
                m_hardwareMonitorDispatcherTimer.Elapsed += new ElapsedEventHandler(SystemAlertDispatcherTimer_Tick);
                // The timer is created here but started only by StartHwMonitor.
                m_hardwareMonitorDispatcherTimer.Interval = 3000;
                
                // Read memory info( clock & timigs)
                m_overclockAdvancedMgr.GetData(OverClockControlTypes.Memory, ref m_memoryConfigs);

                // Must follow GetData, which fills m_memoryConfigs.
                AnalysisMemoryState();
                
                m_systemInfoMgr.GetMemoryInfos(ref _memorys);

                foreach (Norrano.EnvironmentControl.Common.Mainboard.MemoryInfo _memory in _memorys)
                {                    
                    LogFile.wrLog(string.Format("[msg_137]: Memory Manufacture: {0}, PartNumber : {1}", _memory.Manufacture, _memory.PartNumber));
                    this.lstRaModu.Add(new RamModuleInfo(_memory.Manufacture, _memory.PartNumber));
                }
                this.bSPDReady = true;

                this.bInitHMSucc = true;
                this.bInitHMFinish = true;
            }
            catch (Exception ex)
            {
                this.bInitHMSucc = false;
                this.bInitHMFinish = true;

                LogFile.wrLog("[ex401]: AsyncInitModuleObjects(), " + ex.Message, true);
            }
            LogFile.wrLog("[msg_474]: AsyncInitModuleObjects() is finish");
        }

        /// <summary>
        /// Uses the low byte of each ApplicationId; for example, 0x0109 gives mode 9. Mode 9 above
        /// its default sets Overclock unless XmpOn is already set, while mode 10 above its default
        /// sets XmpOn over anything, so XmpOn wins in any order. Entries at or below their default
        /// never lower the state.
        /// </summary>
        private void AnalysisMemoryState()
        {
            int mode;
            foreach (TuningConfigData tuningConfigData in m_memoryConfigs)
            {
                mode = (tuningConfigData.ApplicationId & 0xFF);
                if (mode == 9)
                {
                    if (tuningConfigData.CurrentValue > tuningConfigData.DefaultValue
                        && memoryState != MEMORY_STATE.XmpOn)
                    {
                        memoryState = MEMORY_STATE.Overclock;
                    }
                }
                else if (mode == 10)
                {
                    if (tuningConfigData.CurrentValue > tuningConfigData.DefaultValue)
                    {
                        memoryState = MEMORY_STATE.XmpOn;
                    }
                }
            }
        }

        /// <summary>
        /// Every 3 seconds it pulls current sensor data. An empty collection or an exception is
        /// logged and leaves the earlier readings in place.
        /// </summary>
        private void SystemAlertDispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                HardwareMonitoredDataCollection hardwareMonitoredDatas = new HardwareMonitoredDataCollection();
                m_hardwareMonitorMgr.GetCurrentMonitoredData(ref hardwareMonitoredDatas);

                if (hardwareMonitoredDatas.Count == 0)
                {
                    LogFile.wrLog("[Err003]: hwmDatas.Count == 0");
                    return;
                }
                GetHardwareMonitoredData(ref hardwareMonitoredDatas);           
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex403]: SystemAlertDispatcherTimer_Tick(), " + ex.Message, true);
            }
        }

        /// <summary>
        /// Runs every 2 seconds while CpuUsageTimer is on; the WMI query runs on the timer's
        /// thread-pool thread.
        /// </summary>
        private void GetCpuUsageTimer_Tick(object sender, EventArgs e)
        {
            int cpuUsage = CurrentCPUUsage();
            this.iCpuUsage = cpuUsage;
        }

        /// <summary>
        /// Loads the modules on the first Running event; HasLoaded makes later events do nothing.
        /// </summary>
        private void EasyTuneEngineService_Running(object sender, EventArgs e)
        {
            try
            {
                if (!HasLoaded)
                {
                    HasLoaded = true;
                    LogFile.wrLog("[msg_4932]: Call AsyncInitModuleObjects()");
                    AsyncInitModuleObjects();
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex402]: EasyTuneEngineService_Running(), " + ex.Message, true);
                this.bInitHMFinish = true;
                this.bInitHMSucc = false;
            }
        }

        private void EasyTuneEngineService_Stopped(Object sender, EventArgs e)
        {

        }
    } // End public class ConditionClass  

    /// <summary>
    /// Imports ppch.dll functions with the cdecl convention.
    /// </summary>
    class InvokePpch
    {
        const string ModuleName = "ppch.dll";

        public const uint ERROR_INVALID_OPERATION = 4317;
        public const uint ERROR_SUCCESS = 0;

        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint Initial();

        /// <summary>
        /// CharSet.Ansi marshals the StringBuilder as an ANSI character buffer, and bufLen tells
        /// the DLL its size.
        /// </summary>
        [DllImport(ModuleName, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetPchMode(
            StringBuilder strBud,
            int bufLen
        );
    }
}
