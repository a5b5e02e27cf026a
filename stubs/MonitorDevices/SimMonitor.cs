// Stand-in state for the monitors attached to this machine: each simulated monitor holds its
// values by item code, so that what is written is what a later read returns. The default machine
// has no monitor; a test or example attaches monitors with SimMonitor.Attach.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonitorControl
{
    /// <summary>How a simulated monitor is reached; the values are the handle kinds of the
    /// device layer (Monitor_Handle.index).</summary>
    public enum SimBus
    {
        VIA = 0,
        Realtek = 1,
        Genesys = 2,
        MTK = 3,
        Windows = 5
    }

    public class SimCrosshair
    {
        public int Color;
        public byte[] Cells;
    }

    public class SimMonitor
    {
        public static readonly List<SimMonitor> Attached = new List<SimMonitor>();
        private static int nextHandle = 0x100;

        /// <summary>Windows list: the monitor ID (e.g. "GBT2723"); USB hub: the scaler's model name.</summary>
        public string Name;
        public SimBus Bus;
        public IntPtr Handle;
        public readonly Dictionary<int, int> Values = new Dictionary<int, int>();
        /// <summary>The monitor has a noise-cancelling audio codec.</summary>
        public bool HasAnc;
        public byte[] Firmware;
        /// <summary>Percent of the last firmware image written.</summary>
        public int FlashProgress;
        public readonly Dictionary<int, SimCrosshair> Crosshairs = new Dictionary<int, SimCrosshair>();

        public static SimMonitor Attach(SimBus bus, string name)
        {
            SimMonitor m = new SimMonitor { Bus = bus, Name = name, Handle = new IntPtr(nextHandle++) };
            Attached.Add(m);
            return m;
        }

        public static void DetachAll()
        {
            Attached.Clear();
        }

        public int Get(int code)
        {
            int v;
            return Values.TryGetValue(code, out v) ? v : 0;
        }

        internal static List<SimMonitor> OnBus(SimBus bus)
        {
            return Attached.Where(m => m.Bus == bus).ToList();
        }

        /// <summary>The monitor a device-layer handle reaches, or null.</summary>
        internal static SimMonitor Find(int index, IntPtr via, IntPtr mtk, int realtek, int genesys, IntPtr ms)
        {
            switch ((SimBus)index)
            {
                case SimBus.VIA: return OnBus(SimBus.VIA).FirstOrDefault(m => m.Handle == via);
                case SimBus.MTK: return OnBus(SimBus.MTK).FirstOrDefault(m => m.Handle == mtk);
                case SimBus.Windows: return OnBus(SimBus.Windows).FirstOrDefault(m => m.Handle == ms);
                case SimBus.Realtek: return ByIndex(SimBus.Realtek, realtek);
                case SimBus.Genesys: return ByIndex(SimBus.Genesys, genesys);
            }
            return null;
        }

        private static SimMonitor ByIndex(SimBus bus, int i)
        {
            List<SimMonitor> l = OnBus(bus);
            return (i >= 0 && i < l.Count) ? l[i] : null;
        }
    }
}
