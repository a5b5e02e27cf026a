/*
 * Hosts a WPF user control that lets a host application drive monitor settings through an OSD
 * object, implementing the host's capability, sync, message, culture and hotkey calls. The
 * constructor creates a per-user data folder, starts OSD setup on a background task, reads the
 * saved APLink flag from the registry and starts a WMI watcher for process starts. The background
 * setup asks how many monitors there are and raises UI_Event with one capability entry per
 * monitor. SyncUI then selects a monitor, picks the HDMI or USB page from its reported type and
 * attaches one APLINK per model name. Process starts go to each APLINK, and their notifications
 * update the shown page and are then sent back to the monitor as a picture-mode command.
 */
using GBT_Comm_Fun;
using Monitor_Comm_Lib;
using OSDSidekick;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using ucMonitor.Helper;
using ucMonitor.Interface;
using ucMonitor.UserControls;

namespace ucMonitor
{
    public partial class Sidekick : UserControl, IGBT_Usercontrol_Interface
    {
        /// <summary>
        /// Windows WM_HOTKEY message id, handled by the hotkey branch of Message_handler.
        /// </summary>
        private const int Win_Msg_HotKey = 0x0312;
        /// <summary>
        /// Message id that Message_handler treats as the IPC case, answered by sending command 24
        /// to the OSD.
        /// </summary>
        private const int Win_Msg_IPC = 0xF060;

        /// <summary>
        /// Taken only by InitOSDThread, so overlapping runs of the OSD setup execute one after
        /// another.
        /// </summary>
        readonly private object ThreadLock = new();
        /// <summary>
        /// Assigned on the background task started by the constructor, so host calls that arrive
        /// first can find it still null.
        /// </summary>
        private OSD osd;
        /// <summary>
        /// Device_ID of the last monitor page chosen in SyncUI; hotkeys are forwarded only while it
        /// is 0.
        /// </summary>
        private int MonitorID = 0;
        /// <summary>
        /// Kept so InitOSDThread can forward a handle that Register_Hotkey received before the OSD
        /// existed.
        /// </summary>
        private IntPtr HotkeyHandle = IntPtr.Zero;
        private readonly string szFolderPath = "";
        private string DefaultLanguage = "en-US";
        private IUC_COMM? uc = null;

        ///////////////////////////////////////////////
        readonly private ManagementEventWatcher startWatcher;
        /// <summary>
        /// Holds one APLINK per model name, added in SyncUI and cleared when InitOSDThread queries
        /// the monitors.
        /// </summary>
        private List<APLINK> APLinkList = new();
        /// <summary>
        /// Model of the monitor whose page is shown; Ap_APLinkEvent ignores notifications for any
        /// other model.
        /// </summary>
        private string ModelName = string.Empty;
        /// <summary>
        /// Cached copy of the APLinkState registry flag, read and written through APLinkAction;
        /// while false, process starts are ignored.
        /// </summary>
        private bool APLinkState = false;

        /// <summary>
        /// Pages are built once on first use and reused on later monitor switches.
        /// </summary>
        private ucMonitor.UserControls.ucUSB? _usb = null;
        private ucMonitor.UserControls.ucHDMI? _hdmi = null;

        public Sidekick()
        {
            this.InitializeComponent();
            LOGGER.CheckDbgLevel();
            LOGGER.LogData($"Start Call Sidekick!!");

            // Called before CheckRegistryRecord below reads APLinkState.
            ucMonitor.Helper.SubFunc.SetProjectName("Software\\examplevendor\\gcc\\sidekick");

            szFolderPath = "%LOCALAPPDATA%\\GCC\\ucMonitor";
            // Expands to the current user's local application data path; the folder is created if
            // missing and passed to every page and APLINK.
            szFolderPath = Environment.ExpandEnvironmentVariables(szFolderPath);
            if (!System.IO.Directory.Exists(szFolderPath))
            {
                System.IO.Directory.CreateDirectory(szFolderPath);
            }

            // Fire-and-forget: the constructor returns before osd and lstEventArgs are set.
            _ = System.Threading.Tasks.Task.Run(() => InitOSDThread(this));

            this.APLinkState = ucMonitor.Helper.SubFunc.CheckRegistryRecord("APLinkState");
            // Win32_ProcessStartTrace raises one WMI event per new process, delivered on a WMI
            // thread rather than the UI thread.
            this.startWatcher = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_ProcessStartTrace"));
            this.startWatcher.EventArrived += new EventArrivedEventHandler(this.StartWatcher_EventArrived);
            this.startWatcher.Start();
        }

        /// <summary>
        /// Filled by InitOSDThread with one entry per detected monitor.
        /// </summary>
        public List<Device_Capability_Desp> lstEventArgs { get; set; }

        public event GBT_Capability_Event_delegate device_Plug_Event;

        public event GBT_Capability_Event_delegate UI_Event;

        /// <summary>
        /// Claims no USB device: always returns false with devInfo set to null.
        /// </summary>
        public bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath)
        {
            devInfo = null;
            return false;
        }

        public void SyncDevice(List<Device_Sync_Info> lsDevInfo)
        {
        }

        public void SyncRGB(uint uiColor)
        {
        }

        public void Message_handler(Int32 message, IntPtr wParam, IntPtr lParam)
        {
            LOGGER.LogData($"Call Message_handler!!");

            if (message == Win_Msg_HotKey)
            {
                // Hotkeys are handled only once the OSD exists and supports the monitor, and only
                // while monitor 0 is selected.
                if (osd == null || !osd.IsSupport() || MonitorID != 0)
                {
                    return;
                }
                // Wraps the raw message and both parameters, tagged "HOTKEY", so they can be
                // turned into the hotkey status command.
                LIST_ITEMS Param = new(message, (int)wParam, (int)lParam, "HOTKEY");
                if (osd.Get_SetCapability_wpf(SubFunc.GetHotKeyCmdString((int)GUID_Item_Def.OSD_INFO_HOTKEY_STATUS, Param), out string res))
                {
                    // The OSD reply is handed to the shown page on the UI thread; an empty reply
                    // leaves the page untouched.
                    _ = this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        IUC_COMM? child = MyContant.Child as IUC_COMM;
                        if (res != string.Empty)
                        {
                            child?.UpdateUIAfterHotkeyPassed(res);
                        }
                    }));
                }
            }
            else if (message == Win_Msg_IPC)
            {
                if (osd == null || !osd.IsSupport())
                {
                    return;
                }
                _ = osd.Get_SetCapability_wpf(SubFunc.GetCmdString(24, 0), out _);
            }
        }

        public void SyncUI(UI_Ini_Device_Args_Class DevInfo)
        {
            LOGGER.LogData($"Call SyncUI!!");

            if (DevInfo.FunctionPage == Capability_Keys.Keys_Monitor_Page)
            {
                // Stored before the dispatch so the hotkey check in Message_handler sees the new
                // monitor.
                MonitorID = DevInfo.Device_ID;

                // Invoke blocks the caller until the page switch has finished on the UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (!osd.IsSupport())
                    {
                        return;
                    }

                    if (uc != null)
                    {
                        // The previous page is cleared before another page, or the same one, is
                        // attached.
                        uc.ClearContact();
                    }

                    // Selects the monitor first, then asks for its type as JSON; an empty reply
                    // stops the switch and keeps the current page.
                    _ = osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.MONITOR_SELECT, DevInfo.Device_ID), out _);
                    _ = osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.MONITOR_TYPE, DevInfo.Device_ID, CMD_Order.CMD_Get), out string classifyJson);
                    if (classifyJson == string.Empty)
                    {
                        LOGGER.LogData($"Command 0xC4 return null string");
                        return;
                    }

                    var mm = JsonFunc.Deserialize<MonitorModel>(classifyJson);

                    // Base monitors get the HDMI page and every other type the USB page; each page
                    // is built once and refreshed when reused on later switches.
                    switch (mm.Type)
                    {
                        case MonitorType.Base:
                            {
                                if (_hdmi == null)
                                {
                                    _hdmi = new(szFolderPath, osd);
                                }
                                else
                                {
                                    _hdmi.UpdateUI(-1);
                                }
                                uc = _hdmi;
                                break;
                            }
                        default:
                            {
                                if (_usb == null)
                                {
                                    _usb = new(szFolderPath, osd);
                                }
                                else
                                {
                                    _usb.UpdateUI(-1);
                                }
                                uc = _usb;
                                break;
                            }
                    }

                    // Monitors with the same model name share one APLINK, so app-link rules are
                    // kept per model.
                    if (!APLinkList.Any(obj => obj.ModelName == mm.ModelName))
                    {
                        APLINK ap = new(this.szFolderPath, mm, this.APLinkAction);
                        ap.APLinkEvent += this.Ap_APLinkEvent;
                        APLinkList.Add(ap);
                    }

                    // The lookup always succeeds here because a missing APLINK was added just
                    // above.
                    uc.SetAPLinkPage(APLinkList.FirstOrDefault(obj => obj.ModelName == mm.ModelName));
                    uc.SetLeng(DefaultLanguage);
                    ModelName = mm.ModelName;
                    // Setting the content last shows the page only after its APLink page and
                    // language are set.
                    MyContant.Child = (UIElement)uc;
                }));
            }
            else if (DevInfo.FunctionPage == Capability_Keys.Keys_Update_Cap_List && osd.IsSupport())
            {
                // Hands UI_Event to the OSD so update results can be reported to the host.
                osd.SetNewEventForUpdate(this.UI_Event);

                if (DevInfo.Ext_Desp["Cap_Update"] == "Query")
                {
                    _ = osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.UPDATE_INFORMATION, DevInfo.Device_ID), out _);
                }
                else if (DevInfo.Ext_Desp["Cap_Update"] == "Ext")
                {
                    // A firmware update for this monitor, carrying the text from Update_List as
                    // its data.
                    MonitorCmd emc = new()
                    {
                        Cmd = CMD_Order.CMD_Set,
                        Action = CMD_Action.Execute,
                        ItemID = (int)GUID_Item_Def.UPDATE_FIRMWARE,
                        ItemValue = DevInfo.Device_ID,
                        ItemDataOrTemp = DevInfo.Ext_Desp["Update_List"]
                    };

                    _ = osd.Get_SetCapability_wpf(emc.ToString(), out _);
                }
            }
            LOGGER.LogData($"Exit SyncUI!!");
        }

        public void UICulture(string CurrentUICulture)
        {
            LOGGER.LogData($"Call UICulture!!");

            // An unchanged culture is not sent to the monitor again.
            if (DefaultLanguage.Equals(CurrentUICulture))
            {
                return;
            }

            // Stored even when the OSD is missing or unsupported, so pages attached later by
            // SyncUI receive it through SetLeng.
            DefaultLanguage = CurrentUICulture;
            if (osd != null && osd.IsSupport())
            {
                MonitorCmd mc = new()
                {
                    Cmd = CMD_Order.CMD_Set,
                    Action = CMD_Action.Execute,
                    ItemID = (int)GUID_Item_Def.SYSTEM_LANGUAGE,
                    ItemValue = 0,
                    ItemDataOrTemp = CurrentUICulture
                };
                _ = osd.Get_SetCapability_wpf(mc.ToString(), out _);
                if (MyContant.Child is IUC_COMM mContact)
                {
                    mContact.SetLeng(CurrentUICulture);
                }
            }
        }

        public void Register_Hotkey(IntPtr ipteHandle)
        {
            LOGGER.LogData($"Call Register_Hotkey!!");
            HotkeyHandle = ipteHandle;
            // A handle that comes after InitOSDThread has created the OSD is forwarded here.
            if (osd != null && osd.IsSupport())
            {
                _ = osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.UWP_OSD_HANDLE, (int)ipteHandle), out _);
            }
        }
        public Page? Get_Setting_Page()
        {
            return null;
        }


        private void InitOSDThread(object obj)
        {
            lock (ThreadLock)
            {
                LOGGER.LogData($"Call InitOSDThread!!");

                Sidekick s = obj as Sidekick;

                // A new OSD and an empty capability list replace any earlier ones on each run.
                s.osd = new OSD();
                s.lstEventArgs = new List<Device_Capability_Desp>();
                if (osd.IsSupport())
                {
                    try
                    {
                        // The reply is JSON whose ItemValue is the monitor count; ItemValue 2
                        // yields two entries with Device_ID 0 and 1.
                        _ = s.osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.SYSTEM_MONITOR_SELECT, 0, CMD_Order.CMD_Get), out string cc);
                        this.APLinkList.Clear();
                        var mm = JsonFunc.Deserialize<MonitorItem>(cc);

                        for (int i = 0; i < mm.ItemValue; i++)
                        {
                            Device_Capability_Desp cap = new()
                            {
                                Support_Flag = (int)Capability_Keys.Keys_Update_Cap_List + (int)Capability_Keys.Keys_Monitor_Page,
                                Device_ID = i,
                                Device_Category_ID = (int)Category_ID_Enum.CATEGORY_MONITOR
                            };
                            s.lstEventArgs.Add(cap);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }

                // A handle stored by Register_Hotkey before the OSD existed reaches the monitor
                // here; a later one is forwarded by Register_Hotkey itself.
                if (s.HotkeyHandle != IntPtr.Zero)
                {
                    if (s.osd.IsSupport())
                    {
                        _ = s.osd.Get_SetCapability_wpf(SubFunc.GetCmdString((int)GUID_Item_Def.UWP_OSD_HANDLE, (int)s.HotkeyHandle), out _);
                    }
                }

                // UI_Event is raised from this background thread, and only when at least one
                // monitor was found.
                if (lstEventArgs.Count != 0)
                {
                    s.UI_Event?.Invoke(s.lstEventArgs);
                }

                LOGGER.LogData($"The Monitor count is {s.lstEventArgs.Count}");
            }
        }

        /// <summary>
        /// Get returns the cached flag; Set also stores it and writes 1 or 0 to the APLinkState
        /// registry record.
        /// </summary>
        private bool APLinkAction(CallType call, bool state)
        {
            if (call == CallType.Set)
            {
                APLinkState = state;
                if (state)
                {
                    SubFunc.SetRegistryRecord("APLinkState", 1);
                }
                else
                {
                    SubFunc.SetRegistryRecord("APLinkState", 0);
                }
            }

            return APLinkState;
        }

        private void Ap_APLinkEvent(APLinkNotify apLinkNotify)
        {
            // Built with ItemValue 0; the UI step raises it to 1 when the notification matches the
            // shown model.
            MonitorCmd mc = new()
            {
                ItemID = (int)GUID_Item_Def.PICTURE_MODE_APP_LINK,
                Action = CMD_Action.Set,
                Cmd = CMD_Order.CMD_Set,
                ItemValue = 0,
                ItemDataOrTemp = JsonFunc.Serialize(apLinkNotify)
            };
            // The continuation runs after the UI step finishes, so the command is sent with its
            // final ItemValue; for another model it is still sent, with ItemValue 0.
            _ = Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!apLinkNotify.ModelName.Equals(ModelName))
                {
                    return;
                }
                // The notified picture mode is passed to the shown page in the same form as a
                // hotkey reply, so the page shows it as the selected mode.
                HotKeyItem? hotKey = new()
                {
                    Id = (int)GUID_Item_Def.PICTURE_MODE_LIST,
                    Combo1Select = apLinkNotify.PictureModeID
                };
                IUC_COMM iuc = (IUC_COMM)this.MyContant.Child;

                iuc.UpdateUIAfterHotkeyPassed(JsonFunc.Serialize(hotKey));
                // hotKey was just created, so ItemValue becomes 1 whenever the model matches.
                if (hotKey != null)
                {
                    mc.ItemValue = 1;
                }
            })).Task.ContinueWith(t =>
            {
                LOGGER.LogData("Send Command to Osdsidekick.dll\n");
                _ = osd.Get_SetCapability_wpf(mc.ToString(), out _);
            });
        }

        private void StartWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // Runs on the WMI thread; nothing is checked until SyncUI has created an APLINK and
            // the feature is switched on.
            if (APLinkList.Count == 0)
            {
                return;
            }

            if (!APLinkState)
            {
                return;
            }
            string ProcessName = e.NewEvent.Properties["ProcessName"].Value.ToString();
            Console.WriteLine("Process started: {0}", e.NewEvent.Properties["ProcessName"].Value);
            string fullFilename = string.Empty;
            try
            {
                // The process may already have exited or be inaccessible; any failure is
                // swallowed, which leaves the path empty and ends the handler.
                Process myProcess = Process.GetProcessById(Convert.ToInt32(e.NewEvent.Properties["ProcessID"].Value));
                if (!string.IsNullOrEmpty(myProcess.MainModule.FileName))
                {
                    fullFilename = myProcess.MainModule.FileName;
                }
            }
            catch { }

            if (fullFilename == string.Empty)
            {
                return;
            }
            // Each APLINK receives both the short process name and the full path of the started
            // program.
            foreach (var item in APLinkList)
            {
                item.CheckAPLinkState(ProcessName, fullFilename);
            }
        }
    }
}
