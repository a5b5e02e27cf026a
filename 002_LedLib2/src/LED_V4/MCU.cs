/*
 * Drives one LED controller MCU at the bus address given to the constructor, and does all of its
 * register traffic through InvkSMBCtrl.MCU_Rw. The MCU has two divisions, each with its own bank
 * of LED1 or LED2 registers. Public setters pick an effect for one division or for both, write
 * colors and blending steps into page 1, and copy the chosen mode and color into Divis_0 and
 * Divis_1. Advanced scene mode builds step and transition lists that background tasks started by
 * StartLED then play in a loop. SceneTaskStop cancels those tasks and waits for them to end, and
 * most mode setters call it before they write any registers.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;


namespace LedLib2.LED_V4
{
    /// <summary>
    /// Each instance speaks for one MCU address. Its modes, colors and white-LED flags are cached
    /// in fields that are updated beside the register writes. Only SetTransition and SetSceneEff
    /// take a lock, so callers must not run the other setters at the same time as each other or
    /// while scene tasks are running.
    /// </summary>
    public  class MCU
    {
        #region "MCU_Registe Defination"

        /************ Status and Configuration Registers *****************/
        internal const byte HTSTS = 0x00;
        /// <summary>
        /// Offsets of the page-0 control registers. HTCTL takes LED_START, LED_STOP, LED_ALL_START,
        /// TRSLV, or 0x02 to request a settings reload, and GetRunningState and ReloadSetting read
        /// it back.
        /// </summary>
        internal const byte HTCTL = 0x02;
        /// <summary>
        /// HTCMD has offset 0x03, the same as LED1FE1R. Division_DarkOff writes 0x10 here for
        /// division 0, where it writes LED2FE1R for division 1.
        /// </summary>
        internal const byte HTCMD = 0x03;
        /// <summary>
        /// TRSLV is not used as a register offset in this class. MCU_Off writes it as the value of
        /// HTCTL.
        /// </summary>
        internal const byte TRSLV = 0x04;
        /// <summary>
        /// DATA0 holds the brightness level in its two low bits, stored inverted. See
        /// SetBrightness.
        /// </summary>
        internal const byte DATA0 = 0x05;

        /************ LED1 Strip Control Registers *********************/
        internal const byte LED1PN = 0x00;
        /// <summary>
        /// The offsets of the LED1 bank overlap the status block: LED1PN and HTSTS are both 0x00,
        /// and LED1FE1R and HTCMD are both 0x03. Which register a given offset reaches therefore
        /// depends only on the call site.
        /// </summary>
        internal const byte LED1MN = 0x01;
        internal const byte LED1CR = 0x02;
        internal const byte LED1FE1R = 0x03;
        internal const byte LED1FE2R = 0x04;
        internal const byte LED1FE3R = 0x05;
        internal const byte LED1DT1R_HB = 0x06;
        internal const byte LED1DT1R_LB = 0x07;
        internal const byte LED1DT2R_HB = 0x08;
        internal const byte LED1DT2R_LB = 0x09;
        internal const byte LED1DT3R_HB = 0x0A;
        internal const byte LED1DT3R_LB = 0x0B;
        internal const byte LED1PD1R = 0x0C;
        internal const byte LED1PD2R = 0x0D;
        internal const byte LED1NR = 0x0E;

        /************ LED2 Strip Control Registers *********************/
        internal const byte LED2PN = 0x10;
        /// <summary>
        /// Each LED2 register sits 0x10 above its LED1 counterpart, for example LED1FE1R 0x03 and
        /// LED2FE1R 0x13. TurnOnWhiteLight and Set_Mcu_PatternChange use the raw offsets 0x03 and
        /// 0x13, which match these constants.
        /// </summary>
        internal const byte LED2MN = 0x11;
        internal const byte LED2FE1R = 0x13;
        internal const byte LED2FE2R = 0x14;
        internal const byte LED2DT1R_HB = 0x16;
        internal const byte LED2DT1R_LB = 0x17;
        internal const byte LED2DT2R_HB = 0x18;
        internal const byte LED2DT2R_LB = 0x19;
        internal const byte LED2DT3R_HB = 0x1A;
        internal const byte LED2DT3R_LB = 0x1B;
        internal const byte LED2PD1R = 0x1C;
        internal const byte LED2PD2R = 0x1D;
        internal const byte LED2NR = 0x1E;

        /// <summary>
        /// Two 16-bit firmware versions, each split into high and low bytes. GetFWVersion puts them
        /// back together.
        /// </summary>
        internal const byte FWVER1_HB = 0x20;
        internal const byte FWVER1_LB = 0x21;
        internal const byte FWVER2_HB = 0x22;
        internal const byte FWVER2_LB = 0x23;

        /// <summary>
        /// Writing 0x01 here switches offsets to the page that holds the color tables and blending
        /// slots, and writing 0x00 goes back to the normal register page. WaitPageSwitch reads this
        /// register until it shows the requested page.
        /// </summary>
        internal const byte PAGE_REG = 0xF0;

        /************ Flags *********************/
        internal const byte LED_STOP = 0x00;
        /// <summary>
        /// Values for HTCTL. LED_ALL_START is written only by AllStart, and only when the address
        /// is 0x50.
        /// </summary>
        internal const byte LED_START = 0x01;
        internal const byte LED_ALL_START = 0x09;

        /// <summary>
        /// Bits of the FE1R feature registers. The mode setters combine these with 0x10 and keep
        /// bit 7, which TurnOnWhiteLight and RestoreWLedState use for the white LED.
        /// </summary>
        internal const byte ENABLE_BREATH = 0x01;
        internal const byte ENABLE_FLASH = 0x02;
        internal const byte ENABLE_BLENDING = 0x04;
        internal const byte SYNCLEDPA = 0x08;

        internal const UInt32 ERROR_SUCCESS = 0x00000000;
        internal const UInt32 ERROR_INVALID_OPERATION = 0x000010DD;

        /// <summary>
        /// Speed tables shared by every instance, indexed by (int)m_LedSpeed, so that value must be
        /// 0, 1 or 2. A zero entry in a WithVga table falls back to the matching def_ entry. A zero
        /// entry in BreathSpeed or FlashSpeed makes the speed setter return ERROR_INVALID_OPERATION
        /// without writing anything.
        /// </summary>
        public static int[] BreathSpeed = new int[3];
        public static int[] FlashSpeed = new int[3];
        public static int[] AutoSpeed = new int[3];
        /// <summary>
        /// This index is read only by SetBreathSpeed and SetFlashSpeed. SetAutoSpeed always uses
        /// AutoSpeed[1].
        /// </summary>
        public static LED_SPEED m_LedSpeed = LED_SPEED.Normal;
        public static int[] BreathSpeedWithVga = new int[3];
        public static int[] FlashSpeedWithVga = new int[3];
        /// <summary>
        /// Fallback values for the WithVga tables. For example, index 1 gives breath 252 (0x00FC)
        /// and flash 12730 (0x31BA).
        /// </summary>
        public static int[] def_BreathSpeedWithVga = new int[] { 127, 252, 376 };
        public static int[] def_FlashSpeedWithVga = new int[] { 7500, 12730, 17960 };
        /// <summary>
        /// A single DT3R value that SetAutoSpeed uses when bWithVga is set and division 0 is not in
        /// wave mode. 280 is split into HB 0x01 and LB 0x18.
        /// </summary>
        public static int AutoSpeedWithVga = 280;
        /// <summary>
        /// The flash timing written to DT2R whenever double flash is requested, whatever bWithVga
        /// and m_LedSpeed are. 3328 is split into HB 0x0D and LB 0x00.
        /// </summary>
        public static int DFlashSpeed = 3328;
        /// <summary>
        /// Chooses between the WithVga tables and the plain tables in the three speed setters.
        /// </summary>
        public static bool bWithVga = false;

        /// <summary>
        /// The target of every bus call. Address 0x50 gets special handling in AllStart,
        /// TurnOnWhiteLight and RestoreWLedState.
        /// </summary>
        public byte m_MCUAddr;
        /// <summary>
        /// m_bRunning is set by GetRunningState from HTCTL and by the start methods. It is not read
        /// anywhere in this class.
        /// </summary>
        public bool bWhiteLightSupported, m_bRunning;
        public LedMode wsD0 = LedMode.Unknown;
        public LedMode wsD1 = LedMode.Unknown;


        public bool m_bLED1DT3R_Changed = false;
        /// <summary>
        /// The scene flags are set through SetAsSceneMode. StartLED(true) reads them to decide
        /// which divisions get a scene task.
        /// </summary>
        public bool m_Scene_D0 = false;
        public bool m_bLED2DT3R_Changed = false;
        public bool m_Scene_D1 = false;


        /// <summary>
        /// Software mirror of each division's effect, action mode and color. Nothing reads it back
        /// from the MCU, and Get_Div_CurrentColor, ColorIsChanged, SetAutoSpeed and
        /// Set_Div_BeatMode make their choices from it.
        /// </summary>
        public DivisState Divis_0, Divis_1;

        /// <summary>
        /// Dummy byte passed as the ref argument of write calls. Its contents are never read.
        /// </summary>
        private byte pNull;


        #region "For saving GroupStrip,DT3R state when switched page"
        /// <summary>
        /// Default DT3R timing, 0x0035 unless SetMcuDTRValue(2, …) replaces it. The Restore methods
        /// write it back after advanced auto mode or a scene transition has overwritten DT3R.
        /// </summary>
        private byte def_LEDDT3R_HB = 0x00;
        private byte def_LEDDT3R_LB = 0x35;
        /// <summary>
        /// Set when DT3R has been given a transition-specific value. Cleared by
        /// RestoreLED1DT3RValue and RestoreLED2DT3RValue.
        /// </summary>
        private bool LED1DT3R_Changed = false;
        private bool LED2DT3R_Changed = false;

        /// <summary>
        /// Cached white-LED state written by TurnOnWhiteLight and replayed by RestoreWLedState. For
        /// address 0x50 only WLED2_On is used.
        /// </summary>
        private bool WLED1_On = false;
        private bool WLED2_On = false;

        /// <summary>
        /// brig starts at -1, so the first Brightness assignment of any other value reaches the
        /// MCU. m_brightness holds the raw, inverted DATA0 value.
        /// </summary>
        private int brig = -1;
        private int m_brightness;

        /*************  For Scenes ***************/
        CancellationTokenSource cts_D0;
        /// <summary>
        /// StartLED creates a new token source for each scene task start. The task's continuation
        /// disposes it, and SceneTaskStop cancels it while the matching stop flag is false.
        /// </summary>
        CancellationTokenSource cts_D1;

        /// <summary>
        /// Serializes SetTransition and SetSceneEff, so the two division tasks never mix their page
        /// switches or their stop/reload/start sequences on the shared MCU.
        /// </summary>
        object thisLock = new object();

        /// <summary>
        /// Built by GetScenesData. For an input of n entries each list gets up to n-1 items, and
        /// the scene task for that division reads them by the same index.
        /// </summary>
        private List<TransitionData> lstTD_D0 = new List<TransitionData>();
        private List<TransitionData> lstTD_D1 = new List<TransitionData>();
        private List<ScenesData> lstSD_D0 = new List<ScenesData>();
        private List<ScenesData> lstSD_D1 = new List<ScenesData>();

        /// <summary>
        /// True while no scene task runs for the division. StartLED and the task set it false, the
        /// task continuation sets it true again, and SceneTaskStop waits until both flags are true.
        /// </summary>
        bool bSceneD0_Stoped = true;
        bool bSceneD1_Stoped = true;


        #endregion

        #endregion

        #region "MCU Functions"
        /// <summary>
        /// The setter writes to the MCU only when the value differs from the cached one. The getter
        /// returns the last value assigned, or -1, and never the level GetBrightness read from
        /// DATA0. For example, assigning 1 writes 3 - 1 = 2 to DATA0.
        /// </summary>
        public int Brightness
        {
            set
            {
                if (value != brig)
                {
                    brig = value;
                    SetBrightness();
                }
            }
            get
            {
                return brig;
            }
        }

        /// <summary>
        /// Each constructor reads DATA0 once, so creating an instance already makes a bus
        /// transaction.
        /// </summary>
        public MCU(byte _mcuAddr)
        {
            m_MCUAddr = _mcuAddr;
            Divis_0 = new DivisState();
            Divis_1 = new DivisState();
            GetBrightness();

        }
        /// <summary>
        /// Both divisions are built from the same template, but each gets its own DivisState
        /// object, so later changes to one do not show in the other.
        /// </summary>
        public MCU(byte _mcuAddr, DivisState _divS)
        {
            m_MCUAddr = _mcuAddr;
            Divis_0 = new DivisState(_divS);
            Divis_1 = new DivisState(_divS);
            GetBrightness();
        }
        public MCU(byte _mcuAddr, DivisState _div0, DivisState _div1)
        {
            m_MCUAddr = _mcuAddr;
            Divis_0 = new DivisState(_div0);
            Divis_1 = new DivisState(_div1);
            GetBrightness();
        }

        /// <summary>
        /// Get Firmware Version of MCU
        /// </summary>
        /// <param name="iVer">1: for LED firmware / 2: for AppCode firmware</param>
        /// <param name="_ver">return ver value </param>
        /// <returns>status code</returns>
        public UInt32 GetFWVersion(int iVer, ref int _ver)
        {
            // Reads the high byte, shifts it left by 8 and ORs in the low byte. For example, HB
            // 0x01 and LB 0x23 give 0x0123 (291). Any failed read, or an iVer other than 1 or 2,
            // sets _ver to -1 and returns ERROR_INVALID_OPERATION.
            UInt32 iStatus = 0;
            byte _btVer = 0;

            switch (iVer)
            {
                case 1:
                    iStatus = GetMcuRegValue(FWVER1_HB, ref _btVer);
                    if (iStatus != ERROR_SUCCESS)
                    {
                        _ver = -1;
                        return ERROR_INVALID_OPERATION;
                    }
                    _ver = _btVer;
                    // Move the high byte up before the second read reuses _btVer for the low byte.
                    _ver <<= 8;
                    iStatus = GetMcuRegValue(FWVER1_LB, ref _btVer);
                    if (iStatus != ERROR_SUCCESS)
                    {
                        _ver = -1;
                        return ERROR_INVALID_OPERATION;
                    }
                    _ver = _ver | _btVer;

                    break;

                case 2:
                    iStatus = GetMcuRegValue(FWVER2_HB, ref _btVer);
                    if (iStatus != ERROR_SUCCESS)
                    {
                        _ver = -1;
                        return ERROR_INVALID_OPERATION;
                    }
                    _ver = _btVer;
                    _ver <<= 8;
                    iStatus = GetMcuRegValue(FWVER2_LB, ref _btVer);
                    if (iStatus != ERROR_SUCCESS)
                    {
                        _ver = -1;
                        return ERROR_INVALID_OPERATION;
                    }
                    _ver = _ver | _btVer;

                    break;

                default:
                    _ver = -1;
                    return ERROR_INVALID_OPERATION;

            }//switch

            return iStatus;

        }
        //GetFWVersion

        /// <summary>
        /// Get MCU is Running or Stop state
        /// </summary>
        /// <returns></returns>
        public UInt32 GetRunningState()
        {

            // Only an HTCTL value of exactly 0x01 counts as running. Values such as 0x09 or 0x02
            // read as stopped. m_bRunning is updated even when the bus call reports a failure
            // status, and only an exception turns the result into ERROR_INVALID_OPERATION.
            UInt32 iStatus = 0;
            byte btVal = 0;

            try
            {
                iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, HTCTL, 0, ref btVal, 1, 0);
                if (btVal == 0x01)
                {
                    m_bRunning = true;
                }
                else
                {
                    m_bRunning = false;
                }

            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex142]: " + _ex.Message, true);
            }

            return iStatus;

        }
        //GetRunningState

        /// <summary>
        /// MCU off
        /// </summary>
        /// <returns></returns>
        public UInt32 MCU_Off(bool bSave = true)
        {
            UInt32 iStatus = 0;

            //stop LED, Scene task if enable
            SceneTaskStop();

            // The scene tasks are stopped first, because a running task would start the LEDs again
            // on its next step. SceneTaskStop blocks until they end.
            iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, HTCTL, TRSLV, ref pNull, 0, 0);

            // With bSave false the cached modes stay as they were, so Divis_0 and Divis_1 still
            // report the effects that were active before the LEDs were turned off.
            if (bSave)
            {
                Divis_0.DivMode = LedMode.Off;
                Divis_1.DivMode = LedMode.Off;
            }

            return iStatus;
        }
        /// <summary>
        /// The division returns to the normal action mode, pattern 0x8A is loaded and allowed to
        /// finish, and then 0x10 is written. The status reflects only exceptions, because the
        /// return values of the MCU_Rw calls are not kept.
        /// </summary>
        public UInt32 Division_DarkOff(int iDivs)
        {
            UInt32 iStatus = 0;

            try
            {
                if (iDivs == 0)
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1MN, 0x00, ref pNull, 0, 0);
                    Divis_0.ActMode = McuActMode.Normal;
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1PN, 0x8A, ref pNull, 0, 0);
                    // This waits up to about 300 ms for bit 7 of the PN register to clear. Its
                    // false result on timeout is not checked here.
                    WaitforLoadPatternFinish(LED1PN);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, HTCMD, 0x10, ref pNull, 0, 0);
                    Divis_0.DivMode = LedMode.DarkOff;
                }//Divs 0
                else
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2MN, 0x00, ref pNull, 0, 0);
                    Divis_1.ActMode = McuActMode.Normal;
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2PN, 0x8A, ref pNull, 0, 0);
                    WaitforLoadPatternFinish(LED2PN);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x10, ref pNull, 0, 0);
                    Divis_1.DivMode = LedMode.DarkOff;
                }

            }
            catch (Exception _ex)
            {
                LogFile.wrLog("[ex551]: " + _ex.Message, true);
                iStatus = ERROR_INVALID_OPERATION;
            }


            return iStatus;

        }
        /// <summary>
        /// Fill MCU Color Table
        /// </summary>
        /// <param name="_color"></param>
        /// <param name="iTime"></param>    
        /// <param name="bClearState"> false: retain previous state of Auto/Flash state when change color
        ///                          true: clear state to 0 when change color</param>
        /// <returns></returns>
        public UInt32 FillMCUColorTable(Color _color, int iTime, bool bClearState = false)
        {

            // Writes one color into both divisions' slots on page 1: division 0 uses offsets 0x00
            // to 0x03 and division 1 uses 0x08 to 0x0B. The fourth byte of each slot is the time,
            // with 0 replaced by 1. The time is cast to byte, so 300 becomes 44. After returning
            // to page 0 the method sets bit 0x10 in both FE1R registers.
            bool bOK = true;
            UInt32 iStatus = ERROR_SUCCESS;

            byte btLED1 = 0, btLED2 = 0;

            try
            {
                //Set page to 1 for writing color table
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0xF0, 0x01, ref pNull, 0, 0);
                // Gives the MCU time to act on the page write before WaitPageSwitch starts
                // polling.
                Thread.Sleep(50);
                bOK = WaitPageSwitch(0x01);
                // If page 1 is not confirmed, the method returns before any color is written or
                // cached, and the MCU stays on whatever page it reached.
                if (!bOK)
                    return ERROR_INVALID_OPERATION;

                InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x00, _color.R, ref pNull, 0, 0);
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x01, _color.G, ref pNull, 0, 0);
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x02, _color.B, ref pNull, 0, 0);
                if (iTime == 0)
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x03, 0x01, ref pNull, 0, 0); //prevent 0
                }
                else
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x03, (byte)iTime, ref pNull, 0, 0);
                }

                //save color
                Divis_0.DivColor = _color;

                InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x08, _color.R, ref pNull, 0, 0);
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x09, _color.G, ref pNull, 0, 0);
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x0A, _color.B, ref pNull, 0, 0);
                if (iTime == 0)
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x0B, 0x01, ref pNull, 0, 0);
                }
                else
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x0B, (byte)iTime, ref pNull, 0, 0);
                }

                //save color
                Divis_1.DivColor = _color;


                //Set Page to Normal
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0xF0, 0x00, ref pNull, 0, 0);
                Thread.Sleep(50);
                // The result of switching back to page 0 is ignored, so the FE1R updates below go
                // ahead even if the read-back page still differs.
                WaitPageSwitch(0x00);

                if (bClearState)
                {
                    // Clearing state means FE1R becomes exactly 0x10, which also drops the effect
                    // bits and bit 7.
                    int i = 0x10;
                    btLED2 = btLED1 = (byte)i;
                }
                else
                {
                    //fill bit 4, cc bit when still mode was configured.
                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btLED1, 1, 0);
                    // Setting 0x10 on the value read back keeps every bit that was already set.
                    // Both reads assign iStatus, so only the second status survives.
                    btLED1 |= 0x10;
                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x00, ref btLED2, 1, 0);
                    btLED2 |= 0x10;
                }
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btLED1, ref pNull, 0, 0);
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, btLED2, ref pNull, 0, 0);

            }
            catch (Exception)
            {
                // All exceptions become ERROR_INVALID_OPERATION and nothing is logged.
                iStatus = ERROR_INVALID_OPERATION;
            }

            return iStatus;
        }
        /// <summary>
        /// Works on one division. Any nonzero iDivis means division 1. Unlike FillMCUColorTable,
        /// the time byte is written only when iTime is nonzero, and then it is set to 0x01, not to
        /// iTime. With iTime 0 the time slot keeps its previous value.
        /// </summary>
        public UInt32 FillDivsColorTable(int iDivis, Color _color, int iTime, bool bSave = true)
        {

            UInt32 iStatus = 0;
            bool bOK = true;

            byte btLED1 = 0, btLED2 = 0;

            try
            {
                //Set page to 1 for writing color table
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0xF0, 0x01, ref pNull, 0, 0);
                Thread.Sleep(50);
                bOK = WaitPageSwitch(0x01);
                if (!bOK)
                    return ERROR_INVALID_OPERATION;

                if (iDivis == 0)
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x00, _color.R, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x01, _color.G, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x02, _color.B, ref pNull, 0, 0);
                    if (iTime != 0)
                    {
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x03, 0x01, ref pNull, 0, 0);
                    }

                    //save color
                    if (bSave)
                    {

                        // The cached color is replaced only when it differs. With bSave false the
                        // cache keeps the old color even though the MCU has the new one.
                        if (Divis_0.DivColor != _color)
                        {
                            Divis_0.DivColor = _color;
                        }
                    }

                }
                else
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x08, _color.R, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x09, _color.G, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x0A, _color.B, ref pNull, 0, 0);
                    if (iTime != 0)
                    {
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x0B, 0x01, ref pNull, 0, 0);
                    }

                    //save color
                    if (bSave)
                    {
                        if (Divis_1.DivColor != _color)
                        {
                            Divis_1.DivColor = _color;
                        }
                    }
                }

                //Set Page to Normal
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0xF0, 0x00, ref pNull, 0, 0);
                Thread.Sleep(50);
                WaitPageSwitch(0x00);


                if (iDivis == 0)
                {
                    //fill bit 4 when still mode was configured.
                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btLED1, 1, 0);
                    // 0x9B keeps bits 7, 4, 3, 1 and 0 and clears bits 6, 5 and 2, so the blending
                    // bit goes while breath, flash, sync and white-LED bits stay. For example,
                    // 0x95 becomes 0x91 and then stays 0x91 after the OR.
                    btLED1 &= 0x9B; //1001_1011            
                    btLED1 |= 0x10;
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btLED1, ref pNull, 0, 0);
                }
                else
                {
                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x00, ref btLED2, 1, 0);
                    btLED2 &= 0x9B; //1001_1011
                    btLED2 |= 0x10;
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, btLED2, ref pNull, 0, 0);
                }
            }
            catch (Exception)
            {
                iStatus = ERROR_INVALID_OPERATION;
            }

            return iStatus;
        }
        /// <summary>
        /// A single read at the given offset on whichever page is currently selected. The caller
        /// must make sure the right page is active.
        /// </summary>
        public UInt32 GetMcuRegValue(byte regOffset, ref byte rtnVal)
        {
            UInt32 iStatus = 0;

            iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, regOffset, 0x00, ref rtnVal, 1, 0);

            return iStatus;
        }

        /// <summary>
        /// A single write at the given offset on the current page. The return value is the MCU_Rw
        /// status.
        /// </summary>
        public UInt32 SetMcuRegValue(byte regOffset, byte value)
        {
            UInt32 iStatus = 0;

            iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, regOffset, value, ref pNull, 0, 0);

            return iStatus;
        }
        /// <summary>
        /// Set specific LEDDT3R to cust color table time
        /// </summary>
        /// <param name="iReg">0:LED1DT3R 1:LED2DT3R</param>
        /// <param name="val"></param>
        /// <returns></returns>
        public UInt32 SetMcuDTRValue(int iReg, int val)
        {
            // Splits val into a high and a low byte and writes the same value to both divisions'
            // DT1R, DT2R or DT3R pair. For example, val 376 gives HB 0x01 and LB 0x78. Bits above
            // 15 are lost in the byte casts. iStatus is overwritten four times, so only the last
            // write's status comes back.
            UInt32 iStatus = 0;

            byte btLB, btHB;

            btHB = (byte)(val >> 8);
            btLB = (byte)(val & 0xFF);

            switch (iReg)
            {
                case 0:
                    iStatus = SetMcuRegValue(LED1DT1R_HB, btHB);
                    iStatus = SetMcuRegValue(LED1DT1R_LB, btLB);
                    iStatus = SetMcuRegValue(LED2DT1R_HB, btHB);
                    iStatus = SetMcuRegValue(LED2DT1R_LB, btLB);
                    break;
                case 1:
                    iStatus = SetMcuRegValue(LED1DT2R_HB, btHB);
                    iStatus = SetMcuRegValue(LED1DT2R_LB, btLB);
                    iStatus = SetMcuRegValue(LED2DT2R_HB, btHB);
                    iStatus = SetMcuRegValue(LED2DT2R_LB, btLB);
                    break;
                case 2:
                    //special use for switch page. Restore when pages switched
                    this.def_LEDDT3R_HB = btHB;
                    this.def_LEDDT3R_LB = btLB;

                    iStatus = SetMcuRegValue(LED1DT3R_HB, btHB);
                    iStatus = SetMcuRegValue(LED1DT3R_LB, btLB);
                    iStatus = SetMcuRegValue(LED2DT3R_HB, btHB);
                    iStatus = SetMcuRegValue(LED2DT3R_LB, btLB);
                    break;

                default:
                    return ERROR_INVALID_OPERATION;
            }//switch

            return iStatus;

        }
        /// <summary>
        /// Only the low byte of the stored default is returned, so a default of 0x0118 reads back
        /// as 0x18.
        /// </summary>
        public byte GetDT3RValue()
        {
            return def_LEDDT3R_LB;
        }
        /// <summary>
        /// Writes LED_START or LED_STOP to HTCTL without touching the scene tasks. The internal
        /// stop, reload and start sequences use it for that reason. The start branch reapplies the
        /// white-LED bits synchronously.
        /// </summary>
        public void Start(bool bStart = true)
        {

            if (bStart)
            {
                LogFile.wrLog(string.Format("{0:X}, Start().Start called", m_MCUAddr), false);
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, HTCTL, LED_START, ref pNull, 0, 0);
                m_bRunning = true;

                // White-LED state is reapplied before Start returns.
                RestoreWLedState();


            }
            else
            {
                LogFile.wrLog(string.Format("{0:X}, Start().Stop called", m_MCUAddr), false);
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, HTCTL, LED_STOP, ref pNull, 0, 0);
                m_bRunning = true;
            }


        }//Start

        /// <summary>
        /// Only address 0x50 may send LED_ALL_START. Any other address gets ERROR_INVALID_OPERATION
        /// without a bus write.
        /// </summary>
        public UInt32 AllStart()
        {
            UInt32 uiStatus = 0;

            if (m_MCUAddr != 0x50)
            {
                return ERROR_INVALID_OPERATION;
            }
            LogFile.wrLog(string.Format("MCU_{0:X}, AllStart() is called.", m_MCUAddr), false);
            uiStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, HTCTL, LED_ALL_START, ref pNull, 0, 0);
            m_bRunning = true;
            // Here the white-LED state is restored on a worker task, so those writes may still be
            // pending when AllStart returns. Start does the same work synchronously.
            Task.Factory.StartNew(() =>
            {
                RestoreWLedState();
            });
            return uiStatus;
        }

        /// <summary>
        /// Starting writes LED_START, restores the white LEDs in the background, and launches a
        /// scene task for each division flagged by SetAsSceneMode. The scene lists must already be
        /// built by Set_Div_AdvSceneMode. Stopping writes LED_STOP and then blocks in SceneTaskStop
        /// until every task has ended.
        /// </summary>
        public UInt32 StartLED(bool bStart)
        {

            UInt32 iStatus = 0;

            try
            {
                if (bStart)
                {
                    string strLog = string.Format("####### MCU = {0:x}, StartLED().START is called #######", m_MCUAddr);
                    LogFile.wrLog(strLog, false);

                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, HTCTL, LED_START, ref pNull, 0, 0);
                    m_bRunning = true;

                    Task.Factory.StartNew(() =>
                    {
                        RestoreWLedState();
                    }
                    );

                    #region "Start Scenes Task"
                    //start scene task D0
                    if (m_Scene_D0)
                    {
                        // The flag is cleared before the task is queued, so a SceneTaskStop call
                        // that comes right after this waits for the task instead of treating it as
                        // already stopped.
                        bSceneD0_Stoped = false;
                        // A new source is needed each time, because the continuation of the
                        // previous run disposed the old one.
                        cts_D0 = new CancellationTokenSource();
                        // Since the token is also passed to StartNew, a cancellation before the
                        // task begins keeps the delegate from running. The continuation still
                        // fires in that case.
                        Task task_D0 = Task.Factory.StartNew(() =>
                        {
                            SceneTask_D0();
                        }, cts_D0.Token);

                        // The continuation runs however the task ends. A
                        // ThrowIfCancellationRequested on the same token leaves it Canceled, and
                        // any other exception leaves it Faulted. In every case the stop flag is
                        // set again and the token source is disposed, so SceneTaskStop can return.
                        task_D0.ContinueWith((task) =>
                        {
                            try
                            {
                                bSceneD0_Stoped = true;
                                string strLog = string.Format("$$$$$$$ task_D0 mission completed，State：IsCanceled={0}, IsCompleted={1}, IsFaulted={2} $$$$$$$", task.IsCanceled, task.IsCompleted, task.IsFaulted);
                                LogFile.wrLog(strLog, true);
                            }
                            catch (AggregateException ex)
                            {
                                LogFile.wrLog("[ex501]: " + ex.Message, true);
                            }
                            finally
                            {
                                cts_D0.Dispose();
                            }

                        });
                    }//m_Scene_D0
                    if (m_Scene_D1)
                    {
                        bSceneD1_Stoped = false;
                        cts_D1 = new CancellationTokenSource();
                        Task task_D1 = Task.Factory.StartNew(() =>
                        {
                            SceneTask_D1();
                        }, cts_D1.Token);

                        task_D1.ContinueWith((task) =>
                        {
                            try
                            {
                                bSceneD1_Stoped = true;
                                string strLog = string.Format("$$$$$$$ task_D1 mission completed，State：IsCanceled={0}, IsCompleted={1}, IsFaulted={2} $$$$$$$", task.IsCanceled, task.IsCompleted, task.IsFaulted);
                                LogFile.wrLog(strLog, true);
                            }
                            catch (AggregateException ex)
                            {
                                LogFile.wrLog("[ex502]: " + ex.Message, true);
                            }
                            finally
                            {
                                cts_D1.Dispose();
                            }
                        });
                    }//m_Scene_D1
                    #endregion

                }
                else
                {
                    string strLog = string.Format("####### MCU = {0:x}, StartLED().STOP is called #######", m_MCUAddr);
                    LogFile.wrLog(strLog, false);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, HTCTL, LED_STOP, ref pNull, 0, 0);
                    m_bRunning = false;
                    // LED_STOP is written before the scene tasks are cancelled. A task that is
                    // inside SetSceneEff or SetTransition at that moment can still start the LEDs
                    // once more before it sees the cancellation.
                    SceneTaskStop();
                }



            }
            catch (Exception)
            {
                // Exceptions thrown synchronously here become ERROR_INVALID_OPERATION. Faults
                // inside the started tasks are reported only through the continuation's log.
                iStatus = ERROR_INVALID_OPERATION;
            }


            return iStatus;
        }

        /// <summary>
        /// Reload setting register
        /// </summary>
        /// <returns></returns>
        public UInt32 ReloadSetting()
        {
            // Writes 0x02 to HTCTL, waits 50 ms, then reads HTCTL until bit 0x02 clears, with at
            // most 10 more reads 50 ms apart, about 550 ms in all. A timeout is not reported, so
            // the status stays ERROR_SUCCESS. Callers wrap it in Start(false) and Start(true).
            UInt32 iStatus = 0;
            byte btVal = 0;
            int iTimeOut = 10;

            try
            {
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, HTCTL, 0x02, ref pNull, 0, 0);
                Thread.Sleep(50);
                // In this read call LED_STOP is only the unused value argument. It does not stop
                // the LEDs.
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, HTCTL, LED_STOP, ref btVal, 1, 0);
                while (((btVal & 0x02) != 0) && (iTimeOut > 0))
                {
                    Thread.Sleep(50);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, HTCTL, LED_STOP, ref btVal, 1, 0);
                    iTimeOut--;
                }
            }
            catch (Exception)
            {
                iStatus = ERROR_INVALID_OPERATION;
            }

            return iStatus;

        }

        /// <summary>
        /// Get current color of Division
        /// </summary>
        /// <param name="_iDiv"></param>
        /// <returns></returns>
        public Color Get_Div_CurrentColor(int _iDiv)
        {
            // Returns the cached color, not a value read from the MCU. Any index other than 0
            // selects division 1.
            Color targetColor;

            if (_iDiv == 0)
            {
                targetColor = Divis_0.DivColor;
            }
            else
            {
                targetColor = Divis_1.DivColor;
            }

            return targetColor;

        }

        /// <summary>
        /// Still Mode setting
        /// </summary>
        /// <param name="iDiv"></param>
        /// <returns></returns>
        public UInt32 Set_Div_StillMode(int iDiv)
        {
            // The division is set to the normal action mode, the double-flash bit is cleared, and
            // FE1R is rebuilt from bit 7 alone plus 0x10. That removes breath, flash, blending,
            // sync and wave bits.
            UInt32 iStatus = 0;
            byte btLED1 = 0, btLED2 = 0;

            try
            {
                if (iDiv == 0)
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1MN, 0x00, ref pNull, 0, 0);
                    Divis_0.ActMode = McuActMode.Normal;

                    ClearDFlashBit(iDiv);
                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btLED1, 1, 0);
                    btLED1 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    btLED1 |= 0x10; //enable CC
                    // For example, a read of 0x9D is masked to 0x80 and written back as 0x90.
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btLED1, ref pNull, 0, 0);

                    Divis_0.DivMode = LedMode.StillMode;
                }//Division 0
                else
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2MN, 0x00, ref pNull, 0, 0);
                    Divis_1.ActMode = McuActMode.Normal;
                    ClearDFlashBit(iDiv);
                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x00, ref btLED2, 1, 0);
                    btLED2 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    btLED2 |= 0x10; //enable CC
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, btLED2, ref pNull, 0, 0);

                    Divis_1.DivMode = LedMode.StillMode;
                }

            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex302]: " + _ex.Message, true);
            }

            return iStatus;

        }//Set_Div_StillMode
        /// <summary>
        /// Breath mode setting
        /// </summary>
        /// <param name="iDiv"></param>
        /// <returns></returns>
        public UInt32 Set_Div_BreathMode(int iDiv, bool bSync = false)
        {
            // Same rebuild as still mode, with ENABLE_BREATH added and SYNCLEDPA added when bSync
            // is set. bSync is applied only in the division 0 branch. For example, a read of 0x83
            // becomes 0x99 with sync and 0x91 without. SetBreathSpeed then writes DT1R, and its
            // error return is ignored.
            UInt32 iStatus = 0;
            byte btLED1 = 0, btLED2 = 0;

            try
            {
                if (iDiv == 0)
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1MN, 0x00, ref pNull, 0, 0);
                    Divis_0.ActMode = McuActMode.Normal;
                    ClearDFlashBit(iDiv);
                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btLED1, 1, 0);
                    btLED1 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath

                    if (bSync)
                    {
                        btLED1 |= (SYNCLEDPA | 0x10 | ENABLE_BREATH); //Breath + sync 
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btLED1, ref pNull, 0, 0);
                    }
                    else
                    {
                        btLED1 |= (0x10 | ENABLE_BREATH); //Breath
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btLED1, ref pNull, 0, 0);
                    }

                    Divis_0.DivMode = LedMode.BreathMode;


                }//Division 0

                else
                {


                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2MN, 0x00, ref pNull, 0, 0);
                    Divis_1.ActMode = McuActMode.Normal;
                    ClearDFlashBit(iDiv);
                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x00, ref btLED2, 1, 0);
                    btLED2 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    btLED2 |= (0x10 | ENABLE_BREATH); //Breath
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, btLED2, ref pNull, 0, 0);

                    Divis_1.DivMode = LedMode.BreathMode;

                }

                SetBreathSpeed(iDiv);

            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex312]: " + _ex.Message, true);
            }

            return iStatus;

        }
        /// <summary>
        /// Set Beat Mode
        /// </summary>
        /// <param name="iDiv"></param>
        /// <returns></returns>
        public UInt32 Set_Div_BeatMode(int iDiv)
        {

            // Beat mode writes 0x02 to the MN register and leaves FE1R untouched. Division 0
            // always clears the double-flash bit. Division 1 clears it only when its cached mode
            // is DFlashMode.
            UInt32 iStatus = 0;

            try
            {
                if (iDiv == 0)
                {
                    ClearDFlashBit(iDiv);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1MN, 0x02, ref pNull, 0, 0);
                    Divis_0.ActMode = McuActMode.Beat;
                    Divis_0.DivMode = LedMode.BeatMode;
                }//Division 0
                else
                {
                    if (Divis_1.DivMode == LedMode.DFlashMode)
                    {
                        ClearDFlashBit(iDiv);
                    }
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2MN, 0x02, ref pNull, 0, 0);

                    Divis_1.ActMode = McuActMode.Beat;
                    Divis_1.DivMode = LedMode.BeatMode;

                }


            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex302]: " + _ex.Message, true);
            }

            return iStatus;

        }//Set_DIv_BeatMode

        /// <summary>
        /// Set flash mode
        /// </summary>
        /// <param name="iDiv"></param>
        /// <param name="bSync">true: add syncEn bit</param>
        /// <returns></returns>
        public UInt32 Set_Div_FlashMode(int iDiv, bool bSync = false, bool bDFlash = false)
        {
            // FE1R gets ENABLE_FLASH, plus SYNCLEDPA on division 0 when bSync is set. Bit 0x40 of
            // FE2R is then set or cleared to match bDFlash, and it is written only when it has to
            // change. For example, 0x12 becomes 0x52 with bDFlash, and 0x52 becomes 0x12 without
            // it. SetFlashSpeed writes DT2R last.
            UInt32 iStatus = 0;
            byte btLED1 = 0, btLED2 = 0;

            try
            {
                if (iDiv == 0)
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1MN, 0x00, ref pNull, 0, 0);
                    Divis_0.ActMode = McuActMode.Normal;
                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btLED1, 1, 0);
                    btLED1 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    if (bSync)
                    {
                        btLED1 |= (SYNCLEDPA | 0x10 | ENABLE_FLASH); //flash + sync
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btLED1, ref pNull, 0, 0);
                    }
                    else
                    {
                        btLED1 |= (0x10 | ENABLE_FLASH); //flash
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btLED1, ref pNull, 0, 0);
                    }

                    byte btVal1 = 0;
                    //udpate DFlash setting
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE2R, 0x00, ref btVal1, 1, 0);
                    if (bDFlash)
                    {
                        if ((btVal1 & 0x40) == 0)
                        {
                            btVal1 |= 0x40;
                            InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE2R, btVal1, ref pNull, 0, 0);

                        }
                        Divis_0.DivMode = LedMode.DFlashMode;
                    }
                    else
                    {
                        if ((btVal1 & 0x40) != 0)
                        {
                            btVal1 &= 0xBF;
                            InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE2R, btVal1, ref pNull, 0, 0);

                        }
                        Divis_0.DivMode = LedMode.FlashMode;
                    }


                }//Division 0
                else
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2MN, 0x00, ref pNull, 0, 0);
                    Divis_1.ActMode = McuActMode.Normal;
                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x00, ref btLED2, 1, 0);
                    btLED2 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    btLED2 |= (0x10 | ENABLE_FLASH); //flash
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, btLED2, ref pNull, 0, 0);


                    byte btVal1 = 0;
                    //udpate DFlash setting
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE2R, 0x00, ref btVal1, 1, 0);
                    if (bDFlash)
                    {
                        if ((btVal1 & 0x40) == 0)
                        {
                            btVal1 |= 0x40;
                            InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE2R, btVal1, ref pNull, 0, 0);

                        }
                        Divis_1.DivMode = LedMode.DFlashMode;
                    }
                    else
                    {
                        if ((btVal1 & 0x40) != 0)
                        {
                            btVal1 &= 0xBF;
                            InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE2R, btVal1, ref pNull, 0, 0);

                        }

                        Divis_1.DivMode = LedMode.FlashMode;
                    }
                }

                // The speed write happens after the mode bits, and its failure status, such as a
                // zero table entry, is not kept.
                SetFlashSpeed(iDiv, bDFlash);

            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[try_303]: " + _ex.Message, true);
            }

            return iStatus;
        }
        /// <summary>
        /// Set Auto mode
        /// </summary>
        /// <param name="iDiv"></param>
        /// <returns></returns>
        public UInt32 Set_Div_AutoMode(int iDiv, bool bSync = false)
        {
            // Selects pattern 0x88 and waits for it to load, then sets ENABLE_BLENDING in FE1R.
            // SYNCLEDPA is added only for division 0 when bSync is set. SetAutoSpeed finally
            // writes DT3R.
            UInt32 iStatus = 0;

            byte btLED1 = 0, btLED2 = 0;

            try
            {
                if (iDiv == 0)
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1MN, 0x00, ref pNull, 0, 0);
                    Divis_0.ActMode = McuActMode.Normal;
                    ClearDFlashBit(iDiv);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1PN, 0x88, ref pNull, 0, 0);

                    WaitforLoadPatternFinish(LED1PN);


                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btLED1, 1, 0);
                    btLED1 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    if (bSync)
                    {
                        btLED1 |= (SYNCLEDPA | 0x10 | ENABLE_BLENDING); //Auto
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btLED1, ref pNull, 0, 0);
                    }
                    else
                    {
                        btLED1 |= (0x10 | ENABLE_BLENDING); //Auto
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btLED1, ref pNull, 0, 0);
                    }

                    Divis_0.DivMode = LedMode.AutoMode;



                }//Division 0

                else
                {

                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2MN, 0x00, ref pNull, 0, 0);
                    Divis_1.ActMode = McuActMode.Normal;
                    ClearDFlashBit(iDiv);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2PN, 0x88, ref pNull, 0, 0);

                    WaitforLoadPatternFinish(LED2PN);

                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x00, ref btLED2, 1, 0);
                    btLED2 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    btLED2 |= (0x10 | ENABLE_BLENDING); //Auto
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, btLED2, ref pNull, 0, 0);

                    Divis_1.DivMode = LedMode.AutoMode;


                }

                SetAutoSpeed(iDiv);


            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex103]: " + _ex.Message, true);
            }

            return iStatus;
        }

        /// <summary>
        /// Set wave mode
        /// </summary>
        /// <param name="iDiv"></param>
        /// <returns></returns>
        public UInt32 Set_Div_WaveMode(int iDiv, int iIdx)
        {
            // Division 0 loads pattern 0x88, ORs 0x50 into FE1R and writes iIdx to LED1NR.
            // Division 1 ORs only 0x10 and writes iIdx - 1 to LED2NR, so iIdx 0 becomes 0xFF
            // through the byte cast. DivMode is set before SetAutoSpeed, and SetAutoSpeed looks
            // only at Divis_0's mode.
            UInt32 iStatus = 0;

            byte btLED1 = 0, btLED2 = 0;

            try
            {
                if (iDiv == 0)
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1MN, 0x00, ref pNull, 0, 0);
                    Divis_0.ActMode = McuActMode.Normal;

                    ClearDFlashBit(iDiv);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1PN, 0x88, ref pNull, 0, 0);

                    WaitforLoadPatternFinish(LED1PN);

                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btLED1, 1, 0);
                    btLED1 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    btLED1 |= 0x50; //Wave
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btLED1, ref pNull, 0, 0);

                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1NR, (byte)iIdx, ref pNull, 0, 0);

                    Divis_0.DivMode = LedMode.WaveMode;


                }//Division 0

                else
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2MN, 0x00, ref pNull, 0, 0);
                    Divis_1.ActMode = McuActMode.Normal;
                    ClearDFlashBit(iDiv);

                    //auto like setting to restore tr time
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2PN, 0x88, ref pNull, 0, 0);

                    WaitforLoadPatternFinish(LED2PN);

                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x00, ref btLED2, 1, 0);
                    btLED2 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    btLED2 |= 0x10;
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, btLED2, ref pNull, 0, 0);

                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2NR, (byte)(iIdx - 1), ref pNull, 0, 0);


                    Divis_1.DivMode = LedMode.WaveMode;
                }

                SetAutoSpeed(iDiv);

            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex541]: Set_Div_WaveMode(), " + _ex.Message, true);
            }

            return iStatus;
        }

        /// <summary>
        /// Set specific division as Still mode by Color Pack config.
        /// </summary>
        /// <param name="iDivision">0: Division 0, 1: Division 1</param>
        /// <param name="lstCSData"></param>
        /// <returns></returns>
        public UInt32 Set_Div_AdvStillMode(int iDivision, List<Color_Sceenes_class> lstCSData)
        {
            // An empty list returns 1, which is not one of the named status codes. Otherwise scene
            // tasks are stopped, the scene flag is cleared, and the first entry's color is loaded
            // before still mode is applied. The status of the color-table fill is not kept.
            UInt32 iStatus = 0;
            if (lstCSData.Count == 0)
            {
                return 1;
            }

            SceneTaskStop();
            SetAsSceneMode(iDivision, false);

            // The color value is cast to int and split into ARGB channels by Color.FromArgb(int).
            Color cTarget = Color.FromArgb((int)lstCSData[0].Color);

            FillDivsColorTable(iDivision, cTarget, 0, true);

            iStatus = Set_Div_StillMode(iDivision);

            return iStatus;

        }



        /// <summary>
        /// Advance Breath mode setting
        /// </summary>
        /// <param name="iDivision"></param>
        /// <param name="lstCSData"></param>
        /// <returns></returns>
        public UInt32 Set_Div_AdvBreathMode(int iDivision, List<Color_Sceenes_class> lstCSData)
        {
            // Same sequence as the advanced still mode, ending in breath mode without sync. An
            // empty list returns 1.
            UInt32 iStatus = 0;
            if (lstCSData.Count == 0)
            {
                return 1;
            }

            SceneTaskStop();
            SetAsSceneMode(iDivision, false);

            Color cTarget = Color.FromArgb((int)lstCSData[0].Color);

            FillDivsColorTable(iDivision, cTarget, 0, true);

            iStatus = Set_Div_BreathMode(iDivision);

            return iStatus;

        }

        /// <summary>
        /// Same sequence, ending in beat mode. Only the first entry is used, and an empty list
        /// returns 1.
        /// </summary>
        public UInt32 Set_Div_AdvBeatMode(int iDivision, List<Color_Sceenes_class> lstCSData)
        {
            UInt32 iStatus = 0;
            if (lstCSData.Count == 0)
            {
                return 1;
            }

            SceneTaskStop();
            SetAsSceneMode(iDivision, false);

            Color cTarget = Color.FromArgb((int)lstCSData[0].Color);

            FillDivsColorTable(iDivision, cTarget, 0, true);

            iStatus = Set_Div_BeatMode(iDivision);

            return iStatus;

        }
        /// <summary>
        /// Advance Flash mode setting
        /// </summary>
        /// <param name="iDivision"></param>
        /// <param name="lstCSData"></param>
        /// <returns></returns>
        public UInt32 Set_Div_AdvFlashMode(int iDivision, List<Color_Sceenes_class> lstCSData)
        {
            // Same sequence, but an empty list returns ERROR_INVALID_OPERATION. Flash is set
            // without sync or double flash.
            UInt32 iStatus = 0;
            if (lstCSData.Count == 0)
            {
                return ERROR_INVALID_OPERATION;
            }

            SceneTaskStop();
            SetAsSceneMode(iDivision, false);

            Color cTarget = Color.FromArgb((int)lstCSData[0].Color);

            FillDivsColorTable(iDivision, cTarget, 0, true);

            iStatus = Set_Div_FlashMode(iDivision, false);

            return iStatus;
        }


        /// <summary>
        /// Same as the advanced flash mode, but it passes bDFlash true, so FE2R bit 0x40 is set and
        /// DT2R gets DFlashSpeed.
        /// </summary>
        public UInt32 Set_Div_AdvDFlashMode(int iDivision, List<Color_Sceenes_class> lstCSData)
        {
            UInt32 iStatus = 0;
            if (lstCSData.Count == 0)
            {
                return ERROR_INVALID_OPERATION;
            }

            SceneTaskStop();
            SetAsSceneMode(iDivision, false);

            Color cTarget = Color.FromArgb((int)lstCSData[0].Color);

            FillDivsColorTable(iDivision, cTarget, 0, true);

            iStatus = Set_Div_FlashMode(iDivision, false, true);

            return iStatus;
        }


        /// <summary>
        /// Advance Auto mode setting
        /// </summary>
        /// <param name="iDivision"></param>
        /// <param name="lstCSData"></param>
        /// <returns></returns>
        public UInt32 Set_Div_AdvAutoMode(int iDivision, List<Color_Sceenes_class> lstCSData)
        {
            // Needs at least three entries, and the scene tasks are stopped even when the count
            // check fails. The color differences are computed on a worker task while the division
            // is put in still mode, given the first color and restarted. The blending slots, DT3R,
            // the step count in FE2R and the blending bit in FE1R are written in that order.
            UInt32 iStatus = 0;

            List<DiffColor> lstDiffColor = new List<DiffColor>();
            int iTr = 0;
            byte btLED1 = 0, btLED2 = 0;

            SceneTaskStop();

            if (lstCSData.Count < 3)
            {
                return ERROR_INVALID_OPERATION;
            }


            // The lambda writes both lstDiffColor and iTr. The main thread reads them only after
            // task.Wait, so it sees completed values.
            Task task = Task.Factory.StartNew(() =>
            {
                lstDiffColor = GetColorAutoData(lstCSData, ref iTr);
            });


            try
            {
                SetAsSceneMode(iDivision, false);

                if (iDivision == 0)
                {
                    if (Divis_0.DivMode != LedMode.StillMode)
                    {
                        Set_Div_StillMode(iDivision);
                    }

                    // bSave is false, so Divis_0.DivColor keeps the color from before this call.
                    FillDivsColorTable(iDivision, Color.FromArgb((int)lstCSData[0].Color), 0, false);

                    Start(false);
                    ReloadSetting();
                    Start(true);

                    // Wait also rethrows any exception from GetColorAutoData inside an
                    // AggregateException, which the catch below turns into
                    // ERROR_INVALID_OPERATION.
                    task.Wait();//fill color blending pattern.

                    FillDivsColorBlendingPattern(iDivision, lstDiffColor);

                    // The transition time comes from the first entry, times 114. For example,
                    // TransitionsTime 5 gives 570 (0x023A), so HB is 0x02 and LB is 0x3A. Results
                    // above 65535 wrap in the ushort cast.
                    ushort uTime = (ushort)Get_Div_TransimitionTime(iDivision, iTr);
                    byte btLB = (byte)(uTime);
                    byte btHB = (byte)(uTime >> 8);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1DT3R_HB, btHB, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1DT3R_LB, btLB, ref pNull, 0, 0);
                    // Marks DT3R as changed, so RestoreLED1DT3RValue is the way back to the stored
                    // default.
                    LED1DT3R_Changed = true;
                    // For example, 4 entries give (4 - 1) + 0x10 = 0x13, and 3 entries give 0x12.
                    byte targetCnt = (byte)((lstCSData.Count - 1) + 0x10);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE2R, targetCnt, ref pNull, 0, 0);

                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btLED1, 1, 0);
                    btLED1 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    btLED1 |= (0x10 | ENABLE_BLENDING); //Auto
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btLED1, ref pNull, 0, 0);


                    Divis_0.DivMode = LedMode.AutoMode;



                }//Division 0

                else
                {
                    if (Divis_1.DivMode != LedMode.StillMode)
                    {
                        Set_Div_StillMode(iDivision);
                    }

                    FillDivsColorTable(iDivision, Color.FromArgb((int)lstCSData[0].Color), 0, false);

                    Start(false);
                    ReloadSetting();
                    Start(true);

                    task.Wait();

                    FillDivsColorBlendingPattern(iDivision, lstDiffColor);

                    ushort uTime = (ushort)Get_Div_TransimitionTime(iDivision, iTr);
                    byte btLB = (byte)(uTime);
                    byte btHB = (byte)(uTime >> 8);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2DT3R_HB, btHB, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2DT3R_LB, btLB, ref pNull, 0, 0);
                    LED2DT3R_Changed = true;
                    byte targetCnt = (byte)((lstCSData.Count - 1) + 0x10);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE2R, targetCnt, ref pNull, 0, 0);

                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x00, ref btLED2, 1, 0);
                    btLED2 &= 0x80; //Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    btLED2 |= (0x10 | ENABLE_BLENDING); //Auto
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, btLED2, ref pNull, 0, 0);

                    Divis_1.DivMode = LedMode.AutoMode;
                }


            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex551]: Set_Div_AdvAutoMode(), " + _ex.Message, true);
            }

            return iStatus;
        }

        /// <summary>
        /// Needs at least three entries. It stops scene tasks, rebuilds the step and transition
        /// lists, flags the division as a scene division, and applies step 0 at once. No task is
        /// started here: StartLED(true) starts the playback task, and that task begins by waiting
        /// out step 0's time.
        /// </summary>
        public UInt32 Set_Div_AdvSceneMode(int iDivision, List<Color_Sceenes_class> lstCSData)
        {

            UInt32 iStatus = 0;

            if (lstCSData.Count < 3)
            {
                return ERROR_INVALID_OPERATION;
            }

            SceneTaskStop();

            //get data and create Scene data class
            iStatus = GetScenesData(iDivision, lstCSData);

            try
            {
                // The status from GetScenesData is later replaced by the result of Set_Scenes, so
                // an entry skipped during the build does not show in the return value.
                SetAsSceneMode(iDivision, true);

                if (iDivision == 0)
                {
                    // An Off step gets no color fill. Set_Scenes then applies dark off for it.
                    if (lstSD_D0[0].sType != SceneType.Off)
                    {
                        FillDivsColorTable(0, lstSD_D0[0].sColor, 0, true);
                    }

                    iStatus = Set_Scenes(0, lstSD_D0[0].sType);

                }//Division 0

                else
                {
                    if (lstSD_D1[0].sType != SceneType.Off)
                    {
                        FillDivsColorTable(1, lstSD_D1[0].sColor, 0, true);
                    }

                    iStatus = Set_Scenes(1, lstSD_D1[0].sType);
                }


            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex115]: Set_Div_AdvSceneMode(), " + _ex.Message, true);
            }

            return iStatus;

        }



        /// <summary>
        /// Set MCU/LED to Half Auto by fix color
        /// </summary>
        /// <returns></returns>
        public UInt32 Set_Div_HalfAutoMix(int iDivis, Color cStart, Color cEnd, int iTime)
        {
            // Puts the division in still mode if it is not there, loads cStart as its color (saved
            // to the cache), and restarts with a settings reload. It then stops the LEDs again and
            // writes one blending slot from cStart to cEnd over iTime, FE2R 0x12 and FE1R 0x34.
            // The LEDs stay stopped when it returns, and SetTransition starts them again.
            UInt32 iStatus = 0;
            byte btLED1 = 0, btLED2 = 0;


            try
            {
                if (iDivis == 0)
                {
                    if (Divis_0.DivMode != LedMode.StillMode)
                    {
                        Set_Div_StillMode(iDivis);
                    }

                    FillDivsColorTable(iDivis, cStart, 0, true);

                    Start(false);
                    ReloadSetting();
                    Start(true);

                    // This second Start(false) leaves the MCU stopped while the blending data and
                    // feature bits change.
                    Start(false);

                    List<DiffColor> lstDiffColor = new List<DiffColor>();

                    int iDiffR = cEnd.R - cStart.R;
                    int iDiffG = cEnd.G - cStart.G;
                    int iDiffB = cEnd.B - cStart.B;

                    ColorData cR = new ColorData();
                    ColorData cG = new ColorData();
                    ColorData cB = new ColorData();

                    // For example, cStart (255,0,0) and cEnd (0,0,255) give R (2,255), G (0,0) and
                    // B (1,255).
                    cR = GetColorData(iDiffR);
                    cG = GetColorData(iDiffG);
                    cB = GetColorData(iDiffB);

                    lstDiffColor.Add(new DiffColor(cR, cG, cB, (ushort)iTime));


                    iDiffR = cStart.R - cEnd.R;
                    iDiffG = cStart.G - cEnd.G;
                    iDiffB = cStart.B - cEnd.B;

                    cR = GetColorData(iDiffR);
                    cG = GetColorData(iDiffG);
                    cB = GetColorData(iDiffB);

                    FillDivsColorBlendingPattern(iDivis, lstDiffColor);

                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE2R, 0x12, ref pNull, 0, 0);

                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btLED1, 1, 0);
                    btLED1 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    // 0x34 combines 0x10, ENABLE_BLENDING and bit 0x20, on top of the kept bit 7.
                    btLED1 |= 0x34; //Auto
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btLED1, ref pNull, 0, 0);




                }
                else
                {
                    if (Divis_1.DivMode != LedMode.StillMode)
                    {
                        Set_Div_StillMode(iDivis);
                    }

                    FillDivsColorTable(iDivis, cStart, 0, true);

                    Start(false);
                    ReloadSetting();
                    Start(true);

                    Start(false);
                    List<DiffColor> lstDiffColor = new List<DiffColor>();

                    int iDiffR = cEnd.R - cStart.R;
                    int iDiffG = cEnd.G - cStart.G;
                    int iDiffB = cEnd.B - cStart.B;

                    ColorData cR = new ColorData();
                    ColorData cG = new ColorData();
                    ColorData cB = new ColorData();

                    cR = GetColorData(iDiffR);
                    cG = GetColorData(iDiffG);
                    cB = GetColorData(iDiffB);

                    lstDiffColor.Add(new DiffColor(cR, cG, cB, (ushort)iTime));


                    iDiffR = cStart.R - cEnd.R;
                    iDiffG = cStart.G - cEnd.G;
                    iDiffB = cStart.B - cEnd.B;

                    cR = GetColorData(iDiffR);
                    cG = GetColorData(iDiffG);
                    cB = GetColorData(iDiffB);

                    FillDivsColorBlendingPattern(iDivis, lstDiffColor);

                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE2R, 0x12, ref pNull, 0, 0);

                    iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x00, ref btLED2, 1, 0);
                    btLED2 &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                    btLED2 |= 0x34; //Auto
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, btLED2, ref pNull, 0, 0);

                }
            }
            catch (Exception _ex)
            {
                LogFile.wrLog("[ex325]: " + _ex.Message, true);
                iStatus = ERROR_INVALID_OPERATION;
            }

            return iStatus;
        }


        /// <summary>
        /// Stops scene tasks and then applies the mode to division 0 and then division 1. The
        /// second call overwrites iStatus, so only division 1's result comes back.
        /// </summary>
        public UInt32 Set_Mcu_StillMode()
        {
            UInt32 iStatus = 0;
            //Stop Scene task if enable.
            SceneTaskStop();


            iStatus = Set_Div_StillMode(0);
            iStatus = Set_Div_StillMode(1);


            return iStatus;
        }
        /// <summary>
        /// Passes bSync true for both divisions, but only the division 0 branch of
        /// Set_Div_BreathMode adds the sync bit.
        /// </summary>
        public UInt32 Set_Mcu_BreathMode()
        {
            UInt32 iStatus = 0;
            //Stop Scene task if enable.
            SceneTaskStop();

            iStatus = Set_Div_BreathMode(0, true);
            iStatus = Set_Div_BreathMode(1, true);

            return iStatus;
        }
        /// <summary>
        /// Flash on both divisions with bSync true, without double flash. As with breath, the sync
        /// bit lands only in division 0.
        /// </summary>
        public UInt32 Set_Mcu_FlashMode()
        {
            UInt32 iStatus = 0;
            //Stop Scene task if enable.
            SceneTaskStop();

            iStatus = Set_Div_FlashMode(0, true);
            iStatus = Set_Div_FlashMode(1, true);

            return iStatus;
        }

        /// <summary>
        /// Double flash on both divisions: FE2R bit 0x40 is set and DT2R gets DFlashSpeed for each.
        /// </summary>
        public UInt32 Set_Mcu_DFlashMode()
        {
            UInt32 iStatus = 0;
            //Stop Scene task if enable.
            SceneTaskStop();

            iStatus = Set_Div_FlashMode(0, true, true);
            iStatus = Set_Div_FlashMode(1, true, true);

            return iStatus;
        }

        /// <summary>
        /// Auto on both divisions. Each call reloads pattern 0x88 and writes DT3R through
        /// SetAutoSpeed.
        /// </summary>
        public UInt32 Set_Mcu_AutoMode()
        {
            UInt32 iStatus = 0;
            //Stop Scene task if enable.
            SceneTaskStop();

            iStatus = Set_Div_AutoMode(0, true);
            iStatus = Set_Div_AutoMode(1, true);

            return iStatus;
        }
        /// <summary>
        /// Beat on both divisions. Only division 1's result comes back.
        /// </summary>
        public UInt32 Set_Mcu_BeatMode()
        {
            UInt32 iStatus = 0;
            //Stop Scene task if enable.
            SceneTaskStop();

            iStatus = Set_Div_BeatMode(0);
            iStatus = Set_Div_BeatMode(1);

            return iStatus;
        }
        /// <summary>
        /// Random mode is carried out as dark off on both divisions, through pattern 0x8A.
        /// </summary>
        public UInt32 Set_Mcu_RandomMode()
        {
            UInt32 iStatus = 0;
            //Stop Scene task if enable.
            SceneTaskStop();

            iStatus = Division_DarkOff(0);
            iStatus = Division_DarkOff(1);

            return iStatus;
        }
        /// <summary>
        /// Wave on both divisions with the same index. Division 1 writes iIdx - 1 to its NR
        /// register.
        /// </summary>
        public UInt32 Set_Mcu_WaveMode(int iIdx)
        {
            UInt32 iStatus = 0;
            //Stop Scene task if enable.
            SceneTaskStop();

            iStatus = Set_Div_WaveMode(0, iIdx);
            iStatus = Set_Div_WaveMode(1, iIdx);


            return iStatus;

        }

        /// <summary>
        /// Set half-Automix on LED and MCU
        /// </summary>
        /// <param name="bSetMode"></param>
        /// <param name="cStart"></param>
        /// <param name="cEnd"></param>
        /// <param name="iTime"></param>
        /// <returns></returns>
        public UInt32 Set_Mcu_HalfAutoMix(bool bSetMode, Color cStart, Color cEnd, int iTime = 1)
        {

            // Stops the LEDs and leaves them stopped. One cStart-to-cEnd blending step is written
            // into both divisions' slot areas, and both FE1R registers get 0x34 with bit 7 kept.
            // No color table is written, so only the difference between the two colors reaches the
            // MCU. FE2R is set to 0x12 only when bSetMode is true.
            UInt32 iStatus = 0;
            byte btVal = 0;


            //Stop Scene task if enable.
            SceneTaskStop();


            try
            {

                Start(false);

                #region "Set Mixer Data to Registers"

                List<DiffColor> lstDiffColor = new List<DiffColor>();

                int iDiffR = cEnd.R - cStart.R;
                int iDiffG = cEnd.G - cStart.G;
                int iDiffB = cEnd.B - cStart.B;

                ColorData cR = new ColorData();
                ColorData cG = new ColorData();
                ColorData cB = new ColorData();

                cR = GetColorData(iDiffR);
                cG = GetColorData(iDiffG);
                cB = GetColorData(iDiffB);

                lstDiffColor.Add(new DiffColor(cR, cG, cB, (ushort)iTime));
                #endregion

                // The status of the page-1 write is ignored, so the feature bits below are set
                // even if the page switch failed.
                FillMcuColorBlendingPattern(lstDiffColor);


                if (bSetMode)
                {

                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE2R, 0x12, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE2R, 0x12, ref pNull, 0, 0);


                }

                iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btVal, 1, 0);
                btVal &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                btVal |= 0x34; //Auto
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btVal, ref pNull, 0, 0);

                iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x00, ref btVal, 1, 0);
                btVal &= 0x80;//Bit[6]: Blending disable, Bit[5:4]: No flash, only breath
                btVal |= 0x34; //Auto
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, btVal, ref pNull, 0, 0);



            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex405]: Set_Mcu_HalfAutoMix(), " + _ex.Message, true);
            }

            return (iStatus);
        }
        /// <summary>
        /// Half Automix mode 2 for color pack configuration
        /// </summary>
        /// <param name="cStart"></param>
        /// <param name="cEnd"></param>
        /// <param name="iTime">100ms</param>
        /// <returns></returns>
        public UInt32 Set_Mcu_HalfAutoMix2(Color cStart, Color cEnd, int iTime = 1)
        {
            // Runs Set_Div_HalfAutoMix on division 0 and then division 1. Each call stores cStart
            // as that division's color and leaves the LEDs stopped. The method always returns 0.
            UInt32 iStatus = 0;

            //Stop Scene task if enable.
            SceneTaskStop();

            Set_Div_HalfAutoMix(0, cStart, cEnd, iTime);
            Set_Div_HalfAutoMix(1, cStart, cEnd, iTime);


            return iStatus;
        }

        /// <summary>
        /// For each division whose FE1R has the blending bit set, pattern 0x88 is reloaded and
        /// awaited. Then 0x10 is ORed in and FE1R is written back through the raw offsets 0x03 and
        /// 0x13. Scene tasks are not stopped here.
        /// </summary>
        public UInt32 Set_Mcu_PatternChange()
        {
            UInt32 iStatus = 0;
            byte btLED1 = 0, btLED2 = 0;

            iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btLED1, 1, 0);
            iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x00, ref btLED2, 1, 0);

            if ((btLED1 & 0x04) != 0)
            {
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1PN, 0x88, ref pNull, 0, 0);
                WaitforLoadPatternFinish(LED1PN);
            }

            if ((btLED2 & 0x04) != 0)
            {
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2PN, 0x88, ref pNull, 0, 0);
                WaitforLoadPatternFinish(LED2PN);
            }

            btLED1 |= 0x10;
            btLED2 |= 0x10;

            iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x03, btLED1, ref pNull, 0, 0);
            iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, 0x13, btLED2, ref pNull, 0, 0);

            return iStatus;
        }
        /// <summary>
        /// Division LED color calibration
        /// </summary>
        /// <param name="iDivi">0: Division 0 / 1: Division 1</param>
        /// <param name="_ph">@ref PinHeader</param>
        /// <returns></returns>
        public UInt32 RGB_Calibration(int iDivi, PinHeader _ph)
        {
            // Packs three calibration values into the PD registers. PD1R gets G in the high nibble
            // and R in the low nibble. PD2R keeps its high nibble and gets B in the low nibble.
            // For example, G 3 and R 5 give 0x35, and B 7 with PD2R 0xA2 gives 0xA7. Values above
            // 15 spill into the neighbouring bits.
            UInt32 iStatus = 0;

            byte btVal = 0;

            int iSetByte = (_ph.ph_G << 4) | _ph.ph_R;
            int iBlue = _ph.ph_B;

            if (iDivi == 0)
            {
                iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1PD1R, (byte)iSetByte, ref pNull, 0, 0);
                iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1PD2R, 0x00, ref btVal, 1, 0);
                btVal &= 0xF0;
                btVal |= (byte)iBlue;
                iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1PD2R, btVal, ref pNull, 0, 0);

            }
            else
            {   //iDivi == 1
                iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2PD1R,  (byte)iSetByte, ref pNull, 0, 0);
                iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2PD2R, 0x00, ref btVal, 1, 0);
                btVal &= 0xF0;
                btVal |= (byte)iBlue;
                iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2PD2R, btVal, ref pNull, 0, 0);

            }

            return iStatus;
        }

        /// <summary>
        /// Read-modify-write of bit 7 in FE1R at 0x03 or 0x13, with the result cached for
        /// RestoreWLedState. For address 0x50 the Division argument is ignored: offset 0x03 is
        /// always used and the result goes into WLED2_On. RestoreWLedState follows the same mapping
        /// for that address.
        /// </summary>
        public void TurnOnWhiteLight(int Division, bool bTurnOn)
        {
            byte val = 0;

            if (m_MCUAddr == 0x50)
            {
                if (bTurnOn)
                {
                    GetMcuRegValue(0x03, ref val);
                    val |= 0x80;
                    SetMcuRegValue(0x03, val);
                    WLED2_On = true;

                    LogFile.wrLog("WLED on", false);

                    return;
                }
                else
                {
                    GetMcuRegValue(0x03, ref val);
                    val &= 0x7F;
                    SetMcuRegValue(0x03, val);

                    WLED2_On = false;

                    LogFile.wrLog("WLED Off", false);
                    return;
                }
            }
            else
            {
                if (Division == 0)
                {
                    if (bTurnOn)
                    {
                        GetMcuRegValue(0x03, ref val);
                        val |= 0x80;
                        SetMcuRegValue(0x03, val);
                        WLED1_On = true;
                        return;
                    }
                    else
                    {
                        GetMcuRegValue(0x03, ref val);
                        val &= 0x7F;
                        SetMcuRegValue(0x03, val);
                        WLED1_On = false;
                        return;
                    }
                }
                else
                {
                    if (bTurnOn)
                    {
                        GetMcuRegValue(0x13, ref val);
                        val |= 0x80;
                        SetMcuRegValue(0x13, val);
                        WLED2_On = true;
                        return;
                    }
                    else
                    {
                        GetMcuRegValue(0x13, ref val);
                        val &= 0x7F;
                        SetMcuRegValue(0x13, val);

                        WLED2_On = false;
                        return;
                    }
                }
            }


        }

        #endregion

        #region "Recorver D3TR Function"

        /// <summary>
        /// Writes the stored default back to LED1's DT3R and clears its changed flag. The same
        /// default serves both divisions.
        /// </summary>
        public UInt32 RestoreLED1DT3RValue()
        {
            UInt32 iStatus = 0;

            iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1DT3R_HB, def_LEDDT3R_HB, ref pNull, 0, 0);
            iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1DT3R_LB, def_LEDDT3R_LB, ref pNull, 0, 0);
            LED1DT3R_Changed = false;


            return iStatus;


        }

        /// <summary>
        /// The LED2 counterpart of RestoreLED1DT3RValue, using the same shared default.
        /// </summary>
        public UInt32 RestoreLED2DT3RValue()
        {
            UInt32 iStatus = 0;

            iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2DT3R_HB, def_LEDDT3R_HB, ref pNull, 0, 0);
            iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2DT3R_LB, def_LEDDT3R_LB, ref pNull, 0, 0);
            LED2DT3R_Changed = false;

            return iStatus;


        }
        #endregion

        #region "Private Functions"
        /// <summary>
        /// True when the cached mode of the division is DarkOff, RandomMode, AutoMode or WaveMode,
        /// and false for every other mode. Any index other than 0 checks division 1.
        /// </summary>
        private bool ColorIsChanged(int iDivis)
        {
            if (iDivis == 0)
            {
                if (Divis_0.DivMode == LedMode.DarkOff ||
                    Divis_0.DivMode == LedMode.RandomMode ||
                    Divis_0.DivMode == LedMode.AutoMode ||
                    Divis_0.DivMode == LedMode.WaveMode)
                {
                    return true;
                }
            }
            else
            {
                if (Divis_1.DivMode == LedMode.DarkOff ||
                    Divis_1.DivMode == LedMode.RandomMode ||
                    Divis_1.DivMode == LedMode.AutoMode ||
                    Divis_1.DivMode == LedMode.WaveMode)
                {
                    return true;
                }
            }


            return false;
        }
        /// <summary>
        /// Fill Color Blending Pattern for Divisions
        /// </summary>
        /// <param name="iDivis">0: division0, 1: division1</param>
        /// <param name="lstDiffColor">validate transition pettern list</param>
        /// <returns></returns>
        private UInt32 FillDivsColorBlendingPattern(int iDivis, List<DiffColor> lstDiffColor)
        {
            // On page 1, each DiffColor entry fills an 8-byte slot. Offsets 0 to 2 of the slot
            // take the R, G and B directions, offsets 3 to 5 the magnitudes, and 6 to 7 the time
            // as high and low byte. Division 0 starts at 0x10 and division 1 at 0x48, so division
            // 0 has seven slots before it reaches division 1's area. For example, entry 2 of
            // division 1 starts at 0x58.
            UInt32 iStatus = 0;

            try
            {
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, PAGE_REG, 0x01, ref pNull, 0, 0);
                Thread.Sleep(50);
                bool bOK = WaitPageSwitch(0x01);
                if (!bOK)
                    return ERROR_INVALID_OPERATION;


                if (iDivis == 0)
                {
                    // The index is a byte and the offsets are cast to byte, so large lists wrap
                    // the register address.
                    for (byte _btIdx = 0; _btIdx < lstDiffColor.Count; _btIdx++)
                    {
                        DiffColor dC = lstDiffColor[_btIdx];

                        int _regVal = (_btIdx * 8);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x10 + _regVal), (byte)dC.cR.dirVal, ref pNull, 0, 0);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x13 + _regVal), (byte)dC.cR.colrVal, ref pNull, 0, 0);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x11 + _regVal), (byte)dC.cG.dirVal, ref pNull, 0, 0);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x14 + _regVal), (byte)dC.cG.colrVal, ref pNull, 0, 0);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x12 + _regVal), (byte)dC.cB.dirVal, ref pNull, 0, 0);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x15 + _regVal), (byte)dC.cB.colrVal, ref pNull, 0, 0);

                        //0x05: 10ms, 0x14: 50ms, 0x64: 500ms
                        ushort uTime = (ushort)(dC.uTime * 3);
                        // The time is tripled before splitting. For example, uTime 100 gives 300
                        // (0x012C), so HB is 0x01 and LB is 0x2C. A uTime above 21845 wraps in the
                        // ushort cast.
                        byte btHB = (byte)((uTime >> 8));
                        byte btLB = (byte)((uTime));
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x16 + _regVal), btHB, ref pNull, 0, 0);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x17 + _regVal), btLB, ref pNull, 0, 0);

                    }//for

                }//Divis 0
                else
                {
                    for (byte _btIdx = 0; _btIdx < lstDiffColor.Count; _btIdx++)
                    {
                        DiffColor dC = lstDiffColor[_btIdx];

                        int _regVal = (_btIdx * 8);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x48 + _regVal), (byte)dC.cR.dirVal, ref pNull, 0, 0);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x4B + _regVal), (byte)dC.cR.colrVal, ref pNull, 0, 0);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x49 + _regVal), (byte)dC.cG.dirVal, ref pNull, 0, 0);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x4C + _regVal), (byte)dC.cG.colrVal, ref pNull, 0, 0);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x4A + _regVal), (byte)dC.cB.dirVal, ref pNull, 0, 0);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x4D + _regVal), (byte)dC.cB.colrVal, ref pNull, 0, 0);

                        //0x05: 10ms, 0x14: 50ms, 0x64: 500ms
                        ushort uTime = (ushort)(dC.uTime * 3);
                        byte btHB = (byte)((uTime >> 8));
                        byte btLB = (byte)((uTime));
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x4E + _regVal), btHB, ref pNull, 0, 0);
                        InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x4F + _regVal), btLB, ref pNull, 0, 0);

                    }//for
                }//Divis 1

                // Returning to page 0 is not checked. The method reports success once the writes
                // have run without an exception.
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, PAGE_REG, 0x00, ref pNull, 0, 0);
                Thread.Sleep(50);
                WaitPageSwitch(0x00);

            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex217]: FillDivsColorBlendingPattern(), " + _ex.Message, true);
            }

            return iStatus;
        }//FillDivsColorBlendingPattern
        /// <summary>
        /// Writes each entry into both divisions' slot areas, 0x10 + 8n and 0x48 + 8n, in a single
        /// page-1 session.
        /// </summary>
        private UInt32 FillMcuColorBlendingPattern(List<DiffColor> lstDiffColor)
        {
            UInt32 iStatus = 0;

            try
            {
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, PAGE_REG, 0x01, ref pNull, 0, 0);
                Thread.Sleep(50);
                bool bOK = WaitPageSwitch(0x01);
                if (!bOK)
                    return ERROR_INVALID_OPERATION;


                for (byte _btIdx = 0; _btIdx < lstDiffColor.Count; _btIdx++)
                {
                    DiffColor dC = lstDiffColor[_btIdx];

                    int _regVal = (_btIdx * 8);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x10 + _regVal), (byte)dC.cR.dirVal, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x13 + _regVal), (byte)dC.cR.colrVal, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x11 + _regVal), (byte)dC.cG.dirVal, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x14 + _regVal), (byte)dC.cG.colrVal, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x12 + _regVal), (byte)dC.cB.dirVal, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x15 + _regVal), (byte)dC.cB.colrVal, ref pNull, 0, 0);

                    //0x05: 10ms, 0x14: 50ms, 0x64: 500ms
                    ushort uTime = (ushort)(dC.uTime * 3);
                    // The same tripled time goes to both areas. It is computed once, before the
                    // division 1 writes.
                    byte btHB = (byte)((uTime >> 8));
                    byte btLB = (byte)((uTime));
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x16 + _regVal), btHB, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x17 + _regVal), btLB, ref pNull, 0, 0);

                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x48 + _regVal), (byte)dC.cR.dirVal, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x4B + _regVal), (byte)dC.cR.colrVal, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x49 + _regVal), (byte)dC.cG.dirVal, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x4C + _regVal), (byte)dC.cG.colrVal, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x4A + _regVal), (byte)dC.cB.dirVal, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x4D + _regVal), (byte)dC.cB.colrVal, ref pNull, 0, 0);

                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x4E + _regVal), btHB, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, (byte)(0x4F + _regVal), btLB, ref pNull, 0, 0);


                }//for


                InvkSMBCtrl.MCU_Rw(m_MCUAddr, PAGE_REG, 0x00, ref pNull, 0, 0);
                Thread.Sleep(50);
                WaitPageSwitch(0x00);

            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex261]: FillMcuColorBlendingPattern(), " + _ex.Message, true);
            }

            return iStatus;
        }//FillMcuColorBlendingPattern

        /// <summary>
        /// Get Color Data class index [0], could be plus, minus or 0
        /// </summary>
        /// <param name="_dc">different color range</param>
        /// <returns></returns>
        private ColorData GetColorData(int _dc)
        {
            // Turns a signed channel difference into a direction code and a magnitude: 0 for no
            // change, 1 for an increase, 2 for a decrease. For example, -40 gives (2, 40) and 17
            // gives (1, 17).
            ColorData cColor;

            if (_dc == 0)
            {
                cColor = new ColorData(0, 0);
            }
            else if (_dc > 0)
            {
                cColor = new ColorData(1, (uint)Math.Abs(_dc));
            }
            else
            {
                cColor = new ColorData(2, (uint)Math.Abs(_dc));
            }


            return cColor;

        }//Get_Color_Data


        /// <summary>
        /// For n entries this builds n-1 steps. Entry i goes to entry i+1, except the last step,
        /// which goes from entry n-2 back to entry 0. With colors A, B, C, D the steps are A→B, B→C
        /// and C→A, so D's color is never used. Each step's time is the target entry's Showtime.
        /// </summary>
        private List<DiffColor> GetColorAutoData(List<Color_Sceenes_class> lstCs, ref int iTransition)
        {
            List<DiffColor> lstDiffColor = new List<DiffColor>();

            for (int i = 0; i < lstCs.Count - 1; i++)
            {
                Color cStart, cEnd;
                int iTargetTime = 0;
                if (i == (lstCs.Count - 2))
                {
                    cStart = Color.FromArgb((int)lstCs[i].Color);
                    cEnd = Color.FromArgb((int)lstCs[0].Color);
                    iTargetTime = lstCs[0].Showtime;
                }
                else
                {
                    cStart = Color.FromArgb((int)lstCs[i].Color);
                    cEnd = Color.FromArgb((int)lstCs[i + 1].Color);
                    iTargetTime = lstCs[i + 1].Showtime;

                }

                // Set on every pass, but always from entry 0, so the caller gets the first entry's
                // TransitionsTime.
                iTransition = lstCs[0].TransitionsTime;

                int iDiffR = cEnd.R - cStart.R;
                int iDiffG = cEnd.G - cStart.G;
                int iDiffB = cEnd.B - cStart.B;

                ColorData cR = new ColorData();
                ColorData cG = new ColorData();
                ColorData cB = new ColorData();

                cR = GetColorData(iDiffR);
                cG = GetColorData(iDiffG);
                cB = GetColorData(iDiffB);

                lstDiffColor.Add(new DiffColor(cR, cG, cB, (ushort)iTargetTime));

            }//for

            // A list with fewer than two entries gives no steps and returns null. Otherwise the
            // caller gets a copy of the built list.
            if (lstDiffColor.Count != 0)
            {
                return lstDiffColor.ToList();
            }
            else
            {
                return null;
            }

        }//GetColorAutoData

        /// <summary>
        /// Clears and rebuilds one division's lists. Entries 0 to n-2 each give a scene step
        /// (color, type, show time, speed, brightness) and a transition to the next entry's color.
        /// The last transition wraps to entry 0. The transition time comes from the starting entry,
        /// and the DiffColor time is fixed at 1.
        /// </summary>
        private UInt32 GetScenesData(int iDivs, List<Color_Sceenes_class> lstCs)
        {
            UInt32 iStatus = 0;

            if (iDivs == 0)
            {
                lstSD_D0.Clear();
                lstTD_D0.Clear();

                for (int i = 0; i < lstCs.Count - 1; i++)
                {
                    int iTr = 0;
                    try
                    {

                        Color cStart, cEnd;
                        cStart = Color.FromArgb((int)lstCs[i].Color);
                        //all information needed for IndiDivsionStart() function
                        ScenesData scd = new ScenesData(cStart, (SceneType)lstCs[i].Scenes_type,
                                                        (ushort)lstCs[i].Showtime, lstCs[i].Speed, lstCs[i].Bri);
                        // The scene type is cast straight from the entry's integer value.
                        // Set_Scenes treats values outside Off, Still, Breath, Beat and Flash as
                        // errors.
                        lstSD_D0.Add(scd);

                        //calculate difference between color
                        if (i == (lstCs.Count - 2))
                        {
                            // The wrap-around target for the last step is entry 0, matching
                            // GetColorAutoData.
                            cEnd = Color.FromArgb((int)lstCs[0].Color);
                        }
                        else
                        {
                            cEnd = Color.FromArgb((int)lstCs[i + 1].Color); //period end target color
                        }

                        iTr = (lstCs[i].TransitionsTime);


                        int iDiffR = cEnd.R - cStart.R;
                        int iDiffG = cEnd.G - cStart.G;
                        int iDiffB = cEnd.B - cStart.B;

                        ColorData dataR = GetColorData(iDiffR);
                        ColorData dataG = GetColorData(iDiffG);
                        ColorData dataB = GetColorData(iDiffB);

                        DiffColor dc = new DiffColor(dataR, dataG, dataB, (ushort)(1));


                        lstTD_D0.Add(new TransitionData(cStart, cEnd, dc, (ushort)iTr));


                    }
                    catch (Exception _ex)
                    {
                        // A failing entry is logged and skipped, so the two lists can end up
                        // shorter than n-1. The loop goes on with the next entry.
                        iStatus = ERROR_INVALID_OPERATION;
                        LogFile.wrLog("[ex417]:GetScenesData(), " + _ex.Message, true);

                    }


                }//for

            }//iDivs 0
            else
            {
                lstSD_D1.Clear();
                lstTD_D1.Clear();

                for (int i = 0; i < lstCs.Count - 1; i++)
                {

                    int iTr = 0;
                    try
                    {

                        Color cStart, cEnd;
                        cStart = Color.FromArgb((int)lstCs[i].Color);
                        //all information needed for IndiDivsionStart() function
                        ScenesData scd = new ScenesData(cStart, (SceneType)lstCs[i].Scenes_type,
                                                        (ushort)lstCs[i].Showtime, lstCs[i].Speed, lstCs[i].Bri);
                        lstSD_D1.Add(scd);

                        //calculate difference between color
                        if (i == (lstCs.Count - 2))
                        {
                            cEnd = Color.FromArgb((int)lstCs[0].Color);
                        }
                        else
                        {
                            cEnd = Color.FromArgb((int)lstCs[i + 1].Color); //period end target color
                        }

                        iTr = (lstCs[i].TransitionsTime);


                        int iDiffR = cEnd.R - cStart.R;
                        int iDiffG = cEnd.G - cStart.G;
                        int iDiffB = cEnd.B - cStart.B;

                        ColorData dataR = GetColorData(iDiffR);
                        ColorData dataG = GetColorData(iDiffG);
                        ColorData dataB = GetColorData(iDiffB);

                        DiffColor dc = new DiffColor(dataR, dataG, dataB, (ushort)(1));


                        lstTD_D1.Add(new TransitionData(cStart, cEnd, dc, (ushort)iTr));


                    }
                    catch (Exception _ex)
                    {
                        iStatus = ERROR_INVALID_OPERATION;
                        LogFile.wrLog("[ex418]:GetScenesData(), " + _ex.Message, true);

                    }


                }//for
            }//iDivs 1




            return iStatus;
        }//GetScenesData

        /// <summary>
        /// Calculate transition time register based on time value
        /// </summary>
        /// <param name="iDivis"></param>
        /// <param name="iTime"></param>
        /// <returns></returns>
        private int Get_Div_TransimitionTime(int iDivis, int iTime)
        {
            // The division index does not change the result. For example, 3 gives 342 and 5 gives
            // 570.
            int iTotalTime = 0;

            iTotalTime = iTime * 114; //10ms

            return iTotalTime;
        }
        /// <summary>
        /// Only sets the flag that StartLED reads. Nothing starts or stops here.
        /// </summary>
        private void SetAsSceneMode(int iDivis, bool bSet)
        {
            if (iDivis == 0)
            {
                m_Scene_D0 = bSet;
            }
            else
            {
                m_Scene_D1 = bSet;
            }
        }

        /// <summary>
        /// Maps a scene type to a mode setter. Off becomes dark off. Any other type returns
        /// ERROR_INVALID_OPERATION without touching the MCU. The setters' own statuses are dropped,
        /// so success means only that the type was recognized.
        /// </summary>
        private UInt32 Set_Scenes(int iDivis, SceneType sType)
        {
            UInt32 iStatus = 0;

            switch (sType)
            {
                case SceneType.Off:
                    Division_DarkOff(iDivis);
                    break;

                case SceneType.Still:
                    Set_Div_StillMode(iDivis);
                    break;

                case SceneType.Breath:
                    Set_Div_BreathMode(iDivis);
                    break;

                case SceneType.Beat:
                    Set_Div_BeatMode(iDivis);
                    break;

                case SceneType.Flash:
                    Set_Div_FlashMode(iDivis);
                    break;

                default:
                    iStatus = ERROR_INVALID_OPERATION;
                    break;
            }

            return iStatus;
        }

        /// <summary>
        /// Fill Transition data for the target division
        /// </summary>
        /// <param name="iDivi"></param>
        /// <param name="idx"></param>
        /// <returns>dTime : details should refer to MCU spec</returns>
        private ushort SetTransition(int iDivi, int idx)
        {
            // Under the lock, reprograms the division as a half-auto blend from the transition's
            // start color to its end color. It sets DT3R to uTrTime times 114 and restarts with a
            // reload. The unscaled uTrTime is returned as the number of seconds to wait. For
            // example, uTrTime 2 writes 228 (HB 0x00, LB 0xE4) and returns 2.
            int iTr = 0;
            byte btHB, btLB;
            ushort dTime = 0;

            lock (thisLock)
            {

                if (iDivi == 0)
                {
                    TransitionData trD0 = lstTD_D0[idx];
                    dTime = trD0.uTrTime;
                    iTr = Get_Div_TransimitionTime(0, trD0.uTrTime);
                    // Set_Div_HalfAutoMix leaves the LEDs stopped. The restart sequence at the end
                    // of the lock starts them again.
                    Set_Div_HalfAutoMix(0, trD0.cStart, trD0.cEnd, lstTD_D0[idx].difColor.uTime);

                    btHB = (byte)(iTr >> 8);
                    btLB = (byte)(iTr);

                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1DT3R_LB, btLB, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1DT3R_HB, btHB, ref pNull, 0, 0);

                    LED1DT3R_Changed = true;

                }//division 0
                else
                {
                    TransitionData trD1 = lstTD_D1[idx];
                    dTime = trD1.uTrTime;

                    iTr = Get_Div_TransimitionTime(1, trD1.uTrTime);
                    Set_Div_HalfAutoMix(1, trD1.cStart, trD1.cEnd, lstTD_D1[idx].difColor.uTime);

                    btHB = (byte)(iTr >> 8);
                    btLB = (byte)(iTr);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2DT3R_LB, btLB, ref pNull, 0, 0);
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2DT3R_HB, btHB, ref pNull, 0, 0);

                    LED2DT3R_Changed = true;

                }

                //start
                Start(false);
                // The reload comes between stop and start so the new DT3R and blending data take
                // effect. All LEDs on the MCU restart, not just this division.
                ReloadSetting();
                Start(true);

            }//unlock

            return dTime;

        }

        /// <summary>
        /// Fill still mode division with scene color and set division as scene team
        /// </summary>
        /// <param name="iDivi"></param>
        /// <param name="idx"></param>
        /// <returns>retuan dTime for scene duration</returns>
        private ushort SetSceneEff(int iDivi, int idx)
        {
            // Under the lock, loads the step's color unless the step is Off, applies its mode
            // through Set_Scenes, and restarts with a reload. The step's sTime is returned as the
            // number of seconds to hold it.
            ushort dTime = 0;


            lock (thisLock)
            {
                if (iDivi == 0)
                {
                    if (lstSD_D0[idx].sType != SceneType.Off)
                    {
                        FillDivsColorTable(0, lstSD_D0[idx].sColor, 0, true);
                    }

                    Set_Scenes(0, lstSD_D0[idx].sType);

                    dTime = lstSD_D0[idx].sTime;


                }//division 0
                else
                {
                    if (lstSD_D1[idx].sType != SceneType.Off)
                    {
                        FillDivsColorTable(1, lstSD_D1[idx].sColor, 0, true);
                    }

                    Set_Scenes(1, lstSD_D1[idx].sType);
                    dTime = lstSD_D1[idx].sTime;


                }

                //start
                Start(false);
                ReloadSetting();
                Start(true);

            }//unlock




            return dTime;
        }
        /// <summary>
        /// Plays division 0's scene loop and only leaves through an exception, normally the
        /// cancellation. Step 0 was already applied by Set_Div_AdvSceneMode, so the task first
        /// waits out its time. It then runs transition 0 and loops over step, hold, transition and
        /// hold, starting at index 1. Cancellation is checked once per second, so stopping can take
        /// about a second plus any hardware sequence in progress.
        /// </summary>
        private void SceneTask_D0()
        {
            bool _bFirst = true;
            int _counter = 0;
            ushort tDelay = 0;
            int _index = 1;

            string strLog = string.Format("%%%%%%%% MCU = {0:x}, Division 0 SceneTask START. %%%%%%%%", m_MCUAddr);
            LogFile.wrLog(strLog, false);

            bSceneD0_Stoped = false;

            if (_bFirst)
            {
                _counter = lstSD_D0[0].sTime;

                for (; _counter > 0; _counter--)
                {
                    // Throws OperationCanceledException with the token the task was started with,
                    // which leaves the task Canceled for its continuation.
                    if (cts_D0.Token.IsCancellationRequested)
                        cts_D0.Token.ThrowIfCancellationRequested();

                    Thread.Sleep(1000);
                }
                tDelay = SetTransition(0, 0);

                _bFirst = false;

                // One extra second beyond the transition time. For example, uTrTime 2 is held for
                // 3 seconds.
                tDelay += 1;

                for (; tDelay > 0; tDelay--)
                {
                    if (cts_D0.Token.IsCancellationRequested)
                        cts_D0.Token.ThrowIfCancellationRequested();

                    Thread.Sleep(1000);
                }
            }//first

            do
            {
                // The index wraps to 0 after the last step. For example, with three steps of 5, 3
                // and 4 seconds and transitions of 2, the hold times run 5, 3, 3, 3, 4, 3, 5, 3,
                // ….
                if (_index == lstSD_D0.Count)
                {
                    _index = 0;
                }

                tDelay = SetSceneEff(0, _index);

                for (; tDelay > 0; tDelay--)
                {
                    if (cts_D0.Token.IsCancellationRequested)
                        cts_D0.Token.ThrowIfCancellationRequested();

                    Thread.Sleep(1000);
                }

                //transition
                tDelay = SetTransition(0, _index);
                // Transition i starts from step i's color, so it uses the same index as the step
                // just held.
                tDelay += 1;

                for (; tDelay > 0; tDelay--)
                {
                    if (cts_D0.Token.IsCancellationRequested)
                        cts_D0.Token.ThrowIfCancellationRequested();

                    Thread.Sleep(1000);
                }


                _index++;

            } while (true);


        }//SceneTask_Thread_D0

        /// <summary>
        /// Division 1's copy of the loop. It uses cts_D1, lstSD_D1 and the division 1 side of
        /// SetTransition and SetSceneEff, and shares thisLock with the division 0 task.
        /// </summary>
        private void SceneTask_D1()
        {
            bool _bFirst = true;
            int _counter = 0;
            ushort tDelay = 0;
            int _index = 1;

            string strLog = string.Format("%%%%%%%% MCU = {0:x}, Division 1 SceneTask START %%%%%%%%", m_MCUAddr);
            LogFile.wrLog(strLog, false);

            bSceneD1_Stoped = false;

            if (_bFirst)
            {
                _counter = lstSD_D1[0].sTime;

                for (; _counter > 0; _counter--)
                {
                    if (cts_D1.Token.IsCancellationRequested)
                        cts_D1.Token.ThrowIfCancellationRequested();

                    Thread.Sleep(1000);
                }
                tDelay = SetTransition(1, 0);

                _bFirst = false;

                tDelay += 1;

                for (; tDelay > 0; tDelay--)
                {
                    if (cts_D1.Token.IsCancellationRequested)
                        cts_D1.Token.ThrowIfCancellationRequested();

                    Thread.Sleep(1000);
                }
            }//first

            do
            {
                if (_index == lstSD_D1.Count)
                {
                    _index = 0;
                }

                tDelay = SetSceneEff(1, _index);

                for (; tDelay > 0; tDelay--)
                {
                    if (cts_D1.Token.IsCancellationRequested)
                        cts_D1.Token.ThrowIfCancellationRequested();

                    Thread.Sleep(1000);
                }

                //transition
                tDelay = SetTransition(1, _index);
                tDelay += 1;

                for (; tDelay > 0; tDelay--)
                {
                    if (cts_D1.Token.IsCancellationRequested)
                        cts_D1.Token.ThrowIfCancellationRequested();

                    Thread.Sleep(1000);
                }

                _index++;

            } while (true);


        }//SceneTask_Thread_D1

        /// <summary>
        /// Bit 7 of the PN register stays set while a pattern load is in progress. The register is
        /// read up to 11 times, 30 ms apart (about 300 ms of waiting). If the bit is still set, a
        /// timeout is logged and false is returned. Every caller in this class ignores that result.
        /// </summary>
        private bool WaitforLoadPatternFinish(byte reg)
        {
            bool bResult = true;
            byte btVal = 0;
            int iTimeout = 10;

            InvkSMBCtrl.MCU_Rw(m_MCUAddr, reg, 0x00, ref btVal, 1, 0);

            while (((btVal & 0x80) == 0x80) && (iTimeout > 0))
            {
                System.Threading.Thread.Sleep(30);
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, reg, 0x00, ref btVal, 1, 0); //PNCMDA   
                iTimeout--;
            }

            if ((btVal & 0x80) == 0x80)
            {
                LogFile.wrLog("WaitforPatnChgFinish() time out.", true);
                bResult = false;
            }
            return bResult;
        }
        /// <summary>
        /// Wait the PageSwitch finish
        /// </summary>
        /// <param name="_page">0x00/0x01</param>
        private bool WaitPageSwitch(byte _page)
        {
            // Reads PAGE_REG until it equals the requested page, up to 11 reads 50 ms apart. The
            // callers also sleep 50 ms first. On a mismatch it logs the page and address and
            // returns false.
            bool bResult = true;
            byte btVal = 0;
            int iTimeout = 10;

            InvkSMBCtrl.MCU_Rw(m_MCUAddr, PAGE_REG, 0x00, ref btVal, 1, 0);

            while (btVal != _page && (iTimeout > 0))
            {
                Thread.Sleep(50);
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, PAGE_REG, 0x00, ref btVal, 1, 0);
                iTimeout--;
            }

            if (btVal != _page)
            {
                bResult = false;
                LogFile.wrLog(String.Format("[err_211]: MCU_{0:X} switch Page to {1} fail.", m_MCUAddr, _page), true);
            }

            return bResult;

        }

        /// <summary>
        /// Get MCU light brightness
        /// </summary>
        private void GetBrightness()
        {
            // Keeps only the two low bits of DATA0, giving 0 to 3. This updates m_brightness but
            // not brig, so the Brightness getter still returns -1 until a value is assigned.
            byte val = 0;

            InvkSMBCtrl.MCU_Rw(m_MCUAddr, DATA0, 0, ref val, 1, 0);

            m_brightness = val & 0x03;

        }

        /// <summary>
        /// Set mcu light brightness
        /// </summary>
        private void SetBrightness()
        {

            // Values above 3 throw. Negative values pass this check: -2 would give 5.
            if (brig > 0x03)
                throw new InvalidOperationException("Brightness must be small or equal than 3");

            // The scale is inverted: brightness 3 writes 0 and brightness 0 writes 3.
            m_brightness = 3 - brig;

            InvkSMBCtrl.MCU_Rw(m_MCUAddr, DATA0, (byte)m_brightness, ref pNull, 0, 0);

        }

        /// <summary>
        /// Opens a fixed subkey under HKEY_LOCAL_MACHINE read-only and returns the named value, or
        /// 0 when the value is missing. A missing subkey gives ERROR_INVALID_OPERATION and leaves
        /// obj unchanged. Whichever key the variable holds at the end is closed in the finally
        /// block.
        /// </summary>
        private UInt32 GetRegVal(string ValName, ref object obj)
        {
            UInt32 iStatus = 0;
            RegistryKey key = Registry.LocalMachine;
            string path = @"SOFTWARE\NORRANO\AppCenter\ApInfo\RGBFusion";

            try
            {
                key = key.OpenSubKey(path);


                if (key != null)
                {
                    obj = key.GetValue(ValName, 0);

                }
                else
                {
                    iStatus = ERROR_INVALID_OPERATION;
                }

            }
            catch (Exception _ex)
            {
                iStatus = ERROR_INVALID_OPERATION;
                LogFile.wrLog("[ex334]: GetRegVal(), " + _ex.Message, true);
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }

            }//try-catch-final
            return iStatus;
        }//GetRegVal

        /// <summary>
        /// Picks the breath timing for m_LedSpeed and writes it to the division's DT1R pair. With
        /// bWithVga, a zero table entry falls back to the default, so index 1 gives 252 (HB 0x00,
        /// LB 0xFC). Without bWithVga, a zero entry returns ERROR_INVALID_OPERATION and writes
        /// nothing.
        /// </summary>
        private UInt32 SetBreathSpeed(int iDivsion)
        {
            UInt32 iStatus = 0;
            int i2SetVal = -1;

            if (bWithVga)
            {
                i2SetVal = BreathSpeedWithVga[(int)m_LedSpeed];
                if (i2SetVal == 0)
                {
                    i2SetVal = def_BreathSpeedWithVga[(int)m_LedSpeed];
                }
            }
            else
            {
                i2SetVal = BreathSpeed[(int)m_LedSpeed];
            }


            if (i2SetVal == -1 || i2SetVal == 0)
            {
                return ERROR_INVALID_OPERATION;
            }

            byte HB = (byte)(i2SetVal >> 8);
            byte LB = (byte)(i2SetVal & 0xFF);

            if (i2SetVal == 0)
            {
                return ERROR_INVALID_OPERATION;
            }


            if (iDivsion == 0)
            {
                iStatus = SetMcuRegValue(LED1DT1R_HB, HB);
                iStatus = SetMcuRegValue(LED1DT1R_LB, LB);

            }
            else
            {
                iStatus = SetMcuRegValue(LED2DT1R_HB, HB);
                iStatus = SetMcuRegValue(LED2DT1R_LB, LB);
            }


            return iStatus;

        }

        /// <summary>
        /// Double flash always uses DFlashSpeed. Otherwise the value comes from the flash tables,
        /// with the same zero fallback for WithVga, so index 2 gives 17960 (HB 0x46, LB 0x28). The
        /// value goes to the division's DT2R pair.
        /// </summary>
        private UInt32 SetFlashSpeed(int iDivsion, bool bDFlash = false)
        {
            UInt32 iStatus = 0;
            int i2SetVal = -1;

            if (bDFlash)
            {
                i2SetVal = DFlashSpeed;
            }
            else
            {
                if (bWithVga)
                {
                    i2SetVal = FlashSpeedWithVga[(int)m_LedSpeed];
                    if (i2SetVal == 0)
                    {
                        i2SetVal = def_FlashSpeedWithVga[(int)m_LedSpeed];
                    }
                }
                else
                {
                    i2SetVal = FlashSpeed[(int)m_LedSpeed];
                }
            }



            if (i2SetVal == -1 || i2SetVal == 0)
            {
                return ERROR_INVALID_OPERATION;
            }

            byte HB = (byte)(i2SetVal >> 8);
            byte LB = (byte)(i2SetVal & 0xFF);

            if (i2SetVal == 0)
            {
                return ERROR_INVALID_OPERATION;
            }


            if (iDivsion == 0)
            {
                iStatus = SetMcuRegValue(LED1DT2R_HB, HB);
                iStatus = SetMcuRegValue(LED1DT2R_LB, LB);

            }
            else
            {
                iStatus = SetMcuRegValue(LED2DT2R_HB, HB);
                iStatus = SetMcuRegValue(LED2DT2R_LB, LB);
            }


            return iStatus;
        }

        /// <summary>
        /// The choice depends on Divis_0's cached mode for both divisions. Wave mode, or no
        /// bWithVga, uses AutoSpeed[1]. Otherwise AutoSpeedWithVga is used. The value goes to DT3R
        /// but does not change def_LEDDT3R or the changed flags.
        /// </summary>
        private UInt32 SetAutoSpeed(int iDivsion)
        {
            UInt32 iStatus = 0;
            int i2SetVal = -1;

            if (Divis_0.DivMode == LedMode.WaveMode)
            {
                i2SetVal = AutoSpeed[1];
            }
            else
            {
                if (bWithVga)
                {
                    i2SetVal = AutoSpeedWithVga;
                }
                else
                {
                    i2SetVal = AutoSpeed[1];
                }
            }



            if (i2SetVal == -1 || i2SetVal == 0)
            {
                return ERROR_INVALID_OPERATION;
            }

            byte HB = (byte)(i2SetVal >> 8);
            byte LB = (byte)(i2SetVal & 0xFF);

            if (i2SetVal == 0)
            {
                return ERROR_INVALID_OPERATION;
            }


            if (iDivsion == 0)
            {

                iStatus = SetMcuRegValue(LED1DT3R_HB, HB);
                iStatus = SetMcuRegValue(LED1DT3R_LB, LB);

            }
            else
            {

                iStatus = SetMcuRegValue(LED2DT3R_HB, HB);
                iStatus = SetMcuRegValue(LED2DT3R_LB, LB);
            }


            return iStatus;
        }


        /// <summary>
        /// Reads FE2R and writes it back with bit 0x40 cleared when bit 0x40 or bit 0x20 is set.
        /// For example, 0x52 becomes 0x12, and a register with neither bit set is not written.
        /// </summary>
        private void ClearDFlashBit(int iDiv)
        {
            byte btVal = 0;

            if (iDiv == 0)
            {
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE2R, 0x00, ref btVal, 1, 0);
                if ((btVal & 0x60) != 0)
                {
                    btVal &= 0xBF;
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE2R, btVal, ref pNull, 0, 0);

                }
            }
            else
            {
                InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE2R, 0x00, ref btVal, 1, 0);
                if ((btVal & 0x60) != 0)
                {
                    btVal &= 0xBF;
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE2R, btVal, ref pNull, 0, 0);

                }
            }
        }
        #endregion

        #region "RestoreWLedState"
        /// <summary>
        /// Sets bit 7 of FE1R for each division whose cached white-LED flag is on, and never clears
        /// it. For address 0x50, WLED2_On controls LED1FE1R, matching the offset TurnOnWhiteLight
        /// uses for that address.
        /// </summary>
        public void RestoreWLedState()
        {
            byte btVal = 0;
            if (m_MCUAddr == 0x50)
            {
                if (WLED2_On)
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btVal, 1, 0);
                    btVal |= 0x80;
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btVal, ref pNull, 0, 0);

                }

            }
            else
            {
                if (WLED1_On)
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, 0x00, ref btVal, 1, 0);
                    btVal |= 0x80;
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED1FE1R, btVal, ref pNull, 0, 0);
                }

                if (WLED2_On)
                {
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, 0x00, ref btVal, 1, 0);
                    btVal |= 0x80;
                    InvkSMBCtrl.MCU_Rw(m_MCUAddr, LED2FE1R, btVal, ref pNull, 0, 0);
                }
            }
        }
        #endregion

        #region "Scene Functions"
        /// <summary>
        /// Cancels each task that is still marked running, then blocks in one-second sleeps until
        /// both stop flags are true. The continuations set those flags, so this returns only after
        /// every started task has finished. Calling it from a thread that a continuation needs
        /// would wait forever.
        /// </summary>
        public void SceneTaskStop()
        {
            //1. send cancel to queued tasks
            if (!bSceneD0_Stoped)
            {
                cts_D0.Cancel();
            }

            if (!bSceneD1_Stoped)
            {
                cts_D1.Cancel();
            }

            while (!bSceneD0_Stoped || !bSceneD1_Stoped)
            {
                Thread.Sleep(1000);
            }

        }
        #endregion

        #region "Read Timing Setting Register"
        /// <summary>
        /// Reads division 0's DT1R pair and returns HB times 256 plus LB. For example, 0x01 and
        /// 0x78 give 376. A failed read returns ERROR_INVALID_OPERATION and leaves iVal unchanged.
        /// </summary>
        public UInt32 GetBreathTiming(ref int iVal)
        {
            UInt32 iStatus = 0;
            byte btHB = 0, btLB = 0;

            iStatus = GetDTRValue(LED1DT1R_HB, ref btHB);
            if (iStatus != ERROR_SUCCESS)
            {
                return ERROR_INVALID_OPERATION;
            }
            iStatus = GetDTRValue(LED1DT1R_LB, ref btLB);
            if (iStatus != ERROR_SUCCESS)
            {
                return ERROR_INVALID_OPERATION;
            }

            iVal = btHB << 8;
            iVal = iVal + btLB;

            return iStatus;
        }

        /// <summary>
        /// The same as GetBreathTiming, but for division 0's DT2R pair, which holds the flash
        /// timing.
        /// </summary>
        public UInt32 GetFlashTiming(ref int iVal)
        {
            UInt32 iStatus = 0;
            byte btHB = 0, btLB = 0;

            iStatus = GetDTRValue(LED1DT2R_HB, ref btHB);
            if (iStatus != ERROR_SUCCESS)
            {
                return ERROR_INVALID_OPERATION;
            }
            iStatus = GetDTRValue(LED1DT2R_LB, ref btLB);
            if (iStatus != ERROR_SUCCESS)
            {
                return ERROR_INVALID_OPERATION;
            }

            iVal = btHB << 8;
            iVal = iVal + btLB;

            return iStatus;
        }

        /// <summary>
        /// The same for division 0's DT3R pair, which holds the auto or transition timing that
        /// SetAutoSpeed and SetTransition write.
        /// </summary>
        public UInt32 GetAutoTiming(ref int iVal)
        {
            UInt32 iStatus = 0;
            byte btHB = 0, btLB = 0;

            iStatus = GetDTRValue(LED1DT3R_HB, ref btHB);
            if (iStatus != ERROR_SUCCESS)
            {
                return ERROR_INVALID_OPERATION;
            }
            iStatus = GetDTRValue(LED1DT3R_LB, ref btLB);
            if (iStatus != ERROR_SUCCESS)
            {
                return ERROR_INVALID_OPERATION;
            }

            iVal = btHB << 8;
            iVal = iVal + btLB;

            return iStatus;
        }

        /// <summary>
        /// A single read on the current page, returning the MCU_Rw status. It does the same thing
        /// as GetMcuRegValue.
        /// </summary>
        private UInt32 GetDTRValue(byte regOffset, ref byte Val)
        {
            UInt32 iStatus = 0;

            iStatus = InvkSMBCtrl.MCU_Rw(m_MCUAddr, regOffset, 0x00, ref Val, 1, 0);

            return iStatus;
        }
        #endregion

    }

}
