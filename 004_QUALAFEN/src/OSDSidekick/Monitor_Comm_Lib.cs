using Newtonsoft.Json;
using System;
using System.Collections.Generic;

// The command protocol between the monitor pages (001_ucMonitor) and OSDSidekick.OSD: a page sends
// a MonitorCmd as JSON through Get_SetCapability_wpf and gets MonitorItem / MonitorModel JSON back.
namespace Monitor_Comm_Lib
{
    public enum CMD_Order
    {
        Get = 0,
        Set = 1,
        GET = Get,
        SET = Set,
        CMD_Get = Get,
        CMD_Set = Set
    }

    /// <summary>
    /// How a Set command applies. RefreshHOTKEY reads the hotkey list action as this value.
    /// The page sends Change when it uploads a drawn crosshair, which the OSD knows as UpdateRCC.
    /// </summary>
    public enum CMD_Action
    {
        Normal = 0,
        Set = 1,
        Execute = 2,
        Add = 3,
        Change = 4,
        Delete = 5,
        Edit = Change,
        DelRead = Delete,
        UpdateRCC = Change
    }

    public class MonitorCmd
    {
        public CMD_Order Cmd { get; set; }
        public CMD_Action Action { get; set; }
        public int ItemID { get; set; }
        public int ItemValue { get; set; }
        public string ItemDataOrTemp { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>Parses a command built by ToString; false when the text is no such JSON.</summary>
        public static bool TryPhase(string str, out MonitorCmd cmd)
        {
            cmd = null;
            try
            {
                cmd = JsonConvert.DeserializeObject<MonitorCmd>(str);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class MonitorItem
    {
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public int ItemValue { get; set; }
        public int ItemEnabled { get; set; }
        /// <summary>JSON option list of the item; null when it has none.</summary>
        public string ItemDateOrTemplate { get; set; }
    }

    public class GBT_Item_Name
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>The other version's name for GBT_Item_Name; reads the same JSON.</summary>
    public class IXTELIO_Item_Name
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class HotKeyItem
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public int Combo1Select { get; set; }
        public int Combo2Select { get; set; }
    }

    public static class JsonFunc
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    public class APLinkNotify
    {
        public string ModelName { get; set; }
        public int PictureModeID { get; set; }
        public string PictureModeName { get; set; }
    }

    public class APLinkData
    {
        public APLinkData(int pictureModeID, string pictureModeName, string appName, string appPath)
        {
            PictureModeID = pictureModeID;
            PictureModeName = pictureModeName;
            AppName = appName;
            AppPath = appPath;
        }

        public int PictureModeID { get; set; }
        public string PictureModeName { get; set; }
        public string AppName { get; set; }
        public string AppPath { get; set; }
    }

    /// <summary>Monitor kind: the OSD reports office for a monitor reached by cable only, and
    /// the plug-in shows its HDMI page for Base.</summary>
    public enum MonitorType
    {
        gaming = 0,
        office = 1,
        spec = 2,
        Base = office
    }

    public class MonitorModel
    {
        public string ModelName { get; set; }
        public MonitorType Type { get; set; }
        public List<HotKeyItem> PictureModeList { get; set; } = new List<HotKeyItem>();
    }

    /// <summary>A drawn crosshair: colour index and 72 x 72 cells (1 = set).</summary>
    public class CrossFile
    {
        public int color { get; set; }
        public byte[] bArray { get; set; }
    }

    /// <summary>Item ids of the command protocol (the pages' XAML tags give the same numbers).</summary>
    public enum GUID_Item_Def
    {
        ALL_CATEGORY_CAPABILITY = 0,
        SYSTEM_MONITOR_SELECT = 1,
        MONITOR_SELECT = 1,
        PICTURE_MODE = 0x0E,
        AUDIO_INPUT = 0x11,
        AUDIO_MUTE = 0x13,
        PICTURE_MODE_LIST = 0x2C,
        PERSON_ID = 0x2D,
        CROSSHAIR_MODE = 0x37,
        CROSS_ARRAY_1 = 0x37,
        UWP_DISPLAY_ORIENTATION = 0x84,
        LOCAL_SHORTKEY_1 = 0x91,
        LOCAL_SHORTKEY_2 = 0x92,
        UWP_OSD_CHECK = 0xB1,
        UWP_OSD_HANDLE = 0xB2,
        OSD_INFO_HOTKEY_STATUS = 0xB3,
        UPDATE_INFORMATION = 0xC0,
        UPDATE_FIRMWARE = 0xC1,
        SYSTEM_LANGUAGE = 0xC2,
        MONITOR_TYPE = 0xC4,
        PICTURE_MODE_APP_LINK = 0xC5
    }

    /// <summary>Items of the old command entry (OSD.Get_SetCapability).</summary>
    public enum OSD_SupportedItems
    {
        OSD_All = 0,
        OSD_Color = 0x2C,
        OSD_GBT_Text_Input = 0x2D
    }

    public enum Device_ID
    {
        OSD = 1
    }

    /// <summary>The id a hotkey forwarded by the host carries: the WM_HOTKEY message.</summary>
    public enum Host_OSD_HOTKEY_ID_Def
    {
        HOTKEY_1_ID = 0x0312
    }

    public enum SourceMode
    {
        HDMI = 0,
        HDMI2 = 1,
        DP = 2,
        TYPE_C = 3,
        DP2 = 4,
        MINIDP = 5
    }

    public enum SOURCE_TYPE
    {
        HDMI1 = 0,
        HDMI2 = 1,
        DP1 = 2,
        USB_C = 3,
        DP2 = 4,
        MINI_DP = 5
    }

    public enum AUTO_SELECT_TYPE
    {
        HDMI_DP = 0,
        USB_CODEC = 1,
        AUTO_DETECT = 2
    }
}
