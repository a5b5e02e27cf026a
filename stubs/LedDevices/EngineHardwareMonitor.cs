// Stand-in for the host's tuning/hardware-monitor engine that LedLib2.condition.ConditionClass uses
// (the engine service, its hardware monitor, memory tuning and system-info modules). A simulated
// engine: whether the service is installed/running, the sensors, the memory tuning values and the
// memory modules are state a test sets; the default is an engine that is not installed and has
// no data.
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock;
using Norrano.EnvironmentControl.Common.HardwareMonitor;
using Norrano.EnvironmentControl.Common.Mainboard;

namespace Norrano.EasyTune.Common
{
    public class TuningConfigData
    {
        public int ApplicationId { get; set; }
        public int CurrentValue { get; set; }
        public int DefaultValue { get; set; }
    }
}

namespace Norrano.EasyTune.Common.Overclock
{
    public enum OverClockControlTypes
    {
        Memory = 0,
    }
}

namespace Norrano.EnvironmentControl.Common.HardwareMonitor
{
    public enum SensorTypes
    {
        temperatures = 0,
        fans = 1,
        voltages = 2,
    }

    public enum HardwareMonitorSourceTypes
    {
        None = 0,
        CommandInterface = 1,
    }

    public class HardwareMonitoredData
    {
        public string Title { get; set; } = "";
        public SensorTypes Type { get; set; }
        public float Value { get; set; }
    }

    public class HardwareMonitoredDataCollection : List<HardwareMonitoredData>
    {
    }
}

namespace Norrano.EnvironmentControl.Common.Mainboard
{
    public class MemoryInfo
    {
        public string Manufacture { get; set; } = "";
        public string PartNumber { get; set; } = "";
    }

    public class MemoryInfoCollection : List<MemoryInfo>
    {
    }
}

namespace Norrano.Engine.ServiceProcess
{
    public class EasyTuneEngineServiceAsynchronizeManagement
    {
        public static bool Installed { get; set; }
        public static ServiceControllerStatus ServiceStatus { get; set; } = ServiceControllerStatus.Stopped;

        public event EventHandler Running;
        public event EventHandler Stopped;

        public ServiceControllerStatus Status
        {
            get { return ServiceStatus; }
        }

        public bool IsInstall()
        {
            return Installed;
        }

        public void Start()
        {
            if (!Installed)
            {
                throw new InvalidOperationException("The engine service is not installed.");
            }
            ServiceStatus = ServiceControllerStatus.Running;
            EventHandler h = Running;
            if (h != null) h(this, EventArgs.Empty);
        }

        public void Stop()
        {
            ServiceStatus = ServiceControllerStatus.Stopped;
            EventHandler h = Stopped;
            if (h != null) h(this, EventArgs.Empty);
        }
    }
}

namespace Norrano.Engine.EnvironmentControl.HardwareMonitor
{
    public class HardwareMonitorControlModule
    {
        public static HardwareMonitoredDataCollection Sensors { get; private set; } = new HardwareMonitoredDataCollection();

        public HardwareMonitorSourceTypes SourceType { get; private set; }

        public void Initialize(HardwareMonitorSourceTypes source)
        {
            SourceType = source;
        }

        public void GetCurrentMonitoredData(ref HardwareMonitoredDataCollection datas)
        {
            datas.Clear();
            lock (Sensors) { datas.AddRange(Sensors); }
        }
    }
}

namespace Norrano.Engine.EnvironmentControl.Mainboard
{
    public class SystemInfoControlModule
    {
        public static MemoryInfoCollection Memories { get; private set; } = new MemoryInfoCollection();

        public void GetMemoryInfos(ref MemoryInfoCollection memorys)
        {
            memorys.Clear();
            memorys.AddRange(Memories);
        }
    }
}

namespace Norrano.Engine.EasyTune.Overclock
{
    public class OverclockAdvancedControlModule
    {
        public static Dictionary<OverClockControlTypes, List<TuningConfigData>> Data { get; private set; } = new Dictionary<OverClockControlTypes, List<TuningConfigData>>();

        public void GetData(OverClockControlTypes type, ref List<TuningConfigData> configs)
        {
            List<TuningConfigData> lst;
            configs = Data.TryGetValue(type, out lst) ? new List<TuningConfigData>(lst) : new List<TuningConfigData>();
        }
    }
}
