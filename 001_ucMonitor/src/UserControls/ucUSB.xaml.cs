/*
 * Drives a WPF monitor-settings panel through an osd object. UpdateUI asks the monitor for its
 * full capability list as JSON and fills every combo box, slider, switch and hotkey row from it.
 * Osd_DDC_Event and UpdateUIAfterHotkeyPassed then apply later changes that the monitor pushes.
 * User edits go the other way: each handler reads the target item ID from the control's Tag
 * (mostly hex text), builds a Set command with SubFunc.GetCmdString and sends it through
 * osd.Get_SetCapability_wpf. Refresh code usually detaches a control's send handler while writing
 * a monitor value, and InitState does the same for radio buttons, so those values are not sent
 * back. A 72 by 72 grid of labels is a crosshair editor; its pattern is saved as a PNG and a JSON
 * .bin file in the constructor's folder and sent to the monitor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Monitor_Comm_Lib;
using OSDSidekick;
using ucMonitor.Helper;
using ucMonitor.Interface;


namespace ucMonitor.UserControls
{
    /// <summary>
    /// ucUSB.xaml 的互動邏輯
    /// </summary>
    public partial class ucUSB : UserControl, IUC_COMM
    {
        /// <summary>
        /// Connection object handed in by the host. Every Get and Set in this control goes through
        /// its Get_SetCapability_wpf, and its DDC_Event feeds pushed changes into UpdateUIRelate.
        /// </summary>
        private readonly OSD osd;
        /// <summary>
        /// All hotkey names the monitor offers, replaced from item 144 on each UpdateUI.
        /// HOTKEY_NAME shows this list minus the names already used by a row in MyItems, so the
        /// full list must be kept to rebuild that view after a delete.
        /// </summary>
        private List<IXTELIO_Item_Name> HotkeyNameList = new List<IXTELIO_Item_Name>();
        /// <summary>
        /// Set to 1 for the whole of UpdateUI so Radio_Checked ignores radio buttons the refresh
        /// checks to show the monitor's state. It is reset to 0 after the try block, so a failed
        /// refresh does not leave radios muted.
        /// </summary>
        private int InitState = 0;
        /// <summary>
        /// Last known saturation and hue of each of the six colour sliders, filled from items 115
        /// to 126. The sliders show either the Sat set or the Hue set depending on AXIS_SAT, so
        /// this store lets Radio_Checked swap views without asking the monitor. Stays null until
        /// one of those items arrives.
        /// </summary>
        private SIX_AIXS _AIXS;
        /// <summary>
        /// Crosshair slot currently shown or edited, 1 to 4, set by InitCross and
        /// Cross_SelectionChanged. It picks the Cross_N.bin and Cross_N.png file names and is the
        /// ItemValue sent when a pattern is saved.
        /// </summary>
        private int CrossSelect;
        /// <summary>
        /// Edit-mode flag of the hotkey list button: 0 means rows are in view mode, 1 means every
        /// row's Visable flag is on and the button wears the save style.
        /// </summary>
        private int m_DefTemp;
        /// <summary>
        /// Rows of the hotkey list, rebuilt from item 145 in UpdateUI and bound to HKLIST; rows
        /// added by the user are inserted at the top.
        /// </summary>
        public ObservableCollection<LIST_ITEMS> MyItems = new ObservableCollection<LIST_ITEMS>();
        /// <summary>
        /// Getter over the static control-key list, so every instance of this control sees and
        /// binds to the same collection.
        /// </summary>
        public ObservableCollection<IXTELIO_Item_Name> ComboCtrlKey
        {
            get { return ucUSB._CtrlKeyList; }
        }

        public ObservableCollection<IXTELIO_Item_Name> ComboFuncKey
        {
            get { return ucUSB._FuncKeyList; }
        }

        /// <summary>
        /// Static, so the key lists outlive any one instance; UpdateUI refills them only when they
        /// are empty or the monitor reports a different number of keys.
        /// </summary>
        private static readonly ObservableCollection<IXTELIO_Item_Name> _CtrlKeyList = new ObservableCollection<IXTELIO_Item_Name>();
        private static readonly ObservableCollection<IXTELIO_Item_Name> _FuncKeyList = new ObservableCollection<IXTELIO_Item_Name>();

        /// <summary>
        /// Palette for the crosshair editor, indexed by the colour radio buttons' Tag and stored as
        /// CrossFile.color. Index 0 is black and index 9 is white. Those two serve as the
        /// unpainted-cell background: white normally, and black when the chosen colour is white
        /// itself, so painted cells stay visible.
        /// </summary>
        private readonly List<System.Windows.Media.SolidColorBrush> CrossBrushList = new List<System.Windows.Media.SolidColorBrush>()
        {
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 0, 0, 0)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 192, 192, 192)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 128, 0, 0)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 128, 0, 128)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 0, 128, 0)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 128, 128, 0)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 0, 0, 128)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 0, 128, 128)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 128, 128, 128)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 255, 0, 0)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 255, 0, 255)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 0, 255, 0)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 255, 255, 0)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 0, 0, 255)),
            new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 0, 255, 255))
        };
        /// <summary>
        /// Palette index 12, the pure green entry, is used until a colour radio or a loaded .bin
        /// file changes it.
        /// </summary>
        private int CrossBrushIndex = 12;

        /// <summary>
        /// Folder holding the custom crosshair files. Paths are built by appending a backslash and
        /// a file name, so the value is expected without a trailing separator.
        /// </summary>
        private readonly string szFolderPath = "";

        /// <summary>
        /// Subscribes to DDC_Event before the first refresh, then calls UpdateUI(-1); -1 skips the
        /// monitor-select command and reads whichever monitor is current. Because this runs before
        /// Loaded, Monitor_Name is already filled when Loaded builds the note texts.
        /// </summary>
        public ucUSB(string CurrentPath, OSD sidekick)
        {
            LOGGER.LogData("ucUSB Construction!!", MethodBase.GetCurrentMethod().Name);
            InitializeComponent();
            szFolderPath = CurrentPath;
            osd = sidekick;
            // Pushes can arrive from now on; InitializeComponent has already created every control
            // that UpdateUIRelate touches.
            osd.DDC_Event += Osd_DDC_Event;
            UpdateUI(-1);
        }

        /// <summary>
        /// Runs each time the control enters the visual tree, for example on every page switch. It
        /// rebuilds the 72 by 72 crosshair grid, rebuilds the rotating note strings from the
        /// current Monitor_Name and language, and starts the note timer.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LOGGER.LogData("ucUSB Loaded!!", MethodBase.GetCurrentMethod().Name);
            CreateButton(72, 72);
            SortStringList();
            // Loaded runs on every page switch; removing first keeps a single Tick handler.
            NoteTimer.Tick -= NoteTimer_Tick;
            NoteTimer.Tick += NoteTimer_Tick;
            // The TimeSpan arguments are days, hours, minutes and seconds, so the notes rotate
            // every 5 seconds.
            NoteTimer.Interval = new TimeSpan(0, 0, 0, 5);
            NoteTimer.Start();
        }

        /// <summary>
        /// Full refresh from the monitor, skipped entirely unless osd.IsSupport() is true. A single
        /// ALL_CATEGORY_CAPABILITY Get returns a JSON list of MonitorItem. Each item's ItemID
        /// chooses the control, ItemDateOrTemplate carries its option list or range, ItemValue its
        /// current setting and ItemEnabled whether it may be used. When id is not -1,
        /// MONITOR_SELECT with that id is sent first so the query answers for that monitor.
        /// </summary>
        internal void UpdateUI(int id)
        {
            if (osd.IsSupport())
            {
                // Raised before any control is touched so radio buttons checked below are not sent
                // back as commands.
                InitState = 1;
                if (id != -1)
                {
                    // The reply to the select command is not checked; the capability query below
                    // runs either way.
                    osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.MONITOR_SELECT, id, CMD_Order.Set, CMD_Action.Normal), out string ret);
                }
                try
                {
                    // The call returns a bool; on false the whole block is skipped and every
                    // control keeps its earlier content.
                    if (osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.ALL_CATEGORY_CAPABILITY, 0, CMD_Order.Get, CMD_Action.Normal), out string json_caps))
                    {
                        // Items are handled in reply order. Most cases are independent, but
                        // picture mode reads _AIXS, and the hotkey-name filter after the loop
                        // needs both item 144 and item 145.
                        var mis = JsonFunc.Deserialize<List<MonitorItem>>(json_caps);
                        {
                            // element records the control just filled so the shared enable step
                            // after the switch can apply ItemEnabled; cases that leave it null
                            // keep their current enabled state.
                            UIElement element = null;
                            foreach (var mi in mis)
                            {
                                element = null;
                                switch (mi.ItemID)
                                {
                                    // The monitor name is also what SortStringList keys its choice
                                    // of aim notes on.
                                    case 94://Monitor Name
                                        Monitor_Name.Text = mi.ItemName;
                                        break;
                                    // Pattern used by most combo cases: the template is a JSON
                                    // list of Id and Name options, and the selection is found by
                                    // Id rather than by position. Example: options with Ids 1, 3
                                    // and 5 and ItemValue 3 select index 1. FindIndex gives -1
                                    // when no Id matches, which leaves the box with no selection.
                                    // SelectionChanged is detached around the write so the value
                                    // is not sent back.
                                    case 45://Video Selection
                                        List<IXTELIO_Item_Name> VideoSelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        VideoSelection.SelectionChanged -= SelectionChanged;
                                        VideoSelection.ItemsSource = VideoSelections;
                                        VideoSelection.SelectedIndex = VideoSelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                        VideoSelection.SelectionChanged += SelectionChanged;
                                        element = VideoSelection;
                                        break;
                                    // The audio row is only made visible when the monitor reports
                                    // item 46; nothing here hides it again.
                                    case 46://Audio Source
                                        AudioSelectText.Visibility = Visibility.Visible;
                                        AudioSelection.Visibility = Visibility.Visible;
                                        List<IXTELIO_Item_Name> AudioSelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        AudioSelection.SelectionChanged -= SelectionChanged;
                                        AudioSelection.ItemsSource = AudioSelections;
                                        AudioSelection.SelectedIndex = AudioSelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                        AudioSelection.SelectionChanged += SelectionChanged;
                                        element = AudioSelection;
                                        break;
                                    case 49://LED Indicator
                                        List<IXTELIO_Item_Name> LEDSelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        LED_Indicator.SelectionChanged -= SelectionChanged;
                                        LED_Indicator.ItemsSource = LEDSelections;
                                        LED_Indicator.SelectedIndex = LEDSelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                        LED_Indicator.SelectionChanged += SelectionChanged;
                                        element = LED_Indicator;
                                        break;
                                    case 47://Opacity
                                        List<IXTELIO_Item_Name> OpacitySelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        OSD_Opacity.SelectionChanged -= SelectionChanged;
                                        OSD_Opacity.ItemsSource = OpacitySelections;
                                        OSD_Opacity.SelectedIndex = OpacitySelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                        OSD_Opacity.SelectionChanged += SelectionChanged;
                                        element = OSD_Opacity;
                                        break;
                                    case 48://Display Time
                                        List<IXTELIO_Item_Name> DisplaySelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        OSD_DisplayTime.SelectionChanged -= SelectionChanged;
                                        OSD_DisplayTime.ItemsSource = DisplaySelections;
                                        OSD_DisplayTime.SelectedIndex = DisplaySelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                        OSD_DisplayTime.SelectionChanged += SelectionChanged;
                                        element = OSD_DisplayTime;
                                        break;
                                    // Only Checked is detached. Writing IsChecked = true with it
                                    // attached would send the value straight back through
                                    // ANC_SW_Toggled. Any positive value counts as on.
                                    case 133://ANC_EN
                                        ANC_SW.Checked -= ANC_SW_Toggled;
                                        ANC_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                                        ANC_SW.Checked += ANC_SW_Toggled;
                                        element = ANC_SW;
                                        break;
                                    case 134://ANC_LEVEL
                                        List<IXTELIO_Item_Name> ANCSelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        ANC_Level.SelectionChanged -= SelectionChanged;
                                        ANC_Level.ItemsSource = ANCSelections;
                                        ANC_Level.SelectedIndex = ANCSelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                        ANC_Level.SelectionChanged += SelectionChanged;
                                        element = ANC_Level;
                                        break;
                                    // Marks the active input by disabling its button, the same
                                    // marker ANC_Click uses. 0 is the headset button, 1 the first
                                    // mic and any other value the second mic. Nothing here
                                    // re-enables the buttons.
                                    case 135://ANC_INPUT_ACTIVE
                                        if (mi.ItemValue == 0)
                                            ANC_HeadSet.IsEnabled = false;
                                        else if (mi.ItemValue == 1)
                                            ANC_MIC1.IsEnabled = false;
                                        else
                                            ANC_MIC2.IsEnabled = false;
                                        break;
                                    // ItemEnabled 0 disables all three mode radios. Otherwise
                                    // ItemValue 0, 1 or 2 checks one of them and any other value
                                    // checks none. InitState keeps Radio_Checked from sending
                                    // these checks back.
                                    case 14://PIP_EN
                                        if (mi.ItemEnabled == 0)
                                        {
                                            ROFF.IsEnabled = false;
                                            RPIP.IsEnabled = false;
                                            RPBP.IsEnabled = false;
                                        }
                                        else
                                        {
                                            switch (mi.ItemValue)
                                            {
                                                case 0:
                                                    ROFF.IsChecked = true;
                                                    break;
                                                case 1:
                                                    RPIP.IsChecked = true;
                                                    break;
                                                case 2:
                                                    RPBP.IsChecked = true;
                                                    break;
                                            }
                                        }
                                        break;
                                    case 15://PIP_SWAP
                                        List<IXTELIO_Item_Name> PIPSelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        PIP_Source.SelectionChanged -= SelectionChanged;
                                        PIP_Source.ItemsSource = PIPSelections;
                                        PIP_Source.SelectedIndex = PIPSelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                        PIP_Source.SelectionChanged += SelectionChanged;
                                        element = PIP_Source;
                                        break;
                                    case 21://PIP_POSITION
                                        List<IXTELIO_Item_Name> PIPLocations = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        PIP_Location.SelectionChanged -= SelectionChanged;
                                        PIP_Location.ItemsSource = PIPLocations;
                                        PIP_Location.SelectedIndex = PIPLocations.FindIndex(obj => obj.Id == mi.ItemValue);
                                        PIP_Location.SelectionChanged += SelectionChanged;
                                        element = PIP_Location;
                                        break;
                                    case 20://PIP_SIZE
                                        List<IXTELIO_Item_Name> PIPSizes = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        PIP_Size.SelectionChanged -= SelectionChanged;
                                        PIP_Size.ItemsSource = PIPSizes;
                                        PIP_Size.SelectedIndex = PIPSizes.FindIndex(obj => obj.Id == mi.ItemValue);
                                        PIP_Size.SelectionChanged += SelectionChanged;
                                        element = PIP_Size;
                                        break;
                                    case 24://DASHBOARD_EN
                                        DASH_SW.Checked -= SW_Toggled;
                                        DASH_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                                        DASH_SW.Checked += SW_Toggled;
                                        element = DASH_SW;
                                        break;
                                    case 25://DASHBOARD_POSITION
                                        List<IXTELIO_Item_Name> DashboardSelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        DASH_LOCATION.SelectionChanged -= SelectionChanged;
                                        DASH_LOCATION.ItemsSource = DashboardSelections;
                                        DASH_LOCATION.SelectedIndex = DashboardSelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                        DASH_LOCATION.SelectionChanged += SelectionChanged;
                                        element = DASH_LOCATION;
                                        break;
                                    // Items 65 to 72 each drive one dashboard checkbox. Only a
                                    // value of exactly 1 checks it. These cases leave element
                                    // null, so the boxes' enabled state is not changed.
                                    case 65:
                                        DASH_CPU_TEMP.IsChecked = (mi.ItemValue == 1) ? true : false;
                                        break;
                                    case 66:
                                        DASH_CPU_FREQ.IsChecked = (mi.ItemValue == 1) ? true : false;
                                        break;
                                    case 67:
                                        DASH_CPU_FAN.IsChecked = (mi.ItemValue == 1) ? true : false;
                                        break;
                                    case 68:
                                        DASH_CPU_USAGE.IsChecked = (mi.ItemValue == 1) ? true : false;
                                        break;
                                    case 69:
                                        DASH_GPU_TEMP.IsChecked = (mi.ItemValue == 1) ? true : false;
                                        break;
                                    case 70:
                                        DASH_GPU_FREQ.IsChecked = (mi.ItemValue == 1) ? true : false;
                                        break;
                                    case 71:
                                        DASH_GPU_FAN.IsChecked = (mi.ItemValue == 1) ? true : false;
                                        break;
                                    case 72:
                                        DASH_GPU_USAGE.IsChecked = (mi.ItemValue == 1) ? true : false;
                                        break;
                                    case 10://AIM_EN
                                        AIM_SW.Checked -= SW_Toggled;
                                        AIM_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                                        AIM_SW.Checked += SW_Toggled;
                                        element = AIM_SW;
                                        break;
                                    case 40://GAMING_COUNTER_EN
                                        GAMING_COUNTER_SW.Checked -= SW_Toggled;
                                        GAMING_COUNTER_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                                        GAMING_COUNTER_SW.Checked += SW_Toggled;
                                        element = GAMING_COUNTER_SW;
                                        break;
                                    case 34://REFLASH_RATE_EN
                                        REFLASH_RATE_SW.Checked -= SW_Toggled;
                                        REFLASH_RATE_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                                        REFLASH_RATE_SW.Checked += SW_Toggled;
                                        element = REFLASH_RATE_SW;
                                        break;
                                    case 43://Gaming Location
                                        List<IXTELIO_Item_Name> latestSelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        GAMING_LOCATION.SelectionChanged -= SelectionChanged;
                                        GAMING_LOCATION.ItemsSource = latestSelections;
                                        GAMING_LOCATION.SelectedIndex = latestSelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                        GAMING_LOCATION.SelectionChanged += SelectionChanged;
                                        element = GAMING_LOCATION;
                                        break;
                                    // ItemValue packs the timer as minutes in the high byte and
                                    // seconds in the low byte. For example 1310 is 0x051E, giving
                                    // 5 minutes and 30 seconds. The seconds list offers 0 to 59
                                    // and the minutes list 0 to 99. Since each option's Id equals
                                    // its position, the unpacked numbers are used directly as
                                    // SelectedIndex.
                                    case 38://Gaming Timer
                                        // Convert.ToUInt16 throws OverflowException outside 0 to
                                        // 65535; that lands in the catch below and ends the
                                        // refresh at this item.
                                        ushort value = Convert.ToUInt16(mi.ItemValue);
                                        byte _min = (byte)(value >> 8);
                                        byte _sec = (byte)(value & 255);
                                        List<IXTELIO_Item_Name> timers = new List<IXTELIO_Item_Name>();
                                        timers.Clear();
                                        for (int i = 0; i < 60; i++)
                                        {
                                            IXTELIO_Item_Name _time = new IXTELIO_Item_Name()
                                            {
                                                Id = i,
                                                Name = i.ToString()
                                            };
                                            timers.Add(_time);
                                        }
                                        GAMING_TIMER_SEC.SelectionChanged -= SelectionChanged;
                                        GAMING_TIMER_SEC.ItemsSource = timers;
                                        GAMING_TIMER_SEC.SelectedIndex = _sec;
                                        GAMING_TIMER_SEC.SelectionChanged += SelectionChanged;

                                        List<IXTELIO_Item_Name> timers_m = new List<IXTELIO_Item_Name>();
                                        for (int i = 0; i < 100; i++)
                                        {
                                            IXTELIO_Item_Name _time = new IXTELIO_Item_Name()
                                            {
                                                Id = i,
                                                Name = i.ToString()
                                            };
                                            timers_m.Add(_time);
                                        }
                                        GAMING_TIMER_MIN.SelectionChanged -= SelectionChanged;
                                        GAMING_TIMER_MIN.ItemsSource = timers_m;
                                        GAMING_TIMER_MIN.SelectedIndex = _min;
                                        GAMING_TIMER_MIN.SelectionChanged += SelectionChanged;
                                        break;
                                    // 0 checks COUNT_OFF, 1 COUNT_UP and anything else COUNT_DOWN;
                                    // Radio_Checked ignores these while InitState is 1.
                                    case 35://Counter start type
                                        if (mi.ItemValue == 0)
                                            COUNT_OFF.IsChecked = true;
                                        else if (mi.ItemValue == 1)
                                            COUNT_UP.IsChecked = true;
                                        else
                                            COUNT_DOWN.IsChecked = true;
                                        break;
                                    // Picture modes arrive as HotKeyItem records rather than plain
                                    // options, because SetPictureModeState needs the selected
                                    // mode's Combo1Select. It also checks _AIXS, so if this item
                                    // comes before the six-axis items in the reply, the panel
                                    // starts collapsed.
                                    case 44://PICTURE_MODE
                                        var latesrPictureModeSelections = JsonFunc.Deserialize<List<HotKeyItem>>(mi.ItemDateOrTemplate);
                                        PICTURE_MODE.SelectionChanged -= PicModeSelectionChanged;
                                        PICTURE_MODE.ItemsSource = latesrPictureModeSelections;
                                        PICTURE_MODE.SelectedIndex = latesrPictureModeSelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                        var latestItem = latesrPictureModeSelections[PICTURE_MODE.SelectedIndex];
                                        SetPictureModeState(latestItem);
                                        PICTURE_MODE.SelectionChanged += PicModeSelectionChanged;
                                        break;
                                    // Slider template is a two-entry list: the first Id is the
                                    // minimum and the second Id the maximum, so Ids 0 and 100 give
                                    // a 0 to 100 range. The range is set before Value, so WPF
                                    // coerces the value against the new range rather than the old
                                    // one. These sliders send only on mouse release, so setting
                                    // Value here is never sent back.
                                    case 160://Brightness
                                        var PictureBri = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Bri.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        Slider_Bri.Minimum = Convert.ToDouble(PictureBri[0].Id.ToString());
                                        Slider_Bri.Maximum = Convert.ToDouble(PictureBri[1].Id.ToString());
                                        Slider_Bri.Value = mi.ItemValue;
                                        Slider_Bri.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Bri;
                                        break;
                                    case 161://Contrast
                                        var PictureCon = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Con.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        Slider_Con.Minimum = Convert.ToDouble(PictureCon[0].Id.ToString());
                                        Slider_Con.Maximum = Convert.ToDouble(PictureCon[1].Id.ToString());
                                        Slider_Con.Value = mi.ItemValue;
                                        Slider_Con.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Con;
                                        break;
                                    case 162://Sharpness
                                        var PictureSha = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Sha.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        Slider_Sha.Minimum = Convert.ToDouble(PictureSha[0].Id.ToString());
                                        Slider_Sha.Maximum = Convert.ToDouble(PictureSha[1].Id.ToString());
                                        Slider_Sha.Value = mi.ItemValue;
                                        Slider_Sha.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Sha;
                                        break;
                                    case 2://PICTURE_BLACK_EQUALIZER
                                        var PictureBla = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Bla.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        Slider_Bla.Minimum = Convert.ToDouble(PictureBla[0].Id.ToString());
                                        Slider_Bla.Maximum = Convert.ToDouble(PictureBla[1].Id.ToString());
                                        Slider_Bla.Value = mi.ItemValue;
                                        Slider_Bla.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Bla;
                                        break;
                                    case 8://PICTURE_COLOR_SATURATION
                                        var PictureCol = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Col.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        Slider_Col.Minimum = Convert.ToDouble(PictureCol[0].Id.ToString());
                                        Slider_Col.Maximum = Convert.ToDouble(PictureCol[1].Id.ToString());
                                        Slider_Col.Value = mi.ItemValue;
                                        Slider_Col.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Col;
                                        break;
                                    case 11://PICTURE_LOW_BLUE_LIGHT
                                        var PictureLow = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Low.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        Slider_Low.Minimum = Convert.ToDouble(PictureLow[0].Id.ToString());
                                        Slider_Low.Maximum = Convert.ToDouble(PictureLow[1].Id.ToString());
                                        Slider_Low.Value = mi.ItemValue;
                                        Slider_Low.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Low;
                                        break;
                                    case 13://PICTURE_SUPER_RESOLUTION
                                        var PictureSUP = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Sup.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        Slider_Sup.Minimum = Convert.ToDouble(PictureSUP[0].Id.ToString());
                                        Slider_Sup.Maximum = Convert.ToDouble(PictureSUP[1].Id.ToString());
                                        Slider_Sup.Value = mi.ItemValue;
                                        Slider_Sup.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Sup;
                                        break;
                                    // A null template means the monitor offers no choices, so the
                                    // combo is disabled and element stays null, keeping it out of
                                    // the enable step. The overdrive and colour temperature cases
                                    // below follow the same rule.
                                    case 7://PICTURE_D_GAMMA
                                        if (mi.ItemDateOrTemplate == null)
                                        {
                                            PICTURE_GAMMA.IsEnabled = false;
                                        }
                                        else
                                        {
                                            List<IXTELIO_Item_Name> GammaSelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                            PICTURE_GAMMA.SelectionChanged -= SelectionChanged;
                                            PICTURE_GAMMA.ItemsSource = GammaSelections;
                                            PICTURE_GAMMA.SelectedIndex = GammaSelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                            PICTURE_GAMMA.SelectionChanged += SelectionChanged;
                                            element = PICTURE_GAMMA;
                                        }
                                        break;
                                    case 9://PICTURE_D_RESPONSE_TIME_OVERDRIVE
                                        if (mi.ItemDateOrTemplate == null)
                                        {
                                            PICTURE_OD.IsEnabled = false;
                                        }
                                        else
                                        {
                                            List<IXTELIO_Item_Name> ODSelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                            PICTURE_OD.SelectionChanged -= SelectionChanged;
                                            PICTURE_OD.ItemsSource = ODSelections;
                                            PICTURE_OD.SelectedIndex = ODSelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                            PICTURE_OD.SelectionChanged += SelectionChanged;
                                            element = PICTURE_OD;
                                        }
                                        break;
                                    case 3://PICTURE_D_COLOR_TEMPERATURE
                                        if (mi.ItemDateOrTemplate == null)
                                        {
                                            PICTURE_COLOR_TEMP.IsEnabled = false;
                                        }
                                        else
                                        {
                                            List<IXTELIO_Item_Name> ColorTempSelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                            PICTURE_COLOR_TEMP.SelectionChanged -= SelectionChanged;
                                            PICTURE_COLOR_TEMP.ItemsSource = ColorTempSelections;
                                            PICTURE_COLOR_TEMP.SelectedIndex = ColorTempSelections.FindIndex(obj => obj.Id == mi.ItemValue);
                                            PICTURE_COLOR_TEMP.SelectionChanged += SelectionChanged;
                                            element = PICTURE_COLOR_TEMP;
                                        }
                                        break;
                                    // ItemValue 99 shows Pivot_Border instead of the selector. Any
                                    // other value is used as a position in the option list, not
                                    // matched by Id as in the other combos.
                                    case 132://PICTURE_D_PIVOT
                                        if (mi.ItemValue == 99)
                                        {
                                            Pivot_Border.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            Pivot_Border.Visibility = Visibility.Collapsed;
                                            List<IXTELIO_Item_Name> PivotSelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                            OSDPivotSelection.ItemsSource = PivotSelections;
                                            OSDPivotSelection.SelectionChanged -= SelectionChanged;
                                            OSDPivotSelection.SelectedIndex = mi.ItemValue;
                                            OSDPivotSelection.SelectionChanged += SelectionChanged;
                                        }
                                        break;
                                    case 12://PICTURE_ADAPTIVE_SYNC
                                        FREESYNC_SW.Checked -= SW_Toggled;
                                        FREESYNC_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                                        FREESYNC_SW.Checked += SW_Toggled;
                                        element = FREESYNC_SW;
                                        break;
                                    case 110://PICTURE_LOCAL_DIMMING
                                        LOCAL_DIMMING_SW.Checked -= SW_Toggled;
                                        LOCAL_DIMMING_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                                        LOCAL_DIMMING_SW.Checked += SW_Toggled;
                                        element = LOCAL_DIMMING_SW;
                                        break;
                                    // Six-axis items come in pairs. Each odd saturation item from
                                    // 115 to 125 creates or updates _AIXS and sets its colour
                                    // slider's range. The hue item one higher only updates the
                                    // store. AXIS_SAT is checked here with Radio_Checked detached,
                                    // so the sliders start in saturation mode, matching the values
                                    // written in these cases.
                                    case 115://SIX_AIXS_SATURATION_RED
                                        if (_AIXS == null)
                                            _AIXS = new SIX_AIXS { RSat = (short)mi.ItemValue };
                                        else
                                            _AIXS.RSat = (short)mi.ItemValue;
                                        AXIS_SAT.Checked -= Radio_Checked;
                                        AXIS_SAT.IsChecked = true;
                                        AXIS_SAT.Checked += Radio_Checked;

                                        var PictureRSAT = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_R.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                                        Slider_R.Minimum = Convert.ToDouble(PictureRSAT[0].Id.ToString());
                                        Slider_R.Maximum = Convert.ToDouble(PictureRSAT[1].Id.ToString());
                                        Slider_R.Value = mi.ItemValue;
                                        Slider_R.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                                        break;
                                    case 116://SIX_AIXS_HUE_RED
                                        if (_AIXS == null)
                                            _AIXS = new SIX_AIXS { RHue = (short)mi.ItemValue };
                                        else
                                            _AIXS.RHue = (short)mi.ItemValue;
                                        break;
                                    case 117://SIX_AIXS_SATURATION_GREEN
                                        if (_AIXS == null)
                                            _AIXS = new SIX_AIXS { GSat = (short)mi.ItemValue };
                                        else
                                            _AIXS.GSat = (short)mi.ItemValue;

                                        var PictureGSAT = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_G.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                                        Slider_G.Minimum = Convert.ToDouble(PictureGSAT[0].Id.ToString());
                                        Slider_G.Maximum = Convert.ToDouble(PictureGSAT[1].Id.ToString());
                                        Slider_G.Value = mi.ItemValue;
                                        Slider_G.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                                        break;
                                    case 118://SIX_AIXS_HUE_GREEN
                                        if (_AIXS == null)
                                            _AIXS = new SIX_AIXS();
                                        _AIXS.GHue = (short)mi.ItemValue;
                                        break;
                                    case 119://SIX_AIXS_SATURATION_BLUE
                                        if (_AIXS == null)
                                            _AIXS = new SIX_AIXS();
                                        _AIXS.BSat = (short)mi.ItemValue;

                                        var PictureBSAT = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_B.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                                        Slider_B.Minimum = Convert.ToDouble(PictureBSAT[0].Id.ToString());
                                        Slider_B.Maximum = Convert.ToDouble(PictureBSAT[1].Id.ToString());
                                        Slider_B.Value = mi.ItemValue;
                                        Slider_B.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                                        break;
                                    case 120://SIX_AIXS_HUE_BLUE
                                        if (_AIXS == null)
                                            _AIXS = new SIX_AIXS();
                                        _AIXS.BHue = (short)mi.ItemValue;
                                        break;
                                    case 121://SIX_AIXS_SATURATION_CYAN
                                        if (_AIXS == null)
                                            _AIXS = new SIX_AIXS();
                                        _AIXS.CSat = (short)mi.ItemValue;

                                        var PictureCSAT = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_C.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                                        Slider_C.Minimum = Convert.ToDouble(PictureCSAT[0].Id.ToString());
                                        Slider_C.Maximum = Convert.ToDouble(PictureCSAT[1].Id.ToString());
                                        Slider_C.Value = mi.ItemValue;
                                        Slider_C.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                                        break;
                                    case 122://SIX_AIXS_HUE_CYAN
                                        if (_AIXS == null)
                                            _AIXS = new SIX_AIXS();
                                        _AIXS.CHue = (short)mi.ItemValue;
                                        break;
                                    case 123://SIX_AIXS_SATURATION_MAGENTA
                                        if (_AIXS == null)
                                            _AIXS = new SIX_AIXS();
                                        _AIXS.MSat = (short)mi.ItemValue;

                                        var PictureMSAT = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_M.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                                        Slider_M.Minimum = Convert.ToDouble(PictureMSAT[0].Id.ToString());
                                        Slider_M.Maximum = Convert.ToDouble(PictureMSAT[1].Id.ToString());
                                        Slider_M.Value = mi.ItemValue;
                                        Slider_M.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                                        break;
                                    case 124://SIX_AIXS_HUE_MAGENTA
                                        if (_AIXS == null)
                                            _AIXS = new SIX_AIXS();
                                        _AIXS.MHue = (short)mi.ItemValue;
                                        break;
                                    case 125://SIX_AIXS_SATURATION_YELLOW
                                        if (_AIXS == null)
                                            _AIXS = new SIX_AIXS();
                                        _AIXS.YSat = (short)mi.ItemValue;

                                        var PictureYSAT = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Y.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                                        Slider_Y.Minimum = Convert.ToDouble(PictureYSAT[0].Id.ToString());
                                        Slider_Y.Maximum = Convert.ToDouble(PictureYSAT[1].Id.ToString());
                                        Slider_Y.Value = mi.ItemValue;
                                        Slider_Y.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                                        break;
                                    case 126://SIX_AIXS_HUE_YELLOW
                                        if (_AIXS == null)
                                            _AIXS = new SIX_AIXS();
                                        _AIXS.YHue = (short)mi.ItemValue;
                                        break;

                                    // Item 144 only stores the names. HOTKEY_NAME is filled after
                                    // the loop, once MyItems from item 145 is known, so the order
                                    // of the two items in the reply does not matter.
                                    case 144://ALL_HOTKEY_NAME
                                        HotkeyNameList = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        break;
                                    // Each HotKeyItem becomes one row built from its Id, its two
                                    // combo selections and its name. The edit button ListTemp is
                                    // shown when rows exist; this case never hides it.
                                    case 145://CUR_HOTKEY LIST
                                        var list_latest = JsonFunc.Deserialize<List<HotKeyItem>>(mi.ItemDateOrTemplate);
                                        MyItems.Clear();
                                        foreach (var item in list_latest)
                                        {
                                            LIST_ITEMS Item = new LIST_ITEMS(item.Id, item.Combo1Select, item.Combo2Select, item.Name);
                                            MyItems.Add(Item);
                                        }
                                        if (MyItems.Count != 0)
                                            ListTemp.Visibility = Visibility.Visible;
                                        HKLIST.ItemsSource = MyItems;
                                        break;
                                    // A list the same length as the one already held is treated as
                                    // unchanged and skipped. Only a change in count refreshes the
                                    // shared static list, and every instance sees the result.
                                    case 147://CTRL_KEY
                                        List<IXTELIO_Item_Name> ctrlkey = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        if (ucUSB._CtrlKeyList.Count != 0 && ucUSB._CtrlKeyList.Count == ctrlkey.Count)
                                            break;
                                        ucUSB._CtrlKeyList.Clear();
                                        foreach (var item in ctrlkey)
                                        {
                                            ucUSB._CtrlKeyList.Add(item);
                                        }
                                        break;
                                    case 148://FUNC_KEY
                                        List<IXTELIO_Item_Name> funckey = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(mi.ItemDateOrTemplate);
                                        if (ucUSB._FuncKeyList.Count != 0 && ucUSB._FuncKeyList.Count == funckey.Count)
                                            break;
                                        ucUSB._FuncKeyList.Clear();
                                        foreach (var item in funckey)
                                        {
                                            ucUSB._FuncKeyList.Add(item);
                                        }
                                        break;
                                    // The crosshair mode goes straight to InitCross, which sets
                                    // the switch, the selector and the preview image together.
                                    case 55://Cross
                                        InitCross(mi.ItemValue);
                                        break;
                                }

                                // Shared enable step. In this method only ItemEnabled == 1 enables
                                // the control, and any other value, including 2, disables it.
                                // UpdateUIRelate instead disables only on 0.
                                if(element != null)
                                {
                                    if (mi.ItemEnabled == 1)
                                        element.IsEnabled = true;
                                    else
                                        element.IsEnabled = false;
                                }

                            }
                        }
                        // Offers only names no row uses yet. A copy of HotkeyNameList has every
                        // name whose Id equals some row's ReadID removed. Example: names with Ids
                        // 1, 2 and 3 and one row with ReadID 2 leave 1 and 3. Remove is given the
                        // same object that the copy holds. The same filter is repeated in
                        // HOTKEY_Button_Click and in the add branch of Button_Click.
                        if (HotkeyNameList.Count != 0 && MyItems.Count != 0)
                        {
                            List<IXTELIO_Item_Name> latestHotkeyName = new List<IXTELIO_Item_Name>(HotkeyNameList);
                            int index = 0;
                            foreach (var item in MyItems)
                            {
                                index = HotkeyNameList.FindIndex(obj => obj.Id == item.ReadID);
                                if (index != -1)
                                {
                                    latestHotkeyName.Remove(HotkeyNameList[index]);
                                }
                            }
                            HOTKEY_NAME.ItemsSource = latestHotkeyName;
                            HOTKEY_NAME.SelectedIndex = 0;
                        }
                        else if (HotkeyNameList.Count != 0)
                        {
                            HOTKEY_NAME.ItemsSource = HotkeyNameList;
                            HOTKEY_NAME.SelectedIndex = 0;
                        }
                        // The four quick-switch directions, items 50 to 53, share the option list
                        // sent with item 50. The other three items are read only when item 50 is
                        // present, and each takes just its current value from the reply.
                        var QuickUp = mis.FirstOrDefault(obj => obj.ItemID == 50);
                        if (QuickUp != null)
                        {
                            List<IXTELIO_Item_Name> QuickSelections = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(QuickUp.ItemDateOrTemplate);
                            Quick_SW_UP.SelectionChanged -= SelectionChanged;
                            Quick_SW_UP.ItemsSource = QuickSelections;
                            Quick_SW_UP.SelectedIndex = QuickSelections.FindIndex(obj => obj.Id == QuickUp.ItemValue);
                            Quick_SW_UP.SelectionChanged += SelectionChanged;

                            var QuickDown = mis.FirstOrDefault(obj => obj.ItemID == 51);
                            Quick_SW_DOWN.SelectionChanged -= SelectionChanged;
                            Quick_SW_DOWN.ItemsSource = QuickSelections;
                            Quick_SW_DOWN.SelectedIndex = QuickSelections.FindIndex(obj => obj.Id == QuickDown.ItemValue);
                            Quick_SW_DOWN.SelectionChanged += SelectionChanged;

                            var QuickRight = mis.FirstOrDefault(obj => obj.ItemID == 52);
                            Quick_SW_RIGHT.SelectionChanged -= SelectionChanged;
                            Quick_SW_RIGHT.ItemsSource = QuickSelections;
                            Quick_SW_RIGHT.SelectedIndex = QuickSelections.FindIndex(obj => obj.Id == QuickRight.ItemValue);
                            Quick_SW_RIGHT.SelectionChanged += SelectionChanged;

                            var QuickLeft = mis.FirstOrDefault(obj => obj.ItemID == 53);
                            Quick_SW_LEFT.SelectionChanged -= SelectionChanged;
                            Quick_SW_LEFT.ItemsSource = QuickSelections;
                            Quick_SW_LEFT.SelectedIndex = QuickSelections.FindIndex(obj => obj.Id == QuickLeft.ItemValue);
                            Quick_SW_LEFT.SelectionChanged += SelectionChanged;
                        }
                        // Item 176 decides whether the KVM page exists at all; without it the
                        // KS_BTN tab is collapsed. Item 105 is the current docking side. 0 puts
                        // the _d frame on KVM_B and the _n frame on KVM_C, and any other value the
                        // reverse. KVM_SW.Tag keeps the value so KVM_SW_Click knows which way to
                        // toggle.
                        var KVM = mis.FirstOrDefault(obj => obj.ItemID == 176);
                        if (KVM != null)
                        {
                            var KVM_Docking = mis.FirstOrDefault(obj => obj.ItemID == 105);
                            if (KVM_Docking != null)
                            {
                                if (KVM_Docking.ItemValue == 0)
                                {
                                    // Pack URIs load images compiled into the ucMonitor assembly,
                                    // so these do not depend on szFolderPath.
                                    KVM_B.Source = new BitmapImage(new Uri(@"pack://application:,,,/ucMonitor;component/Images/kvm_frame_d.png"));
                                    KVM_C.Source = new BitmapImage(new Uri(@"pack://application:,,,/ucMonitor;component/Images/kvm_frame_n.png"));
                                }
                                else
                                {
                                    KVM_B.Source = new BitmapImage(new Uri(@"pack://application:,,,/ucMonitor;component/Images/kvm_frame_n.png"));
                                    KVM_C.Source = new BitmapImage(new Uri(@"pack://application:,,,/ucMonitor;component/Images/kvm_frame_d.png"));
                                }
                                KVM_SW.Tag = KVM_Docking.ItemValue;
                                // A disabled docking item disables the switch; no code here
                                // enables it again.
                                if (KVM_Docking.ItemEnabled == 0)
                                    KVM_SW.IsEnabled = false;
                            }

                            var KVM_BSet = mis.FirstOrDefault(obj => obj.ItemID == 107);
                            if (KVM_BSet != null)
                            {
                                List<IXTELIO_Item_Name> KVM_BSel = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(KVM_BSet.ItemDateOrTemplate);
                                KVM_B_Selection.SelectionChanged -= SelectionChanged;
                                KVM_B_Selection.ItemsSource = KVM_BSel;
                                KVM_B_Selection.SelectedIndex = KVM_BSel.FindIndex(obj => obj.Id == KVM_BSet.ItemValue);
                                KVM_B_Selection.SelectionChanged += SelectionChanged;
                            }
                            var KVM_CSet = mis.FirstOrDefault(obj => obj.ItemID == 108);
                            if (KVM_CSet != null)
                            {
                                List<IXTELIO_Item_Name> KVM_CSel = JsonFunc.Deserialize<List<IXTELIO_Item_Name>>(KVM_CSet.ItemDateOrTemplate);
                                KVM_C_Selection.SelectionChanged -= SelectionChanged;
                                KVM_C_Selection.ItemsSource = KVM_CSel;
                                KVM_C_Selection.SelectedIndex = KVM_CSel.FindIndex(obj => obj.Id == KVM_CSet.ItemValue);
                                KVM_C_Selection.SelectionChanged += SelectionChanged;
                            }
                        }
                        else
                        {
                            KS_BTN.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LOGGER.LogData("ucMonitor (UpdateUI): " + ex.Message, MethodBase.GetCurrentMethod().Name);
                }
                // Reset after the try so an exception cannot leave Radio_Checked permanently
                // muted.
                InitState = 0;
            }
        }

        /// <summary>
        /// Applies a partial update: a list of changed MonitorItem values without templates. Only
        /// values and enabled states change; option lists and ranges stay as UpdateUI set them.
        /// Items 105, 21 and 20 only get their enabled state refreshed. Used both for DDC_Event
        /// pushes and for the related items that come with a picture-mode hotkey.
        /// </summary>
        private void UpdateUIRelate(List<MonitorItem> ddc_en)
        {
            UIElement element = null;
            foreach (var mi in ddc_en)
            {
                element = null;
                switch (mi.ItemID)
                {
                    case 160://Brightness
                        Slider_Bri.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        Slider_Bri.Value = mi.ItemValue;
                        Slider_Bri.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Bri;
                        break;
                    case 161://Contrast
                        Slider_Con.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        Slider_Con.Value = mi.ItemValue;
                        Slider_Con.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Con;
                        break;
                    case 162://Sharpness
                        Slider_Sha.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        Slider_Sha.Value = mi.ItemValue;
                        Slider_Sha.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Sha;
                        break;
                    case 2://PICTURE_BLACK_EQUALIZER
                        Slider_Bla.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        Slider_Bla.Value = mi.ItemValue;
                        Slider_Bla.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Bla;
                        break;
                    case 8://PICTURE_COLOR_SATURATION
                        Slider_Col.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        Slider_Col.Value = mi.ItemValue;
                        Slider_Col.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Col;
                        break;
                    case 11://PICTURE_LOW_BLUE_LIGHT
                        Slider_Low.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        Slider_Low.Value = mi.ItemValue;
                        Slider_Low.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Low;
                        break;
                    case 13://PICTURE_SUPER_RESOLUTION
                        Slider_Sup.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        Slider_Sup.Value = mi.ItemValue;
                        Slider_Sup.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Sup;
                        break;
                    case 7://PICTURE_D_GAMMA
                        // Gamma is applied only for values up to 16. The option is looked up by Id
                        // among the items already in the box.
                        if (mi.ItemValue <= 16)
                        {
                            PICTURE_GAMMA.SelectionChanged -= SelectionChanged;
                            // A value with no option of this Id clears the selection.
                            PICTURE_GAMMA.SelectedItem = PICTURE_GAMMA.Items.Cast<IXTELIO_Item_Name>().FirstOrDefault(obj => obj.Id == mi.ItemValue);
                            PICTURE_GAMMA.SelectionChanged += SelectionChanged;
                            element = PICTURE_GAMMA;
                        }
                        break;
                    case 9://PICTURE_D_RESPONSE_TIME_OVERDRIVE
                        // Overdrive is applied only when the value is below the number of options.
                        // With 4 options, values 0 to 3 pass and 4 is ignored, keeping both the
                        // old selection and the old enabled state.
                        if (mi.ItemValue < PICTURE_OD.Items.Count)
                        {
                            PICTURE_OD.SelectionChanged -= SelectionChanged;
                            PICTURE_OD.SelectedItem = PICTURE_OD.Items.Cast<IXTELIO_Item_Name>().FirstOrDefault(obj => obj.Id == mi.ItemValue);
                            PICTURE_OD.SelectionChanged += SelectionChanged;
                            element = PICTURE_OD;
                        }
                        break;
                    case 3://PICTURE_D_COLOR_TEMPERATURE
                        PICTURE_COLOR_TEMP.SelectionChanged -= SelectionChanged;
                        PICTURE_COLOR_TEMP.SelectedItem = PICTURE_COLOR_TEMP.Items.Cast<IXTELIO_Item_Name>().FirstOrDefault(obj => obj.Id == mi.ItemValue);
                        PICTURE_COLOR_TEMP.SelectionChanged += SelectionChanged;
                        element = PICTURE_COLOR_TEMP;
                        break;
                    case 12://PICTURE_ADAPTIVE_SYNC
                        FREESYNC_SW.Checked -= SW_Toggled;
                        FREESYNC_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                        FREESYNC_SW.Checked += SW_Toggled;
                        element = FREESYNC_SW;
                        break;
                    case 110://PICTURE_LOCAL_DIMMING
                        LOCAL_DIMMING_SW.Checked -= SW_Toggled;
                        LOCAL_DIMMING_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                        LOCAL_DIMMING_SW.Checked += SW_Toggled;
                        element = LOCAL_DIMMING_SW;
                        break;
                    case 105://KVM
                        element = KVM_SW;
                        break;
                    case 10://AIM_EN
                        AIM_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                        element = AIM_SW;
                        break;
                    case 21://PIP_Position
                        element = PIP_Location;
                        break;
                    case 20://PIP_Size
                        element = PIP_Size;
                        break;
                    // Each six-axis push updates _AIXS. The slider moves only when it currently
                    // shows that kind of value: saturation when AXIS_SAT is checked, hue
                    // otherwise. The other value waits in the store until Radio_Checked swaps the
                    // view. These cases expect _AIXS to have been created by UpdateUI.
                    case 115://SIX_AIXS_SATURATION_RED
                        _AIXS.RSat = (short)mi.ItemValue;
                        if (AXIS_SAT.IsChecked == true)
                        {
                            Slider_R.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                            Slider_R.Value = _AIXS.RSat;
                            Slider_R.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                        }
                        break;
                    case 116://SIX_AIXS_HUE_RED
                        _AIXS.RHue = (short)mi.ItemValue;
                        if (AXIS_SAT.IsChecked == false)
                        {
                            Slider_R.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                            Slider_R.Value = _AIXS.RHue;
                            Slider_R.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                        }
                        break;
                    case 117://SIX_AIXS_SATURATION_GREEN
                        _AIXS.GSat = (short)mi.ItemValue;
                        if (AXIS_SAT.IsChecked == true)
                        {
                            Slider_G.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                            Slider_G.Value = _AIXS.GSat;
                            Slider_G.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                        }
                        break;
                    case 118://SIX_AIXS_HUE_GREEN
                        _AIXS.GHue = (short)mi.ItemValue;
                        if (AXIS_SAT.IsChecked == false)
                        {
                            Slider_G.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                            Slider_G.Value = _AIXS.GHue;
                            Slider_G.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                        }
                        break;
                    case 119://SIX_AIXS_SATURATION_BLUE
                        _AIXS.BSat = (short)mi.ItemValue;
                        if (AXIS_SAT.IsChecked == true)
                        {
                            Slider_B.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                            Slider_B.Value = _AIXS.BSat;
                            Slider_B.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                        }
                        break;
                    case 120://SIX_AIXS_HUE_BLUE
                        _AIXS.BHue = (short)mi.ItemValue;
                        if (AXIS_SAT.IsChecked == false)
                        {
                            Slider_B.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                            Slider_B.Value = _AIXS.BHue;
                            Slider_B.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                        }
                        break;
                    case 121://SIX_AIXS_SATURATION_CYAN
                        _AIXS.CSat = (short)mi.ItemValue;
                        if (AXIS_SAT.IsChecked == true)
                        {
                            Slider_C.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                            Slider_C.Value = _AIXS.CSat;
                            Slider_C.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                        }
                        break;
                    case 122://SIX_AIXS_HUE_CYAN
                        _AIXS.CHue = (short)mi.ItemValue;
                        if (AXIS_SAT.IsChecked == false)
                        {
                            Slider_C.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                            Slider_C.Value = _AIXS.CHue;
                            Slider_C.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                        }
                        break;
                    case 123://SIX_AIXS_SATURATION_MAGENTA
                        _AIXS.MSat = (short)mi.ItemValue;
                        if (AXIS_SAT.IsChecked == true)
                        {
                            Slider_M.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                            Slider_M.Value = _AIXS.MSat;
                            Slider_M.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                        }
                        break;
                    case 124://SIX_AIXS_HUE_MAGENTA
                        _AIXS.MHue = (short)mi.ItemValue;
                        if (AXIS_SAT.IsChecked == false)
                        {
                            Slider_M.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                            Slider_M.Value = _AIXS.MHue;
                            Slider_M.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                        }
                        break;
                    case 125://SIX_AIXS_SATURATION_YELLOW
                        _AIXS.YSat = (short)mi.ItemValue;
                        if (AXIS_SAT.IsChecked == true)
                        {
                            Slider_Y.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                            Slider_Y.Value = _AIXS.YSat;
                            Slider_Y.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                        }
                        break;
                    case 126://SIX_AIXS_HUE_YELLOW
                        _AIXS.YHue = (short)mi.ItemValue;
                        if (AXIS_SAT.IsChecked == false)
                        {
                            Slider_Y.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                            Slider_Y.Value = _AIXS.YHue;
                            Slider_Y.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                        }
                        break;
                    default:
                        break;
                }

                // Here only ItemEnabled 0 disables; any other value enables.
                if (element != null)
                {
                    if (mi.ItemEnabled == 0)
                    {
                        element.IsEnabled = false;
                    }
                    else
                    {
                        element.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs UpdateUIRelate on this control's UI thread, where WPF controls
        /// must be touched, and blocks the raising thread until the update finishes.
        /// </summary>
        private void Osd_DDC_Event(List<MonitorItem> ddc_en)
        {
            Dispatcher.Invoke(() =>
            {
                UpdateUIRelate(ddc_en);
            });
        }

        /// <summary>
        /// The six-axis panel is hidden for the mode whose Combo1Select is 0, and whenever the
        /// monitor sent no six-axis data. All other modes show it.
        /// </summary>
        private void SetPictureModeState(HotKeyItem item)
        {
            if (item.Combo1Select == 0 || _AIXS == null)
            {
                AXIS_BORDER.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (AXIS_BORDER.Visibility == Visibility.Collapsed)
                    AXIS_BORDER.Visibility = Visibility.Visible;
            }                
        }

        /// <summary>
        /// Tab switch. Re-enables all five tab buttons, hides all five pages and any open crosshair
        /// editor, then shows the page matching the clicked button's Name. The clicked button is
        /// disabled so it marks the current tab. A button with any other name leaves every page
        /// hidden.
        /// </summary>
        private void MainBtn_Click(object sender, RoutedEventArgs e)
        {
            var currentBtn = sender as Button;
            GS_BTN.IsEnabled = true;
            DS_BTN.IsEnabled = true;
            GA_BTN.IsEnabled = true;
            KS_BTN.IsEnabled = true;
            DS2_BTN.IsEnabled = true;
            GeneralSetting.Visibility = Visibility.Collapsed;
            DisplaySetting.Visibility = Visibility.Collapsed;
            GamingAssistant.Visibility = Visibility.Collapsed;
            KVMSwitch.Visibility = Visibility.Collapsed;
            DisplaySetting2.Visibility = Visibility.Collapsed;
            if (CrossFilePage.Visibility == Visibility.Visible)
                CrossFilePage.Visibility = Visibility.Collapsed;
            switch (currentBtn.Name)
            {
                case "GS_BTN":
                    GeneralSetting.Visibility = Visibility.Visible;
                    break;
                case "DS_BTN":
                    DisplaySetting.Visibility = Visibility.Visible;
                    break;
                case "GA_BTN":
                    GamingAssistant.Visibility = Visibility.Visible;
                    break;
                case "KS_BTN":
                    KVMSwitch.Visibility = Visibility.Visible;
                    break;
                case "DS2_BTN":
                    DisplaySetting2.Visibility = Visibility.Visible;
                    break;
            }
            currentBtn.IsEnabled = false;
        }

        /// <summary>
        /// Shared handler for the option combo boxes. The value sent is the selected option's Id.
        /// The two timer boxes instead send one packed value, minutes shifted left by 8 plus
        /// seconds, so 5 and 30 send 1310. Either timer box sends both parts, reading the other
        /// box's current index.
        /// </summary>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            int value;
            if (combo.Name.Equals("GAMING_TIMER_MIN"))
            {
                value = combo.SelectedIndex << 8;
                value += GAMING_TIMER_SEC.SelectedIndex;
            }
            else if (combo.Name.Equals("GAMING_TIMER_SEC"))
            {
                value = GAMING_TIMER_MIN.SelectedIndex << 8;
                value += combo.SelectedIndex;
            }
            else
                value = (combo.SelectedItem as IXTELIO_Item_Name).Id;
            // Tag is the item ID as hex text, so "A0" gives 160 and a Tag of "20" means 32, not
            // 20.
            int id = Convert.ToInt32(combo.Tag.ToString(), 16);
            osd.Get_SetCapability_wpf(SubFunc.GetCmdString(id, value, CMD_Order.Set, CMD_Action.Normal), out string ret);
        }

        /// <summary>
        /// Re-enables all three input buttons, disables the clicked one as the active marker and
        /// sends item 135. The value is the button's Tag read as a decimal number, unlike the hex
        /// Tags elsewhere. The reply only goes to the console.
        /// </summary>
        private void ANC_Click(object sender, RoutedEventArgs e)
        {
            ANC_MIC1.IsEnabled = ANC_MIC2.IsEnabled = ANC_HeadSet.IsEnabled = true;
            var btn = sender as Button;
            btn.IsEnabled = false;
            osd.Get_SetCapability_wpf(SubFunc.GetCmdString(135, Convert.ToInt32(btn.Tag), CMD_Order.Set, CMD_Action.Normal), out string ret);
            System.Console.WriteLine(ret);
        }

        /// <summary>
        /// Sends value 0 to the item in the button's hex Tag. The button works as a trigger; no
        /// state is kept here.
        /// </summary>
        private void PIP_Switched(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            osd.Get_SetCapability_wpf(SubFunc.GetCmdString(Convert.ToInt32(btn.Tag.ToString(), 16), 0, CMD_Order.Set, CMD_Action.Normal), out string ret);
            System.Console.WriteLine(ret);
        }

        /// <summary>
        /// Sends 1 when the switch is on and 0 otherwise to the item in its hex Tag; an unset
        /// IsChecked also sends 0.
        /// </summary>
        private void ANC_SW_Toggled(object sender, RoutedEventArgs e)
        {
            var sw = sender as ToggleButton;
            int id = Convert.ToInt32(sw.Tag.ToString(), 16), value = 0;

            if (sw.IsChecked == true)
                value = 1;

            osd.Get_SetCapability_wpf(SubFunc.GetCmdString(id, value, CMD_Order.Set, CMD_Action.Normal), out string ret);
            System.Console.WriteLine(ret);
        }

        /// <summary>
        /// Handles three radio groups by GroupName. PIBP sends item 14 with the radio's Tag as the
        /// mode. GAMINGCOUNTER derives 0, 1 or 2 from which of its three radios is checked and
        /// sends it to the hex Tag item. AXIS sends nothing; it only swaps the six sliders between
        /// the saturation and hue values kept in _AIXS.
        /// </summary>
        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            // Radios checked by UpdateUI show the monitor's state and must not be sent back.
            if (InitState == 1)
                return;
            var sw = sender as RadioButton;
            int value;
            if (sw.GroupName.Equals("PIBP"))
            {
                // The Tag is read as a decimal mode number, matching the ItemValue 0, 1 or 2 that
                // UpdateUI shows for item 14.
                value = Convert.ToInt32(sw.Tag);
                osd.Get_SetCapability_wpf(SubFunc.GetCmdString(14, value, CMD_Order.Set, CMD_Action.Normal), out string ret);
                System.Console.WriteLine(ret);
            }
            else if (sw.GroupName.Equals("GAMINGCOUNTER"))
            {
                if (COUNT_OFF.IsChecked == true)
                    value = 0;
                else if (COUNT_UP.IsChecked == true)
                    value = 1;
                else
                {
                    value = 2;
                    // Count-down with a 0:00 timer gets a 5-minute default. With SelectionChanged
                    // attached to the minutes box, setting the index sends the packed value 5 << 8
                    // = 1280 before the counter mode itself is sent.
                    if (GAMING_TIMER_MIN.SelectedIndex == 0 && GAMING_TIMER_SEC.SelectedIndex == 0)
                        GAMING_TIMER_MIN.SelectedIndex = 5;
                }
                osd.Get_SetCapability_wpf(SubFunc.GetCmdString(Convert.ToInt32(sw.Tag.ToString(), 16), value, CMD_Order.Set, CMD_Action.Normal), out string ret);
                System.Console.WriteLine(ret);
            }
            else if (sw.GroupName.Equals("AXIS"))
            {
                Slider_R.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                Slider_G.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                Slider_B.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                Slider_C.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                Slider_M.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                Slider_Y.PreviewMouseLeftButtonUp -= Slider_AXIS_PreviewMouseLeftButtonUp;
                // AXIS_SAT checked shows the saturation set; the other radio in the group shows
                // the hue set.
                if (sw.Name.Equals("AXIS_SAT"))
                {
                    Slider_R.Value = _AIXS.RSat;
                    Slider_G.Value = _AIXS.GSat;
                    Slider_B.Value = _AIXS.BSat;
                    Slider_C.Value = _AIXS.CSat;
                    Slider_M.Value = _AIXS.MSat;
                    Slider_Y.Value = _AIXS.YSat;
                }
                else
                {
                    Slider_R.Value = _AIXS.RHue;
                    Slider_G.Value = _AIXS.GHue;
                    Slider_B.Value = _AIXS.BHue;
                    Slider_C.Value = _AIXS.CHue;
                    Slider_M.Value = _AIXS.MHue;
                    Slider_Y.Value = _AIXS.YHue;
                }
                Slider_R.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                Slider_G.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                Slider_B.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                Slider_C.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                Slider_M.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
                Slider_Y.PreviewMouseLeftButtonUp += Slider_AXIS_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Sends the chosen picture mode on a worker task so the UI stays responsive while the
        /// monitor applies it. LoadingAmi is shown now and hidden by MySendCommandThraed when the
        /// send returns. The hex Tag gives the item ID and the mode's Id is the value. The six-axis
        /// panel is updated at once, before the monitor replies.
        /// </summary>
        private void PicModeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            LoadingAmi.Visibility = Visibility.Visible;
            int value;
            HotKeyItem item = combo.SelectedItem as HotKeyItem;
            value = item.Id;
            int id = Convert.ToInt32(combo.Tag.ToString(), 16);
            // GTestObj carries the ID and value into the task.
            GTestObj obj = new GTestObj(id, value);
            Task.Run(() => MySendCommandThraed(obj));
            SetPictureModeState(item);
        }

        /// <summary>
        /// Runs on a thread-pool thread, where controls must not be touched. Hiding the loading
        /// animation is therefore posted back with Dispatcher.BeginInvoke, which returns without
        /// waiting.
        /// </summary>
        private void MySendCommandThraed(object obj)
        {
            var dev = (obj as GTestObj);
            osd.Get_SetCapability_wpf(SubFunc.GetCmdString(dev.id, dev.value, CMD_Order.Set, CMD_Action.Normal), out string ret);
            Dispatcher.BeginInvoke(new Action(delegate
            {
                LoadingAmi.Visibility = Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// Sends one six-axis value on mouse release. The Tag holds the saturation item ID in hex.
        /// In hue mode the ID is incremented, relying on each hue item being its saturation item
        /// plus one, as in UpdateUI. For a Tag that parses to 115, saturation mode sends 115 and
        /// hue mode 116. The value is also written to _AIXS so a later view swap shows it.
        /// </summary>
        private void Slider_AXIS_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var sw = sender as Slider;
            int value = (int)Convert.ToUInt32(sw.Tag.ToString(), 16);

            // The cast truncates toward zero, so a slider at 42.7 sends 42.
            int setting = (int)sw.Value;
            if (AXIS_SAT.IsChecked == true)
            {
                switch (sw.Name)
                {
                    case "Slider_R":
                        _AIXS.RSat = (short)setting;
                        break;
                    case "Slider_G":
                        _AIXS.GSat = (short)setting;
                        break;
                    case "Slider_B":
                        _AIXS.BSat = (short)setting;
                        break;
                    case "Slider_C":
                        _AIXS.CSat = (short)setting;
                        break;
                    case "Slider_M":
                        _AIXS.MSat = (short)setting;
                        break;
                    case "Slider_Y":
                        _AIXS.YSat = (short)setting;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                value++;
                switch (sw.Name)
                {
                    case "Slider_R":
                        _AIXS.RHue = (short)setting;
                        break;
                    case "Slider_G":
                        _AIXS.GHue = (short)setting;
                        break;
                    case "Slider_B":
                        _AIXS.BHue = (short)setting;
                        break;
                    case "Slider_C":
                        _AIXS.CHue = (short)setting;
                        break;
                    case "Slider_M":
                        _AIXS.MHue = (short)setting;
                        break;
                    case "Slider_Y":
                        _AIXS.YHue = (short)setting;
                        break;
                    default:
                        break;
                }
            }
            osd.Get_SetCapability_wpf(SubFunc.GetCmdString(value, setting, CMD_Order.Set, CMD_Action.Normal), out string ret);
            System.Console.WriteLine(ret);
        }

        /// <summary>
        /// Generic on/off switch handler with a special path for CROSS_SW. Turning the crosshair on
        /// sends nothing: it reads the current CROSSHAIR_MODE, lets InitCross redraw from it and
        /// returns. Turning it off disables the edit button and falls through to the generic send,
        /// so the monitor gets 0 for CROSS_SW's Tag item. Every other switch sends 1 or 0 to its
        /// hex Tag ID.
        /// </summary>
        private void SW_Toggled(object sender, RoutedEventArgs e)
        {
            var sw = sender as ToggleButton;
            if (sw.Name.Equals("CROSS_SW") && sw.IsChecked == false)
            {
                CrossEditBtn.IsEnabled = false;
            }
            else if (sw.Name.Equals("CROSS_SW") && sw.IsChecked == true)
            {
                osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.CROSSHAIR_MODE, 0, CMD_Order.Get, CMD_Action.Normal), out string ret);
                // An empty reply skips the redraw, leaving the preview as it was.
                if (ret != string.Empty)
                {
                    var item = JsonFunc.Deserialize<MonitorItem>(ret);
                    InitCross(item.ItemValue);
                }
                return;
            }

            int id = Convert.ToInt32(sw.Tag.ToString(), 16), value = 0;
            if (sw.IsChecked == true)
                value = 1;
            osd.Get_SetCapability_wpf(SubFunc.GetCmdString(id, value, CMD_Order.Set, CMD_Action.Normal), out string ret1);
            System.Console.WriteLine(ret1);
        }

        /// <summary>
        /// Delete button inside a hotkey row; the row is the button's DataContext. A Delete command
        /// is sent and the free-name list rebuilt only when the row was really removed from
        /// MyItems, so a repeated click on a gone row sends nothing. When the last row goes, the
        /// edit button is hidden and given the GImgBtnStyle style.
        /// </summary>
        private void HOTKEY_Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            LIST_ITEMS item = (LIST_ITEMS)btn.DataContext;
            if (MyItems.Remove(item))
            {
                osd.Get_SetCapability_wpf(SubFunc.GetHotKeyCmdString((int)GUID_Item_Def.LOCAL_SHORTKEY_1, item, CMD_Order.Set, CMD_Action.Delete), out string ret);
                Console.Write(ret);
                List<IXTELIO_Item_Name> latestHotkeyName = new List<IXTELIO_Item_Name>(HotkeyNameList);
                int index = 0;
                foreach (var itemdc in MyItems)
                {
                    index = HotkeyNameList.FindIndex(obj => obj.Id == itemdc.ReadID);
                    if (index != -1)
                    {
                        latestHotkeyName.Remove(HotkeyNameList[index]);
                    }
                }
                HOTKEY_NAME.ItemsSource = latestHotkeyName;
                HOTKEY_NAME.SelectedIndex = 0;
            }
            if (MyItems.Count == 0)
            {
                ListTemp.Visibility = Visibility.Collapsed;
                Style gImgStyle = (Style)this.Resources["GImgBtnStyle"];
                ListTemp.Style = gImgStyle;
            }
        }

        /// <summary>
        /// Handles the two key combos in a hotkey row: Tag "1" is the control key and anything else
        /// the function key. A Change command is sent only if the new index differs from the one
        /// stored in the row. That check keeps the rebinding in ComboBox_DropDownOpened from
        /// resending. The row stores both the index and the option's Id.
        /// </summary>
        private void Hotkey_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combobox = sender as ComboBox;
            // A box whose item list has been emptied raises a selection change with nothing to
            // read, so it is ignored.
            if (combobox.Items.Count == 0)
                return;
            LIST_ITEMS item = (LIST_ITEMS)combobox.DataContext;
            if (combobox.Tag.Equals("1"))
            {
                if (combobox.SelectedIndex != item.ComboSelect_1)
                {
                    item.ComboSelect_1 = combobox.SelectedIndex;
                    item.com1ID = (combobox.SelectedItem as IXTELIO_Item_Name).Id;
                    osd.Get_SetCapability_wpf(SubFunc.GetHotKeyCmdString((int)GUID_Item_Def.LOCAL_SHORTKEY_1, item, CMD_Order.Set, CMD_Action.Change), out string ret);
                }
            }
            else
            {
                if (combobox.SelectedIndex != item.ComboSelect_2)
                {
                    item.ComboSelect_2 = combobox.SelectedIndex;
                    item.com2ID = (combobox.SelectedItem as IXTELIO_Item_Name).Id;
                    osd.Get_SetCapability_wpf(SubFunc.GetHotKeyCmdString((int)GUID_Item_Def.LOCAL_SHORTKEY_1, item, CMD_Order.Set, CMD_Action.Change), out string ret);
                }
            }
        }

        /// <summary>
        /// Just before a row's key combo opens, narrows it to keys that would not duplicate another
        /// row's pair. In the control-key box a key stays if it is this row's own key or if no row
        /// pairs it with this row's function key; the function-key box is filtered the same way
        /// with roles swapped. Example: rows (ctrl 0, func 2) and (ctrl 1, func 2) hide ctrl 1 from
        /// the first row's box.
        /// </summary>
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            List<IXTELIO_Item_Name> latestHotkeyName = new List<IXTELIO_Item_Name>();
            var cb = sender as ComboBox;
            var list_item = (LIST_ITEMS)cb.DataContext;

            int index = 0;
            latestHotkeyName.Clear();
            if (cb.Tag.ToString().Equals("1"))
            {
                foreach (var item in ucUSB._CtrlKeyList)
                {
                    if (item.Id == list_item.com1ID)
                    {
                        latestHotkeyName.Add(item);
                        continue;
                    }
                    var listitem = MyItems.FirstOrDefault(obj => obj.com1ID == item.Id && obj.com2ID == list_item.com2ID);
                    if (listitem == null)
                        latestHotkeyName.Add(item);
                }
                // IndexOf finds the old selection in the new list, or gives -1 and leaves the box
                // empty; the handler is detached while rebinding so nothing is sent.
                index = latestHotkeyName.IndexOf(cb.SelectedItem as IXTELIO_Item_Name);
                cb.SelectionChanged -= Hotkey_SelectionChanged;
                cb.ItemsSource = latestHotkeyName;
                cb.SelectedIndex = index;
                cb.SelectionChanged += Hotkey_SelectionChanged;
                return;
            }
            foreach (var item in ucUSB._FuncKeyList)
            {
                if (item.Id == list_item.com2ID)
                {
                    latestHotkeyName.Add(item);
                    continue;
                }
                var listitem = MyItems.FirstOrDefault(obj => obj.com2ID == item.Id && obj.com1ID == list_item.com1ID);
                if (listitem == null)
                    latestHotkeyName.Add(item);
            }
            index = latestHotkeyName.IndexOf(cb.SelectedItem as IXTELIO_Item_Name);
            cb.SelectionChanged -= Hotkey_SelectionChanged;
            cb.ItemsSource = latestHotkeyName;
            cb.SelectedIndex = index;
            cb.SelectionChanged += Hotkey_SelectionChanged;
        }

        /// <summary>
        /// Shared click handler, told apart by the button's Name. ListTemp toggles edit mode of the
        /// hotkey rows, AddHotkeyBtn adds a row, and CrossDel clears the crosshair grid.
        /// CrossEditBtn opens the crosshair editor, and any other button routed here closes it.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn.Name.Equals("ListTemp"))
            {
                // Edit mode flips every row's Visable flag and swaps the button between the edit
                // and save styles. No command is sent here, since rows send their own changes as
                // they happen.
                if (m_DefTemp == 0)
                {
                    foreach (var item in MyItems)
                    {
                        item.Visable = true;
                    }
                    m_DefTemp = 1;
                    Style ixtelioSaveStyle = (Style)this.Resources["IxtelioSaveButtonStyle"];
                    btn.Style = ixtelioSaveStyle;
                    // Tooltips come from string resources, so they follow the language chosen in
                    // SetLeng.
                    btn.ToolTip = (string)this.Resources["strSave"];
                }
                else
                {
                    foreach (var item in MyItems)
                    {
                        item.Visable = false;
                    }
                    m_DefTemp = 0;
                    Style ixtelioEditStyle = (Style)this.Resources["IxtelioEditButtonStyle"];
                    btn.Style = ixtelioEditStyle;
                    btn.ToolTip = (string)this.Resources["strEdit"];
                }
            }
            else if (btn.Name.Equals("AddHotkeyBtn"))
            {
                IXTELIO_Item_Name upperNameItem = (IXTELIO_Item_Name)HOTKEY_NAME.SelectedItem;
                if (upperNameItem == null)
                    return;
                // A name may be used by only one row; a duplicate leads to the message box below.
                var selectHotkeyName = MyItems.FirstOrDefault(obj => obj.ReadID == upperNameItem.Id);
                if (selectHotkeyName == null)
                {
                    // Finds the first free key pair in order: every function key with control key
                    // 0, then every function key with control key 1, and so on. Example: with 3
                    // function keys and rows using (0,0) and (0,1), the pair (0,2) is chosen. The
                    // candidates are compared with the rows' com1ID and com2ID, so the loop
                    // counters serve as key IDs.
                    int key1 = 0;
                    int key2 = 0;
                    bool foundMissNum = false;
                    key1 = 0;
                    while (key1 < _CtrlKeyList.Count)
                    {
                        key2 = 0;
                        while (key2 < _FuncKeyList.Count)
                        {
                            var selectedItem = MyItems.FirstOrDefault(x => x.com1ID == key1 && x.com2ID == key2);
                            if (selectedItem == null)
                            {
                                foundMissNum = true;
                                break;
                            }
                            key2++;
                        }
                        if (foundMissNum)
                            break;
                        key1++;
                    }
                    // The edit button appears together with the first row.
                    if (MyItems.Count == 0)
                        ListTemp.Visibility = Visibility.Visible;
                    LIST_ITEMS Item = new LIST_ITEMS(upperNameItem.Id, key1, key2, upperNameItem.Name);
                    // The new row goes to the top. An Add command is sent for it and the free-name
                    // list is rebuilt the same way as in UpdateUI.
                    MyItems.Insert(0, Item);
                    osd.Get_SetCapability_wpf(SubFunc.GetHotKeyCmdString((int)GUID_Item_Def.LOCAL_SHORTKEY_1, Item, CMD_Order.Set, CMD_Action.Add), out string ret);
                    Console.Write(ret);
                    List<IXTELIO_Item_Name> latestHotkeyName = new List<IXTELIO_Item_Name>(HotkeyNameList);
                    int index = 0;
                    foreach (var item in MyItems)
                    {
                        index = HotkeyNameList.FindIndex(obj => obj.Id == item.ReadID);
                        if (index != -1)
                        {
                            latestHotkeyName.Remove(HotkeyNameList[index]);
                        }
                    }
                    HOTKEY_NAME.ItemsSource = latestHotkeyName;
                    HOTKEY_NAME.SelectedIndex = 0;
                }
                else
                {
                    MessageBox.Show("The Selected HOTKEY already exists.\nPlease try again.", "Message", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else if (btn.Name.Equals("CrossDel"))
            {
                // Clears every cell to unpainted white. Nothing is saved or sent until
                // SAVE_CROSS_Click.
                foreach (UIElement item in CrossImagePanel.Children)
                {
                    if ((item is Label))
                    {
                        (item as Label).Tag = "0";
                        (item as Label).Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                    }
                }
            }
            else
            {
                // Opening the editor resets the grid. If Cross_N.bin exists for the current slot,
                // its colour and cells are restored; without the file the grid stays blank white.
                CrossFilePage.Visibility = btn.Name.Equals("CrossEditBtn") ? Visibility.Visible : Visibility.Collapsed;
                if (CrossFilePage.Visibility == Visibility.Visible)
                {
                    // Names here start with Cross_. InitCross and Cross_SelectionChanged look for
                    // cross_N.png, which on the usual case-insensitive Windows file systems is the
                    // same file SAVE_CROSS_Click writes.
                    string customPath = szFolderPath + "\\Cross_" + CrossSelect + ".bin";
                    // Cells are reset before loading so that when no file exists, the grid is
                    // blank rather than showing the last edit.
                    foreach (UIElement item in CrossImagePanel.Children)
                    {
                        Label label = item as Label;
                        label.Tag = "0";
                        label.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                    }
                    if (System.IO.File.Exists(customPath))
                    {
                        byte[] bytes = System.IO.File.ReadAllBytes(customPath);
                        // The .bin holds UTF-8 JSON of a CrossFile: the palette index, and one
                        // byte per cell in Children order with 0x01 for painted.
                        CrossFile crossFile = JsonFunc.Deserialize<CrossFile>(Encoding.UTF8.GetString(bytes));
                        CrossBrushIndex = crossFile.color;
                        // The colour radio is named Ball_ plus the palette index, for example
                        // Ball_12 for the default green.
                        string name = "Ball_" + CrossBrushIndex;
                        (this.FindName(name) as RadioButton).IsChecked = true;
                        // Every paint handler reads the current colour from the CrossBrush
                        // resource, so it is updated here before cells are painted.
                        this.Resources["CrossBrush"] = CrossBrushList[CrossBrushIndex];
                        uint i = 0;
                        // Bytes are matched to cells by position, so the grid must be in the same
                        // row-major 72 by 72 order as when the file was saved.
                        foreach (UIElement item in CrossImagePanel.Children)
                        {
                            Label label = item as Label;
                            if (crossFile.bArray[i] == 0x01)
                            {
                                label.Tag = "1";
                                label.Background = this.Resources["CrossBrush"] as System.Windows.Media.SolidColorBrush;
                            }
                            else
                            {
                                // Unpainted cells get white, or black when the crosshair colour is
                                // white itself.
                                if (CrossBrushIndex == 9)
                                    label.Background = CrossBrushList[0];
                                else
                                    label.Background = CrossBrushList[9];
                            }
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends 1 or 0 for a dashboard checkbox to the item in its hex Tag.
        /// </summary>
        private void DASH_Click(object sender, RoutedEventArgs e)
        {
            var cbox = sender as CheckBox;
            int id = Convert.ToInt32(cbox.Tag.ToString(), 16);
            int value = 0;
            if (cbox.IsChecked == true)
                value = 1;

            osd.Get_SetCapability_wpf(SubFunc.GetCmdString(id, value, CMD_Order.Set, CMD_Action.Normal), out string ret);
            System.Console.WriteLine(ret);
        }

        /// <summary>
        /// Toggles the docking side. Tag 0 sends item 105 with value 1 and swaps the frames so
        /// KVM_C shows the _d image; otherwise it sends 0 and swaps back. The Tag may hold an int
        /// after UpdateUI or a previous click, so ToString makes the comparison with "0" work
        /// either way. The images change whatever the reply is.
        /// </summary>
        private void KVM_SW_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn.Tag.ToString().Equals("0"))
            {
                osd.Get_SetCapability_wpf(SubFunc.GetCmdString(105, 1, CMD_Order.Set, CMD_Action.Normal), out string ret);
                KVM_B.Source = new BitmapImage(new Uri(@"pack://application:,,,/ucMonitor;component/Images/kvm_frame_n.png"));
                KVM_C.Source = new BitmapImage(new Uri(@"pack://application:,,,/ucMonitor;component/Images/kvm_frame_d.png"));
                btn.Tag = 1;
            }
            else
            {
                osd.Get_SetCapability_wpf(SubFunc.GetCmdString(105, 0, CMD_Order.Set, CMD_Action.Normal), out string ret);
                KVM_B.Source = new BitmapImage(new Uri(@"pack://application:,,,/ucMonitor;component/Images/kvm_frame_d.png"));
                KVM_C.Source = new BitmapImage(new Uri(@"pack://application:,,,/ucMonitor;component/Images/kvm_frame_n.png"));
                btn.Tag = 0;
            }
        }

        /// <summary>
        /// Sends the slider's value on mouse release rather than on every change, so a drag
        /// produces one command. The Tag is the item ID in hex, and the value is truncated, so 42.7
        /// sends 42.
        /// </summary>
        private void Slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var sw = sender as Slider;
            int id = (int)Convert.ToUInt32(sw.Tag.ToString(), 16);
            int value = (int)sw.Value;
            osd.Get_SetCapability_wpf(SubFunc.GetCmdString(id, value, CMD_Order.Set, CMD_Action.Normal), out string ret);
            System.Console.WriteLine(ret);
        }

        /// <summary>
        /// Shows the crosshair state for a mode value. 0 turns the switch off and shows the off
        /// image. 1 shows the built-in pattern with editing disabled. 2 to 4 show the user's saved
        /// PNG for that slot with editing enabled. CrossSelect and the selector are set to match,
        /// the selector index being the value minus one, and a missing PNG falls back to the
        /// built-in crosshair1 image.
        /// </summary>
        private void InitCross(int val)
        {
            string image_url = string.Empty;
            // Crosshair values above 5 are ignored. Value 5 passes this check and falls to the
            // default case, which redraws the off image.
            if (val > 5)
                return;
            switch (val)
            {
                case 0:
                    CROSS_SW.IsChecked = false;
                    CrossEditBtn.IsEnabled = false;
                    image_url = @"pack://application:,,,/ucMonitor;component/Images/crosshair1.png";
                    break;
                case 1:
                    CROSS_SW.IsChecked = true;
                    CrossEditBtn.IsEnabled = false;
                    image_url = @"pack://application:,,,/ucMonitor;component/Images/cross_1.png";
                    CrossSelect = 1;
                    CrossSelection.SelectedIndex = 0;
                    break;
                case 2:
                    CROSS_SW.IsChecked = true;
                    CrossEditBtn.IsEnabled = true;
                    image_url = szFolderPath + "\\cross_2.png";
                    if (!File.Exists(image_url))
                        image_url = @"pack://application:,,,/ucMonitor;component/Images/crosshair1.png";
                    CrossSelect = 2;
                    CrossSelection.SelectedIndex = 1;
                    break;
                case 3:
                    CROSS_SW.IsChecked = true;
                    CrossEditBtn.IsEnabled = true;
                    image_url = szFolderPath + "\\cross_3.png";
                    if (!File.Exists(image_url))
                        image_url = @"pack://application:,,,/ucMonitor;component/Images/crosshair1.png";
                    CrossSelect = 3;
                    CrossSelection.SelectedIndex = 2;
                    break;
                case 4:
                    CROSS_SW.IsChecked = true;
                    CrossEditBtn.IsEnabled = true;
                    image_url = szFolderPath + "\\cross_4.png";
                    if (!File.Exists(image_url))
                        image_url = @"pack://application:,,,/ucMonitor;component/Images/crosshair1.png";
                    CrossSelect = 4;
                    CrossSelection.SelectedIndex = 3;
                    break;
                default:
                    image_url = @"pack://application:,,,/ucMonitor;component/Images/crosshair1.png";
                    break;
            }
            // DoGetImageSourceFromFile returns null on failure, which leaves the preview empty.
            CROSS_BIG.Source = DoGetImageSourceFromFile(new Uri(image_url));
        }

        /// <summary>
        /// Loads an image bypassing WPF's image cache and with OnLoad caching. A PNG just rewritten
        /// by SAVE_CROSS_Click is therefore read fresh, and the file is not held open afterwards.
        /// Errors go to the console and give null.
        /// </summary>
        private ImageSource DoGetImageSourceFromFile(Uri uri)
        {
            try
            {
                return BitmapFrame.Create(uri, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        /// <summary>
        /// Handles the user's choice of crosshair slot: index 0 is the built-in pattern, and 1 to 3
        /// are user slots 2 to 4 loaded from the folder with a fallback image. The mode sent is the
        /// index plus one, so index 2 sends 3, matching case 3 of InitCross. Index -1 leaves uri
        /// null and returns without sending. Index 0 leaves CrossSelect unchanged, with editing
        /// disabled.
        /// </summary>
        private void Cross_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = (sender as ComboBox).SelectedIndex;
            Uri uri = null;
            string image_url = string.Empty;

            switch (index)
            {
                case 0:
                    uri = new Uri(@"pack://application:,,,/ucMonitor;component/Images/cross_1.png");
                    CrossEditBtn.IsEnabled = false;
                    break;
                case 1:
                    image_url = szFolderPath + "\\cross_2.png";
                    if (File.Exists(image_url))
                        uri = new Uri(image_url);
                    else
                        uri = new Uri(@"pack://application:,,,/ucMonitor;component/Images/crosshair1.png");
                    CrossEditBtn.IsEnabled = true;
                    CrossSelect = 2;
                    break;
                case 2:
                    image_url = szFolderPath + "\\cross_3.png";
                    if (File.Exists(image_url))
                        uri = new Uri(image_url);
                    else
                        uri = new Uri(@"pack://application:,,,/ucMonitor;component/Images/crosshair1.png");
                    CrossEditBtn.IsEnabled = true;
                    CrossSelect = 3;
                    break;
                case 3:
                    image_url = szFolderPath + "\\cross_4.png";
                    if (File.Exists(image_url))
                        uri = new Uri(image_url);
                    else
                        uri = new Uri(@"pack://application:,,,/ucMonitor;component/Images/crosshair1.png");
                    CrossEditBtn.IsEnabled = true;
                    CrossSelect = 4;
                    break;
            }
            if (uri == null)
                return;
            CROSS_BIG.Source = DoGetImageSourceFromFile(uri);
            osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.CROSSHAIR_MODE, index + 1, CMD_Order.Set, CMD_Action.Normal), out string ret);
        }

        /// <summary>
        /// Saves the edited crosshair for slot CrossSelect in three forms. A PNG of the grid is
        /// used as the preview image. A .bin of the CrossFile JSON reopens the editor. A
        /// CROSS_ARRAY_1 Change command carries the same JSON with the slot as ItemValue. It then
        /// redraws through InitCross and closes the editor.
        /// </summary>
        private void SAVE_CROSS_Click(object sender, RoutedEventArgs e)
        {
            Rect bounds = VisualTreeHelper.GetDescendantBounds(CrossImagePanel);
            double dpi = 96;

            // The size comes from the grid's descendant bounds, about 72 cells of 16 px, so
            // roughly 1152 px square, truncated to whole pixels.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, dpi, dpi, System.Windows.Media.PixelFormats.Default);

            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext ctx = dv.RenderOpen())
            {
                // Painting the panel through a VisualBrush at the origin captures it without its
                // offset in the window layout.
                VisualBrush vb = new VisualBrush(CrossImagePanel);
                ctx.DrawRectangle(vb, null, new Rect(new System.Windows.Point(), bounds.Size));
            }
            rtb.Render(dv);

            //Encode PNG
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            try
            {
                MemoryStream stream = new MemoryStream();
                // MemoryStream.ToArray still returns the bytes after Close, so closing first is
                // fine here.
                encoder.Save(stream);
                stream.Close();
                System.IO.File.WriteAllBytes(szFolderPath + "\\Cross_" + CrossSelect + ".png", stream.ToArray());
            }
            catch (Exception err)
            {
                LOGGER.LogData("[SAVE_CROSS_Click]" + err.ToString(), MethodBase.GetCurrentMethod().Name);
            }

            //Save bin with Json
            List<byte> colorbox = new List<byte>();
            // One byte per cell in Children order, 5184 bytes for the 72 by 72 grid.
            foreach (UIElement item in CrossImagePanel.Children)
            {
                Label label = item as Label;
                byte state = 0x00;
                if (label.Tag.ToString().Equals("1"))
                    state = 0x01;
                colorbox.Add(state);
            }
            CrossFile crossFile = new CrossFile()
            {
                color = CrossBrushIndex,
                bArray = colorbox.ToArray()
            };

            //Convert to json , then save it.
            System.IO.File.WriteAllBytes(szFolderPath + "\\Cross_" + CrossSelect + ".bin", Encoding.UTF8.GetBytes(JsonFunc.Serialize(crossFile)));

            //Transfer its data to OSD
            MonitorCmd monitorCmd = new MonitorCmd()
            {
                Cmd = CMD_Order.Set,
                Action = CMD_Action.Change,
                ItemID = (int)GUID_Item_Def.CROSS_ARRAY_1,
                ItemValue = Convert.ToInt32(CrossSelect.ToString()),
                ItemDataOrTemp = JsonFunc.Serialize(crossFile)
            };
            // The MonitorCmd's ToString() result is passed as the command text, in place of a
            // string from SubFunc.GetCmdString.
            osd.Get_SetCapability_wpf(monitorCmd.ToString(), out string ret);
            Console.WriteLine(ret);
            // InitCross reloads the PNG just written; the image cache is bypassed, so the new
            // pattern shows at once.
            InitCross(CrossSelect);
            CrossFilePage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Colour radio handler; its Tag is the palette index. Updates the CrossBrush resource and
        /// repaints every cell: painted cells take the new colour, the rest white or black as the
        /// colour requires. Returns while CrossImagePanel is not yet assigned, as can happen while
        /// the XAML is still loading.
        /// </summary>
        private void CrossRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (CrossImagePanel == null)
                return;
            RadioButton rb = sender as RadioButton;
            CrossBrushIndex = Convert.ToInt32(rb.Tag.ToString());
            this.Resources["CrossBrush"] = CrossBrushList[CrossBrushIndex];
            foreach (UIElement item in CrossImagePanel.Children)
            {
                Label label = item as Label;
                // Every cell Tag is stored as a string, so Equals("1") compares text.
                if (label.Tag.Equals("1"))
                {
                    label.Background = this.Resources["CrossBrush"] as System.Windows.Media.SolidColorBrush;
                }
                else
                {
                    if (CrossBrushIndex == 9)
                        label.Background = CrossBrushList[0];
                    else
                        label.Background = CrossBrushList[9];
                }
            }
        }

        /// <summary>
        /// Builds the crosshair grid of col by row 16-px labels, replacing any old cells; Loaded
        /// passes 72 and 72, giving 5184 cells. Outer i is the row (top = i * 16) and inner j the
        /// column (left = j * 16), so Children is row-major, which the .bin byte order relies on. A
        /// cell is named x_column_row, e.g. column 3 of row 5 is x_3_5, and its Tag "0" or "1"
        /// marks unpainted or painted.
        /// </summary>
        private void CreateButton(int col, int row)
        {
            if (CrossImagePanel == null)
                return;
            CrossImagePanel.Children.Clear();
            double dx = 16, dy = 16;
            dy = dx = 16;
            int offsetX = 0, offsetY = 0;
            for (int i = 0; i < col; i++)
                for (int j = 0; j < row; j++)
                {
                    Label tb = new Label()
                    {
                        Width = dx,
                        Height = dy,
                        Name = "x_" + j + "_" + i,
                        Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White)
                    };
                    System.Windows.Media.SolidColorBrush brush =
                    new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
                    // Only the right and bottom borders are drawn, 0.1 wide, so neighbouring cells
                    // share one thin grid line.
                    tb.BorderThickness = new Thickness(0, 0, 0.1, 0.1);
                    tb.BorderBrush = brush;
                    tb.MouseLeftButtonDown += Tb_MouseLeftButtonDown;
                    tb.MouseRightButtonDown += Tb_MouseRightButtonDown;
                    tb.MouseMove += Tb_MouseMove;
                    Canvas.SetTop(tb, i * dx + offsetY);
                    Canvas.SetLeft(tb, j * dy + offsetX);
                    tb.Tag = "0";
                    CrossImagePanel.Children.Add(tb);
                }
        }

        /// <summary>
        /// Paints while the left button is held and erases while the right one is held, as the
        /// pointer moves over cells. The left button wins when both are down. With Cross_Large
        /// checked the brush covers a 2 by 2 block: the cell, its right neighbour, the cell below
        /// and the diagonal one. The x &lt;= 70 and y &lt;= 70 checks keep the extra cells inside
        /// indices 0 to 71, so at x = 71 no right neighbour is sought.
        /// </summary>
        private void Tb_MouseMove(object sender, MouseEventArgs e)
        {
            Label mylabel = sender as Label;
            string tmp = mylabel.Name;
            // Example: from x_12_40, removing the first two characters leaves 12_40, the text
            // before _ gives column 12, and the text after the last _ gives row 40.
            tmp = tmp.Remove(0, 2);
            tmp = tmp.Substring(0, tmp.IndexOf("_"));
            int x = Convert.ToInt32(tmp);
            tmp = mylabel.Name;
            tmp = tmp.Remove(0, tmp.LastIndexOf("_") + 1);
            int y = Convert.ToInt32(tmp);
            // Neighbours are found by name with a linear search over all cells, and only cells in
            // the opposite state are changed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Cross_Large.IsChecked == true)
                {
                    if (mylabel.Tag.ToString().Equals("0"))
                    {
                        mylabel.Background = this.Resources["CrossBrush"] as System.Windows.Media.SolidColorBrush;
                        mylabel.Tag = "1";
                    }                      
                    if (x <= 70)
                    {
                        int step = x + 1;
                        tmp = "x_" + step + "_" + y;
                        var selectlabel = CrossImagePanel.Children.OfType<Label>().FirstOrDefault(obj => obj.Name.Equals(tmp) && obj.Tag.Equals("0"));
                        if (selectlabel != null)
                        {
                            selectlabel.Background = this.Resources["CrossBrush"] as System.Windows.Media.SolidColorBrush;
                            selectlabel.Tag = "1";
                        }                           
                    }
                    if (y <= 70)
                    {
                        int step = y + 1;
                        tmp = "x_" + x + "_" + step;
                        var selectlabel = CrossImagePanel.Children.OfType<Label>().FirstOrDefault(obj =>
                        obj.Name.Equals(tmp) && obj.Tag.Equals("0"));
                        if (selectlabel != null)
                        {
                            selectlabel.Background = this.Resources["CrossBrush"] as System.Windows.Media.SolidColorBrush;
                            selectlabel.Tag = "1";
                        }                           
                    }
                    if (x <= 70 && y <= 70)
                    {
                        ++x;
                        ++y;
                        tmp = "x_" + x + "_" + y;
                        var selectlabel = CrossImagePanel.Children.OfType<Label>().FirstOrDefault(obj => obj.Name.Equals(tmp) && obj.Tag.Equals("0"));
                        if (selectlabel != null)
                        {
                            selectlabel.Background = this.Resources["CrossBrush"] as System.Windows.Media.SolidColorBrush;
                            selectlabel.Tag = "1";
                        }                           
                    }
                }
                else
                {
                    if (mylabel.Tag.ToString() == "0")
                    {
                        mylabel.Background = this.Resources["CrossBrush"] as System.Windows.Media.SolidColorBrush;
                        mylabel.Tag = "1";
                    }                        
                }
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                // Erasing restores the unpainted background: white, or black when the crosshair
                // colour is white.
                System.Windows.Media.Brush tmpBrush;
                if (CrossBrushIndex == 9)
                    tmpBrush = CrossBrushList[0];
                else
                    tmpBrush = CrossBrushList[9];
                if (Cross_Large.IsChecked == true)
                {
                    if (mylabel.Tag.ToString().Equals("1"))
                    {
                        mylabel.Background = tmpBrush;
                        mylabel.Tag = "0";
                    }                        
                    if (x <= 70)
                    {
                        int step = x + 1;
                        tmp = "x_" + step + "_" + y;
                        var selectlabel = CrossImagePanel.Children.OfType<Label>().FirstOrDefault(obj => obj.Name.Equals(tmp) && obj.Tag.Equals("1"));
                        if (selectlabel != null)
                        {
                            selectlabel.Background = tmpBrush;
                            selectlabel.Tag = "0";
                        }                           
                    }
                    if (y <= 70)
                    {
                        int step = y + 1;
                        tmp = "x_" + x + "_" + step;
                        var selectlabel = CrossImagePanel.Children.OfType<Label>().FirstOrDefault(obj => obj.Name.Equals(tmp) && obj.Tag.Equals("1"));
                        if (selectlabel != null)
                        {
                            selectlabel.Background = tmpBrush;
                            selectlabel.Tag = "0";
                        }                           
                    }
                    if (x <= 70 && y <= 70)
                    {
                        ++x;
                        ++y;
                        tmp = "x_" + x + "_" + y;
                        var selectlabel = CrossImagePanel.Children.OfType<Label>().FirstOrDefault(obj => obj.Name.Equals(tmp) && obj.Tag.Equals("1"));
                        if (selectlabel != null)
                        {
                            selectlabel.Background = tmpBrush;
                            selectlabel.Tag = "0";
                        }                           
                    }
                }
                else
                {
                    if (mylabel.Tag.ToString() == "1")
                    {
                        mylabel.Background = tmpBrush;
                        mylabel.Tag = "0";
                    }                        
                }
            }
        }

        /// <summary>
        /// Paints on the first click with the same single-cell or 2 by 2 rule as the drag handler,
        /// so a click without movement still paints.
        /// </summary>
        private void Tb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Label mylabel = sender as Label;
            string tmp = mylabel.Name;
            tmp = tmp.Remove(0, 2);
            tmp = tmp.Substring(0, tmp.IndexOf("_"));
            int x = Convert.ToInt32(tmp);
            tmp = mylabel.Name;
            tmp = tmp.Remove(0, tmp.LastIndexOf("_") + 1);
            int y = Convert.ToInt32(tmp);
            if (Cross_Large.IsChecked == true)
            {
                if (mylabel.Tag.ToString().Equals("0"))
                {
                    mylabel.Background = this.Resources["CrossBrush"] as System.Windows.Media.SolidColorBrush;
                    mylabel.Tag = "1";
                }                   
                if (x <= 70)
                {
                    int step = x + 1;
                    tmp = "x_" + step + "_" + y;
                    var selectlabel = CrossImagePanel.Children.OfType<Label>().FirstOrDefault(obj => obj.Name.Equals(tmp) && obj.Tag.Equals("0"));
                    if (selectlabel != null)
                    {
                        selectlabel.Background = this.Resources["CrossBrush"] as System.Windows.Media.SolidColorBrush;
                        selectlabel.Tag = "1";
                    }                          
                }
                if (y <= 70)
                {
                    int step = y + 1;
                    tmp = "x_" + x + "_" + step;
                    var selectlabel = CrossImagePanel.Children.OfType<Label>().FirstOrDefault(obj => obj.Name.Equals(tmp) && obj.Tag.Equals("0"));
                    if (selectlabel != null)
                    {
                        selectlabel.Background = this.Resources["CrossBrush"] as System.Windows.Media.SolidColorBrush;
                        selectlabel.Tag = "1";
                    }                          
                }
                if (x <= 70 && y <= 70)
                {
                    ++x;
                    ++y;
                    tmp = "x_" + x + "_" + y;
                    var selectlabel = CrossImagePanel.Children.OfType<Label>().FirstOrDefault(obj => obj.Name.Equals(tmp) && obj.Tag.Equals("0"));
                    if (selectlabel != null)
                    {
                        selectlabel.Background = this.Resources["CrossBrush"] as System.Windows.Media.SolidColorBrush;
                        selectlabel.Tag = "1";
                    }                          
                }
            }
            else
            {
                if (mylabel.Tag.ToString() == "0")
                {
                    mylabel.Background = this.Resources["CrossBrush"] as System.Windows.Media.SolidColorBrush;
                    mylabel.Tag = "1";
                }                   
            }
        }

        /// <summary>
        /// Erases on the first right click with the same rules, changing only cells whose Tag is
        /// "1".
        /// </summary>
        private void Tb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Label mylabel = sender as Label;
            string tmp = mylabel.Name;
            tmp = tmp.Remove(0, 2);
            tmp = tmp.Substring(0, tmp.IndexOf("_"));
            int x = Convert.ToInt32(tmp);
            tmp = mylabel.Name;
            tmp = tmp.Remove(0, tmp.LastIndexOf("_") + 1);
            int y = Convert.ToInt32(tmp);
            System.Windows.Media.Brush tmpBrush;
            if (CrossBrushIndex == 9)
                tmpBrush = CrossBrushList[0];
            else
                tmpBrush = CrossBrushList[9];
            if (Cross_Large.IsChecked == true)
            {
                if (mylabel.Tag.ToString().Equals("1"))
                {
                    mylabel.Background = tmpBrush;
                    mylabel.Tag = "0";
                }                   
                if (x <= 70)
                {
                    int step = x + 1;
                    tmp = "x_" + step + "_" + y;
                    var selectlabel = CrossImagePanel.Children.OfType<Label>().FirstOrDefault(obj => obj.Name.Equals(tmp) && obj.Tag.Equals("1"));
                    if (selectlabel != null)
                    {
                        selectlabel.Background = tmpBrush;
                        selectlabel.Tag = "0";
                    }                          
                }
                if (y <= 70)
                {
                    int step = y + 1;
                    tmp = "x_" + x + "_" + step;
                    var selectlabel = CrossImagePanel.Children.OfType<Label>().FirstOrDefault(obj => obj.Name.Equals(tmp) && obj.Tag.Equals("1"));
                    if (selectlabel != null)
                    {
                        selectlabel.Background = tmpBrush;
                        selectlabel.Tag = "0";
                    }                          
                }
                if (x <= 70 && y <= 70)
                {
                    ++x;
                    ++y;
                    tmp = "x_" + x + "_" + y;
                    var selectlabel = CrossImagePanel.Children.OfType<Label>().FirstOrDefault(obj => obj.Name.Equals(tmp) && obj.Tag.Equals("1"));
                    if (selectlabel != null)
                    {
                        selectlabel.Background = tmpBrush;
                        selectlabel.Tag = "0";
                    }                          
                }
            }
            else
            {
                if (mylabel.Tag.ToString() == "1")
                {
                    mylabel.Background = tmpBrush;
                    mylabel.Tag = "0";
                }                   
            }
        }

        /// <summary>
        /// Rotating note texts: aimStrList feeds AimNoteText and pipStrList feeds PipNoteText, both
        /// cycled by textUP1_Completed.
        /// </summary>
        private System.Collections.Generic.List<string> aimStrList = new List<string>();
        private System.Collections.Generic.List<string> pipStrList = new List<string>();
        /// <summary>
        /// Builds the note lists from string resources, so it must run again after a language
        /// change, as SetLeng does. Which aim notes appear depends on the exact text of
        /// Monitor_Name, set by UpdateUI from item 94. strAimNote4 is always last, and the PIP list
        /// is always the same two notes.
        /// </summary>
        private void SortStringList()
        {
            // Comparisons are exact, so any name not listed gets the general first note.
            string ms = Monitor_Name.Text;
            aimStrList.Clear();
            if (ms.Equals("FO42U"))
            {
                aimStrList.Add((string)this.Resources["strAimNote2"]);
                aimStrList.Add((string)this.Resources["strAimNote3"]);
            }
            else
            {
                aimStrList.Add((string)this.Resources["strAimNote1"]);
            }
            if (ms.Equals("FI27Q") || ms.Equals("FI27Q-P") || ms.Equals("FI27Q-X") || ms.Equals("M32Q"))
            {
                aimStrList.Add((string)this.Resources["strAimNote3"]);
            }
            if (ms.Equals("M32U"))
            {
                aimStrList.Add((string)this.Resources["strAimNote5"]);
            }
            aimStrList.Add((string)this.Resources["strAimNote4"]);

            pipStrList.Clear();
            pipStrList.Add((string)this.Resources["strPIPNote1"]);
            pipStrList.Add((string)this.Resources["strPIPNote2"]);
        }

        /// <summary>
        /// Created with the control; Loaded sets its interval and starts it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer NoteTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Each tick starts the textUP1_Key storyboard on PipNoteText unless both note lists are
        /// empty.
        /// </summary>
        private void NoteTimer_Tick(object sender, EventArgs e)
        {
            if (aimStrList.Count == 0 && pipStrList.Count == 0)
                return;
            Storyboard noteStoryboard = (Storyboard)this.FindResource("textUP1_Key");
            PipNoteText.BeginStoryboard(noteStoryboard);
        }

        /// <summary>
        /// Advances both note texts to the next entry of their list, then starts the textUP2_Key
        /// storyboard on AimNoteText. The next index is the current text's position plus one,
        /// wrapping to 0 at the end. Text not found in the list, for example after a language
        /// change, restarts at 0. Example: with three aim notes and the third shown, index 3 equals
        /// the count and becomes 0.
        /// </summary>
        private void textUP1_Completed(object sender, EventArgs e)
        {
            int index = 0;
            if (!this.AimNoteText.Equals(""))
            {
                index = aimStrList.IndexOf(AimNoteText.Text)!=-1 ? (aimStrList.IndexOf(AimNoteText.Text)+1) : 0;
                if (index == aimStrList.Count)
                    index = 0;
            }
            AimNoteText.Text = aimStrList[index];
            index = 0;
            if (!this.PipNoteText.Equals(""))
            {
                index = pipStrList.IndexOf(PipNoteText.Text) != -1 ? (pipStrList.IndexOf(PipNoteText.Text) + 1) : 0;
                if (index == pipStrList.Count)
                    index = 0;
            }
            PipNoteText.Text = pipStrList[index];

            Storyboard keyframeAnimation = (Storyboard)this.FindResource("textUP2_Key");
            AimNoteText.BeginStoryboard(keyframeAnimation);
        }

        /// <summary>
        /// Switches the control's strings by merging a culture dictionary into its resources; en-US
        /// and unknown codes load the default dictionary. Each call appends another dictionary, and
        /// WPF looks keys up in the last merged dictionary first, so the newest language wins. The
        /// note lists are then rebuilt so the rotating texts use the new strings.
        /// </summary>
        public void SetLeng(string lang)
        {
            ResourceDictionary dict = new ResourceDictionary();
            switch (lang)
            {
                case "zh-CN":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.zh-CN.xaml", UriKind.RelativeOrAbsolute);
                    break;
                case "zh-TW":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.zh-TW.xaml", UriKind.RelativeOrAbsolute);
                    break;
                case "ja-JP":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.ja-jp.xaml", UriKind.RelativeOrAbsolute);
                    break;
                case "de-DE":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.de-DE.xaml", UriKind.RelativeOrAbsolute);
                    break;
                case "ko-KR":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.ko-KR.xaml", UriKind.RelativeOrAbsolute);
                    break;
                case "fr-FR":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.fr-FR.xaml", UriKind.RelativeOrAbsolute);
                    break;
                case "es-ES":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.es-ES.xaml", UriKind.RelativeOrAbsolute);
                    break;
                case "ru-RU":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.ru-RU.xaml", UriKind.RelativeOrAbsolute);
                    break;
                case "en-US":
                default:
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.xaml", UriKind.RelativeOrAbsolute);
                    break;
            }
            if (dict.Source != null)
            {
                this.Resources.MergedDictionaries.Add(dict);
                SortStringList();
            }
        }

        /// <summary>
        /// Mirrors a change made on the monitor itself through a hotkey. com is JSON of a
        /// HotKeyItem: Id names the item and Combo1Select carries its new value. For picture mode,
        /// Name carries a JSON list of related MonitorItem values. Only the timer and picture-mode
        /// cases detach their change handlers before writing.
        /// </summary>
        public void UpdateUIAfterHotkeyPassed(string com)
        {
            HotKeyItem hotKeyItem = JsonFunc.Deserialize<HotKeyItem>(com);
            switch (hotKeyItem.Id)
            {
                case 2://BLACK_EQUALIZER
                    // Sliders send only on mouse release, so setting Value here does not go back
                    // to the monitor.
                    Slider_Bla.Value = hotKeyItem.Combo1Select;
                    break;
                case 160://BRIGHTNESS
                    Slider_Bri.Value = hotKeyItem.Combo1Select;
                    break;
                case 161://CONTRAST
                    Slider_Con.Value = hotKeyItem.Combo1Select;
                    break;
                // Mode 0 only turns the switch off. Any other value also goes through InitCross to
                // redraw the preview and the selector.
                case 55://CROSS_EN
                    if (hotKeyItem.Combo1Select == 0)
                        CROSS_SW.IsChecked = false;
                    else
                    {
                        CROSS_SW.IsChecked = true;
                        InitCross(hotKeyItem.Combo1Select);
                    }
                    break;
                case 10://AIM_EN
                    if (hotKeyItem.Combo1Select == 0)
                        AIM_SW.IsChecked = false;
                    else
                        AIM_SW.IsChecked = true;
                    break;
                case 34://REFLASH_RATE_EN
                    if (hotKeyItem.Combo1Select == 0)
                        REFLASH_RATE_SW.IsChecked = false;
                    else
                        REFLASH_RATE_SW.IsChecked = true;
                    break;
                case 40://GAMING_COUNTER_EN
                    if (hotKeyItem.Combo1Select == 0)
                        GAMING_COUNTER_SW.IsChecked = false;
                    else
                        GAMING_COUNTER_SW.IsChecked = true;
                    break;
                case 38://Gaming Timer: (minutes << 8) | seconds
                    GAMING_TIMER_MIN.SelectionChanged -= SelectionChanged;
                    // The masks keep each part to one byte, so 1310 gives 5 minutes and 30
                    // seconds.
                    GAMING_TIMER_MIN.SelectedIndex = (hotKeyItem.Combo1Select >> 8) & 0xFF;
                    GAMING_TIMER_MIN.SelectionChanged += SelectionChanged;
                    GAMING_TIMER_SEC.SelectionChanged -= SelectionChanged;
                    GAMING_TIMER_SEC.SelectedIndex = hotKeyItem.Combo1Select & 0xFF;
                    GAMING_TIMER_SEC.SelectionChanged += SelectionChanged;
                    break;
                case 35://Counter start type
                    if (hotKeyItem.Combo1Select == 0)
                        COUNT_OFF.IsChecked = true;
                    else if (hotKeyItem.Combo1Select == 1)
                        COUNT_UP.IsChecked = true;
                    else
                        COUNT_DOWN.IsChecked = true;
                    break;
                case 24://DASHBOARD_EN
                    if (hotKeyItem.Combo1Select == 0)
                        DASH_SW.IsChecked = false;
                    else
                        DASH_SW.IsChecked = true;
                    break;
                case 133://ANC_EN
                    if (hotKeyItem.Combo1Select == 0)
                        ANC_SW.IsChecked = false;
                    else
                        ANC_SW.IsChecked = true;
                    break;
                case 44://PICTURE_MODE
                    // Reads the mode list UpdateUI bound, selects the mode by Id and updates the
                    // six-axis panel before applying the related values. All of this runs with
                    // PicModeSelectionChanged detached, so nothing is sent back.
                    List<HotKeyItem> LIST_stats = (List < HotKeyItem > )PICTURE_MODE.ItemsSource;
                    PICTURE_MODE.SelectionChanged -= PicModeSelectionChanged;
                    PICTURE_MODE.SelectedIndex = LIST_stats.FindIndex(obj => obj.Id == hotKeyItem.Combo1Select);
                    var theItem = LIST_stats[PICTURE_MODE.SelectedIndex];
                    SetPictureModeState(theItem);
                    // An empty Name means no related values came with the mode change.
                    if (hotKeyItem.Name != string.Empty)
                    {
                        var monitorItems = JsonFunc.Deserialize<List<MonitorItem>>(hotKeyItem.Name);
                        UpdateUIRelate(monitorItems);
                    }
                    PICTURE_MODE.SelectionChanged += PicModeSelectionChanged;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hosts an externally created APLINK element in AplinkPageContent. WPF throws if the
        /// element already has a parent, for instance when it was added before without
        /// ClearContact. That exception is logged and the call returns.
        /// </summary>
        public void SetAPLinkPage(APLINK ap)
        {
            try
            {
                AplinkPageContent.Children.Add(ap);
            }catch(Exception ex)
            {
                LOGGER.LogData(ex.Message, MethodInfo.GetCurrentMethod().Name);
            }           
        }

        /// <summary>
        /// Removes every hosted element, so the same APLINK can be added again later.
        /// </summary>
        public void ClearContact()
        {
            AplinkPageContent.Children.Clear();
        }
    }
}
