/*
 * Handles a group of main-window events: the hotkey labels, active noise cancelling and its level
 * (both set through register writes), picking and editing one of three crosshair styles, and a
 * background download for a self-update. A crosshair style button stores the button name in
 * cross_hair_select, sends a three-byte OSD command and moves the highlight; Cross_Edit_Click
 * reads that name, opens the modal Crosshair editor with the device handles and the paused timer1,
 * then copies the editor's current_temp.png into a "C"+Soc_num profile folder. AP_LiveUpdate_Click
 * starts a 100 ms DispatcherTimer and a background thread running LiveUpdateAP. The download
 * callbacks write the shared UpdateAPSetp step code, and each tick reads it to animate the status
 * text or to stop and report. The timer's Tag is "0" when a Button started the update, and only
 * then does the tick show dialogs.
 */
using System;
using System.Windows;
using QUALAFEN.Helper;
using System.Windows.Input;
using System.Windows.Controls;
using Color = System.Windows.Media.Color;
using Brushes = System.Windows.Media.Brushes;
using HTTP_LIB;
using System.Management;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using System.ComponentModel;
using Point = System.Windows.Point;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Drawing;
using MessageBox = System.Windows.MessageBox;
using Rectangle = System.Drawing.Rectangle;
using System.Windows.Media;
using System.Windows.Threading;

namespace QUALAFEN
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {        
        /// <summary>
        /// Sets the arrow cursor only when the label being left has a Tag equal to the selected
        /// hotkey index. Leaving any other label keeps the cursor as it is. The sender must be a
        /// Label with a non-null Tag, or the comparison throws a NullReferenceException.
        /// </summary>
        private void alt_ctrl_shift_MouseLeave(object sender, MouseEventArgs e)
        {
            Label pressKey = sender as Label;
            string index_tag = HotKeyList_Select.ToString();
            if (index_tag == pressKey.Tag.ToString())
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Toggles noise cancelling through register 12, and only when cmedia_support is 1. Any
        /// value other than 1 counts as off: reading 3 (or 0) writes 1, sends DSP key "1" and
        /// highlights ANC_on. Reading 1 writes 3, sends key "2" and highlights ANC_off.
        /// </summary>
        private void ANC_Click(object sender, RoutedEventArgs e)
        {
            if (cmedia_support == 1)
            {
                uint value_index = dllexp_GetRegValue(12);
                if (value_index != 1)
                {
                    dllexp_SetRegValue(12, 1);
                    Set_DSPKey("1");
                    ANC_on.Background = Col_Sel.Foreground;
                    ANC_off.Background = Col_Sel.Background;
                }
                else
                {
                    dllexp_SetRegValue(12, 3);
                    Set_DSPKey("2");
                    ANC_off.Background = Col_Sel.Foreground;
                    ANC_on.Background = Col_Sel.Background;
                }
            }
        }

        /// <summary>
        /// The pressed flag is set before Select_Left_HotKey runs, so it already reads 1 while that
        /// method runs.
        /// </summary>
        private void left_hotk_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            left_hotk_down = 1;
            Select_Left_HotKey(sender);
        }

        /// <summary>
        /// Same order as the left handler: the flag is set first, then Select_Right_HotKey runs.
        /// </summary>
        private void right_hotk_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            right_hotk_down = 1;
            Select_Right_HotKey(sender);
        }

        /// <summary>
        /// The button's Name picks the style and is stored in cross_hair_select, which
        /// Cross_Edit_Click later reads. Every case sends an OSD command with the same first two
        /// bytes; only the third byte changes (2, 3 or 4 for Cross1 to Cross3).
        /// </summary>
        private void Cross2_MouseDown(object sender, RoutedEventArgs e)
        {
            // If the name matches no case, the array keeps its default zeros, no OSD command is
            // sent, and the index saved at the end becomes "0".
            byte[] before = new byte[3];
            Button btn = sender as Button;

            string tag = btn.Name.ToString();
            cross_hair_select = tag;
            switch (tag)
            {
                case "Cross1":
                    {
                        // Each case clears the crosshair images first, and only then sets the
                        // chosen style's border and pressed image.
                        Clear_CrossImg();

                        before[0] = 0xe0;
                        before[1] = 0x37;
                        before[2] = 0x2;
                        // Sends the three bytes held in before to the monitor's OSD.
                        SetOSD(3, before);                        

                        Crosshair_on.Background = Col_Sel.Foreground;
                        Crosshair_off.Background = Col_Sel.Background;
                        crosshair_label.Foreground = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125));

                        // The chosen style gets a 1-pixel white border and its pressed image; the
                        // borders of the other three, including cro4, are set to null.
                        cro1.BorderBrush = Brushes.White;
                        cro1.BorderThickness = new Thickness(1, 1, 1, 1);
                        Cross1_img.Source = cross1_click_bk_img;

                        cro2.BorderBrush =  null;                        
                        cro3.BorderBrush = null;
                        cro4.BorderBrush = null;
                    }
                    break;
                case "Cross2":
                    {
                        Clear_CrossImg();

                        before[0] = 0xe0;
                        before[1] = 0x37;
                        before[2] = 0x3;
                        SetOSD(3, before);

                        Crosshair_on.Background = Col_Sel.Foreground;
                        Crosshair_off.Foreground = Brushes.White;                        
                        crosshair_label.Foreground = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125));

                        cro2.BorderBrush = Brushes.White;
                        cro2.BorderThickness = new Thickness(1, 1, 1, 1);
                        Cross2_img.Source = cross2_click_bk_img;
                        
                        cro1.BorderBrush = null;                        
                        cro3.BorderBrush = null;
                        cro4.BorderBrush = null;
                    }
                    break;
                case "Cross3":
                    {
                        Clear_CrossImg();

                        before[0] = 0xe0;
                        before[1] = 0x37;
                        before[2] = 0x4;
                        SetOSD(3, before);

                        Crosshair_on.Background = Col_Sel.Foreground;
                        Crosshair_off.Background = Col_Sel.Background;                        
                        crosshair_label.Foreground = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125));

                        cro3.BorderBrush = Brushes.White;
                        cro3.BorderThickness = new Thickness(1, 1, 1, 1);
                        Cross3_img.Source = cross3_click_bk_img;

                        cro1.BorderBrush = null;
                        cro2.BorderBrush = null;                        
                        cro4.BorderBrush = null;
                    }
                    break;
                default:
                    break;
            }
            // The third command byte becomes the current style index, stored as a string on
            // CurrentPage and as a byte. Example: Cross2 gives "3" and 3.
            CurrentPage.Crosshair_index = before[2].ToString();
            current_crosshair_index = before[2];
        }

        /// <summary>
        /// Only runs after a style button has set cross_hair_select to Cross1, Cross2 or Cross3.
        /// </summary>
        private void Cross_Edit_Click(object sender, RoutedEventArgs e)
        {
            if (cross_hair_select != "Cross1" && cross_hair_select != "Cross2" && cross_hair_select != "Cross3")
                return;
            Crosshair crossWin = new Crosshair();
            // A fixed value handed to the editor before it opens.
            crossWin.tm_i = 80;

            // The editor's StyleNum counts from zero: Cross1 is 0, Cross2 is 1 and Cross3 is 2.
            switch (cross_hair_select)
            {
                case "Cross1":
                    crossWin.StyleNum = 0;
                    break;
                case "Cross2":
                    crossWin.StyleNum = 1;
                    break;
                case "Cross3":
                    crossWin.StyleNum = 2;
                    break;
                default:
                    break;
            }

            // FooClosed is attached before ShowDialog, so it runs when the editor window closes.
            crossWin.Closed += new EventHandler(FooClosed);
            crossWin.dev = dev;
            crossWin.dev_realtek = dev_realtek;
            crossWin.dev_genesys = dev_genesys;
            crossWin.VIA_Realtek = VIA_RealTek;
            crossWin.dev_MTK = MTK_I2C;
            // timer1 is stopped while the modal editor is open, and the editor gets the same timer
            // and running flag. The code below restarts it only on the valid Soc_num path.
            if (timer1_is_running == 1)
            {
                timer1.Stop();
            }
            crossWin.timer1 = timer1;
            crossWin.timer1_is_running = timer1_is_running;
            // Blocks until the editor closes. Everything after this expects the editor's output as
            // current_temp.png in the working directory.
            crossWin.ShowDialog();

            // Records how far the file swap got, so the catch block knows what to repair: 0 means
            // nothing changed, 1 means the old _1.png was deleted, 2 means the new _1.png was
            // copied in.
            int write_way_pic = 0;            
            // Soc_num is valid only from 1 to MonitorDev.Count. Valid: the style buttons and
            // borders are shown and the image-only previews hidden. Otherwise it is the other way
            // round.
            if ((MonitorDev[Current_Monitor_Index].Soc_num != 0) &&
                (MonitorDev[Current_Monitor_Index].Soc_num <= MonitorDev.Count))
            {
                // GENESYS 不能下OSD, 但可以 Update cross file, 開此區塊要 check soc_num 是否齊全.
                Cross1_img.Visibility = Visibility.Hidden;
                Cross2_img.Visibility = Visibility.Hidden;
                Cross3_img.Visibility = Visibility.Hidden;
                Cross1.Visibility = Visibility.Visible;
                cro1.Visibility = Visibility.Visible;
                Cross2.Visibility = Visibility.Visible;
                cro2.Visibility = Visibility.Visible;
                Cross3.Visibility = Visibility.Visible;
                cro3.Visibility = Visibility.Visible;
            }
            else
            {
                Cross1.Visibility = Visibility.Hidden;
                cro1.Visibility = Visibility.Hidden;
                Cross2.Visibility = Visibility.Hidden;
                cro2.Visibility = Visibility.Hidden;
                Cross3.Visibility = Visibility.Hidden;
                cro3.Visibility = Visibility.Hidden;
                Cross1_img.Visibility = Visibility.Visible;
                Cross2_img.Visibility = Visibility.Visible;
                Cross3_img.Visibility = Visibility.Visible;
            }               

            // Any exception in the file swap goes to the catch below, which uses write_way_pic to
            // rebuild the preview.
            try
            {
                // The profile folder name comes from the SoC number, e.g. Soc_num 2 gives "C2",
                // with files such as CurrentPath + "C2\Cross2_1.png". The plain concatenation
                // needs CurrentPath to end with a directory separator, so that it names the same
                // folder as the Path.Combine result.
                String change_profile = "C" + (MonitorDev[Current_Monitor_Index].Soc_num).ToString();
                if ((MonitorDev[Current_Monitor_Index].Soc_num != 0) &&
                    (MonitorDev[Current_Monitor_Index].Soc_num <= MonitorDev.Count))
                {
                    string path = System.IO.Path.Combine(CurrentPath, change_profile);
                    if (!System.IO.Directory.Exists(CurrentPath + change_profile))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }
                    // Clears the attributes first so a read-only leftover _1.png can still be
                    // deleted; write_way_pic moves to 1 before the delete.
                    if (File.Exists(CurrentPath + change_profile + "\\" + cross_hair_select + "_1.png"))
                    {
                        FileInfo del_info = new FileInfo(CurrentPath + change_profile + "\\" + cross_hair_select + "_1.png");
                        del_info.Attributes = System.IO.FileAttributes.Normal;
                        write_way_pic = 1;
                        del_info.Delete();
                    }
                    // If the editor left no current_temp.png, no files change and only the timer
                    // is restarted.
                    if (File.Exists("current_temp.png"))
                    {
                        FileInfo new_File = new FileInfo("current_temp.png");
                        new_File.Attributes = System.IO.FileAttributes.Normal;

                        if (!System.IO.Directory.Exists(CurrentPath + (change_profile + "\\")))
                        {
                            System.IO.Directory.CreateDirectory(CurrentPath + (change_profile + "\\"));
                        }
                        // File.Copy without overwrite works here because any _1.png was deleted
                        // just above.
                        File.Copy("current_temp.png", CurrentPath + (change_profile + "\\")
                            + cross_hair_select + "_1.png");

                        if (File.Exists(CurrentPath + change_profile + "\\" + cross_hair_select + "_1.png"))
                        {
                            // The new intermediate file exists, so a later failure takes the
                            // step-2 recovery.
                            write_way_pic = 2;
                            FileInfo jpg_info;
                            // Clears the attributes of an existing final PNG so the overwriting
                            // copy below can replace it.
                            if (File.Exists(CurrentPath + change_profile + "\\" + cross_hair_select + ".png"))
                            {
                                jpg_info = new FileInfo(CurrentPath + change_profile + "\\" + cross_hair_select + ".png");
                                jpg_info.Attributes = System.IO.FileAttributes.Normal;
                            }

                            String Way_file_path = CurrentPath + change_profile + "\\" + cross_hair_select + "_1.png";
                            // Copies the intermediate _1.png over the final <style>.png, which the
                            // preview then loads.
                            File.Copy(Way_file_path, CurrentPath + change_profile + "\\" + cross_hair_select + ".png", true);
                            
                            // Each style has its own preview Image control.
                            switch (cross_hair_select)
                            {
                                case "Cross1":
                                    cross_image_temp.Source = LoadImage(CurrentPath + change_profile + "\\" + cross_hair_select + ".png");
                                    break;
                                case "Cross2":
                                    cross_image_temp2.Source = LoadImage(CurrentPath + change_profile + "\\" + cross_hair_select + ".png");
                                    break;
                                case "Cross3":
                                    cross_image_temp3.Source = LoadImage(CurrentPath + change_profile + "\\" + cross_hair_select + ".png");
                                    break;
                                default:
                                    break;
                            }
                            // Deletes the temp file once it has been copied into the profile, then
                            // waits 500 ms on the UI thread before removing the intermediate
                            // _1.png.
                            File.Delete("current_temp.png");

                            System.Threading.Thread.Sleep(500);
                            // A failed delete of the intermediate file is ignored here, so it does
                            // not reach the outer recovery catch.
                            try
                            {
                                if (File.Exists(CurrentPath + change_profile + "\\" + cross_hair_select + "_1.png"))
                                {
                                    FileInfo tmp_info = new FileInfo(CurrentPath + change_profile + "\\" + cross_hair_select + "_1.png");
                                    tmp_info.Attributes = System.IO.FileAttributes.Normal;
                                    tmp_info.Delete();
                                }
                            }
                            catch { }

                        }
                    }
                    // The timer restarts only inside the valid Soc_num branch; with an invalid
                    // Soc_num, timer1 stays stopped after the editor closes.
                    if (timer1_is_running == 1)
                    {
                        timer1.Start();
                    }
                }
            }
            catch
            {
                // Recovery path. The profile name is built again because the try block's local is
                // out of scope, and nothing is done unless Soc_num is in range.
                String change_profile = "C" + (MonitorDev[Current_Monitor_Index].Soc_num).ToString();
                // GENESYS 不能下OSD, 但可以 Update cross file, 開此區塊要 check soc_num 是否齊全.
                if ((MonitorDev[Current_Monitor_Index].Soc_num != 0) &&
                    (MonitorDev[Current_Monitor_Index].Soc_num <= MonitorDev.Count))
                {
                    // Step 1: the old _1.png was deleted before the failure. The final PNG is
                    // replaced straight from current_temp.png, skipping the intermediate file.
                    if (write_way_pic == 1)
                    {
                        if (!System.IO.Directory.Exists(CurrentPath + change_profile + "\\"))
                        {
                            System.IO.Directory.CreateDirectory(CurrentPath + change_profile + "\\");
                        }
                        if (File.Exists(CurrentPath + change_profile + "\\" + cross_hair_select + ".png"))
                        {
                            FileInfo del_info = new FileInfo(CurrentPath + change_profile + "\\" + cross_hair_select + ".png");
                            del_info.Attributes = System.IO.FileAttributes.Normal;
                            del_info.Delete();                            
                        }
                        if (File.Exists("current_temp.png"))
                        {
                            FileInfo new_File = new FileInfo("current_temp.png");
                            new_File.Attributes = System.IO.FileAttributes.Normal;
                            File.Copy("current_temp.png", CurrentPath + change_profile + "\\" + cross_hair_select + ".png");
                            if (File.Exists(CurrentPath + change_profile + "\\" + cross_hair_select + ".png"))
                            {
                                // Setting Source to null first makes each preview drop its old
                                // image before the new load.
                                switch (cross_hair_select)
                                {
                                    case "Cross1":
                                        cross_image_temp.Source = null;
                                        cross_image_temp.Source = LoadImage(cross_hair_select + ".png");
                                        break;
                                    case "Cross2":
                                        cross_image_temp2.Source = null;
                                        cross_image_temp2.Source = LoadImage(CurrentPath + change_profile + "\\" + cross_hair_select + ".png");
                                        break;
                                    case "Cross3":
                                        cross_image_temp3.Source = null;
                                        cross_image_temp3.Source = LoadImage(cross_hair_select + ".png");
                                        break;
                                    default:
                                        break;
                                }
                                File.Delete("current_temp.png");
                                System.Threading.Thread.Sleep(500);
                                // If removing the leftover intermediate file fails, the catch
                                // restarts timer1 so the failure does not leave it stopped.
                                try
                                {
                                    if (File.Exists(CurrentPath + change_profile + "\\" + cross_hair_select + "_1.png"))
                                    {
                                        FileInfo jpg_info = new FileInfo(CurrentPath + change_profile + "\\" + cross_hair_select + "_1.png");
                                        jpg_info.Attributes = System.IO.FileAttributes.Normal;
                                        jpg_info.Delete();
                                    }
                                }
                                catch
                                {
                                    if (timer1_is_running == 1)
                                    {
                                        timer1.Start();
                                    }
                                }                                
                            }
                            
                        }
                        if (timer1_is_running == 1)
                        {
                            timer1.Start();
                        }
                    }
                    // Step 2: the new _1.png was already in place. The preview is pointed at it,
                    // the temp file is removed, and the final <style>.png is deleted.
                    if (write_way_pic == 2)
                    {
                        if (!System.IO.Directory.Exists(CurrentPath + change_profile + "\\"))
                        {
                            System.IO.Directory.CreateDirectory(CurrentPath + change_profile + "\\");
                        }
                        switch (cross_hair_select)
                        {
                            case "Cross1":
                                cross_image_temp.Source = null;
                                cross_image_temp.Source = LoadImage(CurrentPath + change_profile + "\\" + cross_hair_select + "_1.png");
                                break;
                            case "Cross2":
                                cross_image_temp2.Source = null;
                                cross_image_temp2.Source = LoadImage(CurrentPath + change_profile + "\\" + cross_hair_select + "_1.png");
                                break;
                            case "Cross3":
                                cross_image_temp3.Source = null;
                                cross_image_temp3.Source = LoadImage(CurrentPath + change_profile + "\\" + cross_hair_select + "_1.png");
                                break;
                            default:
                                break;
                        }
                        // File.Delete does not throw when the file is already gone, so a temp file
                        // removed before the failure is not an error here.
                        File.Delete("current_temp.png");
                        System.Threading.Thread.Sleep(500);
                        try
                        {
                            if (!System.IO.Directory.Exists(CurrentPath + change_profile + "\\"))
                            {
                                System.IO.Directory.CreateDirectory(CurrentPath + change_profile + "\\");
                            }
                            if (File.Exists(CurrentPath + change_profile + "\\" + cross_hair_select + ".png"))
                            {
                                FileInfo del_info = new FileInfo(CurrentPath + change_profile + "\\" + cross_hair_select + ".png");
                                del_info.Attributes = System.IO.FileAttributes.Normal;
                                del_info.Delete();
                            }
                        }
                        catch
                        {
                            if (timer1_is_running == 1)
                            {
                                timer1.Start();
                            }
                        }
                        if (timer1_is_running == 1)
                        {
                            timer1.Start();
                        }
                    }
                    if (timer1_is_running == 1)
                    {
                        timer1.Start();
                    }
                }
                if (timer1_is_running == 1)
                {
                    timer1.Start();
                }
            }
        }

        #region functions of AP_LiveUpdate
        /// <summary>
        /// Progress callback for the download. It maps download status to update steps: 0 gives -6
        /// (server-file failure message), 1 gives 7 (success), 3 and 4 give 3 (checking-server-file
        /// text), and 2 or any other value leaves the step unchanged.
        /// </summary>
        private void APDwn_Fun(HTTP_DL_LIB.DL_Status_str DL_Str)
        {
            switch (DL_Str.DL_Status)
            {
                case 0:
                    UpdateAPSetp = -6;
                    break;
                case 1:
                    UpdateAPSetp = 7;
                    break;
                case 2:
                    break;
                case 3:
                case 4:
                    UpdateAPSetp = 3;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Completion callback with the same mapping, except that status 1 counts as success only
        /// when TotalBytesToReceive equals WebSize. Example: with WebSize 1048576, receiving
        /// 1048576 gives step 7, while receiving 1048000 gives -5 and the download-failure message.
        /// </summary>
        private void APDwn_Cmp_Fun(HTTP_DL_LIB.DL_Status_str DL_Str)
        {
            switch (DL_Str.DL_Status)
            {
                case 0:
                    UpdateAPSetp = -6;
                    break;
                case 1:
                    if (DL_Str.TotalBytesToReceive == WebSize)
                        UpdateAPSetp = 7;
                    else
                        UpdateAPSetp = -5;
                    break;
                case 2:
                    break;
                case 3:
                case 4:
                    UpdateAPSetp = 3;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on the background thread. It resets the shared step to 0, which the tick ignores,
        /// and then either starts the download or sets a final step at once.
        /// </summary>
        public void LiveUpdateAP()
        {
            // Path.GetTempPath ends with a separator, so appending the folder name gives a
            // subfolder of the temp directory.
            String temp_path = System.IO.Path.GetTempPath() + "OSDSidekick";
            String down_file_path = temp_path + @"\UpdPack.exe";

            UpdateAPSetp = 0;

            // Only VerLCur 1 downloads. Otherwise WebSize 0 gives -44 (no data to compare) and any
            // other size gives 9 (up to date).
            if (VerLCur == 1)
            {
                bDLSuc = true;

                HTTP_LIB.HTTP_DL_LIB DLFile = new HTTP_LIB.HTTP_DL_LIB(APDwn_Fun, APDwn_Cmp_Fun);
                String DL_Server_Addr = "";
                // The package's relative path is appended straight onto the library's server base
                // address, so that base must end with "/".
                DL_Server_Addr = DLFile.Get_DL_Server_Addr();
                DL_Server_Addr += "OSDSidekick/UpdPack.exe";
                DLFile.Get_File_By_HTTP_Request(DL_Server_Addr, down_file_path);
            }
            else
                UpdateAPSetp = (WebSize == 0) ? -44 : 9;
        }

        /// <summary>
        /// BackgroundWorker DoWork handler that runs the same LiveUpdateAP; the progress and
        /// completion handlers below do nothing.
        /// </summary>
        private void DoWebWork(object sender, DoWorkEventArgs e)
        {
            LiveUpdateAP();
        }

        private void DuringWebWork(object sender, ProgressChangedEventArgs e)
        {

        }

        private void AfterWebWork(object sender, RunWorkerCompletedEventArgs e)
        {

        }
            
        /// <summary>
        /// Runs every 100 ms on the UI thread and reads the UpdateAPSetp value written by the
        /// download thread. The Tag picks whether messages are shown.
        /// </summary>
        private void timerAPUpd_Tick(object sender, EventArgs e)
        {
            String temp_path = System.IO.Path.GetTempPath() + "OSDSidekick";
            String down_file_path = temp_path + @"\UpdPack.exe";
            DispatcherTimer _timer = (DispatcherTimer)sender;
            string tagtemps = (string)_timer.Tag;
            String nextstr = ".";
            String Str1 = "";
            String Str2 = "";
            String Str3 = "";
            // The dot count is 1 + web_sec % 7, so the status text cycles from 2 to 7 dots and
            // then 1. Example: web_sec 3 gives "....". At web_sec 7, 7 % 7 is 0, so one dot is
            // shown and the counter resets to 0.
            web_sec++;
            for (int i = 0; i < web_sec % 7; i++)
            { nextstr = nextstr + "."; }
            if (web_sec == 7) web_sec = 0;

            // Negative steps and 7, 8 and 9 stop the timer and end the check. Steps 1 to 6 only
            // refresh the animated status text, and 0 or an unknown value does nothing.
            switch (UpdateAPSetp)
            {
                // With no version data the timer stops; the warning appears only for a
                // button-started check, and the log entry is written only when CusMsgBox returns
                // true.
                case -44:
                    timerAPUpd.Stop();
                    Str1 = Lang_Obj.Get_Lang_Resource("Have_no_data"); //"Have no data to compare!!!";                    
                    Str2 = Lang_Obj.Get_Lang_Resource("OK");
                    Str3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    if (tagtemps == "0")
                    {
                        if (CusMsgBox(Str1, IconType.WARNING, BtnType.BTN_OK, Str2, Str3, "-1"))
                        {
                            App.log.wrLog("Can't download ver.ini !!\n", EventLogLevel.Error, 0);
                        }
                    }
                    break;
                // Server-file check failure set by the download callbacks; it is handled like -44
                // but with its own message.
                case -6:
                    timerAPUpd.Stop();
                    Str1 = Lang_Obj.Get_Lang_Resource("Check_server_file_fail");
                    Str2 = Lang_Obj.Get_Lang_Resource("OK");
                    Str3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    if (tagtemps == "0")
                    {
                        if (CusMsgBox(Str1, IconType.WARNING, BtnType.BTN_OK, Str2, Str3, "-1"))
                        {
                            App.log.wrLog("Can't download ver.ini !!\n", EventLogLevel.Error, 0);
                        }
                    }
                    break;
                // Set by the completion callback when the received size differs from WebSize.
                case -5:
                    timerAPUpd.Stop();
                    Str1 = Lang_Obj.Get_Lang_Resource("Download_file_fail");
                    Str2 = Lang_Obj.Get_Lang_Resource("OK");
                    Str3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    if (tagtemps == "0")
                    {
                        if (CusMsgBox(Str1, IconType.WARNING, BtnType.BTN_OK, Str2, Str3, "-1"))
                        {
                            App.log.wrLog("Can't download ver.ini !!\n", EventLogLevel.Error, 0);
                        }
                    }
                    break;
                // Same message and handling as -6.
                case -4:
                    timerAPUpd.Stop();
                    Str1 = Lang_Obj.Get_Lang_Resource("Check_server_file_fail");
                    Str2 = Lang_Obj.Get_Lang_Resource("OK");
                    Str3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    if (tagtemps == "0")
                    {
                        if (CusMsgBox(Str1, IconType.WARNING, BtnType.BTN_OK, Str2, Str3, "-1"))
                        {
                            App.log.wrLog("Can't download ver.ini !!\n", EventLogLevel.Error, 0);
                        }
                    }
                    break;
                // Shows the disconnect message for a button-started check, with no log entry.
                case -2:
                    timerAPUpd.Stop();
                    Str1 = Lang_Obj.Get_Lang_Resource("Disconnect");
                    Str2 = Lang_Obj.Get_Lang_Resource("OK");
                    Str3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    if (tagtemps == "0")
                    {
                        CusMsgBox(Str1, IconType.WARNING, BtnType.BTN_OK, Str2, Str3, "-1");
                    }
                    break;
                case 1:
                    UpdateAPTime.Content = Lang_Obj.Get_Lang_Resource("Check_current_file") + " " + nextstr;
                    break;
                case 2:
                    UpdateAPTime.Content = Lang_Obj.Get_Lang_Resource("Connect") + " " + nextstr;
                    break;
                case 3:
                    UpdateAPTime.Content = Lang_Obj.Get_Lang_Resource("Chcek_server_file") + " " + nextstr;
                    break;
                case 4:
                    UpdateAPTime.Content = Lang_Obj.Get_Lang_Resource("Chcek_file_information") + " " + nextstr;
                    break;
                case 5:
                    UpdateAPTime.Content = Lang_Obj.Get_Lang_Resource("Download_file") + " " + nextstr;
                    break;
                case 6:
                    UpdateAPTime.Content = Lang_Obj.Get_Lang_Resource("Check file") + " " + nextstr;
                    break;
                // The timer is stopped before the dialog, so later ticks cannot handle this step a
                // second time. Today's short date is saved as the last check, and the downloaded
                // package runs only if a button started the check and CusMsgBox returns true.
                case 7:
                    UpdateAPTime.Content = Lang_Obj.Get_Lang_Resource("Downkload_OK") + "!!";
                    Str1 = Lang_Obj.Get_Lang_Resource("MSG_SHOW2");
                    Str2 = Lang_Obj.Get_Lang_Resource("OK");
                    Str3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    timerAPUpd.Stop();

                    String LastData = System.DateTime.Now.ToShortDateString();
                    FileAccessSet.SetAutoUpdate("OSDSidekick", "LastCheck", LastData);

                    if (tagtemps == "0")
                    {
                        if (CusMsgBox(Str1, IconType.WARNING, BtnType.BTN_OK_CANCEL, Str2, Str3, "-1"))
                        {
                            App.LaunchApp(down_file_path, "", false);
                        }
                    }
                    break;
                // Shows the corrupt-file status and stops without a dialog.
                case 8:
                    UpdateAPTime.Content = Lang_Obj.Get_Lang_Resource("File_is_corrupt") + "!!";
                    timerAPUpd.Stop();
                    break;
                case 9:
                    // This text is a fixed literal, not a language resource.
                    UpdateAPTime.Content = "OSD Sidekick is up to date!! ";
                    timerAPUpd.Stop();
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Entry point for both the button and automatic calls; it starts the status timer and the
        /// download thread.
        /// </summary>
        private void AP_LiveUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The automatic update (no sender) runs once the version check found a newer build.
            if (sender == null && VerLCur != 1)
                return;
            // The builds are compared as strings. When they match, the handler returns only if
            // CusMsgBox returns true; otherwise it goes on and starts the update anyway.
            if (SoftwareBuild.ToString() == LastSoftwareBuild.ToString())
            {
                String Str1 = Lang_Obj.Get_Lang_Resource("OSD_Sidekick_is_up_to_date");
                String Str2 = Lang_Obj.Get_Lang_Resource("OK");
                String Str3 = Lang_Obj.Get_Lang_Resource("Cancel");
                if (CusMsgBox(Str1, IconType.WARNING, BtnType.BTN_OK, Str2, Str3, "-1"))
                {
                    return;
                }
            }
            
            try
            {
                // Any sender that is not a Button, including null, gives tag "1", which keeps the
                // tick from showing dialogs.
                Button btn = sender as Button;
                // btn = null, Check user_ctrl
                String tagtemp = "0";
                if (btn == null)
                { tagtemp = "1"; }



                UpdateAPTime.Content = Lang_Obj.Get_Lang_Resource("Connect...");
                // Each call makes a new timer and thread. The timer is started before the thread,
                // so the first steps the thread writes are already polled.
                timerAPUpd = new DispatcherTimer();
                timerAPUpd.Tag = tagtemp;
                timerAPUpd.Interval = TimeSpan.FromMilliseconds(100);
                timerAPUpd.Tick += new System.EventHandler(timerAPUpd_Tick);
                web_sec = 0;
                timerAPUpd.Start();
                // A background thread does not keep the process alive. Its callbacks share
                // UpdateAPSetp with the UI-thread tick.
                UpdateAP_thread = new System.Threading.Thread(LiveUpdateAP);
                UpdateAP_thread.IsBackground = true;
                UpdateAP_thread.Start();
            }
            catch { }
        }

        /// <summary>
        /// Clears the linked application only after the user confirms: the default image comes
        /// back, the path text and user_select_file are cleared, and RealTimeSave("LinkAP") stores
        /// the change.
        /// </summary>
        private void LinkAP_img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            String Str1 = Lang_Obj.Get_Lang_Resource("Delete"); //"Delete";            
            String Str2 = Lang_Obj.Get_Lang_Resource("OK");
            String Str3 = Lang_Obj.Get_Lang_Resource("Cancel");
            if (CusMsgBox(Str1, IconType.WARNING, BtnType.BTN_OK_CANCEL, Str2, Str3, "-1"))
            {
                LinkAP.Visibility = Visibility.Visible;
                LinkAP_img.Source = default_imageSource;
                LinkAP_img.Visibility = Visibility.Hidden;
                LinkAP_EXE.Text = "";
                user_select_file = "";
                RealTimeSave("LinkAP");
            }
        }

        /// <summary>
        /// Every level handler first resets all five level buttons and labels to the unselected
        /// colours. Only when cmedia_support is 1 does it write the level to register 11, send the
        /// level key and highlight its own button and label. Otherwise all five stay unselected.
        /// </summary>
        private void VeryStrong_Click(object sender, RoutedEventArgs e)
        {
            VeryStrong.Background = Strong.Background = MediumNC.Background = Week.Background = VeryWeek.Background = Col_Sel.Background;
            // Button foregrounds are set to the same brush as their backgrounds; the selected
            // button later gets Col_Sel.Foreground for both.
            VeryStrong.Foreground = Strong.Foreground = MediumNC.Foreground = Week.Foreground = VeryWeek.Foreground = Col_Sel.Background;
            Vh.Foreground = H.Foreground = Med.Foreground = Low.Foreground = Vl.Foreground = Brushes.White;

            if (cmedia_support == 1)
            {
                // Uses index 4, so NC_LEVEL_VALUE must hold at least five entries.
                dllexp_SetRegValue(11, NC_LEVEL_VALUE[4]);
                Set_NCLevelKey("4");
                VeryStrong.Background = Col_Sel.Foreground;
                VeryStrong.Foreground = Col_Sel.Foreground;
                Vh.Foreground = Col_Sel.Foreground;
            }
        }

        /// <summary>
        /// Same flow as VeryStrong_Click, using index 3 and key "3".
        /// </summary>
        private void Strong_Click(object sender, RoutedEventArgs e)
        {
            VeryStrong.Background = Strong.Background = MediumNC.Background = Week.Background = VeryWeek.Background = Col_Sel.Background;
            VeryStrong.Foreground = Strong.Foreground = MediumNC.Foreground = Week.Foreground = VeryWeek.Foreground = Col_Sel.Background;
            Vh.Foreground = H.Foreground = Med.Foreground = Low.Foreground = Vl.Foreground = Brushes.White;

            if (cmedia_support == 1)
            {
                dllexp_SetRegValue(11, NC_LEVEL_VALUE[3]);
                Set_NCLevelKey("3");
                Strong.Background = Col_Sel.Foreground;
                Strong.Foreground = Col_Sel.Foreground;
                H.Foreground = Col_Sel.Foreground;
            }
        }

        /// <summary>
        /// Same flow, using index 2 and key "2".
        /// </summary>
        private void MediumNC_Click(object sender, RoutedEventArgs e)
        {
            VeryStrong.Background = Strong.Background = MediumNC.Background = Week.Background = VeryWeek.Background = Col_Sel.Background;
            VeryStrong.Foreground = Strong.Foreground = MediumNC.Foreground = Week.Foreground = VeryWeek.Foreground = Col_Sel.Background;
            Vh.Foreground = H.Foreground = Med.Foreground = Low.Foreground = Vl.Foreground = Brushes.White;
            
            if (cmedia_support == 1)
            {
                dllexp_SetRegValue(11, NC_LEVEL_VALUE[2]);
                Set_NCLevelKey("2");
                MediumNC.Background = Col_Sel.Foreground;
                MediumNC.Foreground = Col_Sel.Foreground;
                Med.Foreground = Col_Sel.Foreground;
            }            
        }

        /// <summary>
        /// Same flow, using index 1 and key "1".
        /// </summary>
        private void Week_Click(object sender, RoutedEventArgs e)
        {
            VeryStrong.Background = Strong.Background = MediumNC.Background = Week.Background = VeryWeek.Background = Col_Sel.Background;
            VeryStrong.Foreground = Strong.Foreground = MediumNC.Foreground = Week.Foreground = VeryWeek.Foreground = Col_Sel.Background;
            Vh.Foreground = H.Foreground = Med.Foreground = Low.Foreground = Vl.Foreground = Brushes.White;

            if (cmedia_support == 1)
            {
                dllexp_SetRegValue(11, NC_LEVEL_VALUE[1]);
                Set_NCLevelKey("1");
                Week.Background = Col_Sel.Foreground;
                Week.Foreground = Col_Sel.Foreground;
                Low.Foreground = Col_Sel.Foreground;
            }
        }
    }
}
