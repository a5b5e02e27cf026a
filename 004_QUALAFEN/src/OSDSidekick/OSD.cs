/*
 * Exposes a monitor's on-screen-display settings through a capability interface, sending reads and
 * writes over a DDC/CI interface object. The constructor queries the attached monitors and stores
 * the result as the support flag, which IsSupport reports. It then makes monitor 0 active and
 * saves crosshair index 0. Get_SetCapability parses a command string and branches on Set or Get.
 * Set writes a value to the monitor, and Get returns JSON in a descriptor's GDATA entry. Both
 * branches first send a text summary of the command to GBT_RecivedCommand_Event.
 */
using GBT_Comm_Fun;
using Monitor_Comm_Lib;
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace OSDSidekick
{
    public partial class OSD : IGBT_UWP_Capability_interface
    {
        /// <summary>
        /// Set once in the constructor to 1024 and only read back through Support_Flag.
        /// </summary>
        private readonly int sflag;
        /// <summary>
        /// Holds whatever GetMonitorAllInfo returned at construction; IsSupport treats zero as no
        /// supported monitor and any other value as supported.
        /// </summary>
        public int monitor_support = 0; //Message define in global.cs, uplayer should check this flag before do any opretation about this file.
        private int Monitor_Index = 0;  //monitor count
        //timer for update global.monitor_support flag, if support changed by cable type switch, for example.
        public int global_timer_cnt = 0;
        public int global_result = 0;
        public int global_audio_sw = 0;
        public byte dash_on_off = 0;       //for Dashboard on off switch
        public int update_1_only = 0;
        /// <summary>
        /// Single DDC/CI interface object shared by every method here; Get reads its MonitorDev
        /// entry at Monitor_act_Index to pick the input list.
        /// </summary>
        private OSD_Interface OSD_DDCCI = new OSD_Interface();
        private IntPtr Wnd_handle = IntPtr.Zero;

        public int lastCrosshair = 1;

        /// <summary>
        /// Built on timer_dispatcher at Normal priority; its interval, Tick handler and start are
        /// not set in the constructor.
        /// </summary>
        public DispatcherTimer Update_timer = new DispatcherTimer(DispatcherPriority.Normal, timer_dispatcher);

        //Aim lab Hot Key
        private List<HotKeyItem> Picture_X = new List<HotKeyItem>();

        /// <summary>
        /// Filled by LangArrayFill in the constructor with the EN-US language code.
        /// </summary>
        private List<string> LangArray = new List<string>();

        /// <summary>
        /// Raised with a one-line text summary of each Set or Get command that parses; the
        /// null-conditional invoke lets the call go ahead with no subscriber.
        /// </summary>
        public event RecivedCommandDelegate GBT_RecivedCommand_Event;

        public OSD()
        {
            LangArrayFill("EN-US");
            // Sets five event switch flags to 1 before the monitor query below.
            event_sw.sRGB_ColorVib = 1;
            event_sw.sRGB_FreeSync = 1;
            event_sw.sRGB_Not = 1;
            event_sw.Standard_Brightness = 1;
            event_sw.init_en = 1;

            sflag = 1024;
            update_1_only = 0;
            // Queries the monitors through the DDC/CI interface and keeps the result as the
            // support flag, then makes the first monitor (index 0) the active one.
            monitor_support = OSD_DDCCI.GetMonitorAllInfo();
            OSD_DDCCI.Monitor_act_Index = 0;

            // Resets the crosshair selection to 0 and persists it through SaveCrosshairIndex, so
            // each new OSD object starts with index 0 saved.
            OSD_DDCCI.Crosshair_Index = 0;
            OSD_DDCCI.SaveCrosshairIndex(OSD_DDCCI.Crosshair_Index);
        }
        //return OSD HID bitmap flag. A flag to show which HID function support
        public int Support_Flag => sflag;  //1024

        public event GBT_Capability_Event_delegate Capability_Event;
        //Monitor Interface UI update Event
        public event GBT_Capability_Event_delegate UI_Event;
        //Monitor control Event
        public event DDC_EventPrototype DDC_Event;
        //----------------------------------------------------------------------
        //Call back fun of dll, return if support this hid
        //----------------------------------------------------------------------
        public bool IsSupport()
        {
            // Example: GetMonitorAllInfo returning 0 gives false; any nonzero value, negative
            // included, gives true.
            if (monitor_support == 0)
            {
                return false;
            }
            return true;
        }
        //----------------------------------------------------------------------
        public bool SetNewEventForUpdate(GBT_Capability_Event_delegate newEvent)
        {
            // Only the first handler is kept; later calls leave UI_Event unchanged yet still
            // return true, and a handler already attached with += also blocks the assignment.
            if (UI_Event == null)
            {
                UI_Event = newEvent;
            }
            return true;
        }

        //----------------------------------------------------------------------
        //Call back fun of dll, set or Get capability by GBT Command
        //----------------------------------------------------------------------
        public bool Get_SetCapability(string Command, out Device_Capability_Desp retDesc)
        {
            // Only the Set branch changes this to true; a parse failure, a null command or any Get
            // returns false.
            bool retvalue = false;
            retDesc = null;

            // TryPhase turns the command string into a MonitorCmd; on failure or a null result the
            // method returns false with retDesc left null.
            if (!MonitorCmd.TryPhase(Command, out MonitorCmd monitorCmd))
            {
                return retvalue;
            }
            else if(monitorCmd == null)
            {
                return retvalue;
            }


            if(monitorCmd.Cmd == CMD_Order.Set)
            {
                string str = "Command is Set + Item ID = " + monitorCmd.ItemID.ToString() +
                    " Item Value = " + (monitorCmd.ItemValue).ToString() +
                    " Command Action = " + monitorCmd.Action.ToString() + "\n";
                // Reports the parsed Set command to any listener before acting on it.
                GBT_RecivedCommand_Event?.Invoke(str);
                //for new arch , UI will check supported or not, don't need use retdesc to return supported list any more.
                if (monitorCmd.ItemID == (int)OSD_SupportedItems.OSD_Color && monitorCmd.ItemValue == 0)
                {
                    // Only for OSD_Color with value 0 is a descriptor returned, carrying
                    // GetNewPictureMode's result under GDATA; every other Set leaves retDesc null.
                    retDesc = new Device_Capability_Desp()
                    {
                        Device_Desp_Name = "GBT Monitor",
                        Device_ID = (int)Device_ID.OSD,
                        Ext_Desp = new Dictionary<string, string>()
                    };
                    retDesc.Ext_Desp.Add("GDATA", GetNewPictureMode(monitorCmd.ItemID, monitorCmd.ItemValue));
                }

                // The monitor write happens for every parsed Set, the OSD_Color case included,
                // after any descriptor is built.
                OSD_DDCCI.SetMonitorFunc(monitorCmd.ItemID, monitorCmd.ItemValue);
                retvalue = true;
            }
            else if(monitorCmd.Cmd == CMD_Order.Get)
            {

                // Every Get gets a descriptor, even for an ItemID the switch below does not
                // handle; Ext_Desp then stays empty.
                retDesc = new Device_Capability_Desp()
                {
                    Device_Desp_Name = "GBT Monitor",
                    Device_ID = (int)Device_ID.OSD,
                    Ext_Desp = new Dictionary<string, string>()
                };

                string str = "Command is Get + Item ID = " + monitorCmd.ItemID.ToString() +
                    " Item Value = " + (monitorCmd.ItemValue).ToString() + "\n";
                GBT_RecivedCommand_Event?.Invoke(str);

                switch (monitorCmd.ItemID)
                {
                    case (int)OSD_SupportedItems.OSD_All:
                        {
                            //1. Get All Data from resigry                    
                            retDesc.Ext_Desp.Add("GDATA", GetAllData());
                            break;
                        }
                        

                    case (int)OSD_SupportedItems.OSD_GBT_Text_Input:
                        {
                            // Three candidate input-source lists: four inputs, the same without
                            // TYPE C, and a six-input list that adds DP 2 and Mini DP.
                            List<GBT_Item_Name> list1080 = new List<GBT_Item_Name>
                            {
                                new GBT_Item_Name { Name = "HDMI1", Id = (int)SourceMode.HDMI },
                                new GBT_Item_Name { Name = "HDMI2", Id = (int)SourceMode.HDMI2 },
                                new GBT_Item_Name { Name = "DP", Id = (int)SourceMode.DP },
                                new GBT_Item_Name { Name = "TYPE C", Id = (int)SourceMode.TYPE_C }
                            };

                            List<GBT_Item_Name> list1080UnSupDPlug = new List<GBT_Item_Name>
                            {
                                new GBT_Item_Name { Name = "HDMI1", Id = (int)SourceMode.HDMI },
                                new GBT_Item_Name { Name = "HDMI2", Id = (int)SourceMode.HDMI2 },
                                new GBT_Item_Name { Name = "DP", Id = (int)SourceMode.DP }
                            };

                            List<GBT_Item_Name> JG32QD_list = new List<GBT_Item_Name>
                            {
                                new GBT_Item_Name { Name = "HDMI1", Id = (int)SourceMode.HDMI },
                                new GBT_Item_Name { Name = "HDMI2", Id = (int)SourceMode.HDMI2 },
                                new GBT_Item_Name { Name = "DP", Id = (int)SourceMode.DP },
                                new GBT_Item_Name { Name = "DP 2", Id = (int)SourceMode.DP2 },
                                new GBT_Item_Name { Name = "Mini DP", Id = (int)SourceMode.MINIDP },
                                new GBT_Item_Name { Name = "TYPE C", Id = (int)SourceMode.TYPE_C }
                            };

                            List<GBT_Item_Name> use_list = new List<GBT_Item_Name>();
                            // The active monitor decides the list. With AOR_GBT_flag 1, the first
                            // character of Soc_model does: M gives four inputs, G gives three, and
                            // anything else leaves the list empty. Otherwise seven named models
                            // get the three-input list, FO32U2P the six-input one, and any other
                            // model the four-input list. Example: Soc_model CV27F with the flag
                            // not 1 gives HDMI1, HDMI2, DP.
                            if(OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].AOR_GBT_flag == 1)
                            {
                                if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model[0] == 'M')
                                {
                                    use_list = list1080;
                                }
                                else if(OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model[0] == 'G')
                                {
                                    use_list = list1080UnSupDPlug;
                                }
                            }
                            else
                            {
                                if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q" ||
                                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "AD27QD" ||
                                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q-X" ||
                                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CV27F" ||
                                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CVI27Q" ||
                                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI25F" ||
                                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "KD25")
                                {
                                    use_list = list1080UnSupDPlug;
                                }
                                else if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO32U2P")
                                {
                                    use_list = JG32QD_list;
                                }
                                else
                                {
                                    use_list = list1080;
                                }
                            }

                            // The chosen list is serialized into the item's template field, and
                            // the whole item is serialized again as the GDATA value, so the list
                            // is JSON nested as a string inside JSON.
                            MonitorItem item = new MonitorItem
                            {
                                ItemID = (int)OSD_SupportedItems.OSD_GBT_Text_Input,
                                ItemValue = 0,
                                ItemDateOrTemplate = JsonFunc.Serialize(use_list)
                            };


                            retDesc.Ext_Desp.Add("GDATA", JsonFunc.Serialize(item));


                            break; 
                        }

                }


            }

            return retvalue;
        }

        /// <summary>
        /// Switch set whose five flags the constructor sets to 1.
        /// </summary>
        public Event_Switch event_sw;
    }
}
