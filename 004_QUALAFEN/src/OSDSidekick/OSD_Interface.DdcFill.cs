/*
 * Builds the state the interface shows for one attached monitor. FillDDCBase picks a hotkey type
 * and XML file from the model string and flags, and gets the picture-mode list from FillPicture.
 * It then reads the monitor's current settings through DDC and turns each DDCBase template entry
 * into a new list stored on the device. Several fixed model groups appear in more than one method,
 * and the mode-range checks and the index compared before Fill6Axi use the same ID numbers
 * FillPicture assigns. FillDDCBase also writes the shared hotkeylist and mouse_dpi_title fields.
 * ModelMapScaler, ModelMapAorG and QuickSWType are standalone string-to-number lookups, each with
 * a fallback value for unlisted models.
 */
using System.Security.AccessControl;
using System.Security.Principal;
using GBT_Comm_Fun;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.Remoting.Lifetime;
using Norrano_DDC;
using Monitor_Comm_Lib;
using System.Windows.Threading;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace OSDSidekick
{
    public partial class OSD_Interface
    {
        // 每个型号的菜单"图片模式"下的二级菜单
        public List<OSD_Interface.PictureMode> FillPicture(ref All_Monitor A_MonitorDev)
        {
            // Returns a new list on every call. Mode_ID runs 0, 1, 2 and so on in the order
            // entries are added, so an entry's ID is also its index in the list. Branches are
            // tried top to bottom with exact, case-sensitive string equality. A model string with
            // different spelling, case or spacing skips every named group and lands in one of the
            // two AOR_GBT_flag branches.
            List<PictureMode> picture_mode = new List<PictureMode>();
            // The nine-model group gets the shortest list: seven modes with IDs 0 to 6, Custom at
            // 5 and ECO at 6.
            if (((A_MonitorDev.Soc_model == "GS27F") || (A_MonitorDev.Soc_model == "GS27Q") || (A_MonitorDev.Soc_model == "GS27QA") || (A_MonitorDev.Soc_model == "GS27Q X") || (A_MonitorDev.Soc_model == "GS27FC") || (A_MonitorDev.Soc_model == "GS27QC") || (A_MonitorDev.Soc_model == "GS32Q") || (A_MonitorDev.Soc_model == "GS32QC") || (A_MonitorDev.Soc_model == "GS34WQC")))
            {
                picture_mode.Add(new PictureMode { Mode_Name = "Standard", Mode_ID = 0 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gaming", Mode_ID = 1 });
                picture_mode.Add(new PictureMode { Mode_Name = "Movie", Mode_ID = 2 });
                picture_mode.Add(new PictureMode { Mode_Name = "Reader", Mode_ID = 3 });
                picture_mode.Add(new PictureMode { Mode_Name = "sRGB", Mode_ID = 4 });
                picture_mode.Add(new PictureMode { Mode_Name = "Custom", Mode_ID = 5 });
                picture_mode.Add(new PictureMode { Mode_Name = "ECO", Mode_ID = 6 });
            }
            else if ((A_MonitorDev.Soc_model == "M32U") )
            {
                // Nine modes with IDs 0 to 8. The same mode name can carry a different ID from one
                // group to another: here Movie is 3 and ECO is 8.
                picture_mode.Add(new PictureMode { Mode_Name = "Standard", Mode_ID = 0 });
                picture_mode.Add(new PictureMode { Mode_Name = "FPS", Mode_ID = 1 });
                picture_mode.Add(new PictureMode { Mode_Name = "RTS/RPG", Mode_ID = 2 });
                picture_mode.Add(new PictureMode { Mode_Name = "Movie", Mode_ID = 3 });
                picture_mode.Add(new PictureMode { Mode_Name = "Reader", Mode_ID = 4 });
                picture_mode.Add(new PictureMode { Mode_Name = "sRGB", Mode_ID = 5 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 1", Mode_ID = 6 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 2", Mode_ID = 7 });
                picture_mode.Add(new PictureMode { Mode_Name = "ECO", Mode_ID = 8 });
            }
            else if ((A_MonitorDev.Soc_model == "CO49DQ") || (A_MonitorDev.Soc_model == "MO34WQC") || (A_MonitorDev.Soc_model == "MO34WQC2") || (A_MonitorDev.Soc_model == "FO32U2") || (A_MonitorDev.Soc_model == "FO32U2P") || (A_MonitorDev.Soc_model == "FO27Q3"))
            {
                // Ten modes with IDs 0 to 9 and Custom at 8. For this same group, FillDDCBase
                // resets a current mode above 9 and compares the mode with 8 before calling
                // Fill6Axi. Moving these IDs therefore means changing those checks too.
                picture_mode.Add(new PictureMode { Mode_Name = "Standard", Mode_ID = 0 });
                picture_mode.Add(new PictureMode { Mode_Name = "FPS", Mode_ID = 1 });
                picture_mode.Add(new PictureMode { Mode_Name = "MOBA", Mode_ID = 2 });
                picture_mode.Add(new PictureMode { Mode_Name = "RPG", Mode_ID = 3 });
                picture_mode.Add(new PictureMode { Mode_Name = "Racing", Mode_ID = 4 });
                picture_mode.Add(new PictureMode { Mode_Name = "Movie", Mode_ID = 5 });
                picture_mode.Add(new PictureMode { Mode_Name = "Reader", Mode_ID = 6 });
                picture_mode.Add(new PictureMode { Mode_Name = "sRGB", Mode_ID = 7 });
                picture_mode.Add(new PictureMode { Mode_Name = "Custom", Mode_ID = 8 });
                picture_mode.Add(new PictureMode { Mode_Name = "ECO", Mode_ID = 9 });
            }
            else if (A_MonitorDev.Soc_model == "FO48U")
            {
                // Same ten names and IDs as the AOR_GBT_flag == 0 branch below. Because this test
                // comes first, the model gets this list whatever its flag is.
                picture_mode.Add(new PictureMode { Mode_Name = "Standard", Mode_ID = 0 });
                picture_mode.Add(new PictureMode { Mode_Name = "Arcade", Mode_ID = 1 });
                picture_mode.Add(new PictureMode { Mode_Name = "FPS", Mode_ID = 2 });
                picture_mode.Add(new PictureMode { Mode_Name = "RTS/RPG", Mode_ID = 3 });
                picture_mode.Add(new PictureMode { Mode_Name = "Movie", Mode_ID = 4 });
                picture_mode.Add(new PictureMode { Mode_Name = "Reader", Mode_ID = 5 });
                picture_mode.Add(new PictureMode { Mode_Name = "sRGB", Mode_ID = 6 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 1", Mode_ID = 7 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 2", Mode_ID = 8 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 3", Mode_ID = 9 });
            }
            else if (A_MonitorDev.Soc_model == "FI25F")
            {
                // Identical to the next branch: ten modes with IDs 0 to 9. It matches the flag-0
                // list except that ID 1 is Seltevia rather than Arcade.
                picture_mode.Add(new PictureMode { Mode_Name = "Standard", Mode_ID = 0 });
                picture_mode.Add(new PictureMode { Mode_Name = "Seltevia", Mode_ID = 1 });
                picture_mode.Add(new PictureMode { Mode_Name = "FPS", Mode_ID = 2 });
                picture_mode.Add(new PictureMode { Mode_Name = "RTS/RPG", Mode_ID = 3 });
                picture_mode.Add(new PictureMode { Mode_Name = "Movie", Mode_ID = 4 });
                picture_mode.Add(new PictureMode { Mode_Name = "Reader", Mode_ID = 5 });
                picture_mode.Add(new PictureMode { Mode_Name = "sRGB", Mode_ID = 6 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 1", Mode_ID = 7 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 2", Mode_ID = 8 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 3", Mode_ID = 9 });
            }
            else if (A_MonitorDev.Soc_model == "FI27Q-X")
            {
                // Same list as the branch above, for a different model string.
                picture_mode.Add(new PictureMode { Mode_Name = "Standard", Mode_ID = 0 });
                picture_mode.Add(new PictureMode { Mode_Name = "Seltevia", Mode_ID = 1 });
                picture_mode.Add(new PictureMode { Mode_Name = "FPS", Mode_ID = 2 });
                picture_mode.Add(new PictureMode { Mode_Name = "RTS/RPG", Mode_ID = 3 });
                picture_mode.Add(new PictureMode { Mode_Name = "Movie", Mode_ID = 4 });
                picture_mode.Add(new PictureMode { Mode_Name = "Reader", Mode_ID = 5 });
                picture_mode.Add(new PictureMode { Mode_Name = "sRGB", Mode_ID = 6 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 1", Mode_ID = 7 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 2", Mode_ID = 8 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 3", Mode_ID = 9 });
            }
            else if (A_MonitorDev.AOR_GBT_flag == 0)
            {
                // Fallback for any unlisted model whose AOR_GBT_flag is 0: ten modes with IDs 0 to
                // 9. For this flag, FillDDCBase resets a current mode above 9, which matches the
                // top ID here.
                picture_mode.Add(new PictureMode { Mode_Name = "Standard", Mode_ID = 0 });
                picture_mode.Add(new PictureMode { Mode_Name = "Arcade", Mode_ID = 1 });
                picture_mode.Add(new PictureMode { Mode_Name = "FPS", Mode_ID = 2 });
                picture_mode.Add(new PictureMode { Mode_Name = "RTS/RPG", Mode_ID = 3 });
                picture_mode.Add(new PictureMode { Mode_Name = "Movie", Mode_ID = 4 });
                picture_mode.Add(new PictureMode { Mode_Name = "Reader", Mode_ID = 5 });
                picture_mode.Add(new PictureMode { Mode_Name = "sRGB", Mode_ID = 6 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 1", Mode_ID = 7 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 2", Mode_ID = 8 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 3", Mode_ID = 9 });
            }
            else
            {
                // Reached by any unlisted model whose flag is not 0, not only by flag 1. It has
                // nine modes with IDs 0 to 8: Arcade is absent, so each later mode sits one lower
                // than in the flag-0 list (FPS is 1 here, 2 there). For flag 1, FillDDCBase treats
                // 9 and above as out of range, in line with this top ID of 8.
                picture_mode.Add(new PictureMode { Mode_Name = "Standard", Mode_ID = 0 });
                picture_mode.Add(new PictureMode { Mode_Name = "FPS", Mode_ID = 1 });
                picture_mode.Add(new PictureMode { Mode_Name = "RTS/RPG", Mode_ID = 2 });
                picture_mode.Add(new PictureMode { Mode_Name = "Movie", Mode_ID = 3 });
                picture_mode.Add(new PictureMode { Mode_Name = "Reader", Mode_ID = 4 });
                picture_mode.Add(new PictureMode { Mode_Name = "sRGB", Mode_ID = 5 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 1", Mode_ID = 6 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 2", Mode_ID = 7 });
                picture_mode.Add(new PictureMode { Mode_Name = "Gamer 3", Mode_ID = 8 });
            }

            // The list is never empty: every path through the branches adds at least seven
            // entries.
            return picture_mode;
        }

        // 将"采集到的屏幕当前参数信息"进行对应，在界面显示出来
        public void FillDDCBase(ref All_Monitor A_MonitorDev)
        {
            // 填充此次功能的逻辑功能
            string app_path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // LastIndexOf finds the final backslash of the assembly path, and Substring keeps
            // everything up to and including it, so the folder keeps its trailing separator. For
            // example, a path ending in \bin\tool.dll becomes one ending in \bin\, and the XML
            // file names below are appended directly. With no backslash the index is -1 and the
            // result is an empty string, so the file names become relative paths.
            int app_bin_index = app_path.LastIndexOf('\\');
            app_path = app_path.Substring(0, app_bin_index + 1);

            // 填充快捷键列表
            if (A_MonitorDev.HDIM_USB == 0)
            {
                // When HDIM_USB is 0 the model is not consulted: type 4 and HOTKEY_4.xml apply to
                // every model. In each branch HOTKEY_Type is set before FillHOTKEYList receives
                // the device, so that call sees the new type, and the list it returns is then
                // loaded from the matching file.
                A_MonitorDev.HOTKEY_Type = 4;
                hotkeylist = FillHOTKEYList(ref A_MonitorDev);
                LoadHotKeyXML(ref hotkeylist, app_path + "HOTKEY_4.xml");
            }
            else
            {
                // Per-model choice when HDIM_USB is nonzero. Branches run in order, so the named
                // models take priority over the AOR_GBT_flag fallbacks at the end. Each branch
                // pairs a type number with a file name: type 0 uses HOTKEY.xml and type n uses
                // HOTKEY_n.xml. Keep the pair together when adding or changing a branch.
                if ((A_MonitorDev.Soc_model == "GS27F") ||
                     (A_MonitorDev.Soc_model == "GS27Q") ||
                    (A_MonitorDev.Soc_model == "GS27QA") ||
                    (A_MonitorDev.Soc_model == "GS27Q X") ||
                    (A_MonitorDev.Soc_model == "GS27FC") ||
                    (A_MonitorDev.Soc_model == "GS27QC") ||
                    (A_MonitorDev.Soc_model == "GS32Q") ||
                    (A_MonitorDev.Soc_model == "GS32QC") ||
                    (A_MonitorDev.Soc_model == "GS34WQC"))
                {
                    A_MonitorDev.HOTKEY_Type = 4;
                    hotkeylist = FillHOTKEYList(ref A_MonitorDev);
                    LoadHotKeyXML(ref hotkeylist, app_path + "HOTKEY_4.xml");
                }
                else if ((A_MonitorDev.Soc_model == "FV43U"))
                {
                    // Type 2 with HOTKEY_2.xml is also what the final else gives to unlisted
                    // models whose flag is not 0.
                    A_MonitorDev.HOTKEY_Type = 2;
                    hotkeylist = FillHOTKEYList(ref A_MonitorDev);
                    LoadHotKeyXML(ref hotkeylist, app_path + "HOTKEY_2.xml");
                }
                else if (A_MonitorDev.Soc_model == "FI25F")
                {
                    A_MonitorDev.HOTKEY_Type = 3;
                    hotkeylist = FillHOTKEYList(ref A_MonitorDev);
                    LoadHotKeyXML(ref hotkeylist, app_path + "HOTKEY_3.xml");
                }
                else if (A_MonitorDev.Soc_model == "FO42U")
                {
                    A_MonitorDev.HOTKEY_Type = 1;
                    hotkeylist = FillHOTKEYList(ref A_MonitorDev);
                    LoadHotKeyXML(ref hotkeylist, app_path + "HOTKEY_1.xml");
                }
                else if ((A_MonitorDev.Soc_model == "CO49DQ") || (A_MonitorDev.Soc_model == "MO34WQC")
                    || (A_MonitorDev.Soc_model == "MO34WQC2")
                    || (A_MonitorDev.Soc_model == "FO32U2") || (A_MonitorDev.Soc_model == "FO32U2P")
                    || (A_MonitorDev.Soc_model == "FO27Q3"))
                {
                    A_MonitorDev.HOTKEY_Type = 1;
                    hotkeylist = FillHOTKEYList(ref A_MonitorDev);
                    LoadHotKeyXML(ref hotkeylist, app_path + "HOTKEY_1.xml");
                }
                else if ((A_MonitorDev.AOR_GBT_flag == 0))
                {
                    // Only flag 0 gets type 0. Any other flag value, not just 1, falls through to
                    // the else branch and type 2.
                    A_MonitorDev.HOTKEY_Type = 0;
                    hotkeylist = FillHOTKEYList(ref A_MonitorDev);
                    LoadHotKeyXML(ref hotkeylist, app_path + "HOTKEY.xml");
                }
                else
                {
                    A_MonitorDev.HOTKEY_Type = 2;
                    hotkeylist = FillHOTKEYList(ref A_MonitorDev);
                    LoadHotKeyXML(ref hotkeylist, app_path + "HOTKEY_2.xml");
                }
            }


            // Both lists are stored on the device here.
            A_MonitorDev.PictureMode_ID = FillPicture(ref A_MonitorDev);
            // The shared hotkeylist field holds the list built and loaded by whichever branch ran
            // above, so this assignment must stay after the hotkey selection.
            A_MonitorDev.monitor_hotkey = hotkeylist;

            // 获取界面当前参数值
            int max_n = DDCBase.Length;
            // The loop bound comes from the DDCBase template, so the finished list has exactly one
            // entry per template entry, in the same order.
            int i = 0;
            // This instance is replaced by the AssignValues result below before any of its fields
            // are read.
            DDC.UI_Value m_UI_value = new DDC.UI_Value();
            DDC.Monitor_Handle monitor_handle = HandleConvert(A_MonitorDev);
            // The current mode is read on its own, apart from the AssignValues snapshot, so that
            // it can be range-checked and, if needed, reset on the monitor first.
            int cur_picture_mode = DDC.GetPictureMode(monitor_handle);
            // Range check per group. A mode above the group's highest ID is written back to the
            // monitor as 0 through PictureModeChange and set to 0 locally, so the monitor and the
            // displayed value agree. Negative values are not caught. A model outside these groups
            // whose flag is neither 0 nor 1 skips the check entirely.
            if ((A_MonitorDev.Soc_model == "FO42U"))
            {
                if (cur_picture_mode > 8)//各个机型,11种模式，因为有些机型有USER，有些没有，所以取值不同
                {
                    DDC.SetVCPFeature(monitor_handle, (int)DDCCI_FUN.PictureModeChange, 0);
                    cur_picture_mode = 0;
                }
            }
            else if ((A_MonitorDev.Soc_model == "CO49DQ") ||
                (A_MonitorDev.Soc_model == "MO34WQC") ||
                (A_MonitorDev.Soc_model == "MO34WQC2") ||
                (A_MonitorDev.Soc_model == "FO32U2") ||
                (A_MonitorDev.Soc_model == "FO32U2P") ||
                (A_MonitorDev.Soc_model == "FO27Q3"))
            {
                // Example: a monitor in this group reporting 10 gets 0 written back. A reported 9
                // is kept, since ECO is ID 9 in FillPicture's list for this group.
                if (cur_picture_mode > 9)//各个机型,11种模式，因为有些机型有USER，有些没有，所以取值不同
                {
                    DDC.SetVCPFeature(monitor_handle, (int)DDCCI_FUN.PictureModeChange, 0);
                    cur_picture_mode = 0;
                }

            }
            else if ((A_MonitorDev.AOR_GBT_flag == 0))
            {
                if (cur_picture_mode > 9)//各个机型,11种模式，因为有些机型有USER，有些没有，所以取值不同
                {
                    DDC.SetVCPFeature(monitor_handle, (int)DDCCI_FUN.PictureModeChange, 0);
                    cur_picture_mode = 0;
                }

            }
            else if ((A_MonitorDev.AOR_GBT_flag == 1))
            {
                // Flag 1 uses >= 9 rather than > 9 because FillPicture's fallback list for a
                // nonzero flag stops at ID 8. A reported 9 is therefore reset to 0, which is
                // Standard.
                if (cur_picture_mode >= 9)//各个机型,11种模式，因为有些机型有USER，有些没有，所以取值不同
                {
                    DDC.SetVCPFeature(monitor_handle, (int)DDCCI_FUN.PictureModeChange, 0);
                    cur_picture_mode = 0;
                }

            }
            // The snapshot is taken only after the possible reset write, so any reset is issued
            // before the other settings are read. The CurrentPivot value from AssignValues is then
            // replaced with the GetRotate result.
            m_UI_value = DDC.AssignValues(monitor_handle);
            m_UI_value.CurrentPivot = DDC.GetRotate(monitor_handle);
            // The KVM fields are refreshed only when KVM_Support_Flag is 1. Otherwise they keep
            // whatever values the device already held.
            if (A_MonitorDev.KVM_Support_Flag == 1)
            {
                A_MonitorDev.KVM_BC = DDC.GetKVM_BC(monitor_handle);
                A_MonitorDev.KVMB_Input = DDC.GetKVMB_Input(monitor_handle);
                A_MonitorDev.KVMC_Input = DDC.GetKVMC_Input(monitor_handle);

            }

            // For any other model KVM_Enable_Flag is left as it was. For these two models, any
            // nonzero PIP/PBP value, not only 1, counts as on.
            if ((A_MonitorDev.Soc_model == "FV43U") || (A_MonitorDev.Soc_model == "FO48U")) //PBP与KVM为互斥，PBP打开时，KVM一定关闭，当PBP关闭时，KVM状态才可一定
            {
                if (m_UI_value.CurrentPIP_PBP_ON_OFF != 0)
                {
                    A_MonitorDev.KVM_Enable_Flag = 0;
                }
                else
                {
                    A_MonitorDev.KVM_Enable_Flag = 1;
                }
            }
            // Built fresh on each call and assigned to the device only after the loop finishes.
            List<DDCCI> m_monitor_ddc = new List<DDCCI>();
            i = 0;
            for (; i < max_n; i++)
            {
                // A new DDCCI is created and then replaced by the template entry, so each entry
                // starts with the template's title and current value. An entry whose title matches
                // none of the tests below is added with its template value unchanged.
                DDCCI _ddcci = new DDCCI();
                _ddcci = DDCBase[i];
                // Title tests are separate ifs with exact comparison, spacing included. One title
                // below has a doubled space and another has a trailing space. The DDCBase titles
                // must match character for character, or the entry keeps its template value.
                if (_ddcci.title == "Game Timer P/C")
                {
                    // Unlike most entries, this one is read from the monitor at this point rather
                    // than taken from the AssignValues snapshot.
                    _ddcci.current = DDC.GetGameTimerPauseContinue(monitor_handle);
                }
                // The pause runs once per template entry, whatever the title, so the loop takes at
                // least 200 ms times DDCBase.Length. For example, 60 entries add 12 seconds,
                // during which the calling thread is blocked.
                Thread.Sleep(200);//display time delay
                if (_ddcci.title == "Rotate")
                {
                    // Rotate shows the GetRotate value written into the snapshot earlier, not the
                    // value AssignValues returned.
                    _ddcci.current = m_UI_value.CurrentPivot;
                }
                if (_ddcci.title == "Refresh")
                {
                    _ddcci.current = m_UI_value.CurrentRefreshOn;

                }
                if (_ddcci.title == "Counter ON/OFF")
                {
                    _ddcci.current = m_UI_value.CurrentCounter_OnOff;
                }
                if (_ddcci.title == "Game Timer  O/U/D")
                {
                    _ddcci.current = m_UI_value.CurrentGameTimer_On;
                }
                if (_ddcci.title == "Seltevia Location ")
                {
                    _ddcci.current = m_UI_value.CurrentSelteviaLocation;
                }
                if (_ddcci.title == "Audio")
                {
                    _ddcci.current = m_UI_value.CurrentAudioInput;
                }
                if (_ddcci.title == "Black Equalize")
                {
                    _ddcci.current = m_UI_value.CurrentBlackEQ;
                }
                if (_ddcci.title == "Brightness")
                {
                    _ddcci.current = m_UI_value.CurrentBrightness;
                }
                if (_ddcci.title == "Aimstabilizer")
                {
                    _ddcci.current = m_UI_value.CurrentAimstabilizer;
                }
                if (_ddcci.title == "Color Vibrance")
                {
                    _ddcci.current = m_UI_value.CurrentColorVibrance;
                }
                if (_ddcci.title == "Color Temperature")
                {
                    _ddcci.current = m_UI_value.CurrentColorTemperature;
                }
                if (_ddcci.title == "Contrast")
                {
                    _ddcci.current = m_UI_value.CurrentContrast;
                }
                if (_ddcci.title == "Counter Get")
                {
                    _ddcci.current = m_UI_value.CurrentCounter_value;
                }
                if (_ddcci.title == "Crosshair Index")
                {
                    _ddcci.current = m_UI_value.CurrentCrosshair;
                }

                if (_ddcci.title == "Dashboard Location")
                {
                    _ddcci.current = m_UI_value.CurrentDASHLocation;
                }
                if (_ddcci.title == "Free Sync")
                {
                    _ddcci.current = m_UI_value.CurrentFreeSync;
                }
                if (_ddcci.title == "FirmwareVer")
                {
                    // The firmware value is also kept on the device as a string, through ToString.
                    _ddcci.current = m_UI_value.CurrentFirmwareVer;
                    A_MonitorDev.fw_version = m_UI_value.CurrentFirmwareVer.ToString();
                }

                if (_ddcci.title == "Gamma")
                {
                    _ddcci.current = m_UI_value.CurrentGamma;
                    // For these three models the reported gamma is raised by one before display,
                    // so a reported 2 becomes 3. Other models show the value as reported.
                    if ((A_MonitorDev.Soc_model == "G27F 2_1") || (A_MonitorDev.Soc_model == "M27Q P") || (A_MonitorDev.Soc_model == "G24F 2_1"))
                    {
                        _ddcci.current = _ddcci.current + 1;
                    }
                }
                if ((_ddcci.title == "Mouse DPI Title"))
                {
                    // Title entries are reduced to an on/off flag: any nonzero reading, such as
                    // 800, becomes 1, and zero stays 0. The same pattern repeats for the CPU and
                    // GPU title entries below.
                    if (m_UI_value.CurrentMouseDPI != 0)
                    {
                        _ddcci.current = 1;
                    }
                    else
                    {
                        _ddcci.current = m_UI_value.CurrentMouseDPI;
                    }
                    // The resulting 0 or 1 is also stored in the mouse_dpi_title field, which
                    // keeps it after this call returns.
                    mouse_dpi_title = _ddcci.current;
                }

                if ((_ddcci.title == "CPU Temp Title"))
                {
                    if (m_UI_value.CurrentCPUTemp != 0)
                    {
                        _ddcci.current = 1;
                    }
                    else
                    {
                        _ddcci.current = m_UI_value.CurrentCPUTemp;
                    }
                }
                if ((_ddcci.title == "CPU Freq Title"))
                {
                    if (m_UI_value.CurrentCPUFreq != 0)
                    {
                        _ddcci.current = 1;
                    }
                    else
                    {
                        _ddcci.current = m_UI_value.CurrentCPUFreq;
                    }
                }
                if ((_ddcci.title == "CPU Fan Title"))
                {
                    if (m_UI_value.CurrentCPUFan != 0)
                    {
                        _ddcci.current = 1;
                    }
                    else
                    {
                        _ddcci.current = m_UI_value.CurrentCPUFan;
                    }
                }
                if ((_ddcci.title == "CPU Usage Title"))
                {
                    if (m_UI_value.CurrentCPUUsage != 0)
                    {
                        _ddcci.current = 1;
                    }
                    else
                    {
                        _ddcci.current = m_UI_value.CurrentCPUUsage;
                    }
                }
                if (_ddcci.title == "Game Timer Get")
                {
                    _ddcci.current = m_UI_value.CurrentGameTimer;
                }
                if (_ddcci.title == "Input")
                {
                    _ddcci.current = m_UI_value.CurrentInput;
                }
                if (_ddcci.title == "LED Indicator")
                {
                    _ddcci.current = m_UI_value.CurrentLEDIndicator;
                }
                if (_ddcci.title == "Low Blue Light")
                {
                    _ddcci.current = m_UI_value.CurrentLowBlueLight;
                }
                if (_ddcci.title == "SuperResolution")
                {
                    _ddcci.current = m_UI_value.CurrentSuperResolution;
                }

                if (_ddcci.title == "Overdrive")
                {
                    _ddcci.current = m_UI_value.CurrentOverDriver;
                }
                if (_ddcci.title == "Display Time")
                {
                    // For handle index 0 or 3 the reported value becomes a list position: 5, 10,
                    // 15, 20, 25 and 30 map to 0 through 5, so 15 gives 2. Any other reported
                    // value hits the default and leaves the template value in place. Every other
                    // handle index shows the raw reported value.
                    if ((monitor_handle.index == 0) || (monitor_handle.index == 3))
                    {
                        switch (m_UI_value.CurrentOSDDisplayTime)
                        {
                            case 5: { _ddcci.current = 0; break; }
                            case 10: { _ddcci.current = 1; break; }
                            case 15: { _ddcci.current = 2; break; }
                            case 20: { _ddcci.current = 3; break; }
                            case 25: { _ddcci.current = 4; break; }
                            case 30: { _ddcci.current = 5; break; }
                            default: break;
                        }
                    }
                    else
                    {
                        _ddcci.current = m_UI_value.CurrentOSDDisplayTime;
                    }

                }
                if (_ddcci.title == "PIP/PBP MODE")
                {
                    _ddcci.current = m_UI_value.CurrentPIP_PBP_ON_OFF;
                }
                if (_ddcci.title == "PIP/PBP Source")
                {
                    _ddcci.current = m_UI_value.CurrentPBPSouce;
                }
                if (_ddcci.title == "PIP Size")
                {
                    _ddcci.current = m_UI_value.CurrentPIPSize;
                }
                if (_ddcci.title == "PIP Location")
                {
                    _ddcci.current = m_UI_value.CurrentPIPLocation;
                }
                if (_ddcci.title == "Quick Up")
                {
                    // The quick-switch values are not shown directly. Each one goes through
                    // quick_switch_func2alphID, with the device passed in.
                    _ddcci.current = quick_switch_func2alphID(ref A_MonitorDev, m_UI_value.CurrentQuickSWUp);
                }
                if (_ddcci.title == "Quick Down")
                {
                    _ddcci.current = quick_switch_func2alphID(ref A_MonitorDev, m_UI_value.CurrentQuickSWDown);
                }
                if (_ddcci.title == "Quick Right")
                {
                    _ddcci.current = quick_switch_func2alphID(ref A_MonitorDev, m_UI_value.CurrentQuickSWRight);
                }
                if (_ddcci.title == "Quick Left")
                {
                    _ddcci.current = quick_switch_func2alphID(ref A_MonitorDev, m_UI_value.CurrentQuickSWLeft);
                }
                if (_ddcci.title == "Sharpness")
                {
                    _ddcci.current = m_UI_value.CurrentSharpness;
                }
                if (_ddcci.title == "OSD Transparency")
                {
                    _ddcci.current = m_UI_value.CurrentTrans;
                }
                if (_ddcci.title == "Dashboard ON/OFF")
                {
                    _ddcci.current = m_UI_value.CurrentDASHOn;
                }
                if ((_ddcci.title == "GPU Temp Title"))
                {
                    if (m_UI_value.CurrentGPUTemp != 0)
                    {
                        _ddcci.current = 1;
                    }
                    else
                    {
                        _ddcci.current = m_UI_value.CurrentGPUTemp;
                    }
                }
                if ((_ddcci.title == "GPU Freq Title"))
                {
                    if (m_UI_value.CurrentGPUFreq != 0)
                    {
                        _ddcci.current = 1;
                    }
                    else
                    {
                        _ddcci.current = m_UI_value.CurrentGPUFreq;
                    }
                }

                if ((_ddcci.title == "GPU Fan Title"))
                {
                    if (m_UI_value.CurrentGPUFan != 0)
                    {
                        _ddcci.current = 1;
                    }
                    else
                    {
                        _ddcci.current = m_UI_value.CurrentGPUFan;
                    }
                }
                if ((_ddcci.title == "GPU Usage Title"))
                {
                    if (m_UI_value.CurrentGPUUsage != 0)
                    {
                        _ddcci.current = 1;
                    }
                    else
                    {
                        _ddcci.current = m_UI_value.CurrentGPUUsage;
                    }
                    // For the six-model group GPU Usage is forced to 1 after the nonzero test, so
                    // it shows as on even when the monitor reports 0.
                    if ((A_MonitorDev.Soc_model == "CO49DQ") || (A_MonitorDev.Soc_model == "MO34WQC")
                        || ((A_MonitorDev.Soc_model) == "MO34WQC2")
                        ||(A_MonitorDev.Soc_model == "FO32U2") || (A_MonitorDev.Soc_model == "FO32U2P")
                        || (A_MonitorDev.Soc_model == "FO27Q3"))
                    {
                        _ddcci.current = 1;
                    }
                }



                // This entry and the sixteen colour and enhance titles after it are set to 0 every
                // time, whatever the monitor reports.
                if (_ddcci.title == "Local Dimming")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "OverClock")//没用此字段
                {
                    _ddcci.current = 0;
                }

                if (_ddcci.title == "Light Enhance")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "Color Enhance")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "Dark Enhance")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "R Saturation")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "R Hue")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "G Saturation")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "G Hue")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "B Saturation")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "B Hue")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "C Saturation")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "C Hue")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "M Saturation")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "M Hue")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "Y Saturation")//没用此字段
                {
                    _ddcci.current = 0;
                }
                if (_ddcci.title == "Y Hue")//没用此字段
                {
                    _ddcci.current = 0;
                }

                // Uses cur_picture_mode rather than a snapshot field, so a mode reset above is
                // shown as 0.
                if (_ddcci.title == "Current Picture")
                {
                    _ddcci.current = cur_picture_mode;
                }
                // Entries are added in template order, so each entry's index equals its DDCBase
                // index. The index-55 check below depends on that.
                m_monitor_ddc.Add(_ddcci);
            }




            // The new list replaces the device's previous monitor_ddc entirely.
            A_MonitorDev.monitor_ddc = m_monitor_ddc;
            // Entry 55 is read as the current picture mode, so DDCBase must have at least 56
            // entries or the indexer throws ArgumentOutOfRangeException. Fill6Axi runs only when
            // that value equals the group's trigger value. Here the trigger is 8, which is Custom
            // in FillPicture's list for this group.
            if ((A_MonitorDev.Soc_model == "CO49DQ") || (A_MonitorDev.Soc_model == "MO34WQC")
                        || ((A_MonitorDev.Soc_model) == "MO34WQC2")
                        || (A_MonitorDev.Soc_model == "FO32U2") || (A_MonitorDev.Soc_model == "FO32U2P")
                        || (A_MonitorDev.Soc_model == "FO27Q3"))
            {
                if (A_MonitorDev.monitor_ddc[55].current ==8)
                {
                    Fill6Axi(ref A_MonitorDev);
                }
            }
            else if ((A_MonitorDev.AOR_GBT_flag == 0))
            {
                // Groups are tested in order, so a six-model-group device never reaches the flag
                // tests. For flag 0 the trigger is 7. A device outside the group whose flag is
                // neither 0 nor 1 never calls Fill6Axi.
                if (A_MonitorDev.monitor_ddc[55].current == 7)//picrue mode current value
                {
                    Fill6Axi(ref A_MonitorDev);
                }

            }
            else if ((A_MonitorDev.AOR_GBT_flag == 1))
            {
                if (A_MonitorDev.monitor_ddc[55].current == 6)//picrue mode current value
                {
                    Fill6Axi(ref A_MonitorDev);
                }
            }
        }

        // 通过A_MonitorDet.Soc_model映射，获得对应机型的Scaler
        public int ModelMapScaler(string Model)
        {
            // Exact, case-sensitive lookup: 0 for the first set of model strings, 1 for the
            // second, and -1 for anything else, null included, because a null string in a switch
            // goes to default. Near-identical variants can differ: "G32QC A_1" gives 0 while
            // "G32QC A_2" gives 1. Several models handled elsewhere in this class, such as the
            // six-model group and FO42U, are not listed and get -1, so callers must handle that
            // value.
            switch (Model)
            {
                case "FI25F":
                    {
                        return 0;
                    }
                case "G27F":
                    {
                        return 0;
                    }
                case "G27Q":
                    {
                        return 0;
                    }
                
                case "M27F":
                    {
                        return 0;
                    }
                case "M27Q":
                    {
                        return 0;
                    }
                case "G27FC V2":
                    {
                        return 0;
                    }
                case "M27FC":
                    {
                        return 0;
                    }
                case "M27QC":
                    {
                        return 0;
                    }
                case "M27F A":
                    {
                        return 0;
                    }
                case "M27Q X":
                    {
                        return 0;
                    } 
                case "M27Q X_1":
                    {
                        return 0;
                    } 
                case "G27FC A":
                    {
                        return 0;
                    }
                case "G27FC A_1":
                    {
                        return 0;
                    }
                    case "G27FC A_2":
                    {
                        return 0;
                    }
                case "G27QC A":
                    {
                        return 0;
                    } 
                case "G27QC A_1":
                    {
                        return 0;
                    }
                case "G24F":
                    {
                        return 0;
                    }
                case "G24F 2":
                    {
                        return 0;
                    }
                case "G24F 2_1":
                    {
                        return 0;
                    }
                case "G32QC A":
                    {
                        return 0;
                    }
                case "G32QC A_1":
                    {
                        return 0;
                    }

                // From here to the default, every listed model returns 1.
                case "FI32Q":
                    {
                        return 1;
                    }
                case "FI32U":
                    {
                        return 1;
                    }
                case "FI32Q X":
                    {
                        return 1;
                    }
                
                case "FV43U":
                    {
                        return 1;
                    }
                case "FO48U":
                    {
                        return 1;
                    }
                case "FI27Q-X":
                    {
                        return 1;
                    }
                case "M28U":
                    {
                        return 1;
                    }
                case "M27U":
                    {
                        return 1;
                    }
                case "M32Q":
                    {
                        return 1;
                    }
                case "M32U":
                    {
                        return 1;
                    }
                case "M32U_1":
                    {
                        return 1;
                    }
                case "M32UC":
                    {
                        return 1;
                    }
                case "M32QC":
                    {
                        return 1;
                    }
                    
                case "M34WQ":
                    {
                        return 1;
                    }
                case "G32QC A_2":
                    {
                        return 1;
                    }
                // -1 marks a model with no mapping.
                default:
                    {
                        return -1;
                    }
            }
        }

        // 映射品牌类型(0/1)
        public int ModelMapAorG(string Model)
        {
            // Returns 0 for the sixteen listed model strings and 1 for everything else, including
            // null, empty or misspelled names, so any unknown model is classed as 1. Its two
            // results are the same 0 and 1 that the fill methods above compare AOR_GBT_flag
            // against.
            switch (Model)
            {
                case "FI25F":
                    {
                        return 0;
                    }
                case "FI27Q":
                    {
                        return 0;
                    }
                case "FI27Q-P":
                    {
                        return 0;
                    }
                case "FI32Q":
                    {
                        return 0;
                    }
                case "FI32U":
                    {
                        return 0;
                    }
                case "FI32Q X":
                    {
                        return 0;
                    }
                
                case "FV43U":
                    {
                        return 0;
                    }
                case "FO48U":
                    {
                        return 0;
                    }
                case "FO42U":
                    {
                        return 0;
                    }
                case "FI27Q-X":
                    {
                        return 0;
                    }
                
                case "CO49DQ":
                    {
                        return 0;
                    }

                case "MO34WQC":
                    {
                        return 0;
                    }
                case "MO34WQC2":
                    {
                        return 0;
                    }
                case "FO32U2":
                    {
                        return 0;
                    }
                case "FO32U2P":
                    {
                        return 0;
                    }
                case "FO27Q3":
                    {
                        return 0;
                    }
                   
                // Because the default is 1, a new model that should map to 0 needs its own case
                // here.
                default:
                    {
                        return 1;
                    }
            }
        }

        // 映射快捷键类型[0-7]
        public int QuickSWType(string Model)
        {
            // Exact-match lookup from a model string to a number from 0 to 7. The order of the
            // cases has no effect, since C# rejects duplicate labels; the two type-0 models placed
            // further down still return 0. The default is also 0, so from the result alone an
            // unlisted or null model cannot be told apart from a listed type-0 model.
            switch (Model)
            {
                case "G27F":
                    {
                        return 0;
                    }
                case "G27Q":
                    {
                        return 0;
                    }
                case "G27FC V2":
                    {
                        return 0;
                    }
                case "G27FC A":
                    {
                        return 0;
                    }
                case "G27QC A_1":
                    {
                        return 0;
                    }
                   
                case "G32QC A":
                    {
                        return 0;
                    }
                case "G32QC A_1":
                    {
                        return 0;
                    }
                case "G32QC A_2":
                    {
                        return 0;
                    }
                   
                case "M27F A":
                    {
                        return 0;
                    }
                    
                    
                case "M27Q":
                    {
                        return 0;
                    }
                case "M34WQ":
                    {
                        return 0;
                    }
                case "M32Q":
                    {
                        return 0;
                    }
                    

                // The cases from here to the next group return type 1.
                case "M27F":
                    {
                        return 1;
                    }
                case "M27FC":
                    {
                        return 1;
                    }
                case "M27QC":
                    {
                        return 1;
                    }
                case "M27Q X":
                    {
                        return 1;
                    }
                case "M27Q X_1":
                    {
                        return 1;
                    }
                case "FI32Q X":
                    {
                        return 1;
                    }
               
                case "M27U":
                    {
                        return 1;
                    }
                case "M32U_1":
                    {
                        return 1;
                    }
                
                
                case "M32QC":
                    {
                        return 1;
                    }
                case "M32UC":
                    {
                        return 1;
                    }
                   

                // Types 2 and 3 each cover a short list of models.
                case "FI32Q":
                    {
                        return 2;
                    }
                case "FI32U":
                    {
                        return 2;
                    }
                
                
                case "M32U":
                    {
                        return 2;
                    }
                case "M28U":
                    {
                        return 2;
                    }
                    
                // FV43U and FO48U share type 3. They are also the two models FillDDCBase treats
                // specially for PIP/PBP and KVM.
                case "FV43U":
                    {
                        return 3;
                    }
                case "FO48U":
                    {
                        return 3;
                    }
                    
                case "FO42U":
                    {
                        return 4;
                    }
                case "CO49DQ":
                    {
                        return 4;
                    }
                    

                
                case "MO34WQC":
                    {
                        return 4;
                    }
                case "MO34WQC2":
                    {
                        return 4;
                    }
                    
                     

               
                case "FI27Q-X":
                    {
                        return 0;
                    }
                case "FI25F":
                    {
                        return 0;
                    }
               
                
                
                // Type 6 covers the nine-model group that FillPicture and FillDDCBase also single
                // out.
                case "GS27F":
                    {
                        return 6;
                    }
                case "GS27FC":
                    {
                        return 6;
                    }
                case "GS27Q":
                    {
                        return 6;
                    }
                case "GS27QA":
                    {
                        return 6;
                    }
                case "GS27Q X":
                    {
                        return 6;
                    }
                case "GS27QC":
                    {
                        return 6;
                    }
                case "GS32Q":
                    {
                        return 6;
                    }
                case "GS32QC":
                    {
                        return 6;
                    }
                case "GS34WQC":
                    {
                        return 6;
                    }
               
                case "FO32U2":
                    {
                        return 7;
                    }
                case "FO32U2P":
                    {
                        return 7;
                    }
                case "FO27Q3":
                    {
                        return 7;
                    }
               
                // Type 5 is placed last but, like every case, matches regardless of its position.
                case "G24F":
                    {
                        return 5;
                    }
                case "G24F 2":
                    {
                        return 5;
                    }
                case "G24F 2_1":
                    {
                        return 5;
                    }
                    

                // Unlisted models fall back to 0, the same value as the first listed group.
                default:
                    return 0;
            }
        }
    }
}
