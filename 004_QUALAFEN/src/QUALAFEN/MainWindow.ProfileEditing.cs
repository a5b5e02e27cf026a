/*
 * Handles the main window's page switching, skin buttons and the editable list of gaming profiles.
 * Clicking a row in XHDList loads its entry from GamingProfile: press indices below 6 are preset
 * modes, and indices 6 and up map to list row index minus 6. For the presets, a BackgroundWorker
 * sends a three-byte packet through SetOSD and reads status back. Add_Click and Edit_Click open an
 * inline editor, and edit_OK_Click either appends a row and its profile and saves everything, or
 * renames the row and saves its fields in place. Delete_XHDList shifts rows and tags down,
 * rewrites the profile file and reloads it. The handlers share Current_Press, Modify_Index (0
 * means add mode), xhdlist_add_edit and lock_flag.
 */
using picker;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml;
using MessageBox = System.Windows.MessageBox;
namespace QUALAFEN
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Sets the selector's text brush from a resource and rebuilds all four button image
            // brushes from packaged images. Button_Click_3 does the same with a different
            // highlight brush.
            Col_Sel.Foreground = (System.Windows.Media.Brush)FindResource("ComboBoxItemHighlightBrush3");
            normal_btn_B = Change_Skin_color("pack://application:,,,/Images/link_app_default.png");
            normal_btn_F = Change_Skin_color("pack://application:,,,/Images/link_app_hover.png");
            normal_btn_B2 = Change_Skin_color("pack://application:,,,/Images/DefaultImg.png");
            normal_btn_F2 = Change_Skin_color("pack://application:,,,/Images/DefaultImg.png");
        }
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Col_Sel.Foreground = (System.Windows.Media.Brush)FindResource("ComboBoxItemHighlightBrush1");
            normal_btn_B = Change_Skin_color("pack://application:,,,/Images/link_app_default.png");
            normal_btn_F = Change_Skin_color("pack://application:,,,/Images/link_app_hover.png");
            normal_btn_B2 = Change_Skin_color("pack://application:,,,/Images/DefaultImg.png");
            normal_btn_F2 = Change_Skin_color("pack://application:,,,/Images/DefaultImg.png");
        }
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            // Swaps only the selector background, leaving the foreground and image brushes as they
            // are; Button_Click_6 uses the other background resource.
            Col_Sel.Background = (System.Windows.Media.Brush)FindResource("D_BG");
        }
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            Col_Sel.Background = (System.Windows.Media.Brush)FindResource("H_BG");
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Waits 300 ms and then hides the window instead of closing it, so the window
                // object and its state remain for the next show. Any exception is swallowed.
                System.Threading.Thread.Sleep(300);
                this.Hide();
            }
            catch
            {

            }
        }
        public void CheckHotKeyConflicAndSave()
        {
            // A value of -1 means no hotkey row is selected, and then nothing is checked or saved.
            if (HotKeyList_Select != -1)
            {
                // Check_Modify_Conflict returning false means the edited combination clashes. The
                // user then sees a warning and no value is written.
                if (Check_Modify_Conflict() == false)
                {
                    string str = Lang_Obj.Get_Lang_Resource("Hotkey_conflict");
                    string OK = Lang_Obj.Get_Lang_Resource("OK");
                    string Cancel = Lang_Obj.Get_Lang_Resource("Cancel");
                    if (CusMsgBox(str, IconType.WARNING, BtnType.BTN_OK, OK, Cancel, "-1") == true)
                    {
                        return;
                    }
                }
                else
                {
                    // The new item is at once replaced by the selected row, which gets its edit
                    // controls re-enabled and its border cleared before its fields are stored.
                    HotKey_item item = new HotKey_item();
                    item = (HotKey_item)HotKeyList.Items[HotKeyList_Select];
                    item.border_color = null;
                    item.hot_key_del_enable = true;
                    item.hot_key_add_enable = true;
                    item.modify_ok = new BitmapImage(new
                    Uri("pack://application:,,,/Images/confirm.png"));
                    item.alt_enable = true;
                    item.ctrl_enable = true;
                    item.shift_enable = true; ;
                    item.hot_enable = true;
                    // Each modifier flag, the key text and the virtual-key code are saved
                    // separately under the row's Hot_key_tag, so all five stored values match the
                    // row on screen.
                    RealtimeSaveHotKey(item.Hot_key_tag, "alt", item.alt);
                    RealtimeSaveHotKey(item.Hot_key_tag, "shift", item.shift);
                    RealtimeSaveHotKey(item.Hot_key_tag, "ctrl", item.control);
                    RealtimeSaveHotKey(item.Hot_key_tag, "key", item.Hot_key);
                    RealtimeSaveHotKey(item.Hot_key_tag, "vk_key", item.vk_key.ToString());
                    // The row is written back and the list refreshed so the changed properties are
                    // drawn again.
                    HotKeyList.Items[HotKeyList_Select] = item;
                    HotKeyList.Items.Refresh();
                }
            }
        }
        private void Display_Support_Nodes_Sub(XmlNode node)
        {
            KBBtnStyle_Sel XHD_k = new KBBtnStyle_Sel();
            // Each child's inner text is appended as one supported model name. Nothing is cleared
            // here, so the caller must empty the list first if it wants a fresh set.
            XmlNodeList chds = node.ChildNodes;
            string str;
            foreach (XmlNode ms in chds)
            {
                str = ms.InnerText;
                Test_support_model.Add(str);
            }
        }
        private void Display_Support_Nodes_EXT(XmlNode node)
        {
            KBBtnStyle_Sel XHD_k = new KBBtnStyle_Sel();
            // Same as the sub-node reader, but the names go to EXT_support_model, which is matched
            // later against Monitor_Model rather than the SoC model.
            XmlNodeList chds = node.ChildNodes;
            string str;
            foreach (XmlNode ms in chds)
            {
                str = ms.InnerText;
                EXT_support_model.Add(str);
            }
        }
        private void Display_Support_Nodes(XmlNode node)
        {
            // Walks only the direct children of the root. Tag names are compared in lower case, so
            // "Support" and "SUPPORT" both match.
            XmlNodeList chds = node.ChildNodes;
            foreach (XmlNode chd in chds)
            {
                if (chd.Name.ToLower() == "support")
                {
                    Display_Support_Nodes_Sub(chd);
                }
                if (chd.Name.ToLower() == "ext")
                {
                    Display_Support_Nodes_EXT(chd);
                }
                if (chd.Name.ToLower() == "panelcheck")
                {
                    XmlNodeList sub_chds = chd.ChildNodes;
                    // Every child overwrites PanelCheck, so only the last child's text under
                    // panelcheck is kept.
                    foreach (XmlNode ms in sub_chds)
                    {
                        PanelCheck = ms.InnerText;
                    }
                }
            }
        }
        private void Page_Select(object sender, RoutedEventArgs e)
        {
            // All six navigation buttons are enabled, and then the sender is disabled and focused.
            // The current page's button can't be pressed again, and every other page stays
            // reachable.
            System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
            Gaming_btn.IsEnabled = true;
            SelteviaKey_btn.IsEnabled = true;
            MonSet_btn.IsEnabled = true;
            AncSet_btn.IsEnabled = true;
            About_btn.IsEnabled = true;
            KVM_btn.IsEnabled = true;
            btn.IsEnabled = false;
            btn.Focus();
            switch (btn.Name)
            {
                case "Gaming_btn":

                    Gaming_Page.Visibility = System.Windows.Visibility.Visible;
                    SelteviaKey_Page.Visibility = System.Windows.Visibility.Hidden;
                    Monitor_Page.Visibility = System.Windows.Visibility.Hidden;
                    ANC_Page.Visibility = System.Windows.Visibility.Hidden;
                    KVM_Page.Visibility = System.Windows.Visibility.Hidden;
                    About_Page.Visibility = System.Windows.Visibility.Hidden;
                    // Refresh redraws rows whose properties changed while the page was hidden.
                    XHDList.Items.Refresh();
                    break;
                case "SelteviaKey_btn":

                    Gaming_Page.Visibility = System.Windows.Visibility.Hidden;
                    SelteviaKey_Page.Visibility = System.Windows.Visibility.Visible;
                    Monitor_Page.Visibility = System.Windows.Visibility.Hidden;
                    ANC_Page.Visibility = System.Windows.Visibility.Hidden;
                    KVM_Page.Visibility = System.Windows.Visibility.Hidden;
                    About_Page.Visibility = System.Windows.Visibility.Hidden;
                    // hotkey_load guards a one-time load. The first visit fills the hotkey list
                    // and left pane, and later visits only refresh.
                    if (hotkey_load == 0)
                    {
                        hotkey_load = 1;
                        LoadHotKeyProfile2ListViewfor_show();
                        Hot_Key_left_load_item();                      
                    }                    
                    HotKeyList.Items.Refresh();
                    break;
                case "MonSet_btn":

                    Gaming_Page.Visibility = System.Windows.Visibility.Hidden;
                    SelteviaKey_Page.Visibility = System.Windows.Visibility.Hidden;
                    Monitor_Page.Visibility = System.Windows.Visibility.Visible;
                    ANC_Page.Visibility = System.Windows.Visibility.Hidden;
                    KVM_Page.Visibility = System.Windows.Visibility.Hidden;
                    About_Page.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case "AncSet_btn":

                    Gaming_Page.Visibility = System.Windows.Visibility.Hidden;
                    SelteviaKey_Page.Visibility = System.Windows.Visibility.Hidden;
                    Monitor_Page.Visibility = System.Windows.Visibility.Hidden;
                    ANC_Page.Visibility = System.Windows.Visibility.Visible;
                    KVM_Page.Visibility = System.Windows.Visibility.Hidden;
                    About_Page.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case "KVM_btn":

                    Gaming_Page.Visibility = System.Windows.Visibility.Hidden;
                    SelteviaKey_Page.Visibility = System.Windows.Visibility.Hidden;
                    Monitor_Page.Visibility = System.Windows.Visibility.Hidden;
                    ANC_Page.Visibility = System.Windows.Visibility.Hidden;
                    KVM_Page.Visibility = System.Windows.Visibility.Visible;
                    About_Page.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case "About_btn":

                    Gaming_Page.Visibility = System.Windows.Visibility.Hidden;
                    SelteviaKey_Page.Visibility = System.Windows.Visibility.Hidden;
                    Monitor_Page.Visibility = System.Windows.Visibility.Hidden;
                    ANC_Page.Visibility = System.Windows.Visibility.Hidden;
                    KVM_Page.Visibility = System.Windows.Visibility.Hidden;
                    About_Page.Visibility = System.Windows.Visibility.Visible;
                    ushort Office_Replace = 0;
                    // Reads the current device status before taking CurrentFirmwareVer. The
                    // version is formatted to at least two digits, so 7 shows as "F07" and 12 as
                    // "F12".
                    GetCurrent_Status_50();
                    Office_Replace = GetUIValue.CurrentFirmwareVer;
                    string Office_Replace2 = "";
                    Office_Replace2 = string.Format("{0:00}", Office_Replace);
                    FirmwareVer.Content = "F" + Office_Replace2;
                    // Clears the SoC list before Support.xml is read again, so repeated visits
                    // don't add duplicate names to it.
                    Test_support_model.Clear();
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        // Support.xml is resolved against the process's current directory, not the
                        // executable's folder. If loading or parsing fails, the catch below leaves
                        // the cover as it was.
                        doc.Load(System.IO.Path.Combine(Environment.CurrentDirectory, "Support.xml"));
                        XmlNode node = doc.DocumentElement;
                        Display_Support_Nodes(node);
                        // With no supported SoC names, the cover is hidden. Otherwise it starts
                        // visible and is hidden only if the current monitor's Soc_model equals one
                        // of the listed names.
                        if (Test_support_model.Count == 0)
                        {
                            flash_disable_cover.Visibility = System.Windows.Visibility.Hidden;
                        }
                        else
                        {
                            flash_disable_cover.Visibility = System.Windows.Visibility.Visible;
                            for (int i = 0; i < Test_support_model.Count; i++)
                            {
                                if (MonitorDev[Current_Monitor_Index].Soc_model == Test_support_model[i])
                                {
                                    flash_disable_cover.Visibility = System.Windows.Visibility.Hidden;
                                    break;
                                }
                            }
                        }
                        // A match in the EXT list also hides the cover, even when the SoC check
                        // left it visible.
                        if (EXT_support_model.Count != 0)
                        {
                            for (int i = 0; i < EXT_support_model.Count; i++)
                            {
                                if (Monitor_Model == EXT_support_model[i])
                                {
                                    flash_disable_cover.Visibility = System.Windows.Visibility.Hidden;
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                    break;
            }
        }
        private void DoXML2PageVWork2(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. lock_flag stays 1 from sending the picture mode until
            // both status reads finish, 2.4 s in total with the waits.
            lock_flag = 1;
            PictureIndex(Pic_or_User);
            System.Threading.Thread.Sleep(1800);
            GetCurrent_Status_50();
            System.Threading.Thread.Sleep(300);
            GetCurrent_Status_51();
            System.Threading.Thread.Sleep(300);
            lock_flag = 0;
        }
        private void AfterXML2PageWork2(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs back on the UI thread when the worker finishes. It makes the profile at
            // Picture_Index_Multi the pressed and edited one and applies it to the picture
            // controls before hiding the loading overlay.
            GamingPage pg = new GamingPage();
            pg = GamingProfile[Picture_Index_Multi];
            Current_Press = Picture_Index_Multi;
            Modify_Index = Picture_Index_Multi;
            GetResetPictureMode_UI(pg, 0);
            Loading.Visibility = System.Windows.Visibility.Hidden;
        }
        private void DoXML2PageVWork(object sender, DoWorkEventArgs e)
        {
            // Fills the current page from its XML on the worker thread; the completion handler
            // only hides the loading overlay.
            XML2CurrentPage_Set();
        }
        private void AfterXML2PageWork(object sender, RunWorkerCompletedEventArgs e)
        {
            Loading.Visibility = System.Windows.Visibility.Hidden;
        }
        private void PictureIndex(int chang_index)
        {
            // -1 means no preset is to be sent.
            if (chang_index == -1)
            {
                return;
            }
            // The first byte is always 0xE0 and the second 0x2C, and only the third changes. Index
            // 0 to 3 sends 1 to 4, index 4 sends 0, index 5 sends 5 and sets sRGB_select, and any
            // other index sends 8 and then blocks for 5 s.
            byte[] i2cData1 = new byte[3];
            i2cData1[0] = 0xe0;
            // sRGB_select is reset on every call, so only index 5 leaves it at 1.
            sRGB_select = 0;
            switch (chang_index)
            {
                case 0:
                    i2cData1[1] = 0x2c;
                    i2cData1[2] = 0x01;
                    SetOSD(3, i2cData1);
                    break;
                case 1:
                    i2cData1[1] = 0x2c;
                    i2cData1[2] = 0x02;
                    SetOSD(3, i2cData1);
                    break;
                case 2:
                    i2cData1[1] = 0x2c;
                    i2cData1[2] = 0x03;
                    SetOSD(3, i2cData1);
                    break;
                case 3:
                    i2cData1[1] = 0x2c;
                    i2cData1[2] = 0x04;
                    SetOSD(3, i2cData1);
                    break;
                case 4:
                    i2cData1[1] = 0x2c;
                    i2cData1[2] = 0x00;
                    SetOSD(3, i2cData1);
                    break;
                case 5:
                    i2cData1[1] = 0x2c;
                    i2cData1[2] = 0x05;
                    SetOSD(3, i2cData1);
                    sRGB_select = 1;
                    break;
                default:
                    i2cData1[1] = 0x2c;
                    i2cData1[2] = 0x08;
                    SetOSD(3, i2cData1);
                    Thread.Sleep(5000);
                    break;
            }
        }
        //------------------------------------------------
        private void KB0_Click(object sender, RoutedEventArgs e)
        {
            // While the editor's confirm button is enabled, clicks on profile rows are ignored, so
            // an open add or edit isn't pointed at another row.
            if (edit_OK.IsEnabled == true)
            {
                return;
            }
            XML2CurrentPageData.Clear();
            Loading.Visibility = System.Windows.Visibility.Visible;
            System.Windows.Controls.Button a = sender as System.Windows.Controls.Button;
            KBBtnStyle_Sel item_org = new KBBtnStyle_Sel();
            KBBtnStyle_Sel item_an = new KBBtnStyle_Sel();
            // The button's Tag holds the press index, and its row sits at Tag − 6 in XHDList. For
            // example, Tag "8" is row 2.
            int length = Convert.ToInt32(a.Tag.ToString());
            item_an = (KBBtnStyle_Sel)XHDList.Items[length - 6];
            // Clears the pressed look from the previously pressed user row. Preset presses (below
            // 6) have no row to reset.
            if (Current_Press >= 6)
            {
                item_org = (KBBtnStyle_Sel)XHDList.Items[Current_Press - 6];
                item_org.press = "0";
                item_org.enable_flag = "true";
                item_org.KB_poly = System.Windows.Media.Brushes.Black;
                XHDList.Items[Current_Press - 6] = item_org;
            }
            Current_Press = Convert.ToInt32(a.Tag.ToString());
            Modify_Index = Current_Press;
            item_an.press = "1";
            item_an.enable_flag = "false";
            item_an.KB_poly = poly_for;
            XHDList.Items[Current_Press - 6] = item_an;
            KB0_text.Text = item_an.KB_Title;
            PictureMode_Default();
            // A null icon shows the default image. If the stored path can't be turned into a
            // bitmap, the exception is swallowed and the previous image stays.
            if (item_an.icon == null)
            {
                Profile_img.Source = default_imageSource2;
            }
            else
            {
                try
                {
                    ImageSource src = new BitmapImage(new Uri(item_an.icon));
                    if (src != null)
                    {
                        Profile_img.Source = src;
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
            a.IsEnabled = false;

            // GamingProfile is indexed by the press index itself, with the six presets first, so
            // user profiles start at index 6.
            GamingPage ss = new GamingPage();
            ss = GamingProfile[Current_Press];
            CurrentPage = ss;
            currentpage_load_finish = 0;
            loading_page = 1;
            // Presets are applied on a worker because sending the mode and reading status take
            // several seconds of waits. Pic_or_User carries the index to that worker.
            if (Current_Press < 6)
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.WorkerSupportsCancellation = true;
                worker.WorkerReportsProgress = true;
                Pic_or_User = Current_Press;
                worker.DoWork += new DoWorkEventHandler(DoXML2PageVWork2);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AfterXML2PageWork2);
                worker.RunWorkerAsync();
            }
            else
            {
                // User profiles are first loaded into the page synchronously, and then a second
                // worker runs the XML-to-page set step.
                XML2CurrentPage(ss);
            }
            loading_page = 0;
            currentpage_load_finish = 1;
            Modify_Index = Current_Press;
            if (Current_Press >= 6)
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.WorkerSupportsCancellation = true;
                worker.WorkerReportsProgress = true;
                worker.DoWork += new DoWorkEventHandler(DoXML2PageVWork);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AfterXML2PageWork);
                worker.RunWorkerAsync();
            }
        }
        public void PictureReset()
        {
            // Sends a fixed three-byte packet and waits 600 ms, holding lock_flag at 1 for that
            // time, like the worker that applies picture modes.
            lock_flag = 1;
            byte[] i2cData1 = new byte[3];
            i2cData1[0] = 0xe0;
            i2cData1[1] = 0x4c;
            i2cData1[2] = 0x01;
            SetOSD(3, i2cData1);
            System.Threading.Thread.Sleep(600);
            lock_flag = 0;
        }
        private void list1_Click(object sender, RoutedEventArgs e)
        {

        }

        private ImageSource Get_Icon(string full_path)
        {
            // An empty path returns null, and callers then fall back to their default image.
            if (full_path == "")
                return null;
            try
            {
                // Takes the icon Windows associates with the file and converts its handle into a
                // WPF BitmapSource at its native size.
                Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(full_path);
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            catch (FileNotFoundException)
            {
                return default_imageSource;
            }
        }
        public void Clear_XHDListStatus()
        {
            // Does nothing when no profile is pressed (-1). Otherwise every row whose KB0_Vis is
            // "Hidden" is made visible and written back so the list redraws it.
            if (Current_Press == -1)
            {
                return;
            }
            for (int i = 0; i < XHDList.Items.Count; i++)
            {
                KBBtnStyle_Sel KB_stype = new KBBtnStyle_Sel();
                KB_stype = (KBBtnStyle_Sel)XHDList.Items[i];
                if (KB_stype.KB0_Vis == "Hidden")
                {
                    KB_stype.KB0_Vis = "Visible";
                    XHDList.Items[i] = KB_stype;
                }
            }
            XHDList.Items.Refresh();
        }
        public void create_add_text()
        {
            Clear_XHDListStatus();
            int length = XHDList.Items.Count;
            // The suggested name is "user_" plus user_profile_count. Rows from index 7 onward are
            // searched, and the first row with the same title adds "_2" once. For example, with a
            // count of 3 and a row titled "user_3", the name becomes "user_3_2".
            String user_str = "user_" + user_profile_count.ToString();
            for (int i = 7; i < XHDList.Items.Count; i++)
            {
                KBBtnStyle_Sel KB_stype = new KBBtnStyle_Sel();
                KB_stype = (KBBtnStyle_Sel)XHDList.Items[i];
                if (user_str == KB_stype.KB_Title)
                {
                    user_str = user_str + "_2";
                    break;
                }
            }
            user_edit_profile_title = user_str;
            add_text_title = user_str;
            KB0_text.Text = add_text_title;
            KB0_text.BorderThickness = new Thickness(1, 1, 1, 1);
            // Places the caret after the suggested text, so typing appends to it.
            KB0_text.CaretIndex = KB0_text.Text.Length;
            // Focus is queued at Input priority so that it runs after the current click has been
            // handled and the text box has become editable.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                        new Action(delegate ()
                        {
                            KB0_text.Focus();
                            Keyboard.Focus(KB0_text);
                        }));

        }
        private void edit_Not_Click(object sender, RoutedEventArgs e)
        {
            // Returns the editor to view mode: the normal border comes back, the add and modify
            // borders are hidden, and the title box and image buttons are locked. edit_OK_Click
            // ends with the same steps.
            border_down.Visibility = Visibility.Visible;
            add_border1.Visibility = Visibility.Hidden;
            add_border2.Visibility = Visibility.Hidden;
            modify_border1.Visibility = Visibility.Hidden;
            modify_border2.Visibility = Visibility.Hidden;
            KB0_text.IsReadOnly = true;
            edit_OK.IsEnabled = false;
            edit_Not.IsEnabled = false;
            IMG_SEL.IsEnabled = false;
            Profile_img.IsEnabled = false;
            KB0_text.BorderThickness = new Thickness(0, 0, 0, 0);
            KBBtnStyle_Sel item_an = new KBBtnStyle_Sel();
            // Cancelling with no user profile pressed only closes the editor; otherwise the row's
            // stored title is put back into the text box.
            if (Current_Press < 6)
            {
                return;
            }
            item_an = (KBBtnStyle_Sel)XHDList.Items[Current_Press - 6];
            KB0_text.Text = item_an.KB_Title;
        }
        //------------------------------------------------
        private void edit_OK_Click(object sender, RoutedEventArgs e)
        {
            // CheckXHDListConflict returning false means the title is free to use.
            if (!CheckXHDListConflict())
            {
                // Modify_Index 0 is the add mode that Add_Click sets; any other value is the press
                // index of the row being renamed.
                if (Modify_Index == 0)
                {
                    KBBtnStyle_Sel item_add = new KBBtnStyle_Sel();
                    // A missing or empty chosen image gives the new row the packaged default icon.
                    if (img_sel_file == "" || img_sel_file == null)
                    {
                        item_add.icon = "pack://application:,,,/Images/DefaultImg.png";
                    }
                    else
                    {
                        item_add.icon = img_sel_file;
                    }
                    item_add.KB_Title = KB0_text.Text;
                    // The new row's tag0 takes the running profile_index, which then counts on for
                    // the next addition.
                    item_add.tag0 = profile_index.ToString();
                    item_add.tip = Lang_Obj.Get_Lang_Resource("profile_export");
                    XHDList.Items.Add(item_add);
                    profile_index++;
                    XHDList.SelectedIndex = XHDList.Items.Count - 1;
                    XHDList.SelectedItem = XHDList.Items[XHDList.SelectedIndex];
                    XHDList.ScrollIntoView(XHDList.SelectedItem);
                    // UpdateLayout after ScrollIntoView lets the list create the new row's
                    // container, which ContainerFromIndex returns for focusing.
                    XHDList.UpdateLayout();
                    ((System.Windows.Controls.ListViewItem)XHDList.ItemContainerGenerator.ContainerFromIndex(XHDList.SelectedIndex)).Focus();
                    Modify_Index = XHDList.SelectedIndex;
                    xhdlist_add_edit = 0;
                    // Sets the new row's press index to its row index plus 6, which is also its
                    // index in GamingProfile after the Add below. For example, with two user rows
                    // already present, the new row is row 2, GamingProfile holds 8 entries, and
                    // both give index 8.
                    Modify_Index = XHDList.Items.Count - 1 + 6;
                    FillCurrentPage();
                    CurrentPage.tag = Modify_Index.ToString();
                    GamingPage PG = new GamingPage();
                    PG = CurrentPage;

                    // The profile keeps the raw chosen path, which may be empty, while the list
                    // row above shows the default image in that case.
                    PG.icon = img_sel_file;
                    CurrentPage.icon = img_sel_file;

                    GamingProfile.Add(PG);
                    // Writes the whole profile set to XML after the new entry is added.
                    Save2Xml();
                   
                }
                else
                {
                    KBBtnStyle_Sel XHD_k = new KBBtnStyle_Sel();
                    // Renaming edits the row at Modify_Index − 6 and saves the title and icon at
                    // once through RealTimeSave, without rewriting the whole file.
                    XHD_k = (KBBtnStyle_Sel)XHDList.Items[Modify_Index - 6];
                    if (img_sel_file == "" || img_sel_file == null)
                    {
                        XHD_k.icon = "pack://application:,,,/Images/DefaultImg.png";
                    }
                    else
                    {
                        XHD_k.icon = img_sel_file;
                    }
                    XHD_k.KB_Title = KB0_text.Text;
                    CurrentPage.PageTitle = XHD_k.KB_Title;
                    
                    RealTimeSave("PageTitle");
                    // With no image chosen, the row shows the default icon and the stored profile
                    // icon is saved as an empty string.
                    if (img_sel_file == "" || img_sel_file == null)
                    {
                        XHD_k.icon = "pack://application:,,,/Images/DefaultImg.png";
                        CurrentPage.icon = "";
                        RealTimeSave("icon");
                    }
                    else
                    {
                        XHD_k.icon = img_sel_file;
                        CurrentPage.icon = img_sel_file;
                        RealTimeSave("icon");
                    }
                    XHDList.Items[Modify_Index - 6] = XHD_k;
                    XHDList.Items.Refresh();
                    XHDList.UpdateLayout();
                    // Modify_Index goes back to the pressed row so later edits target it.
                    Modify_Index = Current_Press;
                }
            }
            else
            {
                string str = Lang_Obj.Get_Lang_Resource("Profile_name_conflict");
                string OK = Lang_Obj.Get_Lang_Resource("OK");
                string Cancel = Lang_Obj.Get_Lang_Resource("Cancel");
                // The last row is rolled back only in add mode (xhdlist_add_edit == 0), and only when
                // it is a row without its profile (the add above puts both in at once, after this
                // check). A rename conflict leaves the list unchanged.
                if ((CusMsgBox(str, IconType.WARNING, BtnType.BTN_OK, OK, Cancel, "-1")) && (xhdlist_add_edit == 0) && (XHDList.Items.Count > GamingProfile.Count - 6))
                {
                    XHDList.Items.Remove(XHDList.Items[XHDList.Items.Count - 1]);
                    XHDList.Items.Refresh();
                    profile_index--;
                }
            }
            // Leaves view mode whether the save succeeded or a conflict was reported.
            border_down.Visibility = Visibility.Visible;
            add_border1.Visibility = Visibility.Hidden;
            add_border2.Visibility = Visibility.Hidden;
            modify_border1.Visibility = Visibility.Hidden;
            modify_border2.Visibility = Visibility.Hidden;
            KB0_text.IsReadOnly = true;
            edit_OK.IsEnabled = false;
            edit_Not.IsEnabled = false;
            IMG_SEL.IsEnabled = false;
            Profile_img.IsEnabled = false;
            KB0_text.BorderThickness = new Thickness(0, 0, 0, 0);

        }
        //------------------------------------------------
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Opens the editor in add mode, with the add borders shown and the title box unlocked.
            // It suggests a unique title, clears the chosen image, and sets Modify_Index to 0,
            // which edit_OK_Click reads as "add".
            border_down.Visibility = Visibility.Hidden;
            add_border1.Visibility = Visibility.Visible;
            add_border2.Visibility = Visibility.Visible;
            modify_border1.Visibility = Visibility.Hidden;
            modify_border2.Visibility = Visibility.Hidden;
            KB0_text.IsReadOnly = false;
            edit_OK.IsEnabled = true;
            edit_Not.IsEnabled = true;
            IMG_SEL.IsEnabled = true;
            Profile_img.IsEnabled = true;
            create_add_text();
            img_sel_file = "";
            Modify_Index = 0;
        }
        //------------------------------------------------
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // Presets (press index below 6) can't be renamed. The method stops only if the warning
            // box returns true; otherwise the editor still opens.
            if (Current_Press < 6)
            {
                string str = Lang_Obj.Get_Lang_Resource("Cannot_modify");
                string OK = Lang_Obj.Get_Lang_Resource("OK");
                string Cancel = Lang_Obj.Get_Lang_Resource("Cancel");
                if (CusMsgBox(str, IconType.WARNING, BtnType.BTN_OK, OK, Cancel, "-1"))
                {
                    return;
                }
            }
            border_down.Visibility = Visibility.Hidden;
            add_border1.Visibility = Visibility.Hidden;
            add_border2.Visibility = Visibility.Hidden;
            modify_border1.Visibility = Visibility.Visible;
            modify_border2.Visibility = Visibility.Visible;
            KB0_text.IsReadOnly = false;
            edit_OK.IsEnabled = true;
            edit_Not.IsEnabled = true;
            IMG_SEL.IsEnabled = true;
            Profile_img.IsEnabled = true;
            KB0_text.BorderThickness = new Thickness(1, 1, 1, 1);
            KB0_text.CaretIndex = KB0_text.Text.Length;
            // Focus is deferred, as in create_add_text, so the now-editable text box gets the
            // keyboard.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                        new Action(delegate ()
                        {
                            KB0_text.Focus();
                            Keyboard.Focus(KB0_text);
                        }));

            KBBtnStyle_Sel item_an = new KBBtnStyle_Sel();
            // With nothing pressed (-1), the editor stays open, but no row is loaded and the mode
            // flag isn't set.
            if (Current_Press == -1)
            {
                return;
            }
            // xhdlist_add_edit set to 1 marks edit mode, so a name conflict on confirm doesn't
            // remove the last row.
            xhdlist_add_edit = 1;
            item_an = (KBBtnStyle_Sel)XHDList.Items[Current_Press - 6];
            // The row's current icon is loaded into img_sel_file, so confirming without choosing a
            // new image keeps it instead of falling back to the default.
            img_sel_file = item_an.icon;
            XHDList.SelectedIndex = Current_Press - 6;
            XHDList.SelectedItem = XHDList.Items[XHDList.SelectedIndex];
            XHDList.ScrollIntoView(XHDList.SelectedItem);
            add_text_title = item_an.KB_Title;
            // The original title is kept so the conflict check can tell an unchanged name from a
            // clash.
            xhdlist_org_item_title = item_an.KB_Title;
            Modify_Index = Current_Press;
        }
        //------------------------------------------------
        public void Delete_XHDList(int index)
        {
            // Indices below 6 show a "cannot delete" warning. The method returns only when the box
            // returns true.
            if (index < 6)
            {
                string str = Lang_Obj.Get_Lang_Resource("Cannot_delete");
                string OK = Lang_Obj.Get_Lang_Resource("OK");
                string Cancel = Lang_Obj.Get_Lang_Resource("Cancel");
                if (CusMsgBox(str, IconType.WARNING, BtnType.BTN_OK, OK, Cancel, "-1"))
                {
                    return;
                }
            }
            if (index == -1)
            {
                return;
            }
            // Every row after index moves up one slot with its tag0 decremented, and then the last
            // slot, now a duplicate, is removed. For example, deleting at 7 from rows 0 to 9 moves
            // 8 and 9 into 7 and 8 and removes 9.
            for (int i = 0; i < XHDList.Items.Count; i++)
            {
                if (i > index)
                {
                    KBBtnStyle_Sel XHD_k = new KBBtnStyle_Sel();
                    XHD_k = (KBBtnStyle_Sel)XHDList.Items[i];
                    int int_tag0 = Convert.ToInt32(XHD_k.tag0);
                    int_tag0--;
                    XHD_k.tag0 = int_tag0.ToString();
                    XHD_k.tip = Lang_Obj.Get_Lang_Resource("profile_export");
                    XHDList.Items[i - 1] = XHD_k;
                }
            }
            XHDList.Items.Remove(XHDList.Items[XHDList.Items.Count - 1]);
            XHDList.Items.Refresh();
            // The same shift-and-drop is applied to GamingProfile, decrementing each moved
            // profile's tag.
            for (int i = 0; i < GamingProfile.Count; i++)
            {
                if (i > index)
                {
                    GamingPage PG = new GamingPage();
                    PG = GamingProfile[i];
                    int int_tag = Convert.ToInt32(PG.tag);
                    int_tag--;
                    PG.tag = int_tag.ToString();
                    GamingProfile[i - 1] = PG;
                }
            }
            GamingProfile.Remove(GamingProfile[GamingProfile.Count - 1]);
            user_profile_count--;
            profile_index--;
            Current_Press = -1;
            Modify_Index = Current_Press;
            // Writes an empty "body" root first, so the file holds only the profiles added below.
            using (XmlWriter writer = XmlWriter.Create(gprofile_name))
            {
                writer.WriteStartElement("body");
                writer.WriteEndElement();
                writer.Flush();
            }
            //create new xml
            doc_page = new XmlDataDocument();
            doc_page.Load(System.IO.Path.Combine(Environment.CurrentDirectory, gprofile_name));
            XmlNode node = doc_page.DocumentElement;
            // Each remaining profile is written as element "user_i" in list order. The document is
            // saved after each one, so the file ends up holding all of them.
            for (int i = 0; i < GamingProfile.Count; i++)
            {
                XmlElement profile_name = doc_page.CreateElement(String.Empty, "user_" + i.ToString(), String.Empty);
                add_a_single_page(profile_name, GamingProfile[i]);
                node.AppendChild(profile_name);
                doc_page.Save(gprofile_name);
            }
            // Counters and both lists are reset, and LoadProfileXML rebuilds them from the file
            // just written, so the screen matches the saved order.
            profile_index = 0;
            user_profile_count = 0;
            XHDList.Items.Clear();
            GamingProfile.Clear();
            LoadProfileXML();
        }
        public string Reverse(string text)
        {
            // Null returns null. Other strings are reversed by UTF-16 code unit, so "abc" becomes
            // "cba".
            if (text == null) return null;
            char[] charArray = text.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }
        private void LinkAP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                fpickerX = new filePicker();
                fpickerX.FileFilter = "*.exe";
                fpickerX.bgColor = "0";
                var result = fpickerX.ShowDialog();
                // GetValueOrDefault is true only when the dialog returned a value of true. Cancel
                // or closing yields false or null.
                if (result.GetValueOrDefault() && result.HasValue)
                {
                    fpickerX.GetSelectedItems();
                    if (fpickerX.SelectedFiles != "")
                    {
                        // The full path is built by joining the picker's folder and file name with
                        // a backslash.
                        user_select_file = fpickerX.SelectFolder + "\\" + fpickerX.SelectedFiles;
                        ImageSource imageSource;
                        imageSource = Get_Icon(user_select_file);
                        if (imageSource != null)
                        {
                            LinkAP_img.Source = imageSource;
                        }
                        else
                        {
                            LinkAP_img.Source = default_imageSource;
                        }
                        LinkAP.Visibility = Visibility.Hidden;
                        LinkAP_img.Visibility = Visibility.Visible;
                        LinkAP_EXE.Text = fpickerX.SelectedFiles;
                        // The linked program is stored on the current page and saved at once, and
                        // then copied into GamingProfile at Modify_Index so the in-memory profile
                        // agrees. Any exception in this flow is swallowed.
                        CurrentPage.Link_AP_Name = user_select_file;
                        RealTimeSave("LinkAP");
                        GamingPage PG = new GamingPage();
                        PG = GamingProfile[Modify_Index];
                        PG.Link_AP_Name = user_select_file;
                        GamingProfile[Modify_Index] = PG;
                    }
                }
            }
            catch
            {

            }
        }
        public System.Windows.Media.ImageBrush Change_Skin_color(string uri_str)
        {
            // Builds a brush that paints the given packaged image; the skin buttons use it for
            // their normal and hover images.
            System.Windows.Media.ImageBrush src = new System.Windows.Media.ImageBrush();
            src.ImageSource = new BitmapImage(new Uri(uri_str));
            return src;
        }

        private void LinkAP_Press_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Reloads the crosshair image after the editor window is closed. LoadImage reads the file
        /// whole and closes it, so the next editor save can replace it.
        /// </summary>
        public void FooClosed(object sender, EventArgs e)
        {
            if (File.Exists(cross_edit_now + ".png"))
            {
                current_cross.Source = LoadImage(cross_edit_now + ".png");
            }
        }
    }

}
