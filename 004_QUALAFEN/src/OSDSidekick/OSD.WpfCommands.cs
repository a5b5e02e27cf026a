/*
 * Handles JSON monitor commands that arrive through IGBT_UWP_Capability_interface. A single entry
 * point parses the command string into a MonitorCmd. Its SET branch then writes settings, selects
 * monitors, manages firmware updates, hotkeys and crosshairs through OSD_DDCCI, while its GET
 * branch builds JSON replies that describe the active monitor. Results reach the caller through
 * the out string, and some also through events: GBT_RecivedCommand_Event logs each parsed SET or
 * GET, and UI_Event carries the update list. Several fields carry state between calls: the monitor
 * index pair, update_1_only, lastCrosshair, global_audio_sw and monitor_support, and the order of
 * calls matters: UWP_OSD_CHECK fills the device list and resets indices, UPDATE_INFORMATION must
 * offer an update before UPDATE_FIRMWARE acts on it, and a SET of a crosshair mode is what a later
 * GET of CROSSHAIR_MODE restores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GBT_Comm_Fun;
using Monitor_Comm_Lib;
using Newtonsoft.Json;
using JsonFunc = Monitor_Comm_Lib.JsonFunc;
using HTTP_LIB;
using System.ServiceProcess;
using System.Management;
using System.IO;
using System.Runtime.InteropServices;
using Norrano_DDC;
using System.ComponentModel;
using System.Threading;
using System.Xml.Serialization;

namespace OSDSidekick
{
    public partial class OSD : IGBT_UWP_Capability_interface
    {
        #region IGBT_UWP_Capability_interface
        /// <summary>
        /// Returns true when the command parsed and its SET or GET branch ran to the end, including
        /// item IDs that no branch handles. Returns false on a parse failure, a null command, a Cmd
        /// that is neither SET nor GET, or an out-of-range monitor index in the branches that check
        /// one. retStr starts empty and is set only by branches that produce a reply, so an empty
        /// string means no reply rather than an error.
        /// </summary>
        public bool Get_SetCapability_wpf(string Command, out string retStr)
        {
            bool ret = false;
            retStr = string.Empty;
            String executableLocation = Directory.GetCurrentDirectory();
            string EvIDstr;
            MonitorCmd JsonCmd;
            bool valid_cmd = false;
            // TryPhase turns the raw string into JsonCmd; on failure the method returns false with
            // retStr still empty and no event raised.
            valid_cmd = MonitorCmd.TryPhase(Command, out JsonCmd);
            if (valid_cmd == false)
            {
                return ret;
            }
            if (JsonCmd == null)
            {
                return ret;
            }
            if (JsonCmd.Cmd == CMD_Order.SET)
            {
                // The description is raised before any work is done, so listeners see the request
                // even when a later range check makes the method return false.
                EvIDstr = "Command is Set + Item ID = " + JsonCmd.ItemID.ToString() + " Item Value = " + JsonCmd.ItemValue.ToString() + " Command Action = " + JsonCmd.Action.ToString() + "\n";
                GBT_RecivedCommand_Event?.Invoke(EvIDstr);
                // MONITOR_SELECT changes which attached monitor later commands address; ItemValue
                // must be a valid index into MonitorDev, otherwise false is returned and both
                // indices keep their old values.
                if (JsonCmd.ItemID == (short)GUID_Item_Def.MONITOR_SELECT)
                {
                    if (JsonCmd.ItemValue < 0 || JsonCmd.ItemValue >= OSD_DDCCI.MonitorDev.Count)
                    {
                        return ret;
                    }
                    // Monitor_Index and Monitor_act_Index are set together; branches below read
                    // one or the other, so keeping them equal makes all of them address the
                    // selected device.
                    Monitor_Index = JsonCmd.ItemValue;
                    OSD_DDCCI.Monitor_act_Index = Monitor_Index;
                    // Devices whose handle type is RTK get their HID connection opened through
                    // RTK_HUB with the handle stored on the device; other handle types need no
                    // extra step here.
                    if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].m_handle.index == (int)HandleType.RTK)
                    {
                        RTK_HUB.RTK_Open_mutiHID(OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].m_handle.Realtek);
                    }
                }
                else if (JsonCmd.ItemID == (short)GUID_Item_Def.PICTURE_MODE_LIST)
                {
                    // The mode is written first, PictureModeChange runs after a 20 ms pause, and a
                    // 700 ms pause comes before GetNewPictureMode, whose result becomes retStr;
                    // this branch therefore blocks the caller for at least 720 ms.
                    OSD_DDCCI.SetMonitorFunc(JsonCmd.ItemID, JsonCmd.ItemValue);
                    System.Threading.Thread.Sleep(20);
                    OSD_DDCCI.PictureModeChange();
                    System.Threading.Thread.Sleep(700);
                    retStr = GetNewPictureMode(JsonCmd.ItemID, JsonCmd.ItemValue);
                }
                else if (JsonCmd.ItemID == (short)GUID_Item_Def.PICTURE_MODE)
                {
                 
                   // Writes the picture mode through SetMonitorFunc and returns the name
                   // GetNewPictureMode reports for that item and value, with no pauses in between.
                   if( (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO48U") || (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FV43U"))
                    {
                        OSD_DDCCI.SetMonitorFunc(JsonCmd.ItemID, JsonCmd.ItemValue);
                        retStr = GetNewPictureMode(JsonCmd.ItemID, JsonCmd.ItemValue);
                    }
                    else
                    {
                        OSD_DDCCI.SetMonitorFunc(JsonCmd.ItemID, JsonCmd.ItemValue);
                        retStr = GetNewPictureMode(JsonCmd.ItemID, JsonCmd.ItemValue);
                    }
                }
                else if (JsonCmd.ItemID == 195)
                {
                    // nothing is sent to the monitor for this item
                }
                else if (JsonCmd.ItemID == (short)GUID_Item_Def.PICTURE_MODE_APP_LINK)
                {
                    // The notification names a model and a picture mode ID; the mode is applied to
                    // every attached monitor whose model, cut at the first underscore, equals
                    // ModelName, so a device model "AB_2" matches the name "AB".
                    APLinkNotify APIN = JsonFunc.Deserialize<APLinkNotify>(JsonCmd.ItemDataOrTemp);
                    for (int i = 0; i < OSD_DDCCI.MonitorDev.Count; i++)
                    {
                        int _ModeId = APIN.PictureModeID;
                        string cur_name = OSD_DDCCI.MonitorDev[i].Soc_model;
                        int index2 = cur_name.IndexOf("_");
                        if (index2 != -1)
                        {
                            cur_name = cur_name.Substring(0, index2);
                        }
                        if (cur_name == APIN.ModelName)
                        {
                            // Only the active monitor also gets PictureModeChange and a reply,
                            // looked up under PICTURE_MODE_LIST; a match on another monitor sets
                            // retStr to empty, and because the loop continues, retStr reflects the
                            // last matching monitor in list order.
                            if (i == OSD_DDCCI.Monitor_act_Index)
                            {
                                OSD_DDCCI.APP_Link_SetPicture(i, _ModeId);
                                OSD_DDCCI.PictureModeChange();
                                retStr = GetNewPictureMode((int)GUID_Item_Def.PICTURE_MODE_LIST, _ModeId);
                            }
                            else
                            {
                                OSD_DDCCI.APP_Link_SetPicture(i, _ModeId);
                                retStr = "";
                            }
                        }
                    }
                }
                else if (JsonCmd.ItemID == (short)GUID_Item_Def.SYSTEM_LANGUAGE)
                {
                    // The language code is upper-cased first, so lower-case and upper-case codes
                    // reach LangArrayFill in the same form.
                    LangArrayFill(JsonCmd.ItemDataOrTemp.ToUpper());
                }
                else if (JsonCmd.ItemID == (short)GUID_Item_Def.UPDATE_INFORMATION)
                {
                    // UPDATE_INFORMATION builds the firmware list for the monitor at ItemValue and
                    // delivers it through UI_Event, not retStr; nothing is built when no handler
                    // is attached.
                    if (JsonCmd.ItemValue < 0 || JsonCmd.ItemValue >= OSD_DDCCI.MonitorDev.Count)
                    {
                        return ret;
                    }
                    if (UI_Event != null)
                    {
                        List<Device_Capability_Desp> lCap = new List<Device_Capability_Desp>();
                        // Web_GetInfo is called before the loop below reads OSD_DDCCI.WebFW_Info,
                        // which the comparison with available firmware depends on.
                        OSD_DDCCI.Web_GetInfo();
                        int UP_to_date_num = 0;
                        Device_Capability_Desp Tmp = new Device_Capability_Desp();
                        List<UpdateItemInfo> ListTemp = new List<UpdateItemInfo>();
                        // This first entry describes the installed firmware; its NewVersion is
                        // fixed at "F00" and it is stored under the Update_List_UpToDate key
                        // whether or not an update is found.
                        UpdateItemInfo Upd_item = new UpdateItemInfo();
                        Upd_item.isSelected = false;
                        Upd_item.Product = Category_ID_Enum.CATEGORY_MONITOR;
                        Upd_item.ItemType = UpdateType.Driver;
                        Upd_item.GroupName = UpdateGroup.GCC;
                        string trans = " ";
                        string tmp_name = OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].Soc_model;
                        int index = tmp_name.IndexOf("_");
                        if (index != -1)
                        {
                            tmp_name = tmp_name.Substring(0, index);
                        }
                        // The name prefix depends on AOR_GBT_flag: 0 selects one brand prefix and
                        // any other value the other, and the model part here is cut at the first
                        // underscore.
                        if (OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].AOR_GBT_flag == 0)
                        {
                            trans = "SELTEVIA　" + tmp_name + " Gaming Monitor";
                        }
                        else
                        {
                            trans = "NORVELA　" + tmp_name + " Gaming Monitor";
                        }
                        Upd_item.Name = trans;
                        Upd_item.FileSize = "0";
                        Upd_item.Link = "";
                        // fw_version must be a decimal integer string, since Int32.Parse throws
                        // otherwise. Values below 10 are padded to two digits: "7" becomes "07"
                        // and is shown as "F07", while "12" is shown as "F12".
                        int ver_int = Int32.Parse(OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].fw_version);
                        string ver_trans;
                        if (ver_int < 10)
                        {
                            ver_trans = string.Format("{0:D2}", ver_int);
                        }
                        else
                        {
                            ver_trans = OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].fw_version;
                        }
                        Upd_item.Version = "F" + ver_trans;
                        Upd_item.NewVersion = "F00";
                        Upd_item.ItemDescription = new DetailInformation
                        {
                            Category = UpdateType.Driver,
                            ProductType = Category_ID_Enum.CATEGORY_MONITOR
                        };
                        Upd_item.Status = new StatusInfo
                        {
                            StatusMsg = SetupStatus.Idle,
                            ProgressValue = 0
                        };
                        ListTemp.Add(Upd_item);

                        // The list is serialized to JSON because Ext_Desp maps string keys to
                        // string values.
                        string InfoStr = JsonConvert.SerializeObject(ListTemp);
                        object templistobj = JsonConvert.DeserializeObject(InfoStr);


                        Tmp.Ext_Desp = new Dictionary<string, string>();
                        Tmp.Ext_Desp.Add("Update_List_UpToDate", InfoStr);
                        // Each web entry is compared with the selected monitor: a match needs the
                        // full Soc_model, underscore suffix included, to equal the web model, and
                        // the installed version to be numerically lower; for example installed "7"
                        // against web "9" qualifies.
                        for (int i = 0; i < OSD_DDCCI.WebFW_Info.Count; i++)
                        {
                            // update_1_only stops a second entry from being added once one update
                            // is found. It stays 1 across later UPDATE_INFORMATION calls until
                            // UWP_OSD_CHECK resets it, so repeated queries in between report no
                            // update.
                            if ((update_1_only == 0) && (JsonCmd.ItemValue < OSD_DDCCI.MonitorDev.Count))
                            {
                                if ((OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].Soc_model == OSD_DDCCI.WebFW_Info[i].Model) && (Convert.ToInt32(OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].fw_version) < Convert.ToInt32(OSD_DDCCI.WebFW_Info[i].FW_Ver)))
                                {
                                    // Tmp gets its support flag, category, device ID and name only
                                    // here; without a match it keeps its default values and
                                    // carries only the list keys.
                                    Tmp.Support_Flag = (short)Monitor_Capability.FW_Update_Capability;
                                    Tmp.Device_Category_ID = (int)Category_ID_Enum.CATEGORY_MONITOR;
                                    Tmp.Device_ID = JsonCmd.ItemValue;
                                    Tmp.Device_Desp_Name = OSD_DDCCI.WebFW_Info[i].Model;
                                    Tmp.Ext_Desp.Add("Cap_Update", "Update_List");
                                    List<UpdateItemInfo> ListTemp2 = new List<UpdateItemInfo>();
                                    UpdateItemInfo Upd_item2 = new UpdateItemInfo();
                                    Upd_item2.isSelected = false;
                                    // This entry names the model with its full Soc_model and two
                                    // spaces before the suffix, unlike the up-to-date entry above.
                                    trans = " ";
                                    if (OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].AOR_GBT_flag == 0)
                                    {
                                        trans = "SELTEVIA　" + OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].Soc_model + "  Gaming Monitor";
                                    }
                                    else
                                    {
                                        trans = "NORVELA　" + OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].Soc_model + "  Gaming Monitor";
                                    }
                                    Upd_item2.Name = trans;
                                    Upd_item2.ItemType = UpdateType.Driver;
                                    Upd_item2.Product = Category_ID_Enum.CATEGORY_MONITOR;
                                    Upd_item2.Version = "F" + ver_trans;
                                    // FW_Ver must also parse as an integer. Web versions from 0 to
                                    // 99 get an "F" and, when the installed version is below 10, a
                                    // two-digit pad; for example web "9" with installed "7" gives
                                    // "F09". Versions outside that range show as "FN/A".
                                    int web_ver3 = Int32.Parse(OSD_DDCCI.WebFW_Info[i].FW_Ver);
                                    String web_ver3_trans = "N/A";
                                    if ((web_ver3 >= 0) && (web_ver3 <= 99))
                                    {
                                        if (ver_int < 10)
                                        {
                                            web_ver3_trans = string.Format("{0:D2}", web_ver3);
                                        }
                                        else
                                        {
                                            web_ver3_trans = OSD_DDCCI.WebFW_Info[i].FW_Ver;
                                        }
                                    }
                                    Upd_item2.NewVersion = "F" + web_ver3_trans;
                                    // ItemDescription keeps the raw web version and the full model
                                    // name; UPDATE_FIRMWARE matches on these two fields rather
                                    // than on the display strings.
                                    Upd_item2.ItemDescription = new DetailInformation
                                    {
                                        Version = OSD_DDCCI.WebFW_Info[i].FW_Ver,
                                        Category = UpdateType.Driver,
                                        ProductType = Category_ID_Enum.CATEGORY_MONITOR,
                                        ReleasedDate = OSD_DDCCI.WebFW_Info[i].Date,
                                        FileSize = OSD_DDCCI.WebFW_Info[i].size.ToString(),
                                        Descriptions = OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].Soc_model
                                    };
                                    Upd_item2.FileSize = OSD_DDCCI.WebFW_Info[i].size.ToString();
                                    Upd_item2.RequireRestart = false;
                                    Upd_item2.Status = new StatusInfo
                                    {
                                        StatusMsg = SetupStatus.Idle,
                                        ProgressValue = 0
                                    };
                                    Upd_item2.GroupName = UpdateGroup.GCC;
                                    Upd_item2.Link = "";
                                    ListTemp2.Add(Upd_item2);
                                    // UP_to_date_num counts offered updates; when it stays 0, an
                                    // empty Update_List is added below, so the receiver finds that
                                    // key in either case.
                                    UP_to_date_num++;
                                    string s3 = Newtonsoft.Json.JsonConvert.SerializeObject(ListTemp2);
                                    ListTemp2= Newtonsoft.Json.JsonConvert.DeserializeObject(s3) as List<UpdateItemInfo>;
                                    Tmp.Ext_Desp.Add("Update_List", s3);
                                    // Change_Update_Flag is called with 1 for this monitor;
                                    // UPDATE_FIRMWARE later proceeds only when the device's
                                    // update_flag equals 1.
                                    OSD_DDCCI.Change_Update_Flag(JsonCmd.ItemValue, 1);
                                    lCap.Add(Tmp);
                                    update_1_only = 1;
                                }
                            }
                        }
                       
                        // Without an offered update Tmp is added here instead, so lCap holds
                        // exactly one entry either way.
                        if (UP_to_date_num == 0)
                        {
                            Tmp.Ext_Desp.Add("Update_List", "");
                            lCap.Add(Tmp);
                        }
                        // The capability list reaches the UI only through this event; retStr stays
                        // empty for this item.
                        UI_Event?.Invoke(lCap);
                    }
                }
                else if (JsonCmd.ItemID == (short)GUID_Item_Def.UPDATE_FIRMWARE)
                {
                    // UPDATE_FIRMWARE takes a JSON list of UpdateItemInfo from ItemDataOrTemp and
                    // acts only on selected monitor driver entries whose model matches the monitor
                    // at ItemValue.
                    if (JsonCmd.ItemValue < 0 || JsonCmd.ItemValue >= OSD_DDCCI.MonitorDev.Count)
                    {
                        return ret;
                    }
                    List<UpdateItemInfo> Items = new List<UpdateItemInfo>();
                    Items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UpdateItemInfo>>(JsonCmd.ItemDataOrTemp);
                    for (int index3 = 0; index3 < Items.Count; index3++)
                    {
                        UpdateItemInfo item = new UpdateItemInfo();
                        item = Items[index3];
                        if (item.ItemType == UpdateType.Driver && item.Product == Category_ID_Enum.CATEGORY_MONITOR && item.isSelected == true)
                        {
                            // The list from UPDATE_INFORMATION shows the model and versions in display form; the
                            // model and the new version travel in ItemDescription.
                            if ((OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].Soc_model == item.ItemDescription.Descriptions) && (OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].update_flag == 1))
                            {
                                // Every attached monitor with the same model and an installed
                                // version written the same way as in the list, "F" plus fw_version
                                // padded to two digits ("7" becomes "F07"), is a candidate, not
                                // just the one at ItemValue.
                                for (int x2 = 0; x2 < OSD_DDCCI.MonitorDev.Count; x2++)
                                {
                                    if ((OSD_DDCCI.MonitorDev[x2].Soc_model == item.ItemDescription.Descriptions) && ("F" + OSD_DDCCI.MonitorDev[x2].fw_version.PadLeft(2, '0') == item.Version))
                                    {
                                        for (int i2 = 0; i2 < OSD_DDCCI.WebFW_Info.Count; i2++)
                                        {
                                            // The web entry is found by raw version and full
                                            // model. The file name joins model, version and date,
                                            // adds ".bin" and turns spaces into underscores, so
                                            // model "AB 1", version "05" and date "D" give
                                            // "AB_105D.bin".
                                            if ((OSD_DDCCI.WebFW_Info[i2].FW_Ver == item.ItemDescription.Version) && OSD_DDCCI.WebFW_Info[i2].Model == item.ItemDescription.Descriptions)
                                            {
                                                string basefilepath = "http://driverupdate.vendor.example/base3/GCCDB/monitor";
                                                string newfile = "model+ver+date";
                                                newfile = OSD_DDCCI.WebFW_Info[i2].Model + OSD_DDCCI.WebFW_Info[i2].FW_Ver + OSD_DDCCI.WebFW_Info[i2].Date + ".bin";
                                                newfile = newfile.Replace(' ', '_');
                                                string url = basefilepath + "/" + newfile;
                                                string tmpstr;
                                                // The download starts only when Check_WEB_Exists
                                                // returns nonzero, and the flash only when
                                                // Get_File_By_HTTP_Request_2 returns nonzero;
                                                // report_downloading_event announces Download before
                                                // the fetch and DownloadComplete after it.
                                                int check_web_exist = OSD_DDCCI.Check_WEB_Exists(url, out tmpstr);
                                                if (check_web_exist != 0)
                                                {
                                                    report_downloading_event(x2, i2, SetupStatus.Download);
                                                    if (HTTP_DL_LIB.Get_File_By_HTTP_Request_2(url, newfile) != 0)
                                                    {
                                                        report_downloading_event(x2, i2, SetupStatus.DownloadComplete);
                                                            Update_args arg;
                                                            // The flash runs on a BackgroundWorker, so this
                                                            // method returns while UpdateProgress works;
                                                            // During_UpdateProgress receives progress reports
                                                            // and After_UpdateProgress runs when it ends.
                                                            // Update_args carries the device index, its model,
                                                            // the downloaded file name and the matching
                                                            // WebFW_Info index.
                                                            BackgroundWorker bklWorker = new BackgroundWorker();
                                                            bklWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(After_UpdateProgress);
                                                            bklWorker.ProgressChanged += new ProgressChangedEventHandler(During_UpdateProgress);
                                                            bklWorker.DoWork += new DoWorkEventHandler(UpdateProgress);
                                                            bklWorker.WorkerReportsProgress = true;
                                                            bklWorker.WorkerSupportsCancellation = true;
                                                            arg = new Update_args();
                                                            arg.update_index = x2;
                                                            arg.Update_model = OSD_DDCCI.MonitorDev[x2].Soc_model;
                                                            arg.Update_file_name = newfile;
                                                            arg.MapWeb_ID = i2;
                                                            arg.status = 2;
                                                            bklWorker.RunWorkerAsync(arg);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }// end of "if( (OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].Soc_model == item.ItemDescription.Descriptions) && (OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].update_flag == 1))"
                        }
                    }
                }
                else if ((JsonCmd.ItemID == (short)GUID_Item_Def.CROSS_ARRAY_1) && (JsonCmd.Action == CMD_Action.UpdateRCC))
                {

                    // A crosshair update stores ItemValue as the crosshair index, saves it, then
                    // draws the bitmap from bArray in the given color at that index. Other actions
                    // on CROSS_ARRAY_1 go on to the later branches.
                    CrossFile UpdateInfo = JsonFunc.Deserialize<CrossFile>(JsonCmd.ItemDataOrTemp);
                    int _color = UpdateInfo.color;
                    OSD_DDCCI.Crosshair_Index = JsonCmd.ItemValue;
                    OSD_DDCCI.SaveCrosshairIndex(OSD_DDCCI.Crosshair_Index);
                    OSD_DDCCI.DrawCrosshair(UpdateInfo.bArray, _color, OSD_DDCCI.Crosshair_Index);

                }
                else if (JsonCmd.ItemID == (short)GUID_Item_Def.LOCAL_SHORTKEY_1)
                {
                    // HOTKEY_Type of the device at Monitor_Index picks which XML file
                    // RefreshHOTKEY updates: 0 uses the base file, 1 to 4 the numbered ones, and
                    // any other type changes nothing. The action is passed as its integer value.
                    HotKeyItem sk = JsonFunc.Deserialize<HotKeyItem>(JsonCmd.ItemDataOrTemp);
                    if (OSD_DDCCI.MonitorDev[Monitor_Index].HOTKEY_Type == 0)
                    {
                        OSD_DDCCI.RefreshHOTKEY("HOTKEY.xml", (int)JsonCmd.Action, sk.Id, sk.Name, sk.Combo1Select, sk.Combo2Select);
                    }
                    else if (OSD_DDCCI.MonitorDev[Monitor_Index].HOTKEY_Type == 1)
                    {
                        OSD_DDCCI.RefreshHOTKEY("HOTKEY_1.xml", (int)JsonCmd.Action, sk.Id, sk.Name, sk.Combo1Select, sk.Combo2Select);
                    }
                    else if (OSD_DDCCI.MonitorDev[Monitor_Index].HOTKEY_Type == 2)
                    {
                        OSD_DDCCI.RefreshHOTKEY("HOTKEY_2.xml", (int)JsonCmd.Action, sk.Id, sk.Name, sk.Combo1Select, sk.Combo2Select);
                    }
                    else if (OSD_DDCCI.MonitorDev[Monitor_Index].HOTKEY_Type == 3)
                    {
                        OSD_DDCCI.RefreshHOTKEY("HOTKEY_3.xml", (int)JsonCmd.Action, sk.Id, sk.Name, sk.Combo1Select, sk.Combo2Select);
                    }
                    else if (OSD_DDCCI.MonitorDev[Monitor_Index].HOTKEY_Type == 4)
                    {
                        OSD_DDCCI.RefreshHOTKEY("HOTKEY_4.xml", (int)JsonCmd.Action, sk.Id, sk.Name, sk.Combo1Select, sk.Combo2Select);
                    }
                }
                else if (JsonCmd.ItemID == (short)GUID_Item_Def.LOCAL_SHORTKEY_2)
                {
                    // Same file choice as for LOCAL_SHORTKEY_1, applied to the hotkey decoded from
                    // this command.
                    HotKeyItem sk1 = JsonFunc.Deserialize<HotKeyItem>(JsonCmd.ItemDataOrTemp);
                    if (OSD_DDCCI.MonitorDev[Monitor_Index].HOTKEY_Type == 0)
                    {
                        OSD_DDCCI.RefreshHOTKEY("HOTKEY.xml", (int)JsonCmd.Action, sk1.Id, sk1.Name, sk1.Combo1Select, sk1.Combo2Select);
                    }
                    else if (OSD_DDCCI.MonitorDev[Monitor_Index].HOTKEY_Type == 1)
                    {
                        OSD_DDCCI.RefreshHOTKEY("HOTKEY_1.xml", (int)JsonCmd.Action, sk1.Id, sk1.Name, sk1.Combo1Select, sk1.Combo2Select);
                    }
                    else if (OSD_DDCCI.MonitorDev[Monitor_Index].HOTKEY_Type == 2)
                    {
                        OSD_DDCCI.RefreshHOTKEY("HOTKEY_2.xml", (int)JsonCmd.Action, sk1.Id, sk1.Name, sk1.Combo1Select, sk1.Combo2Select);
                    }
                    else if (OSD_DDCCI.MonitorDev[Monitor_Index].HOTKEY_Type == 3)
                    {
                        OSD_DDCCI.RefreshHOTKEY("HOTKEY_3.xml", (int)JsonCmd.Action, sk1.Id, sk1.Name, sk1.Combo1Select, sk1.Combo2Select);
                    }
                    else if (OSD_DDCCI.MonitorDev[Monitor_Index].HOTKEY_Type == 4)
                    {
                        OSD_DDCCI.RefreshHOTKEY("HOTKEY_4.xml", (int)JsonCmd.Action, sk1.Id, sk1.Name, sk1.Combo1Select, sk1.Combo2Select);
                    }
                }
                else if (JsonCmd.ItemID == (short)GUID_Item_Def.UWP_OSD_CHECK)
                {
                    // A device check resets update_1_only, so the next UPDATE_INFORMATION can
                    // offer an update again.
                    update_1_only = 0;
                    string InputUSBSet = JsonCmd.ItemDataOrTemp;
                    // The four characters after "VID_" and after "PID_" are taken as the IDs; a
                    // string containing "VID_ABCD&PID_1234" yields "ABCD" and "1234".
                    int index = InputUSBSet.IndexOf("VID_", 0);
                    string VIDSet = InputUSBSet.Substring(index + 4, 4);
                    index = InputUSBSet.IndexOf("PID_", 0);
                    string PIDSet = InputUSBSet.Substring(index + 4, 4);
                    // retStr is "FAIL" unless the ID pair is one of the accepted combinations; the
                    // comparison ignores case because the extracted IDs are upper-cased and the
                    // constants are upper-case.
                    retStr = "FAIL";
                    if (VIDSet.ToUpper() == "2109")
                    {
                        if ((PIDSet.ToUpper() == "8883") || (PIDSet.ToUpper() == "8886"))
                        {
                            // On a match the monitor list is rebuilt through GetMonitorAllInfo,
                            // whose result is kept for SYSTEM_MONITOR_SELECT. The selected monitor
                            // and the crosshair index return to 0, and the crosshair index is also
                            // saved.
                            monitor_support = OSD_DDCCI.GetMonitorAllInfo();
                            OSD_DDCCI.Monitor_act_Index = Monitor_Index = 0;
                            OSD_DDCCI.Crosshair_Index = 0;
                            OSD_DDCCI.SaveCrosshairIndex(OSD_DDCCI.Crosshair_Index);
                            retStr = "OK";
                        }
                    }
                    else if ((VIDSet.ToUpper() == "0BDA") && (PIDSet.ToUpper() == "1100"))
                    {
                        monitor_support = OSD_DDCCI.GetMonitorAllInfo();
                        OSD_DDCCI.Monitor_act_Index = Monitor_Index = 0;
                        OSD_DDCCI.Crosshair_Index = 0;
                        OSD_DDCCI.SaveCrosshairIndex(OSD_DDCCI.Crosshair_Index);
                        retStr = "OK";
                    }
                }
                else if (JsonCmd.ItemID == (short)GUID_Item_Def.UWP_OSD_HANDLE)
                {
                    // The window handle arrives as ItemValue and is converted to IntPtr for
                    // OSD_DDCCI.
                    OSD_DDCCI.Wnd_Handle = (IntPtr)JsonCmd.ItemValue;
                }
                else if (JsonCmd.ItemID == (short)GUID_Item_Def.OSD_INFO_HOTKEY_STATUS)
                {
                    // Only HOTKEY_1_ID is handled; other IDs return an empty string. Each
                    // monitor_hotkey entry of the active monitor whose reg equals Combo1Select is
                    // applied, and retStr reflects the last entry that completed without an
                    // exception.
                    byte set_value = 0;
                    HotKeyItem sk2 = JsonFunc.Deserialize<HotKeyItem>(JsonCmd.ItemDataOrTemp);
                    retStr = "";
                    if (sk2.Id == (short)Host_OSD_HOTKEY_ID_Def.HOTKEY_1_ID)
                    {
                        for (int i = 0; i < OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].monitor_hotkey.Count; i++)
                        {
                            if (sk2.Combo1Select == OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].monitor_hotkey[i].reg)
                            {
                                // An exception from one entry is dropped, so that entry leaves
                                // retStr as it was and the scan goes on.
                                try
                                {
                                    // SetHotKeyFun returns a byte that becomes Combo1Select in the
                                    // reply for hotkeys that are not picture-mode hotkeys.
                                    set_value = OSD_DDCCI.SetHotKeyFun(OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].monitor_hotkey[i].DDC_ID, OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].monitor_hotkey[i].DDC_value);
                                    // A picture-mode hotkey also triggers PictureModeChange
                                    // between two 20 ms pauses, and its reply carries the mode
                                    // name from GetNewPictureMode together with the configured DDC
                                    // value.
                                    if ((int)GUID_Item_Def.PICTURE_MODE_LIST == OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].monitor_hotkey[i].DDC_ID)
                                    {
                                        System.Threading.Thread.Sleep(20);
                                        OSD_DDCCI.PictureModeChange();
                                        System.Threading.Thread.Sleep(20);
                                        HotKeyItem sk3 = new HotKeyItem();
                                        sk3.Name = GetNewPictureMode(OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].monitor_hotkey[i].DDC_ID, OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].monitor_hotkey[i].DDC_value);
                                        sk3.Id = OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].monitor_hotkey[i].DDC_ID;
                                        sk3.Combo1Select = OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].monitor_hotkey[i].DDC_value;
                                        retStr = JsonFunc.Serialize(sk3);
                                    }
                                    else
                                    {
                                        HotKeyItem sk4 = new HotKeyItem();
                                        sk4.Id = OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].monitor_hotkey[i].DDC_ID;
                                        sk4.Combo1Select = set_value;
                                        retStr = JsonFunc.Serialize(sk4);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                else
                {
                    {
                        // For item 16 the write is skipped when the active model is in a fixed
                        // list. Otherwise the value is sent, and when the item is also
                        // CROSSHAIR_MODE, a nonzero value is kept in lastCrosshair.
                        if (JsonCmd.ItemID == 16)
                        {
                            bool ignore = (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27F 2" ||
                                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27F 2_1" ||
                                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G24F 2" ||
                                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G24F 2_1" ||
                                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27Q" ||
                                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27F" ||
                                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "M27F" ||
                                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27F" ||
                                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q" ||
                                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QA" ||
                                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q X" ||
                                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27FC" ||
                                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QC" ||
                                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32Q" ||
                                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32QC" ||
                                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS34WQC");

                            if(!ignore)
                            {
                                OSD_DDCCI.SetMonitorFunc(JsonCmd.ItemID, JsonCmd.ItemValue);
                                if ((JsonCmd.ItemID == (short)GUID_Item_Def.CROSSHAIR_MODE) && (JsonCmd.ItemValue != 0))
                                {
                                    lastCrosshair = JsonCmd.ItemValue;
                                }
                            }
                        }
                        else if ((JsonCmd.ItemID == (short)GUID_Item_Def.AUDIO_INPUT ) || (JsonCmd.ItemID == (short)GUID_Item_Def.AUDIO_MUTE))
                        {
                            // Listed models get nothing sent. For other models the audio command
                            // ignores ItemValue and flips global_audio_sw between 0 and 1, then
                            // writes it to AUDIO_MUTE and then AUDIO_INPUT; starting from 0, the
                            // first command sends 1 to both and the next sends 0.
                            bool ignore = (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27F 2" ||
                                           OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27F 2_1" ||
                                           OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G24F 2" ||
                                           OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G24F 2_1" ||
                                           OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27Q" ||
                                           OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27F" ||
                                           OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "M27F" ||
                                           OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27F" ||
                                           OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q" ||
                                           OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QA" ||
                                           OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q X" ||
                                           OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27FC" ||
                                           OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QC" ||
                                           OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32Q" ||
                                           OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32QC" ||
                                           OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS34WQC");
                            if (!ignore)
                            {
                                if (global_audio_sw == 0)
                                {
                                    global_audio_sw = 1;
                                }
                                else
                                {
                                    global_audio_sw = 0;
                                }
                                OSD_DDCCI.SetMonitorFunc((int)GUID_Item_Def.AUDIO_MUTE, global_audio_sw);
                                OSD_DDCCI.SetMonitorFunc((int)GUID_Item_Def.AUDIO_INPUT, global_audio_sw);
                            }
                        }
                        else
                        {
                                // Any other item is written as-is through SetMonitorFunc; a
                                // nonzero CROSSHAIR_MODE is also kept in lastCrosshair, which the
                                // GET of CROSSHAIR_MODE restores.
                                OSD_DDCCI.SetMonitorFunc(JsonCmd.ItemID, JsonCmd.ItemValue);
                                if ((JsonCmd.ItemID == (short)GUID_Item_Def.CROSSHAIR_MODE) && (JsonCmd.ItemValue != 0))
                                {
                                    lastCrosshair = JsonCmd.ItemValue;
                                }
                        }
                    }
                }
                // ret is set for every SET that passes the early returns, including items that
                // reach a branch doing nothing.
                ret = true;
            }
            else if (JsonCmd.Cmd == CMD_Order.GET)
            {
                // GET requests are logged the same way, without the action.
                EvIDstr = "Command is Get + Item ID = " + JsonCmd.ItemID.ToString() + " Item Value = " + JsonCmd.ItemValue.ToString() + "\n";
                GBT_RecivedCommand_Event?.Invoke(EvIDstr);
                switch (JsonCmd.ItemID)
                {
                    case (short)GUID_Item_Def.MONITOR_TYPE:
                        {
                            // MONITOR_TYPE reports the model at ItemValue, cut at the first
                            // underscore, together with its picture modes; an out-of-range index
                            // returns false.
                            if (JsonCmd.ItemValue < 0 || JsonCmd.ItemValue >= OSD_DDCCI.MonitorDev.Count)
                            {
                                return ret;
                            }
                            MonitorModel retMonitorModel = new MonitorModel();
                            string model_name_1 = OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].Soc_model;
                            int index = model_name_1.IndexOf("_");
                            if (index != -1)
                            {
                                model_name_1 = model_name_1.Substring(0, index);
                            }
                            retMonitorModel.ModelName = model_name_1;
                            retMonitorModel.PictureModeList.Clear();
                            for (int i = 0; i < OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].PictureMode_ID.Count; i++)
                            {
                                HotKeyItem mode = new HotKeyItem();
                                mode.Name = OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].PictureMode_ID[i].Mode_Name;
                                mode.Id = OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].PictureMode_ID[i].Mode_ID;
                                retMonitorModel.PictureModeList.Add(mode);
                            }
                            retMonitorModel.Type = MonitorType.gaming;
                            // HDIM_USB picks the type: 1 gives gaming, 0 office and any other
                            // value spec, so the default set just above is always overwritten.
                            if (OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].HDIM_USB == 1)
                            {
                                retMonitorModel.Type = MonitorType.gaming;
                            }
                            else if (OSD_DDCCI.MonitorDev[JsonCmd.ItemValue].HDIM_USB == 0)
                            {
                                retMonitorModel.Type = MonitorType.office;
                            }
                            else
                            {
                                retMonitorModel.Type = MonitorType.spec;
                            }
                            retStr = JsonFunc.Serialize(retMonitorModel);
                        }
                        break;

                    case (short)GUID_Item_Def.ALL_CATEGORY_CAPABILITY:
                        // GetAllData supplies the reply; when dash_on_off is 1, item 24 is also
                        // written with 1 as a side effect of this query.
                        retStr = GetAllData();
                        if (dash_on_off == 1) 
                        { 
                            OSD_DDCCI.SetMonitorFunc(24, 1); 
                        }
                        break;
                    case (short)GUID_Item_Def.SYSTEM_MONITOR_SELECT:
                        { 
                            // monitor_support holds the result of the last GetMonitorAllInfo call
                            // made by UWP_OSD_CHECK; before any check it keeps whatever value the
                            // field started with.
                            MonitorItem retMonitorItem = new MonitorItem
                            {
                                ItemID = (short)GUID_Item_Def.SYSTEM_MONITOR_SELECT,
                                ItemValue = monitor_support,
                                ItemEnabled = event_sw.init_en
                            };
                            retStr = JsonFunc.Serialize(retMonitorItem);
                        }
                        break;
                    case (short)GUID_Item_Def.PERSON_ID:
                        {
                            // Three input lists are built and one is chosen by the active model.
                            // Names starting with 'M' get the four-entry list and names starting
                            // with 'G' an empty list. A fixed set of other models gets the
                            // three-entry list without the type C input, one model gets the
                            // six-entry list, and the rest get the four-entry list.
                            List<GBT_Item_Name> iRange2 = new List<GBT_Item_Name>
                                    {
                                        new GBT_Item_Name {Name = "HDMI1", Id = 0},
                                        new GBT_Item_Name {Name = "HDMI2", Id = 1},
                                        new GBT_Item_Name {Name = "DP", Id = 2},
                                        new GBT_Item_Name {Name = "TYPE C", Id = 3}
                                    };
                            List<GBT_Item_Name> iRange2_1 = new List<GBT_Item_Name>
                                    {
                                        new GBT_Item_Name {Name = "HDMI1", Id = 0},
                                        new GBT_Item_Name {Name = "HDMI2", Id = 1},
                                        new GBT_Item_Name {Name = "DP", Id = 2}
                                    };
                            List<GBT_Item_Name> iRange2_4_5 = new List<GBT_Item_Name>
                                    {
                                        new GBT_Item_Name {Name = "HDMI1", Id = 0},
                                        new GBT_Item_Name {Name = "HDMI2", Id = 1},
                                        new GBT_Item_Name {Name = "DP", Id = 2},
                                        new GBT_Item_Name {Name = "DP 2", Id = 4},
                                        new GBT_Item_Name {Name = "Mini DP", Id = 5},
                                        new GBT_Item_Name {Name = "TYPE C", Id = 3},
                                    };
                            List<GBT_Item_Name> iRange2_list;
                            iRange2_list = new List<GBT_Item_Name>();
                            if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model[0] == 'M')
                            {
                                iRange2_list = iRange2;
                            }
                            else if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model[0] == 'G')
                            {

                            }
                            else
                            {
                                if ((OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q") ||
                                    (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "AD27QD") ||
                                    (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q-P") ||
                                    (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q-X") ||
                                    (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CV27F") ||
                                    (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CVI27Q") ||
                                    (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI25F") ||
                                    (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "KD25")
                                    )
                                {
                                    iRange2_list = iRange2_1;
                                }
                                else if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO32U2P")
                                {
                                    iRange2_list = iRange2_4_5;
                                }
                                else
                                {
                                    iRange2_list = iRange2;
                                }
                            }

                                // ItemValue in the reply is 0; the chosen list travels serialized
                                // in ItemDateOrTemplate.
                                MonitorItem retMonitorDate3 = new MonitorItem
                            {
                                ItemID = (short)GUID_Item_Def.PERSON_ID,
                                ItemValue = 0,
                                ItemDateOrTemplate = JsonFunc.Serialize(iRange2_list),
                                ItemEnabled = event_sw.init_en
                            };
                            retStr = JsonFunc.Serialize(retMonitorDate3);
                        }
                        break;
                    case (short)GUID_Item_Def.CROSSHAIR_MODE:
                        {
                            // The last nonzero crosshair mode is restored and saved: 0 and values
                            // above 4 become 1, so a stored 3 stays 3 while 7 becomes 1. This GET
                            // therefore also writes to the monitor.
                            int _cur_cross_index = lastCrosshair;
                            if (_cur_cross_index == 0)
                            {
                                _cur_cross_index = 1;
                            }
                            if (_cur_cross_index > 4)
                            {
                                _cur_cross_index = 1;
                            }
                            OSD_DDCCI.SetMonitorFunc((int)GUID_Item_Def.CROSSHAIR_MODE, _cur_cross_index);
                            OSD_DDCCI.SaveCrosshairIndex(_cur_cross_index);
                            MonitorItem retMonitorDate4 = new MonitorItem
                            {
                                ItemID = (int)GUID_Item_Def.CROSSHAIR_MODE,
                                ItemValue = _cur_cross_index,
                                ItemEnabled = event_sw.init_en
                            };
                            retStr = JsonFunc.Serialize(retMonitorDate4);
                        }
                        break;
                    case (short)GUID_Item_Def.UWP_DISPLAY_ORIENTATION:
                        {
                            // The orientation is read for every model, but only one model reports
                            // it; others get ItemValue 99. The Landscape/Portrait list is returned
                            // in both cases.
                            int Orien = OSD_DDCCI.GetMonitorFunc((int)GUID_Item_Def.UWP_DISPLAY_ORIENTATION);
                            List<GBT_Item_Name> iRange = new List<GBT_Item_Name>();
                            iRange.Clear();
                            iRange.Add(new GBT_Item_Name { Name = "Landscape", Id = 0 });
                            iRange.Add(new GBT_Item_Name { Name = "Portrait", Id = 1 });
                            if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M28U")
                            {
                                MonitorItem dataTemp = new MonitorItem
                                {
                                    ItemID = (short)GUID_Item_Def.UWP_DISPLAY_ORIENTATION,
                                    ItemValue = Orien,
                                    ItemDateOrTemplate = JsonFunc.Serialize(iRange),
                                    ItemEnabled = event_sw.init_en
                                };
                                retStr = JsonFunc.Serialize(dataTemp);
                            }
                            else
                            {
                                MonitorItem dataTemp = new MonitorItem
                                {
                                    ItemID = (short)GUID_Item_Def.UWP_DISPLAY_ORIENTATION,
                                    ItemValue = 99,
                                    ItemDateOrTemplate = JsonFunc.Serialize(iRange),
                                    ItemEnabled = event_sw.init_en
                                };
                                retStr = JsonFunc.Serialize(dataTemp);
                            }
                        }
                        break;
                }
                // GET IDs without a case still return true with an empty retStr.
                ret = true;
            }
            executableLocation = Directory.GetCurrentDirectory();
            return ret;
        }
        #endregion
    }
}
