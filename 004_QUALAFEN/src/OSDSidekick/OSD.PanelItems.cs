/*
 * Builds one JSON snapshot of the current monitor's settings as a list of MonitorItem entries,
 * each pairing a numeric item ID with a value read from the cached per-device table
 * OSD_DDCCI.MonitorDev[...].monitor_ddc or from other device fields. Choice settings also carry
 * ItemDateOrTemplate, a serialized list of option names and ids. The model string Soc_model and
 * the AOR_GBT_flag decide which options appear, which items exist and which are forced to
 * disabled. Option labels come from LangArray, and device-supplied English titles are translated
 * by finding them in Eng and taking the LangArray entry at the same index. The method also has
 * side effects: it sets dash_on_off, refills Picture_X, can write picture mode 0 back to the
 * monitor after a 300 ms sleep, and registers or unregisters hotkeys on OSD_DDCCI.Wnd_Handle.
 */
using GBT_Comm_Fun;
using HTTP_LIB;
using Monitor_Comm_Lib;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace OSDSidekick
{
    public partial class OSD : IGBT_UWP_Capability_interface
    {
        /// <summary>
        /// Takes no arguments and reads all state from OSD_DDCCI. Model checks read Soc_model
        /// through OSD_DDCCI.Monitor_act_Index in some places and through Monitor_Index in others,
        /// while every ItemValue comes from Monitor_Index. Entries are appended in a fixed order,
        /// and the returned string is that ordered list serialized, so consumers see items in the
        /// order the Add calls run below.
        /// </summary>
        string GetAllData()
        {
            // Accumulates every emitted item, and the order of Add calls here is the order of the
            // JSON array returned at the end.
            List<MonitorItem> list = new List<MonitorItem>();
            // Scratch option list reused by most choice items. Each item serializes it at the
            // moment the item is built, so later Clear and Add calls do not alter templates
            // already captured as strings.
            List<GBT_Item_Name> menuparse = new List<GBT_Item_Name>(); 

            // Reassigned to a new MonitorItem before each block fills it, so entries already added
            // to list are not changed by later assignments.
            MonitorItem item;

            // Loop counter shared by every loop in the method; each loop resets it to 0.
            int i;

            // Source menu ids come from SOURCE_TYPE casts, unlike the later fixed input lists,
            // which number their entries by position.
            menuparse.Add(new GBT_Item_Name
            {
                Name = "HDMI1",
                Id = (int)SOURCE_TYPE.HDMI1
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "HDMI2",
                Id = (int)SOURCE_TYPE.HDMI2
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "DP",
                Id = (int)SOURCE_TYPE.DP1
            });

            // Only the first character is tested for 'M', which adds TYPE C. Otherwise, a model
            // starting with 'G' or named in the list below keeps just HDMI1, HDMI2 and DP. For
            // example, "FI27Q" gets three entries, while a name starting with 'M' gets four.
            if( OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model[0] == 'M' )
                menuparse.Add(new GBT_Item_Name
                {
                    Name = "TYPE C",
                    Id = (int)SOURCE_TYPE.USB_C
                });
            else if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model[0] != 'G' &&
                        OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model != "FI27Q" &&
                        OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model != "AD27QD" &&
                        OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model != "FI27Q-P" &&
                        OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model != "FI27Q-X" &&
                        OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model != "CV27F" &&
                        OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model != "CVI27Q" &&
                        OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model != "FI25F" &&
                        OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model != "KD25")
            {
                // FO32U2P gets six entries in the order HDMI1, HDMI2, DP, DP 2, Mini DP, TYPE C.
                // Every other model that passed the exclusion test gets four entries, ending with
                // TYPE C.
                if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO32U2P")
                {
                    menuparse.Add(new GBT_Item_Name
                    {
                        Name = "DP 2",
                        Id = (int)SOURCE_TYPE.DP2
                    });
                    menuparse.Add(new GBT_Item_Name
                    {
                        Name = "Mini DP",
                        Id = (int)SOURCE_TYPE.MINI_DP
                    });
                    menuparse.Add(new GBT_Item_Name
                    {
                        Name = "TYPE C",
                        Id = (int)SOURCE_TYPE.USB_C
                    });
                }
                else
                {
                    menuparse.Add(new GBT_Item_Name
                    {
                        Name = "TYPE C",
                        Id = (int)SOURCE_TYPE.USB_C
                    });
                }
            }                

            // Item 45 reports the reading at monitor_ddc[34] together with the source menu just
            // built.
            item = new MonitorItem();
            item.ItemID = 45;
            item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[34].current;
            item.ItemDateOrTemplate = JsonFunc.Serialize(menuparse);
            // Most items take ItemEnabled from event_sw.init_en. The items set to 0 elsewhere are
            // reported as disabled whatever that switch holds.
            item.ItemEnabled = event_sw.init_en;
            list.Add(item);

            // Item 46 exists only for AD27QD and KD25F. For every other model, no entry with ID 46
            // appears in the output.
            if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "AD27QD" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "KD25F")
            {
                int source_num;
                // Needed because menuparse still holds the source entries from item 45.
                menuparse.Clear();


                menuparse.Add(new GBT_Item_Name
                {
                    Name = "HDMI/DP",
                    Id = (int)AUTO_SELECT_TYPE.HDMI_DP
                });
                menuparse.Add(new GBT_Item_Name
                {
                    Name = "USB Codec",
                    Id = (int)AUTO_SELECT_TYPE.USB_CODEC
                });
                menuparse.Add(new GBT_Item_Name
                {
                    Name = "Auto Detect",
                    Id = (int)AUTO_SELECT_TYPE.AUTO_DETECT
                });


                source_num = 2;
                source_num = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[35].current;
                // Limits the reading to 2, the highest id in the three-entry menu above. For
                // example, a reading of 5 is reported as 2, 1 stays 1, and a negative reading
                // passes through unchanged.
                if (source_num > 2)
                    source_num = 2;

                item = new MonitorItem();
                item.ItemID = 46;
                item.ItemValue = source_num;
                item.ItemDateOrTemplate = JsonFunc.Serialize(menuparse);
                item.ItemEnabled = event_sw.init_en;
                list.Add(item);
            }

            // Both branches build the same three options from LangArray[0..2] and read
            // monitor_ddc[38]. The only difference is that M27Q reports item 49 as disabled.
            if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M27Q")
            {
                menuparse.Clear();
                menuparse.Add(new GBT_Item_Name
                {
                    Name = LangArray[0],
                    Id = 0
                });
                menuparse.Add(new GBT_Item_Name
                {
                    Name = LangArray[1],
                    Id = 1
                });
                menuparse.Add(new GBT_Item_Name
                {
                    Name = LangArray[2],
                    Id = 2
                });

                item = new MonitorItem();
                item.ItemID = 49;
                item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[38].current;
                item.ItemDateOrTemplate = JsonFunc.Serialize(menuparse);
                item.ItemEnabled = 0;
                list.Add(item);
            }
            else
            {
                menuparse.Clear();
                menuparse.Add(new GBT_Item_Name
                {
                    Name = LangArray[0],
                    Id = 0
                });
                menuparse.Add(new GBT_Item_Name
                {
                    Name = LangArray[1],
                    Id = 1
                });
                menuparse.Add(new GBT_Item_Name
                {
                    Name = LangArray[2],
                    Id = 2
                });

                item = new MonitorItem();
                item.ItemID = 49;
                item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[38].current;
                item.ItemDateOrTemplate = JsonFunc.Serialize(menuparse);
                item.ItemEnabled = event_sw.init_en;
                list.Add(item);
            }

            // Item 50's options come from the device's quick_sw list, so their number and ids vary
            // per monitor. If the list is empty, the template is an empty array.
            menuparse.Clear();
            for ( i =0; i < OSD_DDCCI.MonitorDev[Monitor_Index].quick_sw.Count; i++ )
            {
                int alphaid = OSD_DDCCI.MonitorDev[Monitor_Index].quick_sw[i].alpha_id;
                int id = OSD_DDCCI.MonitorDev[Monitor_Index].quick_sw[i].id;      

                // An alpha_id of -1 means the entry's own alpha text is used as the label. Any
                // other value is treated as an index into LangArray. In both cases the option id
                // is the entry's id field, not its position.
                if( alphaid == -1 )
                {
                    menuparse.Add(new GBT_Item_Name
                    {
                        Name = OSD_DDCCI.MonitorDev[Monitor_Index].quick_sw[i].alpha,
                        Id = id
                    });
                }
                else
                {
                    menuparse.Add(new GBT_Item_Name
                    {
                        Name = LangArray[alphaid],
                        Id = id
                    });
                }
            }

            // Item 50 reads monitor_ddc[39] with the quick-switch options as its template.
            item = new MonitorItem();
            item.ItemID = 50;
            item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[39].current;
            item.ItemDateOrTemplate = JsonFunc.Serialize(menuparse);
            item.ItemEnabled = event_sw.init_en;
            list.Add(item);

            // Items 51, 52 and 53 are value-only and carry no template. They read monitor_ddc[40],
            // [41] and [42] in turn.
            item = new MonitorItem();
            item.ItemID = 51;
            item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[40].current;
            item.ItemEnabled = event_sw.init_en;
            list.Add(item);

            item = new MonitorItem();
            item.ItemID = 52;
            item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[41].current;
            item.ItemEnabled = event_sw.init_en;
            list.Add(item);

            item = new MonitorItem();
            item.ItemID = 53;
            item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[42].current;
            item.ItemEnabled = event_sw.init_en;
            list.Add(item);

            // Clears the quick-switch options before the percentage menu for item 47 is built.
            menuparse.Clear();

            // These six models label id 0 as "10%" and all others label it "0%". Ids 0 to 4 are
            // the same for every model; only the first label changes.
            if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CO49DQ" ||
                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "MO34WQC" ||
                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "MO34WQC2" ||
                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO32U2" ||
                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO32U2P" ||
                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO27Q3")
            {
                menuparse.Add(new GBT_Item_Name
                {
                    Name = "10%",
                    Id = 0
                });
            }                
            else
            {
                menuparse.Add(new GBT_Item_Name
                {
                    Name = "0%",
                    Id = 0
                });
            }                
            menuparse.Add(new GBT_Item_Name
            {
                Name = "20%",
                Id = 1
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "40%",
                Id = 2
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "60%",
                Id = 3
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "80%",
                Id = 4
            });

            // Item 47 reads monitor_ddc[36] with the five percentage steps.
            item = new MonitorItem();
            item.ItemID = 47;
            item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[36].current;
            item.ItemDateOrTemplate = JsonFunc.Serialize(menuparse);
            item.ItemEnabled = event_sw.init_en;
            list.Add(item);

            // Item 48 offers six time choices, ids 0 to 5, and reads monitor_ddc[37].
            menuparse.Clear();
            menuparse.Add(new GBT_Item_Name
            {
                Name = "5 Sec.",
                Id = 0
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "10 Sec.",
                Id = 1
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "15 Sec.",
                Id = 2
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "20 Sec.",
                Id = 3
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "25 Sec.",
                Id = 4
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "30 Sec.",
                Id = 5
            });

            item = new MonitorItem();
            item.ItemID = 48;
            item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[37].current;
            item.ItemDateOrTemplate = JsonFunc.Serialize(menuparse);
            item.ItemEnabled = event_sw.init_en;
            list.Add(item);

            // menuparse is not cleared after item 48, so every branch of item 14 serializes the
            // six time entries as its template. The branches differ only in ItemEnabled: 0 for the
            // seven models listed here and for the nine GS models below, and event_sw.init_en for
            // the rest. The value is monitor_ddc[15] in all cases.
            if ( OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27F 2" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27F 2_1" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G24F 2" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G24F 2_1" || 
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27Q" ||
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27F" ||
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "M27F")
            {
                item = new MonitorItem();
                item.ItemID = 14;
                item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[15].current;
                item.ItemDateOrTemplate = JsonFunc.Serialize(menuparse);
                item.ItemEnabled = 0;
                list.Add(item);
            }
            else if ( OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27F" || 
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q" || 
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QA" ||
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q X" ||
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27FC" ||
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QC" ||
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32Q" ||
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32QC" ||
                        OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS34WQC")
            {
                item = new MonitorItem();
                item.ItemID = 14;
                item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[15].current;
                item.ItemDateOrTemplate = JsonFunc.Serialize(menuparse);
                item.ItemEnabled = 0;
                list.Add(item);
            }
            else
            {
                // Models in neither list report item 14 with the shared enable switch.
                item = new MonitorItem();
                item.ItemID = 14;
                item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[15].current;
                item.ItemDateOrTemplate = JsonFunc.Serialize(menuparse);
                item.ItemEnabled = event_sw.init_en;
                list.Add(item);
            }

            // Empties the time list before menuparse is pointed at one of the fixed input lists
            // below.
            menuparse.Clear();

            // Four inputs with positional ids 0 to 3, used for 'M' models when the flag is 1 and
            // as the fallback when it is not.
            List<GBT_Item_Name> AORmenuparse = new List<GBT_Item_Name>()
                {
                    new GBT_Item_Name
                    {
                        Name = "HDMI1",
                        Id = 0
                    },new GBT_Item_Name
                    {
                        Name = "HDMI2",
                        Id = 1
                    },new GBT_Item_Name
                    {
                        Name = "DP",
                        Id = 2
                    },new GBT_Item_Name
                    {
                        Name = "TYPE C",
                        Id = 3
                    },
                };

            // Three inputs, ids 0 to 2, with no TYPE C entry.
            List<GBT_Item_Name> GBTmenuparse = new List<GBT_Item_Name>()
                {
                    new GBT_Item_Name
                    {
                        Name = "HDMI1",
                        Id = 0
                    },new GBT_Item_Name
                    {
                        Name = "HDMI2",
                        Id = 1
                    },new GBT_Item_Name
                    {
                        Name = "DP",
                        Id = 2
                    }
                };

            // Five inputs used only for FO32U2P. Id 3 is absent, so DP 2 is 4 and Mini DP is 5,
            // while the first three ids match the other lists.
            List<GBT_Item_Name> GBTU2Pmenuparse = new List<GBT_Item_Name>()
                {
                    new GBT_Item_Name
                    {
                        Name = "HDMI1",
                        Id = 0
                    },new GBT_Item_Name
                    {
                        Name = "HDMI2",
                        Id = 1
                    },new GBT_Item_Name
                    {
                        Name = "DP",
                        Id = 2
                    },new GBT_Item_Name
                    {
                        Name = "DP 2",
                        Id = 4
                    },new GBT_Item_Name
                    {
                        Name = "Mini DP",
                        Id = 5
                    }
                };

            // Starts empty and stays empty unless one of the branches below replaces it.
            List<GBT_Item_Name> input_list = new List<GBT_Item_Name>();

            // With the flag set, a model starting with 'M' gets four inputs including TYPE C. A
            // model starting with 'G' gets three. Any other first letter leaves input_list empty, so
            // item 15 carries an empty JSON array.
            if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].AOR_GBT_flag == 1)
            {
                if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model[0] == 'M')
                    input_list = AORmenuparse;
                else if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model[0] == 'G')
                    input_list = GBTmenuparse;
            }
            else
            {
                // When the flag is not 1, the seven listed models get the three-input list,
                // FO32U2P gets five, and every other model, including FI27Q-P, which is not in
                // this list, gets the four-input list.
                if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "AD27QD" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q-X" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CV27F" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CVI27Q" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI25F" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "KD25")
                    input_list = GBTmenuparse;
                else if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO32U2P")
                    input_list = GBTU2Pmenuparse;
                else
                    input_list = AORmenuparse;
            }

            // From here, menuparse refers to the same object as the chosen input list. Later Clear
            // calls empty that list as well, but none of the three lists is read again after item
            // 15.
            menuparse = input_list;




            // Item 15 reads monitor_ddc[16]. It is disabled for these five models and follows
            // event_sw.init_en for all others.
            if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27F 2" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G27F 2_1" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G24F 2" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "G24F 2_1" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "M27F")
            {
                item = new MonitorItem
                {
                    ItemID = 15,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[16].current,
                    ItemDateOrTemplate = JsonFunc.Serialize(menuparse),
                    ItemEnabled = 0
                };
                list.Add(item);
            }
            else
            {
                item = new MonitorItem
                {
                    ItemID = 15,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[16].current,
                    ItemDateOrTemplate = JsonFunc.Serialize(menuparse),
                    ItemEnabled = event_sw.init_en
                };
                list.Add(item);
            }

            // With the flag at 0, item 133 is enabled only for the eleven models listed, and items
            // 134 and 135 are emitted only for them. Any other flag value produces just a disabled
            // item 133.
            if (OSD_DDCCI.MonitorDev[Monitor_Index].AOR_GBT_flag == 0)
            { 

                if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "AD27QD" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q-P" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q-X" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CV27F" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CVI27Q" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI25F" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "KD25" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI32Q" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI32Q X" ||
                   OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI32U")
                {
                    // The ANC values come from dedicated device fields rather than from the
                    // monitor_ddc table.
                    item = new MonitorItem
                    {
                        ItemID = 133,
                        ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].ANC_ON_OFF,
                        ItemEnabled = event_sw.init_en
                    };
                    list.Add(item);
                }
                else
                {
                    // Models outside the list still get item 133 so that the entry is present, but
                    // it is reported as disabled.
                    item = new MonitorItem
                    {
                        ItemID = 133,
                        ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].ANC_ON_OFF,
                        ItemEnabled = 0
                    };
                    list.Add(item);
                        
                }

                if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q" ||
                       OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "AD27QD" ||
                       OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q-P" ||
                       OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q-X" ||
                       OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CV27F" ||
                       OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CVI27Q" ||
                       OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI25F" ||
                       OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "KD25" ||
                       OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI32Q" ||
                       OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI32Q X" ||
                       OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI32U")
                {
                    // Item 134 offers five levels labelled from LangArray[19] to LangArray[23],
                    // ids 0 to 4, and its value is ANC_NC_LEVEL.
                    menuparse.Clear();
                    menuparse.Add(new GBT_Item_Name
                    {
                        Name = LangArray[19],
                        Id = 0
                    });
                    menuparse.Add(new GBT_Item_Name
                    {
                        Name = LangArray[20],
                        Id = 1
                    });
                    menuparse.Add(new GBT_Item_Name
                    {
                        Name = LangArray[21],
                        Id = 2
                    });
                    menuparse.Add(new GBT_Item_Name
                    {
                        Name = LangArray[22],
                        Id = 3
                    });
                    menuparse.Add(new GBT_Item_Name
                    {
                        Name = LangArray[23],
                        Id = 4
                    });

                    item = new MonitorItem
                    {
                        ItemID = 134,
                        ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].ANC_NC_LEVEL,
                        ItemDateOrTemplate = JsonFunc.Serialize(menuparse),
                        ItemEnabled = event_sw.init_en
                    };
                    list.Add(item);
                }

                if (OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q" ||
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "AD27QD" ||
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q-P" ||
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI27Q-X" ||
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CV27F" ||
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "CVI27Q" ||
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI25F" ||
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "KD25" ||
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI32Q" ||
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI32Q X" ||
                     OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FI32U")
                {
                    // Item 135 is value-only and reports ANC_MIC_Position.
                    item = new MonitorItem
                    {
                        ItemID = 135,
                        ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].ANC_MIC_Position,
                        ItemEnabled = event_sw.init_en
                    };
                    list.Add(item);
                }
            }
            else
            {
                // With a nonzero flag, item 133 keeps its value but is reported as disabled, and
                // items 134 and 135 are left out.
                item = new MonitorItem
                {
                    ItemID = 133,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].ANC_ON_OFF,
                    ItemEnabled = 0
                };
                list.Add(item);
            }


            // Item 94 carries the model name in ItemName, cut at the first underscore. For
            // example, "G27F 2_1" becomes "G27F 2", and a name without an underscore, such as
            // "M27Q", is kept whole.
            string tempDevName = OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model;
            int index = tempDevName.IndexOf("_");
            if (index != -1)
            {
                tempDevName = tempDevName.Substring(0, index);
            }
            item = new MonitorItem
            {
                ItemID = 94,
                ItemName = tempDevName,
                ItemEnabled = event_sw.init_en
            };
            list.Add(item);

            /* KVM */
            if (OSD_DDCCI.MonitorDev[Monitor_Index].KVM_Support_Flag == 1)
            {
                // Item 176 is added only when KVM_Support_Flag is exactly 1, so its value, the
                // flag itself, is 1 whenever it appears.
                item = new MonitorItem
                {
                    ItemID = 176,
                    ItemEnabled = event_sw.init_en,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].KVM_Support_Flag
                };
                list.Add(item);
            }

            // Item 105 is always emitted. Its enabled state comes from KVM_Enable_Flag instead of
            // the shared switch, and its value is KVM_BC.
            item = new MonitorItem
            {
                ItemID = 105,
                ItemEnabled = OSD_DDCCI.MonitorDev[Monitor_Index].KVM_Enable_Flag,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].KVM_BC
            };
            list.Add(item);

            // Item 107 offers four inputs, "HDMI 1" through "TYPE C" with ids 0 to 3, and reports
            // KVMB_Input.
            menuparse.Clear();
            menuparse.Add(new GBT_Item_Name
            {
                Name = "HDMI 1",
                Id = 0
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "HDMI 2",
                Id = 1
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "DP",
                Id = 2
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "TYPE C",
                Id = 3
            });

            item = new MonitorItem
            {
                ItemID = 107,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].KVMB_Input,
                ItemDateOrTemplate = JsonFunc.Serialize(menuparse)
            };
            list.Add(item);

            // The same four inputs are rebuilt for item 108, which reports KVMC_Input.
            menuparse.Clear();
            menuparse.Add(new GBT_Item_Name
            {
                Name = "HDMI 1",
                Id = 0
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "HDMI 2",
                Id = 1
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "DP",
                Id = 2
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "TYPE C",
                Id = 3
            });

            item = new MonitorItem
            {
                ItemID = 108,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].KVMC_Input,
                ItemDateOrTemplate = JsonFunc.Serialize(menuparse)
            };
            list.Add(item);



            // dash_on_off becomes 1 only when monitor_ddc[22] is exactly 1. Any other reading,
            // such as 2, sets it to 0, while item 24 still reports the raw reading.
            if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[22].current == 1)
            {
                dash_on_off = 1;
            }
            else
            {
                dash_on_off = 0;
            }

            item = new MonitorItem
            {
                ItemID = 24,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[22].current
            };
            list.Add(item);

            // Item 25 has two options, LangArray[74] and LangArray[75], and reads monitor_ddc[23].
            menuparse.Clear();
            menuparse.Add(new GBT_Item_Name
            {
                Name = LangArray[74],
                Id = 0
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = LangArray[75],
                Id = 1
            });

            item = new MonitorItem
            {
                ItemID = 25,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[23].current,
                ItemDateOrTemplate = JsonFunc.Serialize(menuparse)
            };
            list.Add(item);

            // Items 64 to 72 are value-only and read consecutive table slots: the table index is
            // the item ID minus 18. For example, item 64 reads monitor_ddc[46] and item 68 reads
            // monitor_ddc[50].
            item = new MonitorItem
            {
                ItemID = 64,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[46].current
            };
            list.Add(item);

            item = new MonitorItem
            {
                ItemID = 65,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[47].current
            };
            list.Add(item);

            item = new MonitorItem
            {
                ItemID = 66,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[48].current
            };
            list.Add(item);

            item = new MonitorItem
            {
                ItemID = 67,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[49].current
            };
            list.Add(item);

            item = new MonitorItem
            {
                ItemID = 68,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[50].current
            };
            list.Add(item);

            item = new MonitorItem
            {
                ItemID = 69,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[51].current
            };
            list.Add(item);

            item = new MonitorItem
            {
                ItemID = 70,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[52].current
            };
            list.Add(item);

            item = new MonitorItem
            {
                ItemID = 71,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[53].current
            };
            list.Add(item);

            item = new MonitorItem
            {
                ItemID = 72,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[54].current
            };
            list.Add(item);

            // For these seven models, item 10 is reported as disabled. Every other model follows
            // event_sw.init_en. The value is monitor_ddc[11] in both cases.
            if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO42U" || 
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CO49DQ" ||
                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "MO34WQC" ||
                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "MO34WQC2" ||
                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO32U2" ||
                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO32U2P" ||
                OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO27Q3"
            )
            {
                item = new MonitorItem
                {
                    ItemEnabled = 0,
                    ItemID = 10,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[11].current
                };
                list.Add(item);
            }
            else
            {
                item = new MonitorItem
                {
                    ItemEnabled = event_sw.init_en,
                    ItemID = 10,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[11].current
                };
                list.Add(item);
            }

            // Item 34 reads monitor_ddc[24].
            item = new MonitorItem
            {
                ItemID = 34,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[24].current
            };
            list.Add(item);

            // Item 40 reads monitor_ddc[29] and is disabled for the nine GS models.
            if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27F" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QA" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q X" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27FC" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QC" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32Q" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32QC" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS34WQC")
            {
                item = new MonitorItem
                {
                    ItemID = 40,
                    ItemEnabled = 0,          
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[29].current
                };
                list.Add(item);
            }
            else
            {
                item = new MonitorItem
                {
                    ItemID = 40,
                    ItemEnabled = event_sw.init_en,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[29].current
                };
                list.Add(item);
            }

            // Item 35 reads monitor_ddc[25].
            item = new MonitorItem
            {
                ItemID = 35,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[25].current
            };
            list.Add(item);

            // Item 43 offers six options from LangArray[68] to LangArray[73], ids 0 to 5.
            menuparse.Clear();
            menuparse.Add(new GBT_Item_Name
            {
                Name = LangArray[68],
                Id = 0
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = LangArray[69],
                Id = 1
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = LangArray[70],
                Id = 2
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = LangArray[71],
                Id = 3
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = LangArray[72],
                Id = 4
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = LangArray[73],
                Id = 5
            });

            // Converts the packed monitor_ddc[32] reading into one option id for item 43.
            int FreeSyncOnOff = 0;
            // Keeps only bits 0 to 3, giving 0 to 15. Bits 4 to 7 play no part in the result.
            byte SYSVFreqValue = (byte)(OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[32].current & 0x0F);

            // Tests bits 8 to 15 of the reading. When they are all zero, the reading is used
            // unchanged; for example, 0x0002 gives id 2.
            if ((byte)(((OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[32].current) & 0xFF00) >> 8) == 0)
            {
                FreeSyncOnOff = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[32].current;
            }
            else
            {
                // When bits 8 to 15 are nonzero, the low nibble is shifted up by 3. For example,
                // 0x0102 has a low nibble of 2, so the id becomes 5.
                FreeSyncOnOff = SYSVFreqValue + 3;
            }

            item = new MonitorItem
            {
                ItemID = 43,
                ItemValue = FreeSyncOnOff,
                ItemEnabled = event_sw.init_en,
                ItemDateOrTemplate = JsonFunc.Serialize(menuparse)
            };
            list.Add(item);

            // Item 38 reads monitor_ddc[26].
            item = new MonitorItem
            {
                ItemID = 38,
                ItemEnabled = event_sw.init_en,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[26].current
            };
            list.Add(item);

            // The list is passed by reference, so anything this call adds is placed after item 38
            // and before item 44.
            Get_6_Axi(ref list);

            menuparse.Clear();

            // Starts as the reading at monitor_ddc[55]. Only the branches that reset the monitor
            // change it, and they set it to 0.
            int cur_picture_mode = -1;
            cur_picture_mode = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[55].current;

            // Picture modes use HotKeyItem so that each mode can carry Combo1Select and
            // Combo2Select. Id 0 is LangArray[24] for every model, and combo fields are -1 unless
            // set otherwise below.
            List<HotKeyItem> Picture_menuparse = new List<HotKeyItem>();
            Picture_menuparse.Add(new HotKeyItem
            {
                Name = LangArray[24],
                Id = 0,
                Combo1Select = -1,
                Combo2Select = -1
            });



            // The nine GS models get seven modes, ids 0 to 6, with the literal "Gaming" at id 1.
            if ( OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27F" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QA" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q X" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27FC" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QC" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32Q" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32QC" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS34WQC")
            {
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = "Gaming",
                    Id = 1,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[27],
                    Id = 2,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[28],
                    Id = 3,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[29],
                    Id = 4,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[83],
                    Id = 5,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[82],
                    Id = 6,
                    Combo1Select = -1,
                    Combo2Select = -1
                });

                // A reading above 6 lies past the last id in this list. The code waits 300 ms,
                // writes mode 0 through SetMonitorFunc with PICTURE_MODE_LIST, and reports 0. For
                // example, a reading of 8 is sent back and reported as 0.
                if(OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[55].current > 6)
                {
                    Thread.Sleep(300);
                    OSD_DDCCI.SetMonitorFunc((int)GUID_Item_Def.PICTURE_MODE_LIST, 0);
                    cur_picture_mode = 0;
                }
            }
            else if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q X")
            {
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = "Gaming",
                    Id = 1,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[27],
                    Id = 2,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[28],
                    Id = 3,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[29],
                    Id = 4,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[83],
                    Id = 5,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[82],
                    Id = 6,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
            }
            else if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO42U" || 
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CO49DQ" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "MO34WQC" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "MO34WQC2" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO32U2" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO32U2P" ||
                    OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO27Q3")
            {
                // These seven models get ten modes, ids 0 to 9. Id 7 has Combo1Select 1 and id 8
                // has Combo1Select 0. This branch has no reset, so any reading is reported
                // unchanged.
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[25],
                    Id = 1,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[79],
                    Id = 2,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[80],
                    Id = 3,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[81],
                    Id = 4,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[27],
                    Id = 5,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[28],
                    Id = 6,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[29],
                    Id = 7,
                    Combo1Select = 1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[88],
                    Id = 8,
                    Combo1Select = 0,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[82],
                    Id = 9,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
            }
            else if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO48U")
            {
                // FO48U gets ten modes with the literal labels "Arcade" at id 1 and "Vivid" at id
                // 7. Combo1Select is 1 on id 6 and 0 on id 7. This branch also has no reset.
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = "Arcade",
                    Id = 1,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[25],
                    Id = 2,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[26],
                    Id = 3,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[27],
                    Id = 4,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[28],
                    Id = 5,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[29],
                    Id = 6,
                    Combo1Select = 1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = "Vivid",
                    Id = 7,
                    Combo1Select = 0,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[31],
                    Id = 8,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[32],
                    Id = 9,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
            }
            else if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FI25F")
            {
                // FI25F gets the same ten-entry layout as the flag-0 fallback below, but with a
                // "Seltevia" placeholder at id 1.
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = "Seltevia",                    //FI25F don't have Seltevia, but add this item for Enable/Disable Hotkey is convenient
                    Id = 1,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[25],
                    Id = 2,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[26],
                    Id = 3,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[27],
                    Id = 4,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[28],
                    Id = 5,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[29],
                    Id = 6,
                    Combo1Select = 1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[30],
                    Id = 7,
                    Combo1Select = 0,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[31],
                    Id = 8,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[32],
                    Id = 9,
                    Combo1Select = -1,
                    Combo2Select = -1
                });

                // Ids run from 0 to 9 here, so only readings of 10 or more trigger the reset to
                // mode 0.
                if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[55].current > 9)
                {
                    Thread.Sleep(300);
                    OSD_DDCCI.SetMonitorFunc((int)GUID_Item_Def.PICTURE_MODE_LIST, 0);
                    cur_picture_mode = 0;
                }
            }
            else if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FI27Q-X")
            {
                // FI27Q-X uses the same ten modes and the same reset threshold as FI25F.
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = "Seltevia",
                    Id = 1,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[25],
                    Id = 2,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[26],
                    Id = 3,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[27],
                    Id = 4,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[28],
                    Id = 5,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[29],
                    Id = 6,
                    Combo1Select = 1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[30],
                    Id = 7,
                    Combo1Select = 0,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[31],
                    Id = 8,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[32],
                    Id = 9,
                    Combo1Select = -1,
                    Combo2Select = -1
                });

                if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[55].current > 9)
                {
                    Thread.Sleep(300);
                    OSD_DDCCI.SetMonitorFunc((int)GUID_Item_Def.PICTURE_MODE_LIST, 0);
                    cur_picture_mode = 0;
                }
            }
            else if (OSD_DDCCI.MonitorDev[Monitor_Index].AOR_GBT_flag == 0)
            {
                // With the flag at 0, any remaining model gets ten modes with "Arcade" at id 1.
                // Ids 2 to 9 repeat the FI25F labels and combo settings.
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = "Arcade",
                    Id = 1,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[25],
                    Id = 2,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[26],
                    Id = 3,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[27],
                    Id = 4,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[28],
                    Id = 5,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[29],
                    Id = 6,
                    Combo1Select = 1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[30],
                    Id = 7,
                    Combo1Select = 0,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[31],
                    Id = 8,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[32],
                    Id = 9,
                    Combo1Select = -1,
                    Combo2Select = -1
                });

                if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[55].current > 9)
                {
                    Thread.Sleep(300);
                    OSD_DDCCI.SetMonitorFunc((int)GUID_Item_Def.PICTURE_MODE_LIST, 0);
                    cur_picture_mode = 0;
                }
            }
            else
            {
                // Every other model gets nine modes, ids 0 to 8: LangArray[25] to LangArray[32]
                // shifted down by one position, with the combo values on ids 5 and 6.
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[25],
                    Id = 1,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[26],
                    Id = 2,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[27],
                    Id = 3,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[28],
                    Id = 4,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[29],
                    Id = 5,
                    Combo1Select = 1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[30],
                    Id = 6,
                    Combo1Select = 0,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[31],
                    Id = 7,
                    Combo1Select = -1,
                    Combo2Select = -1
                });
                Picture_menuparse.Add(new HotKeyItem
                {
                    Name = LangArray[32],
                    Id = 8,
                    Combo1Select = -1,
                    Combo2Select = -1
                });

                // Uses >= 9 because the last id in this list is 8. A reading of 9 therefore resets
                // the monitor to mode 0, while 8 is kept.
                if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[55].current >= 9)
                {
                    Thread.Sleep(300);
                    OSD_DDCCI.SetMonitorFunc((int)GUID_Item_Def.PICTURE_MODE_LIST, 0);
                    cur_picture_mode = 0;
                }

            }

            // Picture_X is a field read outside this method. It is refilled with new HotKeyItem
            // copies of the four fields, so its entries are separate objects from those serialized
            // for item 44.
            Picture_X.Clear();
            for (i = 0; i < Picture_menuparse.Count; i++)
            {
                HotKeyItem HotKeyItemVar = new HotKeyItem();
                HotKeyItemVar.Name = Picture_menuparse[i].Name;
                HotKeyItemVar.Combo1Select = Picture_menuparse[i].Combo1Select;
                HotKeyItemVar.Combo2Select = Picture_menuparse[i].Combo2Select;
                HotKeyItemVar.Id = Picture_menuparse[i].Id;
                Picture_X.Add(HotKeyItemVar);
            }

            // Item 44 reports the picture mode after any reset, with the model-specific mode list
            // as its template.
            item = new MonitorItem
            {
                ItemID = 44,
                ItemEnabled = event_sw.init_en,
                ItemValue = cur_picture_mode,
                ItemDateOrTemplate = JsonFunc.Serialize(Picture_menuparse)
            };
            list.Add(item);

            // Passes item ID 44 and the reported mode, which is 0 if a reset happened above.
            Change_Event_Switch(44, cur_picture_mode);

            // Receives the list by reference. Anything it adds sits between item 44 and item 132.
            A0_6E(ref list);

            /*******Landscape/Portrait Switch *******/
            menuparse.Clear();
            // Item 132 offers two orientations, Landscape as id 0 and Portrait as id 1.
            menuparse.Add(new GBT_Item_Name
            {
                Name = "Landscape",
                Id = 0
            });
            menuparse.Add(new GBT_Item_Name
            {
                Name = "Portrait",
                Id = 1
            });

            // Only M28U reads its orientation from monitor_ddc[74]. Every other model gets the
            // same two-option template but a fixed value of 99.
            if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M28U")
            {
                item = new MonitorItem();
                item.ItemID = 132;
                item.ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[74].current;
                item.ItemDateOrTemplate = JsonFunc.Serialize(menuparse);
                item.ItemEnabled = event_sw.init_en;
                list.Add(item);
            }
            else
            {
                item = new MonitorItem();
                item.ItemID = 132;
                item.ItemValue = 99;
                item.ItemDateOrTemplate = JsonFunc.Serialize(menuparse);
                item.ItemEnabled = event_sw.init_en;
                list.Add(item);
            }
            /*******Landscape/Portrait Switch *******/



            menuparse.Clear();
            int k;
            // Records whether the current hotkey title matched any entry in Eng during the inner
            // loop.
            int matched = 0;


            // Item 144 lists every device hotkey, with option ids set to the hotkey's position i.
            // The inner loop does not break, so a title equal to two Eng entries adds two options
            // with the same id. A title with no match keeps its raw text.
            for (i = 0; i < OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey.Count; i++)
            {

                matched = 0;
                for (k = 0; k < Eng.Length; k++)
                {

                    if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].title == Eng[k])
                    {

                        menuparse.Add(new GBT_Item_Name
                        {
                            Name = LangArray[k],
                            Id = i

                        });
                        matched = 1;
                       
                    }
                }

                if (matched == 0)
                {
                    menuparse.Add(new GBT_Item_Name
                    {
                        Name = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].title,
                        Id = i
                    });
                }
            }

            // Each hotkey whose selected value is exactly 0 has its registration id removed from
            // Wnd_Handle.
            for (i = 0; i < OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey.Count; i++)
            {
                if(OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].selected == 0)
                {
                    OSD_DDCCI.UnregisterHotKey(OSD_DDCCI.Wnd_Handle, OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].reg);

                }
            }

            // Item 144 has a value of 0; only its template of all hotkeys carries information.
            item = new MonitorItem
            {
                ItemID = 144,
                ItemValue = 0,
                ItemDateOrTemplate = JsonFunc.Serialize(menuparse),
                ItemEnabled = event_sw.init_en
            };
            list.Add(item);

            // HotKeyGroup collects only the selected hotkeys, for items 145 and 55.
            List<HotKeyItem> HotKeyGroup = new List<HotKeyItem>();
            // Starts as the raw title and is replaced by the first matching translation in Eng, if
            // there is one.
            string TextTemp = "";
            for (i = 0; i < OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey.Count; i++)
            {
               
                // Only a selected value of exactly 1 registers a hotkey. A value other than 0 or 1
                // causes neither registration nor unregistration.
                if(OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].selected == 1)
                {
                    TextTemp = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].title;

                    for (k = 0; k < Eng.Length; k++)
                    {
                        if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].title == Eng[k])
                        {
                            TextTemp = LangArray[k];
                            break;
                        }
                    }

                    // Unlike item 144, this uses the hotkey's own id field rather than its
                    // position. The two combo selections come from ctrl_combo_id and
                    // vk_key_combo_id.
                    HotKeyGroup.Add(new HotKeyItem
                    {
                        Id = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].id,
                        Name = TextTemp,
                        Combo1Select = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].ctrl_combo_id,
                        Combo2Select = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].vk_key_combo_id
                    });

                    // Registers the hotkey's reg id on Wnd_Handle with its ctrl modifiers and
                    // vk_key, both cast to uint. This runs for each selected hotkey every time the
                    // method is called.
                    OSD_DDCCI.RegisterHotKey(OSD_DDCCI.Wnd_Handle, OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].reg,
                        (uint)OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].ctrl,
                        (uint)OSD_DDCCI.MonitorDev[Monitor_Index].monitor_hotkey[i].vk_key);
                }
            }

            item = new MonitorItem
            {
                ItemID = 145,
                ItemValue = 0,
                ItemDateOrTemplate = JsonFunc.Serialize(HotKeyGroup),
                ItemEnabled = event_sw.init_en
            };
            list.Add(item);



            // Item 147 lists the modifier choices held in OSD_DDCCI.CTRL_ALL, shared across
            // devices, with each entry's alpha as the label and its id as the option id.
            List<GBT_Item_Name> CON_TCRL_MENU_PARSE = new List<GBT_Item_Name>();

            for (i = 0; i < OSD_DDCCI.CTRL_ALL.Count; i++)
            {
                CON_TCRL_MENU_PARSE.Add(new GBT_Item_Name
                {
                    Name = OSD_DDCCI.CTRL_ALL[i].alpha,
                    Id = OSD_DDCCI.CTRL_ALL[i].id
                });
            }

            item = new MonitorItem
            {
                ItemID = 147,
                ItemValue = 0,
                ItemDateOrTemplate = JsonFunc.Serialize(CON_TCRL_MENU_PARSE),
                ItemEnabled = event_sw.init_en
            };
            list.Add(item);


            // Item 148 does the same for the key choices held in OSD_DDCCI.VK_ALL.
            List<GBT_Item_Name> VK_TCRL_MENU_PARSE = new List<GBT_Item_Name>();

            for (i = 0; i < OSD_DDCCI.VK_ALL.Count; i++)
            {
                VK_TCRL_MENU_PARSE.Add(new GBT_Item_Name
                {
                    Name = OSD_DDCCI.VK_ALL[i].alpha,
                    Id = OSD_DDCCI.VK_ALL[i].id
                });
            }

            item = new MonitorItem
            {
                ItemID = 148,
                ItemValue = 0,
                ItemDateOrTemplate = JsonFunc.Serialize(VK_TCRL_MENU_PARSE),
                ItemEnabled = event_sw.init_en
            };
            list.Add(item);



            // Item 55 reads monitor_ddc[44] and reuses the selected-hotkey group from item 145 as
            // its template.
            item = new MonitorItem
            {
                ItemID = 55,
                ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[44].current,
                ItemDateOrTemplate = JsonFunc.Serialize(HotKeyGroup),
                ItemEnabled = event_sw.init_en  //Just for UI Sync
            };
            list.Add(item);


            // Returns all collected items as one JSON array, in the order they were added above.
            return JsonFunc.Serialize(list);
        }
    }
}
