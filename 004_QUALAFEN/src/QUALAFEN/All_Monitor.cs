using System;
using System.Collections.Generic;

namespace QUALAFEN
{
    /// <summary>
    /// One supported monitor found by GetWindowsDisplay, with the bridge it is reached through:
    /// via_or_realtek 0 is the VIA USB bridge (via_dev_handle), 1 the Realtek HID bridge
    /// (realtek_handle), 2 the Genesys hub (genesys_handle). A handle of -1 means none.
    /// </summary>
    public struct All_Monitor
    {
        public string win_name;
        public string ID_Map_model;
        public Display_Model_Freq SELTEVIAMonitorFreq;
        public int Resolution_Index;
        public int Current_Freq;
        public int via_or_realtek;
        public IntPtr via_dev_handle;
        public int realtek_handle;
        public int genesys_handle;
        public string Soc_model;
        public ushort Soc_num;
    }

    /// <summary>
    /// The Windows display a monitor is attached to and its distinct modes.
    /// </summary>
    public class Display_Model_Freq
    {
        public string DisplayName;
        public string ddDeviceName;
        public List<Resulution_Freq> Res_Freq;
        public int Resolution_Index;
    }

    /// <summary>
    /// One display mode; iMode is its EnumDisplaySettings index.
    /// </summary>
    public class Resulution_Freq
    {
        public int iMode;
        public int width;
        public int height;
        public int bit;
        public int freq;
    }

    /// <summary>
    /// The modes of the current monitor that run at one refresh rate.
    /// </summary>
    public class Freq_Resoultion_UI
    {
        public int freq;
        public List<Resulution_Freq> Res_Freq = new List<Resulution_Freq>();
    }

    /// <summary>
    /// Registry application name and the monitor IDs that GetWindowsDisplay reads from the
    /// monitor's PnP DeviceID.
    /// </summary>
    public static class AjustItem
    {
        public const string OSDSidekick = "OSDSidekick";
        public const string IXTELIO2401 = "GBT2401";
        public const string IXTELIO2402 = "GBT2402";
        public const string IXTELIO2403 = "GBT2403";
        public const string IXTELIO2702 = "GBT2702";
        public const string IXTELIO2703 = "GBT2703";
        public const string IXTELIO2708 = "GBT2708";
        public const string IXTELIO2709 = "GBT2709";
        public const string IXTELIO270A = "GBT270A";
        public const string IXTELIO270C = "GBT270C";
        public const string IXTELIO270D = "GBT270D";
        public const string IXTELIO270F = "GBT270F";
        public const string IXTELIO2713 = "GBT2713";
        public const string IXTELIO2715 = "GBT2715";
        public const string IXTELIO2718 = "GBT2718";
        public const string IXTELIO271B = "GBT271B";
        public const string IXTELIO3203 = "GBT3203";
        public const string IXTELIO3209 = "GBT3209";
    }

    /// <summary>
    /// The monitor values read by GetCurrent_Status_50 (picture) and GetCurrent_Status_51 (the
    /// other settings), and the audio-chip modes.
    /// </summary>
    public class UIValue
    {
        public ushort CurrentBrightness;
        public ushort CurrentContrast;
        public ushort CurrentSharpness;
        public ushort CurrentSuperResolution;
        public ushort CurrentLowBlueLight;
        public ushort CurrentBlackEQ;
        public ushort CurrentColorTemperature;
        public byte CurrentGamma;
        public ushort CurrentColorVibrance;
        public ushort CurrentOverDriver;
        public ushort CurrentDyacOn;
        public ushort CurrentFreeSync;
        public ushort CurrentFirmwareVer;
        public ushort CurrentCrosshair;
        public ushort CurrentPIP_PBP_ON_OFF;
        public ushort CurrentPBPSouce;
        public ushort CurrentPBPDisplaySW;
        public ushort CurrentPBPAudioSW;
        public ushort CurrentPIPSize;
        public ushort CurrentDASHOn;
        public ushort CurrentDASHLocation;
        public ushort CurrentRefreshOn;
        public ushort CurrentGameTimer;
        public ushort CurrentGameTimer_On;
        public ushort CurrentCounter_OnOff;
        public ushort CurrentSelteviaLocation;
        public ushort CurrentInput;
        public ushort CurrentBrightnessInput;
        public ushort CurrentAudioInput;
        public ushort CurrentTrans;
        public ushort CurrentLEDIndicator;
        public ushort CurrentOSDDisplayTime;
        public ushort CurrentQuickSWUp;
        public ushort CurrentQuickSWDown;
        public ushort CurrentQuickSWLeft;
        public ushort CurrentQuickSWRight;
        public ushort CurrentNC_Level;
        public ushort CurrentENC_Mode;
        public ushort CurrentDSP_Mode;
    }

    /// <summary>
    /// Registry value ids of the headset audio chip (dllexp_GetRegValue/dllexp_SetRegValue).
    /// </summary>
    public enum WIN_REG_ID : uint
    {
        CMEDIA_VALUE_ENC_MODE = 10,
        CMEDIA_VALUE_NC_LEVEL = 11,
        CMEDIA_VALUE_DSP_MODE = 12
    }

    /// <summary>
    /// Noise-cancelling levels as stored in CMEDIA_VALUE_NC_LEVEL; NC_LEVEL_VALUE[i] holds level i.
    /// </summary>
    public enum WIN_ENC_NC : uint
    {
        ENC_NC_VERY_WEEK = 0,
        ENC_NC_WEEK = 1,
        ENC_NC_MEDIUM = 2,
        ENC_NC_STRONG = 3,
        ENC_NC_VERY_STRONG = 4
    }

    public enum NC_LEVEL : uint
    {
        NC_0 = WIN_ENC_NC.ENC_NC_VERY_WEEK,
        NC_1 = WIN_ENC_NC.ENC_NC_WEEK,
        NC_2 = WIN_ENC_NC.ENC_NC_MEDIUM,
        NC_3 = WIN_ENC_NC.ENC_NC_STRONG,
        NC_4 = WIN_ENC_NC.ENC_NC_VERY_STRONG
    }

    /// <summary>
    /// CMEDIA_VALUE_DSP_MODE: ANC_Click writes 1 for on and 3 for off.
    /// </summary>
    public enum WIN_DSP_MODE : uint
    {
        DSP_MODE_ANC_ON = 1,
        DSP_MODE_ANC_OFF = 3
    }
}
