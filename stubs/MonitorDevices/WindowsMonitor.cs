// Stand-in for the Windows monitor enumeration library (namespace MonitorControl): lists the
// simulated monitors attached on SimBus.Windows.
using System;
using System.Collections.Generic;

namespace MonitorControl
{
    public class WindowsMonitor
    {
        public struct A_WinMonitor
        {
            public string ModelName;
            public IntPtr hdl;
        }

        public static List<A_WinMonitor> GetMonitor_Array()
        {
            List<A_WinMonitor> list = new List<A_WinMonitor>();
            foreach (SimMonitor m in SimMonitor.OnBus(SimBus.Windows))
            {
                list.Add(new A_WinMonitor { ModelName = m.Name, hdl = m.Handle });
            }
            return list;
        }
    }
}
