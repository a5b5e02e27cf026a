/*
 * Tests OSD against simulated monitors. It sets items by id and checks both the raw value the
 * monitor now holds and what OSD reports through Get, All or a JSON reply decoded with JsonFunc.
 * OsdCommandTests shares one fixture, so every test there works on the same monitor and OSD. Tests
 * that change the picture mode, the language or PIP set them back so the others see the defaults.
 * The other classes attach their own monitors and detach them in finally. Every class joins
 * "SimMonitors" with parallelization off, because SimMonitor.Attached is static and OSD discovery
 * reads whatever is attached at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MonitorControl;
using Monitor_Comm_Lib;
using OSDSidekick;
using Xunit;

namespace Tests.OSDSidekick
{
    /// <summary>The simulated monitors are one machine: the classes that attach them run one at a time.</summary>
    [CollectionDefinition("SimMonitors", DisableParallelization = true)]
    public class SimMonitorsCollection
    {
    }

    /// <summary>One OSD on one FO27Q3 that Windows lists (GBT2723), built once: discovery reads each setting.</summary>
    public sealed class OneMonitorFixture : IDisposable
    {
        public readonly SimMonitor Monitor;
        public readonly OSD Osd;

        public OneMonitorFixture()
        {
            // Clears monitors left by any earlier class, so discovery sees only this one.
            SimMonitor.DetachAll();
            Monitor = SimMonitor.Attach(SimBus.Windows, "GBT2723");
            // Values are set before OSD is constructed, because construction reads each setting.
            Monitor.Values[160] = 40;
            Monitor.Values[45] = 2;
            Monitor.Values[200] = 5;
            for (int id = 115; id <= 126; id++)
            {
                // Items 115 to 126 get id minus 100, so 115 holds 15 and 126 holds 26; the
                // picture-mode test later overwrites 126.
                Monitor.Values[id] = id - 100;
            }
            Osd = new OSD();
        }

        public void Dispose()
        {
            // The list is static, so it is emptied here to leave the next class an empty machine.
            SimMonitor.DetachAll();
        }
    }

    [Collection("SimMonitors")]
    public partial class OsdCommandTests : IClassFixture<OneMonitorFixture>
    {
        private readonly OSD osd;
        private readonly SimMonitor mon;

        public OsdCommandTests(OneMonitorFixture f)
        {
            osd = f.Osd;
            mon = f.Monitor;
        }

        [Fact]
        public void Discovery_CountsMonitor_TypeAndPictureModes_ReadsSettings()
        {
            Assert.True(osd.IsSupport());
            // Get(1) returns the number of monitors found, here the single Windows-listed one.
            Assert.Equal(1, JsonFunc.Deserialize<MonitorItem>(osd.Get(1)).ItemValue);
            // The second argument selects the monitor entry, 0 being the only one here.
            MonitorModel model = JsonFunc.Deserialize<MonitorModel>(osd.Get(196, 0));
            Assert.Equal("FO27Q3", model.ModelName);
            Assert.Equal(MonitorType.Base, model.Type);
            Assert.Equal(10, model.PictureModeList.Count);
            Assert.Equal("Custom", model.PictureModeList[8].Name);
            // Entry 0 is selected before All so the list is read for that monitor.
            osd.Set(1, 0);
            List<MonitorItem> all = osd.All();
            Assert.Equal(mon.Get(45), all.Item(45).ItemValue); // other tests of this class may have set it since
            Assert.Equal("FO27Q3", all.Item(94).ItemName);
        }

        [Theory]
        [InlineData(160, 70, 70)]       // picture: brightness
        [InlineData(161, 55, 55)]       // contrast
        [InlineData(162, 7, 7)]         // sharpness
        [InlineData(2, 12, 12)]         // black equalizer
        [InlineData(3, 2, 2)]           // colour temperature
        [InlineData(7, 3, 3)]           // gamma
        [InlineData(8, 9, 9)]           // vibrance
        [InlineData(9, 2, 2)]           // overdrive
        [InlineData(10, 1, 1)]          // aim stabilizer
        [InlineData(12, 1, 1)]          // adaptive sync
        [InlineData(11, 5, 0)]          // low blue light: this model's list always shows it off
        [InlineData(13, 2, 2)]          // super resolution
        [InlineData(110, 1, 0)]         // local dimming: likewise
        [InlineData(117, 33, 33)]       // six-axis colour: listed whatever the picture mode
        [InlineData(15, 1, 1)]          // PIP/PBP source, size, location
        [InlineData(20, 2, 2)]
        [InlineData(21, 3, 3)]
        [InlineData(45, 1, 1)]          // input, KVM side and its B/C inputs
        [InlineData(105, 1, 1)]
        [InlineData(107, 2, 2)]
        [InlineData(108, 3, 3)]
        [InlineData(34, 1, 1)]          // game assist: refresh rate, counter type, timer (5 min 30 s), counter, location
        [InlineData(35, 2, 2)]
        [InlineData(38, (5 << 8) | 30, (5 << 8) | 30)]
        [InlineData(40, 1, 1)]
        [InlineData(43, 3, 3)]
        [InlineData(24, 1, 1)]          // dashboard on/off, location, widgets
        [InlineData(25, 1, 1)]
        [InlineData(64, 1, 1)]
        [InlineData(72, 1, 1)]
        [InlineData(47, 2, 2)]          // OSD menu: transparency, display time, LED, quick switch
        [InlineData(48, 3, 3)]
        [InlineData(49, 1, 1)]
        [InlineData(50, 4, 4)]
        [InlineData(53, 6, 6)]
        [InlineData(133, 1, 1)]         // ANC on/off
        public void Setting_ReachesMonitor_AndList(int id, int value, int shown)
        {
            // Each row writes one item. The third column is what the list must show, which differs
            // from the raw value where the model's list does not reflect the monitor.
            osd.Set(id, value);
            Assert.Equal(value, mon.Get(id));
            Assert.Equal(shown, osd.All().Item(id).ItemValue);
        }

        /// <summary>
        /// The (5 &lt;&lt; 8) | 30 row above is 1310: minutes in the high byte, seconds in the low.
        /// </summary>
        [Fact]
        public void PictureMode_Custom_ReloadsSixAxisColour_AndRaisesEvent()
        {
            List<MonitorItem> raised = null;
            OSD.DDC_EventPrototype handler = l => raised = l;
            osd.DDC_Event += handler;
            // The value is changed behind OSD's back, so it can only show in the reply if setting
            // mode 8 re-reads the monitor.
            mon.Values[126] = 61;   // changed on the monitor itself: only a reload in the custom mode (8) shows it
            try
            {
                List<MonitorItem> reply = JsonFunc.Deserialize<List<MonitorItem>>(osd.Set(44, 8));
                Assert.Equal(8, mon.Get(44));
                Assert.Equal(61, reply.Item(126).ItemValue);
                // The event must carry a list of the same length as the JSON reply.
                Assert.Equal(reply.Count, raised.Count);
            }
            finally
            {
                osd.DDC_Event -= handler;
                // The mode is put back to 0 even on failure, because the fixture is shared with
                // the other tests.
                osd.Set(44, 0);
            }
        }

        [Fact]
        public void PipPbp_EnablesPipItems_SwapsDisplayAndAudio()
        {
            List<MonitorItem> reply = JsonFunc.Deserialize<List<MonitorItem>>(osd.Set(14, 1));
            Assert.Equal(1, mon.Get(14));
            // The reply to turning PIP on must already mark item 20 as enabled.
            Assert.Equal(1, reply.Item(20).ItemEnabled);
            osd.Set(16, 1);
            Assert.Equal(1, mon.Get(16));
            osd.Set(17, 0);
            int swapped = mon.Get(17);
            Assert.Equal(swapped, mon.Get(19));
            // Writing 0 again flips item 17 rather than storing 0, so the raw value goes from
            // swapped to 1 - swapped.
            osd.Set(17, 0);
            Assert.Equal(1 - swapped, mon.Get(17));
            // PIP is turned off again for the other tests on the shared monitor.
            osd.Set(14, 0);
        }

        [Fact]
        public void Crosshair_ChooseAndRead_UploadDrawnImage()
        {
            osd.Set(55, 3);
            Assert.Equal(3, mon.Get(55));
            Assert.Equal(3, JsonFunc.Deserialize<MonitorItem>(osd.Get(55)).ItemValue);

            byte[] cells = new byte[72 * 72];
            // A 72 by 72 grid with one cell set at row 36, column 36 (index 72 * 36 + 36 = 2628).
            cells[72 * 36 + 36] = 1;
            // With the Change action, the value 2 picks the crosshair slot and the JSON CrossFile
            // supplies its colour and cells.
            osd.Set(55, 2, CMD_Action.Change, JsonFunc.Serialize(new CrossFile { color = 12, bArray = cells }));
            Assert.Equal(12, mon.Crosshairs[2].Color);
            Assert.Equal(cells, mon.Crosshairs[2].Cells);
        }

        [Fact]
        public void Pivot_ReachesMonitor_ReadOnlyOnM28U()
        {
            osd.Set(132, 1);
            Assert.Equal(1, mon.Get(132));
            // Get reports 99 although the monitor now holds 1, so the listed value for this item
            // does not come from the monitor.
            Assert.Equal(99, JsonFunc.Deserialize<MonitorItem>(osd.Get(132)).ItemValue);
        }

        [Fact]
        public void Hotkey_AddEditPressDelete()
        {
            HotKeyItem brightnessUp = new HotKeyItem { Id = 0, Name = "Brightness +", Combo1Select = 1, Combo2Select = 2 };
            osd.Hotkey(145, CMD_Action.Add, brightnessUp);
            // Item 145's data is the JSON list of bound hotkeys, which must hold exactly the one
            // added.
            HotKeyItem bound = JsonFunc.Deserialize<List<HotKeyItem>>(osd.All().Item(145).ItemDateOrTemplate).Single();
            Assert.Equal(new[] { 0, 1, 2 }, new[] { bound.Id, bound.Combo1Select, bound.Combo2Select });
            // Adding a hotkey also writes it to HOTKEY_4.xml in the current directory.
            Assert.Contains("Brightness +", File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "HOTKEY_4.xml")));

            brightnessUp.Combo2Select = 3;
            osd.Hotkey(145, CMD_Action.Edit, brightnessUp);
            Assert.Equal(3, JsonFunc.Deserialize<List<HotKeyItem>>(osd.All().Item(145).ItemDateOrTemplate).Single().Combo2Select);

            // The host forwards WM_HOTKEY with the registered id (0x3000 + list position) in wParam.
            osd.Set(160, 50);
            // Combo1Select 0x3000 is the id of list position 0, the brightness + key, so the press
            // raises brightness from 50 to 51. The reply names item 160 and the new value.
            HotKeyItem pressed = JsonFunc.Deserialize<HotKeyItem>(osd.Hotkey(179, CMD_Action.Normal, new HotKeyItem { Id = 0x0312, Combo1Select = 0x3000 }));
            Assert.Equal(160, pressed.Id);
            Assert.Equal(51, pressed.Combo1Select);
            Assert.Equal(51, mon.Get(160));

            osd.Hotkey(145, CMD_Action.DelRead, brightnessUp);
            // After the delete the bound list serialises as an empty array.
            Assert.Equal("[]", osd.All().Item(145).ItemDateOrTemplate);
        }

        [Fact]
        public void AppLink_SetsPictureModeOfMatchingModelOnly()
        {
            osd.Set(44, 0);
            // The model name differs from the attached monitor's, so the picture mode must stay 0.
            osd.Set(197, 0, CMD_Action.Set, JsonFunc.Serialize(new APLinkNotify { ModelName = "M27Q", PictureModeID = 3 }));
            Assert.Equal(0, mon.Get(44));
            string reply = osd.Set(197, 0, CMD_Action.Set, JsonFunc.Serialize(new APLinkNotify { ModelName = "FO27Q3", PictureModeID = 3 }));
            Assert.Equal(3, mon.Get(44));
            Assert.Equal(3, osd.All().Item(44).ItemValue);
            // A matching notice returns the refreshed item list as JSON.
            Assert.NotEmpty(JsonFunc.Deserialize<List<MonitorItem>>(reply));
            osd.Set(44, 0);
        }

        [Fact]
        public void Language_ChangesListText()
        {
            osd.Set(194, 0, CMD_Action.Execute, "de-DE");
            Assert.Contains("\"An\"", osd.All().Item(49).ItemDateOrTemplate);
            // The language is switched back so other tests still find English text.
            osd.Set(194, 0, CMD_Action.Execute, "en-US");
            Assert.Contains("\"ON\"", osd.All().Item(49).ItemDateOrTemplate);
        }

        [Fact]
        public void Rescan_KeepsOneMonitor_AndKeyListsDoNotGrow()
        {
            int keys = JsonFunc.Deserialize<List<GBT_Item_Name>>(osd.All().Item(148).ItemDateOrTemplate).Count;
            // Item 0xB1 (177) with a device path triggers a rescan, and "OK" is the success reply.
            Assert.Equal("OK", osd.Set(0xB1, 0, CMD_Action.Normal, "USB\\VID_0BDA&PID_1100"));
            Assert.Equal(1, JsonFunc.Deserialize<MonitorItem>(osd.Get(1)).ItemValue);
            // The key list of item 148 must keep its length, so a rescan must not append its
            // entries a second time.
            Assert.Equal(keys, JsonFunc.Deserialize<List<GBT_Item_Name>>(osd.All().Item(148).ItemDateOrTemplate).Count);
            Assert.Equal(6, JsonFunc.Deserialize<List<GBT_Item_Name>>(osd.All().Item(147).ItemDateOrTemplate).Count);
        }

        [Fact]
        public void Branches_BadCommand_IndexOutOfRange_UnknownItem()
        {
            // Each of these commands must be refused: an unparsable string, index 1 and index -1
            // with only one monitor, and a model read for entry 1.
            Assert.False(osd.Get_SetCapability_wpf("not a command", out _));
            Assert.False(osd.Get_SetCapability_wpf(Osd.Cmd(CMD_Order.Set, 1, 1), out _));
            Assert.False(osd.Get_SetCapability_wpf(Osd.Cmd(CMD_Order.Get, 196, 1), out _));
            Assert.False(osd.Get_SetCapability_wpf(Osd.Cmd(CMD_Order.Set, 192, -1), out _));
            // An unknown item id gives an empty string rather than JSON.
            Assert.Equal(string.Empty, osd.Get(999));
        }
    }

    [Collection("SimMonitors")]
    public class OsdNoMonitorTests
    {
        [Fact]
        public void EmptyMachine_NoMonitor_UpdateRefused()
        {
            // No monitor is attached, so discovery finds nothing.
            SimMonitor.DetachAll();
            OSD osd = new OSD();
            Assert.False(osd.IsSupport());
            Assert.Equal(0, JsonFunc.Deserialize<MonitorItem>(osd.Get(1)).ItemValue);
            // With no monitor, the Execute command on item 193 is refused.
            Assert.False(osd.Get_SetCapability_wpf(Osd.Cmd(CMD_Order.Set, 193, 0, CMD_Action.Execute, "[]"), out _));
        }
    }

    [Collection("SimMonitors")]
    public class OsdM27FTests
    {
        [Fact]
        public void Overdrive_Auto_IsListed()
        {
            SimMonitor.DetachAll();
            SimMonitor m27f = SimMonitor.Attach(SimBus.Realtek, "M27F");
            // The raw value 3 must come back as 3 in the list for this hub-attached model.
            m27f.Values[9] = 3;                                 // overdrive "Auto" (Id 3 in this model's list)
            try
            {
                OSD osd = new OSD();
                Assert.Equal(3, osd.All().Item(9).ItemValue);
            }
            finally
            {
                SimMonitor.DetachAll();
            }
        }
    }

    [Collection("SimMonitors")]
    public class OsdUsbMonitorTests
    {
        [Fact]
        public void UsbHub_SkipsUnknownDevice_FindsModel_ResetsItsPictureMode_KvmAndAncRead()
        {
            SimMonitor.DetachAll();
            // Windows-listed monitors are numbered first, so this one is entry 0.
            SimMonitor fo27q3 = SimMonitor.Attach(SimBus.Windows, "GBT2723");   // listed first, so entry 0
            fo27q3.Values[160] = 40;                           // brightness unlike the FI32U's: not taken for the same display
            fo27q3.Values[44] = 3;
            SimMonitor.Attach(SimBus.Realtek, "XX99");          // answers on the hub, but no model of ours
            SimMonitor fi32u = SimMonitor.Attach(SimBus.Realtek, "FI32U");
            fi32u.Values[44] = 11;                              // a picture mode this model does not have
            fi32u.HasAnc = true;
            fi32u.Values[134] = 2;
            fi32u.Values[105] = 1;
            fi32u.Values[200] = 5;
            try
            {
                OSD osd = new OSD();
                // The unrecognised hub device is skipped, leaving two entries: the Windows-listed
                // monitor and the hub model at entry 1.
                Assert.Equal(2, JsonFunc.Deserialize<MonitorItem>(osd.Get(1)).ItemValue);
                MonitorModel model = JsonFunc.Deserialize<MonitorModel>(osd.Get(196, 1));
                Assert.Equal("FI32U", model.ModelName);
                Assert.Equal(MonitorType.gaming, model.Type);
                // Mode 11 is outside the hub model's list, so discovery resets that monitor to 0.
                // Mode 3 on entry 0 is left alone.
                Assert.Equal(new[] { 3, 0 }, new[] { fo27q3.Get(44), fi32u.Get(44) });   // reset on the FI32U only

                osd.Set(1, 1);
                Assert.Equal(1, Norrano_DDC.RTK_HUB.Opened);
                List<MonitorItem> all = osd.All();
                Assert.Equal(1, all.Item(176).ItemValue);
                Assert.Equal(1, all.Item(105).ItemValue);
                Assert.Equal(2, all.Item(134).ItemValue);
            }
            finally
            {
                SimMonitor.DetachAll();
            }
        }
    }
}
