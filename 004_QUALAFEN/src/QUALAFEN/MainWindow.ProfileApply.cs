/*
 * Moves monitor picture settings between three places: the WPF controls on the main window, the
 * CurrentPage and GamingProfile objects, and the XML profile file that RealTimeSave writes. The
 * reset methods read values from GetUIValue into the sliders and combo boxes while their change
 * handlers are detached, then save each value. The loading methods apply a stored GamingPage by
 * setting each control and then calling its handler once directly. LinkAP2Page and
 * KB0_Click_AP_Link mark one XHDList profile row as pressed, load its page and, for user profiles
 * (tag 6 and up), start a background worker. A process-start event handler matches the started
 * program's file name against each profile's linked application and switches profile on the UI
 * thread, while RealTimeSave does nothing until currentpage_load_finish is 1, which the loaders
 * clear while they apply a page.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.IO;
using System.Management;
using SizeF = System.Windows.Size;
using Size = System.Drawing.Size;
using Color = System.Windows.Media.Color;
using Cursors = System.Windows.Input.Cursors;
using DrawingFont = System.Drawing.Font;
using QUALAFEN;
using System.Xml;
using MessageBox = System.Windows.MessageBox;
using Control = System.Windows.Controls.Control;
using DialogResult = System.Windows.Forms.DialogResult;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;

namespace QUALAFEN
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shows the current picture values from GetUIValue in the controls without firing their
        /// change handlers, and copies each one into CurrentPage as a string. With hook_ap 0, every
        /// value is also saved through RealTimeSave and the Minute and Second boxes are taken from
        /// a_page. Any other hook_ap only refreshes the controls and CurrentPage. From a_page only
        /// Link_AP_Name, Minute and Second are read, and the method ends by showing or hiding the
        /// sRGB cover elements.
        /// </summary>
        public void GetResetPictureMode_UI(GamingPage a_page, int hook_ap)
        {
            //*************
            Overdriver.SelectionChanged -= Overdriver_SelectionChanged;
            // The handler was detached above, so this programmatic change does not run
            // Overdriver_SelectionChanged. A negative value such as -1 is clamped to 0, so the
            // first item is selected rather than none.
            int OD_cur_Hook = Convert.ToInt32(GetUIValue.CurrentOverDriver);
            if (OD_cur_Hook < 0)
            {
                OD_cur_Hook = 0;
            }
            Overdriver.SelectedIndex = OD_cur_Hook;

            Overdriver.SelectionChanged += Overdriver_SelectionChanged;
            // CurrentPage takes the index read back from the control, so it matches what is shown,
            // e.g. "0" after clamping -1.
            CurrentPage.Overdrive = Overdriver.SelectedIndex.ToString();

            // Saving happens only when hook_ap is 0; RealTimeSave itself also returns early unless
            // currentpage_load_finish is 1.
            if (hook_ap == 0)
            {
                RealTimeSave("OverDrive");
            }

            //****************
            double Brightness_cur_Hook = Convert.ToDouble(GetUIValue.CurrentBrightness);
            Brightness_Slider.ValueChanged -= Brightness_Slider_ValueChanged;

            // A WPF Slider coerces Value into its Minimum..Maximum range, so the Value read back
            // below is the coerced number, not necessarily the raw value from GetUIValue.
            Brightness_Slider.Value = Brightness_cur_Hook;

            Brightness_Slider.ValueChanged += Brightness_Slider_ValueChanged;
            // double.ToString follows the current culture, so a whole value such as 50 is stored
            // as "50", and fractional values use that culture's decimal separator.
            CurrentPage.Brightness = Brightness_Slider.Value.ToString();

            if (hook_ap == 0)
            {
                RealTimeSave("Brightness");
            }

            //****************
            double Contrast_cur_Hook = Convert.ToDouble(GetUIValue.CurrentContrast);
            // Contrast follows the same detach, set, reattach, copy and optional-save order as
            // brightness. Setting Value while the handler is attached would run
            // Contrast_Slider_ValueChanged as well.
            Contrast_Slider.ValueChanged -= Contrast_Slider_ValueChanged;

            Contrast_Slider.Value = Contrast_cur_Hook;

            Contrast_Slider.ValueChanged += Contrast_Slider_ValueChanged;
            CurrentPage.Contrast = Contrast_Slider.Value.ToString();

            if (hook_ap == 0)
            {
                RealTimeSave("Contrast");
            }

            //****************
            double Sharpness_cur_Hook = Convert.ToDouble(GetUIValue.CurrentSharpness);
            Sharpness_Slider.ValueChanged -= Sharpness_Slider_ValueChanged;

            Sharpness_Slider.Value = Sharpness_cur_Hook;

            Sharpness_Slider.ValueChanged += Sharpness_Slider_ValueChanged;
            CurrentPage.Sharpness = Sharpness_Slider.Value.ToString();

            if (hook_ap == 0)
            {
                RealTimeSave("Sharpness");
            }

            //****************
            double LowBlueLight_cur_Hook = Convert.ToDouble(GetUIValue.CurrentLowBlueLight);
            // Low blue light uses the same pattern and is saved under the "LowBlueLight" node.
            LowBlueLight_Slider.ValueChanged -= LowBlueLight_Slider_ValueChanged;
            LowBlueLight_Slider.Value = LowBlueLight_cur_Hook;
            LowBlueLight_Slider.ValueChanged += LowBlueLight_Slider_ValueChanged;
            CurrentPage.LowBlueLight = LowBlueLight_Slider.Value.ToString();
            if (hook_ap == 0)
            {
                RealTimeSave("LowBlueLight");
            }

            //****************
            double SuperResolution_cur_Hook = Convert.ToDouble(GetUIValue.CurrentSuperResolution);
            // Super resolution uses the same pattern and is saved under the "SuperResolution"
            // node.
            SuperResolution_Slider.ValueChanged -= SuperResolution_Slider_ValueChanged;
            SuperResolution_Slider.Value = SuperResolution_cur_Hook;
            SuperResolution_Slider.ValueChanged += SuperResolution_Slider_ValueChanged;
            CurrentPage.SuperResolution = SuperResolution_Slider.Value.ToString();

            if (hook_ap == 0)
            {
                RealTimeSave("SuperResolution");
            }

            //****************
            double BlackeQ_cur_Hook = Convert.ToDouble(GetUIValue.CurrentBlackEQ);
            // The value read from BlackeQ_Slider is stored in CurrentPage.BlackEQ and saved under
            // the "BlackEQ" node.
            BlackeQ_Slider.ValueChanged -= BlackeQ_Slider_ValueChanged;

            BlackeQ_Slider.Value = BlackeQ_cur_Hook;

            BlackeQ_Slider.ValueChanged += BlackeQ_Slider_ValueChanged;
            CurrentPage.BlackEQ = BlackeQ_Slider.Value.ToString();

            if (hook_ap == 0)
            {
                RealTimeSave("BlackEQ");
            }

            //****************       
            double ColorVibrance_cur_Hook = Convert.ToDouble(GetUIValue.CurrentColorVibrance);
            // Color vibrance is shown on Color_Slider and saved under the "ColorVibrance" node.
            Color_Slider.ValueChanged -= Color_Slider_ValueChanged;

            Color_Slider.Value = ColorVibrance_cur_Hook;

            Color_Slider.ValueChanged += Color_Slider_ValueChanged;
            CurrentPage.ColorVibrance = Color_Slider.Value.ToString();

            if (hook_ap == 0)
            {
                RealTimeSave("ColorVibrance");
            }

            //****************

            Gamma.SelectionChanged -= Gamma_SelectionChanged;
            // A negative gamma index is clamped to 0 before it is selected, as for overdrive.
            int gamma_cur_Hook = Convert.ToInt32(GetUIValue.CurrentGamma);
            if (gamma_cur_Hook < 0)
            {
                gamma_cur_Hook = 0;
            }
            Gamma.SelectedIndex = gamma_cur_Hook;

            Gamma.SelectionChanged += Gamma_SelectionChanged;
            CurrentPage.Gamma = Gamma.SelectedIndex.ToString();

            if (hook_ap == 0)
            {
                RealTimeSave("Gamma");
            }

            //***********************
            GetCurrentDyacOn_show(GetUIValue.CurrentDyacOn);

            // For Dyac the only control update is GetCurrentDyacOn_show. The saved text is
            // whatever CurrentPage.Dyac holds at this point, because this method does not assign
            // it.
            if (hook_ap == 0)
            {
                RealTimeSave("Dyac");
            }
            //****************
            Color_temp.SelectionChanged -= Color_temp_SelectionChanged;
            int Color_temp_s_cur_hook = Convert.ToInt32(GetUIValue.CurrentColorTemperature);
            if (Color_temp_s_cur_hook < 0)
            {
                Color_temp_s_cur_hook = 0;
            }
            // The color temperature index is clamped at 0 and set while its handler is detached.
            Color_temp.SelectedIndex = Color_temp_s_cur_hook;            
            Color_temp.SelectionChanged += Color_temp_SelectionChanged;
            CurrentPage.ColorTemp = Color_temp.SelectedIndex.ToString();

            if (hook_ap == 0)
            {
                RealTimeSave("ColorTemperature");
            }
            //******************
            user_select_file = a_page.Link_AP_Name;
            // user_select_file keeps the full linked path, which RealTimeSave("LinkAP") writes.
            // The text box shows only what GetEXE returns for that path, and exe_file_name copies
            // the shown text.
            LinkAP_EXE.Text = GetEXE(user_select_file);
            exe_file_name = LinkAP_EXE.Text.ToString();
            // The timer boxes are restored only when hook_ap is 0; a negative stored minute or
            // second selects index 0.
            if (hook_ap == 0)
            {
                int min = Convert.ToInt32(a_page.Minute);
                if (min < 0)
                {
                    min = 0;
                }
                Minute.SelectedIndex = min;
                int sec = Convert.ToInt32(a_page.Second);
                if (sec < 0)
                {
                    sec = 0;
                }
                Second.SelectedIndex = sec;
            }

            // When sRGB_select is 1, sRGB_cover and sRGB_cover3 are shown, and sRGB_cover4 is
            // shown only for the listed Monitor_Model values. Any other sRGB_select hides all
            // three.
            if (sRGB_select == 1)
            {
                sRGB_cover.Visibility = Visibility.Visible;
                sRGB_cover3.Visibility = Visibility.Visible;
                if (Monitor_Model == "GBT2713" || Monitor_Model == "GBT2718" || Monitor_Model == "GBT2403" || Monitor_Model == "GBT270D" || Monitor_Model == "GBT3209")
                {
                    sRGB_cover4.Visibility = Visibility.Visible;
                }
                else
                {
                    sRGB_cover4.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                sRGB_cover.Visibility = Visibility.Hidden;
                sRGB_cover3.Visibility = Visibility.Hidden;
                sRGB_cover4.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Reads the monitor state, then applies it to the controls and saves every value, like
        /// GetResetPictureMode_UI with hook_ap 0 but without touching the linked application or the
        /// timer boxes. Novatek_run_flag and lock_flag stay 1 for the whole run. The sleeps block
        /// the calling thread for 700 ms in total before any control is updated.
        /// </summary>
        public void GetResetPictureMode()
        {
            Novatek_run_flag = 1;
            lock_flag = 1;
            Thread.Sleep(100);
            // GetCurrent_Status_50 and GetCurrent_Status_51 run in this order, each followed by
            // 300 ms, before GetUIValue is read below.
            GetCurrent_Status_50();
            Thread.Sleep(300);
            GetCurrent_Status_51();
            Thread.Sleep(300);
            //*************
            Overdriver.SelectionChanged -= Overdriver_SelectionChanged;
            int OD_cur_Hook = Convert.ToInt32(GetUIValue.CurrentOverDriver);
            if (OD_cur_Hook < 0)
            {
                OD_cur_Hook = 0;
            }
            Overdriver.SelectedIndex = OD_cur_Hook;



            Overdriver.SelectionChanged += Overdriver_SelectionChanged;
            CurrentPage.Overdrive = Overdriver.SelectedIndex.ToString();
            // Unlike the _UI variant, every value is saved unconditionally here. Each save still
            // depends on currentpage_load_finish being 1.
            RealTimeSave("OverDrive");

            //****************
            double Brightness_cur_Hook = Convert.ToDouble(GetUIValue.CurrentBrightness);
            Brightness_Slider.ValueChanged -= Brightness_Slider_ValueChanged;

            Brightness_Slider.Value = Brightness_cur_Hook;

            Brightness_Slider.ValueChanged += Brightness_Slider_ValueChanged;
            CurrentPage.Brightness = Brightness_Slider.Value.ToString();
            RealTimeSave("Brightness");

            //****************
            double Contrast_cur_Hook = Convert.ToDouble(GetUIValue.CurrentContrast);
            Contrast_Slider.ValueChanged -= Contrast_Slider_ValueChanged;

            Contrast_Slider.Value = Contrast_cur_Hook;

            Contrast_Slider.ValueChanged += Contrast_Slider_ValueChanged;
            CurrentPage.Contrast = Contrast_Slider.Value.ToString();
            RealTimeSave("Contrast");

            //****************
            double Sharpness_cur_Hook = Convert.ToDouble(GetUIValue.CurrentSharpness);
            Sharpness_Slider.ValueChanged -= Sharpness_Slider_ValueChanged;

            Sharpness_Slider.Value = Sharpness_cur_Hook;

            Sharpness_Slider.ValueChanged += Sharpness_Slider_ValueChanged;
            CurrentPage.Sharpness = Sharpness_Slider.Value.ToString();
            RealTimeSave("Sharpness");

            //****************
            double LowBlueLight_cur_Hook = Convert.ToDouble(GetUIValue.CurrentLowBlueLight);
            LowBlueLight_Slider.ValueChanged -= LowBlueLight_Slider_ValueChanged;
            LowBlueLight_Slider.Value = LowBlueLight_cur_Hook;
            LowBlueLight_Slider.ValueChanged += LowBlueLight_Slider_ValueChanged;
            CurrentPage.LowBlueLight = LowBlueLight_Slider.Value.ToString();
            RealTimeSave("LowBlueLight");

            //****************
            double SuperResolution_cur_Hook = Convert.ToDouble(GetUIValue.CurrentSuperResolution);
            SuperResolution_Slider.ValueChanged -= SuperResolution_Slider_ValueChanged;

            SuperResolution_Slider.Value = SuperResolution_cur_Hook;

            SuperResolution_Slider.ValueChanged += SuperResolution_Slider_ValueChanged;
            CurrentPage.SuperResolution = SuperResolution_Slider.Value.ToString();

            RealTimeSave("SuperResolution");

            //****************
            double BlackeQ_cur_Hook = Convert.ToDouble(GetUIValue.CurrentBlackEQ);
            BlackeQ_Slider.ValueChanged -= BlackeQ_Slider_ValueChanged;

            BlackeQ_Slider.Value = BlackeQ_cur_Hook;

            BlackeQ_Slider.ValueChanged += BlackeQ_Slider_ValueChanged;
            CurrentPage.BlackEQ = BlackeQ_Slider.Value.ToString();

            RealTimeSave("BlackEQ");

            //****************
            double ColorVibrance_cur_Hook = Convert.ToDouble(GetUIValue.CurrentColorVibrance);
            Color_Slider.ValueChanged -= Color_Slider_ValueChanged;

            Color_Slider.Value = ColorVibrance_cur_Hook;

            Color_Slider.ValueChanged += Color_Slider_ValueChanged;
            CurrentPage.ColorVibrance = Color_Slider.Value.ToString();

            RealTimeSave("ColorVibrance");

            //****************
            Gamma.SelectionChanged -= Gamma_SelectionChanged;
            int gamma_cur_Hook = Convert.ToInt32(GetUIValue.CurrentGamma);
            if (gamma_cur_Hook < 0)
            {
                gamma_cur_Hook = 0;
            }
            Gamma.SelectedIndex = gamma_cur_Hook;

            Gamma.SelectionChanged += Gamma_SelectionChanged;
            CurrentPage.Gamma = Gamma.SelectedIndex.ToString();

            RealTimeSave("Gamma");
            //****************
            GetCurrentDyacOn_show(GetUIValue.CurrentDyacOn);
            // The Dyac save writes CurrentPage.Dyac as it stands after GetCurrentDyacOn_show.
            RealTimeSave("Dyac");
            //****************
            Color_temp.SelectionChanged -= Color_temp_SelectionChanged;
            int Colo_temp_cur_hook = Convert.ToInt32(GetUIValue.CurrentColorTemperature);
            if (Colo_temp_cur_hook < 0)
            {
                Colo_temp_cur_hook = 0;
            }
            Color_temp.SelectedIndex = Colo_temp_cur_hook;
            Color_temp.SelectionChanged += Color_temp_SelectionChanged;
            CurrentPage.ColorTemp = Color_temp.SelectedIndex.ToString();

            RealTimeSave("ColorTemperature");

            // Both flags return to 0 only here, after the last save.
            Novatek_run_flag = 0;
            lock_flag = 0;
        }

        /// <summary>
        /// Sends a stored list of monitor commands. First one fixed three-byte command goes through
        /// SetOSD, then each XML2CurrentPageData entry's Y_temp with its count, in list order, and
        /// lock_flag is 1 for the whole run. The pauses add up to 1800 ms, plus 200 ms per entry,
        /// plus 300 ms. Three entries block the calling thread for 2.7 s, and an empty list still
        /// takes 2.1 s.
        /// </summary>
        public void XML2CurrentPage_Set()
        {
            lock_flag = 1;
            Byte[] cmd_s46 = new byte[3];
            cmd_s46[0] = 0xe0;
            cmd_s46[1] = 0x2c;
            cmd_s46[2] = 0x08;
            SetOSD(3, cmd_s46);
            // This 1800 ms pause after the fixed command comes before any list entry is sent.
            Thread.Sleep(1800);
            // LinkAP2Page and KB0_Click_AP_Link clear XML2CurrentPageData before they load a page.
            // Entries are sent in index order with 200 ms between them.
            for (int i = 0; i < (XML2CurrentPageData.Count); i++)
            {
                SetOSD(XML2CurrentPageData[i].count, XML2CurrentPageData[i].Y_temp);
                Thread.Sleep(200);
            }
            Thread.Sleep(300);
            lock_flag = 0;
        }
        /// <summary>
        /// Applies a stored GamingPage to the window. Each picture control is set from the page
        /// with its handler detached, the handler is then called once directly with a null event
        /// argument, and the handler is reattached. Handlers therefore run exactly once per
        /// setting, even when the value does not change, and Dyac is not among the settings
        /// applied. Callers in this file set currentpage_load_finish to 0 around this call, so any
        /// RealTimeSave made meanwhile returns without writing.
        /// </summary>
        public void XML2CurrentPage(GamingPage XmlPage)
        {
            //*************

            Overdriver.SelectionChanged -= Overdriver_SelectionChanged;

            int OD_cur_Hook = Convert.ToInt32(XmlPage.Overdrive);
            if (OD_cur_Hook < 0)
            {
                OD_cur_Hook = 0;
            }
            Overdriver.SelectedIndex = OD_cur_Hook;
            // The handler receives null instead of SelectionChangedEventArgs on this path, so it
            // has to work from the control's state alone.
            Overdriver_SelectionChanged(Overdriver, null);

            Overdriver.SelectionChanged += Overdriver_SelectionChanged;

            //****************

            double Brightness_cur_Hook = Convert.ToDouble(XmlPage.Brightness);
            Brightness_Slider.ValueChanged -= Brightness_Slider_ValueChanged;
            Brightness_Slider.Value = Brightness_cur_Hook;
            // Slider handlers are called the same way, with null instead of the value-changed
            // event arguments.
            Brightness_Slider_ValueChanged(Brightness_Slider, null);

            Brightness_Slider.ValueChanged += Brightness_Slider_ValueChanged;

            //****************
            double Contrast_cur_Hook = Convert.ToDouble(XmlPage.Contrast);
            Contrast_Slider.ValueChanged -= Contrast_Slider_ValueChanged;

            Contrast_Slider.Value = Contrast_cur_Hook;
            Contrast_Slider_ValueChanged(Contrast_Slider, null);

            Contrast_Slider.ValueChanged += Contrast_Slider_ValueChanged;
            //****************
            double Sharpness_cur_Hook = Convert.ToDouble(XmlPage.Sharpness);
            Sharpness_Slider.ValueChanged -= Sharpness_Slider_ValueChanged;

            Sharpness_Slider.Value = Sharpness_cur_Hook;
            Sharpness_Slider_ValueChanged(Sharpness_Slider, null);


            Sharpness_Slider.ValueChanged += Sharpness_Slider_ValueChanged;
            //****************
            double LowBlueLight_cur_Hook = Convert.ToDouble(XmlPage.LowBlueLight);
            LowBlueLight_Slider.ValueChanged -= LowBlueLight_Slider_ValueChanged;

            LowBlueLight_Slider.Value = LowBlueLight_cur_Hook;
            LowBlueLight_Slider_ValueChanged(LowBlueLight_Slider, null);


            LowBlueLight_Slider.ValueChanged += LowBlueLight_Slider_ValueChanged;
            //****************
            double SuperResolution_cur_Hook = Convert.ToDouble(XmlPage.SuperResolution);
            SuperResolution_Slider.ValueChanged -= SuperResolution_Slider_ValueChanged;

            SuperResolution_Slider.Value = SuperResolution_cur_Hook;
            SuperResolution_Slider_ValueChanged(SuperResolution_Slider, null);


            SuperResolution_Slider.ValueChanged += SuperResolution_Slider_ValueChanged;
            //****************
            double BlackeQ_cur_Hook = Convert.ToDouble(XmlPage.BlackEQ);
            BlackeQ_Slider.ValueChanged -= BlackeQ_Slider_ValueChanged;

            BlackeQ_Slider.Value = BlackeQ_cur_Hook;
            BlackeQ_Slider_ValueChanged(BlackeQ_Slider, null);


            BlackeQ_Slider.ValueChanged += BlackeQ_Slider_ValueChanged;
            //****************       
            double ColorVibrance_cur_Hook = Convert.ToDouble(XmlPage.ColorVibrance);
            Color_Slider.ValueChanged -= Color_Slider_ValueChanged;

            Color_Slider.Value = ColorVibrance_cur_Hook;
            Color_Slider_ValueChanged(Color_Slider, null);


            Color_Slider.ValueChanged += Color_Slider_ValueChanged;
            //****************

            Gamma.SelectionChanged -= Gamma_SelectionChanged;
            // A negative gamma index from the page is clamped to 0 before selection.
            int gamma_cur_Hook = Convert.ToInt32(XmlPage.Gamma);
            if (gamma_cur_Hook < 0)
            {
                gamma_cur_Hook = 0;
            }
            Gamma.SelectedIndex = gamma_cur_Hook;
            Gamma_SelectionChanged(Gamma, null);


            Gamma.SelectionChanged += Gamma_SelectionChanged;
            //****************
            Color_temp.SelectionChanged -= Color_temp_SelectionChanged;
            // A negative color temperature index from the page is clamped to 0 before selection.
            int Colo_temp_cur_hook = Convert.ToInt32(XmlPage.ColorTemp);
            if (Colo_temp_cur_hook < 0)
            {
                Colo_temp_cur_hook = 0;
            }
            Color_temp.SelectedIndex = Colo_temp_cur_hook;
            Color_temp_SelectionChanged(Color_temp, null);


            Color_temp.SelectionChanged += Color_temp_SelectionChanged;
            //******************
            user_select_file = XmlPage.Link_AP_Name;
            // The linked path is kept in user_select_file, while the text box and exe_file_name
            // get what GetEXE returns for it.
            LinkAP_EXE.Text = GetEXE(user_select_file);
            exe_file_name = LinkAP_EXE.Text.ToString();
            // Any conversion or selection failure for the timer values is swallowed. If the minute
            // step throws, the second is left unchanged too.
            try
            {
                int min = Convert.ToInt32(XmlPage.Minute);
                if (min < 0)
                {
                    min = 0;
                }
                Minute.SelectedIndex = min;
                int sec = Convert.ToInt32(XmlPage.Second);
                if (sec < 0)
                {
                    sec = 0;
                }
                Second.SelectedIndex = sec;
            }
            catch
            {
            }

            //******************
            Byte[] OSD_Status_cmd = new Byte[4];
            OSD_Status_cmd[0] = 0xe0;

            // For Current_Press 0 to 5, the XHDList row at that same index is selected and
            // scrolled into view. A value of -1 returns at once, leaving Modify_Index unchanged.
            if (Current_Press < 6)
            {
                KBBtnStyle_Sel FOO = new KBBtnStyle_Sel();
                if (Current_Press == -1)
                {
                    return;
                }                          
                FOO = (KBBtnStyle_Sel)XHDList.Items[Current_Press];
                // Writing the item back and refreshing makes the list redraw it before it is
                // selected.
                XHDList.Items[Current_Press] = FOO;
                XHDList.Items.Refresh();

                XHDList.SelectedIndex = Current_Press;
                XHDList.SelectedItem = XHDList.Items[XHDList.SelectedIndex];
                XHDList.ScrollIntoView(XHDList.SelectedItem);

                // Both title fields take the selected row's KB_Title.
                add_text_title = FOO.KB_Title;
                xhdlist_org_item_title = FOO.KB_Title;
            }
            // Reached for every Current_Press except -1; at 6 and above no row is selected by this
            // method.
            Modify_Index = Current_Press;
        }

        /// <summary>
        /// Switches to the user profile whose tag is tagg (tag 8 maps to XHDList row 2) and loads
        /// it. If that row is not already pressed, the new row is marked with press "1",
        /// enable_flag "false" and poly_for, and its GamingProfile entry is loaded. If it is
        /// already pressed, the current profile is reloaded. Unlike KB0_Click_AP_Link, CurrentPage
        /// is not reassigned here.
        /// </summary>
        private void LinkAP2Page(string tagg)
        {
            XML2CurrentPageData.Clear();
            // Loading is made visible here, and nothing in this method hides it again.
            Loading.Visibility = Visibility.Visible;

            KBBtnStyle_Sel FOO = new KBBtnStyle_Sel();
            KBBtnStyle_Sel FOO2 = new KBBtnStyle_Sel();
            int A_index2 = Convert.ToInt32(tagg) - 6;
            FOO2 = (KBBtnStyle_Sel)XHDList.Items[A_index2];
            // A null press counts as not pressed, so the row is treated as a new selection.
            if (FOO2.press == "0" || FOO2.press == null)
            {
                // The previous button is released before the new one is marked, so at most one
                // item has press "1". Only a previously pressed user profile has a row to release.
                if (Current_Press >= 6)
                {
                    FOO = (KBBtnStyle_Sel)XHDList.Items[Current_Press - 6];
                    FOO.press = "0";
                    FOO.enable_flag = "true";
                    FOO.KB_poly = Brushes.Black;
                    XHDList.Items[Current_Press - 6] = FOO;
                }
                // Current_Press takes the tag itself, so GamingProfile is indexed by tag while
                // XHDList is indexed by tag minus 6.
                Current_Press = Convert.ToInt32(Convert.ToInt32(tagg));
                Modify_Index = Current_Press;
                FOO2.press = "1";
                FOO2.enable_flag = "false";
                FOO2.KB_poly = poly_for;
                XHDList.Items[A_index2] = FOO2;
                XHDList.Items.Refresh();
                GamingPage GG; GG = new GamingPage();
                GG = GamingProfile[Current_Press];
                // While currentpage_load_finish is 0, RealTimeSave returns without writing, so the
                // handlers run by XML2CurrentPage do not write the page back to the file.
                // loading_page is 1 for the same span.
                currentpage_load_finish = 0;
                loading_page = 1;
                XML2CurrentPage(GG);
                loading_page = 0;
                currentpage_load_finish = 1;
            }
            else
            {
                // Current_Press is unchanged in this branch, so the same profile is loaded again.
                GamingPage xxx; xxx = new GamingPage();
                xxx = GamingProfile[Current_Press];
                currentpage_load_finish = 0;
                loading_page = 1;
                XML2CurrentPage(xxx);
                loading_page = 0;
                currentpage_load_finish = 1;
            }

            // Built-in modes below 6 skip the worker. User profiles run DoXML2PageVWork on a
            // worker thread and AfterXML2PageWork when it finishes, both after this method has
            // returned.
            if (Current_Press >= 6)
            {
                BackgroundWorker ww = new BackgroundWorker();
                ww.WorkerSupportsCancellation = true;
                ww.WorkerReportsProgress = true;
                ww.DoWork += new DoWorkEventHandler(DoXML2PageVWork);
                ww.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AfterXML2PageWork);
                ww.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Switches to the user profile named by GG.tag, as LinkAP2Page does, but always re-marks
        /// the row even when it is already pressed. It also resets the picture mode with
        /// PictureMode_Default, shows the profile title and icon, and sets CurrentPage to the
        /// GamingProfile entry. startWatch_EventArrived reaches it through the dispatcher when a
        /// linked program starts.
        /// </summary>
        public void KB0_Click_AP_Link(GamingPage GG)
        {
            XML2CurrentPageData.Clear();
            Loading.Visibility = Visibility.Visible;

            KBBtnStyle_Sel FOO = new KBBtnStyle_Sel();
            KBBtnStyle_Sel FOO2 = new KBBtnStyle_Sel();
            // GG.tag is the profile number; e.g. tag "7" uses XHDList row 1.
            int A_index2 = System.Convert.ToInt32(GG.tag.ToString());
            FOO2 = (KBBtnStyle_Sel)XHDList.Items[A_index2 - 6];
            // Only a previously pressed user profile has an XHDList row to release.
            if (Current_Press >= 6)
            {
                FOO = (KBBtnStyle_Sel)XHDList.Items[Current_Press - 6];
                FOO.press = "0";
                FOO.enable_flag = "true";
                FOO.KB_poly = Brushes.Black;
                XHDList.Items[Current_Press - 6] = FOO;
            }

            // From here Current_Press and Modify_Index both equal the new tag.
            Current_Press = System.Convert.ToInt32(GG.tag.ToString());
            Modify_Index = Current_Press;
            FOO2.press = "1";
            FOO2.enable_flag = "false";
            FOO2.KB_poly = poly_for;
            XHDList.Items[Current_Press - 6] = FOO2;
            KB0_text.Text = FOO2.KB_Title;
            PictureMode_Default();
            // A null icon shows default_imageSource2. A bad path or unreadable image throws inside
            // the try and is swallowed, leaving the previous image in place.
            if (FOO2.icon == null)
            {
                Profile_img.Source = default_imageSource2;
            }
            else
            {
                try
                {
                    BitmapImage Bmp = new BitmapImage(new System.Uri(FOO2.icon));
                    if (Bmp != null)
                    {
                        Profile_img.Source = Bmp;
                    }
                    else
                    {
                        Profile_img.Source = default_imageSource2;
                    }

                }
                catch
                {
                }
            }


            XHDList.Items.Refresh();


            GamingPage GG2; GG2 = new GamingPage();
            GG2 = GamingProfile[Current_Press];
            // Unlike LinkAP2Page, CurrentPage is assigned here, before the page is loaded.
            CurrentPage = GG2;

            // Saves are suppressed while the page is applied, as in LinkAP2Page.
            currentpage_load_finish = 0;

            loading_page = 1;
            XML2CurrentPage(GG2);
            loading_page = 0;

            currentpage_load_finish = 1;

            Modify_Index = Current_Press;

            // Only user profiles start the background worker; it completes after this method
            // returns.
            if (Current_Press >= 6)
            {
                BackgroundWorker ww = new BackgroundWorker();
                ww.WorkerSupportsCancellation = true;
                ww.WorkerReportsProgress = true;
                ww.DoWork += new DoWorkEventHandler(DoXML2PageVWork);
                ww.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AfterXML2PageWork);
                ww.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Handles a process-start event. ProcessName from the event is compared exactly, including
        /// case, with the file-name part of each profile's Link_AP_Name, skipping the profile
        /// already pressed. The first match switches profile and ends the search. Controls are only
        /// touched inside Dispatcher.BeginInvoke, since this event is raised on a thread other than
        /// the UI thread. Tags below 6 select a picture mode with lock_flag set to 1, and tags 6
        /// and up go through KB0_Click_AP_Link.
        /// </summary>
        private void startWatch_EventArrived(object sender, EventArrivedEventArgs e)
        {
            string appname = e.NewEvent.Properties["ProcessName"].Value.ToString();

            for (int i = 0; i < GamingProfile.Count; i++)
            {
                GamingPage GG; GG = new GamingPage();
                GG = GamingProfile[i];
                // The comparison is between strings, so a tag of "7" matches Current_Press 7 and
                // that profile is skipped.
                if (GG.tag.ToString() != Current_Press.ToString())
                {
                    string result = null;

                    // Profiles with a null or empty linked path are never matched.
                    if (GG.Link_AP_Name != "" && GG.Link_AP_Name != null)
                    {
                        // Reversing, cutting at the first backslash and reversing back keeps the
                        // text after the last backslash. "C:\Games\x.exe" becomes
                        // "exe.x\semaG\:C", then "exe.x", then "x.exe"; a path with no backslash
                        // is kept whole.
                        result = Reverse(GG.Link_AP_Name);
                        int Val1 = result.IndexOf("\\");
                        if (Val1 != -1)
                        {
                            result = result.Remove(Val1);
                        }

                        result = Reverse(result);

                        int value_tag = Convert.ToInt32(GG.tag);

                        if (result == appname)
                        {
                            // hook_ap_find is set and cleared on this thread around BeginInvoke,
                            // which only queues the work, so it can already be 0 again when the
                            // queued action runs.
                            hook_ap_find = 1;

                            if (value_tag < 6)
                            {
                                this.Dispatcher.BeginInvoke
                                (
                                  new Action(() =>
                                  {
                                      // lock_flag is set to 1 inside the queued action and is not
                                      // cleared in this method.
                                      lock_flag = 1;
                                      Current_Press = System.Convert.ToInt32(GG.tag);

                                      PictureMode_Select(Current_Press);
                                      Picture_Index_Multi = Current_Press;
                                  })
                                );
                            }
                            else
                            {
                                this.Dispatcher.BeginInvoke
                                (
                                  new Action(() =>
                                  {
                                      // GG is declared inside the loop, so each queued lambda
                                      // captures its own profile.
                                      KB0_Click_AP_Link(GG);
                                  })
                                );
                            }
                            hook_ap_find = 0;
                            // Only the first matching profile is applied.
                            break;
                        }
                    }
                }
            }
        }
        private void title_border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove lets the window be dragged by its title border; WPF requires the left
            // button to be down, which this event provides.
            DragMove();
        }

        private void Main_Board_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void Hotkey_Add_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marking Space as handled stops this KeyDown from routing further, so the space key
            // does not reach the control's default handling.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {

            // Deletes using the currently pressed profile number, not anything taken from the
            // sender.
            Delete_XHDList(Current_Press);

        }

        /// <summary>
        /// Updates one field of hotkey entry h{tag_num} in Hotkey.xml; e.g. tag_num "3" with
        /// node_item "ctrl" sets body/h3/ctrl. The whole file is loaded and written on every call.
        /// An unrecognised node_item changes nothing, but the file is still saved. A missing node
        /// throws NullReferenceException, which is not caught here.
        /// </summary>
        public void RealtimeSaveHotKey(string tag_num, string node_item, string value)
        {
            doc_page = new XmlDataDocument();
            doc_page.Load(System.IO.Path.Combine(System.Environment.CurrentDirectory, "Hotkey.xml"));
            string node_s = "body/h" + tag_num;
            switch (node_item)
            {
                case "alt":
                    doc_page.SelectSingleNode(node_s + "/alt").InnerText = value;
                    break;
                case "shift":
                    doc_page.SelectSingleNode(node_s + "/shift").InnerText = value;
                    break;
                case "ctrl":
                    doc_page.SelectSingleNode(node_s + "/ctrl").InnerText = value;
                    break;
                case "key":
                    doc_page.SelectSingleNode(node_s + "/key").InnerText = value;
                    break;
                case "vk_key":
                    doc_page.SelectSingleNode(node_s + "/vk_key").InnerText = value;
                    break;
            }
            // The save path is relative, so it resolves against the current directory, the same
            // folder the load used.
            doc_page.Save("Hotkey.xml");
        }
        /// <summary>
        /// Writes one named field of CurrentPage into the user_{Modify_Index} element of the
        /// gprofile_name file; e.g. "Gamma" with Modify_Index 7 sets body/user_7/Gamma to
        /// CurrentPage.Gamma. The whole file is read and saved on each call. Any failure, such as a
        /// missing node, is swallowed and skips both the save and the GamingProfile update. An
        /// unknown node_item still saves the file unchanged.
        /// </summary>
        public void RealTimeSave(string node_item)
        {
            try
            {
                // The loaders set currentpage_load_finish to 0 while they apply a page, so saves
                // triggered during loading are dropped.
                if (currentpage_load_finish != 1)
                {
                    return;
                }
                doc_page = new XmlDataDocument();
                doc_page.Load(System.IO.Path.Combine(System.Environment.CurrentDirectory, gprofile_name));
                // Modify_Index chooses the XML element, while Current_Press chooses the
                // GamingProfile slot below.
                string node_s = "body/user_" + Modify_Index.ToString();
                switch (node_item)
                {
                    case "PageTitle":
                        doc_page.SelectSingleNode(node_s + "/PageTitle").InnerText = CurrentPage.PageTitle;
                        break;

                    case "Brightness":
                        doc_page.SelectSingleNode(node_s + "/Brightness").InnerText = CurrentPage.Brightness;
                        break;
                    case "Contrast":
                        doc_page.SelectSingleNode(node_s + "/Contrast").InnerText = CurrentPage.Contrast;
                        break;
                    case "Sharpness":
                        doc_page.SelectSingleNode(node_s + "/Sharpness").InnerText = CurrentPage.Sharpness;
                        break;
                    case "BlackEQ":
                        doc_page.SelectSingleNode(node_s + "/BlackEQ").InnerText = CurrentPage.BlackEQ;
                        break;
                    case "ColorVibrance":
                        doc_page.SelectSingleNode(node_s + "/ColorVibrance").InnerText = CurrentPage.ColorVibrance;
                        break;
                    case "LowBlueLight":
                        doc_page.SelectSingleNode(node_s + "/LowBlueLight").InnerText = CurrentPage.LowBlueLight;
                        break;
                    case "SuperResolution":
                        doc_page.SelectSingleNode(node_s + "/SuperResolution").InnerText = CurrentPage.SuperResolution;
                        break;
                    case "Gamma":
                        doc_page.SelectSingleNode(node_s + "/Gamma").InnerText = CurrentPage.Gamma;
                        break;
                    case "ColorTemperature":
                        doc_page.SelectSingleNode(node_s + "/ColorTemperature").InnerText = CurrentPage.ColorTemp;
                        break;
                    case "OverDrive":
                        doc_page.SelectSingleNode(node_s + "/OverDrive").InnerText = CurrentPage.Overdrive;
                        break;
                    case "Dyac":
                        doc_page.SelectSingleNode(node_s + "/Dyac").InnerText = CurrentPage.Dyac;
                        break;
                    case "FreeSync":
                        doc_page.SelectSingleNode(node_s + "/FreeSync").InnerText = CurrentPage.FreeSync;
                        break;
                    case "Minute":
                        doc_page.SelectSingleNode(node_s + "/Minute").InnerText = CurrentPage.Minute;
                        break;
                    case "Second":
                        doc_page.SelectSingleNode(node_s + "/Second").InnerText = CurrentPage.Second;
                        break;
                    case "tag":
                        doc_page.SelectSingleNode(node_s + "/tag").InnerText = CurrentPage.tag;
                        break;
                    case "LinkAP":

                        // LinkAP is the only case whose saved value does not come from
                        // CurrentPage: it writes user_select_file and then copies it into
                        // CurrentPage.
                        doc_page.SelectSingleNode(node_s + "/LinkAP").InnerText = user_select_file;
                        CurrentPage.Link_AP_Name = user_select_file;
                        break;
                    case "icon":
                        doc_page.SelectSingleNode(node_s + "/icon").InnerText = CurrentPage.icon;
                        break;
                }
                doc_page.Save(gprofile_name);

                // A page without a tag gets Modify_Index as its tag only after the file is
                // written, so this call does not save that tag.
                if (CurrentPage.tag == null)
                {
                    CurrentPage.tag = Modify_Index.ToString();
                }

                // The in-memory profile list is updated only after a successful save.
                GamingProfile[Current_Press] = CurrentPage;
            }
            catch
            {
            }
        }
    }
}
