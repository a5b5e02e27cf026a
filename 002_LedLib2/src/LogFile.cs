using System;
using System.IO;

namespace LedLib2
{
    /// <summary>
    /// The library's event log: one line per call, written to m_logfile once a name is set;
    /// messages flagged true are marked as errors.
    /// </summary>
    public static class LogFile
    {
        public static string m_logfile = "";
        private static object lockObj = new object();

        /// <summary>
        /// Sets the default log name next to the assembly when no caller has set one yet.
        /// </summary>
        public static void IntialFileName()
        {
            if (String.IsNullOrEmpty(m_logfile))
            {
                m_logfile = Path.Combine(Path.GetDirectoryName(typeof(LogFile).Assembly.Location), "eventlog.txt");
            }
        }

        public static void wrLog(string sMsg, bool bErr = false)
        {
            if (String.IsNullOrEmpty(m_logfile))
            {
                return;
            }

            try
            {
                lock (lockObj)
                {
                    File.AppendAllText(m_logfile, String.Format("{0:yyyy/MM/dd HH:mm:ss.fff} {1}{2}{3}", DateTime.Now, bErr ? "[ERR] " : "", sMsg, Environment.NewLine));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
