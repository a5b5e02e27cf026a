/*
 * Keeps, for one monitor model, a list that links an application's executable to one of the
 * model's picture modes, and shows it in a WPF list. The constructor loads the list from a UTF-8
 * JSON file named after the model and binds it to the list box. Add and delete handlers change the
 * collection and rewrite the whole file each time. When the owner reports a running application
 * through CheckAPLinkState, each matching entry raises APLinkEvent with the picture mode to apply.
 * The on/off switch is not stored here: its state is read and written through the callback given
 * to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using Microsoft.Win32;
using Monitor_Comm_Lib;
using ucMonitor.Helper;
using ucMonitor.Wnd;

namespace ucMonitor.UserControls
{
    /// <summary>
    /// APLINK.xaml 的互動邏輯
    /// </summary>
    public partial class APLINK : UserControl, Interface.IAPLINK
    {
        #region Private 欄位
        /// <summary>
        /// Folder for the record file, set once in the constructor; SaveAPLink builds the same file
        /// name from it, so loading and saving use one file.
        /// </summary>
        private readonly string CurrentPath = string.Empty;
        private MonitorModel APL_Model = new MonitorModel();
        /// <summary>
        /// Edit_Button_Click flips this between 0 and 1, and Del_Button_Click sets it back to 0
        /// when the last entry is removed.
        /// </summary>
        private int m_DefTemp = 0; // 0: not editable template  1: editable
        #endregion

        #region Event
        /// <summary>
        /// Owner's callback: called with CallType.Check on load to get the switch state, and with
        /// CallType.Set and the new value when the switch is toggled.
        /// </summary>
        readonly Func<CallType, bool, bool> APLinkAction;
        public event Interface.APLink_Notify_Event_delegate APLinkEvent;
        #endregion

        #region Property
        public ObservableCollection<APLinkData> APLINK_COLLECTION { get => _APLINK_COLLECTION; set => _APLINK_COLLECTION = value; }

        public string ModelName { get; set; }

        #endregion

        #region Public Cass
        private ObservableCollection<APLinkData> _APLINK_COLLECTION = new ObservableCollection<APLinkData>();
        #endregion

        #region Constructor
        public APLINK(string path, MonitorModel model, Func<CallType, bool, bool> action)
        {
            InitializeComponent();
            CurrentPath = path;
            APL_Model = model;
            APLinkAction = action;
            this.ModelName = model.ModelName;
            APLINK_PICTURE_MODE.ItemsSource = model.PictureModeList;
            APLINK_PICTURE_MODE.SelectedIndex = 0;

            // For folder D and model M this gives D\APLink_M.bin; the content is JSON text, not a
            // binary format.
            string FilePath = path + "\\APLink_" + model.ModelName + ".bin";
            if (File.Exists(FilePath))
            {
                byte[] getByte = File.ReadAllBytes(FilePath);
                // The loaded collection replaces the empty default before the ItemsSource binding
                // below, so the list box shows the loaded entries.
                _APLINK_COLLECTION = JsonFunc.Deserialize<ObservableCollection<APLinkData>>(Encoding.UTF8.GetString(getByte));
                LOGGER.LogData("The APLink record file " + FilePath + " is exists!!");
            }
            APLinkList.ItemsSource = APLINK_COLLECTION;       // bind with ListBox
            // Shows the edit button only when at least one entry was loaded.
            if (APLINK_COLLECTION.Count != 0) EditListBtn.Visibility = Visibility.Visible;  // only exist more than one should show
        }
        #endregion

        #region Public Function
        /// <summary>
        /// Both name and path must match exactly, with case-sensitive string equality; each
        /// matching entry raises its own notification.
        /// </summary>
        public void CheckAPLinkState(string AppName, string AppPath)
        {
            if (APLINK_COLLECTION.Count == 0) return;

            foreach (APLinkData aplData in APLINK_COLLECTION)
            {
                if (aplData.AppName == AppName && aplData.AppPath == AppPath)
                {
                    APLinkNotify Notify = new APLinkNotify
                    {
                        ModelName = APL_Model.ModelName,
                        PictureModeID = aplData.PictureModeID,
                        PictureModeName = aplData.PictureModeName
                    };
                    LOGGER.LogData("Received [" + AppName.ToString() + "] , Set Monitor [" + ModelName.ToString() + "] to [" + Notify.PictureModeName + "] mode.");
                    APLinkEvent?.Invoke(Notify);
                }
            }
        }
        #endregion

        #region Private

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.DefaultExt = ".exe";
            openFileDlg.Filter = "Execute files (.exe)|*.exe";
            bool? result = openFileDlg.ShowDialog();
            if (result == true)
            {
                MonitorExe.Text = openFileDlg.FileName;
                MonitorExe.ToolTip = openFileDlg.FileName;
            }
        }

        private void Add_Button_Click(object sender, RoutedEventArgs e)
        {
            // The selected picture mode's Id and Name are copied into the new entry.
            HotKeyItem pmb = APLINK_PICTURE_MODE.SelectedItem as HotKeyItem;
            if (MonitorExe.Text == string.Empty) return;

            //  APP Name must be .exe type!!
            string appName = Path.GetFileName(MonitorExe.Text);
            // The check ignores case, so "TOOL.EXE" is accepted like "tool.exe".
            if (!Path.GetExtension(appName).Equals(".exe", StringComparison.OrdinalIgnoreCase))
            {
                MyMsg MsgWnd = new MyMsg(2);
                MsgWnd.ShowDialog();
                return;
            }
            //  check repeatly
            if (_APLINK_COLLECTION.FirstOrDefault(obj => obj.AppName.Equals(appName)) != null)
            {
                // Reached when an entry with the same file name exists; the comparison uses the
                // name only and is case-sensitive, so the same exe name from another folder is
                // refused.
                MyMsg MsgWnd = new MyMsg(1);
                MsgWnd.ShowDialog();
                return;
            }

            APLinkData aplink = new APLinkData(pmb.Id, pmb.Name, appName, MonitorExe.Text);

            _APLINK_COLLECTION.Add(aplink);

            // Every add and delete rewrites the file at once, so the file always mirrors the list.
            SaveAPLink();

            if (EditListBtn.Visibility != Visibility.Visible) EditListBtn.Visibility = Visibility.Visible;

            MonitorExe.Text = string.Empty;

        }

        private void Del_Button_Click(object sender, RoutedEventArgs e)
        {
            // The delete button lives in the item template, so its DataContext is the entry of
            // that row.
            APLinkData aPLink = (APLinkData)(sender as Button).DataContext;
            _APLINK_COLLECTION.Remove(aPLink);
            SaveAPLink();

            // With no entries left, the list goes back to the read-only template and the edit
            // button to its edit look, then hides, so the next add starts outside edit mode.
            if (_APLINK_COLLECTION.Count == 0)
            {
                APLinkList.ItemTemplate = FindResource("APLinkListBoxTemp") as DataTemplate;
                var defaultStyle = (Style)Resources["IxtelioEditButtonStyle"];
                EditListBtn.Style = defaultStyle;
                EditListBtn.ToolTip = (string)Resources["strEdit"];
                EditListBtn.Visibility = Visibility.Collapsed;
                m_DefTemp = 0;
            }
        }

        /// <summary>
        /// Serializes the whole collection to JSON and overwrites the file in the format the
        /// constructor reads.
        /// </summary>
        private void SaveAPLink()
        {
            string FilePath = CurrentPath + "\\APLink_" + APL_Model.ModelName + ".bin";
            string jsonString = JsonFunc.Serialize(_APLINK_COLLECTION);
            byte[] setByte = Encoding.UTF8.GetBytes(jsonString);
            File.WriteAllBytes(FilePath, setByte);

        }

        private void Edit_Button_Click(object sender, RoutedEventArgs e)
        {
            var EditBtn = sender as Button;
            Style IconStyle;

            // Toggles edit mode: state 0 switches to the editable template and a save icon,
            // otherwise back to the plain template; no file is written here.
            if (m_DefTemp == 0)
            {
                APLinkList.ItemTemplate = FindResource("APLinkListBoxTempEnter") as DataTemplate;
                m_DefTemp = 1;  //  set editable
                IconStyle = (Style)Resources["IxtelioSaveButtonStyle"];
                EditBtn.Style = IconStyle;
                EditBtn.ToolTip = (string)Resources["strSave"];
            }
            else
            {
                APLinkList.ItemTemplate = FindResource("APLinkListBoxTemp") as DataTemplate;
                m_DefTemp = 0;  //  set save to file
                IconStyle = (Style)Resources["IxtelioEditButtonStyle"];
                EditBtn.Style = IconStyle;
                EditBtn.ToolTip = (string)Resources["strEdit"];

            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            bool Status = false;
            // The value passed with Check is always false; only the callback's return sets the
            // switch.
            APLinkState.IsChecked = APLinkAction?.Invoke(CallType.Check, Status);
        }

        private void APLinkState_Toggled(object sender, RoutedEventArgs e)
        {
            var Toggle = sender as ToggleButton;
            // Passes the switch's new checked value to the owner.
            APLinkAction?.Invoke(CallType.Set, Toggle.IsChecked.Value);
        }
        #endregion

    }
}
