/*
 * Sets up the main window and picks which monitor the rest of the window talks to. The constructor
 * loads the images, fills the minute and second lists, creates the timers and the process-start
 * watcher, and probes the audio chip, then runs Find_Monitor_Dev as its last step.
 * Find_Monitor_Dev pairs the monitors listed in MonitorDev with the USB bridges it finds, by
 * position. Apply_Monitor copies one entry's bridge kind and handles into VIA_RealTek, dev,
 * dev_realtek and dev_genesys, which SetOSD passes on every write, so it must run before anything
 * is sent to a monitor. Select_Monitor switches to another monitor and reads all its values again
 * on a BackgroundWorker, which fills the shared GetUIValue in two steps and reports 50 and 100
 * percent to LoadingLabel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using picker;
using static QUALAFEN.UserRGB;

namespace QUALAFEN
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯: constructor, window state, monitor discovery and picker, skin colour.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region hotkey item types
        /// <summary>
        /// One row of HotKeyList. The colours are compared by reference with Col_Sel.Foreground
        /// and Col_Sel.Background, so they hold those very brushes.
        /// </summary>
        public class HotKey_item
        {
            public string Hot_key { get; set; }
            public Key kk { get; set; }
            public uint vk_key { get; set; }
            public string Hot_key_tag { get; set; }
            public string left_Hot_key_tag { get; set; }
            public Brush Hot_key_color { get; set; }
            public Brush Hot_key_color_fore { get; set; }
            /// <summary>
            /// A new row starts with its cover hidden and keeps it so until code sets
            /// Hot_key_cover.
            /// </summary>
            public Visibility Hot_key_cover { get; set; } = Visibility.Hidden;
            public string function_Title { get; set; }
            public string function_Title2 { get; set; }
            public Brush function_Title_color { get; set; }
            public bool fun_title_enable { get; set; }
            public string alt { get; set; }
            public string shift { get; set; }
            public string control { get; set; }
            public Brush alt_color { get; set; }
            public Brush shift_color { get; set; }
            public Brush control_color { get; set; }
            public Brush alt_color_fore { get; set; }
            public Brush shift_color_fore { get; set; }
            public Brush control_color_fore { get; set; }
            public bool alt_enable { get; set; }
            public bool shift_enable { get; set; }
            public bool ctrl_enable { get; set; }
            public bool hot_enable { get; set; }
            public bool hot_key_add_enable { get; set; }
            public bool hot_key_del_enable { get; set; }
            public bool hot_key_cover_enable { get; set; }
            public ImageSource modify_ok { get; set; }
            public Brush border_color { get; set; }
        }

        /// <summary>
        /// One function of left_HotKeyListView that a hotkey can be bound to.
        /// </summary>
        public class Left_HotKey_item
        {
            public string left_Hot_key_tag { get; set; }
            public string left_function_Title { get; set; }
            public string left_function_Title2 { get; set; }
            public Brush left_function_Title_color { get; set; }
            public Brush left_border_color { get; set; }
            /// <summary>
            /// Every listed function starts enabled, because the property is initialised to true.
            /// </summary>
            public bool left_fun_title_enable { get; set; } = true;
        }

        /// <summary>
        /// One hotkey record of HotKey.xml.
        /// </summary>
        public struct HotKeyNote
        {
            public string title;
            public string title2;
            public string left_tag;
            public string alt;
            public string shift;
            public string ctrl;
            public string key;
            public uint vk_key;
        }

        /// <summary>
        /// One SetOSD command (count bytes of Y_temp) that XML2CurrentPage_Set sends.
        /// </summary>
        public struct XML2CurrentPage_Item
        {
            public int count;
            public byte[] Y_temp;
        }
        #endregion

        #region window state
        Helper.Lang Lang_Obj;
        /// <summary>
        /// One shared instance. DoLoadVWork overwrites it for whichever monitor is current, so
        /// after a switch it holds only the new monitor's readings.
        /// </summary>
        UIValue GetUIValue = new UIValue();
        GamingPage CurrentPage = new GamingPage();
        List<GamingPage> GamingProfile = new List<GamingPage>();
        /// <summary>
        /// Its order is the order in which bridges are paired with monitors, and the order of the
        /// picker tiles. Its elements are structs, so any change is made on a copy that is then
        /// stored back.
        /// </summary>
        List<All_Monitor> MonitorDev = new List<All_Monitor>();
        List<Freq_Resoultion_UI> FreqUI = new List<Freq_Resoultion_UI>();
        /// <summary>
        /// Index into MonitorDev. It is 0 before discovery, and only Apply_Monitor changes it.
        /// </summary>
        int Current_Monitor_Index = 0;
        string Monitor_Model = "";
        ushort Soc_ProductID = 0;
        // USB request of the VIA bridge's I2C read; 0xA3 is the m99x SoC.
        int MTK_I2C = 0xA2;
        /// <summary>
        /// Stays 0 unless the constructor's probe read of the audio chip returns without an
        /// exception.
        /// </summary>
        int cmedia_support = 0;
        int Mouse_DPI_Support = 0;
        /// <summary>
        /// Five entries, so indexing it with a level outside 0 to 4 throws
        /// IndexOutOfRangeException.
        /// </summary>
        uint[] NC_LEVEL_VALUE = { (uint)WIN_ENC_NC.ENC_NC_VERY_WEEK, (uint)WIN_ENC_NC.ENC_NC_WEEK, (uint)WIN_ENC_NC.ENC_NC_MEDIUM, (uint)WIN_ENC_NC.ENC_NC_STRONG, (uint)WIN_ENC_NC.ENC_NC_VERY_STRONG };
        int HDR_Flag = 0;
        int PIP_PBP_on_off_flag = 0;
        int Novatek_run_flag = 0;
        int lock_flag = 0;
        int sRGB_select = 0;
        int program_start_flag = 0;

        /// <summary>
        /// Set by the constructor to the program folder, which also becomes the working directory.
        /// </summary>
        string CurrentPath = "";
        /// <summary>
        /// A relative name, so it resolves against the working directory that the constructor sets.
        /// </summary>
        string gprofile_name = "Profile.xml";
        XmlDataDocument doc_page;
        List<XML2CurrentPage_Item> XML2CurrentPageData = new List<XML2CurrentPage_Item>();
        int Current_Press = -1;
        int Modify_Index = 0;
        int Pic_or_User = -1;
        int Picture_Index_Multi = 0;
        int profile_index = 0;
        int user_profile_count = 0;
        int currentpage_load_finish = 0;
        int loading_page = 0;
        int xhdlist_add_edit = 0;
        string add_text_title = "";
        string user_edit_profile_title = "";
        string xhdlist_org_item_title = "";
        string user_select_file = "";
        string exe_file_name = "";
        string img_sel_file = "";
        int hook_ap_find = 0;
        filePicker fpickerX;
        ManagementEventWatcher startWatch;
        List<string> Test_support_model = new List<string>();
        List<string> EXT_support_model = new List<string>();
        string PanelCheck = "";

        List<HotKeyNote> HotKeyProfile = new List<HotKeyNote>();
        List<HotKeyNote> HotKeyProfile_current = new List<HotKeyNote>();
        List<Left_HotKey_item> Left_HotKey_item_org = new List<Left_HotKey_item>();
        HotKey_item before_modify_item = new HotKey_item();
        IntPtr _windowHandle;
        HwndSource _source;
        int HotKeyList_Select = -1;
        int left_HotKeyList_Select = -1;
        int hotkey_load = 0;
        int create_hotkey = 0;
        int Hot0_Click_flag = 0;
        int add_down_flag = 0;
        int left_hotk_add_down = 0;
        int left_hotk_down = 0;
        int right_hotk_down = 0;
        int right_hotk_del_down = 0;
        int left_alt_down = 0;
        int left_shift_down = 0;
        int left_ctrl_down = 0;

        string cross_hair_select = "";
        string cross_edit_now = "";
        System.Windows.Controls.Image current_cross;
        int current_crosshair_index = 0;
        byte minrtn = 0;
        byte secrtn = 0;
        int trans0_click = 0;
        int trans20_click = 0;
        int trans40_click = 0;
        int trans60_click = 0;
        int trans80_click = 0;
        int trans100_click = 0;
        Thread Dash_thread;
        Thread DPI_thread;

        DispatcherTimer timerAPUpd;
        DispatcherTimer timerFWUpd;
        /// <summary>
        /// Created together with the window. timerAPUpd and timerFWUpd stay null until something
        /// assigns them.
        /// </summary>
        DispatcherTimer timer_canvasB = new DispatcherTimer();
        Thread UpdateAP_thread;
        Thread UpdateFW_thread;
        int UpdateAPSetp = 0;
        int UpdateFWSetp = 0;
        int VerLCur = 0;
        int FWVerLCur = 0;
        long WebSize = 0;
        long FWWebSize = 0;
        bool bDLSuc = false;
        int web_sec = 0;
        int webfw_sec = 0;
        /// <summary>
        /// Starts unsignalled, so the first WaitOne blocks until Set is called; each Set releases
        /// one waiter and then resets.
        /// </summary>
        AutoResetEvent dl_arEvent = new AutoResetEvent(false);

        ImageSource default_imageSource;
        ImageSource default_imageSource2;
        ImageBrush normal_btn_B;
        ImageBrush normal_btn_F;
        ImageBrush normal_btn_B2;
        ImageBrush normal_btn_F2;
        Brush poly_for;
        ImageSource back_default_bk_img;
        ImageSource back_hover_bk_img;
        ImageSource back_click_bk_img;
        ImageSource reset2_default_bk_img;
        ImageSource reset2_hover_bk_img;
        ImageSource reset2_click_bk_img;
        ImageSource cross_def_img;
        ImageSource cross1_default_bk_img;
        ImageSource cross1_hover_bk_img;
        ImageSource cross1_click_bk_img;
        ImageSource cross2_default_bk_img;
        ImageSource cross2_hover_bk_img;
        ImageSource cross2_click_bk_img;
        ImageSource cross3_default_bk_img;
        ImageSource cross3_hover_bk_img;
        ImageSource cross3_click_bk_img;
        ImageSource trans0_default_img;
        ImageSource trans0_click_img;
        ImageSource trans20_default_img;
        ImageSource trans20_click_img;
        ImageSource trans40_default_img;
        ImageSource trans40_click_img;
        ImageSource trans60_default_img;
        ImageSource trans60_click_img;
        ImageSource trans80_default_img;
        ImageSource trans80_click_img;
        #endregion

        public MainWindow()
        {
            InitializeComponent();
            ConnectLayout();
            Lang_Obj = new Helper.Lang();
            // Mirrors the whole window layout for right-to-left languages.
            if (Lang_Obj.Right_To_Left)
            {
                FlowDirection = FlowDirection.RightToLeft;
            }
            // Profile, hotkey and crosshair files are kept beside the program and opened by
            // relative name, so the working directory is the program folder.
            CurrentPath = AppDomain.CurrentDomain.BaseDirectory;
            Environment.CurrentDirectory = CurrentPath;

            // Both fields hold the same BitmapImage instance.
            default_imageSource = default_imageSource2 = Load_Img("DefaultImg");
            // The same highlight resource that Button_Click_0 assigns to Col_Sel.Foreground, so it
            // matches skin colour 0.
            poly_for = (Brush)FindResource("ComboBoxItemHighlightBrush0");
            back_default_bk_img = Load_Img("back_default");
            back_hover_bk_img = Load_Img("back_hover");
            back_click_bk_img = Load_Img("back_click");
            reset2_default_bk_img = Load_Img("reset_default");
            reset2_hover_bk_img = Load_Img("reset_hover");
            reset2_click_bk_img = Load_Img("reset_click");
            cross_def_img = Load_Img("cross_default");
            cross1_default_bk_img = Load_Img("cross1_default");
            cross1_hover_bk_img = Load_Img("cross1_hover");
            cross1_click_bk_img = Load_Img("cross1_click");
            cross2_default_bk_img = Load_Img("cross2_default");
            cross2_hover_bk_img = Load_Img("cross2_hover");
            cross2_click_bk_img = Load_Img("cross2_click");
            cross3_default_bk_img = Load_Img("cross3_default");
            cross3_hover_bk_img = Load_Img("cross3_hover");
            cross3_click_bk_img = Load_Img("cross3_click");
            trans0_default_img = Load_Img("trans0_default");
            trans0_click_img = Load_Img("trans0_click");
            trans20_default_img = Load_Img("trans20_default");
            trans20_click_img = Load_Img("trans20_click");
            trans40_default_img = Load_Img("trans40_default");
            trans40_click_img = Load_Img("trans40_click");
            trans60_default_img = Load_Img("trans60_default");
            trans60_click_img = Load_Img("trans60_click");
            trans80_default_img = Load_Img("trans80_default");
            trans80_click_img = Load_Img("trans80_click");
            TypeB_Dis = Load_Img("TypeB_Dis");
            TypeB_EN = Load_Img("TypeB_EN");
            TypeC_Dis = Load_Img("TypeC_Dis");
            TypeC_EN = Load_Img("TypeC_EN");
            KVM_Dis = Load_Img("KVM_Dis");
            KVM_EN = Load_Img("KVM_EN");
            KVMSW_hover_bk_img = Load_Img("KVMSW_hover");
            Picture_default_bk_img = Load_Img("Picture_default");

            // Sixty entries, "00" to "59", so an item's index equals its value: index 5 is "05".
            for (int i = 0; i < 60; i++)
            {
                Minute.Items.Add(i.ToString("00"));
                Second.Items.Add(i.ToString("00"));
            }
            // The timers are only created here and none is started. timerK is the only one that
            // gets a Tick handler here, KVM_show.
            timer1 = new DispatcherTimer();
            timer99 = new DispatcherTimer();
            timerK = new DispatcherTimer();
            timerK.Tick += KVM_show;
            // Win32_ProcessStartTrace reports every process start; startWatch_EventArrived
            // switches to the profile linked to the started program.
            startWatch = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_ProcessStartTrace"));
            // The audio chip is probed with one read of the DSP mode value, and the result is
            // discarded. Any exception leaves cmedia_support at 0 and is logged as a warning, so
            // start-up continues without the chip.
            try
            {
                dllexp_GetRegValue((uint)WIN_REG_ID.CMEDIA_VALUE_DSP_MODE);
                cmedia_support = 1;
            }
            catch (Exception ex)
            {
                App.log.wrLog("[MainWindow] audio chip: " + ex.Message, Helper.EventLogLevel.Warning);
            }
            // Runs last, so the images and timers already exist when discovery selects the first
            // monitor and shows its modes.
            Find_Monitor_Dev();
        }

        private ImageSource Load_Img(string name)
        {
            return new BitmapImage(new Uri("pack://application:,,,/Images/" + name + ".png"));
        }

        #region monitor discovery
        /// <summary>
        /// Lists the supported monitors (GetWindowsDisplay), links the bridges found on USB to
        /// them in order (VIA, then each Realtek HID, then each Genesys hub), numbers each monitor
        /// through Set_soc_num and selects the first one. A monitor without a bridge keeps a zero
        /// VIA handle, so GetOSD reads 0 from it and SetOSD sends nothing.
        /// </summary>
        private void Find_Monitor_Dev()
        {
            // Must run first, because the pairing loop below walks the MonitorDev list that this
            // call builds.
            GetWindowsDisplay();
            // The bridges in the order they are found. Each entry carries only the bridge kind and
            // its handles.
            List<All_Monitor> link = new List<All_Monitor>();
            // Each bridge family is searched in its own try block, so a failure in one library is
            // logged and the other families are still searched.
            try
            {
                G_usb_init();
                G_usb_find_busses();
                G_usb_find_devices();
                unsafe
                {
                    // VIA vendor 0x2109 with product 0x8883, falling back to 0x8886. Only the
                    // first returned pointer is used, so at most one VIA bridge joins link.
                    IntPtr* usb = G_Check_Device(0x2109, 0x8883);
                    if (usb[0] == IntPtr.Zero)
                    {
                        usb = G_Check_Device(0x2109, 0x8886);
                    }
                    if (usb[0] != IntPtr.Zero)
                    {
                        link.Add(new All_Monitor { via_or_realtek = 0, via_dev_handle = usb[0], realtek_handle = -1, genesys_handle = -1 });
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.wrLog("[Find_Monitor_Dev] VIA: " + ex.Message, Helper.EventLogLevel.Warning);
            }
            try
            {
                // The return value is used as a count of Realtek HID devices (vendor 0x0bda,
                // product 0x1100), and each device's handle is its position, from 0 to count-1.
                int count = Get_mutiHID(0x0bda, 0x1100);
                for (int i = 0; i < count; i++)
                {
                    link.Add(new All_Monitor { via_or_realtek = 1, realtek_handle = i, genesys_handle = -1 });
                }
            }
            catch (Exception ex)
            {
                App.log.wrLog("[Find_Monitor_Dev] Realtek: " + ex.Message, Helper.EventLogLevel.Warning);
            }
            try
            {
                // The return value is used as a count of Genesys hubs, and each hub's handle is
                // its position.
                int count = Gen_init();
                for (int i = 0; i < count; i++)
                {
                    link.Add(new All_Monitor { via_or_realtek = 2, realtek_handle = -1, genesys_handle = i });
                }
            }
            catch (Exception ex)
            {
                App.log.wrLog("[Find_Monitor_Dev] Genesys: " + ex.Message, Helper.EventLogLevel.Warning);
            }
            // Monitor i gets link[i]. For example, with two monitors and link = [VIA, Realtek 0],
            // monitor 0 uses the VIA bridge and monitor 1 uses Realtek handle 0. Monitors beyond
            // link.Count get no bridge values from link.
            for (int i = 0; i < MonitorDev.Count; i++)
            {
                All_Monitor dev_i = MonitorDev[i];
                // Reset first, so a monitor past the end of link never keeps a Realtek or Genesys
                // index from earlier.
                dev_i.realtek_handle = dev_i.genesys_handle = -1;
                if (i < link.Count)
                {
                    dev_i.via_or_realtek = link[i].via_or_realtek;
                    dev_i.via_dev_handle = link[i].via_dev_handle;
                    dev_i.realtek_handle = link[i].realtek_handle;
                    dev_i.genesys_handle = link[i].genesys_handle;
                }
                // MonitorDev[i] returns a copy of the struct, so the changed copy must be written
                // back or the change is lost.
                MonitorDev[i] = dev_i;
            }
            // Numbered from the last monitor down, so the first one is the current device after.
            for (int i = MonitorDev.Count - 1; i >= 0; i--)
            {
                Apply_Monitor(i);
            }
            // With no monitors both loops do nothing, Current_Monitor_Index stays 0 and all six
            // tiles are hidden.
            Show_Monitor_Tiles();
        }

        /// <summary>
        /// Makes MonitorDev[index] the device GetOSD and SetOSD talk to and writes its number.
        /// </summary>
        private void Apply_Monitor(int index)
        {
            // The device fields are set before Set_soc_num and Show_Freq_Resolution run, so
            // whatever those send through SetOSD goes to this monitor.
            Current_Monitor_Index = index;
            VIA_RealTek = MonitorDev[index].via_or_realtek;
            dev = MonitorDev[index].via_dev_handle;
            dev_realtek = MonitorDev[index].realtek_handle;
            dev_genesys = MonitorDev[index].genesys_handle;
            // Set_soc_num returns an updated copy that replaces the list entry. The number is
            // one-based, so index 0 is written as 1.
            MonitorDev[index] = Set_soc_num(MonitorDev[index], (byte)(index + 1));
            Monitor_Model = MonitorDev[index].win_name;
            // The label shows ID_Map_model, while Monitor_Model keeps win_name.
            Model_Name.Content = MonitorDev[index].ID_Map_model;
            Show_Freq_Resolution();
        }

        /// <summary>
        /// The USB product id (0x8883 or 0x8886) of the VIA bridge behind the given handle, 0 if
        /// neither lookup returns it.
        /// </summary>
        public ushort GetProductID_VIA(IntPtr via_dev)
        {
            // Looks the device up once per product id. For example, a handle that only the 0x8886
            // lookup returns fails the first pass and yields 0x8886 on the second.
            foreach (ushort pid in new ushort[] { 0x8883, 0x8886 })
            {
                unsafe
                {
                    IntPtr* usb = G_Check_Device(0x2109, pid);
                    // A zero handle never matches, so a monitor without a VIA bridge gets 0.
                    if (usb != null && usb[0] == via_dev && via_dev != IntPtr.Zero)
                    {
                        return pid;
                    }
                }
            }
            return 0;
        }
        #endregion

        #region monitor picker
        /// <summary>
        /// Shows one tile per monitor (at most six) and marks the current one.
        /// </summary>
        private void Show_Monitor_Tiles()
        {
            // There are six fixed tiles. Monitors past the sixth have no tile but can still be
            // reached with ML_Btn and MR_Btn, which Select_Monitor bounds by MonitorDev.Count.
            System.Windows.Controls.Grid[] tiles = { Mon1, Mon2, Mon3, Mon4, Mon5, Mon6 };
            System.Windows.Controls.Label[] names = { Monitor_1, Monitor_2, Monitor_3, Monitor_4, Monitor_5, Monitor_6 };
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i].Visibility = (i < MonitorDev.Count) ? Visibility.Visible : Visibility.Hidden;
                names[i].Content = (i < MonitorDev.Count) ? MonitorDev[i].ID_Map_model : "";
                // The current monitor's name uses the skin colour and the others white, the same
                // rule that Mon_Leave restores.
                names[i].Foreground = (i == Current_Monitor_Index) ? Col_Sel.Foreground : Brushes.White;
            }
        }

        /// <summary>
        /// Switches to another monitor and reads all its values again, as at start-up. The hotkey
        /// list stays: HotKey.xml is not per monitor.
        /// </summary>
        private void Select_Monitor(int index)
        {
            // Drops the request when the index is out of range (ML_Btn on the first monitor asks
            // for -1), when it names the current monitor, or while the loading cover is shown
            // because a read is still running.
            if (index < 0 || index >= MonitorDev.Count || index == Current_Monitor_Index || Loading.Visibility == Visibility.Visible)
            {
                return;
            }
            // The switch happens before the worker starts, so every read on the worker goes to the
            // new monitor.
            Apply_Monitor(index);
            Show_Monitor_Tiles();
            // The visible cover is what the guard above checks, so clicks that arrive while it is
            // shown are ignored.
            Loading.Visibility = Visibility.Visible;
            // Started from the UI thread, so the BackgroundWorker raises ProgressChanged and
            // RunWorkerCompleted on the UI thread, where DuringLoadWork and AfterLoadVWork may
            // touch controls.
            BackgroundWorker Vworker = new BackgroundWorker();
            Vworker.WorkerReportsProgress = true;
            Vworker.DoWork += new DoWorkEventHandler(DoLoadVWork);
            Vworker.ProgressChanged += new ProgressChangedEventHandler(DuringLoadWork);
            Vworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AfterLoadVWork);
            Vworker.RunWorkerAsync();
        }

        private void Mon_Enter(System.Windows.Controls.Label name)
        {
            // Hovering highlights any tile's name, and the hand cursor marks it as clickable.
            name.Foreground = Col_Sel.Foreground;
            this.Cursor = Cursors.Hand;
        }

        private void Mon_Leave(System.Windows.Controls.Label name, int index)
        {
            // The index decides the colour on leave, so the current monitor's name stays
            // highlighted.
            name.Foreground = (index == Current_Monitor_Index) ? Col_Sel.Foreground : Brushes.White;
            this.Cursor = Cursors.Arrow;
        }

        private void Mon1_MouseEnter(object sender, MouseEventArgs e) { Mon_Enter(Monitor_1); }
        private void Mon2_MouseEnter(object sender, MouseEventArgs e) { Mon_Enter(Monitor_2); }
        private void Mon3_MouseEnter(object sender, MouseEventArgs e) { Mon_Enter(Monitor_3); }
        private void Mon4_MouseEnter(object sender, MouseEventArgs e) { Mon_Enter(Monitor_4); }
        private void Mon5_MouseEnter(object sender, MouseEventArgs e) { Mon_Enter(Monitor_5); }
        private void Mon6_MouseEnter(object sender, MouseEventArgs e) { Mon_Enter(Monitor_6); }
        private void Mon1_MouseLeave(object sender, MouseEventArgs e) { Mon_Leave(Monitor_1, 0); }
        private void Mon2_MouseLeave(object sender, MouseEventArgs e) { Mon_Leave(Monitor_2, 1); }
        private void Mon3_MouseLeave(object sender, MouseEventArgs e) { Mon_Leave(Monitor_3, 2); }
        private void Mon4_MouseLeave(object sender, MouseEventArgs e) { Mon_Leave(Monitor_4, 3); }
        private void Mon5_MouseLeave(object sender, MouseEventArgs e) { Mon_Leave(Monitor_5, 4); }
        private void Mon6_MouseLeave(object sender, MouseEventArgs e) { Mon_Leave(Monitor_6, 5); }
        private void Mon1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { Select_Monitor(0); }
        private void Mon2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { Select_Monitor(1); }
        private void Mon3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { Select_Monitor(2); }
        private void Mon4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { Select_Monitor(3); }
        private void Mon5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { Select_Monitor(4); }
        private void Mon6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { Select_Monitor(5); }
        /// <summary>
        /// Steps one monitor left or right. At either end Select_Monitor drops the out-of-range
        /// index, so nothing happens.
        /// </summary>
        private void ML_Btn_Click(object sender, RoutedEventArgs e) { Select_Monitor(Current_Monitor_Index - 1); }
        private void MR_Btn_Click(object sender, RoutedEventArgs e) { Select_Monitor(Current_Monitor_Index + 1); }
        // The five direction buttons of the title bar: no file gives the monitor command behind them, so they
        // send nothing.
        private void C_Btn_Click(object sender, RoutedEventArgs e) { }
        private void U_Btn_Click(object sender, RoutedEventArgs e) { }
        private void D_Btn_Click(object sender, RoutedEventArgs e) { }
        private void L_Btn_Click(object sender, RoutedEventArgs e) { }
        private void R_Btn_Click(object sender, RoutedEventArgs e) { }
        #endregion

        #region start-up read
        /// <summary>
        /// Runs on the BackgroundWorker that Window_Loaded_1 starts; AfterLoadVWork shows the
        /// values on the UI thread.
        /// </summary>
        private void DoLoadVWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Runs off the UI thread, so the two reads fill only GetUIValue. Progress goes out
            // through ReportProgress: 50 after the picture values and 100 after the rest.
            GetCurrent_Status_50();
            worker.ReportProgress(50);
            GetCurrent_Status_51();
            worker.ReportProgress(100);
        }

        private void DuringLoadWork(object sender, ProgressChangedEventArgs e)
        {
            // Shows "50 %" and then "100 %" during one load.
            LoadingLabel.Content = e.ProgressPercentage.ToString() + " %";
        }

        /// <summary>
        /// Reads the picture settings and the firmware version of the current monitor.
        /// </summary>
        public void GetCurrent_Status_50()
        {
            // Each getter is called once, in this order, and its result overwrites the matching
            // GetUIValue field.
            GetUIValue.CurrentBrightness = GetCurrentBrightness();
            GetUIValue.CurrentContrast = GetCurrentContrast();
            GetUIValue.CurrentSharpness = GetCurrentSharpness();
            GetUIValue.CurrentSuperResolution = GetCurrentSuperResolution();
            GetUIValue.CurrentLowBlueLight = GetCurrentLowBlueLight();
            GetUIValue.CurrentBlackEQ = GetCurrentBlackEQ();
            GetUIValue.CurrentColorTemperature = GetCurrentColorTemperature();
            GetUIValue.CurrentGamma = GetCurrentGamma();
            GetUIValue.CurrentColorVibrance = GetCurrentColorVibrance();
            GetUIValue.CurrentOverDriver = GetCurrentOverDriver();
            GetUIValue.CurrentDyacOn = GetCurrentDyacOn();
            GetUIValue.CurrentFreeSync = GetCurrentFreeSync();
            GetUIValue.CurrentFirmwareVer = GetCurrentFirmwareVer();
        }

        /// <summary>
        /// Reads the gaming, PIP/PBP and OSD settings of the current monitor.
        /// </summary>
        public void GetCurrent_Status_51()
        {
            // Neither status method sets the audio-chip fields CurrentNC_Level, CurrentENC_Mode or
            // CurrentDSP_Mode.
            GetUIValue.CurrentCrosshair = GetCurrentCrosshair();
            GetUIValue.CurrentPIP_PBP_ON_OFF = GetCurrentPIP_PBP_ON_OFF();
            GetUIValue.CurrentPBPSouce = GetCurrentPBPSouce();
            GetUIValue.CurrentPBPDisplaySW = GetCurrentPBPDisplaySW();
            GetUIValue.CurrentPBPAudioSW = GetCurrentPBPAudioSW();
            GetUIValue.CurrentPIPSize = GetCurrentPIPSize();
            GetUIValue.CurrentDASHOn = GetCurrentDASHOn();
            GetUIValue.CurrentDASHLocation = GetCurrentDASHLocation();
            GetUIValue.CurrentRefreshOn = GetCurrentRefreshOn();
            GetUIValue.CurrentGameTimer = GetCurrentGameTimer();
            GetUIValue.CurrentGameTimer_On = GetCurrentGameTimer_On();
            GetUIValue.CurrentCounter_OnOff = GetCurrentCounter_OnOff();
            GetUIValue.CurrentSelteviaLocation = GetCurrentSelteviaLocation();
            GetUIValue.CurrentInput = GetCurrentInput();
            // Not read separately: it copies the input value read on the line above.
            GetUIValue.CurrentBrightnessInput = GetUIValue.CurrentInput;
            GetUIValue.CurrentAudioInput = GetCurrentAudioInput();
            GetUIValue.CurrentTrans = GetCurrentTrans();
            GetUIValue.CurrentLEDIndicator = GetCurrentLEDIndicator();
            GetUIValue.CurrentOSDDisplayTime = GetCurrentOSDDisplayTime();
            GetUIValue.CurrentQuickSWUp = GetCurrentQuickSWUp();
            GetUIValue.CurrentQuickSWDown = GetCurrentQuickSWDown();
            GetUIValue.CurrentQuickSWLeft = GetCurrentQuickSWLeft();
            GetUIValue.CurrentQuickSWRight = GetCurrentQuickSWRight();
        }
        #endregion

        #region OSD link
        /// <summary>
        /// Writes count bytes of ary to the current monitor through the bridge VIA_RealTek
        /// selects, with the frame code UserRGB uses.
        /// </summary>
        public void SetOSD(int count, byte[] ary)
        {
            // Reads the device fields at call time, so after Apply_Monitor every later write goes
            // to the newly selected monitor.
            UserRGB.SetOSD(count, ary, VIA_RealTek, dev, dev_realtek, dev_genesys);
        }
        #endregion

        /// <summary>
        /// Skin colour 0 (ComboBoxItemHighlightBrush0), the colour the window starts with.
        /// </summary>
        private void Button_Click_0(object sender, RoutedEventArgs e)
        {
            // A new brush object replaces Col_Sel.Foreground, so brushes stored earlier no longer
            // compare equal to it by reference.
            Col_Sel.Foreground = (System.Windows.Media.Brush)FindResource("ComboBoxItemHighlightBrush0");
            normal_btn_B = Change_Skin_color("pack://application:,,,/Images/link_app_default.png");
            normal_btn_F = Change_Skin_color("pack://application:,,,/Images/link_app_hover.png");
            // Both brushes are built from DefaultImg.png, so they start from the same picture.
            normal_btn_B2 = Change_Skin_color("pack://application:,,,/Images/DefaultImg.png");
            normal_btn_F2 = Change_Skin_color("pack://application:,,,/Images/DefaultImg.png");
        }

        /// <summary>
        /// Message box for the Lang_Obj texts. Returns true when the user confirms (OK); with
        /// BTN_OK that is the only answer.
        /// </summary>
        public bool CusMsgBox(string msg, IconType icon, BtnType btn, string ok, string cancel, string x = "-1")
        {
            // Any button type other than BTN_OK_CANCEL gives an OK-only box. The caption is always
            // CTool.AppName and the image always Warning.
            MessageBoxButton buttons = (btn == BtnType.BTN_OK_CANCEL) ? MessageBoxButton.OKCancel : MessageBoxButton.OK;
            // Only an OK result returns true, so Cancel in an OKCancel box returns false.
            return System.Windows.MessageBox.Show(msg, CTool.AppName, buttons, MessageBoxImage.Warning) == MessageBoxResult.OK;
        }
    }
}
