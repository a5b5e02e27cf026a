using System.Windows.Media;

namespace QUALAFEN
{
    /// <summary>
    /// One gaming profile: the six built-in picture modes (tag 0 to 5) and the user profiles (tag
    /// 6 on) kept in the profile XML file. Every value is kept as the text stored in the file.
    /// </summary>
    public struct GamingPage
    {
        public string tag;
        public string PageTitle;
        public string icon;
        public string Link_AP_Name;
        public string Brightness;
        public string Contrast;
        public string Sharpness;
        public string SuperResolution;
        public string LowBlueLight;
        public string BlackEQ;
        public string ColorTemp;
        public string Gamma;
        public string ColorVibrance;
        public string Overdrive;
        public string Dyac;
        public string FreeSync;
        public string Crosshair_index;
        public string PIP_PBP_On;
        public string PBPSource;
        public string DisplaySW;
        public string AudioSW;
        public string PIPSize;
        public string PIPLOcation;
        public string DashBoardOn;
        public string DashBoardLocation;
        public string RereshRate;
        public string GamingTimerOn;
        public string GamingCounterOn;
        public string CountUPDown;
        public string Minute;
        public string Second;
        public string SelteviaLocation;
        public string MouseDPI;
        public string CPUFan;
        public string CPUFreq;
        public string CPUTemp;
        public string CPUUsage;
        public string GPUFan;
        public string GPUFreq;
        public string GPUTemp;
        public string GPUUsage;
    }

    /// <summary>
    /// One row of the user profile list (XHDList). tag0 is the profile index (row + 6); the
    /// strings press, enable_flag and KB0_Vis are bound as they are.
    /// </summary>
    public class KBBtnStyle_Sel
    {
        public string KB_Title { get; set; }
        public Brush KB_poly { get; set; }
        public string icon { get; set; }
        public string press { get; set; }
        public string tag0 { get; set; }
        public string enable_flag { get; set; } = "true";
        public string tip { get; set; }
        public string KB0_Vis { get; set; } = "Visible";
    }

    /// <summary>
    /// Picture mode values of the monitor (register E0 2C).
    /// </summary>
    public enum Select_btn
    {
        Standard = 0,
        FPS = 1,
        RTS = 2,
        Movie = 3,
        Reader = 4,
        sRGB = 5
    }
}
