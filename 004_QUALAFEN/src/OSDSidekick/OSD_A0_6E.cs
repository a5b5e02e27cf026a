/*
 * Builds the settings entries for one monitor and appends them to a list the caller supplies. Each
 * block reads a stored current value from the monitor_ddc array of
 * OSD_DDCCI.MonitorDev[Monitor_Index]. Some blocks then check or clamp that value. The value is
 * wrapped in a MonitorItem with an ItemID, an enable flag taken from event_sw or forced to 0, and
 * usually a JSON array of Name/Id choices made by JsonFunc.Serialize. Choices, ranges and flags
 * are picked by exact, case-sensitive comparisons on the device's Soc_model. The switch near the
 * end may set event_sw.sRGB_FreeSync before the entry that reads it, and Get_6_Axi gets the same
 * list last, so block order fixes entry order.
 */
namespace OSDSidekick
{
    using GBT_Comm_Fun;
    using Monitor_Comm_Lib;
    using System.Collections.Generic;

    public partial class OSD : IGBT_UWP_Capability_interface
    {
        /// <summary>
        /// Appends to allItem without clearing it, so any entries already in the list stay ahead of
        /// the new ones; the list is never reassigned here and is passed on by reference to
        /// Get_6_Axi at the end. ItemIDs are appended in this order: 160, 161, 162, 2, 8, 10, 11,
        /// 13, 7, 9, 3, 12, 20, 21, 110. MonitorDev[Monitor_Index] must exist, and its monitor_ddc
        /// entries must exist for every index read below.
        /// </summary>
        public void A0_6E(ref List<MonitorItem> allItem)
        {
            {
                // Two Name/Id pairs, labelled Low and High with Ids 0 and 100, make up the choice
                // list for ItemID 160.
                List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
                tList.Clear();
                tList.Add(new GBT_Item_Name { Name = "Low", Id = 0 });
                tList.Add(new GBT_Item_Name { Name = "High", Id = 100 });
                // The serialized string is stored on the item and the list is not kept, so each
                // block builds its own fresh list.
                var jsonContent = JsonFunc.Serialize(tList);

                // ItemID 160 passes monitor_ddc[0] through with no range check, and
                // event_sw.Standard_Brightness decides whether it is enabled.
                MonitorItem item = new MonitorItem
                {
                    ItemID = 160,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[0].current,
                    ItemDateOrTemplate = jsonContent,
                    ItemEnabled = event_sw.Standard_Brightness
                };
                // Added before any model test, so every device gets ItemID 160 first among the
                // entries from this method.
                allItem.Add(item);

            }
            {
                // Uses the same 0 to 100 pair as ItemID 160; only the enable flag below depends on
                // the model.
                List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
                tList.Clear();
                tList.Add(new GBT_Item_Name { Name = "Low", Id = 0 });
                tList.Add(new GBT_Item_Name { Name = "High", Id = 100 });
                var jsonContent = JsonFunc.Serialize(tList);
                MonitorItem item;
                // Only the single model string tested here takes its enable flag from
                // event_sw.Standard_Contrast. Every other model, including one with a null
                // Soc_model, uses event_sw.sRGB_Not. Both branches read monitor_ddc[1] and attach
                // the same JSON.
                if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FI27Q-X")
                {
                    item = new MonitorItem
                    {
                        ItemID = 161,
                        ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[1].current,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = event_sw.Standard_Contrast
                    };
                }
                else
                {
                    item = new MonitorItem
                    {
                        ItemID = 161,
                        ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[1].current,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = event_sw.sRGB_Not
                    };
                }
                allItem.Add(item);
            }
            {
                // A narrower range: High has Id 10 here, against 100 for the two entries above.
                List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
                tList.Clear();
                tList.Add(new GBT_Item_Name { Name = "Low", Id = 0 });
                tList.Add(new GBT_Item_Name { Name = "High", Id = 10 });
                var jsonContent = JsonFunc.Serialize(tList);
                // ItemID 162 reads monitor_ddc[2] and passes it on unchanged, even when it lies
                // outside 0 to 10.
                MonitorItem item = new MonitorItem
                {
                    ItemID = 162,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[2].current,
                    ItemDateOrTemplate = jsonContent,
                    ItemEnabled = event_sw.sRGB_Not
                };
                allItem.Add(item);
            }
            {
                List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
                tList.Clear();
                // One model gets an upper Id of 3 and every other model gets 20. Only the JSON
                // changes; the value from monitor_ddc[3] is clamped to neither range.
                if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CV27Q")
                {
                    tList.Add(new GBT_Item_Name { Name = "Low", Id = 0 });
                    tList.Add(new GBT_Item_Name { Name = "High", Id = 3 });
                }
                else
                {
                    tList.Add(new GBT_Item_Name { Name = "Low", Id = 0 });
                    tList.Add(new GBT_Item_Name { Name = "High", Id = 20 });
                }
                var jsonContent = JsonFunc.Serialize(tList);
                // ItemID 2 reads monitor_ddc[3]. Several entries read the monitor_ddc slot one
                // above their ItemID (2→3, 8→9, 10→11, 11→12, 13→14, 7→8, 9→10, 3→4, 12→13).
                // ItemIDs 20, 21, 110 and the 16x entries do not follow that pattern, so check
                // each pairing on its own.
                MonitorItem item = new MonitorItem
                {
                    ItemID = 2,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[3].current,
                    ItemDateOrTemplate = jsonContent,
                    ItemEnabled = event_sw.sRGB_Not
                };
                allItem.Add(item);
            }
            {
                // The range is 0 to 20 for every model, with no model test as in the block above.
                List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
                tList.Clear();
                tList.Add(new GBT_Item_Name { Name = "Low", Id = 0 });
                tList.Add(new GBT_Item_Name { Name = "High", Id = 20 });
                var jsonContent = JsonFunc.Serialize(tList);
                // ItemID 8 reads monitor_ddc[9] and is the only entry here gated by
                // event_sw.sRGB_ColorVib.
                MonitorItem item = new MonitorItem
                {
                    ItemID = 8,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[9].current,
                    ItemDateOrTemplate = jsonContent,
                    ItemEnabled = event_sw.sRGB_ColorVib
                };
                allItem.Add(item);
            }

            // Models in this list get ItemID 10 forced disabled while it still reports
            // monitor_ddc[11]; all other models follow event_sw.sRGB_Not. The first two tests read
            // the device at Monitor_Index, and the other five read the device at
            // OSD_DDCCI.Monitor_act_Index, so when the two indices differ the result depends on
            // both devices.
            if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO42U" ||
            OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CO49DQ" ||
            OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "MO34WQC" ||
            OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "MO34WQC2" ||
            OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO32U2" ||
            OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO32U2P" ||
            OSD_DDCCI.MonitorDev[OSD_DDCCI.Monitor_act_Index].Soc_model == "FO27Q3")
            {
                // Neither branch sets ItemDateOrTemplate for ItemID 10, so it keeps whatever
                // default MonitorItem gives it.
                MonitorItem item = new MonitorItem
                {
                    ItemEnabled = 0,
                    ItemID = 10,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[11].current
                };
                allItem.Add(item);
            }
            else
            {
                MonitorItem item = new MonitorItem
                {
                    ItemEnabled = event_sw.sRGB_Not,
                    ItemID = 10,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[11].current
                };
                allItem.Add(item);
            }
            {
                // Low is always Id 0, and the Id of High depends on the model test that follows.
                List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
                tList.Clear();
                tList.Add(new GBT_Item_Name { Name = "Low", Id = 0 });
                // For this one model both pairs carry Id 0, so the serialized range collapses to a
                // single value.
                if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO48U")
                {
                    tList.Add(new GBT_Item_Name { Name = "High", Id = 0 });
                }
                else
                {
                    tList.Add(new GBT_Item_Name { Name = "High", Id = 10 });
                }
                var jsonContent = JsonFunc.Serialize(tList);
                // For these models ItemID 11 is sent with value 0 and disabled, and
                // monitor_ddc[12] is not read; the JSON built above is still attached. The model
                // given the zero-width range above is also in this list, so that range always goes
                // out on a disabled entry.
                if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M32Q" ||
                 OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO48U" ||
                 OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G24F 2" ||
                 OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G24F 2_1" ||
                 OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CO49DQ" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "MO34WQC" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "MO34WQC2" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO32U2" ||
            OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO32U2P" ||
            OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO27Q3")
                {
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 11,
                        ItemValue = 0,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = 0
                    };
                    allItem.Add(item);

                }
                else
                {
                    // Other models report monitor_ddc[12] as it is, without checking it against
                    // the 0 to 10 range in the JSON.
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 11,
                        ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[12].current,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = event_sw.sRGB_Not
                    };
                    allItem.Add(item);
                }
            }
            {
                // The range is 0 to 4 for every model; ItemID 13 reads monitor_ddc[14] without
                // clamping.
                List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
                tList.Clear();
                tList.Add(new GBT_Item_Name { Name = "Low", Id = 0 });
                tList.Add(new GBT_Item_Name { Name = "High", Id = 4 });
                var jsonContent = JsonFunc.Serialize(tList);
                MonitorItem item = new MonitorItem
                {
                    ItemID = 13,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[14].current,
                    ItemDateOrTemplate = jsonContent,
                    ItemEnabled = event_sw.sRGB_Not
                };
                allItem.Add(item);
            }
            {
                // ItemID 7 always offers Id 0, labelled OFF, followed by five choices with Ids 1
                // to 5. Only the labels differ between the three model groups, so a stored value
                // selects the same Id whichever group the model is in.
                List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
                tList.Clear();
                tList.Add(new GBT_Item_Name { Name = "OFF", Id = 0 });
                // The first group of nine models gets labels made of the word Gamma and a number.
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
                    tList.Add(new GBT_Item_Name { Name = "Gamma 1", Id = 1 });
                    tList.Add(new GBT_Item_Name { Name = "Gamma 2", Id = 2 });
                    tList.Add(new GBT_Item_Name { Name = "Gamma 3", Id = 3 });
                    tList.Add(new GBT_Item_Name { Name = "Gamma 4", Id = 4 });
                    tList.Add(new GBT_Item_Name { Name = "Gamma 5", Id = 5 });
                }
                else if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FI25F" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G32QC" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FI27Q X" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G27Q" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G27F")
                {
                    // The second group of five models gets bare digit labels with the same Ids 1
                    // to 5.
                    tList.Add(new GBT_Item_Name { Name = "1", Id = 1 });
                    tList.Add(new GBT_Item_Name { Name = "2", Id = 2 });
                    tList.Add(new GBT_Item_Name { Name = "3", Id = 3 });
                    tList.Add(new GBT_Item_Name { Name = "4", Id = 4 });
                    tList.Add(new GBT_Item_Name { Name = "5", Id = 5 });
                }
                else
                {
                    // Any model in neither list, including an unknown or null Soc_model, gets the
                    // decimal labels.
                    tList.Add(new GBT_Item_Name { Name = "1.8", Id = 1 });
                    tList.Add(new GBT_Item_Name { Name = "2.0", Id = 2 });
                    tList.Add(new GBT_Item_Name { Name = "2.2", Id = 3 });
                    tList.Add(new GBT_Item_Name { Name = "2.4", Id = 4 });
                    tList.Add(new GBT_Item_Name { Name = "2.6", Id = 5 });
                }

                var jsonContent = JsonFunc.Serialize(tList);
                // ItemValue is not checked against Ids 0 to 5, so a stored value outside them is
                // passed on unchanged.
                MonitorItem item = new MonitorItem
                {
                    ItemID = 7,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[8].current,
                    ItemDateOrTemplate = jsonContent,
                    ItemEnabled = event_sw.sRGB_Not
                };
                allItem.Add(item);
            }
            {
                // ItemID 9 is built in one of six branches. Each branch picks its set of choices
                // and clamps monitor_ddc[10] to that set's Id range, falling back to 0 when out of
                // range. Each branch then adds exactly one item.
                List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
                tList.Clear();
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
                    // Only two choices here, with LangArray[1] as Id 0 and LangArray[0] as Id 1,
                    // so the text order is the reverse of the array.
                    tList.Add(new GBT_Item_Name { Name = LangArray[1], Id = 0 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[0], Id = 1 });
                    int setNumber = 0;
                    // Clamps to the Ids 0..1: a stored 2 or -1 becomes 0, while a stored 1 stays
                    // 1.
                    if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current > 1 || OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current < 0)
                    {
                        setNumber = 0;
                    }
                    else
                    {
                        setNumber = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current;
                    }
                    var jsonContent = JsonFunc.Serialize(tList);
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 9,
                        ItemValue = setNumber,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = event_sw.sRGB_Not
                    };
                    allItem.Add(item);

                }
                else if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO48U" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO42U" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CO49DQ" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "MO34WQC" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "MO34WQC2" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO32U2" ||
            OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO32U2P" ||
            OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO27Q3")
                {
                    // Five choices, LangArray[33] to [37] as Ids 0 to 4, matching the clamp below.
                    tList.Add(new GBT_Item_Name { Name = LangArray[33], Id = 0 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[34], Id = 1 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[35], Id = 2 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[36], Id = 3 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[37], Id = 4 });
                    int setNumber = 0;
                    // Values outside 0..4 become 0; for example, a stored 6 is reported as 0.
                    if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current > 4 || OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current < 0)
                    {
                        setNumber = 0;
                    }
                    else
                    {
                        setNumber = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current;
                    }
                    var jsonContent = JsonFunc.Serialize(tList);
                    // For these models ItemID 9 is always disabled, whatever event_sw holds, while
                    // the clamped value is still reported.
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 9,
                        ItemValue = setNumber,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = 0
                    };
                    allItem.Add(item);
                }
                else if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G32QC A" ||
                     OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G32QC A_1" ||
                     OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G32QC A_2")
                {
                    // Here the Ids do not follow list order. LangArray[34] is Id 3 and
                    // LangArray[35] to [37] are Ids 0 to 2. So a stored 3 selects the first entry
                    // listed and a stored 0 selects the second.
                    tList.Add(new GBT_Item_Name { Name = LangArray[34], Id = 3 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[35], Id = 0 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[36], Id = 1 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[37], Id = 2 });
                    int setNumber = 0;
                    // The clamp matches the four Ids 0..3, so a stored 4 is reported as 0.
                    if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current > 3 || OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current < 0)
                    {
                        setNumber = 0;
                    }
                    else
                    {
                        setNumber = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current;
                    }
                    var jsonContent = JsonFunc.Serialize(tList);
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 9,
                        ItemValue = setNumber,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = event_sw.sRGB_Not
                    };
                    allItem.Add(item);
                }
                else if (
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FI27Q" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "AD27QD" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "KD25F" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CV27Q" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FI25F" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FI27Q-X" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G32QC" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G27Q" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G27F" ||
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CV27F")
                {
                    // Three choices, LangArray[35] to [37] as Ids 0 to 2, for this group of ten
                    // models.
                    tList.Add(new GBT_Item_Name { Name = LangArray[35], Id = 0 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[36], Id = 1 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[37], Id = 2 });
                    int setNumber = 0;
                    // Values above 2 or below 0 fall back to 0; for example, a stored 3 is
                    // reported as 0.
                    if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current > 2 || OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current < 0)
                    {
                        setNumber = 0;
                    }
                    else
                    {
                        setNumber = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current;
                    }
                    var jsonContent = JsonFunc.Serialize(tList);
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 9,
                        ItemValue = setNumber,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = event_sw.sRGB_Not
                    };
                    allItem.Add(item);
                }
                else if (
                OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M27F")
                {
                    // "Auto" has Id 3, and the clamp below passes 0..3, so a stored 3 is
                    // reported as Auto.
                    tList.Add(new GBT_Item_Name { Name = "Auto", Id = 3 });
                    // The other three choices reuse LangArray[35] to [37] as Ids 0 to 2, the same
                    // as the branch above.
                    tList.Add(new GBT_Item_Name { Name = LangArray[35], Id = 0 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[36], Id = 1 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[37], Id = 2 });
                    int setNumber = 0;
                    if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current > 3 || OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current < 0)
                    {
                        setNumber = 0;
                    }
                    else
                    {
                        setNumber = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current;
                    }
                    var jsonContent = JsonFunc.Serialize(tList);
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 9,
                        ItemValue = setNumber,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = event_sw.sRGB_Not
                    };
                    allItem.Add(item);
                }
                else
                {
                    // This is the default for any model not matched above, including an unknown or
                    // null Soc_model. It uses the same five choices and 0..4 range as the second
                    // branch, but is enabled through event_sw.sRGB_Not instead of being forced
                    // off.
                    tList.Add(new GBT_Item_Name { Name = LangArray[33], Id = 0 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[34], Id = 1 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[35], Id = 2 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[36], Id = 3 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[37], Id = 4 });

                    int setNumber = 0;
                    // Same clamp as the other 0..4 branch: a stored -1 or 5 is reported as 0.
                    if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current > 4 || OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current < 0)
                    {
                        setNumber = 0;
                    }
                    else
                    {
                        setNumber = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[10].current;
                    }
                    var jsonContent = JsonFunc.Serialize(tList);
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 9,
                        ItemValue = setNumber,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = event_sw.sRGB_Not
                    };
                    allItem.Add(item);
                }

            }
            {
                // ItemID 3 reads monitor_ddc[4]. The two branches differ in their choices and in
                // the fallback used when the value is too large.
                List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
                tList.Clear();
                if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27F" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QA" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q X" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27FC" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QC" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32Q" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32QC" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS34WQC" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CO49DQ" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "MO34WQC" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "MO34WQC2" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO32U2" ||
            OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO32U2P" ||
            OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO27Q3")
                {
                    // Four choices with fixed English labels and Ids 0 to 3 for this model group.
                    tList.Add(new GBT_Item_Name { Name = "Cool", Id = 0 });
                    tList.Add(new GBT_Item_Name { Name = "Natural", Id = 1 });
                    tList.Add(new GBT_Item_Name { Name = "Normal", Id = 2 });
                    tList.Add(new GBT_Item_Name { Name = "Warm", Id = 3 });
                    int setNumber = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[4].current;
                    // Only an upper bound is applied here. Values above 4 become 0, while negative
                    // values pass through unchanged; for example, a stored 9 is reported as 0.
                    if (setNumber > 4)
                    {
                        setNumber = 0;
                    }
                    var jsonContent = JsonFunc.Serialize(tList);
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 3,
                        ItemValue = setNumber,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = event_sw.sRGB_Not
                    };
                    allItem.Add(item);
                }
                else
                {
                    // Three choices, LangArray[38] to [40] as Ids 0 to 2, for every model outside
                    // the list above.
                    tList.Add(new GBT_Item_Name { Name = LangArray[38], Id = 0 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[39], Id = 1 });
                    tList.Add(new GBT_Item_Name { Name = LangArray[40], Id = 2 });
                    int setNumber = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[4].current;
                    // Values above 3 fall back to 1 rather than 0; a stored 5 is reported as 1. A
                    // stored 3 and any negative value pass unchanged.
                    if (setNumber > 3)
                    {
                        setNumber = 1;
                    }
                    var jsonContent = JsonFunc.Serialize(tList);
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 3,
                        ItemValue = setNumber,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = event_sw.sRGB_Not
                    };
                    allItem.Add(item);
                }
            }
            // This switch may set event_sw.sRGB_FreeSync to 1 before ItemID 12 reads it, so it
            // must stay ahead of that block. Each model group compares monitor_ddc[55] with its
            // own value: 6, 7 or 5. The flag is only ever set here, never cleared. A model outside
            // the cases, a non-matching value or a null Soc_model leaves whatever event_sw already
            // held.
            switch (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model)
            {
                case "FO48U":
                case "FI27Q-X":
                case "FI25F":
                    {
                        // For this group a stored 6 sets the flag, while 5 or 7 leaves it as it
                        // was.
                        if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[55].current == 6)
                        {
                            event_sw.sRGB_FreeSync = 1;
                        }
                    }
                    break;
                case "CO49DQ":
                case "MO34WQC":
                case "MO34WQC2":
                case "FO32U2":
                case "FO32U2P":
                case "FO27Q3":
                    {
                        // This group needs exactly 7 in monitor_ddc[55] to set the flag.
                        if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[55].current == 7)
                        {
                            event_sw.sRGB_FreeSync = 1;
                        }
                    }
                    break;
                case "G24F 2":
                case "G24F 2_1":
                case "M32UC":
                case "M27Q X":
                case "M27Q X_1":
                case "G32QC A":
                case "G32QC A_1":
                case "G32QC A_2":
                    {
                        // This group needs exactly 5 in monitor_ddc[55] to set the flag.
                        if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[55].current == 5)
                        {
                            event_sw.sRGB_FreeSync = 1;
                        }
                    }
                    break;
            }
            {
                // ItemID 12 reads monitor_ddc[13] with no choice list attached. It is enabled by
                // the flag that the switch above may just have set.
                MonitorItem item = new MonitorItem
                {
                    ItemID = 12,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[13].current,
                    ItemEnabled = event_sw.sRGB_FreeSync
                };
                allItem.Add(item);
            }

            {
                // Three choices whose LangArray indices run downward (18, 17, 16) and map to Ids
                // 0, 1, 2.
                List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
                tList.Clear();
                tList.Add(new GBT_Item_Name { Name = LangArray[18], Id = 0 });
                tList.Add(new GBT_Item_Name { Name = LangArray[17], Id = 1 });
                tList.Add(new GBT_Item_Name { Name = LangArray[16], Id = 2 });
                // Both branches attach the same JSON and the same value from monitor_ddc[19]. Only
                // when monitor_ddc[15] is exactly 1 does event_sw.init_en decide the enable flag;
                // any other value forces it to 0.
                if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[15].current == 1)
                {
                    var jsonContent = JsonFunc.Serialize(tList);
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 20,
                        ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[19].current,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = event_sw.init_en
                    };
                    allItem.Add(item);

                }
                else
                {
                    var jsonContent = JsonFunc.Serialize(tList);
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 20,
                        ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[19].current,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = 0
                    };
                    allItem.Add(item);
                }
            }
            {
                // Four choices, LangArray[12] to [15] as Ids 0 to 3, for ItemID 21.
                List<GBT_Item_Name> tList = new List<GBT_Item_Name>();
                tList.Clear();
                tList.Add(new GBT_Item_Name { Name = LangArray[12], Id = 0 });
                tList.Add(new GBT_Item_Name { Name = LangArray[13], Id = 1 });
                tList.Add(new GBT_Item_Name { Name = LangArray[14], Id = 2 });
                tList.Add(new GBT_Item_Name { Name = LangArray[15], Id = 3 });
                // Same gate as ItemID 20: monitor_ddc[15] must be exactly 1 for event_sw.init_en
                // to apply. ItemValue comes from monitor_ddc[20] either way, without a range
                // check.
                if (OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[15].current == 1)
                {
                    var jsonContent = JsonFunc.Serialize(tList);
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 21,
                        ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[20].current,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = event_sw.init_en
                    };
                    allItem.Add(item);
                }
                else
                {
                    var jsonContent = JsonFunc.Serialize(tList);
                    MonitorItem item = new MonitorItem
                    {
                        ItemID = 21,
                        ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[20].current,
                        ItemDateOrTemplate = jsonContent,
                        ItemEnabled = 0
                    };
                    allItem.Add(item);
                }
            }
            //110
            if (OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FI27Q" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "AD27QD" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "KD25F" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FI27Q-P" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CV27Q" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FI25F" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FI27Q-X" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CV27F" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO48U" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO42U" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "CO49DQ" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M32QC" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M27Q" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G32QC A" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G32QC A_1" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G32QC A_2" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M32Q" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M34WQ" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G27F 2" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G27F 2_1" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G24F 2" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G24F 2_1" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M27Q" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M32UC" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M27Q X" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M27Q X_1" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M27F" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G32QC" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M27Q P" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "M27F A" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G27Q" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G27F" ||
                    OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G27QC A" ||
                     OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "G27QC A_1" ||
                     OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27F" ||
                     OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q" ||
                     OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QA" ||
                     OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27Q X" ||
                     OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27FC" ||
                     OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS27QC" ||
                     OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32Q" ||
                     OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS32QC" ||
                     OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "GS34WQC" || OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "MO34WQC" ||
            OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "MO34WQC2" ||
            OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO32U2" ||
            OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO32U2P" ||
            OSD_DDCCI.MonitorDev[Monitor_Index].Soc_model == "FO27Q3")
            {
                // Models in the list above get ItemID 110 with value 0 and disabled, and
                // monitor_ddc[57] is not read for them. Neither branch attaches a choice list.
                MonitorItem item = new MonitorItem
                {
                    ItemID = 110,
                    ItemValue = 0,
                    ItemEnabled = 0
                };
                allItem.Add(item);
            }
            else
            {
                // Every other model, including an unknown or null Soc_model, reports
                // monitor_ddc[57] under event_sw.sRGB_Not. That is the highest monitor_ddc index
                // this method reads, so those devices' arrays must reach it.
                MonitorItem item = new MonitorItem
                {
                    ItemID = 110,
                    ItemValue = OSD_DDCCI.MonitorDev[Monitor_Index].monitor_ddc[57].current,
                    ItemEnabled = event_sw.sRGB_Not
                };
                allItem.Add(item);
            }
            // Runs last on the same list by reference, so any entries it adds come after ItemID
            // 110.
            Get_6_Axi(ref allItem);
        }
    }
}
