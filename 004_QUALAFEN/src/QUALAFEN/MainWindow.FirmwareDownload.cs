/*
 * Handles part of the main window: the noise-cancel level and mic-mode buttons, the auto-update
 * toggle, launching programs, checking app and firmware versions, downloading firmware, and
 * importing gaming profiles from XML. Version checks empty or create a temp folder and fetch a
 * ver.ini file through HTTP_DL_LIB, and the completion callbacks read it into shared fields:
 * VerLCur, WebSize, FWVerLCur and FWWebSize. A firmware download starts from fw_download_Click,
 * which starts a one-second DispatcherTimer on the UI thread and runs FirmwareDload on a
 * background thread. FirmwareDload and the download callbacks write a step code to UpdateFWSetp,
 * and each timer tick reads that code to update the status label or end the flow. FirmwareDload
 * relies on CheckFWVer having finished first, because it decides from FWVerLCur and FWWebSize.
 * Profile import parses a chosen XML file, adds each profile to XHDList and GamingProfile, and
 * appends it to the gprofile_name document.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Text;
using System.Threading;
using System.Windows.Interop;
using System.Resources;
using System.IO;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Management;
using System.Xml;
using System.Diagnostics;
using Microsoft.Win32;
using System.ComponentModel;
using picker;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using QUALAFEN.Helper;
using static QUALAFEN.NativeMethods;
using static HTTP_LIB.HTTP_DL_LIB;
using HTTP_LIB;
using System.Windows.Threading;

namespace QUALAFEN
{
    public partial class MainWindow : Window
    {
        #region - Profiile -

        /// <summary>
        /// Clears the selected look from all five level buttons and their labels first, then marks
        /// only VeryWeek. When cmedia_support is not 1, nothing is written and every button is left
        /// showing as unselected.
        /// </summary>
        private void VeryWeek_Click(object sender, RoutedEventArgs e)
        {
            VeryStrong.Background = Strong.Background = MediumNC.Background = Week.Background = VeryWeek.Background = Col_Sel.Background;
            VeryStrong.Foreground = Strong.Foreground = MediumNC.Foreground = Week.Foreground = VeryWeek.Foreground = Col_Sel.Background;
            Vh.Foreground = H.Foreground = Med.Foreground = Low.Foreground = Vl.Foreground = Brushes.White;
            if (cmedia_support == 1)
            {
                // Index 0 of NC_LEVEL_VALUE is written through dllexp_SetRegValue slot 11, and the
                // matching key "0" is stored, so the hardware value and the saved key name the
                // same level.
                dllexp_SetRegValue(11, NC_LEVEL_VALUE[0]);
                Set_NCLevelKey("0");
                VeryWeek.Background = Col_Sel.Foreground;
                VeryWeek.Foreground = Col_Sel.Foreground;
                Vl.Foreground = Col_Sel.Foreground;
            }
        }

        /// <summary>
        /// Mic-mode selection follows the same reset-then-select pattern as the level buttons.
        /// Headset writes 2, Mic_user writes 1 and Mic_monitor writes 0, each to slot 10 and to the
        /// ENC key.
        /// </summary>
        private void Headset_Click(object sender, RoutedEventArgs e)
        {
            Mic_user.Background = Mic_monitor.Background = Headset.Background = Col_Sel.Background;
            Mic_user.Foreground = Mic_monitor.Foreground = Headset.Foreground = Col_Sel.Background;
            headset_mic1.Foreground = mic2.Foreground = mic3.Foreground = Brushes.White;
            // Hidden rather than Collapsed keeps the layout space of each on-indicator, so the
            // buttons do not shift as the selection changes.
            headset_mic1_on.Visibility = mic2_on.Visibility = mic3_on.Visibility = Visibility.Hidden;
            if (cmedia_support == 1)
            {
                dllexp_SetRegValue(10, 2);
                Set_ENCKey("2");
                Headset.Background = Col_Sel.Foreground;
                Headset.Foreground = Col_Sel.Foreground;
                headset_mic1.Foreground = Col_Sel.Foreground;
                headset_mic1_on.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Selects mode 1 the same way Headset_Click selects mode 2: it clears all three modes,
        /// then lights mic2 and mic2_on.
        /// </summary>
        private void Mic_user_Click(object sender, RoutedEventArgs e)
        {
            Mic_user.Background = Mic_monitor.Background = Headset.Background = Col_Sel.Background;
            Mic_user.Foreground = Mic_monitor.Foreground = Headset.Foreground = Col_Sel.Background;
            headset_mic1.Foreground = mic2.Foreground = mic3.Foreground = Brushes.White;
            headset_mic1_on.Visibility = mic2_on.Visibility = mic3_on.Visibility = Visibility.Hidden;
            if (cmedia_support == 1)
            {
                dllexp_SetRegValue(10, 1);
                Set_ENCKey("1");
                Mic_user.Background = Col_Sel.Foreground;
                Mic_user.Foreground = Col_Sel.Foreground;
                mic2.Foreground = Col_Sel.Foreground;
                mic2_on.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Selects mode 0, lighting mic3 and mic3_on after all three modes are cleared.
        /// </summary>
        private void Mic_monitor_Click(object sender, RoutedEventArgs e)
        {
            Mic_user.Background = Mic_monitor.Background = Headset.Background = Col_Sel.Background;
            Mic_user.Foreground = Mic_monitor.Foreground = Headset.Foreground = Col_Sel.Background;
            headset_mic1.Foreground = mic2.Foreground = mic3.Foreground = Brushes.White;
            headset_mic1_on.Visibility = mic2_on.Visibility = mic3_on.Visibility = Visibility.Hidden;
            if (cmedia_support == 1)
            {
                dllexp_SetRegValue(10, 0);
                Set_ENCKey("0");
                Mic_monitor.Background = Col_Sel.Foreground;
                Mic_monitor.Foreground = Col_Sel.Foreground;
                mic3.Foreground = Col_Sel.Foreground;
                mic3_on.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Toggles auto update. The current state is read back from the off button's background
        /// instead of a stored flag, and the new state is saved as "1" or "0" under the AutoUpdate
        /// key.
        /// </summary>
        private void AutoUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Brush does not overload ==, so this is a reference comparison. It is true only when
            // the same Col_Sel.Foreground instance was assigned to AutoUpdate_off earlier.
            if (AutoUpdate_off.Background == Col_Sel.Foreground)
            {
                AutoUpdate_on.Background = Col_Sel.Foreground;
                AutoUpdate_off.Background = Col_Sel.Background;
                FileAccessSet.SetAutoUpdate("OSDSidekick", "AutoUpdate", "1");
            }
            else
            {
                AutoUpdate_off.Background = Col_Sel.Foreground;
                AutoUpdate_on.Background = Col_Sel.Background;
                FileAccessSet.SetAutoUpdate("OSDSidekick", "AutoUpdate", "0");
            }

        }

        /// <summary>
        /// Launch Application
        /// </summary>
        /// <param name="Exe"></param>
        /// <param name="strCmd"></param>
        /// <param name="bWait"></param>
        /// <returns></returns>
        public static int LaunchApp(string Exe, string strCmd, bool bWait = false)
        {
            // With bWait set, the result is the process exit code. Without it, the result is 0
            // when Start reports a new process and 1 when it does not. If Start throws, the
            // exception is logged and 0 is returned.
            int _iRet = 0;
            bool bRetExe = true;
            Process _Exe = new Process();
            ProcessStartInfo _Start = new ProcessStartInfo();
            _Start.FileName = Exe;
            _Start.Arguments = strCmd;
            _Start.CreateNoWindow = false;
            // With UseShellExecute set, the shell resolves Exe, so it can be a file to open as
            // well as an executable.
            _Start.UseShellExecute = true;
            _Start.WindowStyle = ProcessWindowStyle.Normal;

            _Exe.StartInfo = _Start;
            try
            {
                bRetExe = _Exe.Start();
                if (bWait)
                {
                    _Exe.WaitForExit();
                    _iRet = _Exe.ExitCode;
                }
                else
                {
                    //Launch.exe fail(1)
                    _iRet = (bRetExe == true) ? 0 : 1;
                }
            }
            catch (Exception e)
            {
                App.log.wrLog("[ex574]: Launch Launch.exe fail, " + e.Message, EventLogLevel.Error, 0);
            }
            // Close releases the Process object's handle only; a started process keeps running.
            _Exe.Close();
            return _iRet;
        }

        /// <summary>
        /// Progress callback for the app ver.ini download; it does nothing.
        /// </summary>
        private void APVer_Fun(DL_Status_str DL_Str)
        {

        }
        /// <summary>
        /// Runs when the app ver.ini download finishes. It reads Info/Ver from the temp copy and
        /// shows it, or the localized "Unknow" when the key or file is missing. It then compares
        /// build dates with the registry version and sets VerLCur to 1 only when the web build is
        /// newer; it never clears VerLCur. Any exception ends the method silently, so the steps
        /// after the throw do not run.
        /// </summary>
        private void APVer_Cmp_Fun(DL_Status_str DL_Str)
        {
            try
            {
                // The capacity of 256 matches the nSize of 256 passed to GetPrivateProfileString,
                // which bounds the characters it can return.
                StringBuilder str = new StringBuilder(256);
                string filepath = System.IO.Path.GetTempPath() + CTool.AppName;
                string verfile = filepath + @"\ver.ini";
                WinAPI.GetPrivateProfileString("Info", "Ver", "unknown", str, 256, verfile);
                if (str.ToString() == "unknown")
                {
                    LastSoftwareBuild.Content = Lang_Obj.Get_Lang_Resource("Unknow");
                }
                else
                {
                    LastSoftwareBuild.Content = str.ToString();
                }
                int webbuild = FileAccessSet.GetBuildDate(str.ToString());
                int aprunver = FileAccessSet.GetBuildDate(FileAccessSet.GetRegVersion(CTool.AppName, "Version"));
                if (webbuild > aprunver)
                    VerLCur = 1;
                // str is reused here; GetPrivateProfileString overwrites its contents, and "0" is
                // returned when Size is absent.
                WinAPI.GetPrivateProfileString("Info", "Size", "0", str, 256, verfile);
                string sget = str.ToString();
                // TryParse sets WebSize to 0 when the text is not a whole number.
                long.TryParse(sget, out WebSize);
                // An update starts automatically only when the web build is newer and the stored
                // AutoUpdate value is exactly "1".
                if (VerLCur == 1 && FileAccessSet.GetAutoUpdate(CTool.AppName, "AutoUpdate") == "1")
                    AP_LiveUpdate_Click(null, null);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Prepares temp\AppName and requests ver.ini from the download server; APVer_Cmp_Fun
        /// handles the result when it arrives.
        /// </summary>
        public void CheckAPVer()
        {
            string pathString = System.IO.Path.GetTempPath() + CTool.AppName;
            string verfile = pathString + @"\ver.ini";
            string filename = pathString + @"\UpdPack.exe";
            DateTime dateday = DateTime.Now;
            if (System.IO.Directory.Exists(pathString))
            {
                // Attributes are reset to normal before emptying, so read-only files left by an
                // earlier run can be deleted. A failure to empty the folder is logged and the
                // download still goes ahead.
                FileAccessSet.SetAttriNormal(pathString);
                try
                {
                    FileAccessSet.EmptyFolder(pathString);
                }
                catch (Exception e)
                {
                    App.log.wrLog("[ex123] :" + e.Message, EventLogLevel.Error, 0);
                }
            }
            else
            {
                System.IO.Directory.CreateDirectory(pathString);
            }

            HTTP_LIB.HTTP_DL_LIB ver_check = new HTTP_LIB.HTTP_DL_LIB(APVer_Fun, APVer_Cmp_Fun);
            string server_add = "";
            server_add = ver_check.Get_DL_Server_Addr();
            // No separator is added between the server address and AppName, so the address from
            // Get_DL_Server_Addr must already end in one.
            server_add += CTool.AppName + "/" + "ver.ini";
            ver_check.Get_File_By_HTTP_Request(server_add, verfile);
        }
        private void FWVer_Fun(DL_Status_str DL_Str)
        {

        }
        /// <summary>
        /// Runs when the firmware ver.ini download finishes. It shows Info/Revision and sets
        /// FWVerLCur to 1 when that revision is above the monitor's current firmware version. It
        /// then reads Info/Size into FWWebSize, which FWDwn_Cmp_Fun later checks the download
        /// against.
        /// </summary>
        private void FWVer_Cmp_Fun(DL_Status_str DL_Str)
        {
            try
            {
                StringBuilder str = new StringBuilder(256);
                string filepath = System.IO.Path.GetTempPath() + CTool.AppName + "FW";
                string verfile = filepath + @"\ver.ini";

                WinAPI.GetPrivateProfileString("Info", "Revision", "unknown", str, 256, verfile);
                if (str.ToString() == "unknown")
                {
                    last_FirmwareVer.Content = Lang_Obj.Get_Lang_Resource("Unknow");
                }
                else
                {
                    last_FirmwareVer.Content = str.ToString();
                }

                ushort fwver = 0;
                fwver = GetUIValue.CurrentFirmwareVer;
                string s = str.ToString();
                // The first character is dropped and the rest is parsed as a ushort, so "V105"
                // becomes 105. "unknown" fails to parse, an empty value makes Remove throw, and
                // values above 65535 overflow. In each of these cases the catch leaves FWVerLCur
                // and FWWebSize unchanged.
                s = s.Remove(0, 1);
                ushort vver = Convert.ToUInt16(s);
                if (vver > fwver)
                    FWVerLCur = 1;
                WinAPI.GetPrivateProfileString("Info", "Size", "0", str, 256, verfile);
                string sget = str.ToString();
                long.TryParse(sget, out FWWebSize);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Same folder preparation as CheckAPVer, but in temp\AppName+"FW". The server path also
        /// includes the current monitor's win_name, so each monitor model reads its own ver.ini.
        /// The MonitorDev lookup is outside any try, so an index that is out of range throws to the
        /// caller.
        /// </summary>
        public void CheckFWVer()
        {
            string pathString = System.IO.Path.GetTempPath() + CTool.AppName + "FW";
            string verfile = pathString + @"\ver.ini";
            string filename = pathString + @"\FW.bin";
            StringBuilder str = new StringBuilder(256);
            DateTime dateday = DateTime.Now;
            if (System.IO.Directory.Exists(pathString))
            {
                FileAccessSet.SetAttriNormal(pathString);
                try
                {
                    FileAccessSet.EmptyFolder(pathString);
                }
                catch (Exception e)
                {
                    App.log.wrLog("[ex123] :" + e.Message, EventLogLevel.Error, 0);
                }
            }
            else
            {
                System.IO.Directory.CreateDirectory(pathString);
            }
            HTTP_LIB.HTTP_DL_LIB ver_check = new HTTP_LIB.HTTP_DL_LIB(FWVer_Fun, FWVer_Cmp_Fun);
            string scurstr = CTool.AppName + "FW" + "/" + MonitorDev[Current_Monitor_Index].win_name + "/" + "ver.ini";
            string server_add = "";
            server_add = ver_check.Get_DL_Server_Addr();
            server_add += scurstr;
            ver_check.Get_File_By_HTTP_Request(server_add, verfile);
        }

        /// <summary>
        /// Progress callback for the firmware download. It maps status 0 to -6, status 1 to 7, and
        /// statuses 3 and 4 to 3. Any other status leaves UpdateFWSetp as it was for the timer to
        /// read.
        /// </summary>
        private void FWDwn_Fun(DL_Status_str DL_Str)
        {
            switch (DL_Str.DL_Status)
            {
                case 0:
                    UpdateFWSetp = -6;
                    break;
                case 1:
                    UpdateFWSetp = 7;
                    break;
                case 3:
                    UpdateFWSetp = 3;
                    break;
                case 4:
                    UpdateFWSetp = 3;
                    break;
            }
        }
        /// <summary>
        /// Completion callback for the firmware download. It uses the same mapping as FWDwn_Fun,
        /// except that status 1 counts as done only if the byte total matches FWWebSize.
        /// </summary>
        private void FWDwn_Cmp_Fun(DL_Status_str DL_Str)
        {
            try
            {
                switch (DL_Str.DL_Status)
                {
                    case 0:
                        UpdateFWSetp = -6;
                        break;
                    case 1:
                        // The server's total must equal the Size from ver.ini. For example, a Size
                        // of 524288 with 524288 bytes to receive gives 7, and any other total
                        // gives -5, which the timer shows as a download failure.
                        if (DL_Str.TotalBytesToReceive == FWWebSize)
                        {
                            UpdateFWSetp = 7;
                        }
                        else
                        {
                            UpdateFWSetp = -5;
                        }
                        break;
                    case 3:
                        UpdateFWSetp = 3;
                        break;
                    case 4:
                        UpdateFWSetp = 3;
                        break;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Runs on the thread started by fw_download_Click, or through DoWebFWWork. It downloads
        /// FW.bin only when FWVerLCur says a newer revision exists; otherwise it sets a final step
        /// code straight away.
        /// </summary>
        public void FirmwareDload()
        {
            string pathString = System.IO.Path.GetTempPath() + CTool.AppName + "FW";
            string filename = pathString + @"\FW.bin";
            StringBuilder str = new StringBuilder(256);
            DateTime dateday = DateTime.Now;

            // Resetting to 0 clears the end state of a previous run; 0 has no case in the tick
            // handler, so no text is shown until a callback sets a new code.
            UpdateFWSetp = 0;
            if (FWVerLCur == 1)
            {
                bDLSuc = true;
                str = new StringBuilder(256);
                HTTP_LIB.HTTP_DL_LIB ver_check = new HTTP_LIB.HTTP_DL_LIB(FWDwn_Fun, FWDwn_Cmp_Fun);
                // Uses the same server path as CheckFWVer, with FW.bin in place of ver.ini, so the
                // binary comes from the current monitor's folder.
                string scurstr = CTool.AppName + "FW" + "/" + MonitorDev[Current_Monitor_Index].win_name +  "/" + "FW.bin";
                string server_add = "";
                server_add = ver_check.Get_DL_Server_Addr();
                server_add += scurstr;
                // A download that does not start reports no status, so it ends as a failed one
                // (-6): timerFWUpd stops and fw_download_Click can start it again.
                if (!ver_check.Get_File_By_HTTP_Request(server_add, filename))
                {
                    UpdateFWSetp = -6;
                }
            }
            else
                UpdateFWSetp = (FWWebSize == 0) ? -44 : 9;
        }

        /// <summary>
        /// Stores whether the download ended with status 1 before signaling dl_arEvent, so a thread
        /// waiting on the event reads the finished result.
        /// </summary>
        private void DL_UI_Completed_Callback(HTTP_DL_LIB.DL_Status_str Dl_status)
        {
            if (Dl_status.DL_Status == 1)
            {
                bDLSuc = true;
            }
            else
            {
                bDLSuc = false;
            }
            dl_arEvent.Set();
        }

        private void DL_UI_Callback(HTTP_DL_LIB.DL_Status_str Dl_status)
        {
        }

        /// <summary>
        /// BackgroundWorker entry point that runs FirmwareDload; its progress and completion
        /// handlers below do nothing.
        /// </summary>
        private void DoWebFWWork(object sender, DoWorkEventArgs e)
        {
            FirmwareDload();
        }

        private void DuringWebFWWork(object sender, ProgressChangedEventArgs e)
        {
        }

        private void AfterWebFWWork(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Runs once a second on the UI thread while a firmware download is in progress. It
        /// animates a trail of dots and turns the current UpdateFWSetp code into status text or a
        /// final action.
        /// </summary>
        private void timerFWUpd_Tick(object sender, EventArgs e)
        {
            string pathString = System.IO.Path.GetTempPath() + CTool.AppName;
            string filePath = pathString + "\\ver.ini";
            string filenamef = pathString + "\\UpdPack.exe";
            string dotstr = ".";
            string s1 = "";
            string s2 = "";
            string s3 = "";
            webfw_sec++;
            // Dots are counted before the reset below. webfw_sec 1 gives "..", 6 gives seven dots,
            // and 7 gives 7 % 7 = 0, so only "." is shown before the counter goes back to 0.
            for (int i = 0; i < (webfw_sec % 7); i++)
            {
                dotstr = (dotstr + ".");
            }
            if (webfw_sec == 7)
            {
                webfw_sec = 0;
            }
            // Positive codes only update the label and keep the timer running. The codes -2, -4,
            // -44, -5 and -6 stop the timer and show a warning; for -4, -44, -5 and -6 the error
            // is logged only when the box returns true. The codes 7, 8 and 9 also stop the timer.
            // The codes -51, -61, -62, -71 and -72 change only the text.
            switch (UpdateFWSetp)
            {
                case 1:
                    UpdateFWTime.Content = Lang_Obj.Get_Lang_Resource("Check_current_file") + " " + dotstr; break;
                case 2:
                    UpdateFWTime.Content = Lang_Obj.Get_Lang_Resource("Connect") + " " + dotstr;
                    break;
                case -2:
                    timerFWUpd.Stop();
                    s1 = Lang_Obj.Get_Lang_Resource("Disconnect");
                    s2 = Lang_Obj.Get_Lang_Resource("OK");
                    s3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    if (!CusMsgBox(s1, IconType.WARNING, BtnType.BTN_OK, s2, s3))
                    {
                        break;
                    }
                    break;
                case 3:
                    UpdateFWTime.Content = Lang_Obj.Get_Lang_Resource("Chcek_server_file") + " " + dotstr; break;
                case 4:
                    UpdateFWTime.Content = Lang_Obj.Get_Lang_Resource("Chcek_file_information") + " " + dotstr; break;
                case -4:
                    timerFWUpd.Stop();
                    s1 = Lang_Obj.Get_Lang_Resource("Check_server_file_fail");
                    s2 = Lang_Obj.Get_Lang_Resource("OK");
                    s3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    if (!CusMsgBox(s1, IconType.WARNING, BtnType.BTN_OK, s2, s3))
                    {
                        break;
                    }
                    App.log.wrLog("Can't download ver.ini !!\n", EventLogLevel.Error, 0);
                    break;
                case -44:
                    timerFWUpd.Stop();
                    s1 = Lang_Obj.Get_Lang_Resource("Have_no_data");
                    s2 = Lang_Obj.Get_Lang_Resource("OK");
                    s3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    if (!CusMsgBox(s1, IconType.WARNING, BtnType.BTN_OK, s2, s3))
                    {
                        break;
                    }
                    App.log.wrLog("Can't download ver.ini !!\n", EventLogLevel.Error, 0);
                    break;
                case 50:
                    UpdateFWTime.Content = Lang_Obj.Get_Lang_Resource("Check_current_file") + " " + dotstr; break;
                case 51:
                    UpdateFWTime.Content = Lang_Obj.Get_Lang_Resource("Check_current_file") + " " + dotstr; break;
                case -51:
                    UpdateFWTime.Content = ("Firmware size error" + dotstr); break;
                case 5:
                    UpdateFWTime.Content = (Lang_Obj.Get_Lang_Resource("Download_file") + " " + dotstr); break;
                case -5:
                    timerFWUpd.Stop();
                    s1 = Lang_Obj.Get_Lang_Resource("Download_file_fail");
                    s2 = Lang_Obj.Get_Lang_Resource("OK");
                    s3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    if (!CusMsgBox(s1, IconType.WARNING, BtnType.BTN_OK, s2, s3))
                    {
                        break;
                    }
                    App.log.wrLog("Can't download ver.ini !!\n", EventLogLevel.Error, 0);
                    break;
                case -61:
                    UpdateFWTime.Content = "Dwonload cross file fail " + dotstr; break;
                case -62:
                    UpdateFWTime.Content = (Lang_Obj.Get_Lang_Resource("Download_file_fail")); break;
                case -71:
                    UpdateFWTime.Content = "Dwonload profile file fail " + dotstr; break;
                case -72:
                    UpdateFWTime.Content = "profile size error" + dotstr; break;
                case 6:
                    UpdateFWTime.Content = (Lang_Obj.Get_Lang_Resource("Check file") + " " + dotstr); break;
                case 70:
                    UpdateFWTime.Content = "Check profile version " + dotstr; break;
                case 71:
                    UpdateFWTime.Content = "Dwonload profile file " + dotstr; break;
                case 72:
                    UpdateFWTime.Content = "Check profile size " + dotstr; break;
                case 60:
                    UpdateFWTime.Content = "Check cross version " + dotstr; break;
                case 61:
                    UpdateFWTime.Content = "Dwonload cross file " + dotstr; break;
                case 62:
                    UpdateFWTime.Content = "Check Cross size " + dotstr; break;

                case -6:
                    timerFWUpd.Stop();
                    s1 = Lang_Obj.Get_Lang_Resource("Check_server_file_fail");
                    s2 = Lang_Obj.Get_Lang_Resource("OK");
                    s3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    if (!CusMsgBox(s1, IconType.WARNING, BtnType.BTN_OK, s2, s3))
                    {
                        break;
                    }
                    App.log.wrLog("Can't download ver.ini !!\n", EventLogLevel.Error, 0);
                    break;
                case 7:
                    UpdateFWTime.Content = (Lang_Obj.Get_Lang_Resource("Downkload_OK") + "!!");
                    s1 = Lang_Obj.Get_Lang_Resource("MSG_SHOW2");
                    s2 = Lang_Obj.Get_Lang_Resource("OK");
                    s3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    // The timer is stopped before the message box, so a later tick cannot act on
                    // code 7 a second time.
                    timerFWUpd.Stop();
                    // ToShortDateString uses the current culture's format, so the stored LastCheck
                    // text depends on the user's locale.
                    string dateday = DateTime.Now.ToShortDateString();
                    FileAccessSet.SetAutoUpdate("OSDSidekickFW", "LastCheck", dateday);
                    // Code 7 is the only state that offers OK and Cancel. Cancel keeps the
                    // downloaded file, and OK passes its path on to the firmware update.
                    if (!CusMsgBox(s1, IconType.WARNING, BtnType.BTN_OK_CANCEL, s2, s3))
                    {
                        break;
                    }
                    // This path is the same one FirmwareDload wrote FW.bin to, so fw_update_Click
                    // uses the file just downloaded.
                    string str = System.IO.Path.GetTempPath() + CTool.AppName + "FW" + @"\FW.bin";
                    firmware_file.Text = str;
                    fw_update_Click(null, null);
                    break;
                case 8:
                    UpdateFWTime.Content = (Lang_Obj.Get_Lang_Resource("File_is_corrupt") + "!!");
                    timerFWUpd.Stop();
                    break;
                case 9:
                    UpdateFWTime.Content = (Lang_Obj.Get_Lang_Resource("Monitor_firmware_is_up_to_date") + "!!");
                    timerFWUpd.Stop();
                    break;
            }
        }

        private void fw_download_Click(object sender, RoutedEventArgs e)
        {
            // When the two strings match, an up-to-date box is shown. The method returns only if
            // that box returns true; otherwise the download still starts.
            if (FirmwareVer.ToString() == last_FirmwareVer.ToString())
            {
                string s1 = Lang_Obj.Get_Lang_Resource("Monitor_firmware_is_up_to_date");
                string s2 = Lang_Obj.Get_Lang_Resource("OK");
                string s3 = Lang_Obj.Get_Lang_Resource("Cancel");
                if (CusMsgBox(s1, IconType.WARNING, BtnType.BTN_OK, s2, s3))
                {
                    return;
                }
            }
            try
            {
                // timerFWUpd runs until the download ends (it stops on every end state), so a
                // second click meanwhile starts nothing.
                if (timerFWUpd != null && timerFWUpd.IsEnabled)
                {
                    return;
                }
                // A new DispatcherTimer is created on the UI thread, so its ticks can update
                // controls while FirmwareDload blocks only its own thread.
                timerFWUpd = new System.Windows.Threading.DispatcherTimer();
                timerFWUpd.Interval = TimeSpan.FromMilliseconds(1000);
                timerFWUpd.Tick += new EventHandler(timerFWUpd_Tick);
                // Resetting the counter starts the dot animation from its first frame for each
                // download.
                webfw_sec = 0;
                timerFWUpd.Start();
                UpdateFW_thread = new System.Threading.Thread(FirmwareDload);
                // A background thread does not keep the process alive, so closing the window does
                // not wait for a download in progress.
                UpdateFW_thread.IsBackground = true;
                UpdateFW_thread.Start();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Clicking the headset image acts as clicking the Headset button; the null event args are
        /// safe because the handler never reads them.
        /// </summary>
        private void head_b_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Headset_Click(Headset, null);
        }

        /// <summary>
        /// Forwards the mic2 image click to Mic_user_Click.
        /// </summary>
        private void mic2_b_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mic_user_Click(Mic_user, null);
        }

        /// <summary>
        /// Forwards the mic3 image click to Mic_monitor_Click.
        /// </summary>
        private void mic3_b_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mic_monitor_Click(Mic_monitor, null);
        }

        /// <summary>
        /// Turns one profile element into a GamingPage by matching each child element's name to a
        /// property; unknown element names are ignored. It then lists the profile in XHDList, adds
        /// it to GamingProfile and writes it into the gprofile_name document.
        /// </summary>
        private void Display_Profile_Nodes_Sub(XmlNode node)
        {
            GamingPage iPage = new GamingPage();
            KBBtnStyle_Sel CurSel = new KBBtnStyle_Sel();
            XmlNodeList nodeList = node.ChildNodes;
            foreach (XmlNode xn in nodeList)
            {
                string eleminfo = xn.Name;
                switch (eleminfo)
                {
                    case "SuperResolution":
                        // An empty SuperResolution is stored as "0" in both the page and the
                        // in-memory XML node.
                        if ((xn.InnerText == null) || (xn.InnerText == ""))
                        {
                            xn.InnerText = "0";
                        }
                        iPage.SuperResolution = xn.InnerText;
                        break;
                    case "PageTitle":
                        iPage.PageTitle = xn.InnerText;
                        break;
                    case "Brightness":
                        iPage.Brightness = xn.InnerText;
                        break;
                    case "Contrast":
                        iPage.Contrast = xn.InnerText;
                        break;
                    case "Sharpness":
                        iPage.Sharpness = xn.InnerText;
                        break;
                    case "BlackEQ":
                        iPage.BlackEQ = xn.InnerText;
                        break;
                    case "ColorVibrance":
                        iPage.ColorVibrance = xn.InnerText;
                        break;
                    case "LowBlueLight":
                        iPage.LowBlueLight = xn.InnerText;
                        break;
                    case "Gamma":
                        iPage.Gamma = xn.InnerText;
                        break;
                    case "ColorTemperature":
                        iPage.ColorTemp = xn.InnerText;
                        break;
                    case "OverDrive":
                        iPage.Overdrive = xn.InnerText;
                        break;
                    case "Dyac":
                        iPage.Dyac = xn.InnerText;
                        break;
                    case "FreeSync":
                        iPage.FreeSync = xn.InnerText;
                        break;
                    case "CrosshairIndex":
                        iPage.Crosshair_index = xn.InnerText;
                        break;
                    case "PIP_PBP_ON":
                        iPage.PIP_PBP_On = xn.InnerText;
                        break;
                    case "PBPSource":
                        iPage.PBPSource = xn.InnerText;
                        break;
                    case "PIPSize":
                        iPage.PIPSize = xn.InnerText;
                        break;
                    case "PIPLocation":
                        iPage.PIPLOcation = xn.InnerText;
                        break;
                    case "DisplySW":
                        iPage.DisplaySW = xn.InnerText;
                        break;
                    case "AudioSW":
                        iPage.AudioSW = xn.InnerText;
                        break;
                    case "DashBoardOn":
                        iPage.DashBoardOn = xn.InnerText;
                        break;
                    case "DashBoardLocation":
                        iPage.DashBoardLocation = xn.InnerText;
                        break;
                    case "CPUFreq":
                        iPage.CPUFreq = xn.InnerText;
                        break;
                    case "CPUTemp":
                        iPage.CPUTemp = xn.InnerText;
                        break;
                    case "CPUFan":
                        iPage.CPUFan = xn.InnerText;
                        break;
                    case "CPUUsage":
                        iPage.CPUUsage = xn.InnerText;
                        break;
                    case "GPUFreq":
                        iPage.GPUFreq = xn.InnerText;
                        break;
                    case "GPUTemp":
                        iPage.GPUTemp = xn.InnerText;
                        break;
                    case "GPUFan":
                        iPage.GPUFan = xn.InnerText;
                        break;
                    case "GPUUsage":
                        iPage.GPUUsage = xn.InnerText;
                        break;
                    //for mouse
                    case "MouseDPI":
                        iPage.MouseDPI = xn.InnerText;
                        break;
                    //for refresh rate
                    case "RefreshRate":
                        iPage.RereshRate = xn.InnerText;
                        break;
                    //Gaming Timer/Counter
                    case "GamingTimerOn":
                        iPage.GamingTimerOn = xn.InnerText;
                        break;
                    case "CountUpDown":
                        iPage.CountUPDown = xn.InnerText;
                        break;
                    case "Minute":
                        iPage.Minute = xn.InnerText;
                        break;
                    case "Second":
                        iPage.Second = xn.InnerText;
                        break;
                    case "GamingCounterOn":
                        iPage.GamingCounterOn = xn.InnerText;
                        break;
                    case "SelteviaLocation":
                        iPage.SelteviaLocation = xn.InnerText;
                        break;
                    case "LinkAP":
                        iPage.Link_AP_Name = xn.InnerText;
                        break;
                    case "tag":
                        // The file's tag text is ignored, and the page takes the running
                        // profile_index instead, so imported tags follow this session's numbering.
                        // Without a tag element, iPage.tag keeps its default.
                        iPage.tag = profile_index.ToString();
                        break;
                    default:
                        break;
                }
            }

            // PageTitle becomes the list caption and the last added title; tag0 ties the list item
            // to the same profile_index used for the saved element.
            CurSel.KB_Title = iPage.PageTitle;
            add_text_title = CurSel.KB_Title;
            CurSel.tag0 = profile_index.ToString();
            CurSel.tip = Lang_Obj.Get_Lang_Resource("profile_export");
            XHDList.Items.Add(CurSel);
            XHDList.Items.Refresh();
            GamingProfile.Add(iPage);
            // The whole profile file is loaded and saved again for every imported profile, so each
            // one is stored even if a later profile fails.
            doc_page = new XmlDataDocument();
            doc_page.Load(System.IO.Path.Combine(Environment.CurrentDirectory, gprofile_name));

            //add new node
            XmlNode root = doc_page.DocumentElement;
            //create new node			
            XmlElement newNode = doc_page.CreateElement(string.Empty, "user_" + profile_index, string.Empty);
            add_a_single_page(newNode, iPage);
            root.AppendChild(newNode);
            doc_page.Save(gprofile_name);
            user_profile_count++;   //for user defined name counter
        }

        /// <summary>
        /// Treats every child of the root as one profile. profile_index is incremented after each
        /// profile, so each one gets the next index.
        /// </summary>
        private void Display_Profile_Nodes(XmlNode node)
        {
            XmlNodeList nodeList = node.ChildNodes;
            foreach (XmlNode xn in nodeList)
            {
                Display_Profile_Nodes_Sub(xn);
                profile_index++;
            }
        }

        public void Profile_Input_a_node(String node_name)
        {
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                // Without a resolver, external resources referenced by the file are not fetched
                // during Load.
                xmldoc.XmlResolver = null;
                // Path.Combine returns node_name unchanged when it is absolute, as it is when
                // Profiile_Input builds it from the selected folder.
                xmldoc.Load(System.IO.Path.Combine(Environment.CurrentDirectory, node_name));
                XmlNode rootNode = xmldoc.DocumentElement;

                Display_Profile_Nodes(rootNode);
                WaitForProcess();
            }
            catch
            {
                // Any failure, whether during load, parsing or a single profile's processing,
                // shows Data_Error. Profiles added before the failure stay in the list and the
                // file.
                string s1 = Lang_Obj.Get_Lang_Resource("Data_Error");
                string s2 = Lang_Obj.Get_Lang_Resource("OK");
                string s3 = Lang_Obj.Get_Lang_Resource("Cancel");
                if (!CusMsgBox(s1, IconType.WARNING, BtnType.BTN_OK, s2, s3))
                {
                    return;
                }
            }
        }


        /// <summary>
        /// Lets the user pick a profile file from the Profile folder and imports it through
        /// Profile_Input_a_node.
        /// </summary>
        private void Profiile_Input(object sender, RoutedEventArgs e)
        {
            KBBtnStyle_Sel CurSel = new KBBtnStyle_Sel();
            try
            {
                string curDir = CurrentPath + "Profile" + "\\";
                filePicker fselector = new filePicker();
                fselector.FileFilter = "*.*";
                fselector.bgColor = "0";
                fselector.DefaultPath = curDir;
                var result = fselector.ShowDialog();    //popup the windows           
                if (result == true)
                {
                    fselector.GetSelectedItems();
                    // An empty selection imports nothing, even when the dialog returns true.
                    if (fselector.SelectedFiles != "")
                    {
                        // The selected folder and file name are joined with a backslash to give
                        // the full path for import.
                        string node_name = fselector.SelectFolder + "\\" + fselector.SelectedFiles;
                        Profile_Input_a_node(node_name);
                    }
                }
            }
            catch
            {
                string s1 = Lang_Obj.Get_Lang_Resource("Data_Error");
                string s2 = Lang_Obj.Get_Lang_Resource("OK");
                string s3 = Lang_Obj.Get_Lang_Resource("Cancel");
                if (!CusMsgBox(s1, IconType.WARNING, BtnType.BTN_OK, s2, s3))
                {
                    return;
                }
            }
        }
    }
    #endregion
}
