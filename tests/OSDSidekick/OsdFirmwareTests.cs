using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GBT_Comm_Fun;
using HTTP_LIB;
using Microsoft.Win32;
using Monitor_Comm_Lib;
using Xunit;

namespace Tests.OSDSidekick
{
    public partial class OsdCommandTests
    {
        private static SetupStatus Status(Device_Capability_Desp report)
        {
            return JsonFunc.Deserialize<List<UpdateItemInfo>>(report.Ext_Desp["Update_List"]).Single().Status.StatusMsg;
        }

        [Fact]
        public void Firmware_CheckOffersNewer_UpdateFlashesMonitor_ReportsProgress()
        {
            byte[] image = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            List<Device_Capability_Desp> reports = new List<Device_Capability_Desp>();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            using (LocalHttp web = new LocalHttp())
            {
                // The vendor's server, reached through the proxy setting.
                web.Files["/base3/GCCDB/monitor/FWList.json"] = Encoding.UTF8.GetBytes("[{\"Model\":\"FO27Q3\",\"FW_Ver\":\"7\",\"Date\":\"20240101\",\"size\":1000}]");
                web.Files["/base3/GCCDB/monitor/FO27Q3720240101.bin"] = image;
                WebRequest.DefaultWebProxy = new WebProxy(web.Url);
                try
                {
                    osd.SetNewEventForUpdate(l => { lock (reports) reports.AddRange(l); });
                    osd.Set(192, 0);
                    List<UpdateItemInfo> offered = JsonFunc.Deserialize<List<UpdateItemInfo>>(reports.Single().Ext_Desp["Update_List"]);
                    Assert.Equal(new[] { "F05", "F07" }, new[] { offered[0].Version, offered[0].NewVersion });

                    // The host echoes the list back with the item selected.
                    offered[0].isSelected = true;
                    reports.Clear();
                    osd.Set(193, 0, CMD_Action.Execute, JsonFunc.Serialize(offered));
                    for (int i = 0; i < 300 && !reports.ToArray().Any(r => Status(r) == SetupStatus.Complete); i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.Equal(new[] { SetupStatus.Download, SetupStatus.DownloadComplete, SetupStatus.Complete },
                        reports.ToArray().Select(Status).Distinct().ToArray());
                    Assert.Equal(image, mon.Firmware);
                    Assert.Equal(100, mon.FlashProgress);
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                    File.Delete("FO27Q3720240101.bin");
                }
            }
        }
    }

    [Collection("SimMonitors")]
    public class DownloadLibTests
    {
        [Fact]
        public void ServerFromRegistry_DownloadCompletes_MissingFileFails()
        {
            using (LocalHttp web = new LocalHttp())
            {
                web.Files["/OSDSidekick/ver.ini"] = Encoding.ASCII.GetBytes("[Info]\r\nVer=1\r\n");
                RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Norrano\AppCenter\APinfo\OSDSidekick");
                key.SetValue("tHttp", web.Url);
                try
                {
                    ManualResetEvent done = new ManualResetEvent(false);
                    HTTP_DL_LIB.DL_Status_str result = default(HTTP_DL_LIB.DL_Status_str);
                    HTTP_DL_LIB dl = new HTTP_DL_LIB(s => { }, s => { result = s; done.Set(); });
                    Assert.Equal(web.Url, dl.Get_DL_Server_Addr());

                    string file = Path.Combine(Path.GetTempPath(), "OSDSidekickTest", "ver.ini");
                    Assert.True(dl.Get_File_By_HTTP_Request(dl.Get_DL_Server_Addr() + "OSDSidekick/ver.ini", file));
                    Assert.True(done.WaitOne(20000));
                    Assert.Equal((int)HTTP_DL_LIB.DL_Status_Flag.DL_OK, result.DL_Status);
                    Assert.Equal(web.Files["/OSDSidekick/ver.ini"], File.ReadAllBytes(file));

                    done.Reset();
                    dl.Get_File_By_HTTP_Request(dl.Get_DL_Server_Addr() + "OSDSidekick/none.ini", file);
                    Assert.True(done.WaitOne(20000));
                    Assert.Equal((int)HTTP_DL_LIB.DL_Status_Flag.DL_Fail, result.DL_Status);
                    Assert.Equal(0, HTTP_DL_LIB.Get_File_By_HTTP_Request_2(dl.Get_DL_Server_Addr() + "OSDSidekick/none.ini", file));
                }
                finally
                {
                    key.DeleteValue("tHttp");
                    key.Close();
                }
            }
        }
    }
}
