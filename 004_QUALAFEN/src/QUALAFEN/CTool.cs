using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Controls;

namespace QUALAFEN
{
    public static class CTool
    {
        /// <summary>
        /// Name of the program's registry key, update folder and temp folder.
        /// </summary>
        public const string AppName = "OSDSidekick";
    }

    public static class WinAPI
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);
    }

    public static class LogWriter
    {
        public static void LogWrite(string msg)
        {
            App.log.wrLog(msg, Helper.EventLogLevel.Info);
        }
    }

    public enum IconType
    {
        WARNING
    }

    public enum BtnType
    {
        BTN_OK,
        BTN_OK_CANCEL
    }

    /// <summary>
    /// The busy indicator shown on the Loading cover while the monitor is read.
    /// </summary>
    public class SprocketControl : ProgressBar
    {
        public SprocketControl()
        {
            IsIndeterminate = true;
        }
    }
}
