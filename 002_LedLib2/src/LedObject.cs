/*
 * Detects the motherboard's LED hardware once, in the constructor, and then fans color, mode and
 * status calls out to whichever controllers were found. The constructor takes the model name,
 * board id and LED ids from InvkSMBCtrl, lets the non-zero TestId and TestPid values from
 * GetRegVal override them, and picks LED version 4 or 3. For version 4 it runs Initial_v4, sets
 * the intervals and handlers of the status timers, and loads speed settings by siv_Pid. Both
 * versions then run ScanPeripherals. The public methods read the flags and device objects set up
 * there. Most return 1, -1 or false when a device object is null. esy_SetColor_v4 ends a running
 * random effect, pushes one color to each external device, and then writes it to the single chip
 * path chosen by bUseIT7236, bUseIT8295 or the monocled platform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LedLib2.LED_V4;
using LedLib2.IT8295;
using LedLib2.IT8297;
using LedLib2.GBPeripheralsLedAPI;
using LedLib2.TalmeLin;
using LedLib2.ZalleRaLedDevice;
using LedLib2.GarleLixLedDevice;
using LedLib2.LedDevsUseIT8295;
using LedLib2.LedDevsUseIT8232;
using LedLib2.BrinoNo;
using Norrano.ULightingEffects.Devices;
using System.Threading;
using LedUsbDongle;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Norrano.ULightingEffects;
using System.ServiceProcess;
using LedLib2.condition;
using monocled;
using System.Management;
using System.Drawing;
using System.Timers;

namespace LedLib2
{
    public partial class LedObject
    {
        public event EventHandler<ScanPeripheralEventArgs> ScanPeripheralNotify;

        // supported extended led dev(ram,vga...)
        #region extended led dev(ram,vga...) supported flag
        public int FanBox_StartIdx { get; private set; }
        /// <summary>
        /// The constructor sets every *_StartIdx property, FanBox_StartIdx included, to -1, so -1
        /// means no start index has been assigned yet; only this class can change them.
        /// </summary>
        public int N20_StartIdx { get; private set; }
        public int AOR_Monitor_StartIdx { get; private set; }
        public int AOR_M_M4_StartIdx { get; private set; } // SELTEVIA_M equal IT8297`s Module4
        public int AOR_M_M5_StartIdx { get; private set; } // SELTEVIA_M equal IT8297`s Module5
        public int AOR_X_ATC800_StartIdx { get; private set; }
        public int AOR_X_AIO_StartIdx { get; private set; }
        public int AOR_X_208TIXEB_StartIdx { get; private set; }
        public int AOR_K_XK700_104K_StartIdx { get; private set; }
        public int AOR_K_XK700_105K_StartIdx { get; private set; }
        public int AOR_K_XK700_106K_StartIdx { get; private set; }
        public int AOR_K_XK700_109K_StartIdx { get; private set; }
        public int AOR_K_K7_104K_StartIdx { get; private set; }
        public int AOR_K_K7_105K_StartIdx { get; private set; }
        public int AOR_K_K7_106K_StartIdx { get; private set; }
        public int AOR_K_K7_109K_StartIdx { get; private set; }
        public int AOR_K_K9_104K_StartIdx { get; private set; }
        public int AOR_K_K9_105K_StartIdx { get; private set; }
        #endregion


        // a member to speed up to get VGAs` label
        #region member value     
        public int CurrentColor { get; private set; }
        /// <summary>
        /// These three flags choose the chip branch in esy_SetColor_v4. IT7236 is tested first,
        /// then IT8295, and if neither is set the monocled platform path runs. The constructor
        /// clears all three.
        /// </summary>
        public bool bUseIT7236 { get; private set; }
        public bool bUseIT8295 { get; private set; }
        public bool bUseIT8297 { get; private set; }
        /// <summary>
        /// These effect support flags start false in the constructor and are read-only from
        /// outside.
        /// </summary>
        public bool bBreathSupport { get; private set; }
        public bool bBeatSupport { get; private set; }
        public bool bAutoSupport { get; private set; }
        public bool bFlashSupport { get; private set; }
        public bool bRandomSupport { get; private set; }
        public bool bWaveSupport { get; private set; }
        public bool bDFlashSupport { get; private set; }
        public bool bWave1Support { get; private set; }
        public bool bWave2Support { get; private set; }
        /// <summary>
        /// The sync flags can be set by callers. The constructor sets the four vendor group flags
        /// (GB, Fenrotor, CM, CR) to true and every other sync flag to false. bSyncRAM gates the
        /// RAM write in esy_SetColor_v4.
        /// </summary>
        public bool bSyncVGA { get; set; }
        public bool bSyncRAM { get; set; }
        public bool bArrayCtrlSupport { get; private set; }
        public bool bSyncGBLedDevs { get; set; }
        public bool bSyncXC300W { get; set; }
        public bool bSyncXC700W { get; set; }
        public bool bSyncAC300W { get; set; }
        public bool bSyncXH300 { get; set; }
        public bool bSyncXTC700 { get; set; }
        public bool bSyncXK700 { get; set; }
        public bool bSyncXM300 { get; set; }
        public bool bSyncAK700 { get; set; }
        public bool bSyncAM300 { get; set; }
        public bool bSyncFenrotorLedDevs { get; set; }
        public bool bSyncKM780 { get; set; }
        public bool bSyncMX780 { get; set; }
        public bool bSyncCMLedDevs { get; set; }
        public bool bSyncDEV_MKeys_L { get; set; } // Mech_Keyboard_L
        public bool bSyncDEV_MKeys_S { get; set; } // Mech_Keyboard_S
        public bool bSyncDEV_MKeys_L_White { get; set; } // Mech_Keyboard_S(White)
        public bool bSyncDEV_MKeys_M_White { get; set; } // Mech_Keyboard_S(White)
        public bool bSyncDEV_MMouse_L { get; set; } // Mech_Mouse_L
        public bool bSyncDEV_MMouse_S { get; set; } // Mech_Mouse_S
        public bool bSyncDEV_MKeys_M { get; set; }
        public bool bSyncDEV_MKeys_S_White { get; set; }
        public bool bSyncDEV_MM520 { get; set; }
        public bool bSyncDEV_MM530 { get; set; }
        public bool bSyncCRLedDevs { get; set; }
        public bool bSyncCR_K08 { get; set; }
        public bool bSyncCR_M04 { get; set; }

        /// <summary>
        /// Each assignment calls SetLedSpeed, even when the value does not change. Writing
        /// m_ledSpeed directly, as the constructor does for siv_Pid 1, stores the speed without
        /// that call.
        /// </summary>
        public LED_SPEED LedSpeed
        {
            get
            {
                return m_ledSpeed;
            }
            set
            {
                m_ledSpeed = value;
                SetLedSpeed(m_ledSpeed);
            }
        }
        private LED_SPEED m_ledSpeed = LED_SPEED.Normal;

        /// <summary>
        /// The setter calls Set_IT8295_LedSpeed. The constructor assigns through this property for
        /// siv_Pid 3, so the hardware is set up there, with 6 as the fallback, which matches the
        /// field default.
        /// </summary>
        public int IT8295_Speed
        {
            get
            {
                return it8295_sp;
            }
            set
            {
                it8295_sp = value;
                Set_IT8295_LedSpeed();
            }
        }
        private int it8295_sp = 6;

        public bool bIsX299_SKX { get; private set; }
        public bool bHWObjReady { get; private set; }
        public bool bInitSucc { get; private set; }
        public bool bEZSetupSupport { get; private set; }
        public string sLedModeSetupData { get; private set; }
        public string sLedPwrStaSetupData { get; private set; }
        public string sLedPwrOnStaSetupData { get; private set; }
        public string DDR_Manufacturer { get; private set; }
        public MBIdentify MB_Id { get; private set; }

        /// <summary>
        /// Returns "Unknown Graphics" when no GBLedPeripherals object exists, so callers never get
        /// null.
        /// </summary>
        public string GraphicsModel
        {
            get
            {
                if (gb_led_periphs != null)
                    return gb_led_periphs.GraphicsName;

                return "Unknown Graphics";
            }
        }

        /// <summary>
        /// Stays -1 only until the constructor runs. It becomes 4 when LedIdv4 is non-zero and 3
        /// otherwise, and only 4 runs Initial_v4 and the timer setup.
        /// </summary>
        public int LedVer = -1;
        public List<ExtLedDevInfo> lstExtLedDev = new List<ExtLedDevInfo>();
        #endregion


        #region [LED definition]
        internal const UInt32 ERROR_SUCCESS = 0;
        internal const UInt32 ERROR_INVALID_OPERATION = 4317;
        //P00/GPIOA0/LED1_FE1R   /PWM1/Diagnosis LED Control 1(Green)
        internal const byte LED1FE1R = 3;
        //P37/GPIOH7/LED1_PD1R   /Diagnosis LED Control 2(Magenta)
        internal const byte LED1PD1R = 12;
        //P40/GPIOI0/LED1_PD2R   /Diagnosis LED Control 3(Cyan)
        internal const byte LED1PD2R = 13;

        //P00/GPIOA0/LED2_FE1R   /PWM1/Diagnosis LED Control 1(Green)
        internal const byte LED2FE1R = 19;
        //P37/GPIOH7/LED2_PD1R   /Diagnosis LED Control 2(Magenta)
        internal const byte LED2PD1R = 28;
        //P40/GPIOI0/LED2_PD2R   /Diagnosis LED Control 3(Cyan)
        internal const byte LED2PD2R = 29;
        #endregion
        /// <summary>
        /// The constructor derives this as LedIdv3 &gt;&gt; 28, the top four bits, so it ranges 0
        /// to 15. For example, 0x2xxxxxxx gives 2. A non-zero TestPid value replaces it. It selects
        /// the speed setup in the constructor and the branch in SetLedMode_v4.
        /// </summary>
        public uint siv_Pid;  // it stands for mb siv pid.
        public uint LedIdv4; //It is made by B-Team, the Distribution is not IT8290.
        public uint LedIdv3;
        public uint LedFuncType; // it stands for Led Id[63:58]. a type define by RD_SA.
        public uint ModelType; // it stands for model type value which come from os.
        public uint McuFwVer; // it stands for it7232 fw ver value.

        #region [some flags]
        private int NumOfMcu;
        private int NumOfPH;
        private int iCycleIndex; // used in Cycle AC8(DAC) function
        private int DevsCount;
        private int N20_Max_Div;
        private int divis_for_random;
        private uint ioPinConfigType;

        //Indicator for hardware status
        private uint hwmColorNow;

        // for v4 start... 
        private uint uChipId; // it stands for ITE8297 IC`s Device ID(Reg_0x22h+Reg_0x23h)

        private uint uIT8295_FwVer;
        /// <summary>
        /// When esy_SetColor_v4 finds this set, it clears it and stops the random task before
        /// writing the new color.
        /// </summary>
        private bool bRandom;
        private bool bRandomTaskRunning;
        private bool bArrayFlashTaskRunning;
        private bool bArrayPatnCycleTaskRunning;
        private bool bSetHalfAuto;
        private bool bBeat;        // for beat music
        private bool bReadSpdDone;
        private bool bSkipBeatCtrl;
        private bool bArrayPatternCycleFlashSelected;

        private bool bAllWave;
        private bool bSupLedPwrStateSave;
        private bool bSupLedPwrOnStateSave;
        private bool bCalFanBoxNow;
        private PLATFORM m_Platform;

        private bool bIsZ390SelteviaXtremetWaterforce;
        private bool bX299_Ues_IT8297;
        private bool bB450_Use_IT8297;
        private bool bB365_Use_IT8297;
        #endregion
        ///////////////////////////////////////////

        // about led control
        private LED_CTRL_BY LedCtrlBy;

        // about led mcu config.
        private MCU_8295 mcu8295;
        private MCU_8297 mcu8297;

        /// <summary>
        /// Iterated by TurnOffAll and by the IT7236 branch of esy_SetColor_v4. An empty list makes
        /// both of them do no MCU writes.
        /// </summary>
        private List<MCU> lstMcu = new List<MCU>();
        private PinHeader PHCal;

        // about peripheral led control 
        private Connected_Devices[] cdevlist;
        private CancellationTokenSource cts_Random;
        private CancellationTokenSource cts_AryFlash;
        private CancellationTokenSource cts_AryPatnCycle;
        private monocled.MncLedCtrl mncLedObj;
        private LedLib2.condition.ConditionClass condiObj;
        private BeatObject beatObj; // for music beat effect
        private VgaLedCtrlObject vgaObj; // for vga extended led control(monocled)

        private PeripheralDeviceManagement ram_led_obj;
        private PeripheralDeviceManagement pdmDisk;



        //for New Led Devs deal with
        private GBLedDevCtrlObject gb_ldev_obj;
        private FENROTORLedDevCtrlObject fenrotor_ldev_obj;
        private CMLedDevCtrlObject cm_ldev_obj;
        private CRLedDevCtrlObject cr_ldev_obj;
        private GBLedPeripherals gb_led_periphs;
        private PCIeMDot2Card pcie_md2_card_ldev_obj;
        private LEDBox_8297 fanboxObj; // fan box obj
        private SelteviaMonitorCollection monitor_led_obj;
        private AOR_MDot2SSD aor_md2_ssd;
        private AOR_PCIeSSDCard aor_pcie_ssd;
        private LedUsbDongle.LedUsbDongle gb_usb_dongle;

        private MonocPlatform monoPaltform;
        private Thread SetPphsThd;
        private Thread BreathThd;
        private Thread FlashThd;
        private Thread CCycleThd;
        private Thread ShowFrameThd;
        private Thread UpdateFrameThd;

        private System.DateTime m_DayLight_Start = DateTime.MinValue; // hwm SMB Daylight start reg value
        private System.DateTime m_DayLight_End = DateTime.MinValue; // hwm SMB Daylight end reg value

        /// <summary>
        /// One entry for each possible byte value, 0 to 255.
        /// </summary>
        private IT8297.HID_ReportByteLengt[] MyReportLength = new IT8297.HID_ReportByteLengt[256];

        // color table about time id 
        private Color cDayLight = Color.White;
        private Color cNight = Color.Black;
        private Color AryFgColor = Color.Red;
        private Color AryBgColor = Color.Black;
        #region [some variables]
        /// <summary>
        /// -1 in these fields means nothing has been selected or computed yet.
        /// </summary>
        int selected_Mcu = -1;
        int selected_Divs = -1;
        int cal_Mcu = -1;
        int cal_Divs = -1;
        int iDefPH1 = -1;
        int iDefPH2 = -1;
        int iMaxDivis = -1;
        int it7236_max_divs = -1;
        int it8295_max_divs = -1;
        int it8297_max_divs = -1;

        // for array flash
        int iArrayFlashOnTime = 10;
        int iArrayFlashOffTime = 10;

        // for array pattern cycle
        int iArrayPatnCycleTime = 2000;
        int iArrayPatnIndex = 1;

        int iLedFunc = -1;
        int curLMode = -1;
        int curColor = 0xFF0000;
        int curSpeed = 6;
        int curBright = 9;
        // for led dongle...
        int led_dongle_idx = -1;
        int[] BreathSDWithVga = new int[3];
        int[] FlashSDWithVga = new int[3];
        int[] AutoSDWithVga = new int[3];
        int[] csp_BreathSDWithVga = new int[3];
        int[] csp_FlashSDWithVga = new int[3];
        int[] rgbStripPinDefineDefault = { 0, 1, 2 };
        int[] rgbStripPinDefine = { 0, 1, 2 };
        int[] rgbCalBuff = { 0, 1, 2 };

        // peripherals to IT8295
        uint sRed = 4294328320u;
        uint sBlue = 4290029568u;
        uint sGreen = 4278255360u;
        System.Timers.Timer cpuusageTimer = new System.Timers.Timer();
        System.Timers.Timer hwmTimer = new System.Timers.Timer();
        System.Timers.Timer lanSpeedTimer = new System.Timers.Timer();
        System.Timers.Timer DayTimeTimer = new System.Timers.Timer();
        System.Timers.Timer SyncTimer = new System.Timers.Timer();
        System.Timers.Timer SyncTimer2 = new System.Timers.Timer();
        System.Timers.Timer StartRandomTaskTimer = new System.Timers.Timer();
        System.Timers.Timer RgbStripColorCycleTimer = new System.Timers.Timer();
        /// <summary>
        /// Eight byte addresses from 0x50 to 0x5E, spaced two apart.
        /// </summary>
        byte[] MCU_Addr = { 0x50, 0x52, 0x54, 0x56, 0x58, 0x5A, 0x5C, 0x5E };
        bool bNeedClearParam = true;
        /// <summary>
        /// Filled by the constructor with the folder of the executing assembly, ending in a
        /// separator.
        /// </summary>
        string CurrentPath = "";
        string modelName = "";
        /// <summary>
        /// These file names start out relative. The constructor puts CurrentPath in front of each
        /// one, except spddumpXml.
        /// </summary>
        string vga_timing_xml = "vdt.xml";
        string scenTestXml = "SceneTest.xml";
        string vgaChip = "";
        string H2RMutexName = "ITH2RamBaseMutex";
        string spddumpExe = "spddump.exe";
        string spddumpXml = "SPD_Dump.XML";
        string spXml = "sp.xml";
        object lockObj1 = new object();
        object Lock2 = new object();
        Stopwatch watch = new Stopwatch();

        /// <summary>
        /// esy_SetColor_v4 stores each new color in DivColor. It checks DivMode against LedMode.Off
        /// before it drives the RGB strip on monocled platforms.
        /// </summary>
        DivisState EasyState = new DivisState();
        PinHeader pinHeader_50_D1 = new PinHeader();
        PinHeader pinHeader_58_D0 = new PinHeader();
        PinHeader pinHeader_58_D1 = new PinHeader();

        PinHeader defPH_50_D1 = new PinHeader();
        PinHeader defPH_58_D0 = new PinHeader();
        PinHeader defPH_58_D1 = new PinHeader();

        PinHeader defPH = new PinHeader();

        LedArrayMode ledArryCurMode = LedArrayMode.UnknownMode;

        #endregion

        // hmp fanbox Mapping
        HWMType hwmType;
        #region [import .dll]
        /// <summary>
        /// Native export from BDR_info.dll, called with the cdecl convention. The string is
        /// marshalled as ANSI, and the raw IntPtr result is left to the caller to interpret.
        /// </summary>
        [DllImport("BDR_info.dll", EntryPoint = "GetFunction", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr BDRGetFunction(int x, String sVal);
        #endregion

        /// <summary>
        /// The order matters here. The paths and log file are set first, then GetPlatform, then
        /// InitSMBCtrl, and only after that the InvkSMBCtrl queries for model, board, CPU and LED
        /// ids. Everything after the LED id check depends on LedVer and siv_Pid. Exceptions from
        /// the TestId and TestPid conversions are caught and logged, but other failures are not
        /// caught.
        /// </summary>
        public LedObject()
        {
            // Holds the GetRegVal result for LSpeed. A return of 0 counts as success; any other
            // value makes the code fall back to a default speed.
            UInt32 rc = 0;
            Object val = new Object();


            System.Reflection.Assembly assm = System.Reflection.Assembly.GetExecutingAssembly();
            CurrentPath = assm.Location;
            // Cuts the assembly path back to its folder, keeping the trailing backslash, so the
            // log, spddump, sp.xml, vdt.xml and SceneTest.xml paths below resolve next to this
            // assembly and not against the process working directory. If the path held no
            // separator ('\\' or '/'), LastIndexOfAny gives -1 and Substring(0, 0) leaves an empty
            // prefix, so the files would be looked up relative to the working directory.
            int i = CurrentPath.LastIndexOfAny(new char[] { '\\', '/' });
            CurrentPath = CurrentPath.Substring(0, i + 1);
            // Set before the first wrLog call, so every message from this constructor goes to
            // eventlog.txt beside the assembly.
            LogFile.m_logfile = CurrentPath + "eventlog.txt";
            spddumpExe = spddumpExe.Insert(0, CurrentPath);
            spXml = spXml.Insert(0, CurrentPath);
            vga_timing_xml = vga_timing_xml.Insert(0, CurrentPath);
            scenTestXml = scenTestXml.Insert(0, CurrentPath);

            LogFile.wrLog("LedObject Ctor is called.", false);

            FanBox_StartIdx = -1;
            N20_StartIdx = -1;
            AOR_Monitor_StartIdx = -1;
            AOR_M_M4_StartIdx = -1;
            AOR_M_M5_StartIdx = -1;
            AOR_X_ATC800_StartIdx = -1;
            AOR_X_AIO_StartIdx = -1;
            AOR_X_208TIXEB_StartIdx = -1;
            AOR_K_XK700_104K_StartIdx = -1;
            AOR_K_XK700_105K_StartIdx = -1;
            AOR_K_XK700_106K_StartIdx = -1;
            AOR_K_XK700_109K_StartIdx = -1;
            AOR_K_K7_104K_StartIdx = -1;
            AOR_K_K7_105K_StartIdx = -1;
            AOR_K_K7_106K_StartIdx = -1;
            AOR_K_K7_109K_StartIdx = -1;
            AOR_K_K9_104K_StartIdx = -1;
            AOR_K_K9_105K_StartIdx = -1;

            MB_Id = MBIdentify.UnknownMB;
            bUseIT7236 = false;
            bUseIT8295 = false;
            bUseIT8297 = false;
            bBreathSupport = false;
            bBeatSupport = false;
            bAutoSupport = false;
            bFlashSupport = false;
            bRandomSupport = false;
            bWaveSupport = false;
            bDFlashSupport = false;
            bWave1Support = false;
            bWave2Support = false;
            bArrayCtrlSupport = false;
            bSyncVGA = false;
            bSyncRAM = false;
            bSyncGBLedDevs = true;
            bSyncFenrotorLedDevs = true;
            bSyncCMLedDevs = true;
            bSyncCRLedDevs = true;
            bSyncXC300W = false;
            bSyncXC700W = false;
            bSyncXH300 = false;
            bSyncXTC700 = false;
            bSyncXK700 = false;
            bSyncXM300 = false;
            bSyncAK700 = false;
            bSyncAM300 = false;
            bSyncAC300W = false;
            bSyncKM780 = false;
            bSyncMX780 = false;            
            bSyncDEV_MKeys_L = false;
            bSyncDEV_MKeys_S = false;
            bSyncDEV_MKeys_L_White = false;
            bSyncDEV_MKeys_M_White = false;
            bSyncDEV_MMouse_L = false;
            bSyncDEV_MMouse_S = false;
            bSyncDEV_MKeys_M = false;
            bSyncDEV_MKeys_S_White = false;
            bSyncDEV_MM520 = false;
            bSyncDEV_MM530 = false;
            bSyncCR_K08 = false;
            bSyncCR_M04 = false;
            bIsX299_SKX = false;
            DDR_Manufacturer = "Unknown DDR Manufacturer";



            LogFile.wrLog("[msg_000]: GetPlatform() start. ", false);

            GetPlatform();

            LogFile.wrLog("[msg_001]: InitSMBCtrl() start. ", false);

            bInitSucc = InitSMBCtrl();

            LogFile.wrLog("[msg_001_1]: GetModelName() start. ", false);

            // The board name is read into a fixed 32-byte buffer. Trailing NUL padding is trimmed,
            // and the name is lowercased so it matches the lowercase literals below. For example,
            // "Z270N-Gaming 5" followed by NULs becomes "z270n-gaming 5".
            byte[] cModelName = new byte[32];
            InvkSMBCtrl.GetModelName(cModelName);           
            modelName = Encoding.Default.GetString(cModelName).TrimEnd(new char[] { '\0' });
            LogFile.wrLog("[msg_001_2]: Model Name = " + modelName, true);
            modelName = modelName.ToLower();
            // Only two board names get special handling. One sets the SMB mutex, and the other
            // only raises bIsZ390SelteviaXtremetWaterforce.
            if (modelName == "z270n-gaming 5")
            {
                InvkSMBCtrl.SetSMBMutex();
            }
            else if (modelName == "z390 seltevia xtreme waterforce")
                bIsZ390SelteviaXtremetWaterforce = true;

            LogFile.wrLog("[msg_002]: InitSMBCtrl() done. ", false);
            MB_Id = (MBIdentify)InvkSMBCtrl.GetMBId();

            // check if it is intel sky x cpu or not.
            if (InvkSMBCtrl.GetSkxCpuType() > 0)
                bIsX299_SKX = true;

            LedIdv3 = InvkSMBCtrl.GetSIVId();
            LedIdv4 = InvkSMBCtrl.GetLEDId();
            // Computed before the TestPid override below, so a non-zero override wins over the
            // hardware value.
            siv_Pid = LedIdv3 >> 28;

            Object retVal2 = new object();
            // retVal2 starts as a plain object. If it is not replaced with a convertible value,
            // Convert.ToInt32 throws InvalidCastException, which is caught and logged, and iRetVal
            // stays 0.
            GetRegVal("TestId", ref retVal2);
            int iRetVal = 0;

            try
            {
                iRetVal = Convert.ToInt32(retVal2);
            }
            catch (System.Exception ex)
            {
                LogFile.wrLog("[ex587]: " + ex.Message, false);
            }

            // A non-zero TestId replaces the hardware LED v4 id before the version check, and
            // InvkSMBCtrl.AssignTestId is called.
            if (iRetVal != 0)
            {
                LedIdv4 = (uint)iRetVal;
                InvkSMBCtrl.AssignTestId();
            }

            // retVal2 is reused here, so it still holds whatever the TestId lookup left in it when
            // GetRegVal runs.
            GetRegVal("TestPid", ref retVal2);
            int iRetVal2 = 0;

            try
            {
                iRetVal2 = Convert.ToInt32(retVal2);
            }
            catch (System.Exception ex)
            {
                LogFile.wrLog("[ex696]: " + ex.Message, false);
            }

            // 0 means no override, so the siv_Pid taken from LedIdv3 is kept.
            if (iRetVal2 != 0)
            {
                siv_Pid = (uint)iRetVal2;
            }


            LogFile.wrLog(string.Format("LED ID v3 is 0x{0:X8}", LedIdv3), true);
            LogFile.wrLog(string.Format("LED ID v4 is 0x{0:X8}", LedIdv4), true);

            // set Led connect version 
            if (LedIdv4 != 0)
            {
                LedVer = 4;
            }
            else
            {
                LedVer = 3;
            }

            if (LedVer == 4)
            {
                // This replaces the InitSMBCtrl result, so for version 4 bInitSucc reflects only
                // Initial_v4.
                bInitSucc = Initial_v4();
                LEDTiming.SetSpXmlPath(spXml);

                //for vga status update.
                cpuusageTimer.Elapsed += new ElapsedEventHandler(cpuusageTimer_Tick);
                // The constructor sets the interval and handler of every timer in this block but
                // does not start any of them.
                cpuusageTimer.Interval = 6000; // every 6sec

                hwmTimer.Elapsed += new ElapsedEventHandler(hwmTimer_Tick);
                hwmTimer.Interval = 6000; // every 6sec

                // the condition timers read the hardware monitor object
                condiObj = new ConditionClass();
                // Set only on the version 4 path, after condiObj exists. On version 3 it stays
                // false.
                bHWObjReady = true;

                lanSpeedTimer.Elapsed += new ElapsedEventHandler(lanSpeedTimer_Tick);
                lanSpeedTimer.Interval = 6000; // every 6sec

                DayTimeTimer.Elapsed += new ElapsedEventHandler(DayTimeTimer_Tick);
                DayTimeTimer.Interval = 6000; // every 6sec

                SyncTimer.Elapsed += new ElapsedEventHandler(SyncTimer_Tick);
                SyncTimer.Interval = 20000; // every 20sec

                SyncTimer2.Elapsed += new ElapsedEventHandler(SyncTimer2_Tick);
                SyncTimer2.Interval = 12000; // every 12sec

                StartRandomTaskTimer.Elapsed += new ElapsedEventHandler(StartRandomTaskTimer_Tick);
                StartRandomTaskTimer.Interval = 1000; // every 1 sec

                RgbStripColorCycleTimer.Elapsed += new ElapsedEventHandler(RgbStripColorCycleTimer_Tick);
                RgbStripColorCycleTimer.Interval = 1000; // every 1 sec

                // siv_Pid 1 with LedFuncType above 0 writes the speed straight into m_ledSpeed and
                // the shared MCU.m_LedSpeed without calling SetLedSpeed, and then reads the VGA
                // start delay.
                if (siv_Pid == 1)
                {
                    if (LedFuncType > 0)
                    {
                        beatObj = new BeatObject();
                        rc = GetRegVal("LSpeed", ref val);
                        if (rc == 0)
                        {
                            // The boxed LSpeed value is cast straight to LED_SPEED, and the same
                            // value is stored in both fields.
                            m_ledSpeed = LedLib2.LED_V4.MCU.m_LedSpeed = (LED_SPEED)val;
                        }
                        else
                        {
                            m_ledSpeed = LedLib2.LED_V4.MCU.m_LedSpeed = LED_SPEED.Normal;
                        }
                        GetVgaStartDelay();
                    }
                    else if (LedFuncType != 4)
                    {
                        beatObj = new BeatObject();
                    }
                }
                else if (siv_Pid == 2)
                {
                    // The IT8295 timing XML is loaded before SetLedSpeed is called, so the speed
                    // maps onto those loaded values.
                    if (LedFuncType >= 1)
                    {
                        LEDTiming.LoadSpeedValFromXml("IT8295", false);
                        beatObj = new BeatObject();

                        rc = GetRegVal("LSpeed", ref val);

                        if (rc == 0)
                        {
                            m_ledSpeed = (LED_SPEED)val;
                        }
                        else
                        {
                            m_ledSpeed = LED_SPEED.Normal;
                        }
                        SetLedSpeed(m_ledSpeed);
                    }
                }
                else if (siv_Pid == 3)
                {
                    beatObj = new BeatObject();
                    // LSpeed is read before the UseIT8295 check, but its result is only used when
                    // UseIT8295 returns 1. Otherwise only beatObj is created.
                    rc = GetRegVal("LSpeed", ref val);

                    if (UseIT8295() == 1)
                    {
                        LEDTiming.LoadSpeedValFromXml("IT8295", false);

                        if (rc == 0)
                        {
                            IT8295_Speed = (int)val;
                        }
                        else
                        {
                            IT8295_Speed = 6;
                        }
                    }
                }
                else if (siv_Pid >= 4)
                {
                    LEDTiming.LoadSpeedValFromXml("IT8297", false);
                }
            }

            // Runs for both LED versions, after every flag above has been set.
            ScanPeripherals();

            LogFile.wrLog("[msg_454]: LedObj Ctor finish.", false);
        }

        /// <summary>
        /// Returns false both when no RAM LED object exists and when it exists but reports
        /// IsSupported as false.
        /// </summary>
        public bool RamLedSupported()
        {
            if (ram_led_obj == null || !ram_led_obj.IsSupported)
                return false;

            return true;
        }

        /// <summary>
        /// Returns 1 without inspecting any memory LED state.
        /// </summary>
        public int ChkMemoryLedInfo()
        {
            return 1;

        }

        /// <summary>
        /// Returns 0 when no GB LED device object exists, which looks the same as a zero connect
        /// state.
        /// </summary>
        public uint GBLedDevConnectState()
        {
            if (gb_ldev_obj != null)
                return gb_ldev_obj.ldevConnectState;

            return 0;
        }

        /// <summary>
        /// With false, esy_SetColor_v4 skips the RAM write. The other group flags are read outside
        /// this file.
        /// </summary>
        public void SyncAllExtLedDevs(bool bSync)
        {
            // Only the six group flags are changed here. The per-model sync flags, such as
            // bSyncXK700, keep their own values.
            bSyncVGA = bSyncRAM = bSyncGBLedDevs = bSyncFenrotorLedDevs = bSyncCMLedDevs = bSyncCRLedDevs = bSync;
        }

        /// <summary>
        /// Returns 0 on success and 1 when any step throws. A throw skips every device after the
        /// failing one. A running random effect is stopped first so that the fixed color takes
        /// over. The color then goes to the external devices and finally to the one chip branch
        /// that applies.
        /// </summary>
        public int esy_SetColor_v4(System.Drawing.Color c, bool bClearState = false)
        {
            int rc = 0;
            // ToArgb packs alpha into the top byte. Color.Red gives 0xFFFF0000, which is negative
            // as an int and 4294901760 after the uint casts below.
            int color = c.ToArgb();
            LogFile.wrLog("esy_SetColor_v4 is called.", false);

            if (bRandom)
            {
                bRandom = false;
                StopRandomTask();
                // The random start timer is stopped only when IT8295 is in use and the timer is
                // enabled.
                if (bUseIT8295 && StartRandomTaskTimer.Enabled)
                {
                    StartRandomTaskTimer.Stop();
                }
            }

            try
            {
                // for extended led dev ram 
                if (bSyncRAM)
                {
                    // This call has no null check. If ram_led_obj is null while bSyncRAM is set,
                    // control jumps to the catch, every later device keeps its old color, and the
                    // method returns 1.
                    ram_led_obj.SetLEDEffect(c.R, c.G, c.B, -1, -1);
                }

                // DEV_MPCIe 
                if (pcie_md2_card_ldev_obj != null && pcie_md2_card_ldev_obj.bCanControl)
                    pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.KeepCurrentMode, c.R, c.G, c.B); // no care speed in md2 ssd led.

                // DEV_Headphone, DEV_Mouse, DEV_Keyboard;
                if (gb_led_periphs != null)
                    gb_led_periphs.SetPeriphsColor(LedLib2.GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_ALL, (uint)color);

                // These three helpers are called on every run, without checking the group sync
                // flags here. Each one gets LedMode.Unknown with the packed ARGB color.
                SyncFenrotorLDev(LedMode.Unknown, (uint)color);
                SyncGarleLixLDev(LedMode.Unknown, (uint)color);
                SyncCreativeLDev(LedMode.Unknown, (uint)color);

                // The color is recorded before any chip write, so DivColor keeps the new color
                // even if the branch below throws.
                EasyState.DivColor = c;

                if (bUseIT7236)
                {
                    // Each MCU's color table is filled with the new color at index 0, and
                    // bClearState is passed through unchanged.
                    for (int s = 0; s < lstMcu.Count; s++)
                    {
                        MCU mcu = lstMcu[s];
                        mcu.FillMCUColorTable(c, 0, bClearState);
                    }
                }
                else if (bUseIT8295)
                {
                    mcu8295.ezSetColor(c);
                }
                else
                {
                    // Only the seven platforms listed here drive the strip; any other monocled
                    // platform skips the strip. When the stored mode is Off, the color is kept in
                    // EasyState but the strip stays dark.
                    switch (monoPaltform)
                    {
                        case MonocPlatform.I_B360_Mono:
                        case MonocPlatform.I_Z370_Mono:
                        case MonocPlatform.I_H370_Mono:
                        case MonocPlatform.I_H310_Mono:
                        case MonocPlatform.A_AM4_Mono:
                        case MonocPlatform.A_B450_Mono:
                        case MonocPlatform.I_B365_Mono:
                            if (EasyState.DivMode != LedMode.Off)
                                SetRGBStrip(c.R, c.G, c.B);
                            break;
                    }
                }

            }
            catch (Exception)
            {
                rc = 1;
            }

            return rc;
        }

        public void TurnOffAll()
        {
            // Switches off each MCU in list order, then blocks the caller for 100 ms. With an
            // empty list it only sleeps.
            for (int idx = 0; idx < lstMcu.Count; idx++)
            {
                MCU mcu = lstMcu[idx];
                mcu.MCU_Off();
            }

            Thread.Sleep(100);
        }

        public void GetVgaFwVer(ref int MajorVer, ref int MinorVer)
        {
            // When there is no peripherals object, both outputs are set to -1.
            if (gb_led_periphs != null)
            {
                MajorVer = gb_led_periphs.VGA_FW_MAJOR_VER;
                MinorVer = gb_led_periphs.VGA_FW_MINRO_VER;
            }
            else
            {
                MajorVer = -1;
                MinorVer = -1;
            }
        }

        public UInt32 GetVgaInfo(ref int GpuTemp, ref int GpuUsgae, ref int FanSpeed)
        {
            UInt32 iRetVal = 0;

            // Returns 1 and leaves all three ref arguments unchanged when no peripherals object
            // exists. Otherwise it passes the peripheral call's result straight through.
            if (gb_led_periphs == null)
            {
                return 1;
            }

            iRetVal = gb_led_periphs.call_GvLedGetVgaInfo(ref GpuTemp, ref GpuUsgae, ref FanSpeed);

            return iRetVal;
        }

        public UInt32 GetVgaInfo2(int InfoType, ref int Info)
        {
            UInt32 iRetVal = 0;

            // Same contract as GetVgaInfo: 1 when there is no peripherals object, and Info
            // unchanged.
            if (gb_led_periphs == null)
            {
                return 1;
            }

            iRetVal = gb_led_periphs.call_GvLedGetVgaInfo2(InfoType, ref Info);

            return iRetVal;
        }

        public UInt32 SetAIOPanel(int _idx, int _mode, int _sp, int _bri, uint _c1, uint _c2)
        {
            UInt32 iRetVal = 0;

            // Returns 1 without a device call when there is no peripherals object. Otherwise the
            // six arguments go to the panel unchanged.
            if (gb_led_periphs == null)
            {
                return 1;
            }

            iRetVal = gb_led_periphs.call_GvAIOPanelSet(_idx, _mode, _sp, _bri, _c1, _c2);

            return iRetVal;
        }

        /// <summary>
        /// Dispatches on siv_Pid. 1 goes to the IT7236 path, and 2, 3 and 4 all go to the IT8295
        /// path. Any other value, such as 0 or 5, returns false without touching the hardware.
        /// </summary>
        public bool SetLedMode_v4(bool bSetAll, int iMcu, int iDivision, LedMode LMode)
        {
            bool bRetVal = false;
            switch (siv_Pid)
            {
                case 1:
                    bRetVal = SetLedMode_IT7236(bSetAll, iMcu, iDivision, LMode);
                    break;

                case 2:
                case 3:
                case 4:
                    bRetVal = SetLedMode_IT8295(bSetAll, iMcu, iDivision, LMode);
                    break;

                default:
                    return false;
            }
            return bRetVal;
        }
    }
}
