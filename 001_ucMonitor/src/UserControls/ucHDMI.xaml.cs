/*
 * Reads a monitor's settings, shows them in this control's combo boxes, toggles, sliders and
 * radios, and sends the user's changes back. Every read and write is a command string passed to
 * osd.Get_SetCapability_wpf. UpdateUI does one full read and routes each returned item by its
 * ItemID to a control, unhooking the control's handler while its value is set so loading sends
 * nothing back. Later changes arrive through osd's DDC_Event or UpdateUIAfterHotkeyPassed and are
 * applied by UpdateUIRelate or case by case. The hotkey rows in MyItems and the names offered in
 * HOTKEY_NAME are kept apart: a name in use by a row is left out of the choices. A dispatcher
 * timer rotates short notes whose set depends on the monitor name.
 */
using GBT_Comm_Fun;
using Monitor_Comm_Lib;
using OSDSidekick;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Timer = System.Timers.Timer;
using ucMonitor.Interface;
using MessageBox = System.Windows.MessageBox;
using ucMonitor.Helper;

namespace ucMonitor.UserControls
{
    /// <summary>
    /// ucHDMI.xaml 的互動邏輯
    /// </summary>
    public partial class ucHDMI : UserControl, IUC_COMM
    {
        /// <summary>
        /// Set once in the constructor; all reads and writes go through its Get_SetCapability_wpf,
        /// and its DDC_Event is routed to Osd_DDC_Event.
        /// </summary>
        private readonly OSD osd;

        /// <summary>
        /// Every hotkey target name, taken from item 0x90. HOTKEY_NAME never shows this list
        /// directly once rows exist; it shows a copy without the names already held by a row in
        /// MyItems.
        /// </summary>
        private List<GBT_Item_Name> HotkeyNameList = new List<GBT_Item_Name>();

        /// <summary>
        /// Set to 1 only while UpdateUI fills the controls, so Radio_Checked ignores the radio
        /// changes made during loading. The other handlers are kept quiet by unhooking them
        /// instead.
        /// </summary>
        private int InitState = 0;

        /// <summary>
        /// Edit mode flag for the hotkey list, flipped only in Button_Click: 0 means the rows'
        /// Visable flags are off and ListTemp shows the edit style, 1 means they are on and it
        /// shows the save style.
        /// </summary>
        private int m_DefTemp = 0;

        /// <summary>
        /// Public view of the static control-key list that ComboBox_DropDownOpened filters and
        /// Button_Click counts.
        /// </summary>
        public ObservableCollection<GBT_Item_Name> ComboCtrlKey => _CtrlKeyList;

        /// <summary>
        /// Public view of the static function-key list, used the same way for the second key of
        /// each row.
        /// </summary>
        public ObservableCollection<GBT_Item_Name> ComboFuncKey => _FuncKeyList;

        /// <summary>
        /// Static, so a single list is shared by every instance of this control. UpdateUI refills
        /// it from item 0x93 only when it is empty or its count differs from the new table; a table
        /// of the same count leaves it as it is.
        /// </summary>
        private static readonly ObservableCollection<GBT_Item_Name> _CtrlKeyList = new ObservableCollection<GBT_Item_Name>()
        {

        };

        /// <summary>
        /// Same sharing and refill rule as the control-key list, fed from item 0x94.
        /// </summary>
        private static readonly ObservableCollection<GBT_Item_Name> _FuncKeyList = new ObservableCollection<GBT_Item_Name>()
        {

        };

        /// <summary>
        /// Sixteen opaque brushes, alpha 255 in each, in the order marked on each line.
        /// </summary>
        private readonly List<SolidColorBrush> CrossBrushList = new List<SolidColorBrush>
        { new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)),     //Black
            new SolidColorBrush(Color.FromArgb(255, 192, 192, 192)),     //Silver
            new SolidColorBrush(Color.FromArgb(255, 128, 0, 0)),    //Maroon
            new SolidColorBrush(Color.FromArgb(255, 128, 0, 128)),    //Purple
            new SolidColorBrush(Color.FromArgb(255, 0, 128, 0)),    //Green
            new SolidColorBrush(Color.FromArgb(255, 128, 128, 0)),    //Olive
            new SolidColorBrush(Color.FromArgb(255, 0, 0, 128)),    //Navy
            new SolidColorBrush(Color.FromArgb(255, 0, 128, 128)),    //Teal
            new SolidColorBrush(Color.FromArgb(255, 128, 128, 128)),    //Gray
            new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),    //White
            new SolidColorBrush(Color.FromArgb(255, 255, 0, 0)),    //Red
            new SolidColorBrush(Color.FromArgb(255, 255, 0, 255)),    //Fuchsia Magenta
            new SolidColorBrush(Color.FromArgb(255, 0, 255, 0)),    //Lime
            new SolidColorBrush(Color.FromArgb(255, 255, 255, 0)),    //Yellow
            new SolidColorBrush(Color.FromArgb(255, 0, 0, 255)),    //Blue
            new SolidColorBrush(Color.FromArgb(255, 0, 255, 255))   //Aqua Cyan
        };

        /// <summary>
        /// Hotkey rows shown in HKLIST. Filled from item 0x91, added to at index 0 by AddHotkeyBtn
        /// and shrunk by the row delete button. ReadID ties a row to an entry in HotkeyNameList;
        /// com1ID and com2ID form its key pair.
        /// </summary>
        public ObservableCollection<LIST_ITEMS> MyItems = new ObservableCollection<LIST_ITEMS>();

        /// <summary>
        /// Folder path passed to the constructor; readonly, so it stays fixed for the life of the
        /// control.
        /// </summary>
        private readonly string szFolderPath = "";

        /// <summary>
        /// Notes rotated in AimNoteText. SortStringList rebuilds it from Monitor_Name, so its
        /// content follows whatever name UpdateUI last wrote there.
        /// </summary>
        private List<string> aimStrList = new List<string>();

        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so NoteTimer_Tick can touch AimNoteText
        /// without marshalling.
        /// </summary>
        private DispatcherTimer NoteTimer = new DispatcherTimer();


        public ucHDMI(string CurrentPath, OSD sidekick)
        {
            // The log text is fixed and names no instance.
            LOGGER.LogData("ucUSB Construction!!", ".ctor");
            // InitializeComponent must run before UpdateUI, which writes to the named controls it
            // creates.
            InitializeComponent();
            szFolderPath = CurrentPath;

            osd = sidekick;
            // Subscribed before the first read, so pushed changes are handled from the start.
            osd.DDC_Event += Osd_DDC_Event;
            // -1 skips the MONITOR_SELECT command, so this first read is for whichever monitor osd
            // already targets.
            UpdateUI(-1);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LOGGER.LogData("ucUSB Loaded!!", nameof(UserControl_Loaded));

            // Runs here rather than in the constructor's path because Monitor_Name has been filled
            // by UpdateUI by now; SetLeng calls it again after swapping the strings.
            SortStringList();

            // Loaded runs on every page switch; removing first keeps a single Tick handler.
            NoteTimer.Tick -= NoteTimer_Tick;
            NoteTimer.Tick += NoteTimer_Tick;
            // NoteTimer_Tick starts storyboard textUP1_Key every 5 seconds.
            NoteTimer.Interval = new TimeSpan(0, 0, 0, 5);
            NoteTimer.Start();

            // The cast needs a string resource; if the key is missing the cast yields null and,
            // since concatenation treats null as empty, each label starts with a space.
            string crossIcon = (string)this.Resources["strCrossImage"];
            int crossCount = 1;
            // The typed foreach casts each entry, so every item in CrossSelection must be a
            // ComboBoxItem. Labels are the icon string plus the 1-based position, e.g. the third
            // entry ends in " 3".
            foreach (ComboBoxItem viewItem in CrossSelection.Items)
            {
                viewItem.Content = crossIcon + " " + crossCount.ToString();
                crossCount++;
            }
        }

        /// <summary>
        /// Does nothing when osd.IsSupport() is false. An id other than -1 first sends
        /// MONITOR_SELECT with that id, so the full read that follows concerns the chosen monitor.
        /// Any exception during parsing or filling is logged and swallowed, so controls filled
        /// before the fault keep their new values and later ones keep their old ones.
        /// </summary>
        internal void UpdateUI(int id)
        {
            if (osd.IsSupport())
            {
                // Holds off Radio_Checked while the COUNT_ radios are set for item 0x23.
                InitState = 1;

                if (id != -1)
                {
                    // The reply is discarded and the return value is not checked; the read below
                    // runs either way.
                    osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.MONITOR_SELECT, id, CMD_Order.Set, CMD_Action.Normal), out _);
                }

                try
                {
                    // Only a true return is parsed; on false every control keeps what it showed
                    // before.
                    if (osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.ALL_CATEGORY_CAPABILITY, 0, CMD_Order.Get, CMD_Action.Normal), out var json))
                    {
                        // Each record has an ItemID, an ItemValue, an ItemEnabled flag, and for
                        // list items a JSON template in ItemDateOrTemplate that becomes a
                        // control's list.
                        var Items = JsonFunc.Deserialize<List<MonitorItem>>(json);

                        UIElement element = null;

                        foreach (var mi in Items)
                        {
                            // Reset per item, so the enable rule after the switch touches only
                            // controls whose case assigned it. Items 0x5E, 0x26, 0x23, 0x2C, 0x90,
                            // 0x91, 0x93, 0x94 and 0x37 never assign it, and their controls keep
                            // their enabled state.
                            element = null;
                            switch (mi.ItemID)
                            {
                                case 0x5E:
                                    Monitor_Name.Text = mi.ItemName;
                                    break;
                                case 0x2d:
                                    {
                                        // The pattern used for each list item: unhook
                                        // SelectionChanged, swap ItemsSource, select the entry
                                        // whose Id equals ItemValue, rehook, so loading sends no
                                        // Set back.
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);

                                        VideoSelection.SelectionChanged -= SelectionChanged;
                                        VideoSelection.ItemsSource = UiTable;
                                        // FindIndex returns -1 when no Id matches, which leaves
                                        // the box with nothing selected. E.g. Ids [0, 1, 2] with
                                        // ItemValue 2 select index 2; ItemValue 7 gives -1.
                                        VideoSelection.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == mi.ItemValue));
                                        VideoSelection.SelectionChanged += SelectionChanged;
                                        element = VideoSelection;
                                    }
                                    break;
                                case 0x2e:
                                    {
                                        // The audio label and box are made visible only when the
                                        // monitor reports this item; nothing here hides them
                                        // again.
                                        AudioSelectText.Visibility = Visibility.Visible;
                                        AudioSelection.Visibility = Visibility.Visible;
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        AudioSelection.SelectionChanged -= SelectionChanged;
                                        AudioSelection.ItemsSource = UiTable;
                                        AudioSelection.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == mi.ItemValue));
                                        AudioSelection.SelectionChanged += SelectionChanged;
                                        element = AudioSelection;
                                    }
                                    break;
                                case 0x31:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        LED_Indicator.SelectionChanged -= SelectionChanged;
                                        LED_Indicator.ItemsSource = UiTable;
                                        LED_Indicator.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == mi.ItemValue));
                                        LED_Indicator.SelectionChanged += SelectionChanged;
                                        element = LED_Indicator;
                                    }
                                    break;
                                case 0x2F:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        OSD_Opacity.SelectionChanged -= SelectionChanged;
                                        OSD_Opacity.ItemsSource = UiTable;
                                        OSD_Opacity.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == mi.ItemValue));
                                        OSD_Opacity.SelectionChanged += SelectionChanged;
                                        element = OSD_Opacity;
                                    }
                                    break;

                                case 0x30:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        OSD_DisplayTime.SelectionChanged -= SelectionChanged;
                                        OSD_DisplayTime.ItemsSource = UiTable;
                                        OSD_DisplayTime.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == mi.ItemValue));
                                        OSD_DisplayTime.SelectionChanged += SelectionChanged;
                                        element = OSD_DisplayTime;
                                    }
                                    break;
                                case 0x0A:
                                    {
                                        AIM_SW.Checked -= SW_Toggled;
                                        // Only Checked is unhooked around the set. Any value above
                                        // 0 counts as on.
                                        AIM_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                                        AIM_SW.Checked += SW_Toggled;
                                        element = AIM_SW;
                                    }
                                    break;
                                case 0x22:
                                    {
                                        REFLASH_RATE_SW.Checked -= SW_Toggled;
                                        REFLASH_RATE_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                                        REFLASH_RATE_SW.Checked += SW_Toggled;
                                        element = REFLASH_RATE_SW;
                                    }
                                    break;
                                case 0x2b:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        GAMING_LOCATION.SelectionChanged -= SelectionChanged;
                                        GAMING_LOCATION.ItemsSource = UiTable;
                                        GAMING_LOCATION.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == mi.ItemValue));
                                        GAMING_LOCATION.SelectionChanged += SelectionChanged;
                                        element = GAMING_LOCATION;
                                    }
                                    break;
                                case 0x26:
                                    {
                                        // The value packs minutes in the high byte and seconds in
                                        // the low byte; e.g. 0x050A splits into 5 minutes and 10
                                        // seconds. SelectionChanged packs the two boxes back the
                                        // same way.
                                        ushort val = Convert.ToUInt16(mi.ItemValue);
                                        var _min = (byte)(val >> 8);
                                        var _sec = (byte)(val & 0xFF);

                                        var UiTable = new List<GBT_Item_Name>();
                                        UiTable.Clear();
                                        // The seconds list runs from 0 to 59, so a seconds index
                                        // equals its value and can be set directly from _sec.
                                        for (int i = 0; i < 60; i++)
                                        {
                                            var temp = new GBT_Item_Name()
                                            {
                                                Id = i,
                                                Name = i.ToString(),
                                            };

                                            UiTable.Add(temp);

                                        }

                                        GAMING_TIMER_SEC.SelectionChanged -= SelectionChanged;
                                        GAMING_TIMER_SEC.ItemsSource = UiTable;
                                        // Seconds go straight in as an index, per the existing
                                        // note above the loop.
                                        GAMING_TIMER_SEC.SelectedIndex = _sec;
                                        GAMING_TIMER_SEC.SelectionChanged += SelectionChanged;

                                        var UiTable2 = new List<GBT_Item_Name>();
                                        // Minutes run from 0 to 99, so here too index equals value
                                        // and _min is used directly as the index.
                                        for (int i = 0; i < 100; i++)
                                        {
                                            var temp = new GBT_Item_Name()
                                            {
                                                Id = i,
                                                Name = i.ToString(),
                                            };

                                            UiTable2.Add(temp);

                                        }

                                        GAMING_TIMER_MIN.SelectionChanged -= SelectionChanged;
                                        GAMING_TIMER_MIN.ItemsSource = UiTable2;
                                        GAMING_TIMER_MIN.SelectedIndex = _min;
                                        GAMING_TIMER_MIN.SelectionChanged += SelectionChanged;

                                    }
                                    break;
                                case 0x23:
                                    {
                                        if (mi.ItemValue == 0)
                                        {
                                            // 0 selects off, 1 up, and any other value down.
                                            // Setting these reaches Radio_Checked, which returns
                                            // at once because InitState is 1.
                                            COUNT_OFF.IsChecked = true;
                                        }
                                        else if (mi.ItemValue == 1)
                                        {
                                            COUNT_UP.IsChecked = true;
                                        }
                                        else
                                        {
                                            COUNT_DOWN.IsChecked = true;
                                        }

                                    }
                                    break;
                                case 0x2C:
                                    {
                                        // Picture mode uses HotKeyItem records and its own
                                        // handler, PicModeSelectionChanged, which sends on a
                                        // worker thread. No enable rule applies to it.
                                        var UiTable = JsonFunc.Deserialize<List<HotKeyItem>>(mi.ItemDateOrTemplate);
                                        PICTURE_MODE.SelectionChanged -= PicModeSelectionChanged;
                                        PICTURE_MODE.ItemsSource = UiTable;
                                        PICTURE_MODE.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == mi.ItemValue));
                                        PICTURE_MODE.SelectionChanged += PicModeSelectionChanged;
                                    }
                                    break;
                                case 0xA0:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        // Sliders send only from their mouse-up handler, so that
                                        // handler is the one unhooked around the programmatic set.
                                        Slider_Bri.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        // The template must hold at least two entries: the first
                                        // Id is the minimum, the second the maximum; a shorter
                                        // list throws and the catch ends the read. Bounds are set
                                        // before Value because the slider clamps Value to its
                                        // current range; e.g. Ids 0 and 100 give a 0 to 100 range.
                                        Slider_Bri.Minimum = Convert.ToDouble(UiTable[0].Id.ToString());
                                        Slider_Bri.Maximum = Convert.ToDouble(UiTable[1].Id.ToString());
                                        Slider_Bri.Value = mi.ItemValue;
                                        Slider_Bri.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Bri;
                                    }
                                    break;
                                case 0xA1:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Con.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        Slider_Con.Minimum = Convert.ToDouble(UiTable[0].Id.ToString());
                                        Slider_Con.Maximum = Convert.ToDouble(UiTable[1].Id.ToString());
                                        Slider_Con.Value = mi.ItemValue;
                                        Slider_Con.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Con;
                                    }
                                    break;
                                case 0xA2:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Sha.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        Slider_Sha.Minimum = Convert.ToDouble(UiTable[0].Id.ToString());
                                        Slider_Sha.Maximum = Convert.ToDouble(UiTable[1].Id.ToString());
                                        Slider_Sha.Value = mi.ItemValue;
                                        Slider_Sha.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Sha;
                                    }
                                    break;
                                case 0x02:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Bla.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        Slider_Bla.Minimum = Convert.ToDouble(UiTable[0].Id.ToString());
                                        Slider_Bla.Maximum = Convert.ToDouble(UiTable[1].Id.ToString());
                                        Slider_Bla.Value = mi.ItemValue;
                                        Slider_Bla.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Bla;
                                    }
                                    break;
                                case 0x08:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Col.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        Slider_Col.Minimum = Convert.ToDouble(UiTable[0].Id.ToString());
                                        Slider_Col.Maximum = Convert.ToDouble(UiTable[1].Id.ToString());
                                        Slider_Col.Value = mi.ItemValue;
                                        Slider_Col.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Col;
                                    }
                                    break;

                                case 0x0B:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Low.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                                        Slider_Low.Minimum = Convert.ToDouble(UiTable[0].Id.ToString());
                                        Slider_Low.Maximum = Convert.ToDouble(UiTable[1].Id.ToString());
                                        Slider_Low.Value = mi.ItemValue;
                                        Slider_Low.PreviewMouseLeftButtonUp += this.Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Low;
                                    }
                                    break;

                                case 0x0D:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        Slider_Sup.PreviewMouseLeftButtonUp -= this.Slider_PreviewMouseLeftButtonUp;
                                        Slider_Sup.Minimum = Convert.ToDouble(UiTable[0].Id.ToString());
                                        Slider_Sup.Maximum = Convert.ToDouble(UiTable[1].Id.ToString());
                                        Slider_Sup.Value = mi.ItemValue;
                                        Slider_Sup.PreviewMouseLeftButtonUp += this.Slider_PreviewMouseLeftButtonUp;
                                        element = Slider_Sup;
                                    }
                                    break;
                                case 0x07:
                                    // A missing template means the monitor offers no choices for
                                    // this item. The box is disabled, and element stays null so the
                                    // enable rule below does not turn it back on.
                                    if (mi.ItemDateOrTemplate == null)
                                    {
                                        PICTURE_GAMMA.IsEnabled = false;
                                    }
                                    else
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        PICTURE_GAMMA.SelectionChanged -= SelectionChanged;
                                        PICTURE_GAMMA.ItemsSource = UiTable;
                                        PICTURE_GAMMA.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == mi.ItemValue));
                                        PICTURE_GAMMA.SelectionChanged += SelectionChanged;
                                        element = PICTURE_GAMMA;
                                    }
                                    break;

                                case 0x09:
                                    // Same rule as gamma: a null template disables the box and
                                    // leaves element null.
                                    if (mi.ItemDateOrTemplate == null)
                                    {
                                        PICTURE_OD.IsEnabled = false;
                                    }
                                    else
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        PICTURE_OD.SelectionChanged -= SelectionChanged;
                                        PICTURE_OD.ItemsSource = UiTable;
                                        PICTURE_OD.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == mi.ItemValue));
                                        PICTURE_OD.SelectionChanged += SelectionChanged;
                                        element = PICTURE_OD;
                                    }
                                    break;

                                case 0x03:
                                    // Same null-template rule again, for the colour temperature
                                    // box.
                                    if (mi.ItemDateOrTemplate == null)
                                    {
                                        PICTURE_COLOR_TEMP.IsEnabled = false;
                                    }
                                    else
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        PICTURE_COLOR_TEMP.SelectionChanged -= SelectionChanged;
                                        PICTURE_COLOR_TEMP.ItemsSource = UiTable;
                                        PICTURE_COLOR_TEMP.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == mi.ItemValue));
                                        PICTURE_COLOR_TEMP.SelectionChanged += SelectionChanged;
                                        element = PICTURE_COLOR_TEMP;
                                    }
                                    break;

                                case 0x0C:
                                    {
                                        FREESYNC_SW.Checked -= SW_Toggled;
                                        // Same toggle pattern as the other switches: Checked
                                        // unhooked, any value above 0 is on.
                                        FREESYNC_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                                        FREESYNC_SW.Checked += SW_Toggled;
                                        element = FREESYNC_SW;
                                    }
                                    break;
                                case 0x6e:
                                    {
                                        LOCAL_DIMMING_SW.Checked -= SW_Toggled;
                                        LOCAL_DIMMING_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                                        LOCAL_DIMMING_SW.Checked += SW_Toggled;
                                        element = LOCAL_DIMMING_SW;
                                    }
                                    break;
                                case 0x90:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        // Replaces the whole name list; HOTKEY_NAME is rebuilt
                                        // from it after the loop.
                                        HotkeyNameList = UiTable;
                                    }
                                    break;
                                case 0x91:
                                    {
                                        List<HotKeyItem> UiTable = new List<HotKeyItem>();
                                        UiTable = JsonFunc.Deserialize<List<HotKeyItem>>(mi.ItemDateOrTemplate);
                                        // Cleared first so a second read does not duplicate rows.
                                        // Each HotKeyItem becomes a row from its Id, both combo
                                        // selections and its Name.
                                        MyItems.Clear();
                                        foreach (var Item in UiTable)
                                        {
                                            var temp = new LIST_ITEMS(Item.Id, Item.Combo1Select, Item.Combo2Select, Item.Name);
                                            MyItems.Add(temp);
                                        }

                                        // ListTemp is made visible when rows exist; nothing in
                                        // this case collapses it when the list is empty.
                                        if (MyItems.Count != 0)
                                        {
                                            ListTemp.Visibility = Visibility.Visible;
                                        }

                                        HKLIST.ItemsSource = MyItems;
                                    }
                                    break;
                                case 0x93:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        // Refilled only when empty or when the count differs; see
                                        // the note on _CtrlKeyList.
                                        if (_CtrlKeyList.Count == 0 || _CtrlKeyList.Count != UiTable.Count)
                                        {
                                            _CtrlKeyList.Clear();
                                            foreach (var item in UiTable)
                                            {
                                                _CtrlKeyList.Add(item);
                                            }
                                        }
                                    }
                                    break;
                                case 0x94:
                                    {
                                        var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(mi.ItemDateOrTemplate);
                                        if (_FuncKeyList.Count == 0 || _FuncKeyList.Count != UiTable.Count)
                                        {
                                            _FuncKeyList.Clear();
                                            foreach (var item in UiTable)
                                            {
                                                _FuncKeyList.Add(item);
                                            }
                                        }
                                    }
                                    break;
                                case 0x37:
                                    {
                                        // The crosshair mode goes through InitCross, which sets
                                        // CROSS_SW and CrossSelection from the value.
                                        InitCross(mi.ItemValue);
                                    }
                                    break;
                            }

                            if (element != null)//set element status
                            {
                                // Only ItemEnabled equal to 1 enables; any other value, including
                                // 2, disables. UpdateUIRelate uses the opposite test, where only 0
                                // disables.
                                if (mi.ItemEnabled == 1)
                                {
                                    element.IsEnabled = true;
                                }
                                else
                                {
                                    element.IsEnabled = false;
                                }
                            }
                        }

                        // HOTKEY_NAME lists only names no row holds yet; HOTKEY_Button_Click and
                        // AddHotkeyBtn repeat the same filter. E.g. names with Ids [1, 2, 3] and a
                        // single row with ReadID 2 leave [1, 3], and index 0 selects 1. With no
                        // names at all, HOTKEY_NAME is left untouched.
                        if (HotkeyNameList.Count != 0 && MyItems.Count != 0)
                        {
                            // The copy holds the same objects as HotkeyNameList, so removing
                            // HotkeyNameList[RemoveID] by reference finds its match in the copy.
                            List<GBT_Item_Name> TempList = new List<GBT_Item_Name>(HotkeyNameList);
                            int RemoveID = 0;

                            foreach (var lis in MyItems)
                            {
                                RemoveID = HotkeyNameList.FindIndex(obj => obj.Id == lis.ReadID);

                                if (RemoveID != -1)
                                {
                                    TempList.Remove(HotkeyNameList[RemoveID]);
                                }
                            }

                            HOTKEY_NAME.ItemsSource = TempList;
                            HOTKEY_NAME.SelectedIndex = 0;
                        }
                        else if (HotkeyNameList.Count != 0)
                        {
                            HOTKEY_NAME.ItemsSource = HotkeyNameList;
                            HOTKEY_NAME.SelectedIndex = 0;
                        }

                        // Item 0x32 gates all four quick-switch boxes, and its template becomes
                        // the list of every one of them.
                        var LayoutData = Items.FirstOrDefault(obj => obj.ItemID == 0x32);//Get KeyBoard Lay from MonitotItems.josn
                        if (LayoutData != null)
                        {
                            var UiTable = JsonFunc.Deserialize<List<GBT_Item_Name>>(LayoutData.ItemDateOrTemplate);
                            Quick_SW_UP.SelectionChanged -= SelectionChanged;
                            Quick_SW_UP.ItemsSource = UiTable;
                            Quick_SW_UP.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == LayoutData.ItemValue));
                            Quick_SW_UP.SelectionChanged += SelectionChanged;

                            // Items 0x33, 0x34 and 0x35 are looked up without a null check, so
                            // they are expected whenever 0x32 is present; a missing one throws in
                            // the FindIndex lambda and the catch logs it.
                            LayoutData = Items.FirstOrDefault(obj => obj.ItemID == 0x33);
                            Quick_SW_DOWN.SelectionChanged -= SelectionChanged;
                            Quick_SW_DOWN.ItemsSource = UiTable;
                            Quick_SW_DOWN.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == LayoutData.ItemValue));
                            Quick_SW_DOWN.SelectionChanged += SelectionChanged;

                            LayoutData = Items.FirstOrDefault(obj => obj.ItemID == 0x34);
                            Quick_SW_RIGHT.SelectionChanged -= SelectionChanged;
                            Quick_SW_RIGHT.ItemsSource = UiTable;
                            Quick_SW_RIGHT.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == LayoutData.ItemValue));
                            Quick_SW_RIGHT.SelectionChanged += SelectionChanged;

                            LayoutData = Items.FirstOrDefault(obj => obj.ItemID == 0x35);
                            Quick_SW_LEFT.SelectionChanged -= SelectionChanged;
                            Quick_SW_LEFT.ItemsSource = UiTable;
                            Quick_SW_LEFT.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == LayoutData.ItemValue));
                            Quick_SW_LEFT.SelectionChanged += SelectionChanged;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LOGGER.LogData("ucMonitor (UpdateUI): " + ex.Message, nameof(UpdateUI));
                }

                // Cleared after the catch, so Radio_Checked works again even when the read failed.
                InitState = 0;
            }
        }

        /// <summary>
        /// Applies a partial list of changed items, pushed through DDC_Event or carried inside a
        /// picture-mode hotkey. Only values and enabled state change; lists and slider ranges
        /// loaded by UpdateUI are reused. Items not matched here are ignored, and 0x04, 0x05 and
        /// 0x06 are matched but do nothing.
        /// </summary>
        private void UpdateUIRelate(List<MonitorItem> ddc_en)
        {
            UIElement element = null;
            foreach (var mi in ddc_en)
            {
                element = null;
                switch (mi.ItemID)
                {
                    case 0xA0:
                        Slider_Bri.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        // Value is clamped to the range UpdateUI set from the template.
                        Slider_Bri.Value = mi.ItemValue;
                        Slider_Bri.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Bri;
                        break;
                    case 0xA1:
                        Slider_Con.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        Slider_Con.Value = mi.ItemValue;
                        Slider_Con.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Con;
                        break;
                    case 0xA2:
                        Slider_Sha.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        Slider_Sha.Value = mi.ItemValue;
                        Slider_Sha.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Sha;
                        break;
                    case 0x02:
                        Slider_Bla.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        Slider_Bla.Value = mi.ItemValue;
                        Slider_Bla.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Bla;
                        break;
                    case 0x08:
                        Slider_Col.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        Slider_Col.Value = mi.ItemValue;
                        Slider_Col.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Col;
                        break;
                    case 0x0B:
                        Slider_Low.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
                        Slider_Low.Value = mi.ItemValue;
                        Slider_Low.PreviewMouseLeftButtonUp += this.Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Low;
                        break;

                    case 0x0D:
                        Slider_Sup.PreviewMouseLeftButtonUp -= this.Slider_PreviewMouseLeftButtonUp;
                        Slider_Sup.Value = mi.ItemValue;
                        Slider_Sup.PreviewMouseLeftButtonUp += this.Slider_PreviewMouseLeftButtonUp;
                        element = Slider_Sup;
                        break;
                    case 0x07:
                        // Values above 0x10 are skipped. A value with no list entry clears the
                        // selection.
                        if (mi.ItemValue <= 0x10)
                        {
                            PICTURE_GAMMA.SelectionChanged -= SelectionChanged;
                            // Matching is done on the box's current items rather than by index, so
                            // it relies on UpdateUI having loaded the list. The Cast throws if the
                            // items are not GBT_Item_Name.
                            PICTURE_GAMMA.SelectedItem = PICTURE_GAMMA.Items.Cast<GBT_Item_Name>().FirstOrDefault(obj => obj.Id == mi.ItemValue);
                            PICTURE_GAMMA.SelectionChanged += SelectionChanged;
                            element = PICTURE_GAMMA;
                        }
                        break;

                    case 0x09:
                        if (mi.ItemValue <= 0x10)
                        {
                            PICTURE_OD.SelectionChanged -= SelectionChanged;
                            // Same lookup and range check as gamma.
                            PICTURE_OD.SelectedItem = PICTURE_OD.Items.Cast<GBT_Item_Name>().FirstOrDefault(obj => obj.Id == mi.ItemValue);
                            PICTURE_OD.SelectionChanged += SelectionChanged;
                            element = PICTURE_OD;
                        }
                        break;

                    // Unlike gamma and overdrive, this has no range check, so an unknown value
                    // clears the selection.
                    case 0x03:
                        PICTURE_COLOR_TEMP.SelectionChanged -= SelectionChanged;
                        PICTURE_COLOR_TEMP.SelectedItem = PICTURE_COLOR_TEMP.Items.Cast<GBT_Item_Name>().FirstOrDefault(obj => obj.Id == mi.ItemValue);
                        PICTURE_COLOR_TEMP.SelectionChanged += SelectionChanged;
                        element = PICTURE_COLOR_TEMP;
                        break;

                    case 0x0C:
                        FREESYNC_SW.Checked -= SW_Toggled;
                        // Same toggle pattern as in UpdateUI: Checked unhooked, any value above 0
                        // is on.
                        FREESYNC_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                        FREESYNC_SW.Checked += SW_Toggled;
                        element = FREESYNC_SW;
                        break;
                    case 0x6e:
                        LOCAL_DIMMING_SW.Checked -= SW_Toggled;
                        LOCAL_DIMMING_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                        LOCAL_DIMMING_SW.Checked += SW_Toggled;
                        element = LOCAL_DIMMING_SW;
                        break;
                    case 0x0A:
                        AIM_SW.IsChecked = (mi.ItemValue > 0) ? true : false;
                        element = AIM_SW;
                        break;
                    case 0x04:
                        break;
                    case 0x05:
                        break;
                    case 0x06:
                        break;
                }

                if (element != null)//set element status
                {
                    // Only 0 disables here; any other value enables.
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

        private void Osd_DDC_Event(List<MonitorItem> ddc_en)
        {

            // Whatever thread raises DDC_Event, Invoke runs UpdateUIRelate on this control's
            // dispatcher thread and blocks the caller until it is done.
            Dispatcher.Invoke(() =>
            {
                UpdateUIRelate(ddc_en);
            });
        }

        #region ============ Bottom Click ============

        private void MainBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tab switch: every button is re-enabled and every panel collapsed, then the panel
            // matching the clicked button's Name is shown and that button disabled, so the
            // disabled button marks the open tab.
            var btn = sender as Button;

            // Reset BtnName, Image
            GS_BTN.IsEnabled = true;
            DS_BTN.IsEnabled = true;
            GA_BTN.IsEnabled = true;
            DS2_BTN.IsEnabled = true;

            // Reset Content panel
            GeneralSetting.Visibility = Visibility.Collapsed;
            DisplaySetting.Visibility = Visibility.Collapsed;
            GamingAssistant.Visibility = Visibility.Collapsed;
            DisplaySetting2.Visibility = Visibility.Collapsed;


            // A Name outside these four leaves all panels collapsed, but the sender is still
            // disabled.
            switch (btn.Name)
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
                case "DS2_BTN":
                    DisplaySetting2.Visibility = Visibility.Visible;
                    break;
            }
            btn.IsEnabled = false;

        }

        #endregion

        #region ============ Common Event ============

        /// <summary>
        /// Shared writer for list boxes. The function ID is the box's Tag read as hex, e.g. Tag
        /// "2B" gives 43. The reply goes into str and is not read.
        /// </summary>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cmbox = sender as ComboBox;
            int nParam;


            if (cmbox.Name.Equals("GAMING_TIMER_MIN"))
            {
                // Minutes and seconds are sent together as (minutes << 8) + seconds, the layout
                // UpdateUI unpacks; e.g. minute index 5 and second index 10 give 1290, which is
                // 0x050A.
                nParam = cmbox.SelectedIndex << 8;
                nParam += GAMING_TIMER_SEC.SelectedIndex;
            }
            else if (cmbox.Name.Equals("GAMING_TIMER_SEC"))
            {
                nParam = GAMING_TIMER_MIN.SelectedIndex << 8;
                nParam += cmbox.SelectedIndex;
            }
            else
            {
                // Other boxes send the selected item's Id; with nothing selected the cast yields
                // null and reading Id throws.
                nParam = ((GBT_Item_Name)cmbox.SelectedItem).Id;
            }

            var nFunc = Convert.ToInt32(cmbox.Tag.ToString(), 16);


            osd.Get_SetCapability_wpf(SubFunc.GetCmdString(nFunc, nParam, CMD_Order.Set, CMD_Action.Normal), out var str);
        }

        #endregion

        #region ============ RadioButton Checked------------*/

        /// <summary>
        /// Ignored while UpdateUI loads. Radios in group PIBP send their Tag read as decimal with
        /// function 0x0e; radios in GAMINGCOUNTER send 0, 1 or 2 from which COUNT_ radio is on,
        /// with the function read from the Tag as hex. Radios in any other group send nothing.
        /// </summary>
        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            if (InitState == 1)
                return;

            var radioBtn = sender as RadioButton;
            int param;

            if (radioBtn.GroupName.Equals("PIBP"))
            {

                param = Convert.ToInt32(radioBtn.Tag);
                osd.Get_SetCapability_wpf(SubFunc.GetCmdString(0x0e, param, CMD_Order.Set, CMD_Action.Normal), out var str);
                Console.WriteLine(str);
            }
            else if (radioBtn.GroupName.Equals("GAMINGCOUNTER"))
            {

                if (COUNT_OFF.IsChecked == true)
                {
                    param = 0;
                }
                else if (COUNT_UP.IsChecked == true)
                {
                    param = 1;
                }
                else
                {
                    param = 2;
                    // Count-down with a timer of 0:00 first sets minutes to 5. That change goes
                    // through SelectionChanged while it is hooked, so the time (5 << 8) + 0 = 1280
                    // is sent before the mode command below.
                    if (GAMING_TIMER_MIN.SelectedIndex == 0 && GAMING_TIMER_SEC.SelectedIndex == 0)
                    {
                        GAMING_TIMER_MIN.SelectedIndex = 5;
                    }
                }

                osd.Get_SetCapability_wpf(SubFunc.GetCmdString(Convert.ToInt32(radioBtn.Tag.ToString(), 16)
                            , param, CMD_Order.Set, CMD_Action.Normal), out var str);
                Console.WriteLine(str);
            }
        }

        #endregion

        #region ============ ModuleSelect ComboBox SelectionChanged ============

        /// <summary>
        /// Shows LoadingAmi and sends the new mode on a pool thread so the UI stays responsive;
        /// MySendCommandThraed hides the spinner when the command returns. The value is the
        /// selected HotKeyItem's Id and the function comes from the Tag read as hex.
        /// </summary>
        private void PicModeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cmbox = sender as ComboBox;

            LoadingAmi.Visibility = Visibility.Visible;
            int param = ((HotKeyItem) cmbox.SelectedItem).Id;

            int nFunc = Convert.ToInt32(cmbox.Tag.ToString(), 16);

            // Both numbers are read here on the UI thread and packed before Task.Run, because the
            // worker must not read WPF controls.
            GTestObj obj = new GTestObj(nFunc, param);

            Task.Run(() =>
            {
                MySendCommandThraed(obj);
            });
        }

        /// <summary>
        /// Runs on the worker: builds the Set command from the packed id and value, sends it, then
        /// BeginInvoke queues the spinner hide on the UI thread without waiting. The reply is
        /// discarded.
        /// </summary>
        private void MySendCommandThraed(object obj)
        {
            GTestObj TempStr2 = obj as GTestObj;
            string TempCmd = SubFunc.GetCmdString(TempStr2.id, TempStr2.value, CMD_Order.Set, CMD_Action.Normal);

            osd.Get_SetCapability_wpf(TempCmd, out _);

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                LoadingAmi.Visibility = Visibility.Collapsed;

            }));
        }

        #endregion

        #region ============ ToggleBotton Toggled ============

        /// <summary>
        /// Toggle writer: function from the Tag read as hex, 1 when checked and 0 otherwise.
        /// </summary>
        private void SW_Toggled(object sender, RoutedEventArgs e)
        {
            var togglebtn = sender as ToggleButton;

            if (togglebtn.Name.Equals("CROSS_SW"))
            {
                // CROSS_SW turning on sends no Set: it reads CROSSHAIR_MODE and replays the reply
                // through InitCross. Turning it off falls through and sends 0 with CROSS_SW's Tag.
                if (togglebtn.IsChecked == true)
                {
                    osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.CROSSHAIR_MODE, 0, CMD_Order.Get, CMD_Action.Normal), out var json);
                    // An empty reply skips the replay; the return below applies either way.
                    if (json != string.Empty)
                    {
                        var item = JsonFunc.Deserialize<MonitorItem>(json);
                        InitCross(item.ItemValue);
                    }
                    return;
                }
            }

            int param, func;

            func = Convert.ToInt32(togglebtn.Tag.ToString(), 16);

            param = 0;
            if (togglebtn.IsChecked == true)
            {
                param = 1;
            }

            osd.Get_SetCapability_wpf(SubFunc.GetCmdString(func, param, CMD_Order.Set, CMD_Action.Normal), out var str);
            Console.WriteLine(str);
        }
        #endregion

        #region ============ HOTKEY ListBox Address Work ============

        /// <summary>
        /// Row delete button; the clicked row is its DataContext. Only a row actually removed from
        /// MyItems is sent as DelRead and has its name returned to HOTKEY_NAME through the usual
        /// filter. When no rows remain, ListTemp is hidden and its style reset to GImgBtnStyle.
        /// </summary>
        private void HOTKEY_Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var context = (btn.DataContext as LIST_ITEMS);


            if (MyItems.Remove(context))
            {
                osd.Get_SetCapability_wpf(SubFunc.GetHotKeyCmdString((int)GUID_Item_Def.LOCAL_SHORTKEY_1, context, CMD_Order.Set, CMD_Action.DelRead), out var json);
                Console.Write(json);

                List<GBT_Item_Name> TempList = new List<GBT_Item_Name>(HotkeyNameList);
                int RemoveID = 0;

                foreach (var lis in MyItems)
                {
                    RemoveID = HotkeyNameList.FindIndex(obj => obj.Id == lis.ReadID);

                    if (RemoveID != -1)
                    {
                        TempList.Remove(HotkeyNameList[RemoveID]);
                    }
                }

                HOTKEY_NAME.ItemsSource = TempList;
                HOTKEY_NAME.SelectedIndex = 0;
            }

            if (MyItems.Count == 0)
            {
                ListTemp.Visibility = Visibility.Collapsed;
                var TempSty = (Style)this.Resources["GImgBtnStyle"];
                ListTemp.Style = TempSty;
            }
        }

        /// <summary>
        /// Row key change. Tag "1" is the control-key box; any other Tag is the function-key box. A
        /// box with no items is ignored. When the index equals the one stored on the row nothing is
        /// sent; otherwise the row's index and key ID are updated and the whole row is sent as an
        /// Edit.
        /// </summary>
        private void Hotkey_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cmbox = sender as ComboBox;

            if (cmbox.Items.Count == 0)
                return;

            var context = (LIST_ITEMS)cmbox.DataContext;

            if (cmbox.Tag.Equals("1"))
            {
                if (cmbox.SelectedIndex == context.ComboSelect_1)
                    return;
                context.ComboSelect_1 = cmbox.SelectedIndex;
                context.com1ID = ((GBT_Item_Name)cmbox.SelectedItem).Id;
                osd.Get_SetCapability_wpf(SubFunc.GetHotKeyCmdString((int)GUID_Item_Def.LOCAL_SHORTKEY_1, context, CMD_Order.Set, CMD_Action.Edit), out var json);

            }
            else
            {
                if (cmbox.SelectedIndex == context.ComboSelect_2)
                    return;
                context.ComboSelect_2 = cmbox.SelectedIndex;
                context.com2ID = ((GBT_Item_Name)cmbox.SelectedItem).Id;
                osd.Get_SetCapability_wpf(SubFunc.GetHotKeyCmdString((int)GUID_Item_Def.LOCAL_SHORTKEY_1, context, CMD_Order.Set, CMD_Action.Edit), out var json);


            }
        }

        /// <summary>
        /// Before a row's key list opens, narrows it to keys that would not repeat another row's
        /// pair. A control key stays if it is this row's own or no row pairs it with this row's
        /// function key; the function box is filtered the same way against the control key. E.g.
        /// rows (1, 2) and (3, 2): opening the second row's control box hides 1 and keeps 3 and 2.
        /// </summary>
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            List<GBT_Item_Name> TempList = new List<GBT_Item_Name>();

            var cmbox = sender as ComboBox;
            var context = (LIST_ITEMS)cmbox.DataContext;

            string str = ((GBT_Item_Name)cmbox.SelectedItem).Name;

            var SelectIndex = 0;
            TempList.Clear();

            if (cmbox.Tag.ToString().Equals("1"))
            {
                foreach (var gin in _CtrlKeyList)
                {
                    if (gin.Id == context.com1ID)
                    {
                        TempList.Add(gin);
                    }
                    else if (MyItems.FirstOrDefault(obj => obj.com1ID == gin.Id && obj.com2ID == context.com2ID) == null)
                    {
                        TempList.Add(gin);
                    }
                }

                // The current key always passes the filter, so IndexOf finds it when the box's
                // items are the same objects as those in _CtrlKeyList.
                SelectIndex = TempList.IndexOf((GBT_Item_Name)cmbox.SelectedItem);

                // Unhooked so swapping the list and restoring the selection sends no Edit.
                cmbox.SelectionChanged -= Hotkey_SelectionChanged;
                cmbox.ItemsSource = TempList;
                cmbox.SelectedIndex = SelectIndex;
                cmbox.SelectionChanged += Hotkey_SelectionChanged;
            }
            else
            {
                foreach (var gin in _FuncKeyList)
                {
                    if (gin.Id == context.com2ID)
                    {
                        TempList.Add(gin);
                    }
                    else if (MyItems.FirstOrDefault(obj => obj.com2ID == gin.Id && obj.com1ID == context.com1ID) == null)
                    {
                        TempList.Add(gin);
                    }
                }

                // Same reasoning as the control-key branch: the current function key always
                // survives the filter.
                SelectIndex = TempList.IndexOf((GBT_Item_Name)cmbox.SelectedItem);

                cmbox.SelectionChanged -= Hotkey_SelectionChanged;
                cmbox.ItemsSource = TempList;
                cmbox.SelectedIndex = SelectIndex;
                cmbox.SelectionChanged += Hotkey_SelectionChanged;
            }
        }
        #endregion

        #region ============ Settings ListBox Address Work ============

        /// <summary>
        /// Handles two buttons by Name: ListTemp switches the rows between edit and save mode, and
        /// AddHotkeyBtn adds a row for the name chosen in HOTKEY_NAME. Any other sender does
        /// nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = (sender as Button);
            if (btn.Name.Equals("ListTemp"))
            {
                // 0 to 1 sets every row's Visable and shows the save style with the strSave
                // tooltip; 1 to 0 clears them and shows the edit style with strEdit.
                if (m_DefTemp == 0)
                {
                    foreach (var item in MyItems)
                    {
                        item.Visable = true;
                    }
                    m_DefTemp = 1;
                    Style btnSty = (Style)this.Resources["GbtSaveButtonStyle"];
                    btn.Style = btnSty;
                    btn.ToolTip = (string)this.Resources["strSave"];
                }
                else
                {
                    foreach (var item in MyItems)
                    {
                        item.Visable = false;
                    }

                    m_DefTemp = 0;
                    Style btnSty = (Style)this.Resources["GbtEditButtonStyle"];
                    btn.Style = btnSty;
                    btn.ToolTip = (string)this.Resources["strEdit"];
                }

                return;
            }
            else if (btn.Name.Equals("AddHotkeyBtn"))
            {
                var context = (GBT_Item_Name)HOTKEY_NAME.SelectedItem;
                if (context == null) return;

                // A name already held by a row is rejected with a warning box, and nothing is
                // sent.
                if (MyItems.FirstOrDefault(obj => obj.ReadID == context.Id) == null)
                {
                    int key1 = 0, key2 = 0;
                    bool isEmpty = false;

                    // Looks for the first unused key pair, control keys outer and function keys
                    // inner, comparing the loop counters with rows' com1ID and com2ID, so it
                    // treats key IDs as equal to list positions. E.g. rows (0, 0) and (0, 1) with
                    // three function keys give (0, 2). If every pair is taken, both counters end
                    // past the end of their lists.
                    for (key1 = 0; (key1 < _CtrlKeyList.Count); key1++)
                    {
                        for (key2 = 0; (key2 < _FuncKeyList.Count); key2++)
                        {
                            if (MyItems.FirstOrDefault(x => x.com1ID == key1 && x.com2ID == key2) == null)
                            {
                                isEmpty = true;
                                break;
                            }
                        }

                        if (isEmpty)
                            break;
                    }

                    // Checked before the insert, while the count is still 0, so the first row
                    // shows ListTemp.
                    if (MyItems.Count == 0)
                    {
                        ListTemp.Visibility = Visibility.Visible;
                    }
                    var temp = new LIST_ITEMS(context.Id, key1, key2, context.Name);

                    // New rows go to the top; the Add command is sent after the local insert.
                    MyItems.Insert(0, temp);
                    osd.Get_SetCapability_wpf(SubFunc.GetHotKeyCmdString((int)GUID_Item_Def.LOCAL_SHORTKEY_1, temp, CMD_Order.Set, CMD_Action.Add), out var json);
                    Console.Write(json);

                    // Same filter as in UpdateUI, so the added name drops out of HOTKEY_NAME and
                    // index 0 moves to the next free name.
                    List<GBT_Item_Name> TempList = new List<GBT_Item_Name>(HotkeyNameList);
                    int RemoveID = 0;

                    foreach (var lis in MyItems)
                    {
                        RemoveID = HotkeyNameList.FindIndex(obj => obj.Id == lis.ReadID);

                        if (RemoveID != -1)
                        {
                            TempList.Remove(HotkeyNameList[RemoveID]);
                        }
                    }

                    
                    HOTKEY_NAME.ItemsSource = TempList;
                    HOTKEY_NAME.SelectedIndex = 0;
                }
                else
                {
                    MessageBox.Show("The Selected HOTKEY already exists.\nPlease try again.", "Message",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        #endregion

        #region ============ Slider ============/

        /// <summary>
        /// Sends the slider's value on left mouse release, with the function ID from the Tag read
        /// as hex and the value truncated toward zero, e.g. 49.7 sends 49.
        /// </summary>
        private void Slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var TempSlider = sender as Slider;

            int id = (int)Convert.ToUInt32(TempSlider.Tag.ToString(), 16);
            int val = (int)TempSlider.Value;


            osd.Get_SetCapability_wpf(SubFunc.GetCmdString(id, val, CMD_Order.Set, CMD_Action.Normal), out var str);
            Console.WriteLine(str);
        }
        #endregion

        #region ============ CosairUI Work ============/

        /// <summary>
        /// Maps a crosshair mode to the UI: 0 turns CROSS_SW off, and 1 to 4 turn it on and select
        /// CrossSelection index val - 1, the inverse of Cross_SelectionChanged's index + 1. Values
        /// above 5 return early; 5 and negatives match no case and change nothing.
        /// </summary>
        private void InitCross(int val)
        {
            if (val > 5)
            {
                return;
            }

            switch (val)
            {
                case 0://off
                    CROSS_SW.IsChecked = false;
                    return;
                case 1:
                    CROSS_SW.IsChecked = true;
                    CrossSelection.SelectedIndex = 0;
                    break;


                case 2:
                    CROSS_SW.IsChecked = true;
                    CrossSelection.SelectedIndex = 1;
                    break;

                case 3:
                    CROSS_SW.IsChecked = true;
                    CrossSelection.SelectedIndex = 2;
                    break;

                case 4:
                    CROSS_SW.IsChecked = true;
                    CrossSelection.SelectedIndex = 3;
                    break;
            }
        }

        private void Cross_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cmbox = sender as ComboBox;

            int i = cmbox.SelectedIndex;

            // Index 0 sends mode 1; an index of -1 would send 0.
            osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.CROSSHAIR_MODE, i + 1, CMD_Order.Set, CMD_Action.Normal), out var str);
        }
        #endregion

        /// <summary>
        /// Builds the note list from the monitor name using exact, case-sensitive matches. One name
        /// gets notes 2 and 3 instead of note 1, four names add note 3, one adds note 5, and every
        /// list ends with note 4. E.g. a name matching none of these gives [note 1, note 4].
        /// </summary>
        private void SortStringList()
        {
            string monitorName = Monitor_Name.Text;

            // Cleared so a second call, e.g. from SetLeng, replaces the notes rather than
            // appending to them.
            aimStrList.Clear();

            if (monitorName.Equals("FO42U"))
            {
                aimStrList.Add((string)this.Resources["strAimNote2"]);
                aimStrList.Add((string)this.Resources["strAimNote3"]);
            }
            else
            {
                aimStrList.Add((string)this.Resources["strAimNote1"]);
            }

            if (monitorName.Equals("FI27Q") || monitorName.Equals("FI27Q-P")||monitorName.Equals("FI27Q-X") || monitorName.Equals("M32Q"))
            {
                aimStrList.Add((string)this.Resources["strAimNote3"]);
            }

            if (monitorName.Equals("M32U"))
            {
                aimStrList.Add((string)this.Resources["strAimNote5"]);
            }

            aimStrList.Add((string)this.Resources["strAimNote4"]);

        }

        #region ============ Aim Note TextBox ============/

        private void NoteTimer_Tick(object sender, EventArgs e)
        {
            // No notes means no animation, so an empty list never reaches the indexing in
            // textUP1_Completed.
            if (aimStrList.Count == 0)
                return;

            // FindResource throws if the key is missing from this control's resources or above.
            var fadein = (Storyboard)FindResource("textUP1_Key");

            AimNoteText.BeginStoryboard(fadein);
        }

        /// <summary>
        /// Moves to the next note: finds the shown text in aimStrList and steps one on, wrapping to
        /// 0 past the end or when the text is not in the list, e.g. after SetLeng replaced the
        /// notes. With three notes, showing the third gives index 3, which wraps to 0. Then starts
        /// textUP2_Key.
        /// </summary>
        private void textUP1_Completed(object sender, EventArgs e)
        {
            int index = 0;
            if (!AimNoteText.Equals(""))
            {
                index = aimStrList.IndexOf(AimNoteText.Text);

                if (index == -1)
                {
                    index = 0;
                }
                else
                {
                    index++;
                }

                if (index == aimStrList.Count)
                {
                    index = 0;
                }
            }

            AimNoteText.Text = aimStrList[index];

            var fadein = (Storyboard)FindResource("textUP2_Key");

            AimNoteText.BeginStoryboard(fadein);

        }

        #endregion /*============ Aim Note TextBox ============*/


        #region ============ Language Setting ============

        /// <summary>
        /// Loads the string dictionary for the given culture code, falling back to the base file
        /// for any other code, merges it into this control's resources, and rebuilds the notes in
        /// the new language. Each call adds another merged dictionary, and lookups favour the last
        /// one added, so the newest language wins.
        /// </summary>
        public void SetLeng(string lang)
        {
            var dict = new ResourceDictionary();
            switch (lang)
            {
                case "zh-CN":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.zh-CN.xaml",
                        UriKind.RelativeOrAbsolute);
                    break;
                case "zh-TW":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.zh-TW.xaml",
                        UriKind.RelativeOrAbsolute);
                    break;
                case "ja-JP":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.ja-jp.xaml",
                        UriKind.RelativeOrAbsolute);
                    break;
                case "de-DE":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.de-DE.xaml",
                        UriKind.RelativeOrAbsolute);
                    break;
                case "ko-KR":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.ko-KR.xaml",
                        UriKind.RelativeOrAbsolute);
                    break;
                case "fr-FR":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.fr-FR.xaml",
                        UriKind.RelativeOrAbsolute);
                    break;
                case "es-ES":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.es-ES.xaml",
                        UriKind.RelativeOrAbsolute);
                    break;
                case "ru-RU":
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.ru-RU.xaml",
                        UriKind.RelativeOrAbsolute);
                    break;
                default:
                    dict.Source = new Uri("pack://application:,,,/ucMonitor;component/Cultures/StringResource.xaml",
                        UriKind.RelativeOrAbsolute);
                    break;
            }

            if (dict.Source != null)
            {
                Resources.MergedDictionaries.Add(dict);
                SortStringList();
            }

        }
        #endregion
        /// <summary>
        /// Applies one setting changed by a monitor hotkey, passed as HotKeyItem JSON whose Id
        /// names the item and whose Combo1Select holds the new value. Ids not listed here are
        /// ignored. Only the timer and picture-mode cases unhook handlers around their sets.
        /// </summary>
        public void UpdateUIAfterHotkeyPassed(string com)
        {
            var hk = JsonFunc.Deserialize<HotKeyItem>(com);

            switch (hk.Id)
            {
                case 0x02:
                    // Value is clamped to the range UpdateUI loaded for this slider.
                    Slider_Bla.Value = hk.Combo1Select;
                    break;
                case 0x0A:
                    if (hk.Combo1Select == 0)
                    {
                        AIM_SW.IsChecked = false;
                    }
                    else
                    {
                        AIM_SW.IsChecked = true;
                    }
                    break;
                case 0x22:
                    if (hk.Combo1Select == 0)
                    {
                        REFLASH_RATE_SW.IsChecked = false;
                    }
                    else
                    {
                        REFLASH_RATE_SW.IsChecked = true;
                    }

                    break;
                case 0x26:
                    // The timer time arrives as (minutes << 8) | seconds.
                    GAMING_TIMER_MIN.SelectionChanged -= SelectionChanged;
                    // Masking keeps each part to one byte, e.g. 0x050A gives minute index 5 and
                    // second index 10.
                    GAMING_TIMER_MIN.SelectedIndex = (hk.Combo1Select >> 8) & 0xFF;
                    GAMING_TIMER_MIN.SelectionChanged += SelectionChanged;
                    GAMING_TIMER_SEC.SelectionChanged -= SelectionChanged;
                    GAMING_TIMER_SEC.SelectedIndex = hk.Combo1Select & 0xFF;
                    GAMING_TIMER_SEC.SelectionChanged += SelectionChanged;
                    break;
                case 0x23:
                // The timer mode ID updates the mode radios.
                // InitState is 0 here, so Radio_Checked sends the mode back to the monitor.
                    {
                        if (hk.Combo1Select == 0)
                        {
                            COUNT_OFF.IsChecked = true;
                        }
                        else if (hk.Combo1Select == 1)
                        {
                            COUNT_UP.IsChecked = true;
                        }
                        else
                        {
                            COUNT_DOWN.IsChecked = true;
                        }

                    }
                    break;
                case 0x2C:
                    {
                        // Reuses the list UpdateUI loaded; the cast throws if ItemsSource holds
                        // another type.
                        var UiTable = (List<HotKeyItem>)PICTURE_MODE.ItemsSource;
                        PICTURE_MODE.SelectionChanged -= PicModeSelectionChanged;
                        PICTURE_MODE.SelectedIndex = UiTable.FindIndex(obj => (obj.Id == hk.Combo1Select));

                        // A non-empty Name carries a JSON list of items the mode switch changed;
                        // they are applied while the mode box is still unhooked.
                        if (hk.Name != string.Empty)
                        {
                            var str = JsonFunc.Deserialize<List<MonitorItem>>(hk.Name);
                            UpdateUIRelate(str);
                        }

                        PICTURE_MODE.SelectionChanged += PicModeSelectionChanged;
                    }
                    break;
                case 0xA0:
                    Slider_Bri.Value = hk.Combo1Select;
                    break;
                case 0xA1:
                    Slider_Con.Value = hk.Combo1Select;
                    break;
                case 0x37:
                    // 0 turns the crosshair off; any other value turns it on and lets InitCross
                    // select the shape.
                    if (hk.Combo1Select == 0)
                    {
                        CROSS_SW.IsChecked = false;
                    }
                    else
                    {
                        CROSS_SW.IsChecked = true;
                        InitCross(hk.Combo1Select);
                    }
                    break;
            }
        }

        /// <summary>
        /// Hosts the given element in AplinkPageContent. An exception, such as the element already
        /// having a parent, is logged and not rethrown.
        /// </summary>
        public void SetAPLinkPage(APLINK ap)
        {
            try
            {
                AplinkPageContent.Children.Add(ap);
            }
            catch (Exception e)
            {
                LOGGER.LogData(e.Message, nameof(SetAPLinkPage));
            }
        }

        public void ClearContact()
        {
            // Empties the host, so an element removed here can be added again through
            // SetAPLinkPage.
            AplinkPageContent.Children.Clear();
        }
    }
}
