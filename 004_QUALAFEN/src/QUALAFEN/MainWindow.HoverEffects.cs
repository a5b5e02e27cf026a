/*
 * Drives the window's mouse-feedback visuals and a few actions tied to them. A click on
 * back2picture starts timer_canvasB, and each tick slides a canvas of mode buttons down until it
 * stops itself. Hover, leave and click handlers swap image sources or toggle brush, opacity and
 * cursor, all using the shared Col_Sel accent and background brushes. Combo-box changes re-apply a
 * display mode through Win32 display calls for the monitor at Current_Monitor_Index. Other
 * handlers move a function from the left hotkey list into a new right-hand row and send a
 * crosshair choice to the monitor through SetOSD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using HTTP_LIB;
using System.Windows.Threading;
using picker;
using System.Windows.Resources;
using System.Windows.Media.Animation;
using System.Management;
using System.Drawing;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Automation;
using static QUALAFEN.MainWindow;
using System.Windows.Interop;
using OSDSidekick;


namespace QUALAFEN
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Runs every timer_canvasB tick and moves the canvas down 10 units. Each row of mode
        /// buttons becomes visible once the canvas top passes that row's threshold, and the
        /// thresholds are 47 apart. The least strict test, greater than -376, comes last, so the
        /// blank row appears first and Standard appears last, at greater than -47. For example,
        /// after a step to -100, the tests for -141 through -376 are true and the ones for -94 and
        /// -47 are false.
        /// </summary>
        private void timerB_Tick(object sender, EventArgs e)
        {
            double old_left = Canvas.GetLeft(canvas);
            
            // The new top is read back after the move, so the checks below use the position after
            // this step.
            Canvas.SetTop(canvas, Canvas.GetTop(canvas) + 10);
            double cur_loc = Canvas.GetTop(canvas);
            // The stop test is exact equality with 0, so the slide ends on the tick that lands on
            // 0. Stopping also detaches the handler, and the mode buttons are enabled again only
            // here, after the slide is finished.
            if (cur_loc == 0)
            {
                timer_canvasB.Stop();
                timer_canvasB.Tick -= new EventHandler(timerB_Tick);
                Standard_btn.IsEnabled = true; FPS_btn.IsEnabled = true;
                RTS_btn.IsEnabled = true; Movie_btn.IsEnabled = true;
                Reader_btn.IsEnabled = true; Srgb_btn.IsEnabled = true;
                Toteam_btn.IsEnabled = true;
                return;
            }


            // Each shown button is disabled while the canvas is still moving, so it cannot be
            // clicked mid-slide. It is re-enabled when the top reaches 0.
            if (cur_loc > -47)
            {  
                Standard_btn.Visibility = Visibility.Visible;
                standard_black.Visibility = Visibility.Visible;
                Standard_img.Visibility = Visibility.Visible;
                Standard_btn.IsEnabled = false;
            }
            
            if (cur_loc > -94)
            {
                FPS_btn.Visibility = Visibility.Visible;
                fps_black.Visibility = Visibility.Visible;
                FPS_img.Visibility = Visibility.Visible;
                FPS_btn.IsEnabled = false;
            }

            if (cur_loc > -141)
            {
                RTS_btn.Visibility = Visibility.Visible;
                rts_black.Visibility = Visibility.Visible;
                RTS_img.Visibility = Visibility.Visible;
                RTS_btn.IsEnabled = false;
            }

            if (cur_loc > -188)
            {
                Movie_btn.Visibility = Visibility.Visible;
                movie_black.Visibility = Visibility.Visible;
                Movie_img.Visibility = Visibility.Visible;
                Movie_btn.IsEnabled = false;
            }

            if (cur_loc > -235)
            {
                Reader_btn.Visibility = Visibility.Visible;
                reader_black.Visibility = Visibility.Visible;
                Reader_img.Visibility = Visibility.Visible;
                Reader_btn.IsEnabled = false;
            }
            
            if (cur_loc > -282)
            {
                Srgb_btn.Visibility = Visibility.Visible;
                srgb_black.Visibility = Visibility.Visible;
                Srgb_img.Visibility = Visibility.Visible;
                Srgb_btn.IsEnabled = false;
            }

            if (cur_loc > -329)
            {
                Toteam_btn.Visibility = Visibility.Visible;
                toteam_black.Visibility = Visibility.Visible;
                Toteam_img.Visibility = Visibility.Visible;
                Toteam_btn.IsEnabled = false;
            }
            if (cur_loc > -376)
            {
                blank_btn.Visibility = Visibility.Visible;
                blank_black.Visibility = Visibility.Visible;
                Toteam_btn.IsEnabled = false;
            }
        }

        private void back2picture_MouseEnter(object sender, MouseEventArgs e)
        {
            back2picture.Source = back_hover_bk_img;
            this.Cursor = Cursors.Hand;
        }
        private void back2picture_MouseLeave(object sender, MouseEventArgs e)
        {
            back2picture.Source = back_default_bk_img;
            this.Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// Starts the slide animation handled by timerB_Tick.
        /// </summary>
        private void back2picture_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            back2picture.Source = back_click_bk_img;
            this.Cursor = Cursors.Arrow;
            
            // The handler is removed and then added again, so repeated clicks leave one
            // subscription and do not speed up the slide. Removing a handler that is not attached
            // does nothing.
            timer_canvasB.Tick -= new EventHandler(timerB_Tick);
            timer_canvasB.Tick += new EventHandler(timerB_Tick);
            // Ticks come every 30 ms and each moves 10 units, which is roughly 333 units per
            // second.
            timer_canvasB.Interval = new TimeSpan(0, 0, 0, 0, 30);
            timer_canvasB.Start();
        }

        /// <summary>
        /// Each of the six reset images shares one set of reset2 images. Enter shows the hover
        /// image and a hand cursor, leave restores the default, and a press shows the click image.
        /// None of these handlers does anything beyond these visuals.
        /// </summary>
        private void standard_reset_MouseEnter(object sender, MouseEventArgs e)
        {
            standard_reset.Source = reset2_hover_bk_img;
            this.Cursor = Cursors.Hand;
        }

        private void standard_reset_MouseLeave(object sender, MouseEventArgs e)
        {
            standard_reset.Source = reset2_default_bk_img;
            this.Cursor = Cursors.Arrow;
        }

        private void standard_reset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            standard_reset.Source = reset2_click_bk_img;
            this.Cursor = Cursors.Arrow;
        }

        private void fps_reset_MouseEnter(object sender, MouseEventArgs e)
        {
            fps_reset.Source = reset2_hover_bk_img;
            this.Cursor = Cursors.Hand;
        }

        private void fps_reset_MouseLeave(object sender, MouseEventArgs e)
        {
            fps_reset.Source = reset2_default_bk_img;
            this.Cursor = Cursors.Arrow;
        }

        private void fps_reset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            fps_reset.Source = reset2_click_bk_img;
            this.Cursor = Cursors.Arrow;
        }

        private void rts_reset_MouseEnter(object sender, MouseEventArgs e)
        {
            rts_reset.Source = reset2_hover_bk_img;
            this.Cursor = Cursors.Hand;
        }
        private void rts_reset_MouseLeave(object sender, MouseEventArgs e)
        {
            rts_reset.Source = reset2_default_bk_img;
            this.Cursor = Cursors.Arrow;
        }

        private void rts_reset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            rts_reset.Source = reset2_click_bk_img;
            this.Cursor = Cursors.Arrow;
        }

        private void movie_reset_MouseEnter(object sender, MouseEventArgs e)
        {
            movie_reset.Source = reset2_hover_bk_img;
            this.Cursor = Cursors.Hand;
        }
        private void movie_reset_MouseLeave(object sender, MouseEventArgs e)
        {
            movie_reset.Source = reset2_default_bk_img;
            this.Cursor = Cursors.Arrow;
        }
        private void movie_reset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            movie_reset.Source = reset2_click_bk_img;
            this.Cursor = Cursors.Arrow;
        }

        private void reader_reset_MouseEnter(object sender, MouseEventArgs e)
        {
            reader_reset.Source = reset2_hover_bk_img;
            this.Cursor = Cursors.Hand;
        }
        private void reader_reset_MouseLeave(object sender, MouseEventArgs e)
        {
            reader_reset.Source = reset2_default_bk_img;
            this.Cursor = Cursors.Arrow;
        }
        private void reader_reset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            reader_reset.Source = reset2_click_bk_img;
            this.Cursor = Cursors.Arrow;
        }

        private void srgb_reset_MouseEnter(object sender, MouseEventArgs e)
        {
            srgb_reset.Source = reset2_hover_bk_img;
            this.Cursor = Cursors.Hand;
        }
        private void srgb_reset_MouseLeave(object sender, MouseEventArgs e)
        {
            srgb_reset.Source = reset2_default_bk_img; 
            this.Cursor = Cursors.Arrow;
        }
        private void srgb_reset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            srgb_reset.Source = reset2_click_bk_img;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Applies the frequency and resolution currently chosen in the two combo boxes to the
        /// monitor at Current_Monitor_Index. It looks through FreqUI for entries whose freq matches
        /// the chosen frequency. Inside each match, it finds the Res_Freq entry whose formatted
        /// text equals the chosen resolution.
        /// </summary>
        public void ChangeMonitorFreq()
        {
            All_Monitor cur;
            cur = new All_Monitor();
            cur = MonitorDev[Current_Monitor_Index];
            for (int i = 0; i < FreqUI.Count; i++)
            {
                Freq_Resoultion_UI freq_reso_ui = new Freq_Resoultion_UI();
                freq_reso_ui = FreqUI[i];
                List<Resulution_Freq> Res_Freq = new List<Resulution_Freq>();
                Res_Freq = FreqUI[i].Res_Freq;
                // The chosen frequency is read from Freq_Selection on every pass of the loop.
                // Convert.ToInt32 throws if the value is not numeric, and a null SelectedValue
                // throws on ToString.
                string SelectedValue = Freq_Selection.SelectedValue.ToString();
                int freq = Convert.ToInt32(SelectedValue);
                if (freq_reso_ui.freq == freq)
                {
                    for (int j = 0; j < Res_Freq.Count; j++)
                    {
                        string str = "";
                        // The resolution text must match the combo-box text exactly, including the
                        // trailing space. For example, width 1920, height 1080 and bit 32 give
                        // "1920 x 1080, 32 bits ".
                        str = string.Format("{0:d} x {1:d}, {2:d} bits ", Res_Freq[j].width, Res_Freq[j].height, Res_Freq[j].bit);
                        string str2 = Resolution.SelectedValue.ToString();
                        if (str == str2)
                        {

                            DEVMODE devMode = new DEVMODE();
                            int iModeNum = Res_Freq[j].iMode;
                            int wRet = 0;
                            // EnumDisplaySettings fills devMode with the stored mode number for
                            // this device, so fields not set below keep the values of that mode. A
                            // return of zero means the mode could not be read, and no change is
                            // made.
                            wRet = NativeMethods.EnumDisplaySettings(cur.SELTEVIAMonitorFreq.ddDeviceName, iModeNum, ref devMode);

                            if (wRet != 0)
                            {
                                devMode.dmBitsPerPel = Res_Freq[j].bit;
                                devMode.dmPelsHeight = Res_Freq[j].height;
                                devMode.dmPelsWidth = Res_Freq[j].width;
                                devMode.dmDisplayFrequency = freq;

                                // CDS_UPDATEREGISTRY makes ChangeDisplaySettingsEx apply the mode
                                // and also store it for the device in the registry.
                                NativeMethods.ChangeDisplaySettingsEx(cur.SELTEVIAMonitorFreq.ddDeviceName, ref devMode, IntPtr.Zero, DisplaySettingsFlags.CDS_UPDATEREGISTRY, IntPtr.Zero);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changing either combo box re-applies the full frequency and resolution pair through
        /// ChangeMonitorFreq.
        /// </summary>
        private void Freq_Selection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeMonitorFreq();
        }

        private void Resolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeMonitorFreq();
        }

        /// <summary>
        /// Clears hot_key_cover_enable on right-hand hotkey rows. An argument of -1 clears it on
        /// every row. Any other value is treated as a row index, and that row is skipped. For
        /// example, 2 clears every row except index 2.
        /// </summary>
        private void Disable_Right_ListView(int enable)
        {
            if (enable == -1)
            {
                for (int i = 0; i < HotKeyList.Items.Count; i++)
                {
                    HotKey_item cur = new HotKey_item();
                    cur = (HotKey_item)HotKeyList.Items[i];
                    cur.hot_key_cover_enable = false;
                    // Each changed item is written back into its slot, and Refresh then redraws
                    // the list from its items.
                    HotKeyList.Items[i] = cur;
                }
                HotKeyList.Items.Refresh();
            }
            else
            {
                for (int i = 0; i < HotKeyList.Items.Count; i++)
                {
                   
                    if (i != enable)
                    {
                        HotKey_item cur = new HotKey_item();
                        cur = (HotKey_item)HotKeyList.Items[i];
                        cur.hot_key_cover_enable = false;
                        HotKeyList.Items[i] = cur;
                    }
                }

                HotKeyList.Items.Refresh();
            }

        }
         

        /// <summary>
        /// Turns the selected left-hand function into a new right-hand hotkey row with no key and
        /// no modifiers set. It then hides that function from the left list by rebuilding the list,
        /// and clears the left selection.
        /// </summary>
        private void ADD_Button_Click(object sender, MouseButtonEventArgs e)
        {
            // This flag is set before the selection check, so it is set even when nothing is
            // selected and the method returns early.
            left_hotk_add_down = 1;

            if (left_HotKeyList_Select == -1)
            {
                return;
            }

            HotKey_Add.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/ADD_click.png")); 

            string hotkey_address = left_HotKeyList_Select.ToString();

            Left_HotKey_item left_item = new Left_HotKey_item();
            left_item = (Left_HotKey_item)left_HotKeyListView.Items[left_HotKeyList_Select];
            string content = left_item.left_function_Title;
            string content2 = left_item.left_function_Title2;

            // Runs before the new row is added and selected.
            ClearRightBoardSelect();
 

            // Marks that a hotkey is being created.
            create_hotkey = 1;
            HotKey_item new_item = new HotKey_item();
            new_item.left_Hot_key_tag = left_item.left_Hot_key_tag;
            new_item.function_Title = content;
            new_item.function_Title2 = content2;
            new_item.function_Title_color = Col_Sel.Foreground;
            new_item.alt_color = Col_Sel.Background;
            // Each modifier starts as "0" and is drawn in grey on the background brush, so the new
            // row shows no modifier chosen.
            new_item.alt_color_fore = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            new_item.alt = "0";
            new_item.shift_color = Col_Sel.Background;
            new_item.shift_color_fore = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            new_item.shift = "0";
            new_item.control_color = Col_Sel.Background;
            new_item.control_color_fore = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            new_item.control = "0";
            new_item.Hot_key = "";
            new_item.Hot_key_color_fore = Col_Sel.Background;
            new_item.Hot_key_color = Col_Sel.Background;
            // The tag is the row count before Add, which is the index the new row will take. With
            // 3 existing rows, the tag is "3" and the row lands at index 3.
            new_item.Hot_key_tag = HotKeyList.Items.Count.ToString();
            new_item.fun_title_enable = true;
            new_item.hot_key_del_enable = true;
            new_item.hot_key_add_enable = false;
            new_item.modify_ok = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Cross_Edit.png"));
            new_item.hot_enable = true;
            new_item.alt_enable = true;
            new_item.ctrl_enable = true;
            new_item.shift_enable = true;
            HotKeyList.Items.Add(new_item);
            // The newly added last row becomes the right-hand selection.
            HotKeyList_Select = HotKeyList.Items.Count - 1;


            HotKey_item selected_item = new HotKey_item();
            selected_item = (HotKey_item)HotKeyList.Items[HotKeyList_Select];
            // The selected row gets a white border, and its cover is hidden so it can be edited.
            selected_item.border_color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
            selected_item.hot_key_del_enable = true;
            selected_item.hot_key_add_enable = false;
            selected_item.alt_enable = true;
            selected_item.ctrl_enable = true;
            selected_item.shift_enable = true;
            selected_item.hot_enable = true;
            selected_item.Hot_key_cover = Visibility.Hidden;
            HotKeyList.Items[HotKeyList_Select] = selected_item;
            HotKeyList.Items.Refresh();


            // Passes the new row's index, so the cover flag is cleared on every other right-hand
            // row.
            Disable_Right_ListView(HotKeyList_Select);
           

            HotKeyList.ScrollIntoView(selected_item);

            left_item.left_border_color = null;
            // Turning off left_fun_title_enable is what keeps this function out of the rebuild
            // below.
            left_item.left_fun_title_enable = false;

            left_HotKeyListView.Items[left_HotKeyList_Select] = left_item;
            //Re-arrange
            left_HotKeyListView.Items.Clear();

            // The left list is rebuilt from Left_HotKey_item_org, not from the view's current
            // items. Only entries whose left_fun_title_enable is true are added back.
            for (int i = 0; i < Left_HotKey_item_org.Count; i++)
            {
                Left_HotKey_item org_item = new Left_HotKey_item();
                org_item = Left_HotKey_item_org[i];

                if (org_item.left_fun_title_enable == true)
                {
                    left_HotKeyListView.Items.Add(org_item);
                }
            }

            left_HotKeyListView.Items.Refresh();

            Disable_Left_ListView(-1);

            // With the selection at -1, later ADD clicks return early until another left item is
            // selected.
            left_HotKeyList_Select = -1;

        }



        /// <summary>
        /// Restores the ADD image after a press. It shows the plain image when no left item is
        /// selected, which is the case after a successful add, and the hover image otherwise.
        /// </summary>
        private void HotKey_Add_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (left_HotKeyList_Select == -1)
            {
                HotKey_Add.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/ADD.png"));
            }
            else
            {
                HotKey_Add.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/ADD_hover.png"));
            }
        }
        /// <summary>
        /// Resets all crosshair visuals to their unselected look, with the on-button highlighted
        /// and the label grey. It then picks which set of crosshair controls to show for the
        /// current monitor.
        /// </summary>
        public void Clear_CrossImg()
        {
            Cross1_img.Source = cross1_default_bk_img;
            Cross2_img.Source = cross2_default_bk_img;
            Cross3_img.Source = cross3_default_bk_img;
            Crosshair_on.Background = Col_Sel.Foreground;
            Crosshair_off.Background = Col_Sel.Background;
            crosshair_label.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            cro1.BorderBrush = null;
            cro2.BorderBrush = null;
            cro3.BorderBrush = null;
            cro4.BorderBrush = null;

            // The Cross and cro controls are shown only when the monitor's Soc_num is non-zero and
            // at most the number of monitors in MonitorDev. Otherwise the three images are shown
            // instead. For example, with 2 monitors, a Soc_num of 3 takes the else branch. cro4's
            // visibility is not changed here.
            if ( MonitorDev[Current_Monitor_Index].Soc_num != 0 && MonitorDev[Current_Monitor_Index].Soc_num <= ( MonitorDev.Count))
            {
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
           

        }

        /// <summary>
        /// Hover is skipped while this image shows its click image, so a chosen crosshair keeps its
        /// selected look.
        /// </summary>
        private void Cross1_img_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Cross1_img.Source == cross1_click_bk_img)
            {
                return;
            }

            Cross1_img.Source = cross1_hover_bk_img;
            
        }

        /// <summary>
        /// Only the hover image is reverted on leave, so a click image set during the hover stays.
        /// </summary>
        private void Cross1_img_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Cross1_img.Source == cross1_hover_bk_img)
            {
                Cross1_img.Source = cross1_default_bk_img;
            }
            
        }

        /// <summary>
        /// Clear_CrossImg must run before the click image is set, because it resets all three
        /// images to default and would otherwise undo this selection.
        /// </summary>
        private void Cross1_img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            byte[] g_rd_hid_ddc = new byte[3]; 
            Clear_CrossImg();
            Cross1_img.Source = cross1_click_bk_img;
  
            g_rd_hid_ddc[0] = 0xe0;
            g_rd_hid_ddc[1] = 0x37;
            g_rd_hid_ddc[2] = 0x02;
            // Sends the three bytes built above through SetOSD. The three crosshair handlers
            // differ only in the last byte, 0x02, 0x03 or 0x04, and in the name stored in
            // cross_hair_select.
            SetOSD(3, g_rd_hid_ddc); 
            cross_hair_select = "Cross1";
        }

        private void Cross2_img_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Cross2_img.Source == cross2_click_bk_img)
            {
                return;
            }
            Cross2_img.Source = cross2_hover_bk_img;
        }

        private void Cross2_img_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Cross2_img.Source == cross2_hover_bk_img)
            {
                Cross2_img.Source = cross2_default_bk_img;
            }
        }

        /// <summary>
        /// Same steps as the first crosshair, with last byte 0x03.
        /// </summary>
        private void Cross2_img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            byte[] g_rd_hid_ddc = new byte[3];
            Clear_CrossImg();
            Cross2_img.Source = cross2_click_bk_img;

            g_rd_hid_ddc[0] = 0xe0;
            g_rd_hid_ddc[1] = 0x37;
            g_rd_hid_ddc[2] = 0x03;
            SetOSD(3, g_rd_hid_ddc);
            cross_hair_select = "Cross2";
        }

        private void Cross3_img_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Cross3_img.Source == cross3_click_bk_img)
            {
                return;
            }
            Cross3_img.Source = cross3_hover_bk_img;
        }

        private void Cross3_img_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Cross3_img.Source == cross3_hover_bk_img)
            {
                Cross3_img.Source = cross3_default_bk_img;
            }
        }

        /// <summary>
        /// Same steps as the first crosshair, with last byte 0x04.
        /// </summary>
        private void Cross3_img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            byte[] g_rd_hid_ddc = new byte[3];
            Clear_CrossImg();
            Cross3_img.Source = cross3_click_bk_img;

            g_rd_hid_ddc[0] = 0xe0;
            g_rd_hid_ddc[1] = 0x37;
            g_rd_hid_ddc[2] = 0x04;
            SetOSD(3, g_rd_hid_ddc);
            cross_hair_select = "Cross3";
        }




        private void Window_Activated_1(object sender, EventArgs e)
        {

        }

        private void Window_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {

        }
       

        /// <summary>
        /// Hover highlight for the aim group: the accent label, full opacity and a hand cursor.
        /// aim_label's own opacity is also set to 1 here and is left unchanged on leave.
        /// </summary>
        private void ain_grp_MouseEnter(object sender, MouseEventArgs e)
        {
            aim_label.Foreground = Col_Sel.Foreground;
            aim_label.Opacity = ain_grp.Opacity = 1;
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Leaving resets the label to grey (125, 125, 125) and dims the group to 0.4. The other
        /// group handlers below use the same grey and 0.4 values.
        /// </summary>
        private void ain_grp_MouseLeave(object sender, MouseEventArgs e)
        {
            aim_label.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            ain_grp.Opacity = 0.4;
            this.Cursor = Cursors.Arrow;
        }

        private void Freesync_grp_MouseEnter(object sender, MouseEventArgs e)
        {
            freesync_label.Foreground = Col_Sel.Foreground;
            Freesync_grp.Opacity = 1;
            this.Cursor = Cursors.Hand;
        }

        private void Freesync_grp_MouseLeave(object sender, MouseEventArgs e)
        {
            freesync_label.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            Freesync_grp.Opacity = 0.4;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Uses the same hover pattern as the other groups: accent label, full opacity and a hand
        /// cursor on enter.
        /// </summary>
        private void cross_grp_MouseEnter(object sender, MouseEventArgs e)
        {
            crosshair_label.Foreground = Col_Sel.Foreground;
            this.Cursor = Cursors.Hand;
            cross_grp.Opacity = 1;
        }

        private void cross_grp_MouseLeave(object sender, MouseEventArgs e)
        {
            crosshair_label.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            this.Cursor = Cursors.Arrow;
            cross_grp.Opacity = 0.4;
        }

        /// <summary>
        /// For any model string in this fixed list of nine, both PIP/PBP buttons are disabled. The
        /// method then returns before the highlight, so the group never lights up on hover for
        /// those models.
        /// </summary>
        private void pip_grp_MouseEnter(object sender, MouseEventArgs e)
        {
            if ((Monitor_Model == "GBT2708") || (Monitor_Model == "GBT270A") || (Monitor_Model == "GBT2709") || (Monitor_Model == "GBT270C") || (Monitor_Model == "GBT270F") ||
                (Monitor_Model == "GBT2715") || (Monitor_Model == "GBT2402") || (Monitor_Model == "GBT2403") || (Monitor_Model == "GBT271B"))
            {
                PIP_PBP_ON_on.IsEnabled = false;
                PIP_PBP_ON_off.IsEnabled = false;
                return;
            }

            pip_label.Foreground = Col_Sel.Foreground;
            this.Cursor = Cursors.Hand;
            pip_grp.Opacity = 1;
        }

        /// <summary>
        /// Uses the same model list as on enter. For those models it disables the buttons again and
        /// skips the grey-out.
        /// </summary>
        private void pip_grp_MouseLeave(object sender, MouseEventArgs e)
        {
            if ((Monitor_Model == "GBT2708") || (Monitor_Model == "GBT270A") || (Monitor_Model == "GBT2709") || (Monitor_Model == "GBT270C") || (Monitor_Model == "GBT270F") ||
                (Monitor_Model == "GBT2715") || (Monitor_Model == "GBT2402") || (Monitor_Model == "GBT2403") || (Monitor_Model == "GBT271B"))
            {
                PIP_PBP_ON_on.IsEnabled = false;
                PIP_PBP_ON_off.IsEnabled = false;
                return;
            }

            pip_label.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            this.Cursor = Cursors.Arrow;
            pip_grp.Opacity = 0.4;
        }

        

        /// <summary>
        /// A Background equal to the accent brush marks the button as selected. The != test
        /// compares brush references, so another brush object of the same colour counts as not
        /// selected. Only unselected buttons take the accent text on hover.
        /// </summary>
        private void DisplaySW_MouseEnter(object sender, MouseEventArgs e)
        {
            

            if (DisplaySW.Background != Col_Sel.Foreground)
            {
                DisplaySW.Foreground = Col_Sel.Foreground;
            }

            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// An unselected button returns to grey text, and a selected one is forced to white text so
        /// it stays readable on the accent fill.
        /// </summary>
        private void DisplaySW_MouseLeave(object sender, MouseEventArgs e)
        {
            

            if (DisplaySW.Background != Col_Sel.Foreground)
            {
                DisplaySW.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            }
            else
            {
                DisplaySW.Foreground = System.Windows.Media.Brushes.White;
            }
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Uses the same selected-by-background rule as DisplaySW, applied to AudioSW.
        /// </summary>
        private void AudioSW_MouseEnter(object sender, MouseEventArgs e)
        {
            if (AudioSW.Background != Col_Sel.Foreground)
            {
                AudioSW.Foreground = Col_Sel.Foreground;
            }

            this.Cursor = Cursors.Hand;
        }

        private void AudioSW_MouseLeave(object sender, MouseEventArgs e)
        {
            if (AudioSW.Background != Col_Sel.Foreground)
            {
                AudioSW.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            }
            else
            {
                AudioSW.Foreground = System.Windows.Media.Brushes.White;
            }
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// A selected button, one whose Background is the accent brush, keeps white text. Otherwise
        /// the text takes the accent colour on hover. Unlike the group handlers, this does not
        /// change the cursor.
        /// </summary>
        private void PBP_OnOff_MouseEnter(object sender, MouseEventArgs e)
        {

            if (PBP_OnOff.Background == Col_Sel.Foreground)
            {
                PBP_OnOff.Foreground = System.Windows.Media.Brushes.White;

            }
            else
            {
                PBP_OnOff.Foreground = Col_Sel.Foreground;
            }


        }

        /// <summary>
        /// A selected button keeps white text and an unselected one returns to grey.
        /// </summary>
        private void PBP_OnOff_MouseLeave(object sender, MouseEventArgs e)
        {
            if (PBP_OnOff.Background == Col_Sel.Foreground)
            {
                PBP_OnOff.Foreground = System.Windows.Media.Brushes.White;

            }
            else
            {
                PBP_OnOff.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            }
        }

        /// <summary>
        /// Uses the same rule as PBP_OnOff, applied to PIP_OnOff.
        /// </summary>
        private void PIP_OnOff_MouseEnter(object sender, MouseEventArgs e)
        {

            if (PIP_OnOff.Background == Col_Sel.Foreground)
            {
                PIP_OnOff.Foreground = System.Windows.Media.Brushes.White;

            }
            else
            {
                PIP_OnOff.Foreground = Col_Sel.Foreground;
            }
        }

        private void PIP_OnOff_MouseLeave(object sender, MouseEventArgs e)
        {
            if (PIP_OnOff.Background == Col_Sel.Foreground)
            {
                PIP_OnOff.Foreground = System.Windows.Media.Brushes.White;

            }
            else
            {
                PIP_OnOff.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            }
        }

        /// <summary>
        /// Fills DashSet with the accent brush and white text while hovered, and brings the group
        /// to full opacity. No cursor change is made here.
        /// </summary>
        private void set_grp_MouseEnter(object sender, MouseEventArgs e)
        {
            DashSet_label.Foreground = Col_Sel.Foreground;
            DashSet.Background = Col_Sel.Foreground;
            DashSet.Foreground = System.Windows.Media.Brushes.White;
            set_grp.Opacity = 1;
        }

        /// <summary>
        /// Puts DashSet back to the background fill with grey text and dims the group.
        /// </summary>
        private void set_grp_MouseLeave(object sender, MouseEventArgs e)
        {
            DashSet_label.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            DashSet.Background = Col_Sel.Background;
            DashSet.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            set_grp.Opacity = 0.4;
        }

        private void dash_on_off_grp_MouseEnter(object sender, MouseEventArgs e)
        {
            dashboard_label.Foreground = Col_Sel.Foreground;
            dash_on_off_grp.Opacity = 1;
            this.Cursor = Cursors.Hand;
        }

        private void dash_on_off_grp_MouseLeave(object sender, MouseEventArgs e)
        {
            dashboard_label.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            dash_on_off_grp.Opacity = 0.4;
            this.Cursor = Cursors.Arrow;
        }

        private void refresh_grp_MouseEnter(object sender, MouseEventArgs e)
        {
            refresh_label.Foreground = Col_Sel.Foreground;
            refresh_grp.Opacity = 1;
            this.Cursor = Cursors.Hand;
        }

        private void refresh_grp_MouseLeave(object sender, MouseEventArgs e)
        {
            refresh_label.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            refresh_grp.Opacity = 0.4;
            this.Cursor = Cursors.Arrow;
        }

        private void timer_grp_MouseEnter(object sender, MouseEventArgs e)
        {
            timer_label.Foreground = Col_Sel.Foreground;
            timer_grp.Opacity = 1;
            this.Cursor = Cursors.Hand;
        }

        private void timer_grp_MouseLeave(object sender, MouseEventArgs e)
        {
            timer_label.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125));
            timer_grp.Opacity = 0.4;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Only raises Minute to full opacity.
        /// </summary>
        private void Minute_MouseEnter(object sender, MouseEventArgs e)
        {
            Minute.Opacity = 1;
        }
    }
}
