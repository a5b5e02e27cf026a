/*
 * Sets 0/1 switches in event_sw from the current monitor's picture mode, reports picture-mode
 * controls and firmware update progress, and loads the UI language table for the OSD class.
 * GetNewPictureMode builds MonitorItem lists for VCP codes 0x0E and 0x2C, calling
 * Change_Event_Switch first for 0x2C, then raises DDC_Event and returns the list as JSON. A
 * firmware update runs through worker handlers: UpdateProgress starts Update_timer and flashes,
 * After_UpdateProgress sets global_timer_cnt to 100, and report_event turns each tick into a
 * UI_Event status. LangArrayFill picks a language table that LangFill copies into LangArray, whose
 * entries name the 0x0E options.
 */
using GBT_Comm_Fun;
using Monitor_Comm_Lib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;

namespace OSDSidekick
{
    public partial class OSD : IGBT_UWP_Capability_interface
    {
        #region Method
        /// <summary>
        /// Sets the sRGB_Not, sRGB_FreeSync, sRGB_ColorVib, Standard_Brightness and
        /// Standard_Contrast switches in event_sw for picture mode Value in two passes. The first
        /// pass sets a baseline chosen by AOR_GBT_flag, and by HDIM_USB when the flag is 1. The
        /// second pass applies per-model overrides from Soc_model, which can undo the baseline.
        /// Only flag values 0 and 1 are handled; any other value leaves event_sw untouched. Fields
        /// a branch does not assign keep what they held before the call.
        /// </summary>
        public void Change_Event_Switch(int vcp_id, int Value)
        {
            //**********Global state all on.
            if (OSD_DDCCI.MonitorDev[Monitor_Index].AOR_GBT_flag == 0)
            {

                if (Value == 6)//FreeSync & sRGB
                {
                    event_sw.sRGB_Not = 0;
                    event_sw.sRGB_FreeSync = 0;
                    event_sw.sRGB_ColorVib = 0;
                    event_sw.Standard_Brightness = 1;
                }
                else
                {
                    event_sw.sRGB_Not = 1;
                    event_sw.sRGB_FreeSync = 1;
                    event_sw.sRGB_ColorVib = 1;
                    event_sw.Standard_Brightness = 1;
                }

            }
            else if (OSD_DDCCI.MonitorDev[Monitor_Index].AOR_GBT_flag == 1)
            {

                // The flag-1 baseline mode depends on HDIM_USB: it is 4 when HDIM_USB is 0 and 5
                // when it is 1. For example, Value 5 with HDIM_USB 0 falls to the else branch and
                // sets all three sRGB switches to 1.
                if (OSD_DDCCI.MonitorDev[Monitor_Index].HDIM_USB == 0 && Value == 4)//FreeSync
                {
                    event_sw.sRGB_Not = 0;
                    event_sw.sRGB_FreeSync = 0;
                    event_sw.sRGB_ColorVib = 0;
                    event_sw.Standard_Brightness = 1;
                }
                else if (OSD_DDCCI.MonitorDev[Monitor_Index].HDIM_USB == 1 && Value == 5)//FreeSync
                {
                    event_sw.sRGB_Not = 0;
                    event_sw.sRGB_FreeSync = 0;
                    event_sw.sRGB_ColorVib = 0;
                    event_sw.Standard_Brightness = 1;
                }
                else
                {
                    event_sw.sRGB_Not = 1;
                    event_sw.sRGB_FreeSync = 1;
                    event_sw.sRGB_ColorVib = 1;
                    event_sw.Standard_Brightness = 1;
                }
            }


            #region Model
            if (OSD_DDCCI.MonitorDev[Monitor_Index].AOR_GBT_flag == 0)
            {
                switch (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model)
                {
                    // For these six models the cleared mode moves from 6 to 7. Value 6 was cleared
                    // by the baseline but is set back to 1 here, and Value 7 is cleared instead.
                    case "CO49DQ":
                    case "MO34WQC":
                    case "MO34WQC2":
                    case "FO32U2":
                    case "FO32U2P":
                    case "FO27Q3":
                        if (Value == 7)//FreeSync
                        {
                            event_sw.sRGB_Not = 0;
                            event_sw.sRGB_FreeSync = 0;
                            event_sw.sRGB_ColorVib = 0;
                            event_sw.Standard_Brightness = 1;

                        }
                        else
                        {
                            event_sw.sRGB_Not = 1;
                            event_sw.sRGB_FreeSync = 1;
                            event_sw.sRGB_ColorVib = 1;
                            event_sw.Standard_Brightness = 1;
                        }
                        break;

                    // FO42U has no else, so Value 6 keeps the baseline's zeros and Value 7 is
                    // cleared as well. Both modes end with all three sRGB switches at 0.
                    case "FO42U":
                        if (Value == 7)//sRGB and Freesync
                        {
                            event_sw.sRGB_Not = 0;
                            event_sw.sRGB_FreeSync = 0;
                            event_sw.sRGB_ColorVib = 0;
                            event_sw.Standard_Brightness = 1;
                        }
                        break;



                    // FV43U: mode 0 sets Standard_Brightness to 0 after the baseline set it to 1.
                    // Mode 6 reassigns two switches the baseline already cleared.
                    case "FV43U":
                        switch (Value)
                        {
                            case 0:
                                event_sw.Standard_Brightness = 0;
                                break;
                            case 6:
                                event_sw.sRGB_Not = 0;
                                event_sw.sRGB_FreeSync = 0;
                                break;
                        }
                        break;

                    // FO48U mode 6 puts sRGB_FreeSync back to 1, while sRGB_Not and sRGB_ColorVib
                    // stay 0 from the baseline.
                    case "FO48U":
                        switch (Value)
                        {
                            case 0:
                                event_sw.Standard_Brightness = 0;
                                break;
                            case 6:
                                event_sw.sRGB_Not = 0;
                                event_sw.sRGB_FreeSync = 1;
                                break;
                        }
                        break;

                    // Same result as FO48U for mode 6, but mode 0 keeps Standard_Brightness at 1.
                    case "FI32U":
                    case "FI32Q X":

                        if (Value == 6)//sRGB
                        {
                            event_sw.sRGB_Not = 0;
                            event_sw.sRGB_FreeSync = 1;
                        }
                        break;
                    // FI27Q mode 6 ends with sRGB_Not and sRGB_FreeSync at 0, but sRGB_ColorVib
                    // back at 1.
                    case "FI27Q":

                        if (Value == 6)//sRGB
                        {
                            event_sw.sRGB_Not = 0;
                            event_sw.sRGB_FreeSync = 0;
                            event_sw.Standard_Brightness = 1;
                            event_sw.sRGB_ColorVib = 1;
                        }
                        break;

                    // FI27Q-X only touches Standard_Contrast, which no other case sets. Its sRGB
                    // switches keep the baseline, so mode 6 leaves them at 0.
                    case "FI27Q-X":

                        if (Value == 6)//sRGB
                            event_sw.Standard_Contrast = 0;
                        else
                            event_sw.Standard_Contrast = 1;

                        break;

                    default:
                        if (Value == 6)//sRGB and Freesync
                        {
                            event_sw.sRGB_Not = 0;
                            event_sw.sRGB_FreeSync = 0;
                        }
                        break;
                }
            }
            else if (OSD_DDCCI.MonitorDev[Monitor_Index].AOR_GBT_flag == 1)
            {
                // These are the flag-1 overrides. The HDIM_USB block after this switch runs later,
                // so its assignments win for the same Value.
                switch (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model)
                {
                    case "M32U":
                    case "M32U_1":
                    case "M28U":
                    case "M34WQ":
                    case "G27F 2":
                    case "G27F 2_1":
                    case "M27Q P":
                    case "G32QC A":
                    case "M27F":
                    case "G32QC":
                    case "M27F A":
                    case "G27Q":
                    case "G27F":
                        // For these models mode 5 ends with sRGB_Not 0 and sRGB_FreeSync 1.
                        // sRGB_ColorVib keeps the baseline, which is 0 with HDIM_USB 1 and 1 with
                        // HDIM_USB 0.
                        if (Value == 5)//FreeSync
                        {
                            event_sw.sRGB_Not = 0;
                            event_sw.sRGB_FreeSync = 1;
                        }
                        break;

                    default:
                        if (Value == 5 && OSD_DDCCI.MonitorDev[Monitor_Index].HDIM_USB == 1)//sRGB and Freesync
                        {
                            event_sw.sRGB_Not = 0;
                            event_sw.sRGB_FreeSync = 0;
                        }

                        break;
                }
                // With HDIM_USB 0, the overridden mode is 7 for the six models named below and 4
                // for every other model. For example, Value 4 on an unlisted model keeps
                // sRGB_ColorVib at 0 from the baseline, but sRGB_FreeSync becomes 1.
                if (OSD_DDCCI.MonitorDev[Monitor_Index].HDIM_USB == 0)
                {
                    // For these models mode 4 keeps the baseline's three zeros, since only mode 7
                    // is overridden here; mode 7 ends with sRGB_ColorVib at 1.
                    if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CO49DQ" ||
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "MO34WQC" ||
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "MO34WQC2" ||
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO32U2" ||
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO32U2P" ||
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO27Q3")
                    {
                        if (Value == 7)//FreeSync
                        {
                            event_sw.sRGB_Not = 0;
                            event_sw.sRGB_FreeSync = 1;
                        }
                    }
                    else
                    {
                        if (Value == 4)//FreeSync
                        {
                            event_sw.sRGB_Not = 0;
                            event_sw.sRGB_FreeSync = 1;
                        }
                    }
                }
            }
            #endregion

        }

        /// <summary>
        /// Get New Picture Mode from monitor
        /// </summary>
        /// <param name="vcp_id"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        private string GetNewPictureMode(int vcp_id, int Value)
        {
            // The list stays empty for any vcp_id other than 0x0E and 0x2C. The empty list is
            // still raised through DDC_Event and serialized.
            List<MonitorItem> data = new List<MonitorItem>();
            data.Clear();
            switch (vcp_id)
            {
                // For VCP 0x0E, items 20 and 21 report monitor_ddc[19] and monitor_ddc[20], each
                // with its option names as JSON. They take event_sw.init_en as their enabled value
                // only when monitor_ddc[15].current is 1; otherwise they are 0.
                case 0x0E:
                    //Control  Item
                    List<GBT_Item_Name> ob_Name_lst = new List<GBT_Item_Name>();

                    ob_Name_lst.Clear();
                    // Option ids run opposite to the LangArray indexes: id 0 takes entry 18 and id
                    // 2 takes entry 16. LangArray must already hold at least 19 entries, so
                    // LangArrayFill has to run first.
                    ob_Name_lst.Add(new GBT_Item_Name { Name = LangArray[18], Id = 0x00 });
                    ob_Name_lst.Add(new GBT_Item_Name { Name = LangArray[17], Id = 0x01 });
                    ob_Name_lst.Add(new GBT_Item_Name { Name = LangArray[16], Id = 0x02 });
                    if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[15].current == 1)
                    {
                        MonitorItem item0 = new MonitorItem()
                        {
                            ItemID = 20,
                            ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[19].current,
                            ItemDateOrTemplate = JsonFunc.Serialize(ob_Name_lst),
                            ItemEnabled = event_sw.init_en
                        };
                        data.Add(item0);
                    }
                    else
                    {
                        MonitorItem item0 = new MonitorItem()
                        {
                            ItemID = 20,
                            ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[19].current,
                            ItemDateOrTemplate = JsonFunc.Serialize(ob_Name_lst),
                            ItemEnabled = 0
                        };
                        data.Add(item0);
                    }


                    // Reusing the name list leaves item 20 unchanged, because its template was
                    // serialized to a string when that item was built.
                    ob_Name_lst.Clear();
                    ob_Name_lst.Add(new GBT_Item_Name { Name = LangArray[12], Id = 0x00 });
                    ob_Name_lst.Add(new GBT_Item_Name { Name = LangArray[13], Id = 0x01 });
                    ob_Name_lst.Add(new GBT_Item_Name { Name = LangArray[14], Id = 0x02 });
                    ob_Name_lst.Add(new GBT_Item_Name { Name = LangArray[15], Id = 0x03 });
                    if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[15].current == 1)
                    {
                        MonitorItem item1 = new MonitorItem()
                        {
                            ItemID = 21,
                            ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[20].current,
                            ItemDateOrTemplate = JsonFunc.Serialize(ob_Name_lst),
                            ItemEnabled = event_sw.init_en
                        };
                        data.Add(item1);
                    }
                    else
                    {
                        MonitorItem item1 = new MonitorItem()
                        {
                            ItemID = 21,
                            ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[20].current,
                            ItemDateOrTemplate = JsonFunc.Serialize(ob_Name_lst),
                            ItemEnabled = 0
                        };
                        data.Add(item1);
                    }
                    
                    // Only FO48U and FV43U add item 0x69, which takes its enabled flag and value
                    // from KVM_Enable_Flag and KVM_BC and carries no template.
                    switch (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model)
                    {
                        case "FO48U":
                        case "FV43U":
                            MonitorItem item2 = new MonitorItem()
                            {
                                ItemID = 0x69,
                                ItemEnabled = OSD_DDCCI.MonitorDev[Monitor_Index].KVM_Enable_Flag,
                                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].KVM_BC
                            };
                            data.Add(item2);
                            break;
                    }
                    break;

                // Change_Event_Switch runs before A0_6E, so event_sw already reflects the new
                // Value when A0_6E is called with data.
                case 0x2C://Picture Mode selection.
                    Change_Event_Switch(vcp_id, Value);
                    A0_6E(ref data);
                    break;
            }
            //UI Var Assignment.
            try
            {
                // Exceptions from DDC_Event handlers are swallowed, so a failing subscriber still
                // lets the JSON be returned.
                if (null != data)
                {
                    DDC_Event?.Invoke(data);
                }
            }
            catch { }
            return JsonFunc.Serialize(data);
        }

        /// <summary>
        /// Raises one UI_Event status for monitor j against web firmware entry i, outside the timer
        /// cycle; j and i must be valid indexes into MonitorDev and WebFW_Info. Update_List shows
        /// progress 100 for Complete and 50 for any other status. Update_List_UpToDate carries the
        /// current global_timer_cnt.
        /// </summary>
        public void report_downloading_event(int j, int i, SetupStatus st)
        {
            List<Device_Capability_Desp> desp = new List<Device_Capability_Desp>();

            Device_Capability_Desp device_upgrade = new Device_Capability_Desp();

            device_upgrade.Support_Flag = (int)Monitor_Capability.FW_Update_Capability;
            device_upgrade.Device_Category_ID = (int)Category_ID_Enum.DisplayControl;
            device_upgrade.Device_ID = 1;
            device_upgrade.Device_Desp_Name = OSD_DDCCI.MonitorDev[j].Soc_model;

            // Ext_Desp carries three entries: Cap_Update names the payload kind, and the two
            // update lists are stored as JSON strings.
            device_upgrade.Ext_Desp = new Dictionary<string, string>();
            device_upgrade.Ext_Desp.Add("Cap_Update", "Update_Status");

            List<UpdateItemInfo> list1 = new List<UpdateItemInfo>();
            // The item pairs the installed fw_version with the web entry's FW_Ver, date and size,
            // so the host sees the current and new versions together.
            UpdateItemInfo item = new UpdateItemInfo
            {
                isSelected = false,
                Name = OSD_DDCCI.MonitorDev[j].Soc_model,
                ItemType = UpdateType.OSD_FW,
                Product = Category_ID_Enum.DisplayControl,

                Version = OSD_DDCCI.MonitorDev[j].fw_version,
                NewVersion = OSD_DDCCI.WebFW_Info[i].FW_Ver,
                ItemDescription = new DetailInformation
                {
                    Version = OSD_DDCCI.WebFW_Info[i].FW_Ver,
                    Category = UpdateType.OSD_FW,
                    ProductType = Category_ID_Enum.DisplayControl,
                    ReleasedDate = OSD_DDCCI.WebFW_Info[i].Date,
                    FileSize = OSD_DDCCI.WebFW_Info[i].size.ToString(),
                    Descriptions = OSD_DDCCI.MonitorDev[j].Soc_model
                },
                FileSize = OSD_DDCCI.WebFW_Info[i].size.ToString(),
                RequireRestart = false,
                Status = new StatusInfo()
                {
                    StatusMsg = st,
                    ProgressValue = (st == SetupStatus.Complete ? 100 : 50)
                },
                GroupName = UpdateGroup.CurrentItem
            };
            list1.Add(item);
            device_upgrade.Ext_Desp.Add("Update_List", JsonConvert.SerializeObject(list1));

            List<UpdateItemInfo> list2 = new List<UpdateItemInfo>();
            UpdateItemInfo item1 = new UpdateItemInfo
            {
                isSelected = false,
                Product = Category_ID_Enum.DisplayControl,
                ItemType = UpdateType.OSD_FW,
                ItemDescription = new DetailInformation
                {
                    Category = UpdateType.OSD_FW,
                    ProductType = Category_ID_Enum.DisplayControl
                },
                Status = new StatusInfo
                {
                    StatusMsg = st,
                    ProgressValue = global_timer_cnt
                },
                GroupName = UpdateGroup.CurrentItem
            };
            list2.Add(item1);
            device_upgrade.Ext_Desp.Add("Update_List_UpToDate", JsonConvert.SerializeObject(list2));
            desp.Add(device_upgrade);

            if (null != desp)
            {
                UI_Event?.Invoke(desp);
            }
        }

        /// <summary>
        /// Tick handler for Update_timer while an update runs. It reads the monitor and web indexes
        /// from the timer's Tag, advances or finishes the progress count, and raises a UI_Event
        /// status. The count rises by one per tick but is held at 90, so it reaches 100 only when
        /// After_UpdateProgress sets it; 100 therefore means the worker has finished. At 7 seconds
        /// a tick, the cap is reached after 630 seconds.
        /// </summary>
        private void report_event(object sneder, EventArgs e)
        {
            Update_args rpt_event_args = (Update_args)Update_timer.Tag;
            List<Device_Capability_Desp> desp = new List<Device_Capability_Desp>();
            int j = rpt_event_args.update_index;
            int i = rpt_event_args.MapWeb_ID;
            SetupStatus st = SetupStatus.Processing;
            // An out-of-range monitor index ends the tick with no report and leaves the timer
            // running.
            if (j >= OSD_DDCCI.MonitorDev.Count) return;

            if (global_timer_cnt == 100)
            {
                global_timer_cnt = 0;
                // UpdateProgress attaches report_event again on every update. Without this
                // removal, a later update would run the handler twice per tick.
                Update_timer.Stop();
                Update_timer.Tick -= report_event;
                // Clears the update flag for monitor j only once the completion signal of a
                // successful update has arrived. A failed update stays offered, so it can be tried
                // again, and reports Idle, as the host's statuses hold no failure.
                if (global_result == OSD_Interface.ERROR_SUCCESS)
                {
                    OSD_DDCCI.Change_Update_Flag(j, 0);
                    st = SetupStatus.Complete;
                }
                else
                {
                    st = SetupStatus.Idle;
                }
            }
            else
            {
                global_timer_cnt++;
                // Example: at 90 the next tick computes 91, which is pulled back to 90, so the
                // count waits there until completion.
                if (global_timer_cnt > 90)
                    global_timer_cnt = 90;
            }

            Device_Capability_Desp device_upgrade = new Device_Capability_Desp();

            device_upgrade.Support_Flag = (int)Monitor_Capability.FW_Update_Capability;
            device_upgrade.Device_Category_ID = (int)Category_ID_Enum.DisplayControl;
            device_upgrade.Device_ID = 1;
            device_upgrade.Device_Desp_Name = OSD_DDCCI.MonitorDev[j].Soc_model;

            device_upgrade.Ext_Desp = new Dictionary<string, string>();
            device_upgrade.Ext_Desp.Add("Cap_Update", "Update_Status");

            List<UpdateItemInfo> list1 = new List<UpdateItemInfo>();
            UpdateItemInfo item = new UpdateItemInfo
            {
                isSelected = false,
                Name = OSD_DDCCI.MonitorDev[j].Soc_model,
                ItemType = UpdateType.OSD_FW,
                Product = Category_ID_Enum.DisplayControl,

                Version = OSD_DDCCI.MonitorDev[j].fw_version,
                NewVersion = OSD_DDCCI.WebFW_Info[i].FW_Ver,
                ItemDescription = new DetailInformation
                {
                    Version = OSD_DDCCI.WebFW_Info[i].FW_Ver,
                    Category = UpdateType.OSD_FW,
                    ProductType = Category_ID_Enum.DisplayControl,
                    ReleasedDate = OSD_DDCCI.WebFW_Info[i].Date,
                    FileSize = OSD_DDCCI.WebFW_Info[i].size.ToString(),
                    Descriptions = OSD_DDCCI.MonitorDev[j].Soc_model
                },
                FileSize = OSD_DDCCI.WebFW_Info[i].size.ToString(),
                RequireRestart = false,                
                Status = new StatusInfo
                {
                    StatusMsg = st,
                    ProgressValue = global_timer_cnt
                },
                GroupName = UpdateGroup.CurrentItem
            };
            list1.Add(item);
            device_upgrade.Ext_Desp.Add("Update_List", JsonConvert.SerializeObject(list1));

            List<UpdateItemInfo> list2 = new List<UpdateItemInfo>();
            UpdateItemInfo item1 = new UpdateItemInfo
            {
                isSelected = false,
                Product = Category_ID_Enum.DisplayControl,
                ItemType = UpdateType.OSD_FW,
                ItemDescription = new DetailInformation
                {
                    Category = UpdateType.OSD_FW,
                    ProductType = Category_ID_Enum.DisplayControl
                },
                Status = new StatusInfo
                {
                    StatusMsg = st,
                    ProgressValue = global_timer_cnt
                },
                GroupName = UpdateGroup.CurrentItem
            };
            list2.Add(item1);
            device_upgrade.Ext_Desp.Add("Update_List_UpToDate", JsonConvert.SerializeObject(list2));
            if (null != device_upgrade)
                desp.Add(device_upgrade);

            if (null != desp)
            {
                UI_Event?.Invoke(desp);
            }
        }

        /// <summary>
        /// DoWork handler for the update worker. It stores the arguments in Update_timer.Tag for
        /// report_event, attaches report_event with a 7-second interval, and starts the timer
        /// before the blocking flash, so status ticks arrive while UpdateMonitorFW runs. The result
        /// lands in global_result, which report_event reads only once After_UpdateProgress has set
        /// the count to 100.
        /// </summary>
        public void UpdateProgress(object sender, DoWorkEventArgs e)
        {
            Update_args argu = new Update_args();
            argu = (Update_args)e.Argument;

            // A count left at 100 by an earlier run would end the new cycle on its first tick.
            global_timer_cnt = 0;

            Update_timer.Tag = argu;
            Update_timer.Tick += report_event;
            Update_timer.Interval = TimeSpan.FromSeconds(7);
            Update_timer.Start();


            global_result = OSD_DDCCI.UpdateMonitorFW(OSD_DDCCI.MonitorDev[argu.update_index], argu.Update_model, argu.Update_file_name);
        }

        public void During_UpdateProgress(object sender, ProgressChangedEventArgs e)
        {
        }

        public void After_UpdateProgress(object sender, RunWorkerCompletedEventArgs e)
        {
            // Signals completion to report_event, so the next tick reports the update's result; an
            // update that threw counts as failed.
            if (e.Error != null) global_result = OSD_Interface.ERROR_INVALID_OPERATION;
            global_timer_cnt = 100;
        }

        /// <summary>
        /// Convent Language sting to list<string>
        /// </summary>
        /// <param name="ary_lang">language string array</param>
        public void LangFill(string[] ary_lang)
        {
            // LangArray is rebuilt from scratch on each call. The copy length comes from Cht, so
            // every table passed in needs at least Cht.Length entries. A shorter table throws
            // IndexOutOfRangeException partway through the copy, and entries past that length are
            // dropped.
            LangArray.Clear();

            for (int i = 0; i < Cht.Length; i++)
            {
                LangArray.Add(ary_lang[i]);
            }
        }

        /// <summary>
        /// Convert language string to lanague list.
        /// </summary>
        /// <param name="lang">language string</param>
        public void LangArrayFill(string lang)
        {
            //Get unique touple(language,country).
            if (lang.ToUpper() == "ZH-TW")//language&Country
            {
                // Chinese is matched on the full tag, case-insensitively, before the two-letter
                // switch, because ZH-TW and ZH-CN share the prefix ZH. Any other zh tag, such as
                // zh-HK, falls to the default and gets English.
                LangFill(Cht);
                return;
            }
            else if (lang.ToUpper() == "ZH-CN")
            {
                LangFill(Chs);
                return;
            }

            // The remaining languages match on the first two letters only: de-AT and de-DE both
            // give Gemem, and pt-BR gives Eng. lang needs at least two characters, or Substring
            // throws ArgumentOutOfRangeException.
            switch (lang.Substring(0, 2).ToUpper())
            {
                case "JA": LangFill(Jpn); break;
                case "DE": LangFill(Gemem); break;
                case "KO": LangFill(Kor); break;
                case "RU": LangFill(Rus); break;
                case "ES": LangFill(Spa); break;
                case "FR": LangFill(Fre); break;
                default: LangFill(Eng); break;
            }
        } 
        #endregion
    }
}
