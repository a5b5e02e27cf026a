/*
 * Tests a monitor firmware update from the first check through flashing. A local HTTP server,
 * installed as the default web proxy, serves the firmware list and image. Command 192 reports the
 * offered update. Command 193 runs it, and progress reports arrive through the update event until
 * Complete or Idle.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GBT_Comm_Fun;
using Monitor_Comm_Lib;
using Xunit;

namespace Tests.OSDSidekick
{
    public partial class OsdCommandTests
    {
        /// <summary>
        /// Reads the status of the single item in a report's Update_List JSON. Single throws if the
        /// list holds none or several.
        /// </summary>
        private static SetupStatus Status(Device_Capability_Desp report)
        {
            return JsonFunc.Deserialize<List<UpdateItemInfo>>(report.Ext_Desp["Update_List"]).Single().Status.StatusMsg;
        }

        [Fact]
        public void Firmware_CheckOffersNewer_UpdateFlashesMonitor_ReportsProgress()
        {
            // 1000 bytes counting 0 to 255 and wrapping, matching the size 1000 in the list.
            byte[] image = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            List<Device_Capability_Desp> reports = new List<Device_Capability_Desp>();
            // The previous default proxy is saved so the finally block can restore it.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            using (LocalHttp web = new LocalHttp())
            {
                // The vendor's server, reached through the proxy setting.
                web.Files["/base3/GCCDB/monitor/FWList.json"] = Encoding.UTF8.GetBytes("[{\"Model\":\"FO27Q3\",\"FW_Ver\":\"7\",\"Date\":\"20240101\",\"size\":1000}]");
                web.Files["/base3/GCCDB/monitor/FO27Q3720240101.bin"] = image;
                // All web requests now go through the local server, which answers the vendor paths
                // from its Files table.
                WebRequest.DefaultWebProxy = new WebProxy(web.Url);
                try
                {
                    osd.SetNewEventForUpdate(l => { lock (reports) reports.AddRange(l); });
                    osd.Set(192, 0);
                    // Single requires the check to have produced exactly one report.
                    List<UpdateItemInfo> offered = JsonFunc.Deserialize<List<UpdateItemInfo>>(reports.Single().Ext_Desp["Update_List"]);
                    Assert.Equal(new[] { "F05", "F07" }, new[] { offered[0].Version, offered[0].NewVersion });

                    // The host echoes the list back with the item selected; the update ends with
                    // its last report.
                    offered[0].isSelected = true;
                    System.Func<SetupStatus[]> update = () =>
                    {
                        reports.Clear();
                        osd.Set(193, 0, CMD_Action.Execute, JsonFunc.Serialize(offered));
                        // Polls up to 300 × 100 ms, about 30 s, until a report shows Complete or
                        // Idle.
                        for (int i = 0; i < 300 && !reports.ToArray().Any(r => Status(r) == SetupStatus.Complete || Status(r) == SetupStatus.Idle); i++)
                        {
                            Thread.Sleep(100);
                        }
                        // Distinct keeps each status once, in the order it first appeared.
                        return reports.ToArray().Select(Status).Distinct().ToArray();
                    };

                    // An image the monitor refuses (empty) is no completed update, and the update
                    // can be tried again.
                    web.Files["/base3/GCCDB/monitor/FO27Q3720240101.bin"] = new byte[0];
                    // The empty image still downloads, but the run ends at Idle instead of
                    // Complete.
                    Assert.Equal(new[] { SetupStatus.Download, SetupStatus.DownloadComplete, SetupStatus.Idle }, update());

                    web.Files["/base3/GCCDB/monitor/FO27Q3720240101.bin"] = image;
                    Assert.Equal(new[] { SetupStatus.Download, SetupStatus.DownloadComplete, SetupStatus.Complete }, update());
                    Assert.Equal(image, mon.Firmware);
                    // The monitor must hold exactly the served image, with progress at 100.
                    Assert.Equal(100, mon.FlashProgress);
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                    // Deletes the downloaded image from the working directory.
                    File.Delete("FO27Q3720240101.bin");
                }
            }
        }
    }
}
