// Stand-in for the host program's plug-in contract (GBT_Comm_Fun), which is not part of this code
// base. Contract types only, with the members the plug-in (001_ucMonitor) and OSDSidekick use.
using System;
using System.Collections.Generic;

namespace GBT_Comm_Fun
{
    public delegate void GBT_Capability_Event_delegate(List<Device_Capability_Desp> lstDesp);

    /// <summary>What a capability library (OSDSidekick.OSD) offers the host.</summary>
    public interface IGBT_UWP_Capability_interface
    {
        int Support_Flag { get; }
        event GBT_Capability_Event_delegate Capability_Event;
        event GBT_Capability_Event_delegate UI_Event;
        bool IsSupport();
        bool Get_SetCapability(string Command, out Device_Capability_Desp retDesc);
    }

    /// <summary>What a plug-in page (ucMonitor.Sidekick) offers the host.</summary>
    public interface IGBT_Usercontrol_Interface
    {
        List<Device_Capability_Desp> lstEventArgs { get; set; }
        event GBT_Capability_Event_delegate device_Plug_Event;
        event GBT_Capability_Event_delegate UI_Event;
        bool CheckUSBDeviceOwner(out Device_Capability_Desp devInfo, string devpath);
        void SyncDevice(List<Device_Sync_Info> lsDevInfo);
        void SyncRGB(uint uiColor);
        void Message_handler(Int32 message, IntPtr wParam, IntPtr lParam);
        void SyncUI(UI_Ini_Device_Args_Class DevInfo);
        void UICulture(string CurrentUICulture);
        void Register_Hotkey(IntPtr ipteHandle);
        System.Windows.Controls.Page Get_Setting_Page();
    }

    public class Device_Capability_Desp
    {
        public int Support_Flag { get; set; }
        public int Device_Category_ID { get; set; }
        public int Device_ID { get; set; }
        public string Device_Desp_Name { get; set; }
        public Dictionary<string, string> Ext_Desp { get; set; }
    }

    public class Device_Sync_Info
    {
    }

    public class UI_Ini_Device_Args_Class
    {
        public Capability_Keys FunctionPage { get; set; }
        public int Device_ID { get; set; }
        public Dictionary<string, string> Ext_Desp { get; set; }
    }

    /// <summary>Pages a plug-in offers; bit values, callers add them into one flag.</summary>
    public enum Capability_Keys
    {
        Keys_Update_Cap_List = 64,
        Keys_Monitor_Page = 1024
    }

    public enum Category_ID_Enum
    {
        CATEGORY_MONITOR = 11,
        DisplayControl = CATEGORY_MONITOR
    }

    public enum Monitor_Capability
    {
        FW_Update_Capability = Capability_Keys.Keys_Update_Cap_List
    }

    // Update list exchanged with the host's update page (serialized as JSON).
    public enum SetupStatus
    {
        Idle,
        Download,
        DownloadComplete,
        Processing,
        Complete
    }

    public enum UpdateType
    {
        Driver,
        OSD_FW
    }

    public enum UpdateGroup
    {
        GCC,
        CurrentItem
    }

    public class StatusInfo
    {
        public SetupStatus StatusMsg { get; set; }
        public int ProgressValue { get; set; }
    }

    public class DetailInformation
    {
        public string Version { get; set; }
        public UpdateType Category { get; set; }
        public Category_ID_Enum ProductType { get; set; }
        public string ReleasedDate { get; set; }
        public string FileSize { get; set; }
        public string Descriptions { get; set; }
    }

    public class UpdateItemInfo
    {
        public bool isSelected { get; set; }
        public Category_ID_Enum Product { get; set; }
        public UpdateType ItemType { get; set; }
        public UpdateGroup GroupName { get; set; }
        public string Name { get; set; }
        public string FileSize { get; set; }
        public string Link { get; set; }
        public string Version { get; set; }
        public string NewVersion { get; set; }
        public DetailInformation ItemDescription { get; set; }
        public StatusInfo Status { get; set; }
        public bool RequireRestart { get; set; }
    }
}
