/*
 * Static helpers for file-system clean-up, a network presence check, build-number parsing, and
 * reading or writing values under per-application registry keys in HKLM. Every registry method
 * follows one pattern: open the key built from the Apinfo path plus APName (or the parent key for
 * colour), read or write one value, log any exception through App.log, and close the key in
 * finally. None of the registry methods raises to the caller; reads fall back to an empty string
 * or 0, and writes are skipped.
 */
using System;
using System.Windows;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Interop;
using System.Collections.Generic;
using Microsoft.Win32;

namespace QUALAFEN.Helper
{
    public class FileAccessSet
    {

        //取消資料夾內檔案,子資料夾內檔案的唯讀屬性
        public static void SetAttriNormal(string folder)
        {
            //子資料夾
            DirectoryInfo thisFolder = new DirectoryInfo(folder);
            // Recurses depth-first, so files in nested subfolders are reset before this folder's
            // own files; folder attributes themselves are left as they are.
            foreach (DirectoryInfo childFolder in thisFolder.GetDirectories())
            {
                SetAttriNormal(childFolder.FullName);
            }

            //檔案
            foreach (FileInfo fInfo in thisFolder.GetFiles())
            {
                // Setting Normal replaces all attribute flags on the file, read-only included.
                fInfo.Attributes = FileAttributes.Normal;
            }
        }

        //刪除資料夾內所有檔案及子資料夾
        public static void EmptyFolder(string fPath)
        {
            // A missing folder is a no-op, not an error.
            if (!Directory.Exists(fPath))
                return;

            DirectoryInfo thisFolder = new DirectoryInfo(fPath);
            //檔案
            foreach (FileInfo fileInfo in thisFolder.GetFiles())
            {
                // Each delete is tried on its own, so one locked file is logged and skipped while
                // the rest are still removed.
                try
                {
                    fileInfo.Delete();
                }
                catch (Exception ex)
                {
                    App.log.wrLog("[ex113] " + ex.Message, EventLogLevel.Error);
                }
            }
            //資料夾
            foreach (DirectoryInfo childFolder in thisFolder.GetDirectories())
            {
                try
                {
                    // Recursive delete removes the whole subtree; a failure is logged and the loop
                    // moves on to the next subfolder.
                    childFolder.Delete(true);
                }
                catch (Exception ex)
                {
                    App.log.wrLog("[ex114] " + ex.Message, EventLogLevel.Error);
                }
            }

        }

        //檢查是否可連線
        public static bool CheckWebConnect()
        {
            bool rst = false;

            // Only reports whether any network interface is up; no request is made, so true does
            // not prove a server can be reached.
            rst = NetworkInterface.GetIsNetworkAvailable();

            return rst;
        }

        //將Check_Font時間轉成int類型
        public static int GetBuildDate(string strDate)
        {
            // Turns a version-like string into one integer by dropping its first character and all
            // dots; empty and null both give -1.
            int iBuildDate = 0;

            if ((strDate != "") && (strDate != null))
            {
                string strBuildDate = strDate.Remove(0, 1);

                // A 9-character remainder has a one-digit last field, which gets padded to two
                // digits. Example: "x1234.56.7" becomes "1234.56.7", then "1234.56.07", then
                // 12345607.
                if (strBuildDate.Length == 9)
                {
                    strBuildDate = strBuildDate.Insert(8, "0");
                }
                strBuildDate = strBuildDate.Replace(".", "");

                // Any non-digit text left after the dots are removed makes Convert.ToInt32 throw,
                // and this method does not catch it.
                iBuildDate = Convert.ToInt32(strBuildDate);
            }
            else
                return -1;

            return iBuildDate;
        }

        //取得上一次詢問更新時間
        public static string GetAutoUpdate(string APName, string Value_Name)
        {
            string rst = "";
            string strKey = @"Software\Norrano\AppCenter\Apinfo\" + APName;
            RegistryKey tRegKey = Microsoft.Win32.Registry.LocalMachine;

            // A missing key, a missing value and a failed read all return an empty string.
            try
            {
                tRegKey = tRegKey.OpenSubKey(strKey);
                if (tRegKey != null)
                {
                    // The string cast throws if the stored value has another registry type; the
                    // catch turns that into an empty result.
                    rst = ((string)tRegKey.GetValue(Value_Name, ""));
                }
            }
            catch (Exception ex)
            {
                App.log.wrLog("FileAccessSet : GetAutoUpdate fail", EventLogLevel.Error);
                App.log.wrLog(ex.Message, EventLogLevel.Error);
                rst = "";
            }
            finally
            {
                if (tRegKey != null)
                    tRegKey.Close();
            }
            return rst;
        }

        //設定上一次詢問更新時間
        public static void SetAutoUpdate(string APName, string Value_Name, String newValue)
        {
            string strKey = @"Software\Norrano\AppCenter\Apinfo\" + APName;
            RegistryKey tRegKey = Microsoft.Win32.Registry.LocalMachine;
            try
            {
                // ReadWriteSubTree opens the key for writing; if the key does not exist, nothing
                // is created and no value is written.
                tRegKey = tRegKey.OpenSubKey(strKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (tRegKey != null)
                {
                    tRegKey.SetValue(Value_Name, newValue);
                }
            }
            catch (Exception ex)
            {
                // Write failures, such as missing rights under HKLM, are only logged, so callers
                // cannot tell whether the value was stored.
                App.log.wrLog("FileAccessSet : SetAutoUpdate fail", EventLogLevel.Error);
                App.log.wrLog(ex.Message, EventLogLevel.Error);
            }
            finally
            {
                if (tRegKey != null)
                    tRegKey.Close();
            }
        }

        /// <summary>
        /// Same lookup as GetAutoUpdate, with the value name passed as key.
        /// </summary>
        public static string GetRegVersion(string APName, string key)
        {
            string rst = "";
            string strKey = @"Software\Norrano\AppCenter\Apinfo\" + APName;
            RegistryKey tRegKey = Microsoft.Win32.Registry.LocalMachine;

            try
            {
                tRegKey = tRegKey.OpenSubKey(strKey);
                if (tRegKey != null)
                {
                    rst = ((string)tRegKey.GetValue(key, ""));
                }
            }
            catch (Exception ex)
            {
                App.log.wrLog("FileAccessSet : GetRegVersion fail", EventLogLevel.Error);
                App.log.wrLog(ex.Message, EventLogLevel.Error);
                rst = "";
            }
            finally
            {
                if (tRegKey != null)
                    tRegKey.Close();
            }
            return rst;
        }

        //取得上一次選擇的配色
        public static int GetRegColor()
        {
            int rst = 0;
            // Colour is stored once on the parent key, not under an Apinfo subkey.
            string strKey = @"Software\Norrano\AppCenter\";
            RegistryKey tRegKey = Microsoft.Win32.Registry.LocalMachine;

            try
            {
                tRegKey = tRegKey.OpenSubKey(strKey);
                if (tRegKey != null)
                {
                    // A stored DWORD unboxes to int; if the value is absent, the default "" fails
                    // the int cast and the catch returns 0, so 0 also means no stored colour.
                    rst = ((int)tRegKey.GetValue("color", ""));
                }
            }
            catch (Exception ex)
            {
                App.log.wrLog("FileAccessSet : GetRegColor fail", EventLogLevel.Error);
                App.log.wrLog(ex.Message, EventLogLevel.Error);
                rst = 0;
            }
            finally
            {
                if (tRegKey != null)
                    tRegKey.Close();
            }
            return rst;
        }

        /// <summary>
        /// Reads the fixed lastAsk value that SetRegLastAsk writes.
        /// </summary>
        public static string GetRegLastAsk(string APName)
        {
            string rst = "";
            string strKey = @"Software\Norrano\AppCenter\Apinfo\" + APName;
            RegistryKey tRegKey = Microsoft.Win32.Registry.LocalMachine;

            try
            {
                tRegKey = tRegKey.OpenSubKey(strKey);
                if (tRegKey != null)
                {
                    rst = ((string)tRegKey.GetValue("lastAsk", ""));
                }
            }
            catch (Exception ex)
            {
                App.log.wrLog("FileAccessSet : GetRegLastAsk fail", EventLogLevel.Error);
                App.log.wrLog(ex.Message, EventLogLevel.Error);
                rst = "";
            }
            finally
            {
                if (tRegKey != null)
                    tRegKey.Close();
            }
            return rst;
        }

        //設定最晚一次詢問更新
        public static void SetRegLastAsk(string APName, String newValue)
        {
            string strKey = @"Software\Norrano\AppCenter\Apinfo\" + APName;
            RegistryKey tRegKey = Microsoft.Win32.Registry.LocalMachine;
            try
            {
                tRegKey = tRegKey.OpenSubKey(strKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (tRegKey != null)
                {
                    // Like SetAutoUpdate, this writes nothing when the application's key is
                    // absent.
                    tRegKey.SetValue("lastAsk", newValue);
                }
            }
            catch (Exception ex)
            {
                App.log.wrLog("FileAccessSet : SetRegLastAsk fail", EventLogLevel.Error);
                App.log.wrLog(ex.Message, EventLogLevel.Error);
            }
            finally
            {
                if (tRegKey != null)
                    tRegKey.Close();
            }
        }
        

    }
}
