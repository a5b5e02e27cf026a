using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Monitor_Comm_Lib;
using ucMonitor.Helper;
using Xunit;

namespace ucMonitorTests
{
    public class SubFuncTests
    {
        private static MonitorCmd Read(string wire)
        {
            Assert.True(MonitorCmd.TryPhase(wire, out MonitorCmd cmd));
            return cmd;
        }

        [Fact]
        public void CmdString_ShortFormIsANormalSet_AndOsdReadsItBack()
        {
            // Sidekick's short calls, e.g. Win_Msg_IPC: dashboard (24) off.
            MonitorCmd set = Read(SubFunc.GetCmdString(24, 0));
            Assert.Equal(CMD_Order.Set, set.Cmd);
            Assert.Equal(CMD_Action.Normal, set.Action);
            Assert.Equal(24, set.ItemID);
            Assert.Equal(0, set.ItemValue);

            // SyncUI's monitor classification query.
            MonitorCmd get = Read(SubFunc.GetCmdString(196, 2, CMD_Order.CMD_Get));
            Assert.Equal(CMD_Order.Get, get.Cmd);
            Assert.Equal(CMD_Action.Normal, get.Action);
            Assert.Equal(196, get.ItemID);
            Assert.Equal(2, get.ItemValue);
        }

        [Fact]
        public void HotkeyPress_CarriesMessageAndKeysToItem179()
        {
            // As Sidekick.Message_handler builds it from WM_HOTKEY, wParam and lParam.
            LIST_ITEMS press = new LIST_ITEMS(0x0312, 3, 0x510002, "HOTKEY");
            MonitorCmd cmd = Read(SubFunc.GetHotKeyCmdString(179, press));

            Assert.Equal(CMD_Order.Set, cmd.Cmd);
            Assert.Equal(179, cmd.ItemID);
            HotKeyItem key = JsonFunc.Deserialize<HotKeyItem>(cmd.ItemDataOrTemp);
            Assert.Equal(0x0312, key.Id);
            Assert.Equal(3, key.Combo1Select);
            Assert.Equal(0x510002, key.Combo2Select);
        }

        [Fact]
        public void HotkeyRowEdit_SendsKeyIdsNotComboIndexes()
        {
            LIST_ITEMS row = new LIST_ITEMS(7, 1, 2, "Brightness");
            List<string> changed = new List<string>();
            row.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // The page's Hotkey_SelectionChanged: new index, then the chosen key's Id.
            row.ComboSelect_1 = 4;
            row.ComboSelect_1 = 4;
            Assert.Equal(1, JsonFunc.Deserialize<HotKeyItem>(Read(SubFunc.GetHotKeyCmdString(145, row, CMD_Order.Set, CMD_Action.Change)).ItemDataOrTemp).Combo1Select);
            row.com1ID = 40;
            MonitorCmd cmd = Read(SubFunc.GetHotKeyCmdString(145, row, CMD_Order.Set, CMD_Action.Change));
            HotKeyItem key = JsonFunc.Deserialize<HotKeyItem>(cmd.ItemDataOrTemp);

            Assert.Equal(CMD_Action.Change, cmd.Action);
            Assert.Equal(7, cmd.ItemValue);
            Assert.Equal(new[] { 7, 40, 2 }, new[] { key.Id, key.Combo1Select, key.Combo2Select });
            Assert.Equal("Brightness", key.Name);

            // Edit mode shows the delete buttons through Visable; only a real change notifies.
            row.Visable = true;
            row.Visable = true;
            Assert.Equal(new[] { "ComboSelect_1", "Visable" }, changed);
        }

        [Fact]
        public void SixAxis_AxesNotYetReceivedStayMinusOne()
        {
            // UpdateUI creates the holder from the first six-axis item and fills in the rest.
            SIX_AIXS axis = new SIX_AIXS { GSat = 0 };
            axis.GHue = 12;

            Assert.Equal(new short[] { 0, 12 }, new[] { axis.GSat, axis.GHue });
            Assert.All(new[] { axis.RSat, axis.BSat, axis.CSat, axis.MSat, axis.YSat, axis.RHue, axis.BHue, axis.CHue, axis.MHue, axis.YHue },
                v => Assert.Equal(-1, v));
        }

        [Fact]
        public void RegistryRecord_SetThenCheckAndGet()
        {
            string key = "Software\\ucMonitorTests\\" + Guid.NewGuid().ToString("N");
            try
            {
                SubFunc.SetProjectName(string.Empty);
                Assert.False(SubFunc.CheckRegistryRecord("APLinkState"));
                Assert.Equal(-1, SubFunc.GetRegistryRecord("APLinkState"));

                SubFunc.SetProjectName(key);
                Assert.False(SubFunc.CheckRegistryRecord("APLinkState"));
                Assert.Equal(0, SubFunc.GetRegistryRecord("APLinkState"));

                SubFunc.SetRegistryRecord("APLinkState", 1);
                Assert.True(SubFunc.CheckRegistryRecord("APLinkState"));
                Assert.Equal(1, SubFunc.GetRegistryRecord("APLinkState"));

                SubFunc.SetRegistryRecord("APLinkState", 0);
                Assert.False(SubFunc.CheckRegistryRecord("APLinkState"));
            }
            finally
            {
                SubFunc.SetProjectName(string.Empty);
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }
    }
}
