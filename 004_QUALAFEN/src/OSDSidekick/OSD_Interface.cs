/*
 * Builds and maintains MonitorDev, the shared list of All_Monitor entries for connected displays,
 * and refreshes the DDC values of the active entry. GetMonitorAllInfo releases old hub handles and
 * clears the list. It then adds displays from WindowsMonitor.GetMonitor_Array (HDIM_USB 0),
 * followed by devices found through the Realtek, VIA, MTK and Genesys hub libraries (HDIM_USB 1).
 * It fills per-model data and drops Windows entries that duplicate a USB entry. PictureModeChange
 * reads values for MonitorDev[Monitor_act_Index] through DDC and copies them into that entry's
 * monitor_ddc by matching titles in DDCBase. GetWindowsDisplay appends an entry, with its distinct
 * display modes, for each recognised Win32 display, and ProductIDMapModel turns such an ID into a
 * model name.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using HID_Struct;
using MonitorControl;
using Monitor_Comm_Lib;
using System.Windows;
using System.Management;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using Norrano_DDC;
using NORRANO;
using System.Windows.Threading;

namespace OSDSidekick
{
    public partial class OSD_Interface
    {
        /// <summary>
        /// Reads the active monitor's current settings with one AssignValues5051 call plus a
        /// separate local dimming read, and stores them in its monitor_ddc. MonitorDev must be
        /// non-empty and Monitor_act_Index must be a valid index into it. After the table update,
        /// Fill6Axi may run depending on the value in monitor_ddc[55].
        /// </summary>
        public void PictureModeChange()
        {
            All_Monitor mm = new All_Monitor();
            mm = MonitorDev[Monitor_act_Index];
            DDC.UI_Value Ret_UI = new DDC.UI_Value();
            // HandleConvert turns the entry into the DDC.Monitor_Handle used by every read below.
            DDC.Monitor_Handle m_handle1 = HandleConvert(mm);
            
            if ((timer1 != null) && (timer1.IsEnabled))
            {
                // On the timer path DashboardRunning stays 0 for the whole read, pauses included,
                // and is set back to 1 only afterwards.
                DashboardRunning = 0;
                Thread.Sleep(200);
                // An entry from the Windows list (HDIM_USB 0) gets a further 500 ms, so 700 ms
                // pass before the read on this path.
                if (mm.HDIM_USB == 0)
                    Thread.Sleep(500);
                Ret_UI = DDC.AssignValues5051(m_handle1);
                Thread.Sleep(200);
                DashboardRunning = 1;
            }
            else
            {
                // Without a running timer the flag is not touched, and only the two 200 ms pauses
                // surround the read.
                Thread.Sleep(200);
                Ret_UI = DDC.AssignValues5051(m_handle1);
                Thread.Sleep(200);
            }
            // Local dimming is filled by its own call after AssignValues5051, and this value is
            // what the "Local Dimming" slot receives.
            Ret_UI.CurrentLocalDimming = DDC.GetLocalDimming(m_handle1);

            DDCCI Ddc_item_act = new DDCCI();
            
            // DDCBase and mm.monitor_ddc are indexed in step, so monitor_ddc needs at least
            // DDCBase.Length entries in the same order. Each title match copies the DDCBase item,
            // sets current from Ret_UI and stores it at the same index, so the slot's other fields
            // come from DDCBase. An item matching no title leaves its monitor_ddc slot untouched.
            for (int i=0;i<DDCBase.Length;i++)
            {
                Ddc_item_act = DDCBase[i];
                if (Ddc_item_act.title == "Local Dimming")
                {
                    Ddc_item_act.current = Ret_UI.CurrentLocalDimming;
                    mm.monitor_ddc[i] = Ddc_item_act;
                }
                if (Ddc_item_act.title == "Overdrive")
                {
                    Ddc_item_act.current = Ret_UI.CurrentOverDriver;
                    mm.monitor_ddc[i] = Ddc_item_act;
                }
                if (Ddc_item_act.title == "Brightness")
                {
                    Ddc_item_act.current = Ret_UI.CurrentBrightness;
                    mm.monitor_ddc[i] = Ddc_item_act;
                }
                if (Ddc_item_act.title == "Contrast")
                {
                    Ddc_item_act.current = Ret_UI.CurrentContrast;
                    mm.monitor_ddc[i] = Ddc_item_act;
                }
                if (Ddc_item_act.title == "Sharpness")
                {
                    Ddc_item_act.current = Ret_UI.CurrentSharpness;
                    mm.monitor_ddc[i] = Ddc_item_act;
                }
                if (Ddc_item_act.title == "Low Blue Light")
                {
                    Ddc_item_act.current = Ret_UI.CurrentLowBlueLight;
                    mm.monitor_ddc[i] = Ddc_item_act;
                }
                if (Ddc_item_act.title == "SuperResolution")
                {
                    Ddc_item_act.current = Ret_UI.CurrentSuperResolution;
                    mm.monitor_ddc[i] = Ddc_item_act;
                }
                if (Ddc_item_act.title == "Black Equalize")
                    {
                    Ddc_item_act.current = Ret_UI.CurrentBlackEQ;
                    mm.monitor_ddc[i] = Ddc_item_act;
                    }
                if (Ddc_item_act.title == "Color Vibrance")
                {
                    Ddc_item_act.current = Ret_UI.CurrentColorVibrance;
                    mm.monitor_ddc[i] = Ddc_item_act;
                }
                if (Ddc_item_act.title == "Aimstabilizer")
                {
                    Ddc_item_act.current = Ret_UI.CurrentAimstabilizer;
                    mm.monitor_ddc[i] = Ddc_item_act;
                }

                // Color temperature readings above the model's range fall back to 0: the listed
                // models keep 0 to 3, all others 0 to 2. For example, a reading of 3 is kept on
                // GS27F but becomes 0 on an unlisted model, and 4 becomes 0 on both.
                if (Ddc_item_act.title == "Color Temperature")
                {
                    Ddc_item_act.current = Ret_UI.CurrentColorTemperature;
                    if ((mm.Soc_model == "GS27F")
                        || (mm.Soc_model == "GS27Q") ||
                        (mm.Soc_model == "GS27QA") ||
                        (mm.Soc_model == "GS27Q X") ||
                        (mm.Soc_model == "GS27FC") ||
                        (mm.Soc_model == "GS27QC") ||
                        (mm.Soc_model == "GS32Q") ||
                        (mm.Soc_model == "GS32QC") ||
                        (mm.Soc_model == "GS34WQC") ||
                        (mm.Soc_model == "CO49DQ") ||
                        (mm.Soc_model == "FO27Q3") ||
                        (mm.Soc_model == "FO32U2") ||
                        (mm.Soc_model == "FO32U2P") ||
                        (mm.Soc_model == "MO34WQC") ||
                        (mm.Soc_model == "MO34WQC2"))
                    {
                        if (Ret_UI.CurrentColorTemperature > 3)
                            Ddc_item_act.current = 0;
                    }
                    else
                    {
                        if (Ret_UI.CurrentColorTemperature > 2)
                            Ddc_item_act.current = 0;
                    }
                    mm.monitor_ddc[i] = Ddc_item_act;
                }
                // On the three listed models the gamma reading is stored one higher, so a reading
                // of 2 is stored as 3; other models keep the raw reading.
                if (Ddc_item_act.title == "Gamma")
                {
                    Ddc_item_act.current = Ret_UI.CurrentGamma;
                    if ((mm.Soc_model == "G27F 2_1") ||
                        (mm.Soc_model == "M27Q P") ||
                        (mm.Soc_model == "G24F 2_1"))
                        Ddc_item_act.current += 1;
                    mm.monitor_ddc[i] = Ddc_item_act;
                }
            }
            // Which monitor_ddc[55] value calls Fill6Axi depends on the model, as in FillDDCBase:
            // 8 for this family, else 7 when AOR_GBT_flag is 0 and 6 when it is 1.
            if ((mm.Soc_model == "CO49DQ") || (mm.Soc_model == "MO34WQC") || (mm.Soc_model == "MO34WQC2") ||
                (mm.Soc_model == "FO32U2") || (mm.Soc_model == "FO32U2P") || (mm.Soc_model == "FO27Q3"))
            {
                if (mm.monitor_ddc[55].current == 8)
                    Fill6Axi(ref mm);
            }
            else if (mm.AOR_GBT_flag == 0)
            {
                if (mm.monitor_ddc[55].current == 7)
                    Fill6Axi(ref mm);
            }
            else
            {
                // A model outside the family with an AOR_GBT_flag other than 0 or 1 never reaches
                // Fill6Axi.
                if (mm.AOR_GBT_flag == 1)
                {
                    if (mm.monitor_ddc[55].current == 6)
                        Fill6Axi(ref mm);
                }
            }
        }
        /// <summary>
        /// Rebuilds MonitorDev from scratch and returns its count, 0 when nothing is found. Entries
        /// are added in a fixed order: Windows-listed monitors first, then Realtek, VIA, MTK and
        /// Genesys hub devices, and the later passes rely on that order. Each hub scan sits in a
        /// try with an empty catch, so a library that throws loses only the devices of its own
        /// block; VIA and MTK share one block.
        /// </summary>
        public int GetMonitorAllInfo()
        {
            int x;

            x = 0;
            for (; x < MonitorDev.Count; x++)
            {
                All_Monitor dev = MonitorDev[x];
                // Before the list is rebuilt, the open hub handles are released according to the
                // hub type. Type 0 closes its VIA handle and type 3 its MTK handle (both through the
                // VIA library), type 1 releases the Realtek HID, and type 2 has no close step here.
                if ((dev.via_or_realtek == 0) ||
                    (dev.via_or_realtek == 1) ||
                    (dev.via_or_realtek == 2) ||
                    (dev.via_or_realtek == 3))
                {
                    switch (dev.via_or_realtek)
                    {
                        case 0:
                            VIA_HUB.VIA_Close(dev.via_dev_handle);
                            break;
                        case 3:
                            VIA_HUB.VIA_Close(dev.mtk_dev_handle);
                            break;
                        case 1:
                            RTK_HUB.RTK_HND_Release();
                            RTK_HUB.RTK_HID_Close();
                            break;

                    }
                }
            }
            // Once the handles are released no old entry survives, and every entry below is built
            // fresh.
            MonitorDev.Clear();

            List<WindowsMonitor.A_WinMonitor> mount_win = new List<WindowsMonitor.A_WinMonitor> { };
            mount_win = WindowsMonitor.GetMonitor_Array();

            if (mount_win.Count != 0)
            {
                for (int i = 0; i < mount_win.Count; i++)
                {
                    // Only the fifteen model names listed are taken from the Windows list. Each
                    // becomes an entry with hub type 5 and HDIM_USB 0, with zero pointers and -1
                    // indices for the hub handles, and with its Windows handle in both MS_Handle
                    // and m_handle.MS.
                    if ((mount_win[i].ModelName == "GBT2720") || (mount_win[i].ModelName == "GBT271E") ||
                        (mount_win[i].ModelName == "GBT2721") || (mount_win[i].ModelName == "GBT271F") ||
                        (mount_win[i].ModelName == "GBT3212") || (mount_win[i].ModelName == "GBT3213") ||
                        (mount_win[i].ModelName == "GBT3406") || (mount_win[i].ModelName == "GBT4900") ||
                        (mount_win[i].ModelName == "GBT2722") || (mount_win[i].ModelName == "GBT2724") ||
                        (mount_win[i].ModelName == "GBT3407") || (mount_win[i].ModelName == "GBT3408") ||
                        (mount_win[i].ModelName == "GBT3214") || (mount_win[i].ModelName == "GBT3215") ||
                        (mount_win[i].ModelName == "GBT2723"))
                    {
                        All_Monitor temp = new All_Monitor();
                        temp.realtek_handle = -1;
                        temp.via_or_realtek = 5;
                        // Each ModelName sets Soc_model through its own check; for example,
                        // GBT2720 gives GS27F and GBT3214 gives FO32U2.
                        if (mount_win[i].ModelName == "GBT2720")
                            temp.Soc_model = "GS27F";
                        if (mount_win[i].ModelName == "GBT2721")
                            temp.Soc_model = "GS27Q";
                        if (mount_win[i].ModelName == "GBT2724")
                            temp.Soc_model = "GS27QA";
                        if (mount_win[i].ModelName == "GBT2722")
                            temp.Soc_model = "GS27Q X";
                        if (mount_win[i].ModelName == "GBT271E")
                            temp.Soc_model = "GS27FC";
                        if (mount_win[i].ModelName == "GBT271F")
                            temp.Soc_model = "GS27QC";
                        if (mount_win[i].ModelName == "GBT3212")
                            temp.Soc_model = "GS32QC";
                        if (mount_win[i].ModelName == "GBT3213")
                            temp.Soc_model = "GS32Q";
                        if (mount_win[i].ModelName == "GBT3406")
                            temp.Soc_model = "GS34WQC";
                        if (mount_win[i].ModelName == "GBT4900")
                            temp.Soc_model = "CO49DQ";
                        if (mount_win[i].ModelName == "GBT3407")
                            temp.Soc_model = "MO34WQC";
                        if (mount_win[i].ModelName == "GBT3408")
                            temp.Soc_model = "MO34WQC2";
                        if (mount_win[i].ModelName == "GBT3214")
                            temp.Soc_model = "FO32U2";
                        if (mount_win[i].ModelName == "GBT3215")
                            temp.Soc_model = "FO32U2P";
                        if (mount_win[i].ModelName == "GBT2723")
                            temp.Soc_model = "FO27Q3";
                        temp.via_dev_handle = new IntPtr(0);
                        temp.mtk_dev_handle = new IntPtr(0);
                        temp.genesys_handle = -1;
                        temp.MS_Handle = mount_win[i].hdl;
                        temp.win_name = mount_win[i].ModelName;
                        temp.not_sure_flag = 0;
                        temp.HDIM_USB = 0;
                        temp.m_handle = new Monitor_Handle() { index = 5, VIA = IntPtr.Zero, MTK = IntPtr.Zero, Realtek = -1, Genesys = -1, MS = mount_win[i].hdl };
                        
                        MonitorDev.Add(temp);
                    }
                }
            }
            
            // The key tables are rebuilt into VK_ALL and CTRL_ALL on every call.
            VK_ALL.Clear();
            CTRL_ALL.Clear();
            // vk_key and ctrl_key are copied element by element in order, so after each call the
            // lists mirror the arrays.
            int i3 = vk_key.Length;
            x = 0;
            for (; x < i3; x++)
            {
                VK_ALL.Add(vk_key[x]);
            }
            i3 = ctrl_key.Length;
            x = 0;
            for (; x < i3; x++)
            {
                CTRL_ALL.Add(ctrl_key[x]);
            }            
            try
            {
                // Realtek devices are scanned only when DDC.DLL_init succeeds. The previous
                // Realtek handle is released first, and a count n from RTK_Get_MultiHID gives the
                // indices 0 to n-1 used as realtek_handle.
                if (DDC.DLL_init())
                {
                    RTK_HUB.RTK_HND_Release();
                    int realtek_device_number = 0;                    
                    realtek_device_number = DDC.RTK_Get_MultiHID(3034, 0x1100);
                    if (realtek_device_number!=0)
                    {
                        for (int i = 0; i < realtek_device_number; i++)
                        {
                            All_Monitor temp = new All_Monitor();
                            temp.realtek_handle = i;
                            temp.via_or_realtek = 1;
                            temp.Soc_model = "";
                            // Set_soc_num identifies the model for this hub index. An entry whose
                            // Soc_model is still empty or null is dropped, so only recognised
                            // devices enter the list.
                            temp = Set_soc_num(temp, (byte)i);
                            if ((temp.Soc_model!="")&& (temp.Soc_model!=null))
                            {
                                temp.via_dev_handle = IntPtr.Zero;
                                temp.mtk_dev_handle = IntPtr.Zero;
                                temp.genesys_handle = -1;                                
                                temp.not_sure_flag = 0;
                                // HDIM_USB 1 marks hub-found entries, and the later passes split
                                // the list on this value.
                                temp.HDIM_USB = 1;
                                MonitorDev.Add(temp);
                            }
                                
                        }
                    }
                }
            }
            catch
            {
            }
            int i1 = 0;
            try
            {
                i1 = DDC.VIA_find_Device();
            }
            catch
            {
            }

            try
            {
                // Both lists are replaced by the GET_VIA_USB_Device results rather than appended
                // to. The same first argument with two product codes yields the VIA list (hub type
                // 0) and the MTK list (hub type 3). An exception in either loop skips the rest of
                // this block, including the MTK scan.
                via_dev.Clear();
                mtk_dev.Clear();
                via_dev = DDC.GET_VIA_USB_Device(0x2109, 0x8883);
                x = 0;
                for (;x<via_dev.Count;x++)
                {
                    All_Monitor temp = new All_Monitor();
                    temp.via_or_realtek = 0;
                    temp.via_dev_handle = via_dev[x];
                    temp.Soc_model = "";
                    // The index passed is x within via_dev, so VIA, MTK and Genesys entries reuse
                    // the same small numbers. temp already carries via_or_realtek and its handle
                    // when passed.
                    temp = Set_soc_num(temp, (byte)x);
                    if ((temp.Soc_model != "") && (temp.Soc_model != null))
                    {
                        temp.realtek_handle = -1;
                        temp.mtk_dev_handle = new IntPtr(0);
                        temp.genesys_handle = -1;                        
                        temp.not_sure_flag = 0;
                        temp.HDIM_USB = 1;
                        MonitorDev.Add(temp);
                    }                    
                }
                mtk_dev = DDC.GET_VIA_USB_Device(0x2109, 0x8886);
                x = 0;
                for (; x < mtk_dev.Count; x++)
                {
                    All_Monitor temp = new All_Monitor();
                    temp.mtk_dev_handle = mtk_dev[x];
                    temp.via_or_realtek = 3;
                    temp.Soc_model = "";
                    temp = Set_soc_num(temp, (byte)x);
                    if ((temp.Soc_model != "") && (temp.Soc_model != null))
                    {
                        temp.realtek_handle = -1;
                        temp.via_dev_handle = IntPtr.Zero;
                        temp.genesys_handle = -1;
                        temp.not_sure_flag = 0;
                        temp.HDIM_USB = 1;
                        MonitorDev.Add(temp);
                    }                    
                }
            }
            catch { }
            int gen_dev = 0;
            try
            {
                // Gen_init returns the number of Genesys devices, and each index 0 to count-1
                // becomes genesys_handle. A result of 0 or less adds nothing.
                gen_dev = Gen_HUB.Gen_init();
                if (gen_dev > 0)
                {
                    x = 0;
                    for (; x < gen_dev; x++)
                    {
                        All_Monitor temp = new All_Monitor();
                        temp.genesys_handle = x;
                        temp.via_or_realtek = 2;
                        temp.Soc_model = "";
                        temp = Set_soc_num(temp, (byte)x);
                        if ((temp.Soc_model != "") && (temp.Soc_model != null))
                        {
                            temp.via_dev_handle = IntPtr.Zero;
                            temp.mtk_dev_handle = IntPtr.Zero;
                            temp.realtek_handle = -1;
                            temp.not_sure_flag = 0;
                            temp.HDIM_USB = 1;
                            MonitorDev.Add(temp);
                        }
                    }
                }
            }
            catch { }
            // Only USB-attached entries go through the per-model lookups. An entry whose hub type
            // comes back as -1 is removed and x stepped back, so the entry moved into slot x is
            // still visited in this pass.
            x = 0;
            for (; x < MonitorDev.Count; x++)
            {
                All_Monitor dev = new All_Monitor();
                dev.monitor_ddc = new List<DDCCI>{ };
                dev = MonitorDev[x];
                // Windows-listed entries (HDIM_USB 0) are skipped here and receive fixed defaults
                // in a later pass.
                if (dev.HDIM_USB == 1)
                {
                    dev.Scaler_number = ModelMapScaler(dev.Soc_model);
                    dev.AOR_GBT_flag = ModelMapAorG(dev.Soc_model);

                    dev.ModelMapID = ModelMapID(dev.Soc_model);
                    ModelMapFlash(dev.Soc_model, ref dev);
                    dev.KVM_Support_Flag = KVMSupport(dev.Soc_model);
                    // The KVM enable flag starts out equal to the model's KVM support flag.
                    dev.KVM_Enable_Flag = KVMSupport(dev.Soc_model);
                    dev.Quick_SW_Type = QuickSWType(dev.Soc_model);
                    dev.quick_sw = FillQuickSW(ref dev);
                    // via_or_realtek is tested after ModelMapFlash and FillQuickSW, which take dev
                    // by reference. An entry holding -1 at this point is removed before
                    // FillDDCBase ever runs for it.
                    if (dev.via_or_realtek == -1)
                    {
                        MonitorDev.Remove(MonitorDev[x]);
                        x--;
                    }
                    else
                    {
                        FillDDCBase(ref dev);
                        // ANC is probed only when AOR_GBT_flag is 0, and the four IDs in the first
                        // check skip the probe. GBT3201, GBT3202 and GBT3207 take the IGO path
                        // when DDC.IGO_Check is true; every other ID takes the Cmedia path when
                        // dllexp_LibInitial returns 0. If the chosen check fails, the ANC fields
                        // are left as they were.
                        if (dev.AOR_GBT_flag == 0)
                        {
                            if ((dev.ModelMapID == "GBT4300") || (dev.ModelMapID == "GBT4800") || (dev.ModelMapID == "GBT4200") || (dev.ModelMapID == "GBT4900"))
                            {
                                //ANC ce file is not  including these model
                            }
                            else
                            {
                                if ((dev.ModelMapID == "GBT3201") || (dev.ModelMapID == "GBT3202") || (dev.ModelMapID == "GBT3207"))
                                {
                                    if (DDC.IGO_Check())
                                    {
                                        dev.ANC_Support_Flag = ANC.IGO;
                                        dev.ANC_ON_OFF = ANC_Check_ON(dev);
                                        dev.ANC_MIC_Position = ANC_Get_MIC_POS(dev);
                                        dev.ANC_NC_LEVEL = ANC_Get_NC_Level(dev);
                                    }
                                }
                                else
                                {
                                    if (DDC.dllexp_LibInitial() == 0)
                                    {
                                        dev.ANC_Support_Flag = ANC.Cmedia;
                                        dev.ANC_ON_OFF = ANC_Check_ON(dev);
                                        dev.ANC_MIC_Position = ANC_Get_MIC_POS(dev);
                                        dev.ANC_NC_LEVEL = ANC_Get_NC_Level(dev);
                                    }
                                }
                            }

                        }
                        else
                        {
                            dev.ANC_Support_Flag = ANC.None;
                        }

                        // Stores the filled entry back in slot x.
                        MonitorDev[x] = dev;
                    }
                }
            }
            // Raises each later entry whose monitor_ddc[0] ties with the current USB entry's
            // value, and writes every change to that monitor with DDC.SetBrightness.
            // Windows-listed entries sit at the front, so every entry after a USB entry is also
            // USB and already has its DDC table. For example, three monitors at 50, 50, 50 become
            // 50, 51, 51 after x=0 and 50, 51, 52 after x=1.
            x = 0;
            for (; x < MonitorDev.Count; x++)
            {
                All_Monitor dev = new All_Monitor();
                dev = MonitorDev[x];
                if (dev.HDIM_USB == 1)
                {
                    for (int i = x + 1; i < MonitorDev.Count; i++)
                    {
                        All_Monitor other = new All_Monitor();
                        other = MonitorDev[i];                                               
                        if (dev.monitor_ddc[0].current == other.monitor_ddc[0].current)
                        {
                            DDCCI temp = new DDCCI();
                            temp = other.monitor_ddc[0];
                            temp.current += 1;
                            other.monitor_ddc[0] = temp;
                            DDC.SetBrightness(HandleConvert(other), (byte)temp.current);
                            MonitorDev[i] = other;
                        }
                    }
                }
            }            
            // This pass must come after the USB passes and before the matching below, because that
            // matching reads the monitor_ddc tables that FillDDCBase builds here.
            x = 0;
            for (; x < MonitorDev.Count; x++)
            {
                All_Monitor dev = new All_Monitor();
                dev.monitor_ddc = new List<DDCCI>{ };
                dev = MonitorDev[x];
                if (dev.HDIM_USB == 0)
                {
                    dev.AOR_GBT_flag = 1;
                    dev.ModelMapID = dev.win_name;
                    dev.KVM_Support_Flag = 0;
                    dev.KVM_Enable_Flag = 0;
                    dev.ANC_Support_Flag = ANC.None;
                    dev.Quick_SW_Type = QuickSWType(dev.Soc_model);
                    dev.quick_sw = FillQuickSW(ref dev);
                    FillDDCBase(ref dev);
                    MonitorDev[x] = dev;
                }                
            }            
            // A Windows-listed entry is marked 99 when both its monitor_ddc[0] and monitor_ddc[34]
            // equal those of some USB entry. A display seen both ways is thus kept once, as its
            // USB entry. Both tables need at least 35 entries for this comparison.
            x = 0;
            for (; x < MonitorDev.Count; x++)
            {
                All_Monitor dev = new All_Monitor();
                dev.monitor_ddc = new List<DDCCI>{ };
                dev = MonitorDev[x];
                if (dev.HDIM_USB == 0)
                {
                    for (int i = 0; i < MonitorDev.Count; i++)
                    {
                        All_Monitor other = new All_Monitor();
                        other = MonitorDev[i];
                        if (other.HDIM_USB == 1)
                        {
                            if ((dev.monitor_ddc[0].current == other.monitor_ddc[0].current) &&
                                (dev.monitor_ddc[34].current == other.monitor_ddc[34].current))
                            {
                                dev.HDIM_USB = 99;
                                MonitorDev[x] = dev;
                            }
                        }
                    }
                }
            }
            // Removes every entry marked 99, stepping x back after each removal as in the earlier
            // pass.
            x = 0;
            for (; x < MonitorDev.Count; x++)
            {
                All_Monitor dev = new All_Monitor();
                dev.monitor_ddc = new List<DDCCI>{ };
                dev = MonitorDev[x];
                if (dev.HDIM_USB == 99)
                {
                    MonitorDev.Remove(MonitorDev[x]);
                    x--;
                }
            }
            
            // Both branches return MonitorDev.Count.
            if (MonitorDev.Count == 0)
                return 0;
            else
                return MonitorDev.Count;

        }
        /// <summary>
        /// Appends to MonitorDev one entry per recognised display found through EnumDisplayDevices,
        /// holding its distinct display modes and its current mode. Returns the display name of
        /// MonitorDev[0], or an empty string when nothing matched. The list is not cleared first,
        /// and any exception ends the scan while keeping the entries already added.
        /// </summary>
        public string GetWindowsDisplay()
        {
            // return is product name 
            string productName = string.Empty;
            String DeviceName1return = String.Empty;

            String DeviceName1 = String.Empty;
            int pos;

            try
            {
                DISPLAY_DEVICE d = new DISPLAY_DEVICE();
                d.cb = Marshal.SizeOf(d);
                //Get display name like "\\.\DISPLAY1" 
                for (uint id = 0; NativeMethods.EnumDisplayDevices(null, id, ref d, 0); id++)
                {
                    // For each adapter, the devices under it are enumerated by childId until
                    // EnumDisplayDevices returns false.
                    DISPLAY_DEVICE outdd = new DISPLAY_DEVICE();
                    outdd.cb = Marshal.SizeOf(outdd);
                    uint childId = 0;
                    while (NativeMethods.EnumDisplayDevices(d.DeviceName, childId, ref outdd, 0))
                    {
                        // Only devices with bit 0x1 set and bit 0x8 clear in StateFlags go on to
                        // the ID check.
                        bool attached = Convert.ToBoolean((int)outdd.StateFlags & 1);
                        bool primary = Convert.ToBoolean((int)outdd.StateFlags & 8);
                        if (attached && !primary)
                        {
                            // The ID is cut to its second backslash-separated part. For
                            // MONITOR\GBT2708\{...}\0001 the first 8 characters are dropped, then
                            // everything from the next backslash, leaving GBT2708. If no backslash
                            // remains, Remove gets -1 and throws, and the outer catch ends the
                            // scan.
                            DeviceName1 = outdd.DeviceID;
                            DeviceName1 = DeviceName1.Remove(0, 8);
                            pos = DeviceName1.IndexOf("\\");
                            DeviceName1 = DeviceName1.Remove(pos, DeviceName1.Length - pos);
                            DeviceName1return = DeviceName1;

                            // Only the keys are used; an ID not listed here is skipped. The set is
                            // rebuilt for each device checked.
                            Dictionary<string, uint> modelSet = new Dictionary<string, uint>()
                            {
                                  {"GBT2400",0},
                                  {"GBT2708",0},
                                  {"GBT2709",0},
                                  {"GBT270C",0},
                                  {"GBT270D",0},
                                  {"GBT270E",0},
                                  {"GBT2711",0},
                                  {"GBT2712",0},
                                  {"GBT2713",0},
                                  {"GBT2714",0},
                                  {"GBT2715",0},
                                  {"GBT2716",0},
                                  {"GBT2717",0},
                                  {"GBT2718",0},
                                  {"GBT2719",0},
                                  {"GBT271A",0},
                                  {"GBT271B",0},
                                  {"GBT2800",0},
                                  {"GBT2401",0},
                                  {"GBT2402",0},
                                  {"GBT2403",0}, 
                                  {"GBT3201",0}, 
                                  {"GBT3202",0}, 
                                  {"GBT3203",0}, 
                                  {"GBT3204",0}, 
                                  {"GBT3205",0}, 
                                  {"GBT3206",0}, 
                                  {"GBT3207",0}, 
                                  {"GBT3208",0}, 
                                  {"GBT3209",0},  
                                  {"GBT3402",0},   
                                  {"GBT4200",0},  
                                  {"GBT4900",0},
                                  {"GBT4300",0},
                                  {"GBT4800",0},
                                  {"GBT3407",0},
                                  {"GBT3408",0},
                                  {"GBT3214",0},
                                  {"GBT3215",0},
                                  {"GBT2723",0}
                            };
                            if (modelSet.ContainsKey(DeviceName1))
                            {
                                All_Monitor mm = new All_Monitor();
                                mm.win_name = DeviceName1;
                                // Win_ID_Map_model is empty for an ID that ProductIDMapModel does
                                // not know.
                                mm.Win_ID_Map_model = ProductIDMapModel(DeviceName1);

                                Display_Model_Freq mst_f1 = new Display_Model_Freq();
                                mst_f1.DisplayName = DeviceName1;
                                mst_f1.ddDeviceName = d.DeviceName;
                                mst_f1.Res_Freq = new List<Resulution_Freq> { };
                                int iModeNum = 0;
                                DEVMODE vDevMode = new DEVMODE();
                                int Ret_Val = 0;
                                String Tip_= "";
                                List<String> Freq_Tip = new List<string> { };
                                int Tip_flag;                                
                                // Walks mode numbers from 0 until EnumDisplaySettings returns 0,
                                // keeping only the first mode of each width, height, bit depth and
                                // refresh combination, compared through the formatted text. If
                                // modes 0 and 5 both give 1920 x 1080 at 32 bits and 60, only mode
                                // 0 is kept, with iMode 0.
                                do
                                {
                                    Ret_Val = NativeMethods.EnumDisplaySettings(d.DeviceName, iModeNum, ref vDevMode);
                                    if (Ret_Val != 0)
                                    {
                                        Tip_ = String.Format("{0:d} x {1:d}, {2:d} bits {3:d}htz", vDevMode.dmPelsWidth, vDevMode.dmPelsHeight,vDevMode.dmBitsPerPel, vDevMode.dmDisplayFrequency);
                                        Tip_flag = 0;
                                        for (int i = 0; i < Freq_Tip.Count; i++)
                                        {
                                            string seen = Freq_Tip[i];
                                            if (Tip_ == seen)
                                                Tip_flag = 1;
                                        }
                                        if (Tip_flag == 0)
                                        {
                                            Freq_Tip.Add(Tip_);
                                            Resulution_Freq mst_f2 = new Resulution_Freq();
                                            mst_f2.iMode = iModeNum;
                                            mst_f2.width = vDevMode.dmPelsWidth;
                                            mst_f2.height = vDevMode.dmPelsHeight;
                                            mst_f2.bit = vDevMode.dmBitsPerPel;
                                            mst_f2.freq = vDevMode.dmDisplayFrequency;
                                            mst_f1.Res_Freq.Add(mst_f2);
                                        }
                                        
                                    }
                                    iModeNum++;
                                } while (Ret_Val != 0);

                                DEVMODE current_dev_mode = new DEVMODE();
                                int currentModelNum = -1;

                                // Mode -1 asks for the current settings. The result is the
                                // position in Res_Freq of the entry matching all four fields, not
                                // the Windows mode number. It stays -1 when none matches or the
                                // call fails.
                                if (NativeMethods.EnumDisplaySettings(d.DeviceName, -1, ref current_dev_mode) != 0)
                                {
                                    for (int i = 0; i < mst_f1.Res_Freq.Count; i++)
                                    {
                                        
                                        Resulution_Freq tempfreq = new Resulution_Freq();
                                        tempfreq = mst_f1.Res_Freq[i];
                                        
                                        if ((tempfreq.bit == current_dev_mode.dmBitsPerPel) &&
                                            (tempfreq.freq == current_dev_mode.dmDisplayFrequency) &&
                                            (tempfreq.width == current_dev_mode.dmPelsWidth) &&
                                            (tempfreq.height == current_dev_mode.dmPelsHeight))
                                        {
                                            tempfreq.iMode = i; 
                                            currentModelNum = i;
                                            break;
                                        }
                                    }
                                }
                                mst_f1.Resolution_Index = currentModelNum;
                                mm.SELTEVIAMonitorFreq = mst_f1;
                                mm.Resolution_Index = currentModelNum;
                                // The current refresh rate is the current mode's, which is also
                                // the matched entry's when there is one.
                                mm.Current_Freq = current_dev_mode.dmDisplayFrequency;
                                // None of the hub handle fields are set for this entry, only an
                                // empty Monitor_Handle.
                                mm.m_handle = new Monitor_Handle();
                                MonitorDev.Add(mm);
                                // productName takes the first list entry's name, which is the
                                // entry just added only when MonitorDev was empty before this
                                // call.
                                productName = MonitorDev[0].SELTEVIAMonitorFreq.DisplayName;
                            }
                        }
                        // cb is set again before each further call, since EnumDisplayDevices
                        // expects the structure size in cb.
                        childId++;
                        outdd.cb = Marshal.SizeOf(outdd);
                    }
                    d.cb = Marshal.SizeOf(d);
                }
            }
            catch
            {
            }          
            return productName;
        }

        /// <summary>
        /// Maps a display ID to a model name through an exact match; an unknown or null ID gives an
        /// empty string.
        /// </summary>
        public string ProductIDMapModel(string ProductID)
        {
            string model = "";
            switch (ProductID)
            {
                case "GBT2708":
                    model = "G27F";
                    break;
                case "GBT2709":
                    model = "G27Q";
                    break;
                case "GBT270C":
                    model = "M27F";
                    break;
                case "GBT270D":
                    model = "M27Q";
                    break;
                case "GBT270E":
                    model = "FI27Q-X";
                    break;
                case "GBT270F":
                    model = "G27FC V2";
                    break;
                case "GBT2711":
                    model = "M27FC";
                    break;
                case "GBT2712":
                    model = "M27QC";
                    break;
                case "GBT2713":
                    model = "M27F A";
                    break;
                case "GBT2714":
                    model = "M27Q X";
                    break;
                case "GBT2715":
                    model = "G27FC A";
                    break;
                case "GBT2716":
                    model = "G27QC A";
                    break;
                case "GBT2717":
                    model = "G27F A";
                    break;
                case "GBT2718":
                    model = "M27Q P";
                    break;
                case "GBT2719":
                    model = "M27F X";
                    break;
                case "GBT271A":
                    model = "M27U";
                    break;
                case "GBT271B":
                    model = "G27F 2";
                    break;
                case "GBT2800":
                    model = "M28U";
                    break;
                case "GBT2400":
                    model = "KD25F";
                    break;
                case "GBT2401":
                    model = "FI25F";
                    break;
                case "GBT2402":
                    model = "G24F";
                    break;
                case "GBT2403":
                    model = "G24F 2";
                    break;
                case "GBT3201":
                    model = "FI32Q";
                    break;
                case "GBT3202":
                    model = "FI32U";
                    break;
                case "GBT3203":
                    model = "M32Q";
                    break;
                case "GBT3204":
                    model = "M32U";
                    break;
                case "GBT3205":
                    model = "M32QC";
                    break;
                case "GBT3206":
                    model = "G32QC A";
                    break;
                case "GBT3207":
                    model = "FI32Q X";
                    break;
                case "GBT3208":
                    model = "P32U";
                    break;
                case "GBT3209":
                    model = "M32UC";
                    break;
                case "GBT3402":
                    model = "M34WQ";
                    break;
                case "GBT4200":
                    model = "FO42U";
                    break;
                case "GBT4900":
                    model = "CO49DQ";
                    break;
                case "GBT4300":
                    model = "FV43U";
                    break;
                case "GBT4800":
                    model = "FO48U";
                    break;
                case "GBT3407":
                    model = "MO34WQC";
                    break;
                case "GBT3408":
                    model = "MO34WQC2";
                    break;
                case "GBT3214":
                    model = "FO32U2";
                    break;
                case "GBT3215":
                    model = "FO32U2P";
                    break;
                case "GBT2723":
                    model = "FO27Q3";
                    break;
                default:
                    break;
            }
            return model;
            
        }

        
    }
}
