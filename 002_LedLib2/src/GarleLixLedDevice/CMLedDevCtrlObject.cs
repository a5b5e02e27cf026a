/*
 * Tracks which of ten LED device indexes are plugged in, and sets their lighting through the
 * native calls in Lib_fun. The constructor scans once and starts a polling timer. Each tick
 * rescans on a worker task, and when the resulting bitmask differs from the previous one it raises
 * CmLDevConntNotify with the new mask. Emun_Controled_Device rebuilds both the bitmask
 * cm_ldevConnectState and the per-device CanControl flags, which the setters and the TurnOff
 * methods read. Every LED call first selects a device with SetControlDevice, because the calls
 * that follow take no device argument.
 */
using System;
using System.Threading.Tasks;
using System.Timers;

namespace LedLib2.GarleLixLedDevice
{
    public class CMLedDevCtrlObject
    {
        #region  變數宣告
        /// <summary>
        /// Bitmask of detected devices, one bit per case in Emun_Controled_Device: DEV_MKeys_L is
        /// 1, DEV_MKeys_S is 2, DEV_MKeys_L_White is 4, and so on up to DEV_MM530 at 512. For
        /// example, DEV_MKeys_L plus DEV_MM520 gives 1 | 256 = 257. Zero means the last scan found
        /// nothing.
        /// </summary>
        public uint cm_ldevConnectState { get; private set; }
        /// <summary>
        /// Each CanControl flag mirrors one bit of cm_ldevConnectState and gates the matching call
        /// in TurnOff_Keyboard or TurnOff_Mouse.
        /// </summary>
        public bool DEV_MKeys_L_CanControl { get; private set; }
        public bool DEV_MKeys_S_CanControl { get; private set; }
        public bool DEV_MKeys_L_White_CanControl { get; private set; }
        public bool DEV_MKeys_M_White_CanControl { get; private set; }
        public bool DEV_MMouse_L_CanControl { get; private set; }
        public bool DEV_MMouse_S_CanControl { get; private set; }
        public bool DEV_MKeys_M_CanControl { get; private set; }
        public bool DEV_MKeys_S_White_CanControl { get; private set; }
        public bool DEV_MMouse_520_CanControl { get; private set; }
        public bool DEV_MMouse_530_CanControl { get; private set; }
        #endregion

        /// <summary>
        /// Raised from the timer tick, on a thread-pool thread, only when the mask changes.
        /// </summary>
        public event EventHandler<CmLDevConntNotifydEventArgs> CmLDevConntNotify;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, not on the thread that
        /// built this object.
        /// </summary>
        private System.Timers.Timer ChkCmLedDevConntTimer = new System.Timers.Timer();
        /// <summary>
        /// The mask from the previous check; the tick compares the new scan against it to decide
        /// whether to notify.
        /// </summary>
        private uint pre_cmConntState;

        public CMLedDevCtrlObject()
        {
            this.cm_ldevConnectState = 0;
            this.DEV_MKeys_L_CanControl = false;
            this.DEV_MKeys_M_CanControl = false;
            this.DEV_MKeys_S_CanControl = false;
            this.DEV_MKeys_L_White_CanControl = false;
            this.DEV_MKeys_M_White_CanControl = false;
            this.DEV_MKeys_S_White_CanControl = false;
            this.DEV_MMouse_L_CanControl = false;
            this.DEV_MMouse_S_CanControl = false;
            this.DEV_MMouse_520_CanControl = false;
            this.DEV_MMouse_530_CanControl = false;

            // Runs a first scan now so the CanControl flags are valid at once; the timer then
            // polls for changes.
            Emun_Controled_Device();
            // The constructor's scan is the baseline, so the first timer tick only notifies on a
            // real change.
            this.pre_cmConntState = this.cm_ldevConnectState;
            ChkCmLedDevConntTimer.Elapsed += new ElapsedEventHandler(ChkCmLedDevConntTimer_Tick);
            // The timer waits 4000 ms between checks. The tick stops the timer and restarts it at
            // the end, so the gap counts from the end of the previous check.
            ChkCmLedDevConntTimer.Interval = 4000;
            ChkCmLedDevConntTimer.Start();
        }

        /// <summary>
        /// Sets one solid color on dev. With no device detected it returns true and makes no native
        /// call; an exception leaves the result false. Only the overall mask is tested, not dev's
        /// own CanControl flag.
        /// </summary>
        public bool SetLedColor(CM_LED_Device dev, uint _color)
        {
            bool ret = false;
            if (this.cm_ldevConnectState == 0) return true;

            try
            {
                Lib_fun.SetControlDevice(dev);
                Lib_fun.EnableLedControl(true);

                byte[] bufC = Lib_fun.Int_To_Color(_color);
                // Int_To_Color gives the low byte first on little-endian machines. For 0x00FF8000,
                // bufC is {0x00, 0x80, 0xFF, 0x00}, so r=0xFF, g=0x80, b=0x00, and the top byte is
                // ignored.
                ret = Lib_fun.SetFullLedColor(bufC[2], bufC[1], bufC[0]);
            }
            catch (Exception ex)
            { }

            return ret;
        }

        /// <summary>
        /// Still behaves like SetLedColor. Any mode other than Still or Cycle returns false, and,
        /// as in SetLedColor, the method returns true when no device is present.
        /// </summary>
        public bool SetLedMode(CM_LED_Device dev, CM_LED_Mode mode, uint _color)
        {
            bool bRet = false;

            if (this.cm_ldevConnectState == 0) return true;

            try
            {
                switch (mode)
                {
                    case CM_LED_Mode.Still:
                        Lib_fun.SetControlDevice(dev);
                        Lib_fun.EnableLedControl(true);

                        byte[] bufC = Lib_fun.Int_To_Color(_color);
                        bRet = Lib_fun.SetFullLedColor(bufC[2], bufC[1], bufC[0]);
                        break;
                    case CM_LED_Mode.Cycle:
                        Lib_fun.SetControlDevice(dev);
                        // Cycle turns direct LED control off before switching effects, and counts
                        // as success only when SwitchLedEffect returns exactly 1.
                        Lib_fun.EnableLedControl(false);

                        if (Lib_fun.SwitchLedEffect(EFF_INDEX.EFF_BREATH_CYCLE) == 1)
                            bRet = true;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            { }

            return bRet;
        }

        /// <summary>
        /// True when the last scan set at least one device bit.
        /// </summary>
        public bool CmDevsConnected()
        {
            if (this.cm_ldevConnectState == 0) return false;

            return true;
        }

        /// <summary>
        /// Sends black in Still mode, since color 0 gives r=g=b=0, to each keyboard flagged by the
        /// last scan. The SetLedMode results are not checked.
        /// </summary>
        public void TurnOff_Keyboard()
        {
            if (this.DEV_MKeys_L_CanControl)
                this.SetLedMode(CM_LED_Device.DEV_MKeys_L, CM_LED_Mode.Still, 0);
            if (this.DEV_MKeys_M_CanControl)
                this.SetLedMode(CM_LED_Device.DEV_MKeys_M, CM_LED_Mode.Still, 0);
            if (this.DEV_MKeys_S_CanControl)
                this.SetLedMode(CM_LED_Device.DEV_MKeys_S, CM_LED_Mode.Still, 0);

            if (this.DEV_MKeys_L_White_CanControl)
                this.SetLedMode(CM_LED_Device.DEV_MKeys_L_White, CM_LED_Mode.Still, 0);
            if (this.DEV_MKeys_M_White_CanControl)
                this.SetLedMode(CM_LED_Device.DEV_MKeys_M_White, CM_LED_Mode.Still, 0);
            if (this.DEV_MKeys_S_White_CanControl)
                this.SetLedMode(CM_LED_Device.DEV_MKeys_S_White, CM_LED_Mode.Still, 0);
        }

        /// <summary>
        /// Same pattern as TurnOff_Keyboard, for the four mouse flags.
        /// </summary>
        public void TurnOff_Mouse()
        {
            if (this.DEV_MMouse_L_CanControl)
                this.SetLedMode(CM_LED_Device.DEV_MMouse_L, CM_LED_Mode.Still, 0);
            if (this.DEV_MMouse_S_CanControl)
                this.SetLedMode(CM_LED_Device.DEV_MMouse_S, CM_LED_Mode.Still, 0);
            if (this.DEV_MMouse_520_CanControl)
                this.SetLedMode(CM_LED_Device.DEV_MM520, CM_LED_Mode.Still, 0);
            if (this.DEV_MMouse_530_CanControl)
                this.SetLedMode(CM_LED_Device.DEV_MM530, CM_LED_Mode.Still, 0);
        }

        public void TurnOff()
        {
            this.TurnOff_Keyboard();
            this.TurnOff_Mouse();
        }

        /// <summary>
        /// Copies the delegate to a local so that a handler removed on another thread between the
        /// null test and the call cannot lead to a null invocation.
        /// </summary>
        protected virtual void OnCmLDevConntNotify(CmLDevConntNotifydEventArgs e)
        {
            EventHandler<CmLDevConntNotifydEventArgs> handler = CmLDevConntNotify;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Probes device indexes 0 through 9: each is selected with SetControlDevice and tested
        /// with Check_Device, and an index matching no case adds nothing. If an exception is
        /// thrown, the scan stops and only devices found before it keep their bits.
        /// </summary>
        private void Emun_Controled_Device()
        {
            // The mask and the CanControl flags are rebuilt from zero, so a removed device drops out.
            this.cm_ldevConnectState = 0;
            this.DEV_MKeys_L_CanControl = this.DEV_MKeys_S_CanControl = this.DEV_MKeys_L_White_CanControl = this.DEV_MKeys_M_White_CanControl = this.DEV_MMouse_L_CanControl = false;
            this.DEV_MMouse_S_CanControl = this.DEV_MKeys_M_CanControl = this.DEV_MKeys_S_White_CanControl = this.DEV_MMouse_520_CanControl = this.DEV_MMouse_530_CanControl = false;
            try
            {
                for (int i = 0; i < 10; i++)
                {
                    // The selection must come before Check_Device, since IsDevicePlug takes no
                    // device argument.
                    Lib_fun.SetControlDevice((CM_LED_Device)i);

                    if (Check_Device())
                    {
                        switch (i)
                        {
                            case (int)CM_LED_Device.DEV_MKeys_L:
                                this.DEV_MKeys_L_CanControl = true;
                                this.cm_ldevConnectState |= 1;
                                break;
                            case (int)CM_LED_Device.DEV_MKeys_S:
                                this.DEV_MKeys_S_CanControl = true;
                                this.cm_ldevConnectState |= 2;
                                break;
                            case (int)CM_LED_Device.DEV_MKeys_L_White:
                                this.DEV_MKeys_L_White_CanControl = true;
                                this.cm_ldevConnectState |= 4;
                                break;
                            case (int)CM_LED_Device.DEV_MKeys_M_White:
                                this.DEV_MKeys_M_White_CanControl = true;
                                this.cm_ldevConnectState |= 8;
                                break;
                            case (int)CM_LED_Device.DEV_MMouse_L:
                                this.DEV_MMouse_L_CanControl = true;
                                this.cm_ldevConnectState |= 16;
                                break;
                            case (int)CM_LED_Device.DEV_MMouse_S:
                                this.DEV_MMouse_S_CanControl = true;
                                this.cm_ldevConnectState |= 32;
                                break;
                            case (int)CM_LED_Device.DEV_MKeys_M:
                                this.DEV_MKeys_M_CanControl = true;
                                this.cm_ldevConnectState |= 64;
                                break;
                            case (int)CM_LED_Device.DEV_MKeys_S_White:
                                this.DEV_MKeys_S_White_CanControl = true;
                                this.cm_ldevConnectState |= 128;
                                break;
                            case (int)CM_LED_Device.DEV_MM520:
                                this.DEV_MMouse_520_CanControl = true;
                                this.cm_ldevConnectState |= 256;
                                break;
                            case (int)CM_LED_Device.DEV_MM530:
                                this.DEV_MMouse_530_CanControl = true;
                                this.cm_ldevConnectState |= 512;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex) { LogFile.wrLog("[ex821]: Emun_Controled_Device(), " + ex.Message, true); }
        }

        /// <summary>
        /// Any non-zero byte from IsDevicePlug counts as plugged in.
        /// </summary>
        private bool Check_Device()
        {
            byte bRet = Lib_fun.IsDevicePlug();
            if (bRet == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Stopping the timer first keeps ticks from overlapping while a scan runs.
        /// </summary>
        private void ChkCmLedDevConntTimer_Tick(object sender, EventArgs e)
        {
            ChkCmLedDevConntTimer.Stop();
            var chkTask = Task.Factory.StartNew(() =>
            {
                Emun_Controled_Device();
            });

            // Waits at most 3 seconds. On timeout it logs and carries on without cancelling the
            // task.
            if (!chkTask.Wait(TimeSpan.FromSeconds(3)))
                LogFile.wrLog("[warning_40]: ChkLedDevConntTimer_Tick(), one of Check Norrano LED Devies plug-in task was time out", true);
            if (this.cm_ldevConnectState != this.pre_cmConntState)
            {
                CmLDevConntNotifydEventArgs _chng = new CmLDevConntNotifydEventArgs();
                // Stores the new mask as the baseline before raising the event, so each change is
                // reported once. For example, going from 1 to 257 sends conntState 257.
                _chng.conntState = this.pre_cmConntState = this.cm_ldevConnectState;

                this.OnCmLDevConntNotify(_chng);
            }

            this.ChkCmLedDevConntTimer.Start();
        }
    }


    /// <summary>
    /// Event data for CmLDevConntNotify: conntState holds the full device bitmask, not just the
    /// bits that changed.
    /// </summary>
    public class CmLDevConntNotifydEventArgs : EventArgs
    {
        public uint conntState { get; set; }

        public CmLDevConntNotifydEventArgs()
        {
            this.conntState = 0;
        }
    }
}
