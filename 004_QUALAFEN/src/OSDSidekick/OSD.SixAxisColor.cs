using GBT_Comm_Fun;
using Monitor_Comm_Lib;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

namespace OSDSidekick
{
    public partial class OSD : IGBT_UWP_Capability_interface
    {
        /// <summary>
        /// The dispatcher of a background thread that runs a dispatcher loop, so the firmware
        /// progress timer ticks whatever thread (often a worker with no loop) built the OSD.
        /// One for the process: every OSD's timer runs on it.
        /// </summary>
        private static readonly Dispatcher timer_dispatcher = TimerDispatcher();

        private static Dispatcher TimerDispatcher()
        {
            Dispatcher dispatcher = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            });
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            return dispatcher;
        }

        /// <summary>
        /// Appends the six-axis colour items 115 to 126 (R, G, B, C, M, Y: saturation on the odd
        /// id with its range, hue on the next) in every mode: the USB page fills its six-axis
        /// holder from the full list and expects it to be there when a mode change sends them.
        /// </summary>
        public void Get_6_Axi(ref List<MonitorItem> allItem)
        {
            All_Monitor mm = OSD_DDCCI.MonitorDev[Monitor_Index];
            List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
            tList.Add(new GBT_Item_Name { Name = "Low", Id = 0 });
            tList.Add(new GBT_Item_Name { Name = "High", Id = 100 });
            for (int id = 115; id <= 126; id++)
            {
                MonitorItem item = new MonitorItem
                {
                    ItemID = id,
                    ItemValue = mm.monitor_ddc[OSD_DDCCI.DDCIndex(id)].current,
                    ItemEnabled = event_sw.init_en
                };
                if ((id % 2) == 1)
                {
                    item.ItemDateOrTemplate = JsonFunc.Serialize(tList);
                }
                allItem.Add(item);
            }
        }
    }
}
