/*
 * Tracks which of two LED devices, a keyboard at driver index 0 and a mouse at index 1, answer the
 * native driver, and sends mode and color commands to them through InvkCRtive. The constructor
 * probes both devices once and starts a four-second timer. Each tick probes again on a worker
 * task, compares the resulting bit mask with the last reported one, and raises CrLDevConntNotify
 * when it differs. The control methods check the CanControl flags set by the probe, and stop the
 * timer around their driver calls so that no new tick starts while a command is being sent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace LedLib2.BrinoNo
{
    public class CRLedDevCtrlObject
    {
        /// <summary>
        /// Bit mask from the last probe: 0x1 for K08 and 0x2 for M04, so 0x3 means both are present
        /// and 0 means neither.
        /// </summary>
        public uint cr_ldevConnectState { get; private set; }

        public event EventHandler<CrLDevConntNotifydEventArgs> CrLDevConntNotify;
        
        System.Timers.Timer ChkCrLedDevConntTimer = new System.Timers.Timer();

        /// <summary>
        /// Mask last passed to subscribers. It starts at 0, so if the constructor's probe finds a
        /// device, the first tick sees a difference and raises the event.
        /// </summary>
        private uint pre_cmConntState;

        /// <summary>
        /// Color as last sent to the driver, already shifted and with 0xff in the low byte. It is
        /// kept between calls, so a mode change on its own reuses it.
        /// </summary>
        private uint m_color;
        /// <summary>
        /// Mode last sent by SetLedMode, reused when only the color is changed.
        /// </summary>
        private CR_LED_Mode ledMode;

        public bool DEV_K08_CanControl
        {
            get;
            private set;
        }
        
        public bool DEV_M04_CanControl
        {
            get;
            private set;
        }

        public CRLedDevCtrlObject()
        {
            this.cr_ldevConnectState = 0x0;
            this.DEV_K08_CanControl = false;
            this.DEV_M04_CanControl = false;

            // The probe runs before the timer starts, so the CanControl flags are set as soon as
            // the object exists.
            Emun_CR_Devices();

            ChkCrLedDevConntTimer.Elapsed += new System.Timers.ElapsedEventHandler(ChkCrLedDevConntTimer_Tick);
            // Interval in milliseconds.
            ChkCrLedDevConntTimer.Interval = 4000;
            ChkCrLedDevConntTimer.Start();
        }


        /// <summary>
        /// Returns false when the device is not marked controllable or a driver call throws. A
        /// known mode is sent first with the stored color. If bSetColor is set, the color is then
        /// converted and sent again with the stored mode, so one call may issue two driver
        /// commands.
        /// </summary>
        public bool SetLedMode(CR_LED_Device dev, CR_LED_Mode mode, uint _color, bool bSetColor, uint cycle = 0x7d0)
        {
            bool result = false;

            bool can_set = false;
            try
            {
                switch (dev)
                {
                    case CR_LED_Device.DEV_K08:
                        if (this.DEV_K08_CanControl == true)
                            can_set = true;
                        break;
                    case CR_LED_Device.DEV_M04:
                        if (this.DEV_M04_CanControl == true)
                            can_set = true;
                        break;
                    default:
                        result = false;
                        break;
                }
                if (can_set)
                {
                    // Stops the connection check while the driver is being driven. It is
                    // restarted once the driver calls are done.
                    ChkCrLedDevConntTimer.Stop();

                    if (mode != CR_LED_Mode.Unknown)
                    {
                        InvkCRtive.SetMode(((int)dev), (int)mode, m_color, cycle);
                        ledMode = mode;
                    }
                    if (bSetColor != false)
                    {
                        if (_color != (uint)0x0)
                        {
                            // Example: _color 0x123456 becomes 0x12345600, then 0x123456FF after
                            // the OR. Any bits in the top byte of _color are shifted out.
                            m_color = (_color << 8);
                            m_color |= 0xff;
                        }
                        else
                        {
                            // Zero is passed as 0, without the 0xff low byte.
                            m_color = 0;
                        }
                        InvkCRtive.SetMode(((int)dev), (int)ledMode, m_color, cycle);
                    }
                    result = true;
                    ChkCrLedDevConntTimer.Start();
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex564]: CRLedDevCtrlObject.SetLedMode(), " + ex.Message, true);
                result = false;
            }
            // result is true only when the driver calls were made without an exception.
            return result;
        }

        /// <summary>
        /// Unlike SetLedMode, this sends the mode and the converted color together in a single
        /// driver call and does not update ledMode.
        /// </summary>
        public bool SetLedMode2(CR_LED_Device dev, CR_LED_Mode mode, uint _color, uint cycle = 10)
        {
            bool result = false;
            bool can_set = false;
            try
            {
                switch (dev)
                {
                    case CR_LED_Device.DEV_K08:
                        if (this.DEV_K08_CanControl == true)
                            can_set = true;
                        break;
                    case CR_LED_Device.DEV_M04:
                        if (this.DEV_M04_CanControl == true)
                            can_set = true;
                        break;
                    default:
                        result = false;
                        break;
                }
                if (can_set)
                {
                    ChkCrLedDevConntTimer.Stop();

                    if (_color != (uint)0x0)
                    {
                        m_color = (_color << 8);
                        m_color |= 0xff;
                    }
                    else
                    {
                        m_color = 0;
                    }
                    InvkCRtive.SetMode(((int)dev), (int)mode, m_color, cycle);
                    result = true;
                    ChkCrLedDevConntTimer.Start();
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex565]: CRLedDevCtrlObject.SetLedMode(), " + ex.Message, true);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// True when either device bit is set in the last probe's mask.
        /// </summary>
        public bool CRDevsConnected()
        {
            if (this.cr_ldevConnectState == 0x00)
                return false;

            return true;
        }

        /// <summary>
        /// Sends mode 0, color 0 and cycle 0 to either known device without checking its CanControl
        /// flag. For any other value nothing is sent, but the timer is still stopped and restarted.
        /// </summary>
        public void TurnOff_Device(CR_LED_Device dev)
        {
            ChkCrLedDevConntTimer.Stop();

            switch (dev)
            {
                case CR_LED_Device.DEV_K08:
                case CR_LED_Device.DEV_M04:
                    InvkCRtive.SetMode(((int)dev), 0x0, 0, 0);
                    break;
                default:
                    break;
            }
            ChkCrLedDevConntTimer.Start();
        }

        public void TurnOffAll()
        {

            TurnOff_Device(CR_LED_Device.DEV_K08);
            TurnOff_Device(CR_LED_Device.DEV_M04);


        }

        /**
         * 
         * Emun Creative Devcies (Keyboard and Mouse)
         * 
         */
        private void Emun_CR_Devices()
        {
            // Clears the mask and the CanControl flags before probing, so a device that leaves
            // is no longer marked as controllable.
            this.cr_ldevConnectState = 0x00;
            this.DEV_K08_CanControl = this.DEV_M04_CanControl = false;
            try
            {
                // Index i is both the driver's device number and the position of its bit: index 0
                // sets 0x1 and index 1 sets 0x2. Any result other than -1 counts as present.
                for (int i = 0; i < 2; i++)     
                {
                    if(InvkCRtive.SetControlDevice(i) != -1)
                    {
                        switch(i)
                        {
                            case 0:               // K08 keyboard
                                this.DEV_K08_CanControl = true;
                                this.cr_ldevConnectState |= 0x1;
                                break;
                            case 1:                  // M04 Mouse
                                this.DEV_M04_CanControl = true;
                                this.cr_ldevConnectState |= 0x2;
                                break;
                            default:
                                break;
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                // After an exception, the flags and mask keep only what was set before it, so
                // later devices in the loop stay unmarked.
                LogFile.wrLog("[ex854]: CRLedDevCtrlObject.Emun_CR_Devices(), " + ex.Message, true);
            }
        }
       
        /**
         * 
         * Check any changed state by check connection state message from driver
         * 
         */
        private void ChkCrLedDevConntTimer_Tick(object sender, EventArgs e)
        {
            bool bTaskDone = true;
            // Stopped during the check and restarted after it.
            ChkCrLedDevConntTimer.Stop();

            // The probe runs on a task so that a stalled driver call cannot hold the tick beyond
            // three seconds. Wait returns false if the task has not finished, and the task is left
            // running.
            bTaskDone = Task.Factory.StartNew(()=>
            {
                Emun_CR_Devices();
            }).Wait(TimeSpan.FromSeconds(3));

            if (!bTaskDone)
                LogFile.wrLog("[warning_43]: ChkCrLedDevConntTimer_Tick(), one of Check Creative LED Devies plug-in task was time out", true);

            // The comparison uses whatever mask the probe has written so far, even after a
            // timeout.
            if (cr_ldevConnectState != pre_cmConntState)
            {
                CrLDevConntNotifydEventArgs args = new CrLDevConntNotifydEventArgs();
                // Stores the new mask as the reported one before raising the event, so the same
                // state is not reported twice.
                args.conntState = pre_cmConntState = cr_ldevConnectState;
                OnCrLDevConntNotify(args);
            }
            ChkCrLedDevConntTimer.Start();
        }

        protected virtual void OnCrLDevConntNotify(CrLDevConntNotifydEventArgs e)
        {
            // Copies the delegate to a local so that a handler removed between the null check and
            // the call cannot cause a null reference.
            var handler = CrLDevConntNotify;
            if (handler != null)
                handler(this, e);
        }
    }

    /// <summary>
    /// Carries a mask with the same bits as cr_ldevConnectState.
    /// </summary>
    public class CrLDevConntNotifydEventArgs : EventArgs
    {
        public uint conntState
        { get; set; }

        public CrLDevConntNotifydEventArgs()
        {
            conntState = 0x0;
        }
    }
}
