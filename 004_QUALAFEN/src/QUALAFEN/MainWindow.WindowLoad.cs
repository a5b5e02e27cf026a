using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml;
using picker;
using System.Security.Principal;
using System.Security.AccessControl;

namespace QUALAFEN
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    /// 


    public partial class MainWindow : System.Windows.Window
    {

        
        private void AfterLoadVWork(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {

            CheckAPVer();
            CheckFWVer();

            UpdateAPTime.Content = "(" + Helper.FileAccessSet.GetAutoUpdate(AjustItem.OSDSidekick, "LastCheck") + ")";

            GetCurrentRefreshOn_show(GetUIValue.CurrentRefreshOn);
            GetCurrentCounter_OnOff_show(GetUIValue.CurrentCounter_OnOff);
            GetCurrentGameTimer_On_show(GetUIValue.CurrentGameTimer_On);
            GetCurrentSelteviaLocation_show(GetUIValue.CurrentSelteviaLocation);
            GetCurrentAudioInput_show(GetUIValue.CurrentAudioInput);
            GetCurrentBlackEQ_show(GetUIValue.CurrentBlackEQ);
            GetCurrentBrightness_show(GetUIValue.CurrentBrightness);
            GetCurrentBrightnessInput_show(GetUIValue.CurrentBrightnessInput);
            GetCurrentColorVibrance_show(GetUIValue.CurrentColorVibrance);
            GetCurrentColorTemperature_show(GetUIValue.CurrentColorTemperature);
            GetCurrentContrast_show(GetUIValue.CurrentContrast);
            GetCurrentCrosshair_show(GetUIValue.CurrentCrosshair);

            current_crosshair_index =GetUIValue.CurrentCrosshair;
            Show_Crosshair(GetUIValue.CurrentCrosshair);

            GetCurrentDASHLocation_show(GetUIValue.CurrentDASHLocation);
            GetCurrentDyacOn_show(GetUIValue.CurrentDyacOn);
            GetCurrentFreeSync_show(GetUIValue.CurrentFreeSync);
            GetCurrentFirmwareVer_show(GetUIValue.CurrentFirmwareVer);
            GetCurrentGamma_show(GetUIValue.CurrentGamma);
            GetCurrentGameTimer_show(GetUIValue.CurrentGameTimer);
            ShowInput(GetUIValue.CurrentInput);
            GetCurrentLEDIndicator_show(GetUIValue.CurrentLEDIndicator);
            GetCurrentLowBlueLight_show(GetUIValue.CurrentLowBlueLight);
            GetCurrentSuperResolution_show(GetUIValue.CurrentSuperResolution);
            GetCurrentOverDriver_show(GetUIValue.CurrentOverDriver);
            GetCurrentOSDDisplayTime_show(GetUIValue.CurrentOSDDisplayTime);
            if (Monitor_Model == AjustItem.IXTELIO2708 || Monitor_Model == AjustItem.IXTELIO270A || Monitor_Model == AjustItem.IXTELIO2709 || Monitor_Model == AjustItem.IXTELIO270C || Monitor_Model == AjustItem.IXTELIO270F || Monitor_Model == AjustItem.IXTELIO2715 || Monitor_Model == AjustItem.IXTELIO3203
                || Monitor_Model == AjustItem.IXTELIO2402 || Monitor_Model == AjustItem.IXTELIO2403 || Monitor_Model == AjustItem.IXTELIO271B)
            {
                GetCurrentPIP_PBP_ON_OFF_show(0);
            }
            else
            {
                GetCurrentPIP_PBP_ON_OFF_show(GetUIValue.CurrentPIP_PBP_ON_OFF);
            }
            GetCurrentPBPSouce_show(GetUIValue.CurrentPBPSouce);
            GetCurrentPBPDisplaySW_show(GetUIValue.CurrentPBPDisplaySW);
            GetCurrentPBPAudioSW_show(GetUIValue.CurrentPBPAudioSW);
            GetCurrentPIPSize_show(GetUIValue.CurrentPIPSize);
            GetCurrentQuickSWUp_show(GetUIValue.CurrentQuickSWUp);
            GetCurrentQuickSWDown_show(GetUIValue.CurrentQuickSWDown);
            GetCurrentQuickSWRight_show(GetUIValue.CurrentQuickSWRight);
            GetCurrentQuickSWLeft_show(GetUIValue.CurrentQuickSWLeft);
            GetCurrentSharpness_show(GetUIValue.CurrentSharpness);
            GetCurrentTrans_show(GetUIValue.CurrentTrans);
            GetCurrentSuperResolution_show(GetUIValue.CurrentSuperResolution);

            if (HDR_Flag == 1)
            {
                HDR_Disable1.Visibility = Visibility.Visible;
                TransBorder.Visibility = Visibility.Visible;

                PIP_PBP_ON_off.Background = Col_Sel.Foreground;
                PIP_PBP_ON_off.Opacity = 1;
                PIP_PBP_ON_on.Background = Col_Sel.Background;
                PIP_PBP_ON_on.Opacity = 0.4;
                pip_label.Foreground = System.Windows.Media.Brushes.White;
                PIP_PBP_on_off_flag = 0;
                CurrentPage.PIP_PBP_On = "0";

                PBP_OnOff.IsEnabled = false;
                PBPSource.IsEnabled = false;
                PBP_OnOff.Background = Col_Sel.Background;
#if _WIN64
                PIP_OnOff.IsEnabled = false;
                DisplaySW.IsEnabled = false;
                AudioSW.IsEnabled = false;
                PIP_Size.IsEnabled = false;
                PIP_Location.IsEnabled = false;

#else
                PIP_OnOff.IsEnabled = false;
                DisplaySW.IsEnabled = false;
                AudioSW.IsEnabled = false;
                PIP_Size.IsEnabled = false;
                PIP_Location.IsEnabled = false;

#endif
                PIP_OnOff.Background = Col_Sel.Background;

                TransBorder.Visibility = Visibility.Visible;
            }
            else
            {
                HDR_Disable1.Visibility = Visibility.Hidden;
             
            }
            if(Monitor_Model==AjustItem.IXTELIO2702 || Monitor_Model == AjustItem.IXTELIO2703)
            {
                HDR_Disable1.Visibility = Visibility.Visible;
                TransBorder.Visibility = Visibility.Visible;
            }




            if (sRGB_select == 1)
            {
                sRGB_cover.Visibility = Visibility.Visible;
                sRGB_cover3.Visibility = Visibility.Visible;

                if (Monitor_Model == AjustItem.IXTELIO2713 || Monitor_Model == AjustItem.IXTELIO2718 || Monitor_Model == AjustItem.IXTELIO270D || Monitor_Model == AjustItem.IXTELIO2403 || Monitor_Model == AjustItem.IXTELIO3209)
                {
                    sRGB_cover4.Visibility = Visibility.Visible;
                }
                else
                {
                    sRGB_cover4.Visibility = Visibility.Hidden;
                }


            }
            else
            {
                sRGB_cover.Visibility = Visibility.Hidden;
                sRGB_cover3.Visibility = Visibility.Hidden;
                sRGB_cover4.Visibility = Visibility.Hidden;
            }

            GetCurrentDASHOn_show(GetUIValue.CurrentDASHOn);
            GetUIValue.CurrentNC_Level = (ushort)NC_LEVEL.NC_3;
            dllexp_SetRegValue(11, NC_LEVEL_VALUE[3]);
            Set_NCLevelKey("3");
            dllexp_SetRegValue(10, 2);
            Set_ENCKey("2");
            GetUIValue.CurrentENC_Mode = (ushort)GetCurrentENC_MODE();
            GetCurrentNC_LEVEL_show(GetUIValue.CurrentNC_Level);
            GetCurrentENC_MODE_show(GetUIValue.CurrentENC_Mode);
            GetCurrentDSP_MODE_show(GetUIValue.CurrentDSP_Mode);
            


            int filter_type = GetCurrentPictureMode();           

            if (filter_type < 6)
            {                
                switch (filter_type)
                {
                    case (int)Select_btn.FPS:
                        Current_Press = 0;
                        Modify_Index = Current_Press;
                        break;
                    case (int)Select_btn.RTS:
                        Current_Press = 1;
                        Modify_Index = Current_Press;
                        break;
                    case (int)Select_btn.Movie:
                        Current_Press = 2;
                        Modify_Index = Current_Press;
                        break;
                    case (int)Select_btn.Reader:
                        Current_Press = 3;
                        Modify_Index = Current_Press;
                        break;
                    case (int)Select_btn.Standard:
                        Current_Press = 4;
                        Modify_Index = Current_Press;
                        break;
                    case (int)Select_btn.sRGB:
                        Current_Press = 5;
                        Modify_Index = Current_Press;
                        sRGB_select = 1;
                        break;
                    default:
                        break;
                }
                /*--------------------Load EXE------------------*/
                GamingPage Temp_page = new GamingPage();
                Temp_page = GamingProfile[Current_Press];
                CurrentPage = Temp_page;
                user_select_file = Temp_page.Link_AP_Name;
                LinkAP_EXE.Text = GetEXE(user_select_file);
                exe_file_name = LinkAP_EXE.Text.ToString();
               
            }


            if (MonitorDev[Current_Monitor_Index].Soc_model[0] == 'M')
            {
                BC_Enable = GetCurrentBC_Enable();
                if (BC_Enable == 1)
                {
                    Show_KVM_W();
                    if (GetCurrentBC() == 1)
                    {                      
                        TypeB_img.Source = TypeB_Dis;
                        TypeB_cnt_img.Source = KVM_Dis;

                        TypeC_img.Source = TypeC_EN;
                        TypeC_cnt_img.Source = KVM_EN;
                    }
                    else if (GetCurrentBC() == 0)
                    {                        
                        TypeB_img.Source = TypeB_EN;
                        TypeB_cnt_img.Source = KVM_EN;

                        TypeC_img.Source = TypeC_Dis;
                        TypeC_cnt_img.Source = KVM_Dis;
                    }
                }
                else
                {
                    TypeB_img.Source = TypeB_Dis;
                    TypeB_cnt_img.Source = KVM_Dis;
                    TypeC_img.Source = TypeC_Dis;
                    TypeC_cnt_img.Source = KVM_Dis;
                }
            }






            string str_temp = "C";
            string soc_name_temp = str_temp + MonitorDev[Current_Monitor_Index].Soc_num.ToString();

            string full_path_temp = System.IO.Path.Combine(CurrentPath, soc_name_temp);


            if (MonitorDev[Current_Monitor_Index].Soc_num != 0 && MonitorDev[Current_Monitor_Index].Soc_num <= MonitorDev.Count)
            {

                Cross1_img.Visibility = Visibility.Hidden;
                Cross2_img.Visibility = Visibility.Hidden;
                Cross3_img.Visibility = Visibility.Hidden;
                Cross1.Visibility = Visibility.Visible;
                cro1.Visibility = Visibility.Visible;
                Cross2.Visibility = Visibility.Visible;
                cro2.Visibility = Visibility.Visible;
                Cross3.Visibility = Visibility.Visible;
                cro3.Visibility = Visibility.Visible;
            }
            else
            {
                Cross1.Visibility = Visibility.Hidden;
                cro1.Visibility = Visibility.Hidden;
                Cross2.Visibility = Visibility.Hidden;
                cro2.Visibility = Visibility.Hidden;
                Cross3.Visibility = Visibility.Hidden;
                cro3.Visibility = Visibility.Hidden;

                Cross1_img.Visibility = Visibility.Visible;
                Cross2_img.Visibility = Visibility.Visible;
                Cross3_img.Visibility = Visibility.Visible;
            }


            if (MonitorDev[Current_Monitor_Index].Soc_num != 0 && MonitorDev[Current_Monitor_Index].Soc_num <= MonitorDev.Count)
            {

                cross_image_temp.Source = cross_def_img;
                cross_image_temp2.Source = cross_def_img;
                cross_image_temp3.Source = cross_def_img;

                string full_soc_path = CurrentPath + soc_name_temp + "\\";


                if (System.IO.File.Exists(full_soc_path + "Cross1" + ".png"))
                {
                    cross_image_temp.Source = LoadImage(full_soc_path + "Cross1" + ".png");
                } else if (System.IO.File.Exists(full_soc_path + "Cross1_1" + ".png"))
                {
                    cross_image_temp.Source = LoadImage(full_soc_path + "Cross1_1" + ".png");
                }

                if (System.IO.File.Exists(full_soc_path + "Cross2" + ".png"))
                {
                    cross_image_temp2.Source = LoadImage(full_soc_path + "Cross2" + ".png");
                } else if (System.IO.File.Exists(full_soc_path + "Cross2_1" + ".png"))
                {
                    cross_image_temp2.Source = LoadImage(full_soc_path + "Cross2_1" + ".png");
                }




                if (System.IO.File.Exists(full_soc_path + "Cross3" + ".png"))
                {
                    cross_image_temp3.Source = LoadImage(full_soc_path + "Cross3" + ".png");
                } else if (System.IO.File.Exists(full_soc_path + "Cross3_1" + ".png"))
                {
                    cross_image_temp3.Source = LoadImage(full_soc_path + "Cross3_1" + ".png");
                }


            }


            currentpage_load_finish = 1;

            if (Current_Press != -1)
            {
                Modify_Index = Current_Press;
            }
            else
            {
                Modify_Index = 0;
            }


            program_start_flag = 1;
            LoadHotKeyXML();


            string ver = Helper.FileAccessSet.GetRegVersion(AjustItem.OSDSidekick, "Version");
            SoftwareBuild.Content = (ver);

            RegistryKey startKey = Registry.LocalMachine;
            string subSoftwareKey = @"Software\Norrano\AppCenter\Apinfo\OSDSidekick";

            try
            {
                startKey = startKey.OpenSubKey(subSoftwareKey, true);

                if (startKey != null)
                {
                    startKey.SetValue("dl_Server", @"http://download.example/FileList/Swhttp/LiveUpdate4/");
                }
            }



            catch (Exception)
            {


            }
            finally
            {
                if(startKey != null)
                {
                    startKey.Close();
                }
                

            }

            Loading.Visibility = Visibility.Hidden;

            try
            {
                LogWriter.LogWrite("read cmedia start ");
                /*--------NC---------*/
                GetUIValue.CurrentNC_Level = (ushort)GetCurrentNC_LEVEL();
                LogWriter.LogWrite("read cmedia level ");
                /*--------ENC--------*/
                GetUIValue.CurrentENC_Mode = (ushort)GetCurrentENC_MODE();
                LogWriter.LogWrite("read cmedia mode ");
                GetUIValue.CurrentDSP_Mode = (ushort)GetCurrentDSP_MODE();
                LogWriter.LogWrite("read cmedia dsp ");
            }
            catch
            {
                Loading.Visibility = Visibility.Hidden;
            }




        }
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            switch (Monitor_Model)
            {
                case AjustItem.IXTELIO2401:
                    break;
                default:
                    //Try to link Device :try to link OSD  HERE
                    Button_Click_0(null, null);
                    /*--------------------------------------------------------------*/

                    string bEnableAutoupdate = Helper.FileAccessSet.GetAutoUpdate(AjustItem.OSDSidekick, "AutoUpdate");  //1:on 0:off

                    if (bEnableAutoupdate == "1")
                    {
                        AutoUpdate_on.Background = Col_Sel.Foreground;
                        AutoUpdate_off.Background = Col_Sel.Background;

                        Helper.FileAccessSet.SetAutoUpdate(AjustItem.OSDSidekick, "AutoUpdate", "1");

                        AP_LiveUpdate_Click(null, null);

                    }
                    else
                    {
                        AutoUpdate_on.Background = Col_Sel.Background;
                        AutoUpdate_off.Background = Col_Sel.Foreground;
                        Helper.FileAccessSet.SetAutoUpdate(AjustItem.OSDSidekick, "AutoUpdate", "0");
                    }



                    Gaming_btn.Foreground = System.Windows.Media.Brushes.White;
                    Gaming_btn.Background = Col_Sel.Foreground;

                    Gaming_btn.IsEnabled = false;
                    Gaming_btn.Focus();

                    Gaming_Page.Visibility = Visibility.Visible;
                    SelteviaKey_Page.Visibility = Visibility.Hidden;
                    Monitor_Page.Visibility = Visibility.Hidden;
                    About_Page.Visibility = Visibility.Hidden;
                    KVM_Page.Visibility = Visibility.Hidden;

                    _windowHandle = new WindowInteropHelper(this).Handle;
                    _source = HwndSource.FromHwnd(_windowHandle);
                    _source.AddHook(HwndHook);

                    LoadProfileXML();


                    Standard_txt.Content = (Lang_Obj.Get_Lang_Resource("tStandard"));
                    FPS_txt.Content = (Lang_Obj.Get_Lang_Resource("tFPS"));
                    RTS_txt.Content = (Lang_Obj.Get_Lang_Resource("tRTS_RPG"));
                    Movie_txt.Content = (Lang_Obj.Get_Lang_Resource("tMovie"));
                    Reader_txt.Content = (Lang_Obj.Get_Lang_Resource("tReader"));
#if _WIN64
                    Srgb_txt.Content = (Lang_Obj.Get_Lang_Resource("tsRGB"));

#else
                    Srgb_txt.Content = (Lang_Obj.Get_Lang_Resource("tsRGB"));
#endif
                    int filter_type = GetCurrentPictureMode();
                    switch (filter_type)
                    {

                        case 1:
                            PictureMode_Press(0);
                            break;
                        case 2:
                            PictureMode_Press(1);
                            break;
                        case 3:
                            PictureMode_Press(2);
                            break;
                        case 4:
                            PictureMode_Press(3);
                            break;
                        case 0:
                            PictureMode_Press(4);
                            break;
                        case 5:
                            PictureMode_Press(5);
                            sRGB_select = 1;
                            break;


                    }
                        
                    if(filter_type > 6)
                        KB0_text.Text = "";
                    
                    Loading.Visibility = Visibility.Visible;
                    BackgroundWorker Vworker = new BackgroundWorker();
                    Vworker.WorkerSupportsCancellation = true;
                    Vworker.WorkerReportsProgress = true;

                    Vworker.DoWork += new DoWorkEventHandler(DoLoadVWork);
                    Vworker.ProgressChanged += new ProgressChangedEventHandler(DuringLoadWork);
                    Vworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AfterLoadVWork);

                    Vworker.RunWorkerAsync();

                    break;
            }


        }



        private string GetEXE(string pathname)
        {
            if (pathname == null || pathname == "")
            {
                normal_btn.Background = normal_btn_B;
                normal_btn.Foreground = normal_btn_F;
                LinkAP.Visibility = Visibility.Visible;
                LinkAP_img.Visibility = Visibility.Hidden;
                return null;
            }
            string temp = Reverse(pathname);
            int index = temp.IndexOf("\\");        

            if (index != -1)
            {
                temp = temp.Remove(index);
            }
            temp = Reverse(temp);
            if (hook_ap_find == 1)
            {
                hook_ap_find = 0;
                return temp;
            }




            ImageSource image_temp;
            image_temp = Get_Icon(pathname);
            if (image_temp != null)
            {
                LinkAP_img.Source = image_temp;
            }
            else
            {
                LinkAP_img.Source = default_imageSource;                
            }
                        

            LinkAP.Visibility = Visibility.Hidden;
            LinkAP_img.Visibility = Visibility.Visible;

            return temp;
        }

        public void FillCurrentPage()
        {
            CurrentPage.PageTitle = add_text_title;
            string LinkAP_Ep_temp = GetEXE(user_select_file);
            LinkAP_EXE.Text = LinkAP_Ep_temp;
            CurrentPage.Link_AP_Name = user_select_file;
            CurrentPage.Brightness = Brightness_Slider.Value.ToString();
            CurrentPage.Contrast = Contrast_Slider.Value.ToString();
            CurrentPage.Sharpness = Sharpness_Slider.Value.ToString();
            CurrentPage.LowBlueLight = LowBlueLight_Slider.Value.ToString();
            CurrentPage.SuperResolution = SuperResolution_Slider.Value.ToString();
            if(BlackeQ_Slider.Value <0 )
            {
                BlackeQ_Slider.Value = 0;
            }
            CurrentPage.BlackEQ = BlackeQ_Slider.Value.ToString();

            if (Color_Slider.Value < 0)
            {
                Color_Slider.Value = 0;
            }
            CurrentPage.ColorVibrance = Color_Slider.Value.ToString();

            if (Gamma.SelectedIndex < 0)
            {
                Gamma.SelectedIndex = 0;
            }
            CurrentPage.Gamma = Gamma.SelectedIndex.ToString();

            if (Color_temp.SelectedIndex < 0)
            {
                Color_temp.SelectedIndex = 0;
            }
            CurrentPage.ColorTemp = Color_temp.SelectedIndex.ToString();

            if (Overdriver.SelectedIndex < 0)
            {
                Overdriver.SelectedIndex = 0;
            }
            CurrentPage.Overdrive = Overdriver.SelectedIndex.ToString();
            if (DyAC_OnOff_on.Background == Col_Sel.Foreground)
            {
                CurrentPage.Dyac = "1";
            }
            else
            {
                CurrentPage.Dyac = "0";
            }

            if (FreeSync_on.Background == Col_Sel.Foreground)
            {
                CurrentPage.FreeSync = "1";
            }
            else
            {
                CurrentPage.FreeSync = "0";
            }


        }

        public bool CheckXHDListConflict()
        {
            for (int i = 0; i < XHDList.Items.Count; i++)
            {
                if (i != (Modify_Index - 6))
                {
                    KBBtnStyle_Sel temp;
                    temp = new KBBtnStyle_Sel();
                    temp = (KBBtnStyle_Sel)XHDList.Items[i];

                    if (temp.KB_Title == add_text_title)
                    {
                        return true;
                    }

                }
            }
            return false;
        }
        private void DisplayNodes_Sub(XmlNode node)
        {
            GamingPage temp;
            temp = new GamingPage();


            KBBtnStyle_Sel temp_style = new KBBtnStyle_Sel();

            XmlNodeList list = node.ChildNodes;

            foreach (XmlNode n in list)
            {

                string str = n.Name;
                switch (str)
                {
                    case "PageTitle":
                        temp.PageTitle = n.InnerText;
                        break;
                    case "Brightness":
                        temp.Brightness = n.InnerText;
                        break;
                    case "Contrast":
                        temp.Contrast = n.InnerText;
                        break;
                    case "Sharpness":
                        temp.Sharpness = n.InnerText;
                        break;
                    case "BlackEQ":
                        temp.BlackEQ = n.InnerText;
                        break;
                    case "ColorVibrance":
                        temp.ColorVibrance = n.InnerText;
                        break;
                    case "LowBlueLight":
                        temp.LowBlueLight = n.InnerText;
                        break;
                    case "Gamma":
                        temp.Gamma = n.InnerText;
                        break;
                    case "ColorTemperature":
                        temp.ColorTemp = n.InnerText;
                        break;
                    case "OverDrive":
                        temp.Overdrive = n.InnerText;
                        break;
                    case "Dyac":
                        temp.Dyac = n.InnerText;
                        break;
                    case "FreeSync":
                        temp.FreeSync = n.InnerText;
                        break;
                    case "CrosshairIndex":
                        temp.Crosshair_index = n.InnerText;
                        break;

                    case "SuperResolution":

                        if (n.InnerText == null || n.InnerText == "")
                            n.InnerText = "0";

                        temp.SuperResolution = n.InnerText;
                        break;

                    case "PIP_PBP_ON":
                        temp.PIP_PBP_On = n.InnerText;
                        break;

                    case "PBPSource":
                        temp.PBPSource = n.InnerText;
                        break;
                    case "PIPSize":
                        temp.PIPSize = n.InnerText;
                        break;
                    case "PIPLocation":
                        temp.PIPLOcation = n.InnerText;
                        break;
                    case "DisplySW":
                        temp.DisplaySW = n.InnerText;
                        break;
                    case "AudioSW":
                        temp.AudioSW = n.InnerText;
                        break;




                    /*---- Dash Board ------------------*/
                    case "DashBoardOn":
                        temp.DashBoardOn = n.InnerText;
                        break;
                    case "DashBoardLocation":
                        temp.DashBoardLocation = n.InnerText;
                        break;
                    case "CPUFreq":
                        temp.CPUFreq = n.InnerText;
                        break;
                    case "CPUTemp":
                        temp.CPUTemp = n.InnerText;
                        break;
                    case "CPUFan":
                        temp.CPUFan = n.InnerText;
                        break;
                    case "CPUUsage":
                        temp.CPUUsage = n.InnerText;
                        break;

                    case "GPUFreq":
                        temp.GPUFreq = n.InnerText;
                        break;
                    case "GPUTemp":
                        temp.GPUTemp = n.InnerText;
                        break;
                    case "GPUFan":
                        temp.GPUFan = n.InnerText;
                        break;
                    case "GPUUsage":
                        temp.GPUUsage = n.InnerText;
                        break;
                    case "MouseDPI":
                        temp.MouseDPI = n.InnerText;
                        break;
                    case "RefreshRate":
                        temp.RereshRate = n.InnerText;
                        break;

                    /*---- Game Timer ------------------*/
                    case "GamingTimerOn":
                        temp.GamingTimerOn = n.InnerText;
                        break;
                    case "CountUpDown":
                        temp.CountUPDown = n.InnerText;
                        break;
                    case "Minute":
                        temp.Minute = n.InnerText;
                        break;
                    case "Second":
                        temp.Second = n.InnerText;
                        break;

                    /*---- Frame Counter ------------------*/
                    case "GamingCounterOn":
                        temp.GamingCounterOn = n.InnerText;
                        break;
                    case "SelteviaLocation":
                        temp.SelteviaLocation = n.InnerText;
                        break;
                    case "LinkAP":
                        temp.Link_AP_Name = n.InnerText;
                        break;


                    case "icon":
                        temp.icon = n.InnerText;
                        break;
                    case "tag":
                        temp.tag = n.InnerText;

                        switch (temp.tag)
                        {
                            case "0":
                                temp.PageTitle = Lang_Obj.Get_Lang_Resource("tFPS");
                                break;
                            case "1":
                                temp.PageTitle = Lang_Obj.Get_Lang_Resource("tRTS_RPG");
                                break;
                            case "2":
                                temp.PageTitle = Lang_Obj.Get_Lang_Resource("tMovie");
                                break;
                            case "3":
                                temp.PageTitle = Lang_Obj.Get_Lang_Resource("tReader");
                                break;
                            case "4":
                                temp.PageTitle = Lang_Obj.Get_Lang_Resource("tStandard");
                                break;
                            case "5":
                                temp.PageTitle = Lang_Obj.Get_Lang_Resource("tsRGB");
                                break;

                        }
                        break;


                }

            }
            temp_style.KB_Title = temp.PageTitle;
            add_text_title = temp_style.KB_Title;
            if (temp.icon == "" || temp.icon == null)
            {
                temp_style.icon = @"pack://application:,,,/Images/DefaultImg.png";
            }
            else
            {
                temp_style.icon = temp.icon;
            }
            temp_style.tag0 = profile_index.ToString();

            temp_style.tip = Lang_Obj.Get_Lang_Resource("profile_export");

            int int_tag0 = Convert.ToInt32(temp_style.tag0);

            if (int_tag0 >= 6)
            {
                XHDList.Items.Add(temp_style);
                XHDList.Items.Refresh();
            }

            GamingProfile.Add(temp);


        }


        private void DisplayNodes(XmlNode node)
        {

            if (node.NodeType == XmlNodeType.Text)
            {
                Console.WriteLine("Type = [" + node.NodeType + "] Value = " + node.Value);
            }
            else
            {
                Console.WriteLine("Type = [" + node.NodeType + "] Name = " + node.Name);
            }
            if (node.Attributes != null)
            {
                XmlAttributeCollection xac = node.Attributes;
                foreach (XmlAttribute att in xac)
                {
                    Console.WriteLine("Attribute Name = " + att.Name + "; Attribute Value = " + att.Value);
                }
            }
            XmlNodeList list = node.ChildNodes;
            foreach (XmlNode n in list)
            {

                DisplayNodes_Sub(n);
                profile_index++;
                user_profile_count++;
            }
        }


        public void LoadProfileXML()
        {
            #region read xml
            try
            {
                XmlDocument doc = new XmlDocument();

                doc.Load(System.IO.Path.Combine(Environment.CurrentDirectory, gprofile_name));

                XmlNode root = doc.DocumentElement;
                DisplayNodes(root);

                WaitForProcess();
            }
            catch
            {

                if (!System.IO.File.Exists(gprofile_name))
                {
                    using (XmlWriter writer = XmlWriter.Create(gprofile_name))
                    {
                        writer.WriteStartElement("body");
                        writer.WriteEndElement();
                        writer.Flush();
                    }
                }
            }
            #endregion


        }



        private Key ConvertString2key(string key_str)
        {
            Key key_temp;
            string keyname;
            switch (key_str)
            {
                case "0":
                    keyname = "D0";
                    break;
                case "1":
                    keyname = "D1";
                    break;
                case "2":
                    keyname = "D2";
                    break;
                case "3":
                    keyname = "D3";
                    break;
                case "4":
                    keyname = "D4";
                    break;
                case "5":
                    keyname = "D5";
                    break;
                case "6":
                    keyname = "D6";
                    break;
                case "7":
                    keyname = "D7";
                    break;
                case "8":
                    keyname = "D8";
                    break;
                case "9":
                    keyname = "D9";
                    break;
                case "=":
                    keyname = "OemPlus";
                    break;
                case "-":
                    keyname = "OemMinus";
                    break;
                case "/":
                    keyname = "OemQuestion";
                    break;
                case ",":
                    keyname = "OemComma";
                    break;
                case ".":
                    keyname = "OemPeriod";
                    break;
                case "[":
                    keyname = "OemOpenBrackets";
                    break;
                case "'":
                    keyname = "OemQuotes";
                    break;
                case ";":
                    keyname = "Oem1";
                    break;
                case "`":
                    keyname = "Oem3";
                    break;
                case "]":
                    keyname = "Oem6";
                    break;
                case "+":
                    keyname = "Add";
                    break;
                case "*":
                    keyname = "Multiply";
                    break;
                case "Pad(-)":
                    keyname = "Subtract";
                    break;
                case "Pad(/)":
                    keyname = "Divide";
                    break;
                case "Pad(.)":
                    keyname = "Decimal";
                    break;
                case "\\":
                    keyname = "Oem5";
                    break;
                default:
                    keyname = key_str;
                    break;
            }

            key_temp = (Key)System.Enum.Parse(typeof(Key), keyname);


            return key_temp;
        }


    }



}
