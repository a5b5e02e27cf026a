/*
 * Writes timestamped diagnostic lines to as many as three outputs, chosen by a bit mask read from
 * the current user's registry. CheckDbgLevel must run first, because it records the assembly's
 * folder and loads the mask. Until it runs the mask is 0, so LogData returns at once. Each message
 * gets a tag, an HH:mm:ss time and the calling member's name, which CallerMemberName fills in.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
namespace ucMonitor.Helper
{
    static class LOGGER
    {
        /// <summary>
        /// Bit 0x01 selects the event log, 0x10 a daily text file in the assembly folder and 0x100
        /// Trace. For example, 0x111 turns on all three.
        /// </summary>
        static UInt32 DbgLevel = 0;
        static string CurrentPath = string.Empty; // no "\"

        public static void CheckDbgLevel()
        {
            CurrentPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // The path is cut at the last backslash, so CurrentPath holds the folder without a
            // trailing separator.
            int index = CurrentPath.LastIndexOf('\\');
            CurrentPath = CurrentPath.Substring(0, index);

            RegistryKey AppKey = Registry.CurrentUser.OpenSubKey(GDefine.RegistryPath);

            if (AppKey == null)
            {
                return;
            }

            try
            {
                // A missing value reads as 0. If conversion fails, DbgLevel keeps its old value,
                // and while that is 0 the error message below is dropped.
                DbgLevel = Convert.ToUInt32(AppKey.GetValue(GDefine.DbgLevel,0));
            }
            catch (Exception e)
            {
                LogData("CheckDbgOutput error : " + e.Message);
            }
        }

        public static void LogData(String log, [CallerMemberName]string memberName = "")
        {
            if (DbgLevel == 0)
                return;

            string mTime = DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00") + ":" + DateTime.Now.Second.ToString("00");
            log = "[Sidekick] " + mTime + " [" + memberName + "] " + log;

            if ((DbgLevel & 0x01) != 0)
            {
                string sSource = "Application";

                // The source is registered under the Application log on first use, before the
                // first entry is written.
                if (!EventLog.SourceExists(GDefine.AppName))
                    EventLog.CreateEventSource(GDefine.AppName, sSource);

                try { EventLog.WriteEntry(GDefine.AppName, log, EventLogEntryType.Information); }
                catch (Exception e) { EventLog.WriteEntry(GDefine.AppName, "Write eventlog failed - " + e.Message, EventLogEntryType.Error); }
            }

            if ((DbgLevel & 0x10) != 0)
            {

                string logPath = CurrentPath;
                // The file name carries the date as yyyyMMdd, so each day's lines go to a separate
                // file that is appended to.
                string fileName = "ucMonitor" + DateTime.Now.ToString("yyyyMMdd") + ".txt";

                if (!System.IO.Directory.Exists(logPath))
                    System.IO.Directory.CreateDirectory(logPath);

                logPath = CurrentPath + @"\" + fileName;

                if (!System.IO.File.Exists(logPath))
                    System.IO.File.Create(logPath).Close();

                using (StreamWriter sw = System.IO.File.AppendText(logPath))
                {
                    sw.WriteLine(log);
                }
            }
            if ((DbgLevel & 0x100) != 0)
                Trace.WriteLine(log);



        }
    }
}
