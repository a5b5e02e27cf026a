/*
 * Models the monitors the program finds and implements the part of OSD_Interface that reads and
 * writes their settings, binds keyboard hotkeys to monitor actions and checks the vendor's server
 * for firmware. Each monitor is an All_Monitor struct in MonitorDev. Most methods copy the entry
 * at Monitor_act_Index, call DDC through a handle that HandleConvert builds from it, and store the
 * copy back. Setting values are cached in monitor_ddc in DDCBase order, and DDCIndex turns an item
 * id into that position. FillHOTKEYList builds a monitor's hotkey list, LoadHotKeyXML applies
 * saved keys to it by title, and RefreshHOTKEY registers keys with Wnd_Handle and saves them;
 * SetHotKeyFun carries out a hotkey's action. Nothing is registered until Wnd_Handle is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Serialization;
using HID_Struct;
using Monitor_Comm_Lib;
using Newtonsoft.Json.Linq;
using Norrano_DDC;
using NORRANO;

namespace OSDSidekick
{
    /// <summary>
    /// One monitor found by GetMonitorAllInfo. A value type: the code copies an entry, edits the
    /// copy and writes it back into MonitorDev.
    /// </summary>
    public struct All_Monitor
    {
        /// <summary>
        /// Model string read from the scaler by Set_soc_num; SetMonitorFunc, UpdateMonitorFW and
        /// the model tables compare it by exact string match.
        /// </summary>
        public string Soc_model;
        public string win_name;
        public string ModelMapID;
        public string Win_ID_Map_model;
        public string fw_version;
        public int via_or_realtek;          // hub type: 0 VIA, 1 Realtek, 2 Genesys, 3 MTK, 5 Windows list, -1 not ours
        public int realtek_handle;
        public int genesys_handle;
        public int not_sure_flag;
        public int HDIM_USB;                // 1 reached over a USB hub, 0 only through the Windows list
        public int AOR_GBT_flag;
        public int Scaler_number;
        public int KVM_Support_Flag;
        public int KVM_Enable_Flag;
        public int Quick_SW_Type;
        public int HOTKEY_Type;
        /// <summary>
        /// ANC_ON_OFF, ANC_NC_LEVEL and ANC_MIC_Position mirror items 133, 134 and 135;
        /// SetMonitorFunc updates them after a successful write.
        /// </summary>
        public int ANC_ON_OFF;
        public int ANC_MIC_Position;
        public int ANC_NC_LEVEL;
        public int Resolution_Index;
        public int Current_Freq;
        /// <summary>
        /// Set per entry by Change_Update_Flag.
        /// </summary>
        public int update_flag;
        /// <summary>
        /// KVM_BC, KVMB_Input and KVMC_Input mirror items 105, 107 and 108, and SetMonitorFunc
        /// keeps them current.
        /// </summary>
        public int KVM_BC;
        public int KVMB_Input;
        public int KVMC_Input;
        /// <summary>
        /// HandleConvert copies these three handles, together with realtek_handle, genesys_handle
        /// and via_or_realtek, into the DDC handle for every call.
        /// </summary>
        public IntPtr via_dev_handle;
        public IntPtr mtk_dev_handle;
        public IntPtr MS_Handle;
        public ANC ANC_Support_Flag;
        /// <summary>
        /// Library handle that Set_soc_num builds from the same fields HandleConvert uses.
        /// </summary>
        public Monitor_Handle m_handle;
        /// <summary>
        /// Parallel to DDCBase: entry i caches item DDCBase[i].id, so Fill6Axi and the index
        /// lookups need it to be at least DDCBase.Length long. Because it is a List, a copied
        /// All_Monitor and the entry in MonitorDev share it, so edits made through it need no
        /// write-back.
        /// </summary>
        public List<DDCCI> monitor_ddc;
        /// <summary>
        /// Built by FillHOTKEYList; each entry's id equals its position.
        /// </summary>
        public List<HotkeyRec> monitor_hotkey;
        /// <summary>
        /// Built by FillQuickSW; ids are function codes, not positions.
        /// </summary>
        public List<QuickSw> quick_sw;
        public List<OSD_Interface.PictureMode> PictureMode_ID;
        public Display_Model_Freq SELTEVIAMonitorFreq;
    }

    /// <summary>One setting of the monitor: its item id, its title and the value last read or written.</summary>
    public struct DDCCI
    {
        public int id;
        public string title;
        /// <summary>
        /// Holds the value as the list shows it; for items that SetMonitorFunc converts (48, and 7
        /// on some models) this is the value before conversion.
        /// </summary>
        public int current;
    }

    /// <summary>A key of the hotkey key list: list id, text and virtual-key code.</summary>
    public struct VK
    {
        public int id;
        public string alpha;
        public int vk;
    }

    /// <summary>A modifier of the hotkey modifier list: list id, text and RegisterHotKey modifier flags.</summary>
    public struct CTRL
    {
        public int id;
        public string alpha;
        public int ctrl;
    }

    /// <summary>A quick-switch function: its code on the monitor, its label (an index into the
    /// language table, or -1 to show alpha).</summary>
    public struct QuickSw
    {
        public int id;
        public int alpha_id;
        public string alpha;
    }

    /// <summary>
    /// A hotkey the monitor offers: the action (DDC_ID, DDC_value) and, when selected, the key
    /// bound to it (modifier/key codes and their list ids) and its RegisterHotKey id (reg).
    /// </summary>
    public struct HotkeyRec
    {
        public int id;
        public string title;
        /// <summary>
        /// 1 when a key is bound; only such entries are written to the hotkey XML file.
        /// </summary>
        public int selected;
        /// <summary>
        /// RegisterHotKey id, equal to 0x3000 plus the entry's position (see FillHOTKEYList). It is
        /// not taken from the saved file, so reloaded keys keep the id of the list just built.
        /// </summary>
        public int reg;
        /// <summary>
        /// Modifier flags and virtual-key code passed to RegisterHotKey; the two combo ids are the
        /// positions in ctrl_key and vk_key they came from.
        /// </summary>
        public int ctrl;
        public int vk_key;
        public int ctrl_combo_id;
        public int vk_key_combo_id;
        /// <summary>
        /// Item id to write. DDC_value is either the value itself or one of HOTKEY_STEP_UP,
        /// HOTKEY_STEP_DOWN or HOTKEY_TOGGLE.
        /// </summary>
        public int DDC_ID;
        public int DDC_value;
    }

    /// <summary>A firmware offered by the vendor's web server.</summary>
    public struct WebFW
    {
        public string Model;
        public string FW_Ver;
        public string Date;
        /// <summary>
        /// 0 when the server's entry has no size.
        /// </summary>
        public long size;
    }

    public struct Resulution_Freq
    {
        public int iMode;
        public int width;
        public int height;
        public int bit;
        public int freq;
    }

    public struct Display_Model_Freq
    {
        public string DisplayName;
        public string ddDeviceName;
        public List<Resulution_Freq> Res_Freq;
        public int Resolution_Index;
    }

    /// <summary>
    /// Values match the via_or_realtek codes of All_Monitor; HandleConvert passes that code as the
    /// handle's index.
    /// </summary>
    public enum HandleType
    {
        VIA = 0,
        RTK = 1,
        Genesys = 2,
        MTK = 3,
        MS = 5
    }

    public enum DDCCI_FUN
    {
        /// <summary>
        /// Item id of Current Picture, which DDCIndex places at position 55.
        /// </summary>
        PictureModeChange = 44
    }

    // user32 display structures; the QUALAFEN program uses the same ones (namespace OSDSidekick).
    [Flags]
    public enum DisplayDeviceStateFlags : int
    {
        AttachedToDesktop = 0x1,
        MultiDriver = 0x2,
        PrimaryDevice = 0x4,
        MirroringDriver = 0x8,
        VGACompatible = 0x10,
        Removable = 0x20,
        ModesPruned = 0x8000000,
        Remote = 0x4000000,
        Disconnect = 0x2000000
    }

    /// <summary>
    /// Callers must set cb to the marshalled size of the struct before calling EnumDisplayDevices;
    /// the string sizes are the fixed char arrays of the ANSI form.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DISPLAY_DEVICE
    {
        public int cb;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceString;
        public DisplayDeviceStateFlags StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceKey;
    }

    /// <summary>
    /// Sequential ANSI layout: field order and sizes must not change, because user32 reads the
    /// marshalled bytes and dmSize is computed from them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DEVMODE
    {
        /// <summary>
        /// EnumDisplaySettings and ChangeDisplaySettingsEx read dmSize first, so every new DEVMODE
        /// carries its own size.
        /// </summary>
        public DEVMODE()
        {
            // Clears every field before dmSize is set. default(DEVMODE) and array elements skip
            // this constructor and so carry dmSize 0.
            this = default;
            dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
        }

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }

    /// <summary>
    /// P/Invoke entry points. OSD_Interface wraps the hotkey pair so that a zero window handle
    /// never reaches user32.
    /// </summary>
    public static class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern int EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        [DllImport("user32.dll")]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }

    public partial class OSD_Interface
    {
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_INVALID_OPERATION = 4317;

        // DDC_value of a hotkey that steps or toggles the current value instead of writing it
        public const int HOTKEY_STEP_UP = 0x100;
        public const int HOTKEY_STEP_DOWN = 0x101;
        public const int HOTKEY_TOGGLE = 0x102;

        // The firmware list on the vendor's server (the firmware files sit beside it).
        private const string WebFW_List_Url = "http://driverupdate.vendor.example/base3/GCCDB/monitor/FWList.json";
        /// <summary>
        /// Per-user registry key under HKEY_CURRENT_USER where SaveCrosshairIndex stores
        /// Crosshair_Index.
        /// </summary>
        private const string Reg_Key = @"Software\Norrano\AppCenter\APinfo\OSDSidekick";

        /// <summary>
        /// A picture mode's name and the value written to item 44 to select it; FillHOTKEYList
        /// turns each one into a hotkey.
        /// </summary>
        public class PictureMode
        {
            public string Mode_Name;
            public int Mode_ID;
        }

        /// <summary>
        /// Every monitor found. Entries are structs, so a change made to a copy counts only after
        /// the copy is stored back at its index.
        /// </summary>
        public List<All_Monitor> MonitorDev = new List<All_Monitor>();
        /// <summary>
        /// The monitor that SetMonitorFunc, GetMonitorFunc, DrawCrosshair, RefreshHOTKEY and
        /// SetHotKeyFun act on. Each checks it is within MonitorDev first, and returns early
        /// (nothing, 0 or ERROR_INVALID_OPERATION) when it is not.
        /// </summary>
        public int Monitor_act_Index = 0;
        public int Crosshair_Index = 0;
        /// <summary>
        /// Window that receives registered hotkeys; while it is zero, the RegisterHotKey and
        /// UnregisterHotKey wrappers return false and register nothing.
        /// </summary>
        public IntPtr Wnd_Handle = IntPtr.Zero;
        public List<WebFW> WebFW_Info = new List<WebFW>();
        public List<VK> VK_ALL = new List<VK>();
        public List<CTRL> CTRL_ALL = new List<CTRL>();

        private List<IntPtr> via_dev = new List<IntPtr>();
        private List<IntPtr> mtk_dev = new List<IntPtr>();
        private List<HotkeyRec> hotkeylist = new List<HotkeyRec>();
        // Dashboard refresh timer; PictureModeChange pauses the dashboard while it runs.
        private DispatcherTimer timer1 = null;
        private int DashboardRunning = 0;
        private int mouse_dpi_title = 0;

        /// <summary>
        /// 48 keys with ids 0 to 47 equal to their position, so RefreshHOTKEY can index the array
        /// directly with the list id c2.
        /// </summary>
        private static readonly VK[] vk_key = BuildVK();
        /// <summary>
        /// Uses the RegisterHotKey modifier flags Alt 1, Ctrl 2 and Shift 4; each pair is their
        /// sum, e.g. Ctrl+Alt = 2 + 1 = 3, Ctrl+Shift 6, Alt+Shift 5. id equals position.
        /// </summary>
        private static readonly CTRL[] ctrl_key =
        {
            new CTRL { id = 0, alpha = "Ctrl", ctrl = 2 },
            new CTRL { id = 1, alpha = "Alt", ctrl = 1 },
            new CTRL { id = 2, alpha = "Shift", ctrl = 4 },
            new CTRL { id = 3, alpha = "Ctrl+Alt", ctrl = 3 },
            new CTRL { id = 4, alpha = "Ctrl+Shift", ctrl = 6 },
            new CTRL { id = 5, alpha = "Alt+Shift", ctrl = 5 }
        };

        /// <summary>
        /// The settings read from every monitor, in the fixed order monitor_ddc follows: the code
        /// reads entries by index (e.g. 0 Brightness, 34 Input, 55 Current Picture, 74 Rotate).
        /// </summary>
        private static readonly DDCCI[] DDCBase =
        {
            new DDCCI { id = 160, title = "Brightness" },            // 0
            new DDCCI { id = 161, title = "Contrast" },
            new DDCCI { id = 162, title = "Sharpness" },
            new DDCCI { id = 2, title = "Black Equalize" },
            new DDCCI { id = 3, title = "Color Temperature" },
            new DDCCI { id = 200, title = "FirmwareVer" },           // 5
            new DDCCI { id = 201, title = "OverClock" },
            new DDCCI { id = 202, title = "Light Enhance" },
            new DDCCI { id = 7, title = "Gamma" },
            new DDCCI { id = 8, title = "Color Vibrance" },
            new DDCCI { id = 9, title = "Overdrive" },               // 10
            new DDCCI { id = 10, title = "Aimstabilizer" },
            new DDCCI { id = 11, title = "Low Blue Light" },
            new DDCCI { id = 12, title = "Free Sync" },
            new DDCCI { id = 13, title = "SuperResolution" },
            new DDCCI { id = 14, title = "PIP/PBP MODE" },           // 15
            new DDCCI { id = 15, title = "PIP/PBP Source" },
            new DDCCI { id = 16, title = "Display Swap" },
            new DDCCI { id = 17, title = "Audio Swap" },
            new DDCCI { id = 20, title = "PIP Size" },
            new DDCCI { id = 21, title = "PIP Location" },           // 20
            new DDCCI { id = 19, title = "Audio Mute" },
            new DDCCI { id = 24, title = "Dashboard ON/OFF" },
            new DDCCI { id = 25, title = "Dashboard Location" },
            new DDCCI { id = 34, title = "Refresh" },
            new DDCCI { id = 35, title = "Game Timer  O/U/D" },      // 25
            new DDCCI { id = 38, title = "Game Timer Get" },
            new DDCCI { id = 39, title = "Game Timer P/C" },
            new DDCCI { id = 36, title = "Counter Get" },
            new DDCCI { id = 40, title = "Counter ON/OFF" },
            new DDCCI { id = 203, title = "Color Enhance" },         // 30
            new DDCCI { id = 204, title = "Dark Enhance" },
            new DDCCI { id = 43, title = "Seltevia Location " },
            new DDCCI { id = -1, title = "Reserved" },
            new DDCCI { id = 45, title = "Input" },
            new DDCCI { id = 46, title = "Audio" },                  // 35
            new DDCCI { id = 47, title = "OSD Transparency" },
            new DDCCI { id = 48, title = "Display Time" },
            new DDCCI { id = 49, title = "LED Indicator" },
            new DDCCI { id = 50, title = "Quick Up" },
            new DDCCI { id = 51, title = "Quick Down" },             // 40
            new DDCCI { id = 52, title = "Quick Right" },
            new DDCCI { id = 53, title = "Quick Left" },
            new DDCCI { id = -1, title = "Reserved" },
            new DDCCI { id = 55, title = "Crosshair Index" },
            new DDCCI { id = -1, title = "Reserved" },               // 45
            new DDCCI { id = 64, title = "Mouse DPI Title" },
            new DDCCI { id = 65, title = "CPU Temp Title" },
            new DDCCI { id = 66, title = "CPU Freq Title" },
            new DDCCI { id = 67, title = "CPU Fan Title" },
            new DDCCI { id = 68, title = "CPU Usage Title" },        // 50
            new DDCCI { id = 69, title = "GPU Temp Title" },
            new DDCCI { id = 70, title = "GPU Freq Title" },
            new DDCCI { id = 71, title = "GPU Fan Title" },
            new DDCCI { id = 72, title = "GPU Usage Title" },
            new DDCCI { id = 44, title = "Current Picture" },        // 55
            new DDCCI { id = -1, title = "Reserved" },
            new DDCCI { id = 110, title = "Local Dimming" },
            new DDCCI { id = -1, title = "Reserved" },
            new DDCCI { id = -1, title = "Reserved" },
            new DDCCI { id = -1, title = "Reserved" },               // 60
            new DDCCI { id = -1, title = "Reserved" },
            new DDCCI { id = 115, title = "R Saturation" },
            new DDCCI { id = 116, title = "R Hue" },
            new DDCCI { id = 117, title = "G Saturation" },
            new DDCCI { id = 118, title = "G Hue" },                 // 65
            new DDCCI { id = 119, title = "B Saturation" },
            new DDCCI { id = 120, title = "B Hue" },
            new DDCCI { id = 121, title = "C Saturation" },
            new DDCCI { id = 122, title = "C Hue" },
            new DDCCI { id = 123, title = "M Saturation" },          // 70
            new DDCCI { id = 124, title = "M Hue" },
            new DDCCI { id = 125, title = "Y Saturation" },
            new DDCCI { id = 126, title = "Y Hue" },
            new DDCCI { id = 132, title = "Rotate" }                 // 74
        };

        /// <summary>
        /// F1 to F12 get 0x70 to 0x7B, and digits and capital letters get their own character codes
        /// (0x30 to 0x39, 0x41 to 0x5A), matching how Windows numbers those virtual keys. For
        /// example, F5 is id 4 with vk 0x74, and 'A' is id 22 with vk 0x41.
        /// </summary>
        private static VK[] BuildVK()
        {
            List<VK> keys = new List<VK>();
            for (int i = 0; i < 12; i++)
            {
                keys.Add(new VK { id = keys.Count, alpha = "F" + (i + 1), vk = 0x70 + i });
            }
            for (char c = '0'; c <= '9'; c++)
            {
                keys.Add(new VK { id = keys.Count, alpha = c.ToString(), vk = c });
            }
            for (char c = 'A'; c <= 'Z'; c++)
            {
                keys.Add(new VK { id = keys.Count, alpha = c.ToString(), vk = c });
            }
            return keys.ToArray();
        }

        /// <summary>Position of an item in DDCBase (and so in monitor_ddc), -1 when it has none.</summary>
        public int DDCIndex(int itemId)
        {
            // Linear search where the first match wins: item 44 gives 55 and item 55 gives 44.
            // Several slots carry id -1, so DDCIndex(-1) gives 33, the first Reserved slot, not
            // -1.
            for (int i = 0; i < DDCBase.Length; i++)
            {
                if (DDCBase[i].id == itemId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Writes one item to the selected monitor and keeps its monitor_ddc entry (and the KVM and
        /// ANC fields) in step, so the next list shows what was written.
        /// </summary>
        public int SetMonitorFunc(int itemId, int value)
        {
            // With no valid monitor selected, nothing is written and the cache is left unchanged.
            if ((Monitor_act_Index < 0) || (Monitor_act_Index >= MonitorDev.Count))
            {
                return ERROR_INVALID_OPERATION;
            }
            All_Monitor mm = MonitorDev[Monitor_act_Index];
            DDC.Monitor_Handle m_handle = HandleConvert(mm);
            // value is what the list holds; write_value is what is sent to the monitor.
            int write_value = value;
            // The monitor keeps these in another form than the list shows (see FillDDCBase).
            if ((itemId == 48) && ((m_handle.index == 0) || (m_handle.index == 3)))
            {
                // On hub index 0 or 3, Display Time is sent in steps of five: list value 2 becomes
                // (2 + 1) * 5 = 15.
                write_value = (value + 1) * 5;
            }
            if ((itemId == 7) && ((mm.Soc_model == "G27F 2_1") || (mm.Soc_model == "M27Q P") || (mm.Soc_model == "G24F 2_1")))
            {
                // On the three listed scaler models the monitor's Gamma is one lower than the
                // list's: list value 3 is written as 2.
                write_value = value - 1;
            }
            // Returns the library's code as is; on any non-zero result the cache and the mirrored
            // fields keep their old values.
            int ret = DDC.SetVCPFeature(m_handle, itemId, write_value);
            if (ret != ERROR_SUCCESS)
            {
                return ret;
            }
            // The unconverted value is cached, so monitor_ddc holds what the list shows. Items
            // with no DDCBase slot (e.g. 105) skip this step and only reach the switch below.
            int i = DDCIndex(itemId);
            if ((i >= 0) && (mm.monitor_ddc != null) && (i < mm.monitor_ddc.Count))
            {
                DDCCI ddc = mm.monitor_ddc[i];
                ddc.current = value;
                mm.monitor_ddc[i] = ddc;
            }
            // These item ids have no DDCBase slot, so their last written value is kept in struct
            // fields instead.
            switch (itemId)
            {
                case 105: mm.KVM_BC = value; break;
                case 107: mm.KVMB_Input = value; break;
                case 108: mm.KVMC_Input = value; break;
                case 133: mm.ANC_ON_OFF = value; break;
                case 134: mm.ANC_NC_LEVEL = value; break;
                case 135: mm.ANC_MIC_Position = value; break;
            }
            // Needed because mm is a copy: without it the KVM and ANC fields set above would be
            // lost. The monitor_ddc change is already visible through the shared list.
            MonitorDev[Monitor_act_Index] = mm;
            return ERROR_SUCCESS;
        }

        /// <summary>Reads one item from the selected monitor.</summary>
        public int GetMonitorFunc(int itemId)
        {
            if ((Monitor_act_Index < 0) || (Monitor_act_Index >= MonitorDev.Count))
            {
                // 0 is also a real reading, so a caller cannot tell a missing monitor from a value
                // of 0.
                return 0;
            }
            DDC.Monitor_Handle m_handle = HandleConvert(MonitorDev[Monitor_act_Index]);
            // Orientation is read with its own DDC call rather than as a VCP feature.
            if (itemId == (int)GUID_Item_Def.UWP_DISPLAY_ORIENTATION)
            {
                return DDC.GetRotate(m_handle);
            }
            // A fresh read from the monitor; monitor_ddc is neither used nor updated.
            return DDC.GetVCPFeature(m_handle, itemId);
        }

        /// <summary>Keeps the current crosshair slot and saves it for the user.</summary>
        public void SaveCrosshairIndex(int index)
        {
            // The field is set first, so it holds the new slot even when the registry write below
            // fails; such failures are swallowed.
            Crosshair_Index = index;
            try
            {
                // CreateSubKey opens the key, or creates it when it is absent; the index is stored
                // as a DWORD named Crosshair_Index.
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Reg_Key);
                key.SetValue("Crosshair_Index", index, Microsoft.Win32.RegistryValueKind.DWord);
                key.Close();
            }
            catch
            {
            }
        }

        /// <summary>Uploads a drawn 72 x 72 crosshair (1 = set) in colour color into slot index.</summary>
        public void DrawCrosshair(byte[] barray, int color, int index)
        {
            if ((Monitor_act_Index < 0) || (Monitor_act_Index >= MonitorDev.Count))
            {
                return;
            }
            // Sent as given: this method does not check barray's length, index or color.
            DDC.SetCrosshairImage(HandleConvert(MonitorDev[Monitor_act_Index]), index, color, barray);
        }

        /// <summary>
        /// Adds, changes or deletes (action, a CMD_Action) the key bound to hotkey id of the
        /// selected monitor, registers it with the window and saves the bound keys in xml.
        /// c1 and c2 are the ids of the modifier and key lists.
        /// </summary>
        public void RefreshHOTKEY(string xml, int action, int id, string name, int c1, int c2)
        {
            if ((Monitor_act_Index < 0) || (Monitor_act_Index >= MonitorDev.Count))
            {
                return;
            }
            All_Monitor mm = MonitorDev[Monitor_act_Index];
            if (mm.monitor_hotkey == null)
            {
                return;
            }
            // Scans the whole list. FillHOTKEYList gives each entry a distinct id, so at most one
            // entry matches.
            for (int i = 0; i < mm.monitor_hotkey.Count; i++)
            {
                HotkeyRec hk = mm.monitor_hotkey[i];
                if (hk.id != id)
                {
                    continue;
                }
                // Delete releases the key only if one was registered, then marks the entry
                // unbound. Its old codes stay in the struct but are no longer saved.
                if (action == (int)CMD_Action.Delete)
                {
                    if (hk.selected == 1)
                    {
                        UnregisterHotKey(Wnd_Handle, hk.reg);
                    }
                    hk.selected = 0;
                }
                else if ((action == (int)CMD_Action.Add) || (action == (int)CMD_Action.Change))
                {
                    // An out-of-range list id stops the method before anything is registered,
                    // written back or saved.
                    if ((c1 < 0) || (c1 >= ctrl_key.Length) || (c2 < 0) || (c2 >= vk_key.Length))
                    {
                        return;
                    }
                    // The old combination is released first, so re-registering under the same reg
                    // id leaves only the new key active.
                    if (hk.selected == 1)
                    {
                        UnregisterHotKey(Wnd_Handle, hk.reg);
                    }
                    hk.selected = 1;
                    hk.ctrl_combo_id = c1;
                    hk.ctrl = ctrl_key[c1].ctrl;
                    hk.vk_key_combo_id = c2;
                    hk.vk_key = vk_key[c2].vk;
                    // The result is not checked: when Wnd_Handle is zero or registration fails,
                    // the entry is still marked selected and saved.
                    RegisterHotKey(Wnd_Handle, hk.reg, (uint)hk.ctrl, (uint)hk.vk_key);
                }
                // Stores the edited copy back into the list.
                mm.monitor_hotkey[i] = hk;
            }
            MonitorDev[Monitor_act_Index] = mm;

            // Only bound entries are saved; LoadHotKeyXML later matches them by title.
            List<HotkeyRec> saved = mm.monitor_hotkey.FindAll(h => h.selected == 1);
            try
            {
                // xml is a file name appended to the application folder from AppPath. The file is
                // replaced on each call, and write errors are swallowed.
                using (StreamWriter sw = new StreamWriter(AppPath() + xml))
                {
                    new XmlSerializer(typeof(List<HotkeyRec>)).Serialize(sw, saved);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs a hotkey's action on the selected monitor: writes ddcValue to item ddcId, or steps
        /// or toggles the current value (HOTKEY_*). Returns the value now set.
        /// </summary>
        public byte SetHotKeyFun(int ddcId, int ddcValue)
        {
            if ((Monitor_act_Index < 0) || (Monitor_act_Index >= MonitorDev.Count))
            {
                return 0;
            }
            All_Monitor mm = MonitorDev[Monitor_act_Index];
            int i = DDCIndex(ddcId);
            // Uses the cached value when the item has a DDCBase slot; otherwise (e.g. 133 for ANC)
            // it reads the monitor.
            int cur = ((i >= 0) && (mm.monitor_ddc != null)) ? mm.monitor_ddc[i].current : GetMonitorFunc(ddcId);
            int value = ddcValue;
            if (ddcValue == HOTKEY_STEP_UP)
            {
                // Steps are clamped to 0..100: cur 100 stepping up stays 100, and cur 0 stepping
                // down stays 0.
                value = Math.Min(cur + 1, 100);
            }
            else if (ddcValue == HOTKEY_STEP_DOWN)
            {
                value = Math.Max(cur - 1, 0);
            }
            else if (ddcValue == HOTKEY_TOGGLE)
            {
                // Any non-zero value toggles to 0 and 0 toggles to 1, so cur 3 gives 0.
                value = (cur == 0) ? 1 : 0;
            }
            // SetMonitorFunc's result is ignored, so the value returned is the one asked for even
            // if the write failed.
            SetMonitorFunc(ddcId, value);
            // Values 0..255 come back unchanged; the cast keeps only the low eight bits of
            // anything larger.
            return (byte)value;
        }

        /// <summary>Reads the firmware list from the vendor's web server into WebFW_Info (empty when it can't be had).</summary>
        public void Web_GetInfo()
        {
            // Cleared first, so after a failure (network or JSON) the list is empty or holds only
            // the entries added before the failure.
            WebFW_Info.Clear();
            try
            {
                string json;
                using (WebClient wc = new WebClient())
                {
                    // Blocking download of the whole list; the caller waits until it finishes or
                    // fails.
                    json = wc.DownloadString(WebFW_List_Url);
                }
                // The text must be a JSON array of objects. A missing Model, FW_Ver or Date
                // becomes null, and a missing size becomes 0.
                foreach (JToken fw in JArray.Parse(json))
                {
                    WebFW_Info.Add(new WebFW
                    {
                        Model = (string)fw["Model"],
                        FW_Ver = (string)fw["FW_Ver"],
                        Date = (string)fw["Date"],
                        size = (long?)fw["size"] ?? 0
                    });
                }
            }
            catch
            {
            }
        }

        /// <summary>Asks the web server for url: 1 when it is there, else 0; status tells the answer.</summary>
        public int Check_WEB_Exists(string url, out string status)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // HEAD asks only for the headers, so the file itself is not downloaded; the
                // request gives up after 10000 ms.
                request.Method = "HEAD";
                request.Timeout = 10000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    status = response.StatusCode.ToString();
                    return (response.StatusCode == HttpStatusCode.OK) ? 1 : 0;
                }
            }
            catch (Exception ex)
            {
                // HttpWebRequest throws on error statuses such as 404 and on timeouts, so those
                // cases end here with the exception text as status and a result of 0.
                status = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Sets update_flag of entry index; an index out of range is ignored.
        /// </summary>
        public void Change_Update_Flag(int index, int flag)
        {
            if ((index < 0) || (index >= MonitorDev.Count))
            {
                return;
            }
            // Copy, change, store back: because All_Monitor is a struct, the write-back is what
            // makes the flag stick.
            All_Monitor mm = MonitorDev[index];
            mm.update_flag = flag;
            MonitorDev[index] = mm;
        }

        /// <summary>Flashes the firmware file into the monitor; ERROR_SUCCESS when done.</summary>
        public int UpdateMonitorFW(All_Monitor A_MonitorDev, string model, string file)
        {
            // model must equal the entry's Soc_model exactly and the file must exist; otherwise
            // nothing is sent.
            if ((A_MonitorDev.Soc_model != model) || !File.Exists(file))
            {
                return ERROR_INVALID_OPERATION;
            }
            // The whole file is read into memory and passed to the library in one call; the
            // library's return code is the result.
            return DDC.FW_Update(HandleConvert(A_MonitorDev), File.ReadAllBytes(file));
        }

        /// <summary>Sets the picture mode of monitor index (an app link chose it).</summary>
        public void APP_Link_SetPicture(int index, int mode)
        {
            if ((index < 0) || (index >= MonitorDev.Count))
            {
                return;
            }
            All_Monitor mm = MonitorDev[index];
            // Writes item 44 directly rather than through SetMonitorFunc, so Monitor_act_Index
            // need not point at this monitor.
            if (DDC.SetVCPFeature(HandleConvert(mm), (int)DDCCI_FUN.PictureModeChange, mode) == ERROR_SUCCESS)
            {
                // DDCIndex(44) is 55, the Current Picture slot; the cache is updated only after a
                // successful write.
                int i = DDCIndex((int)DDCCI_FUN.PictureModeChange);
                DDCCI ddc = mm.monitor_ddc[i];
                ddc.current = mode;
                // monitor_ddc is a List shared with MonitorDev[index], so mm needs no write-back.
                mm.monitor_ddc[i] = ddc;
            }
        }

        // Hotkeys are registered with the host's window; without one (Wnd_Handle 0) there is nothing to do.
        public bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk)
        {
            if (hWnd == IntPtr.Zero)
            {
                return false;
            }
            return NativeMethods.RegisterHotKey(hWnd, id, fsModifiers, vk);
        }

        /// <summary>
        /// Same guard as RegisterHotKey: returns false, without calling user32, while there is no
        /// window.
        /// </summary>
        public bool UnregisterHotKey(IntPtr hWnd, int id)
        {
            if (hWnd == IntPtr.Zero)
            {
                return false;
            }
            return NativeMethods.UnregisterHotKey(hWnd, id);
        }

        private string AppPath()
        {
            string app_path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Keeps the trailing backslash, e.g. dir\app.dll gives dir\, so a file name can be
            // appended directly.
            return app_path.Substring(0, app_path.LastIndexOf('\\') + 1);
        }

        /// <summary>
        /// Builds the handle that each DDC call takes: index is the hub type from via_or_realtek,
        /// and the per-type handles are copied as stored.
        /// </summary>
        private DDC.Monitor_Handle HandleConvert(All_Monitor A_MonitorDev)
        {
            return new DDC.Monitor_Handle
            {
                index = A_MonitorDev.via_or_realtek,
                VIA = A_MonitorDev.via_dev_handle,
                MTK = A_MonitorDev.mtk_dev_handle,
                Realtek = A_MonitorDev.realtek_handle,
                Genesys = A_MonitorDev.genesys_handle,
                MS = A_MonitorDev.MS_Handle
            };
        }

        /// <summary>Re-reads the six-axis colour of the monitor's custom mode.</summary>
        private void Fill6Axi(ref All_Monitor A_MonitorDev)
        {
            DDC.Monitor_Handle m_handle = HandleConvert(A_MonitorDev);
            // Ids 115 to 126 sit at positions 62 to 73 (R Saturation to Y Hue); each is read from
            // the monitor and replaces the cached value. Only the shared monitor_ddc list changes.
            for (int i = 0; i < DDCBase.Length; i++)
            {
                if ((DDCBase[i].id >= 115) && (DDCBase[i].id <= 126))
                {
                    DDCCI ddc = A_MonitorDev.monitor_ddc[i];
                    ddc.current = DDC.GetVCPFeature(m_handle, DDCBase[i].id);
                    A_MonitorDev.monitor_ddc[i] = ddc;
                }
            }
        }

        /// <summary>Opens the hub device of the entry and reads the scaler's model from it.</summary>
        private All_Monitor Set_soc_num(All_Monitor A_MonitorDev, byte value)
        {
            // The Realtek hub's HID device is opened before the model is read; other hub types
            // have no open step here.
            if (A_MonitorDev.via_or_realtek == (int)HandleType.RTK)
            {
                RTK_HUB.RTK_Open_mutiHID(A_MonitorDev.realtek_handle);
            }
            // m_handle is the imported libraries' Monitor_Handle type, separate from the
            // DDC.Monitor_Handle that HandleConvert builds, though both are filled from the same
            // fields.
            A_MonitorDev.m_handle = new Monitor_Handle
            {
                index = A_MonitorDev.via_or_realtek,
                VIA = A_MonitorDev.via_dev_handle,
                MTK = A_MonitorDev.mtk_dev_handle,
                Realtek = A_MonitorDev.realtek_handle,
                Genesys = A_MonitorDev.genesys_handle,
                MS = A_MonitorDev.MS_Handle
            };
            A_MonitorDev.Soc_model = DDC.GetSocModel(HandleConvert(A_MonitorDev));
            // Returns the changed copy; the caller must store it back for the model and handle to
            // stick.
            return A_MonitorDev;
        }

        private static readonly string[] ProductIDs =
        {
            "GBT2708", "GBT2709", "GBT270C", "GBT270D", "GBT270E", "GBT270F", "GBT2711", "GBT2712", "GBT2713",
            "GBT2714", "GBT2715", "GBT2716", "GBT2717", "GBT2718", "GBT2719", "GBT271A", "GBT271B", "GBT2800",
            "GBT2400", "GBT2401", "GBT2402", "GBT2403", "GBT3201", "GBT3202", "GBT3203", "GBT3204", "GBT3205",
            "GBT3206", "GBT3207", "GBT3208", "GBT3209", "GBT3402", "GBT4200", "GBT4900", "GBT4300", "GBT4800",
            "GBT3407", "GBT3408", "GBT3214", "GBT3215", "GBT2723"
        };

        /// <summary>The Windows product ID of a model (the part before "_"), "" when unknown.</summary>
        private string ModelMapID(string Model)
        {
            // null is treated as empty text.
            string name = Model ?? "";
            // Only the part before the first '_' is compared, so a variant suffix such as "_1"
            // maps to the same ID as its base model.
            int index = name.IndexOf("_");
            if (index != -1)
            {
                name = name.Substring(0, index);
            }
            // ProductIDMapModel turns each listed ID back into a model name; the first ID whose
            // name matches is returned.
            foreach (string id in ProductIDs)
            {
                if (ProductIDMapModel(id) == name)
                {
                    return id;
                }
            }
            return "";
        }

        /// <summary>A hub device whose model none of the model tables knows is not one of ours: marked -1.</summary>
        private void ModelMapFlash(string Model, ref All_Monitor A_MonitorDev)
        {
            // Each table reports "unknown" in its own way: ModelMapScaler -1, ModelMapAorG 1,
            // QuickSWType 0, ModelMapID empty. The entry is marked -1 only when all four agree;
            // otherwise it is left as it is.
            if ((ModelMapScaler(Model) == -1) && (ModelMapAorG(Model) == 1) && (QuickSWType(Model) == 0) && (ModelMapID(Model) == ""))
            {
                A_MonitorDev.via_or_realtek = -1;
            }
        }

        /// <summary>1 for the models with a KVM switch.</summary>
        private int KVMSupport(string Model)
        {
            // Exact, case-sensitive match against 15 names; a suffixed variant counts only if it
            // is listed itself.
            switch (Model)
            {
                case "M27Q":
                case "M27Q X":
                case "M27Q X_1":
                case "M27Q P":
                case "M27U":
                case "M28U":
                case "M32Q":
                case "M32QC":
                case "M32U":
                case "M32U_1":
                case "M32UC":
                case "M34WQ":
                case "FI32U":
                case "FV43U":
                case "FO48U":
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>The functions the quick-switch keys offer for the model's Quick_SW_Type.</summary>
        private List<QuickSw> FillQuickSW(ref All_Monitor A_MonitorDev)
        {
            List<QuickSw> list = new List<QuickSw>();
            int type = A_MonitorDev.Quick_SW_Type;
            // Codes 0 to 7 are offered to every type; alpha_id indexes the language table.
            list.Add(new QuickSw { id = 0, alpha_id = 33, alpha = "Off" });
            list.Add(new QuickSw { id = 1, alpha_id = 4, alpha = "Black Equalizer" });
            list.Add(new QuickSw { id = 2, alpha_id = 5, alpha = "Low Blue Light" });
            list.Add(new QuickSw { id = 3, alpha_id = 6, alpha = "Volume" });
            list.Add(new QuickSw { id = 4, alpha_id = 7, alpha = "Input" });
            list.Add(new QuickSw { id = 5, alpha_id = 8, alpha = "Contrast" });
            list.Add(new QuickSw { id = 6, alpha_id = 9, alpha = "Brightness" });
            list.Add(new QuickSw { id = 7, alpha_id = 10, alpha = "Picture Mode" });
            // Aim Stabilizer (code 8) is added for types 0, 1, 2, 3 and 5, and KVM+ (code 9) for
            // types 1, 2, 3 and 7. Type 2 gives 10 entries and type 4 only 8. Type 7 has KVM+ at
            // position 8 with code 9, so positions and codes can differ.
            if ((type == 0) || (type == 1) || (type == 2) || (type == 3) || (type == 5))
            {
                list.Add(new QuickSw { id = 8, alpha_id = 3, alpha = "Aim Stabilizer" });
            }
            if ((type == 1) || (type == 2) || (type == 3) || (type == 7))
            {
                list.Add(new QuickSw { id = 9, alpha_id = 11, alpha = "KVM+" });
            }
            return list;
        }

        /// <summary>The list id of a quick-switch function code; a code the model does not offer shows as Off (0).</summary>
        private int quick_switch_func2alphID(ref All_Monitor A_MonitorDev, int func)
        {
            // Returns func itself when the model offers it, else 0: for type 4, code 9 gives 0
            // (Off). A null quick_sw also gives 0.
            if (A_MonitorDev.quick_sw != null)
            {
                foreach (QuickSw q in A_MonitorDev.quick_sw)
                {
                    if (q.id == func)
                    {
                        return q.id;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads item 133, the id SetMonitorFunc mirrors into ANC_ON_OFF; the two helpers below
        /// read 134 and 135 in the same way.
        /// </summary>
        private int ANC_Check_ON(All_Monitor A_MonitorDev)
        {
            return DDC.GetVCPFeature(HandleConvert(A_MonitorDev), 133);
        }

        private int ANC_Get_NC_Level(All_Monitor A_MonitorDev)
        {
            return DDC.GetVCPFeature(HandleConvert(A_MonitorDev), 134);
        }

        private int ANC_Get_MIC_POS(All_Monitor A_MonitorDev)
        {
            return DDC.GetVCPFeature(HandleConvert(A_MonitorDev), 135);
        }

        /// <summary>
        /// The hotkeys the monitor offers for its HOTKEY_Type (none bound yet): the picture modes
        /// it has, and for the USB-linked types the gaming functions too.
        /// </summary>
        private List<HotkeyRec> FillHOTKEYList(ref All_Monitor A_MonitorDev)
        {
            List<HotkeyRec> list = new List<HotkeyRec>();
            // Each entry pairs a title with an item id and a value; SetHotKeyFun resolves the step
            // and toggle markers when the action runs.
            List<KeyValuePair<string, int[]>> funcs = new List<KeyValuePair<string, int[]>>
            {
                new KeyValuePair<string, int[]>("Brightness +", new[] { 160, HOTKEY_STEP_UP }),
                new KeyValuePair<string, int[]>("Brightness -", new[] { 160, HOTKEY_STEP_DOWN }),
                new KeyValuePair<string, int[]>("Contrast +", new[] { 161, HOTKEY_STEP_UP }),
                new KeyValuePair<string, int[]>("Contrast -", new[] { 161, HOTKEY_STEP_DOWN }),
                new KeyValuePair<string, int[]>("Black Equalizer +", new[] { 2, HOTKEY_STEP_UP }),
                new KeyValuePair<string, int[]>("Black Equalizer -", new[] { 2, HOTKEY_STEP_DOWN })
            };
            // Type 4 gets only the six brightness, contrast and black equalizer steps before the
            // picture modes. Every other type adds 14 gaming entries, and type 0 also adds ANC,
            // giving 21 fixed entries.
            if (A_MonitorDev.HOTKEY_Type != 4)
            {
                funcs.Add(new KeyValuePair<string, int[]>("AIM Stabilizer (ON/OFF)", new[] { 10, HOTKEY_TOGGLE }));
                funcs.Add(new KeyValuePair<string, int[]>("Crosshair (ON/OFF)", new[] { 55, HOTKEY_TOGGLE }));
                funcs.Add(new KeyValuePair<string, int[]>("Refresh Rate (ON/OFF)", new[] { 34, HOTKEY_TOGGLE }));
                funcs.Add(new KeyValuePair<string, int[]>("Counter (OFF)", new[] { 40, 0 }));
                funcs.Add(new KeyValuePair<string, int[]>("Counter (-)", new[] { 36, HOTKEY_STEP_DOWN }));
                funcs.Add(new KeyValuePair<string, int[]>("Counter (Start/+)", new[] { 36, HOTKEY_STEP_UP }));
                funcs.Add(new KeyValuePair<string, int[]>("Timer (OFF)", new[] { 35, 0 }));
                funcs.Add(new KeyValuePair<string, int[]>("Timer (Pause/Continue)", new[] { 39, HOTKEY_TOGGLE }));
                funcs.Add(new KeyValuePair<string, int[]>("Timer (Start/Reset)", new[] { 35, 1 }));
                funcs.Add(new KeyValuePair<string, int[]>("Dashboard (ON/OFF)", new[] { 24, HOTKEY_TOGGLE }));
                for (int n = 1; n <= 4; n++)
                {
                    // CrossImage n writes n to item 55, choosing crosshair slot 1 to 4.
                    funcs.Add(new KeyValuePair<string, int[]>("CrossImage " + n, new[] { 55, n }));
                }
            }
            if (A_MonitorDev.HOTKEY_Type == 0)
            {
                funcs.Add(new KeyValuePair<string, int[]>("ANC (ON/OFF)", new[] { 133, HOTKEY_TOGGLE }));
            }
            foreach (PictureMode mode in FillPicture(ref A_MonitorDev))
            {
                string title = "Picture Mode (" + mode.Mode_Name + ")";
                // A picture mode becomes a hotkey only when its title appears in OSD.Eng; modes
                // without a matching text entry are left out.
                if (Array.IndexOf(OSD.Eng, title) != -1)
                {
                    funcs.Add(new KeyValuePair<string, int[]>(title, new[] { (int)DDCCI_FUN.PictureModeChange, mode.Mode_ID }));
                }
            }
            foreach (KeyValuePair<string, int[]> f in funcs)
            {
                // id is the position and reg is 0x3000 plus the position. With 21 fixed entries,
                // ids run 0 to 20 and reg runs 0x3000 to 0x3014 before any picture mode. No entry
                // is bound (selected 0).
                list.Add(new HotkeyRec { id = list.Count, title = f.Key, reg = 0x3000 + list.Count, DDC_ID = f.Value[0], DDC_value = f.Value[1] });
            }
            return list;
        }

        /// <summary>Applies the keys saved in the XML file (by title) to the list; a missing file leaves it as it is.</summary>
        private void LoadHotKeyXML(ref List<HotkeyRec> list, string path)
        {
            List<HotkeyRec> saved;
            try
            {
                // A missing or unreadable file leaves every entry unbound, as built.
                if (!File.Exists(path))
                {
                    return;
                }
                using (StreamReader sr = new StreamReader(path))
                {
                    saved = (List<HotkeyRec>)new XmlSerializer(typeof(List<HotkeyRec>)).Deserialize(sr);
                }
            }
            catch
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                HotkeyRec hk = list[i];
                // Matched by title, not id, because ids depend on which entries this model's list
                // contains. Find returns a default HotkeyRec with a null title when nothing
                // matches.
                HotkeyRec s = saved.Find(h => h.title == hk.title);
                if (s.title != null)
                {
                    // reg is kept from the new list and nothing is registered here; the copied
                    // codes only record which key is bound.
                    hk.selected = s.selected;
                    hk.ctrl = s.ctrl;
                    hk.vk_key = s.vk_key;
                    hk.ctrl_combo_id = s.ctrl_combo_id;
                    hk.vk_key_combo_id = s.vk_key_combo_id;
                    list[i] = hk;
                }
            }
        }
    }
}
