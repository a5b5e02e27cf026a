using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AncAudio;

namespace QUALAFEN
{
    /// <summary>
    /// The monitor setting controls: each handler writes its setting with SetOSD to the register
    /// its GetCurrentX reader uses, then shows the new state through the reader's _show method.
    /// Picture settings (1-byte VCP codes 0x10/0x12/0x87, or 0xE0 plus a register) go out as
    /// {code, 0x00, value} or {0xE0, register, value}; 16-bit values as {0xE0, register, high, low}.
    /// </summary>
    public partial class MainWindow : Window
    {
        // Dashboard values in the order of their registers E0 1A to E0 21 (CPU temperature,
        // frequency, fan, usage, then the same four for the GPU), and what was last sent of each.
        private readonly UInt16[] dash_value = new UInt16[8];
        private readonly UInt16[] dash_sent = new UInt16[8];
        private PerformanceCounter dash_cpu_counter;

        #region headset audio chip
        // The audio chip's vendor DLL is named nowhere in the code; its calls go to the stand-in.
        private static uint dllexp_GetRegValue(uint reg_id)
        {
            return AncAudioChip.dllexp_GetRegValue(reg_id);
        }

        private static int dllexp_SetRegValue(uint reg_id, uint value)
        {
            return AncAudioChip.dllexp_SetRegValue(reg_id, value);
        }

        private static void dllexp_InitialMouseDPI()
        {
            AncAudioChip.dllexp_InitialMouseDPI();
        }

        private static unsafe void dllexp_SupportMouseDPI(bool* support)
        {
            AncAudioChip.dllexp_SupportMouseDPI(support);
        }
        #endregion

        /// <summary>
        /// While a profile is being loaded (loading_page 1, XML2CurrentPage calling the handlers)
        /// the command is queued; XML2CurrentPage_Set sends the queue after switching the monitor
        /// to the user mode. Otherwise it is sent at once.
        /// </summary>
        private void SetOSD_Page(int count, byte[] ary)
        {
            if (loading_page == 1)
            {
                XML2CurrentPageData.Add(new XML2CurrentPage_Item { count = count, Y_temp = ary });
                return;
            }
            SetOSD(count, ary);
        }

        private static SolidColorBrush Grey_Brush()
        {
            return new SolidColorBrush(Color.FromArgb(255, 125, 125, 125));
        }

        #region picture modes
        // Tiles by picture-mode index (Current_Press 0 to 5): FPS, RTS, Movie, Reader, Standard, sRGB.
        private Label[] PictureMode_Txt()
        {
            return new Label[] { FPS_txt, RTS_txt, Movie_txt, Reader_txt, Standard_txt, Srgb_txt };
        }

        private System.Windows.Controls.Border[] PictureMode_Black()
        {
            return new System.Windows.Controls.Border[] { fps_black, rts_black, movie_black, reader_black, standard_black, srgb_black };
        }

        private System.Windows.Controls.Image[] PictureMode_Reset()
        {
            return new System.Windows.Controls.Image[] { fps_reset, rts_reset, movie_reset, reader_reset, standard_reset, srgb_reset };
        }

        /// <summary>
        /// Shows every picture-mode tile unpressed: grey title, plain background, no reset icon.
        /// </summary>
        public void PictureMode_Default()
        {
            Label[] txt = PictureMode_Txt();
            System.Windows.Controls.Border[] black = PictureMode_Black();
            System.Windows.Controls.Image[] reset = PictureMode_Reset();
            for (int i = 0; i < txt.Length; i++)
            {
                txt[i].Foreground = Grey_Brush();
                black[i].Background = Col_Sel.Background;
                reset[i].Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Shows the tile of picture mode index (0 FPS .. 5 sRGB) pressed and the others not. It
        /// only changes the look; PictureMode_Select also applies the mode.
        /// </summary>
        public void PictureMode_Press(int index)
        {
            PictureMode_Default();
            if (index < 0 || index > 5)
            {
                return;
            }
            PictureMode_Txt()[index].Foreground = Brushes.White;
            PictureMode_Black()[index].Background = Col_Sel.Foreground;
            PictureMode_Reset()[index].Visibility = Visibility.Visible;
            KB0_text.Text = Convert.ToString(PictureMode_Txt()[index].Content);
        }

        /// <summary>
        /// Applies built-in picture mode index (0 FPS .. 5 sRGB), as KB0_Click does for a built-in
        /// profile: a pressed user profile row is released, the tile is pressed, and a worker sends
        /// the mode (PictureIndex) and reads the monitor back; AfterXML2PageWork2 then refreshes
        /// the page from GamingProfile[index].
        /// </summary>
        public void PictureMode_Select(int index)
        {
            for (int i = 0; i < XHDList.Items.Count; i++)
            {
                KBBtnStyle_Sel item = (KBBtnStyle_Sel)XHDList.Items[i];
                if (item.press == "1")
                {
                    item.press = "0";
                    item.enable_flag = "true";
                    item.KB_poly = Brushes.Black;
                    XHDList.Items[i] = item;
                }
            }
            XHDList.Items.Refresh();

            Current_Press = index;
            Modify_Index = index;
            Picture_Index_Multi = index;
            Pic_or_User = index;
            PictureMode_Press(index);
            if (index < GamingProfile.Count)
            {
                CurrentPage = GamingProfile[index];
            }

            Loading.Visibility = Visibility.Visible;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(DoXML2PageVWork2);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AfterXML2PageWork2);
            worker.RunWorkerAsync();
        }

        private void PictureMode_Hover(int index, bool enter)
        {
            Label txt = PictureMode_Txt()[index];
            if (index == Current_Press)
            {
                txt.Foreground = Brushes.White;
            }
            else
            {
                txt.Foreground = enter ? Col_Sel.Foreground : Grey_Brush();
            }
            this.Cursor = enter ? Cursors.Hand : Cursors.Arrow;
        }

        private void FPS_txt_MouseEnter(object sender, MouseEventArgs e) { PictureMode_Hover(0, true); }
        private void FPS_txt_MouseLeave(object sender, MouseEventArgs e) { PictureMode_Hover(0, false); }
        private void FPS_txt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { PictureMode_Select(0); }
        private void RTS_btn_MouseEnter(object sender, MouseEventArgs e) { PictureMode_Hover(1, true); }
        private void RTS_btn_MouseLeave(object sender, MouseEventArgs e) { PictureMode_Hover(1, false); }
        private void RTS_btn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { PictureMode_Select(1); }
        private void Movie_btn_MouseEnter(object sender, MouseEventArgs e) { PictureMode_Hover(2, true); }
        private void Movie_btn_MouseLeave(object sender, MouseEventArgs e) { PictureMode_Hover(2, false); }
        private void Movie_btn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { PictureMode_Select(2); }
        private void Reader_btn_MouseEnter(object sender, MouseEventArgs e) { PictureMode_Hover(3, true); }
        private void Reader_btn_MouseLeave(object sender, MouseEventArgs e) { PictureMode_Hover(3, false); }
        private void Reader_btn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { PictureMode_Select(3); }
        private void Standard_btn_MouseEnter(object sender, MouseEventArgs e) { PictureMode_Hover(4, true); }
        private void Standard_btn_MouseLeave(object sender, MouseEventArgs e) { PictureMode_Hover(4, false); }
        private void Standard_btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { PictureMode_Select(4); }
        private void Srgb_btn_MouseEnter(object sender, MouseEventArgs e) { PictureMode_Hover(5, true); }
        private void Srgb_btn_MouseLeave(object sender, MouseEventArgs e) { PictureMode_Hover(5, false); }
        private void Srgb_btn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { PictureMode_Select(5); }

        private void Toteam_txt_MouseEnter(object sender, MouseEventArgs e)
        {
            Toteam_txt.Foreground = Toteam_txt2.Foreground = Col_Sel.Foreground;
            this.Cursor = Cursors.Hand;
        }

        private void Toteam_txt_MouseLeave(object sender, MouseEventArgs e)
        {
            Toteam_txt.Foreground = Toteam_txt2.Foreground = Grey_Brush();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Moves from the picture-mode tiles to the user profiles: the rows are hidden and the
        /// canvas is put back to the start of the slide that back2picture runs (timerB_Tick) to
        /// bring them back.
        /// </summary>
        private void Toteam_btn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UIElement[] rows = { Standard_btn, standard_black, Standard_img, FPS_btn, fps_black, FPS_img, RTS_btn, rts_black, RTS_img,
                Movie_btn, movie_black, Movie_img, Reader_btn, reader_black, Reader_img, Srgb_btn, srgb_black, Srgb_img,
                Toteam_btn, toteam_black, Toteam_img, blank_btn, blank_black };
            foreach (UIElement row in rows)
            {
                row.Visibility = Visibility.Hidden;
            }
            this.Cursor = Cursors.Arrow;
            Canvas.SetTop(canvas, -380);
        }
        #endregion

        #region picture settings
        /// <summary>
        /// A slider's handler: shows its whole value in its label (in the accent colour while it is
        /// dragged; its LostMouseCapture handler turns it white again), sends {code, register,
        /// value}, keeps the value in the page and saves it under node_item.
        /// </summary>
        private void Slider_Set(Slider slider, Label val, byte code, byte register, ref string page_value, string node_item)
        {
            val.Content = ((int)slider.Value).ToString();
            if (slider.IsMouseCaptureWithin)
            {
                val.Foreground = Col_Sel.Foreground;
            }
            SetOSD_Page(3, new byte[] { code, register, (byte)slider.Value });
            page_value = slider.Value.ToString();
            RealTimeSave(node_item);
        }

        private void Brightness_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) { Slider_Set(Brightness_Slider, Brightness_val, 0x10, 0x00, ref CurrentPage.Brightness, "Brightness"); }
        private void Contrast_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) { Slider_Set(Contrast_Slider, Contrast_val, 0x12, 0x00, ref CurrentPage.Contrast, "Contrast"); }
        private void Sharpness_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) { Slider_Set(Sharpness_Slider, Sharpness_val, 0x87, 0x00, ref CurrentPage.Sharpness, "Sharpness"); }
        private void BlackeQ_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) { Slider_Set(BlackeQ_Slider, BlackeQ_val, 0xE0, 0x02, ref CurrentPage.BlackEQ, "BlackEQ"); }
        private void Color_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) { Slider_Set(Color_Slider, Color_val, 0xE0, 0x08, ref CurrentPage.ColorVibrance, "ColorVibrance"); }
        private void LowBlueLight_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) { Slider_Set(LowBlueLight_Slider, LowBlueLight_val, 0xE0, 0x0B, ref CurrentPage.LowBlueLight, "LowBlueLight"); }
        private void SuperResolution_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) { Slider_Set(SuperResolution_Slider, SuperResolution_val, 0xE0, 0x0D, ref CurrentPage.SuperResolution, "SuperResolution"); }

        private void Gamma_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Gamma.SelectedIndex < 0)
            {
                return;
            }
            SetOSD_Page(3, new byte[] { 0xE0, 0x07, (byte)Gamma.SelectedIndex });
            CurrentPage.Gamma = Gamma.SelectedIndex.ToString();
            RealTimeSave("Gamma");
        }

        private void Color_temp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Color_temp.SelectedIndex < 0)
            {
                return;
            }
            SetOSD_Page(3, new byte[] { 0xE0, 0x03, (byte)Color_temp.SelectedIndex });
            CurrentPage.ColorTemp = Color_temp.SelectedIndex.ToString();
            RealTimeSave("ColorTemperature");
        }

        /// <summary>
        /// The group gets no MouseLeave while the list is open, so the hover look is taken back
        /// here when the pointer is no longer over the group. When the list closes on "User
        /// Define", chosen now or before, the user colour editor opens on the current monitor.
        /// </summary>
        private void Color_temp_DropDownClosed(object sender, EventArgs e)
        {
            if (!colortmp_grp.IsMouseOver)
            {
                colortmp_grp_MouseLeave(colortmp_grp, null);
            }
            if (Color_temp.SelectedIndex == Color_temp.Items.Count - 1)
            {
                UserRGB userRGB = new UserRGB();
                userRGB.dev = dev;
                userRGB.dev_realtek = dev_realtek;
                userRGB.dev_genesys = dev_genesys;
                userRGB.VIA_Realtek = VIA_RealTek;
                userRGB.ShowDialog();
            }
        }

        private void Overdriver_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Overdriver.SelectedIndex < 0)
            {
                return;
            }
            SetOSD_Page(3, new byte[] { 0xE0, 0x09, (byte)Overdriver.SelectedIndex });
            CurrentPage.Overdrive = Overdriver.SelectedIndex.ToString();
            RealTimeSave("OverDrive");
        }

        /// <summary>
        /// DyAC_OnOff_on and DyAC_OnOff_off share this handler; the sender gives the new state.
        /// </summary>
        private void Dyac_OnOff_Click(object sender, RoutedEventArgs e)
        {
            UInt16 value = (UInt16)(sender == DyAC_OnOff_on ? 1 : 0);
            SetOSD(3, new byte[] { 0xE0, 0x0A, (byte)value });
            GetUIValue.CurrentDyacOn = value;
            GetCurrentDyacOn_show(value);
            CurrentPage.Dyac = value.ToString();
            RealTimeSave("Dyac");
        }

        private void FreeSync_Click(object sender, RoutedEventArgs e)
        {
            UInt16 value = (UInt16)(sender == FreeSync_on ? 1 : 0);
            SetOSD(3, new byte[] { 0xE0, 0x0C, (byte)value });
            GetUIValue.CurrentFreeSync = value;
            GetCurrentFreeSync_show(value);
            CurrentPage.FreeSync = value.ToString();
            RealTimeSave("FreeSync");
        }
        #endregion

        #region crosshair
        /// <summary>
        /// Marks the crosshair the monitor shows (register E0 37): 0 none, 1 the built-in one
        /// (Cross4), 2 to 4 the editable Cross1 to Cross3. It also names the selection for
        /// Cross_Edit_Click.
        /// </summary>
        public void Show_Crosshair(ushort index)
        {
            cro1.BorderBrush = cro2.BorderBrush = cro3.BorderBrush = cro4.BorderBrush = null;
            Cross1_img.Source = cross1_default_bk_img;
            Cross2_img.Source = cross2_default_bk_img;
            Cross3_img.Source = cross3_default_bk_img;
            System.Windows.Controls.Border cro = null;
            switch (index)
            {
                case 1:
                    cro = cro4;
                    cross_hair_select = "Cross4";
                    break;
                case 2:
                    cro = cro1;
                    Cross1_img.Source = cross1_click_bk_img;
                    cross_hair_select = "Cross1";
                    break;
                case 3:
                    cro = cro2;
                    Cross2_img.Source = cross2_click_bk_img;
                    cross_hair_select = "Cross2";
                    break;
                case 4:
                    cro = cro3;
                    Cross3_img.Source = cross3_click_bk_img;
                    cross_hair_select = "Cross3";
                    break;
            }
            if (cro != null)
            {
                cro.BorderBrush = Brushes.White;
                cro.BorderThickness = new Thickness(1, 1, 1, 1);
            }
        }

        /// <summary>
        /// Crosshair_on brings back the last crosshair chosen (the built-in one if there is none);
        /// Crosshair_off sends 0.
        /// </summary>
        private void Crosshair_Click(object sender, RoutedEventArgs e)
        {
            UInt16 index = 0;
            if (sender == Crosshair_on)
            {
                index = (UInt16)current_crosshair_index;
                if (index == 0 || index > 4)
                {
                    index = 1;
                }
                current_crosshair_index = index;
            }
            SetOSD(3, new byte[] { 0xE0, 0x37, (byte)index });
            GetUIValue.CurrentCrosshair = index;
            GetCurrentCrosshair_show(index);
            Show_Crosshair(index);
            CurrentPage.Crosshair_index = index.ToString();
        }

        /// <summary>
        /// Cross4 is the monitor's built-in crosshair, index 1; it cannot be edited.
        /// </summary>
        private void CrossDef_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Clear_CrossImg();
            SetOSD(3, new byte[] { 0xE0, 0x37, 0x01 });
            cro4.BorderBrush = Brushes.White;
            cro4.BorderThickness = new Thickness(1, 1, 1, 1);
            cross_hair_select = "Cross4";
            current_crosshair_index = 1;
            GetUIValue.CurrentCrosshair = 1;
            CurrentPage.Crosshair_index = "1";
        }
        #endregion

        #region PIP / PBP
        /// <summary>
        /// Register E0 0E: 0 off, 1 PIP, 2 PBP. The size and location cover is only for PBP.
        /// </summary>
        private void Set_PIP_PBP(UInt16 mode)
        {
            SetOSD(3, new byte[] { 0xE0, 0x0E, (byte)mode });
            GetUIValue.CurrentPIP_PBP_ON_OFF = mode;
            PIP_PBP_on_off_flag = (mode == 0) ? 0 : 1;
            PIP_cover.Visibility = Visibility.Hidden;
            GetCurrentPIP_PBP_ON_OFF_show(mode);
            CurrentPage.PIP_PBP_On = mode.ToString();
        }

        private void PIP_PBP_ON_Click(object sender, RoutedEventArgs e)
        {
            UInt16 mode = 0;
            if (sender == PIP_PBP_ON_on)
            {
                mode = GetUIValue.CurrentPIP_PBP_ON_OFF;
                if (mode != 1 && mode != 2)
                {
                    mode = 1;
                }
            }
            Set_PIP_PBP(mode);
        }

        private void PIP_OnOff_Click(object sender, RoutedEventArgs e)
        {
            Set_PIP_PBP(1);
        }

        private void PBP_OnOff_Click(object sender, RoutedEventArgs e)
        {
            Set_PIP_PBP(2);
        }

        private void PBPSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PBPSource.SelectedIndex < 0)
            {
                return;
            }
            SetOSD(3, new byte[] { 0xE0, 0x0F, (byte)PBPSource.SelectedIndex });
            GetUIValue.CurrentPBPSouce = (UInt16)PBPSource.SelectedIndex;
            CurrentPage.PBPSource = PBPSource.SelectedIndex.ToString();
        }

        /// <summary>
        /// The list runs in the reverse of the monitor's order (see GetCurrentPIPSize_show):
        /// index 0 sends 2 and index 2 sends 0.
        /// </summary>
        private void PIP_Size_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PIP_Size.SelectedIndex < 0 || PIP_Size.SelectedIndex > 2)
            {
                return;
            }
            SetOSD(3, new byte[] { 0xE0, 0x14, (byte)(2 - PIP_Size.SelectedIndex) });
            CurrentPage.PIPSize = PIP_Size.SelectedIndex.ToString();
        }

        private void PIP_Location_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PIP_Location.SelectedIndex < 0)
            {
                return;
            }
            SetOSD(3, new byte[] { 0xE0, 0x15, (byte)PIP_Location.SelectedIndex });
            CurrentPage.PIPLOcation = PIP_Location.SelectedIndex.ToString();
        }

        /// <summary>
        /// Display swap (E0 10) and audio swap (E0 13) are toggles, 0 or 1.
        /// </summary>
        private void DisplaySW_Click(object sender, RoutedEventArgs e)
        {
            UInt16 value = (UInt16)(GetUIValue.CurrentPBPDisplaySW == 1 ? 0 : 1);
            SetOSD(3, new byte[] { 0xE0, 0x10, (byte)value });
            GetUIValue.CurrentPBPDisplaySW = value;
            GetCurrentPBPDisplaySW_show(value);
            CurrentPage.DisplaySW = value.ToString();
        }

        private void AudioSW_Click(object sender, RoutedEventArgs e)
        {
            UInt16 value = (UInt16)(GetUIValue.CurrentPBPAudioSW == 1 ? 0 : 1);
            SetOSD(3, new byte[] { 0xE0, 0x13, (byte)value });
            GetUIValue.CurrentPBPAudioSW = value;
            GetCurrentPBPAudioSW_show(value);
            CurrentPage.AudioSW = value.ToString();
        }
        #endregion

        #region dashboard, refresh rate, game timer, counter
        private void DASH_On_Click(object sender, RoutedEventArgs e)
        {
            UInt16 value = (UInt16)(sender == DASH_On_on ? 1 : 0);
            SetOSD(3, new byte[] { 0xE0, 0x18, (byte)value });
            GetUIValue.CurrentDASHOn = value;
            // Starts or stops the dashboard thread as well.
            GetCurrentDASHOn_show(value);
            CurrentPage.DashBoardOn = value.ToString();
        }

        private void DASH_Location_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DASH_Location.SelectedIndex < 0)
            {
                return;
            }
            SetOSD(3, new byte[] { 0xE0, 0x19, (byte)DASH_Location.SelectedIndex });
            CurrentPage.DashBoardLocation = DASH_Location.SelectedIndex.ToString();
        }

        /// <summary>
        /// Lists the dashboard items; ticking one shows it on the monitor (registers E0 40 for the
        /// mouse DPI and E0 41 to E0 48 for the CPU and GPU values, 1 shown, 0 hidden). The choice
        /// is kept in the page.
        /// </summary>
        private void DashSet_Click(object sender, RoutedEventArgs e)
        {
            string[] names = { "Mouse DPI", "CPU Temperature", "CPU Frequency", "CPU Fan", "CPU Usage",
                "GPU Temperature", "GPU Frequency", "GPU Fan", "GPU Usage" };
            string[] shown = { CurrentPage.MouseDPI, CurrentPage.CPUTemp, CurrentPage.CPUFreq, CurrentPage.CPUFan, CurrentPage.CPUUsage,
                CurrentPage.GPUTemp, CurrentPage.GPUFreq, CurrentPage.GPUFan, CurrentPage.GPUUsage };
            ContextMenu menu = new ContextMenu();
            for (int i = 0; i < names.Length; i++)
            {
                MenuItem item = new MenuItem();
                item.Header = names[i];
                item.IsCheckable = true;
                item.IsChecked = (shown[i] == "1");
                item.Tag = i;
                item.Click += DashSet_Item_Click;
                menu.Items.Add(item);
            }
            menu.PlacementTarget = DashSet;
            menu.IsOpen = true;
        }

        private void DashSet_Item_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            int i = (int)item.Tag;
            byte value = (byte)(item.IsChecked ? 1 : 0);
            SetOSD(3, new byte[] { 0xE0, (byte)(0x40 + i), value });
            string str = value.ToString();
            switch (i)
            {
                case 0: CurrentPage.MouseDPI = str; break;
                case 1: CurrentPage.CPUTemp = str; break;
                case 2: CurrentPage.CPUFreq = str; break;
                case 3: CurrentPage.CPUFan = str; break;
                case 4: CurrentPage.CPUUsage = str; break;
                case 5: CurrentPage.GPUTemp = str; break;
                case 6: CurrentPage.GPUFreq = str; break;
                case 7: CurrentPage.GPUFan = str; break;
                case 8: CurrentPage.GPUUsage = str; break;
            }
        }

        /// <summary>
        /// The dashboard thread, started by GetCurrentDASHOn_show while the dashboard is on and
        /// aborted when it goes off. It reads the values once a second; timer1 sends them on the UI
        /// thread, so it can be paused (crosshair editor, device change) without stopping this.
        /// </summary>
        private void MyBackgroundTask()
        {
            for (int i = 0; i < dash_sent.Length; i++)
            {
                dash_sent[i] = UInt16.MaxValue;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                timer1.Tick -= Dash_Tick;
                timer1.Tick += Dash_Tick;
                timer1.Interval = TimeSpan.FromSeconds(1);
                timer1.Start();
                timer1_is_running = 1;
            }));
            while (true)
            {
                Get_SIV();
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Sends each dashboard value that changed since it was last sent, as a 16-bit value to
        /// E0 1A + its position. Nothing is sent while another job holds lock_flag.
        /// </summary>
        private void Dash_Tick(object sender, EventArgs e)
        {
            if (lock_flag == 1)
            {
                return;
            }
            for (int i = 0; i < dash_value.Length; i++)
            {
                UInt16 value = dash_value[i];
                if (value != dash_sent[i])
                {
                    SetOSD(4, new byte[] { 0xE0, (byte)(0x1A + i), (byte)(value >> 8), (byte)value });
                    dash_sent[i] = value;
                }
            }
        }

        /// <summary>
        /// Reads the system values the dashboard shows. Windows gives the CPU usage (percent), the
        /// CPU clock (MHz) and, with administrator rights, the thermal zone temperature (degrees C);
        /// fan speeds and GPU values come from no Windows API and stay 0.
        /// </summary>
        public void Get_SIV()
        {
            try
            {
                if (dash_cpu_counter == null)
                {
                    dash_cpu_counter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                }
                dash_value[3] = (UInt16)dash_cpu_counter.NextValue();
            }
            catch
            {
            }
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT CurrentClockSpeed FROM Win32_Processor"))
                {
                    foreach (ManagementBaseObject mo in searcher.Get())
                    {
                        dash_value[1] = Convert.ToUInt16(mo["CurrentClockSpeed"]);
                        break;
                    }
                }
            }
            catch
            {
            }
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\WMI", "SELECT CurrentTemperature FROM MSAcpi_ThermalZoneTemperature"))
                {
                    foreach (ManagementBaseObject mo in searcher.Get())
                    {
                        // Tenths of a kelvin.
                        dash_value[0] = (UInt16)((Convert.ToInt32(mo["CurrentTemperature"]) - 2732) / 10);
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        private void Refresh_On_Click(object sender, RoutedEventArgs e)
        {
            UInt16 value = (UInt16)(sender == Refresh_On_on ? 1 : 0);
            SetOSD(3, new byte[] { 0xE0, 0x22, (byte)value });
            GetUIValue.CurrentRefreshOn = value;
            GetCurrentRefreshOn_show(value);
            CurrentPage.RereshRate = value.ToString();
        }

        /// <summary>
        /// Register E0 23 holds the game timer mode: 0 off, 1 count up, 2 count down. Counting
        /// down starts from the Minute/Second choice, which goes to E0 26 first.
        /// </summary>
        private void Set_GameTimer(UInt16 mode)
        {
            if (mode == 2)
            {
                Send_GameTimer_Time();
            }
            SetOSD(3, new byte[] { 0xE0, 0x23, (byte)mode });
            GetUIValue.CurrentGameTimer_On = mode;
            GetCurrentGameTimer_On_show(mode);
            CurrentPage.GamingTimerOn = (mode == 0) ? "0" : "1";
            if (mode != 0)
            {
                CurrentPage.CountUPDown = mode.ToString();
            }
        }

        /// <summary>
        /// The count-down start time, minutes in the high byte and seconds in the low byte, as
        /// GetCurrentGameTimer_show reads it.
        /// </summary>
        private void Send_GameTimer_Time()
        {
            if (Minute.SelectedIndex < 0 || Second.SelectedIndex < 0)
            {
                return;
            }
            SetOSD(4, new byte[] { 0xE0, 0x26, (byte)Minute.SelectedIndex, (byte)Second.SelectedIndex });
        }

        private void GameTimer_On_Click(object sender, RoutedEventArgs e)
        {
            UInt16 mode = 0;
            if (sender == GameTimer_On_on)
            {
                mode = (UInt16)(CurrentPage.CountUPDown == "2" ? 2 : 1);
            }
            Set_GameTimer(mode);
        }

        private void CountUp_Click(object sender, RoutedEventArgs e)
        {
            Set_GameTimer(1);
        }

        private void CountDown_Click(object sender, RoutedEventArgs e)
        {
            Set_GameTimer(2);
        }

        // The minutes and seconds are kept with the page; they reach the monitor when counting
        // down starts (Set_GameTimer), so showing the remaining time read back sends nothing.
        private void Minute_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Minute.SelectedIndex < 0)
            {
                return;
            }
            CurrentPage.Minute = Minute.SelectedIndex.ToString();
            RealTimeSave("Minute");
        }

        private void Second_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Second.SelectedIndex < 0)
            {
                return;
            }
            CurrentPage.Second = Second.SelectedIndex.ToString();
            RealTimeSave("Second");
        }

        private void Counter_OnOff_Click(object sender, RoutedEventArgs e)
        {
            UInt16 value = (UInt16)(sender == Counter_OnOff_on ? 1 : 0);
            SetOSD(3, new byte[] { 0xE0, 0x28, (byte)value });
            GetUIValue.CurrentCounter_OnOff = value;
            GetCurrentCounter_OnOff_show(value);
            CurrentPage.GamingCounterOn = value.ToString();
        }

        /// <summary>
        /// E0 2B holds a category in the high byte and a position in the low byte (see
        /// GetCurrentSelteviaLocation_show): list entries 0 to 2 are category 0, the rest
        /// category 1 from position 0.
        /// </summary>
        private void SelteviaLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = SelteviaLocation.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            byte category = (byte)(index < 3 ? 0 : 1);
            byte position = (byte)(index < 3 ? index : index - 3);
            SetOSD(4, new byte[] { 0xE0, 0x2B, category, position });
            CurrentPage.SelteviaLocation = index.ToString();
        }
        #endregion

        #region monitor settings page
        /// <summary>
        /// Marks the monitor's input (register E0 2D): 0 HDMI 1, 1 HDMI 2, 2 DP, 3 Type-C.
        /// </summary>
        public void ShowInput(ushort input)
        {
            Button[] buttons = { hdmi1, hdmi2, DP, TC };
            for (int i = 0; i < buttons.Length; i++)
            {
                if (i == input)
                {
                    buttons[i].Background = Col_Sel.Foreground;
                    buttons[i].Foreground = Brushes.White;
                }
                else
                {
                    buttons[i].Background = Col_Sel.Background;
                    buttons[i].Foreground = Grey_Brush();
                }
            }
        }

        private void Set_Input(byte input)
        {
            SetOSD(3, new byte[] { 0xE0, 0x2D, input });
            GetUIValue.CurrentInput = input;
            ShowInput(input);
        }

        private void hdmi1_Click(object sender, RoutedEventArgs e) { Set_Input(0x00); }
        private void hdmi2_Click(object sender, RoutedEventArgs e) { Set_Input(0x01); }
        private void DP_Click(object sender, RoutedEventArgs e) { Set_Input(0x02); }

        /// <summary>
        /// Audio source (E0 2E): 0 HDMI/DP, 1 USB, 2 auto detect. GetCurrentAudioInput_show only
        /// marks the chosen button, so all three are cleared first.
        /// </summary>
        private void Set_AudioInput(UInt16 value)
        {
            SetOSD(3, new byte[] { 0xE0, 0x2E, (byte)value });
            GetUIValue.CurrentAudioInput = value;
            hdmi_DP.Background = usb.Background = auto_dt.Background = Col_Sel.Background;
            hdmi_DP.Foreground = usb.Foreground = auto_dt.Foreground = Grey_Brush();
            GetCurrentAudioInput_show(value);
        }

        private void hdmi_DP_Click(object sender, RoutedEventArgs e) { Set_AudioInput(0); }
        private void usb_Click(object sender, RoutedEventArgs e) { Set_AudioInput(1); }
        private void auto_dt_Click(object sender, RoutedEventArgs e) { Set_AudioInput(2); }

        /// <summary>
        /// OSD transparency (E0 2F): the images 0% to 80% send 0 to 4.
        /// </summary>
        private void Set_Trans(int index)
        {
            SetOSD(3, new byte[] { 0xE0, 0x2F, (byte)index });
            GetUIValue.CurrentTrans = (UInt16)index;
            Trans(index);
        }

        // Hover shows the clicked look on an option that is not the chosen one.
        private void Trans_Hover(System.Windows.Controls.Image img, int click, ImageSource default_img, ImageSource click_img, bool enter)
        {
            if (click == 0)
            {
                img.Source = enter ? click_img : default_img;
            }
            this.Cursor = enter ? Cursors.Hand : Cursors.Arrow;
        }

        private void trans0_MouseEnter(object sender, MouseEventArgs e) { Trans_Hover(trans0, trans0_click, trans0_default_img, trans0_click_img, true); }
        private void trans0_MouseLeave(object sender, MouseEventArgs e) { Trans_Hover(trans0, trans0_click, trans0_default_img, trans0_click_img, false); }
        private void trans0_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { Set_Trans(0); }
        private void trans20_MouseEnter(object sender, MouseEventArgs e) { Trans_Hover(trans20, trans20_click, trans20_default_img, trans20_click_img, true); }
        private void trans20_MouseLeave(object sender, MouseEventArgs e) { Trans_Hover(trans20, trans20_click, trans20_default_img, trans20_click_img, false); }
        private void trans20_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { Set_Trans(1); }
        private void trans40_MouseEnter(object sender, MouseEventArgs e) { Trans_Hover(trans40, trans40_click, trans40_default_img, trans40_click_img, true); }
        private void trans40_MouseLeave(object sender, MouseEventArgs e) { Trans_Hover(trans40, trans40_click, trans40_default_img, trans40_click_img, false); }
        private void trans40_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { Set_Trans(2); }
        private void trans60_MouseEnter(object sender, MouseEventArgs e) { Trans_Hover(trans60, trans60_click, trans60_default_img, trans60_click_img, true); }
        private void trans60_MouseLeave(object sender, MouseEventArgs e) { Trans_Hover(trans60, trans60_click, trans60_default_img, trans60_click_img, false); }
        private void trans60_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { Set_Trans(3); }
        private void trans80_MouseEnter(object sender, MouseEventArgs e) { Trans_Hover(trans80, trans80_click, trans80_default_img, trans80_click_img, true); }
        private void trans80_MouseLeave(object sender, MouseEventArgs e) { Trans_Hover(trans80, trans80_click, trans80_default_img, trans80_click_img, false); }
        private void trans80_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { Set_Trans(4); }

        /// <summary>
        /// The slider is in seconds, 5 to 30 in steps of 5; the monitor takes the step (E0 30):
        /// 5 s is 0 and 30 s is 5.
        /// </summary>
        private void display_time_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int seconds = (int)display_time.Value;
            display_time_val.Content = seconds.ToString();
            if (display_time.IsMouseCaptureWithin)
            {
                display_time_val.Foreground = display_time_sec.Foreground = Col_Sel.Foreground;
            }
            int step = seconds / 5 - 1;
            if (step < 0 || step > 5)
            {
                return;
            }
            SetOSD(3, new byte[] { 0xE0, 0x30, (byte)step });
            GetUIValue.CurrentOSDDisplayTime = (UInt16)step;
        }

        /// <summary>
        /// LED indicator (E0 31): off 1, medium 0, high 2, as GetCurrentLEDIndicator_show reads it.
        /// </summary>
        private void Set_LEDIndicator(UInt16 value)
        {
            SetOSD(3, new byte[] { 0xE0, 0x31, (byte)value });
            GetUIValue.CurrentLEDIndicator = value;
            GetCurrentLEDIndicator_show(value);
        }

        private void led_off_Click(object sender, RoutedEventArgs e) { Set_LEDIndicator(1); }
        private void led_medium_Click(object sender, RoutedEventArgs e) { Set_LEDIndicator(0); }
        private void led_high_Click(object sender, RoutedEventArgs e) { Set_LEDIndicator(2); }

        /// <summary>
        /// Quick switch profiles, E0 32 up, E0 33 down, E0 34 right, E0 35 left. On GBT2800 and
        /// GBT3204 the list lacks the monitor's entry 3, so entries from 3 on send one more (the
        /// reverse of the _show methods).
        /// </summary>
        private void Set_QuickSW(byte register, ComboBox box)
        {
            int value = box.SelectedIndex;
            if (value < 0)
            {
                return;
            }
            if ((Monitor_Model == "GBT2800" || Monitor_Model == "GBT3204") && value > 2)
            {
                value++;
            }
            SetOSD(3, new byte[] { 0xE0, register, (byte)value });
        }

        private void up_priofile_SelectionChanged(object sender, SelectionChangedEventArgs e) { Set_QuickSW(0x32, up_priofile); }
        private void down_priofile_SelectionChanged(object sender, SelectionChangedEventArgs e) { Set_QuickSW(0x33, down_priofile); }
        private void right_priofile_SelectionChanged(object sender, SelectionChangedEventArgs e) { Set_QuickSW(0x34, right_priofile); }
        private void left_priofile_SelectionChanged(object sender, SelectionChangedEventArgs e) { Set_QuickSW(0x35, left_priofile); }

        /// <summary>
        /// Fills the refresh-rate and resolution lists from the current monitor's Windows display
        /// modes and selects the mode in use. FreqUI gets one entry per refresh rate with the modes
        /// at that rate, which ChangeMonitorFreq searches. The selection handlers are detached while
        /// the lists are filled, so filling does not change the display mode.
        /// </summary>
        public void Show_Freq_Resolution()
        {
            if (Current_Monitor_Index < 0 || Current_Monitor_Index >= MonitorDev.Count)
            {
                return;
            }
            Display_Model_Freq disp = MonitorDev[Current_Monitor_Index].SELTEVIAMonitorFreq;
            if (disp == null || disp.Res_Freq == null)
            {
                return;
            }
            Freq_Selection.SelectionChanged -= Freq_Selection_SelectionChanged;
            Resolution.SelectionChanged -= Resolution_SelectionChanged;

            FreqUI.Clear();
            Freq_Selection.Items.Clear();
            Resolution.Items.Clear();
            foreach (Resulution_Freq mode in disp.Res_Freq)
            {
                Freq_Resoultion_UI ui = FreqUI.Find(x => x.freq == mode.freq);
                if (ui == null)
                {
                    ui = new Freq_Resoultion_UI();
                    ui.freq = mode.freq;
                    ui.Res_Freq = new List<Resulution_Freq>();
                    FreqUI.Add(ui);
                    Freq_Selection.Items.Add(mode.freq.ToString());
                }
                ui.Res_Freq.Add(mode);
                string res = string.Format("{0:d} x {1:d}, {2:d} bits ", mode.width, mode.height, mode.bit);
                if (!Resolution.Items.Contains(res))
                {
                    Resolution.Items.Add(res);
                }
            }
            if (disp.Resolution_Index >= 0 && disp.Resolution_Index < disp.Res_Freq.Count)
            {
                Resulution_Freq cur = disp.Res_Freq[disp.Resolution_Index];
                Freq_Selection.SelectedItem = cur.freq.ToString();
                Resolution.SelectedItem = string.Format("{0:d} x {1:d}, {2:d} bits ", cur.width, cur.height, cur.bit);
            }

            Freq_Selection.SelectionChanged += Freq_Selection_SelectionChanged;
            Resolution.SelectionChanged += Resolution_SelectionChanged;
        }
        #endregion

        #region hover of the setting groups
        // A group lights up under the pointer: its label takes the accent colour and the group
        // full opacity, as in the other *_grp handlers.
        private void Group_Hover(Grid grp, Label label, bool enter)
        {
            label.Foreground = enter ? Col_Sel.Foreground : Grey_Brush();
            grp.Opacity = enter ? 1 : 0.4;
            this.Cursor = enter ? Cursors.Hand : Cursors.Arrow;
        }

        private void brightness_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(brightness_grp, brightness_label, true); }
        private void brightness_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(brightness_grp, brightness_label, false); }
        private void contrast_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(contrast_grp, contrast_label, true); }
        private void contrast_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(contrast_grp, contrast_label, false); }
        private void sharpness_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(sharpness_grp, sharpness_label, true); }
        private void sharpness_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(sharpness_grp, sharpness_label, false); }
        private void blackeq_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(blackeq_grp, blackeq_label, true); }
        private void blackeq_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(blackeq_grp, blackeq_label, false); }
        private void vibrance_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(vibrance_grp, colorv_label, true); }
        private void vibrance_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(vibrance_grp, colorv_label, false); }
        private void lowb_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(lowb_grp, lowb_label, true); }
        private void lowb_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(lowb_grp, lowb_label, false); }
        private void super_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(super_grp, super_label, true); }
        private void super_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(super_grp, super_label, false); }
        private void gamma_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(gamma_grp, gamma_label, true); }
        private void gamma_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(gamma_grp, gamma_label, false); }
        private void colortmp_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(colortmp_grp, colortemp_label, true); }
        private void colortmp_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(colortmp_grp, colortemp_label, false); }
        private void overdrive_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(overdrive_grp, overdrive_label, true); }
        private void overdrive_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(overdrive_grp, overdrive_label, false); }
        private void pipsource_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(pipsource_grp, pipsource_label, true); }
        private void pipsource_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(pipsource_grp, pipsource_label, false); }
        private void pipsize_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(pipsize_grp, pipsize_label, true); }
        private void pipsize_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(pipsize_grp, pipsize_label, false); }
        private void piplocation_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(piplocation_grp, piplocation_label, true); }
        private void piplocation_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(piplocation_grp, piplocation_label, false); }
        private void location_grp_MouseEnter(object sender, MouseEventArgs e) { Group_Hover(location_grp, location_label, true); }
        private void location_grp_MouseLeave(object sender, MouseEventArgs e) { Group_Hover(location_grp, location_label, false); }
        #endregion
    }
}
