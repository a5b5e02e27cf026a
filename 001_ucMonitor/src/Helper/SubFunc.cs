/*
 * Reads and writes integer values under a per-project key in the current-user registry, and builds
 * command strings for the monitor library. SetProjectName must be called first. While the name is
 * empty, each registry helper returns its default without touching the registry: nothing for Set,
 * false for Check and -1 for Get. Get and Set create the key if it is missing, while Check only
 * opens it. The command builders fill in a MonitorCmd and return its ToString text. The hotkey
 * variant also attaches a JSON-serialized HotKeyItem.
 */
using System;
using System.Security.Cryptography;
using Monitor_Comm_Lib;
using ucMonitor.Helper;

namespace ucMonitor.Helper
{
    public static class SubFunc
    {
        static string sProjectName = string.Empty;

        public static void SetProjectName(string name)
        {
            sProjectName = name;
        }

        /// <summary>
        /// Returns true only when the value exists and converts to exactly 1. A missing value reads
        /// as 0 and gives false, and a value that cannot convert is logged and also gives false.
        /// </summary>
        public static bool CheckRegistryRecord(string name)
        {
            bool bRet = false;

            if(sProjectName == string.Empty)
            {
                return bRet;
            }

            Microsoft.Win32.RegistryKey AppKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sProjectName);

            if (AppKey == null)
            {
                return bRet;
            }

            try
            {
                if (Convert.ToUInt32(AppKey.GetValue(name, 0)) == 1)
                {
                    bRet = true;
                }

            }
            catch (Exception e)
            {
                LOGGER.LogData("CheckRegistryRecord " + name.ToString() + " error : " + e.Message);
            }

            AppKey.Close();
            return bRet; 
        }

        /// <summary>
        /// The key is opened writable and the value is always stored as a DWord, replacing any
        /// earlier value of another kind.
        /// </summary>
        public static void SetRegistryRecord(string name, int value)
        {
            if (sProjectName == string.Empty)
            {
                LOGGER.LogData("SetRegistryRecord return error, Bcz sProjectName is empty!!\n");
                return;
            }

            Microsoft.Win32.RegistryKey AppKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sProjectName, true);

            if (AppKey == null)
            {
                AppKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(sProjectName, true);
            }

            AppKey.SetValue(name, value, Microsoft.Win32.RegistryValueKind.DWord);
            AppKey.Close();
        }

        /// <summary>
        /// Returns -1 only when no project name is set. A missing value returns 0, so a caller
        /// cannot tell it apart from a stored 0.
        /// </summary>
        public static int GetRegistryRecord(string name)
        {
            int value = -1;

            if (sProjectName == string.Empty)
            {
                LOGGER.LogData("GetRegistryRecord return error, Bcz sProjectName is empty!!\n");
                return value;
            }

            Microsoft.Win32.RegistryKey AppKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sProjectName, true);

            if (AppKey == null)
            {
                AppKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(sProjectName, true);
            }

            // Unlike CheckRegistryRecord, this has no catch, so a stored value that cannot convert
            // to Int32 throws to the caller.
            value = Convert.ToInt32(AppKey.GetValue(name, 0));
            AppKey.Close();

            return value;
        }

        /// <summary>
        /// The defaults build a Set command with Normal action. For example, GetCmdString(5, 10)
        /// returns the text of a Set/Normal command for item 5 with value 10.
        /// </summary>
        static public string GetCmdString(int id, int value, CMD_Order order = CMD_Order.Set, CMD_Action action = CMD_Action.Normal)
        {
            return new MonitorCmd()
            {
                Cmd = order,
                Action = action, 
                ItemID = id,
                ItemValue = value
            }.ToString();
        }


        static public string GetHotKeyCmdString(int id, LIST_ITEMS value, CMD_Order order = CMD_Order.Set, CMD_Action act = CMD_Action.Normal)
        {
            // The combo fields come from com1ID and com2ID, the selections given at construction,
            // not from the current ComboSelect values.
            HotKeyItem item = new HotKeyItem()
            {
                Id = value.ReadID,
                Name = value.Name,
                Combo1Select = value.com1ID,
                Combo2Select = value.com2ID,
            };

            // ItemID is the separate id argument, while ItemValue repeats the row's ReadID.
            return new MonitorCmd()
            {
                Cmd = order,
                Action = act,
                ItemID = id,
                ItemValue = value.ReadID,
                ItemDataOrTemp = JsonFunc.Serialize(item),
            }.ToString();
        }

    }
}
