/*
 * Checks SubFunc's hotkey command strings by parsing them back with MonitorCmd.TryPhase and
 * reading the HotKeyItem JSON they carry. It also checks registry records, written under a unique
 * HKCU key that is deleted afterwards.
 */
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
        /// <summary>
        /// Fails the test if the string does not parse.
        /// </summary>
        private static MonitorCmd Read(string wire)
        {
            Assert.True(MonitorCmd.TryPhase(wire, out MonitorCmd cmd));
            return cmd;
        }

        [Fact]
        public void HotkeyCmd_ShortFormIsANormalSet_CarriesKeyIdsNotComboIndexes()
        {
            // As Sidekick.Message_handler builds it from WM_HOTKEY, wParam and lParam.
            LIST_ITEMS press = new LIST_ITEMS(0x0312, 3, 0x510002, "HOTKEY");
            // For the short form, 179 becomes the item ID and 0x0312 becomes both the item value
            // and the key Id. wParam 3 and lParam 0x510002 become the two combo selections.
            MonitorCmd cmd = Read(SubFunc.GetHotKeyCmdString(179, press));
            HotKeyItem key = JsonFunc.Deserialize<HotKeyItem>(cmd.ItemDataOrTemp);
            Assert.Equal(CMD_Order.Set, cmd.Cmd);
            Assert.Equal(CMD_Action.Normal, cmd.Action);
            Assert.Equal(new[] { 179, 0x0312, 0x0312, 3, 0x510002 }, new[] { cmd.ItemID, cmd.ItemValue, key.Id, key.Combo1Select, key.Combo2Select });

            // The page's Hotkey_SelectionChanged on a hotkey row: the new combo index, then the chosen key's Id.
            LIST_ITEMS row = new LIST_ITEMS(7, 1, 2, "Brightness");
            row.ComboSelect_1 = 4;
            row.com1ID = 40;
            // Given a row, Id is the row's first value 7 and Combo1Select is com1ID 40, not the
            // index 4, while Combo2Select keeps 2.
            cmd = Read(SubFunc.GetHotKeyCmdString(145, row, CMD_Order.Set, CMD_Action.Change));
            key = JsonFunc.Deserialize<HotKeyItem>(cmd.ItemDataOrTemp);
            Assert.Equal(CMD_Action.Change, cmd.Action);
            Assert.Equal(new[] { 7, 40, 2 }, new[] { key.Id, key.Combo1Select, key.Combo2Select });
            Assert.Equal("Brightness", key.Name);
        }

        [Fact]
        public void RegistryRecord_SetThenCheckAndGet()
        {
            // A fresh GUID keeps separate runs from sharing registry state.
            string key = "Software\\ucMonitorTests\\" + Guid.NewGuid().ToString("N");
            try
            {
                // With no project name, the record reads as missing and Get returns -1.
                SubFunc.SetProjectName(string.Empty);
                Assert.False(SubFunc.CheckRegistryRecord("APLinkState"));
                Assert.Equal(-1, SubFunc.GetRegistryRecord("APLinkState"));

                // Under the new key, a value that was never written reads as 0.
                SubFunc.SetProjectName(key);
                Assert.False(SubFunc.CheckRegistryRecord("APLinkState"));
                Assert.Equal(0, SubFunc.GetRegistryRecord("APLinkState"));

                SubFunc.SetRegistryRecord("APLinkState", 1);
                Assert.True(SubFunc.CheckRegistryRecord("APLinkState"));
                Assert.Equal(1, SubFunc.GetRegistryRecord("APLinkState"));

                // Check is true only for a nonzero value, so writing 0 makes it report false.
                SubFunc.SetRegistryRecord("APLinkState", 0);
                Assert.False(SubFunc.CheckRegistryRecord("APLinkState"));
            }
            finally
            {
                // The project name is reset so later tests do not inherit this key.
                SubFunc.SetProjectName(string.Empty);
                // Passing false means no exception is thrown if the key was never created.
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }
    }
}
