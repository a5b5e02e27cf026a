/*
 * Holds process-wide static settings and the shared log, and starts external programs through the
 * shell, optionally waiting for them to finish and reporting their exit code.
 */
using System;
using System.Windows;

namespace QUALAFEN
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string g_Desc = "";
        public static int skin_color = 0;//tag code monitor outlook
        public static UInt32[] iColor = { 0xff00a5ff, 0xffff6400, 0xff7dff00, 0xffff0000 };
        public static string CurLangId = "";//For Multi-Language
        public static int backgroung = 0;
        /// <summary>
        /// Assigned only in the App constructor, so the error logging in LaunchApp needs the App
        /// instance to have been created first.
        /// </summary>
        public static Helper.LogFile log;

        /// <summary>
        /// The log is opened before the main window is created, so every wrLog call has it.
        /// </summary>
        public App()
        {
            log = new Helper.LogFile(CTool.AppName, AppDomain.CurrentDomain.BaseDirectory);
        }
        /// <summary>
        /// Returns the child's exit code when bWait is true. Otherwise it returns 0 if Start
        /// reported a started process and 1 if not. When Start or WaitForExit throws, the message
        /// is logged and 0 is returned, because iRet keeps its initial value.
        /// </summary>
        public static int LaunchApp(string Exe, string strCmd, bool bWait = false)
        {
            int iRet = 0;
            bool bResult = true;
            var prc = new System.Diagnostics.Process();
            var startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.FileName = Exe;
            startInfo.Arguments = strCmd;
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = true;
            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
            prc.StartInfo = startInfo;

            try
            {
                bResult = prc.Start();
                if (bWait)
                {
                    prc.WaitForExit();
                    iRet = prc.ExitCode;
                }
                else
                {
                    iRet = (bResult) ? 0 : 1;
                }
            }
            catch (Exception ex)
            {
                log.wrLog(string.Format("[ex574]: Launch Launch.exe fail, {0}", ex.Message), Helper.EventLogLevel.Error, 0);
            }

            // Close frees the Process object's resources only; a program started without waiting
            // keeps running.
            prc.Close();
            return iRet;
        }
    }
}
