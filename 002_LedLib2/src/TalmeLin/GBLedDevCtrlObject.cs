/*
 * Tracks which LED peripherals can be driven through InvkGvLedLib, keeps one cached configuration
 * per device, and sends changes to the hardware. The constructor probes all twelve devices once
 * with the Init_ methods. Each result goes into a CanControl flag and a bit of ldevConnectState,
 * current settings are read back where a Get call exists, and then a 4-second timer starts. Each
 * tick re-probes six of the devices on a worker task and raises LDevConntNotify when the bit mask
 * differs from the last one reported. The public setters write one field into the cached
 * configuration and send the whole configuration with the device's index.
 */
using System;

namespace LedLib2.TalmeLin
{
    /// <summary>
    /// Creating an instance has immediate side effects: the constructor calls GvLedInit for every
    /// device, writes log lines and starts a repeating timer. Callers should expect construction to
    /// block until the first probe finishes.
    /// </summary>
    public class GBLedDevCtrlObject
    {
        /// <summary>
        /// Device indices passed by ref to GvLedInit, which may overwrite them. Every later Set,
        /// Save or Get call for a device passes its index, so these must stay paired with the
        /// matching Cfg field below. -1 is the starting value before any init.
        /// </summary>
        private int XC300W_idx = -1;
        private int XC700W_idx = -1;
        private int XH300_idx = -1;
        private int XTC700_idx = -1;
        private int XK700_idx = -1;
        private int XM300_idx = -1;
        private int AK700_idx = -1;
        private int AM300_idx = -1;
        private int AC300W_idx = -1;
        private int ATC700_idx = -1;
        private int AOR_H5_idx = -1;
        private int LEDPAD_idx = -1;
        /// <summary>
        /// Cached X-type configurations, one per device. A setter changes one field and resends the
        /// whole object, so mode, brightness, speed and color chosen in earlier calls are sent
        /// again each time. In these configs clrArray is assigned a single color value directly.
        /// </summary>
        private GVLED_XCFG XC300W_Cfg = new GVLED_XCFG(3, 10, 5, 0xFF0000);
        private GVLED_XCFG XC700W_Cfg = new GVLED_XCFG(3, 10, 5, 0xFF0000);
        private GVLED_XCFG AC300W_Cfg = new GVLED_XCFG(3, 10, 5, 0xFF0000);
        private GVLED_XCFG XH300_Cfg = new GVLED_XCFG(3, 10, 5, 0xFF0000);
        private GVLED_XCFG XTC700_Cfg = new GVLED_XCFG(3, 10, 5, 0xFF0000);
        private GVLED_XCFG ATC700_Cfg = new GVLED_XCFG(3, 10, 5, 0xFF0000);
        private GVLED_XCFG AOR_H5_Cfg = new GVLED_XCFG(3, 10, 5, 0xFF0000);
        private GVLED_XCFG LEDPAD_Cfg = new GVLED_XCFG(3, 10, 5, 0xFF0000);
        /// <summary>
        /// Keyboard configurations sent with GvLedKSet. Their clrArray is indexed as an array, and
        /// only slot 0 is written anywhere in this class.
        /// </summary>
        private GVLED_KCFG XK700_Cfg = new GVLED_KCFG(1, 5, 10);
        private GVLED_KCFG AK700_Cfg = new GVLED_KCFG(1, 5, 10);
        /// <summary>
        /// Mouse configurations: XM300 is sent with GvLedMSet and AM300 with GvLedAM300Set. Color
        /// lives in uColor, and bBackLight is a separate flag that the setters force on.
        /// </summary>
        private GVLED_MCFG XM300_Cfg = new GVLED_MCFG(true, 10, 5, 0xFF0000, 1);
        private GVLED_MCFG AM300_Cfg = new GVLED_MCFG(true, 10, 5, 0xFF0000, 1);

        /// <summary>
        /// Raised from ChkLedDevConntTimer_Tick, which the System.Timers.Timer runs on a
        /// thread-pool thread. Handlers therefore do not run on the thread that created this object
        /// and must marshal any UI work themselves.
        /// </summary>
        public event EventHandler<GbLDevConntNotifydEventArgs> LDevConntNotify;
        /// <summary>
        /// Polling timer. Its Elapsed handler stops it on entry and starts it again on exit, so
        /// ticks never run concurrently with each other.
        /// </summary>
        private System.Timers.Timer ChkLedDevConntTimer = new System.Timers.Timer();
        /// <summary>
        /// Counts polling ticks, incremented once per tick whether or not the probes finished in
        /// time.
        /// </summary>
        private int iTimes;
        /// <summary>
        /// Bit mask last reported, or taken right after the first probe in ChkDevConnected. After
        /// each tick it is compared with ldevConnectState to decide whether LDevConntNotify fires,
        /// and it is updated whenever the event is raised.
        /// </summary>
        private uint pre_conntState;

        /// <summary>
        /// Bit mask of GbLDevID flags, one bit per device whose last GvLedInit returned true. The
        /// Init_ methods only OR bits in. The Chk...Connected methods clear their own bit and set
        /// it again on success, so a device that stops answering drops out of the mask.
        /// </summary>
        public uint   ldevConnectState { get; private set; }

        /// <summary>
        /// True when the last GvLedInit for that device returned true. TurnOffAll, DarkOffAll and
        /// InitForRandom send only to devices whose flag is true. The per-device methods check it
        /// for the headphones, keyboard and mouse cases. The timer refreshes the flags for six
        /// devices; the rest keep their constructor result.
        /// </summary>
        public bool   XC300W_CanControl { get; private set; }
        public bool   XC700W_CanControl { get; private set; }
        public bool   XH300_CanControl  { get; private set; }
        public bool   XTC700_CanControl { get; private set; }
        public bool   XK700_CanControl  { get; private set; }
        public bool   XM300_CanControl  { get; private set; }
        public bool   AK700_CanControl  { get; private set; }
        public bool   AM300_CanControl  { get; private set; }
        public bool   AC300W_CanControl { get; private set; }
        public bool   ATC700_CanControl { get; private set; }
        public bool   AOR_H5_CanControl { get; private set; }
        public bool   LEDPAD_CanControl { get; private set; }

        /// <summary>
        /// The mask and flags are reset before probing because the Init_ methods OR bits into
        /// ldevConnectState instead of assigning it.
        /// </summary>
        public GBLedDevCtrlObject()
        {
            ldevConnectState = 0;
            XC300W_CanControl   = false;
            XC700W_CanControl   = false;
            XH300_CanControl    = false;
            XTC700_CanControl   = false;
            XK700_CanControl    = false;
            XM300_CanControl    = false;
            AK700_CanControl    = false;
            AM300_CanControl    = false;
            AC300W_CanControl   = false;
            ATC700_CanControl   = false;
            AOR_H5_CanControl   = false;
            LEDPAD_CanControl   = false;

            // Probing runs synchronously on the constructing thread, before the timer exists, so
            // no tick can race with it. It also sets pre_conntState, so the first tick compares
            // against what was found here rather than against zero.
            ChkDevConnected();

            // The handler is attached before Start is called below, so the first elapsed event
            // already has a subscriber.
            ChkLedDevConntTimer.Elapsed += new System.Timers.ElapsedEventHandler(ChkLedDevConntTimer_Tick);
            // Setting Interval does not start a System.Timers.Timer. Connection polling only
            // begins once Start is called, which is done right after.
            ChkLedDevConntTimer.Interval = 4000;
            ChkLedDevConntTimer.Start();
        }

        /// <summary>
        /// Sets the mode field nType for one device and sends it. For X-type devices GvLedXSet is
        /// followed by GvLedXSave, and the value returned is GvLedXSave's because it is assigned to
        /// ret after the Set result. A gated device whose flag is false sends nothing and returns
        /// true. An unlisted device, or a throw from the library, returns false.
        /// </summary>
        public bool SetLDevMode(GB_LED_Device ldev, int mode)
        {
            bool ret = true;

            try
            {
                switch (ldev)
                {
                    // Case devices and coolers follow the same two steps: write the field, send
                    // the whole config with GvLedXSet, then call GvLedXSave with the same index.
                    case GB_LED_Device.XC300W_Case:
                        this.XC300W_Cfg.nType = mode;
                        ret = InvkGvLedLib.GvLedXSet(XC300W_idx, XC300W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XC300W_idx);
                        break;
                    case GB_LED_Device.XC700W_Case:
                        this.XC700W_Cfg.nType = mode;
                        ret = InvkGvLedLib.GvLedXSet(XC700W_idx, XC700W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XC700W_idx);
                        break;
                    case GB_LED_Device.XH300_Headphone:
                        // Headphones are touched only while XH300_CanControl is true, and the
                        // polling timer refreshes that flag every tick. When it is false the case
                        // falls through to return true without sending.
                        if (this.XH300_CanControl)
                        {
                            this.XH300_Cfg.nType = mode;
                            ret = InvkGvLedLib.GvLedXSet(XH300_idx, XH300_Cfg);
                            ret = InvkGvLedLib.GvLedXSave(XH300_idx);
                        }
                        break;
                    // The SELTEVIA_H5 enum value is served by the AOR_H5 flag, index and config.
                    // Keep these three names together when editing this case in any of the
                    // methods.
                    case GB_LED_Device.SELTEVIA_H5_Headphone:
                        if (this.AOR_H5_CanControl)
                        {
                            this.AOR_H5_Cfg.nType = mode;
                            ret = InvkGvLedLib.GvLedXSet(AOR_H5_idx, AOR_H5_Cfg);
                            ret = InvkGvLedLib.GvLedXSave(AOR_H5_idx);
                        }
                        break;
                    case GB_LED_Device.XTC700_CpuCooler:
                        this.XTC700_Cfg.nType = mode;
                        ret = InvkGvLedLib.GvLedXSet(XTC700_idx, XTC700_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XTC700_idx);
                        break;
                    case GB_LED_Device.ATC700_CpuCooler:
                        this.ATC700_Cfg.nType = mode;
                        ret = InvkGvLedLib.GvLedXSet(ATC700_idx, ATC700_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(ATC700_idx);
                        break;
                    // The keyboard receives mode 5 when 3 is requested; every other value passes
                    // through unchanged. For example, mode 3 gives nType 5 and mode 2 gives nType
                    // 2. A single GvLedKSet call sends it, with no separate save call. The log
                    // line records the requested mode, not the mapped one.
                    case GB_LED_Device.XK700_Keyboard:
                        if (this.XK700_CanControl)
                        {
                            this.XK700_Cfg.nType = ((mode == 3) ? 5 : mode);
                            LogFile.wrLog(String.Format("[msg_235]: Set XK700 mode = {0}", mode));
                            ret = InvkGvLedLib.GvLedKSet(XK700_idx, XK700_Cfg);
                        }
                        break;
                    case GB_LED_Device.XM300_Mouse:
                        if (this.XM300_CanControl)
                        {
                            // The mouse backlight flag is forced on before sending. A mode change
                            // therefore also re-enables a mouse whose cached bBackLight was false,
                            // for example after GvLedMGet read it that way.
                            if (XM300_Cfg.bBackLight == false)
                            {
                                XM300_Cfg.bBackLight = true;
                            }
                            this.XM300_Cfg.nType = mode;
                            ret = InvkGvLedLib.GvLedMSet(XM300_idx, XM300_Cfg);
                        }
                        break;
                    case GB_LED_Device.AC300W_Case:
                        this.AC300W_Cfg.nType = mode;
                        ret = InvkGvLedLib.GvLedXSet(AC300W_idx, AC300W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(AC300W_idx);
                        break;
                    // Unlisted devices return false without touching any cached configuration.
                    // AK700, AM300 and the LED pad cannot be reached from this method.
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                // A throw from either library call lands here. Fields already written into the
                // cached config stay changed even though the send failed, so the next successful
                // setter call will send them.
                LogFile.wrLog("[ex428]: SetLDevMode() Exception, " + ex.Message, true);
                ret = false;
            }

            return ret;
        }
        /// <summary>
        /// Same path as SetLDevMode, but writes the color together with the mode, so both reach the
        /// device in one Set call. Unlike SetLDevColor, ucolor is not masked to 24 bits before it
        /// is stored and sent.
        /// </summary>
        public bool SetLDevState(GB_LED_Device ldev, int mode, uint ucolor)
        {
            bool ret = true;
            try
            {
                switch (ldev)
                {
                    case GB_LED_Device.XC300W_Case:
                        this.XC300W_Cfg.nType = mode;
                        this.XC300W_Cfg.clrArray = ucolor;
                        ret = InvkGvLedLib.GvLedXSet(XC300W_idx, XC300W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XC300W_idx);
                        break;
                    case GB_LED_Device.XC700W_Case:
                        this.XC700W_Cfg.nType = mode;
                        this.XC700W_Cfg.clrArray = ucolor;
                        ret = InvkGvLedLib.GvLedXSet(XC700W_idx, XC700W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XC700W_idx);
                        break;
                    case GB_LED_Device.XH300_Headphone:
                        if (this.XH300_CanControl)
                        {
                            this.XH300_Cfg.nType = mode;
                            this.XH300_Cfg.clrArray = ucolor;
                            ret = InvkGvLedLib.GvLedXSet(XH300_idx, XH300_Cfg);
                            ret = InvkGvLedLib.GvLedXSave(XH300_idx);
                        }
                        break;
                    case GB_LED_Device.SELTEVIA_H5_Headphone:
                        if (this.AOR_H5_CanControl)
                        {
                            this.AOR_H5_Cfg.nType = mode;
                            this.AOR_H5_Cfg.clrArray = ucolor;
                            ret = InvkGvLedLib.GvLedXSet(AOR_H5_idx, AOR_H5_Cfg);
                            ret = InvkGvLedLib.GvLedXSave(AOR_H5_idx);
                        }
                        break;
                    case GB_LED_Device.XTC700_CpuCooler:
                        this.XTC700_Cfg.nType = mode;
                        this.XTC700_Cfg.clrArray = ucolor;
                        ret = InvkGvLedLib.GvLedXSet(XTC700_idx, XTC700_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XTC700_idx);
                        break;
                    case GB_LED_Device.ATC700_CpuCooler:
                        this.ATC700_Cfg.nType = mode;
                        this.ATC700_Cfg.clrArray = ucolor;
                        ret = InvkGvLedLib.GvLedXSet(ATC700_idx, ATC700_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(ATC700_idx);
                        break;
                    case GB_LED_Device.XK700_Keyboard:
                        if (this.XK700_CanControl)
                        {
                            // Same 3 → 5 mode mapping as SetLDevMode. Only slot 0 of clrArray is
                            // written; nCount keeps whatever value it had, whereas SetLDevColor
                            // forces it to 1.
                            this.XK700_Cfg.nType = ((mode == 3) ? 5 : mode);
                            this.XK700_Cfg.clrArray[0] = ucolor;
                            LogFile.wrLog(String.Format("[msg_299]: Set XK700 mode = {0}", mode));
                            ret = InvkGvLedLib.GvLedKSet(XK700_idx, XK700_Cfg);
                        }
                        break;
                    case GB_LED_Device.XM300_Mouse:
                        if (this.XM300_CanControl)
                        {
                            if (XM300_Cfg.bBackLight == false)
                            {
                                XM300_Cfg.bBackLight = true;
                            }
                            this.XM300_Cfg.nType = mode;
                            // The mouse stores its color in uColor instead of clrArray, and is
                            // sent with GvLedMSet without a save call.
                            this.XM300_Cfg.uColor = ucolor;
                            ret = InvkGvLedLib.GvLedMSet(XM300_idx, XM300_Cfg);
                        }
                        break;
                    case GB_LED_Device.AC300W_Case:
                        this.AC300W_Cfg.nType = mode;
                        this.AC300W_Cfg.clrArray = ucolor;
                        ret = InvkGvLedLib.GvLedXSet(AC300W_idx, AC300W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(AC300W_idx);
                        break;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex428]: SetLDevMode() Exception, " + ex.Message, true);
                ret = false;
            }

            return ret;
        }
        /// <summary>
        /// Sets brightness for one device. -1 is rejected before the switch and logged. Any other
        /// value, including other negative numbers, reaches the cached config and the library
        /// unchanged. The return rules match SetLDevMode.
        /// </summary>
        public bool SetLDevBright(GB_LED_Device ldev, int bright)
        {
            bool ret = true;
            if (bright == -1)
            {
                LogFile.wrLog("[err_925]: SetLDevBright() error, bright == -1.");
                return false;
            }
            try
            {
                switch (ldev)
                {
                    case GB_LED_Device.XC300W_Case:
                        this.XC300W_Cfg.nBright = bright;
                        ret = InvkGvLedLib.GvLedXSet(XC300W_idx, XC300W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XC300W_idx);
                        break;
                    case GB_LED_Device.XC700W_Case:
                        this.XC700W_Cfg.nBright = bright;
                        ret = InvkGvLedLib.GvLedXSet(XC700W_idx, XC700W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XC700W_idx);
                        break;
                    case GB_LED_Device.XH300_Headphone:
                        if (this.XH300_CanControl)
                        {
                            this.XH300_Cfg.nBright = bright;
                            ret = InvkGvLedLib.GvLedXSet(XH300_idx, XH300_Cfg);
                            ret = InvkGvLedLib.GvLedXSave(XH300_idx);
                        }
                        break;
                    case GB_LED_Device.SELTEVIA_H5_Headphone:
                        if (this.AOR_H5_CanControl)
                        {
                            this.AOR_H5_Cfg.nBright = bright;
                            ret = InvkGvLedLib.GvLedXSet(AOR_H5_idx, AOR_H5_Cfg);
                            ret = InvkGvLedLib.GvLedXSave(AOR_H5_idx);
                        }
                        break;
                    case GB_LED_Device.XTC700_CpuCooler:
                        this.XTC700_Cfg.nBright = bright;
                        ret = InvkGvLedLib.GvLedXSet(XTC700_idx, XTC700_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XTC700_idx);
                        break;
                    case GB_LED_Device.ATC700_CpuCooler:
                        this.ATC700_Cfg.nBright = bright;
                        ret = InvkGvLedLib.GvLedXSet(ATC700_idx, ATC700_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(ATC700_idx);
                        break;
                    // The keyboard brightness is sent at once with GvLedKSet. The log tag here is
                    // the same one the mode and color paths use.
                    case GB_LED_Device.XK700_Keyboard:
                        if (this.XK700_CanControl)
                        {
                            this.XK700_Cfg.nBright = bright;
                            LogFile.wrLog(String.Format("[msg_235]: Set XK700 Bright = {0}", bright));
                            ret = InvkGvLedLib.GvLedKSet(XK700_idx, XK700_Cfg);
                        }
                        break;
                    case GB_LED_Device.XM300_Mouse:
                        if (this.XM300_CanControl)
                        {
                            // Backlight is forced on as in the other setters. TurnOff, TurnOffAll,
                            // DarkOffAll and DarkOff leave it as it is.
                            if (XM300_Cfg.bBackLight == false)
                            {
                                XM300_Cfg.bBackLight = true;
                            }
                            this.XM300_Cfg.nBright = bright;
                            ret = InvkGvLedLib.GvLedMSet(XM300_idx, XM300_Cfg);
                        }
                        break;
                    case GB_LED_Device.AC300W_Case:
                        this.AC300W_Cfg.nBright = bright;
                        ret = InvkGvLedLib.GvLedXSet(AC300W_idx, AC300W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(AC300W_idx);
                        break;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex429]: SetLDevBright() Exception, " + ex.Message, true);
                ret = false;
            }

            return ret;
        }
        /// <summary>
        /// Sets animation speed for one device. Like SetLDevBright, only -1 is rejected up front;
        /// any other value is stored and sent as given, and ret follows the same rules.
        /// </summary>
        public bool SetLDevSpeed(GB_LED_Device ldev, int speed)
        {
            bool ret = true;
            if (speed == -1)
            {
                LogFile.wrLog("[err_926]: SetLDevSpeed() error, speed == -1.");
                return false;
            }
            try
            {
                switch (ldev)
                {
                    case GB_LED_Device.XC300W_Case:
                        this.XC300W_Cfg.nSpeed = speed;
                        ret = InvkGvLedLib.GvLedXSet(XC300W_idx, XC300W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XC300W_idx);
                        break;
                    case GB_LED_Device.XC700W_Case:
                        this.XC700W_Cfg.nSpeed = speed;
                        ret = InvkGvLedLib.GvLedXSet(XC700W_idx, XC700W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XC700W_idx);
                        break;
                    case GB_LED_Device.XH300_Headphone:
                        if (this.XH300_CanControl)
                        {
                            this.XH300_Cfg.nSpeed = speed;
                            ret = InvkGvLedLib.GvLedXSet(XH300_idx, XH300_Cfg);
                            ret = InvkGvLedLib.GvLedXSave(XH300_idx);
                        }
                        break;
                    case GB_LED_Device.SELTEVIA_H5_Headphone:
                        if (this.AOR_H5_CanControl)
                        {
                            this.AOR_H5_Cfg.nSpeed = speed;
                            ret = InvkGvLedLib.GvLedXSet(AOR_H5_idx, AOR_H5_Cfg);
                            ret = InvkGvLedLib.GvLedXSave(AOR_H5_idx);
                        }
                        break;
                    case GB_LED_Device.XTC700_CpuCooler:
                        this.XTC700_Cfg.nSpeed = speed;
                        ret = InvkGvLedLib.GvLedXSet(XTC700_idx, XTC700_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XTC700_idx);
                        break;
                    case GB_LED_Device.ATC700_CpuCooler:
                        this.ATC700_Cfg.nSpeed = speed;
                        ret = InvkGvLedLib.GvLedXSet(ATC700_idx, ATC700_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(ATC700_idx);
                        break;
                    case GB_LED_Device.XK700_Keyboard:
                        if (this.XK700_CanControl)
                        {
                            this.XK700_Cfg.nSpeed = speed;
                            LogFile.wrLog(String.Format("[msg_235]: Set XK700 Speed = {0}", speed));
                            ret = InvkGvLedLib.GvLedKSet(XK700_idx, XK700_Cfg);
                        }
                        break;
                    // Mouse speed is sent together with the forced-on backlight and every other
                    // cached mouse field in one GvLedMSet call.
                    case GB_LED_Device.XM300_Mouse:
                        if (this.XM300_CanControl)
                        {
                            if (XM300_Cfg.bBackLight == false)
                            {
                                XM300_Cfg.bBackLight = true;
                            }
                            this.XM300_Cfg.nSpeed = speed;
                            ret = InvkGvLedLib.GvLedMSet(XM300_idx, XM300_Cfg);
                        }
                        break;
                    case GB_LED_Device.AC300W_Case:
                        this.AC300W_Cfg.nSpeed = speed;
                        ret = InvkGvLedLib.GvLedXSet(AC300W_idx, AC300W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(AC300W_idx);
                        break;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex430]: SetLDevSpeed() Exception, " + ex.Message, true);
                ret = false;
            }

            return ret;
        }
        /// <summary>
        /// Sets one color. Only the X-type devices use bSave: when it is false, GvLedXSave is
        /// skipped and ret holds GvLedXSet's result. The keyboard and mouse paths make a single Set
        /// call whatever bSave is. Gated devices with a false flag return true without sending.
        /// </summary>
        public bool SetLDevColor(GB_LED_Device ldev, uint colr, bool bSave = true)
        {
            bool ret = true;
            // Keeps the low 24 bits and drops the top byte. For example, 0xAA112233 becomes
            // 0x112233 and 0xFFFFFFFF becomes 0xFFFFFF.
            colr &= 0xFFFFFF;
            try
            {
                switch (ldev)
                {
                    case GB_LED_Device.XC300W_Case:
                        this.XC300W_Cfg.clrArray = colr;
                        ret = InvkGvLedLib.GvLedXSet(XC300W_idx, XC300W_Cfg);
                        if (bSave)
                        {
                            ret = InvkGvLedLib.GvLedXSave(XC300W_idx);
                        }
                        break;
                    case GB_LED_Device.XC700W_Case:
                        this.XC700W_Cfg.clrArray = colr;
                        ret = InvkGvLedLib.GvLedXSet(XC700W_idx, XC700W_Cfg);
                        if (bSave)
                        {
                            ret = InvkGvLedLib.GvLedXSave(XC700W_idx);
                        }
                        break;
                    case GB_LED_Device.XH300_Headphone:
                        if (this.XH300_CanControl)
                        {
                            this.XH300_Cfg.clrArray = colr;
                            ret = InvkGvLedLib.GvLedXSet(XH300_idx, XH300_Cfg);
                            if (bSave)
                            {
                                ret = InvkGvLedLib.GvLedXSave(XH300_idx);
                            }
                        }
                        break;
                    case GB_LED_Device.SELTEVIA_H5_Headphone:
                        if (this.AOR_H5_CanControl)
                        {
                            this.AOR_H5_Cfg.clrArray = colr;
                            ret = InvkGvLedLib.GvLedXSet(AOR_H5_idx, AOR_H5_Cfg);
                            if (bSave)
                            {
                                ret = InvkGvLedLib.GvLedXSave(AOR_H5_idx);
                            }
                        }
                        break;
                    case GB_LED_Device.XTC700_CpuCooler:
                        this.XTC700_Cfg.clrArray = colr;
                        ret = InvkGvLedLib.GvLedXSet(XTC700_idx, XTC700_Cfg);
                        if (bSave)
                        {
                            ret = InvkGvLedLib.GvLedXSave(XTC700_idx);
                        }
                        break;
                    case GB_LED_Device.ATC700_CpuCooler:
                        this.ATC700_Cfg.clrArray = colr;
                        ret = InvkGvLedLib.GvLedXSet(ATC700_idx, ATC700_Cfg);
                        if (bSave)
                        {
                            ret = InvkGvLedLib.GvLedXSave(ATC700_idx);
                        }
                        break;
                    case GB_LED_Device.XK700_Keyboard:
                        if (this.XK700_CanControl)
                        {
                            // nCount is forced to 1 before slot 0 is written, so after this call
                            // the keyboard config describes a single color no matter what
                            // GvLedKSet or earlier state left there.
                            this.XK700_Cfg.nCount = 1;
                            this.XK700_Cfg.clrArray[0] = colr;
                            LogFile.wrLog(String.Format("[msg_235]: Set XK700 Color = {0:X}", colr));
                            ret = InvkGvLedLib.GvLedKSet(XK700_idx, XK700_Cfg);
                        }
                        break;
                    case GB_LED_Device.XM300_Mouse:
                        if (this.XM300_CanControl)
                        {
                            if (XM300_Cfg.bBackLight == false)
                            {
                                XM300_Cfg.bBackLight = true;
                            }
                            // The masked color replaces uColor; bBackLight has already been forced
                            // on above, so the new color is sent with the backlight enabled.
                            this.XM300_Cfg.uColor = colr;
                            ret = InvkGvLedLib.GvLedMSet(XM300_idx, XM300_Cfg);
                        }
                        break;
                    case GB_LED_Device.AC300W_Case:
                        this.AC300W_Cfg.clrArray = colr;
                        ret = InvkGvLedLib.GvLedXSet(AC300W_idx, AC300W_Cfg);
                        if (bSave)
                        {
                            ret = InvkGvLedLib.GvLedXSave(AC300W_idx);
                        }
                        break;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex431]: SetLDevColor() Exception, " + ex.Message, true);
                ret = false;
            }

            return ret;
        }
        /// <summary>
        /// Darkens one device by sending brightness 0 and, for X-type devices, saving it. Mode,
        /// color and speed stay in the cache and are resent alongside the zero brightness. A later
        /// SetLDevBright with a nonzero value sends them again with the new brightness.
        /// </summary>
        public bool TurnOff(GB_LED_Device lDev)
        {
            bool ret = true;
            // Zero is the brightness written to every device below; it is also the one value
            // SetLDevBright does not need to special-case.
            int bright = 0;

            try
            {
                switch (lDev)
                {
                    case GB_LED_Device.XC300W_Case:
                        this.XC300W_Cfg.nBright = bright;
                        ret = InvkGvLedLib.GvLedXSet(XC300W_idx, XC300W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XC300W_idx);
                        break;
                    case GB_LED_Device.XC700W_Case:
                        this.XC700W_Cfg.nBright = bright;
                        ret = InvkGvLedLib.GvLedXSet(XC700W_idx, XC700W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XC700W_idx);
                        break;
                    case GB_LED_Device.XH300_Headphone:
                        if (this.XH300_CanControl)
                        {
                            this.XH300_Cfg.nBright = bright;
                            ret = InvkGvLedLib.GvLedXSet(XH300_idx, XH300_Cfg);
                            ret = InvkGvLedLib.GvLedXSave(XH300_idx);
                        }
                        break;
                    case GB_LED_Device.SELTEVIA_H5_Headphone:
                        if (this.AOR_H5_CanControl)
                        {
                            this.AOR_H5_Cfg.nBright = bright;
                            ret = InvkGvLedLib.GvLedXSet(AOR_H5_idx, AOR_H5_Cfg);
                            ret = InvkGvLedLib.GvLedXSave(AOR_H5_idx);
                        }
                        break;
                    case GB_LED_Device.XTC700_CpuCooler:
                        this.XTC700_Cfg.nBright = bright;
                        ret = InvkGvLedLib.GvLedXSet(XTC700_idx, XTC700_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(XTC700_idx);
                        break;
                    case GB_LED_Device.ATC700_CpuCooler:
                        this.ATC700_Cfg.nBright = bright;
                        ret = InvkGvLedLib.GvLedXSet(ATC700_idx, ATC700_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(ATC700_idx);
                        break;
                    // The keyboard's zero brightness is sent with GvLedKSet, with no save step,
                    // just like its other setters.
                    case GB_LED_Device.XK700_Keyboard:
                        if (this.XK700_CanControl)
                        {
                            this.XK700_Cfg.nBright = bright;
                            LogFile.wrLog(String.Format("[msg_155]: Set XK700 bright = {0}", bright));
                            ret = InvkGvLedLib.GvLedKSet(XK700_idx, XK700_Cfg);
                        }
                        break;
                    // Unlike the setters, this mouse path does not force bBackLight on, so only
                    // nBright changes in the cached config.
                    case GB_LED_Device.XM300_Mouse:
                        if (this.XM300_CanControl)
                        {
                            this.XM300_Cfg.nBright = bright;
                            ret = InvkGvLedLib.GvLedMSet(XM300_idx, XM300_Cfg);
                        }
                        break;
                    case GB_LED_Device.AC300W_Case:
                        this.AC300W_Cfg.nBright = bright;
                        ret = InvkGvLedLib.GvLedXSet(AC300W_idx, AC300W_Cfg);
                        ret = InvkGvLedLib.GvLedXSave(AC300W_idx);
                        break;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex381]: GBLedDevCtrlObject.TurnOff() Exception, " + ex.Message, true);
                ret = false;
            }

            return ret;
        }
        /// <summary>
        /// Sets the color to 0 on every device whose CanControl flag is true and sends it. No
        /// GvLedXSave call is made and return values are ignored. It also covers AK700, AM300 and
        /// the LED pad, which the per-device methods do not handle. One try wraps all devices, so a
        /// throw from one skips every device after it in the order below.
        /// </summary>
        public void TurnOffAll()
        {
            try
            {
                if (this.XTC700_CanControl)
                {
                    this.XTC700_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(XTC700_idx, XTC700_Cfg);
                }
                if (this.ATC700_CanControl)
                {
                    this.ATC700_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(ATC700_idx, ATC700_Cfg);
                }
                if (this.XC300W_CanControl)
                {
                    this.XC300W_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(XC300W_idx, XC300W_Cfg);
                }
                if (this.XC700W_CanControl)
                {
                    this.XC700W_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(XC700W_idx, XC700W_Cfg);
                }
                if (this.XK700_CanControl)
                {
                    // Only slot 0 of the keyboard color array is zeroed, and nCount is left as it
                    // was.
                    this.XK700_Cfg.clrArray[0] = 0;
                    LogFile.wrLog("[msg_156]: Set XK700 color = 0");
                    InvkGvLedLib.GvLedKSet(XK700_idx, XK700_Cfg);
                }
                if (this.XM300_CanControl)
                {
                    this.XM300_Cfg.uColor = 0;
                    InvkGvLedLib.GvLedMSet(XM300_idx, XM300_Cfg);
                }
                if (this.XH300_CanControl)
                {
                    this.XH300_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(XH300_idx, XH300_Cfg);
                }
                if (this.AOR_H5_CanControl)
                {
                    this.AOR_H5_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(AOR_H5_idx, AOR_H5_Cfg);
                }
                if (this.AK700_CanControl)
                {
                    this.AK700_Cfg.clrArray[0] = 0;
                    InvkGvLedLib.GvLedKSet(AK700_idx, AK700_Cfg);
                }
                // AM300 has its own send call, GvLedAM300Set, rather than the GvLedMSet used for
                // XM300.
                if (this.AM300_CanControl)
                {
                    this.AM300_Cfg.uColor = 0;
                    InvkGvLedLib.GvLedAM300Set(AM300_idx, AM300_Cfg);
                }
                if (this.AC300W_CanControl)
                {
                    this.AC300W_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(AC300W_idx, AC300W_Cfg);
                }
                if (this.LEDPAD_CanControl)
                {
                    this.LEDPAD_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(LEDPAD_idx, LEDPAD_Cfg);
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex413]: TurnOffAll(), " + ex.Message, true);
            }
        }
        /// <summary>
        /// Uses the same devices and order as TurnOffAll, but also sets nType to 1 alongside color
        /// 0 before each send. The mode change stays in the cache, so later setters keep sending
        /// nType 1 until a caller sets a mode again. A throw skips the remaining devices and is
        /// logged under the TurnOffAll name.
        /// </summary>
        public void DarkOffAll()
        {
            try
            {
                if (this.XTC700_CanControl)
                {
                    this.XTC700_Cfg.nType = 1;
                    this.XTC700_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(XTC700_idx, XTC700_Cfg);
                }
                if (this.ATC700_CanControl)
                {
                    this.ATC700_Cfg.nType = 1;
                    this.ATC700_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(ATC700_idx, ATC700_Cfg);
                }
                if (this.XC300W_CanControl)
                {
                    this.XC300W_Cfg.nType = 1;
                    this.XC300W_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(XC300W_idx, XC300W_Cfg);
                }
                if (this.XC700W_CanControl)
                {
                    this.XC700W_Cfg.nType = 1;
                    this.XC700W_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(XC700W_idx, XC700W_Cfg);
                }
                if (this.XK700_CanControl)
                {
                    this.XK700_Cfg.nType = 1;
                    this.XK700_Cfg.clrArray[0] = 0;
                    LogFile.wrLog("[msg_157]: Set XK700 color = 0");
                    InvkGvLedLib.GvLedKSet(XK700_idx, XK700_Cfg);
                }
                if (this.XM300_CanControl)
                {
                    this.XM300_Cfg.nType = 1;
                    this.XM300_Cfg.uColor = 0;
                    InvkGvLedLib.GvLedMSet(XM300_idx, XM300_Cfg);
                }
                if (this.XH300_CanControl)
                {
                    this.XH300_Cfg.nType = 1;
                    this.XH300_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(XH300_idx, XH300_Cfg);
                }
                if (this.AOR_H5_CanControl)
                {
                    this.AOR_H5_Cfg.nType = 1;
                    this.AOR_H5_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(AOR_H5_idx, AOR_H5_Cfg);
                }
                if (this.AK700_CanControl)
                {
                    this.AK700_Cfg.nType = 1;
                    this.AK700_Cfg.clrArray[0] = 0;
                    InvkGvLedLib.GvLedKSet(AK700_idx, AK700_Cfg);
                }
                if (this.AM300_CanControl)
                {
                    this.AM300_Cfg.nType = 1;
                    this.AM300_Cfg.uColor = 0;
                    InvkGvLedLib.GvLedAM300Set(AM300_idx, AM300_Cfg);
                }
                if (this.AC300W_CanControl)
                {
                    this.AC300W_Cfg.nType = 1;
                    this.AC300W_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(AC300W_idx, AC300W_Cfg);
                }
                if (this.LEDPAD_CanControl)
                {
                    this.LEDPAD_Cfg.nType = 1;
                    this.LEDPAD_Cfg.clrArray = 0;
                    InvkGvLedLib.GvLedXSet(LEDPAD_idx, LEDPAD_Cfg);
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex148]: TurnOffAll(), " + ex.Message, true);
            }
        }
        /// <summary>
        /// Clears the color of one device and sends it without saving. There is no default case and
        /// no return value, so an unlisted device, a gated device with a false flag and a logged
        /// exception all return the same way to the caller.
        /// </summary>
        public void DarkOff(GB_LED_Device lDev)
        {
            try
            {
                switch (lDev)
                {
                    case GB_LED_Device.XC300W_Case:
                        this.XC300W_Cfg.clrArray = 0;
                        InvkGvLedLib.GvLedXSet(XC300W_idx, XC300W_Cfg);
                        break;
                    case GB_LED_Device.XC700W_Case:
                        this.XC700W_Cfg.clrArray = 0;
                        InvkGvLedLib.GvLedXSet(XC700W_idx, XC700W_Cfg);
                        break;
                    case GB_LED_Device.XH300_Headphone:
                        if (this.XH300_CanControl)
                        {
                            this.XH300_Cfg.clrArray = 0;
                            InvkGvLedLib.GvLedXSet(XH300_idx, XH300_Cfg);
                        }
                        break;
                    case GB_LED_Device.SELTEVIA_H5_Headphone:
                        if (this.AOR_H5_CanControl)
                        {
                            this.AOR_H5_Cfg.clrArray = 0;
                            InvkGvLedLib.GvLedXSet(AOR_H5_idx, AOR_H5_Cfg);
                        }
                        break;
                    case GB_LED_Device.XTC700_CpuCooler:
                        this.XTC700_Cfg.clrArray = 0;
                        InvkGvLedLib.GvLedXSet(XTC700_idx, XTC700_Cfg);
                        break;
                    case GB_LED_Device.ATC700_CpuCooler:
                        this.ATC700_Cfg.clrArray = 0;
                        InvkGvLedLib.GvLedXSet(ATC700_idx, ATC700_Cfg);
                        break;
                    case GB_LED_Device.XK700_Keyboard:
                        if (this.XK700_CanControl)
                        {
                            this.XK700_Cfg.clrArray[0] = 0;
                            LogFile.wrLog("[msg_158]: Set XK700 color = 0");
                            InvkGvLedLib.GvLedKSet(XK700_idx, XK700_Cfg);
                        }
                        break;
                    case GB_LED_Device.XM300_Mouse:
                        if (this.XM300_CanControl)
                        {
                            XM300_Cfg.uColor = 0;
                            InvkGvLedLib.GvLedMSet(XM300_idx, XM300_Cfg);
                        }
                        break;
                    case GB_LED_Device.AC300W_Case:
                        this.AC300W_Cfg.clrArray = 0;
                        InvkGvLedLib.GvLedXSet(AC300W_idx, AC300W_Cfg);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex416]: " + ex.Message, true);
            }
        }
        /// <summary>
        /// Sets nType to 1 on every controllable device and sends it, leaving the cached color,
        /// brightness and speed as they are. There is no try block here, so an exception from a
        /// library call reaches the caller and the devices after it in the order below are not
        /// updated.
        /// </summary>
        public void InitForRandom()
        {
            if (this.XTC700_CanControl)
            {
                this.XTC700_Cfg.nType = 1;
                InvkGvLedLib.GvLedXSet(XTC700_idx, XTC700_Cfg);
            }
            if (this.ATC700_CanControl)
            {
                this.ATC700_Cfg.nType = 1;
                InvkGvLedLib.GvLedXSet(ATC700_idx, ATC700_Cfg);
            }
            if (this.XC300W_CanControl)
            {
                this.XC300W_Cfg.nType = 1;
                InvkGvLedLib.GvLedXSet(XC300W_idx, XC300W_Cfg);
            }
            if (this.XC700W_CanControl)
            {
                this.XC700W_Cfg.nType = 1;
                InvkGvLedLib.GvLedXSet(XC700W_idx, XC700W_Cfg);
            }
            // Only nType changes for the keyboard here, even though the log text mentions color.
            if (this.XK700_CanControl)
            {
                this.XK700_Cfg.nType = 1;
                LogFile.wrLog("[msg_159]: Set XK700 color = 0");
                InvkGvLedLib.GvLedKSet(XK700_idx, XK700_Cfg);
            }
            if (this.XM300_CanControl)
            {
                this.XM300_Cfg.nType = 1;
                InvkGvLedLib.GvLedMSet(XM300_idx, XM300_Cfg);
            }
            if (this.XH300_CanControl)
            {
                this.XH300_Cfg.nType = 1;
                InvkGvLedLib.GvLedXSet(XH300_idx, XH300_Cfg);
            }
            if (this.AOR_H5_CanControl)
            {
                this.AOR_H5_Cfg.nType = 1;
                InvkGvLedLib.GvLedXSet(AOR_H5_idx, AOR_H5_Cfg);
            }
            if (this.AK700_CanControl)
            {
                this.AK700_Cfg.nType = 1;
                InvkGvLedLib.GvLedKSet(AK700_idx, AK700_Cfg);
            }
            if (this.AM300_CanControl)
            {
                this.AM300_Cfg.nType = 1;
                InvkGvLedLib.GvLedAM300Set(AM300_idx, AM300_Cfg);
            }
            if (this.AC300W_CanControl)
            {
                this.AC300W_Cfg.nType = 1;
                InvkGvLedLib.GvLedXSet(AC300W_idx, AC300W_Cfg);
            }
            if (this.LEDPAD_CanControl)
            {
                this.LEDPAD_Cfg.nType = 1;
                InvkGvLedLib.GvLedXSet(LEDPAD_idx, LEDPAD_Cfg);
            }
        }

        /// <summary>
        /// Each Init_ method clears its CanControl flag first, so a throw from GvLedInit leaves the
        /// device marked as not controllable; the exception is logged, not rethrown. On success it
        /// ORs the device's bit into ldevConnectState. No Init_ method clears a bit, so they rely
        /// on the constructor having zeroed the mask.
        /// </summary>
        private void Init_XC300W()
        {
            this.XC300W_CanControl = false;
            try
            {
                // GvLedInit is called with a fixed number pair for this device. Its boolean result
                // becomes the flag, and it may write the index into XC300W_idx through ref.
                this.XC300W_CanControl = InvkGvLedLib.GvLedInit(4164, 31265, ref XC300W_idx);
                if (this.XC300W_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_XC300W;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex102]: " + ex.Message, true);
            }
        }
        private void Init_XC700W()
        {
            this.XC700W_CanControl = false;
            try
            {
                this.XC700W_CanControl = InvkGvLedLib.GvLedInit(4164, 31266, ref XC700W_idx);
                if (this.XC700W_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_XC700W;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex103]: " + ex.Message, true);
            }
        }
        private void Init_XH300()
        {
            this.XH300_CanControl = false;
            try
            {
                this.XH300_CanControl = InvkGvLedLib.GvLedInit(4164, 31268, ref XH300_idx);
                if (this.XH300_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_XH300;
                }

            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex101]: " + ex.Message, true);
            }
        }
        private void Init_XTC700()
        {
            this.XTC700_CanControl = false;
            try
            {
                this.XTC700_CanControl = InvkGvLedLib.GvLedInit(4164, 31267, ref XTC700_idx);
                if (this.XTC700_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_XTC700;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex104]: " + ex.Message, true);
            }
        }
        /// <summary>
        /// Two number pairs are tried, the second only when the first returns false. Whichever call
        /// runs last leaves its index in XK700_idx, and success on either sets the same LDEV_XK700
        /// bit.
        /// </summary>
        private void Init_XK700()
        {
            this.XK700_CanControl = false;
            try
            {
                this.XK700_CanControl = InvkGvLedLib.GvLedInit(4164, 31257, ref XK700_idx);
                if (this.XK700_CanControl == false)
                {
                    this.XK700_CanControl = InvkGvLedLib.GvLedInit(4164, 31258, ref XK700_idx);
                }
                if (this.XK700_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_XK700;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex105]: " + ex.Message, true);
            }
        }
        private void Init_XM300()
        {
            this.XM300_CanControl = false;
            try
            {
                this.XM300_CanControl = InvkGvLedLib.GvLedInit(4164, 31251, ref XM300_idx);
                if (this.XM300_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_XM300;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex106]: " + ex.Message, true);
            }
        }
        /// <summary>
        /// Same two-pair fallback as Init_XK700, with both pairs mapping to the single LDEV_AK700
        /// bit and AK700_idx.
        /// </summary>
        private void Init_AK700()
        {
            this.AK700_CanControl = false;
            try
            {
                this.AK700_CanControl = InvkGvLedLib.GvLedInit(4164, 31276, ref AK700_idx);
                if (this.AK700_CanControl == false)
                {
                    this.AK700_CanControl = InvkGvLedLib.GvLedInit(4164, 31277, ref AK700_idx);
                }
                if (this.AK700_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_AK700;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex125]: " + ex.Message, true);
            }
        }
        /// <summary>
        /// AM300 is probed here and refreshed by the timer, but it is only driven by the all-device
        /// methods through GvLedAM300Set.
        /// </summary>
        private void Init_AM300()
        {
            this.AM300_CanControl = false;
            try
            {
                this.AM300_CanControl = InvkGvLedLib.GvLedInit(4164, 31272, ref AM300_idx);
                if (this.AM300_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_AM300;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex106]: " + ex.Message, true);
            }
        }
        private void Init_AC300W()
        {
            this.AC300W_CanControl = false;
            try
            {
                this.AC300W_CanControl = InvkGvLedLib.GvLedInit(4164, 31280, ref AC300W_idx);
                if (this.AC300W_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_AC300W;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex304]: " + ex.Message, true);
            }
        }
        private void Init_ATC700()
        {
            this.ATC700_CanControl = false;
            try
            {
                this.ATC700_CanControl = InvkGvLedLib.GvLedInit(4164, 31273, ref ATC700_idx);
                if (this.ATC700_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_ATC700;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex111]: " + ex.Message, true);
            }
        }
        /// <summary>
        /// The device is stored under the AOR_H5 names: flag AOR_H5_CanControl, index AOR_H5_idx
        /// and bit LDEV_AOR_H5.
        /// </summary>
        private void Init_SELTEVIA_H5()
        {
            this.AOR_H5_CanControl = false;
            try
            {
                this.AOR_H5_CanControl = InvkGvLedLib.GvLedInit(4164, 31284, ref AOR_H5_idx);
                if (this.AOR_H5_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_AOR_H5;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex112]: " + ex.Message, true);
            }
        }
        /// <summary>
        /// The LED pad is probed once here; it is driven only by TurnOffAll, DarkOffAll and
        /// InitForRandom.
        /// </summary>
        private void Init_LedPad()
        {
            this.LEDPAD_CanControl = false;
            try
            {
                this.LEDPAD_CanControl = InvkGvLedLib.GvLedInit(4164, 31282, ref LEDPAD_idx);
                if (this.LEDPAD_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_LEDPAD;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex113]: " + ex.Message, true);
            }
        }

        /// <summary>
        /// Runs every Init_ method and takes the resulting mask as the baseline for change
        /// notifications. It then reads current settings from each controllable device into its
        /// cached config, so later setters resend the device's own values instead of the
        /// field-initializer defaults. XK700, AC300W, AK700 and AM300 are not read and keep those
        /// defaults.
        /// </summary>
        private void ChkDevConnected()
        {
            Init_XC300W();
            Init_XC700W();
            Init_XH300();
            Init_XTC700();
            Init_XK700();
            Init_XM300();
            Init_AK700();
            Init_AM300();
            Init_AC300W();
            Init_ATC700();
            Init_SELTEVIA_H5();
            Init_LedPad();

            // This must come after the Init_ calls. Taken earlier, the baseline would be 0, and
            // the first tick would report every already-connected device as a change.
            this.pre_conntState = ldevConnectState;

            // One try covers all reads, so a throw from one Get skips the remaining reads and
            // their log lines. The CanControl flags and mask set above stay as they are.
            try
            {
                if (this.XC300W_CanControl)
                {
                    // GvLedXGet fills the cached config through ref using the index Init_XC300W
                    // obtained. This is why it runs only when the flag is true.
                    InvkGvLedLib.GvLedXGet(XC300W_idx, ref XC300W_Cfg);
                    LogFile.wrLog("[msg_140]: XC300W can control.", true);
                }
                if (this.XC700W_CanControl)
                {
                    InvkGvLedLib.GvLedXGet(XC700W_idx, ref XC700W_Cfg);
                    LogFile.wrLog("[msg_141]: XC700W can control.", true);
                }
                if (this.XH300_CanControl)
                {
                    InvkGvLedLib.GvLedXGet(XH300_idx, ref XH300_Cfg);
                    LogFile.wrLog("[msg_142]: XH300 can control.", true);
                }
                if (this.XTC700_CanControl)
                {
                    InvkGvLedLib.GvLedXGet(XTC700_idx, ref XTC700_Cfg);
                    LogFile.wrLog("[msg_143]: XTC700 can control.", true);
                }
                if (this.XM300_CanControl)
                {
                    InvkGvLedLib.GvLedMGet(XM300_idx, ref XM300_Cfg);
                    LogFile.wrLog("[msg_144]: XM300 can control.", true);
                }
                if (this.AC300W_CanControl)
                {
                    LogFile.wrLog("[msg_145]: AC300W can control.", true);
                }
                if (this.AK700_CanControl)
                {
                    LogFile.wrLog("[msg_146]: AK700 can control.", true);
                }
                if (this.AM300_CanControl)
                {
                    LogFile.wrLog("[msg_147]: AM300 can control.", true);
                }
                if (this.ATC700_CanControl)
                {
                    InvkGvLedLib.GvLedXGet(ATC700_idx, ref ATC700_Cfg);
                    LogFile.wrLog("[msg_148]: ATC700 can control.", true);
                }
                if (this.AOR_H5_CanControl)
                {
                    InvkGvLedLib.GvLedXGet(AOR_H5_idx, ref AOR_H5_Cfg);
                    LogFile.wrLog("[msg_149]: SELTEVIA_H5 can control.", true);
                }
                if (this.LEDPAD_CanControl)
                {
                    InvkGvLedLib.GvLedXGet(LEDPAD_idx, ref LEDPAD_Cfg);
                    LogFile.wrLog("[msg_150]: LEDPad can control.", true);
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex144]:ChkDevConnected(), " + ex.Message, true);
            }
        }
        /// <summary>
        /// Re-probes the headphones on the polling task. The bit is cleared first and set again
        /// only if GvLedInit succeeds, so a device that has gone away drops out of the mask.
        /// Subtracting a flag from 0xFFFFFFFF gives its bitwise complement, so the AND clears just
        /// that bit; for a flag of 0x4 the mask is 0xFFFFFFFB.
        /// </summary>
        private void ChkXH300Connected()
        {
            try
            {
                this.ldevConnectState &= 0xFFFFFFFF - (uint)GbLDevID.LDEV_XH300;
                this.XH300_CanControl = InvkGvLedLib.GvLedInit(4164, 31268, ref XH300_idx);
                if (this.XH300_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_XH300;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex419]: ChkXH300Connected(), " + ex.Message, true);
            }
        }
        /// <summary>
        /// Same two-pair fallback as Init_XK700. Exceptions are swallowed without logging. If
        /// GvLedInit throws after the bit was cleared, the bit stays clear while XK700_CanControl
        /// keeps its earlier value.
        /// </summary>
        private void ChkXK700Connected()
        {
            try
            {
                this.ldevConnectState &= 0xFFFFFFFF - (uint)GbLDevID.LDEV_XK700;
                this.XK700_CanControl = InvkGvLedLib.GvLedInit(4164, 31257, ref XK700_idx);
                if (this.XK700_CanControl == false)
                {
                    this.XK700_CanControl = InvkGvLedLib.GvLedInit(4164, 31258, ref XK700_idx);
                }
                if (this.XK700_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_XK700;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Same clear-then-probe pattern for the mouse; the cached XM300 config is not reread, so
        /// the setters keep sending the values they last sent.
        /// </summary>
        private void ChkXM300Connected()
        {
            try
            {
                this.ldevConnectState &= 0xFFFFFFFF - (uint)GbLDevID.LDEV_XM300;
                this.XM300_CanControl = InvkGvLedLib.GvLedInit(4164, 31251, ref XM300_idx);
                if (this.XM300_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_XM300;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Same two-pair fallback as Init_AK700, with the bit cleared before probing and set on
        /// either success.
        /// </summary>
        private void ChkAK700Connected()
        {
            try
            {
                this.ldevConnectState &= 0xFFFFFFFF - (uint)GbLDevID.LDEV_AK700;
                this.AK700_CanControl = InvkGvLedLib.GvLedInit(4164, 31276, ref AK700_idx);
                if (this.AK700_CanControl == false)
                {
                    this.AK700_CanControl = InvkGvLedLib.GvLedInit(4164, 31277, ref AK700_idx);
                }
                if (this.AK700_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_AK700;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Same clear-then-probe pattern for AM300, with exceptions swallowed.
        /// </summary>
        private void ChkAM300Connected()
        {
            try
            {
                this.ldevConnectState &= 0xFFFFFFFF - (uint)GbLDevID.LDEV_AM300;
                this.AM300_CanControl = InvkGvLedLib.GvLedInit(4164, 31272, ref AM300_idx);
                if (this.AM300_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_AM300;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Same clear-then-probe pattern for the headphone kept under the AOR_H5 names.
        /// </summary>
        private void ChkAORH5Connected()
        {
            try
            {
                this.ldevConnectState &= 0xFFFFFFFF - (uint)GbLDevID.LDEV_AOR_H5;
                this.AOR_H5_CanControl = InvkGvLedLib.GvLedInit(4164, 31284, ref AOR_H5_idx);
                if (this.AOR_H5_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_AOR_H5;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Same clear-then-probe pattern for the LED pad, plus a log line each time the pad
        /// answers.
        /// </summary>
        private void ChkLedPadConnected()
        {
            try
            {
                this.ldevConnectState &= 0xFFFFFFFF - (uint)GbLDevID.LDEV_LEDPAD;
                this.LEDPAD_CanControl = InvkGvLedLib.GvLedInit(4164, 31282, ref LEDPAD_idx);
                if (this.LEDPAD_CanControl)
                {
                    this.ldevConnectState |= (uint)GbLDevID.LDEV_LEDPAD;
                    LogFile.wrLog("[msg_229]: LED Pad detected.");
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Runs on a thread-pool thread. The timer is stopped first so a slow tick cannot overlap
        /// the next one, and is started again at the end, so the next tick comes 4 seconds after
        /// this one finishes rather than after it began.
        /// </summary>
        private void ChkLedDevConntTimer_Tick(object sender, EventArgs e)
        {
            this.ChkLedDevConntTimer.Stop();

            // The six re-probes run in order on one task. Wait returns false if they have not all
            // finished within 3 seconds. The task is not cancelled on timeout and keeps running; a
            // change it makes after the comparison below is reported on a later tick, because
            // pre_conntState will then differ.
            bool worked = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    ChkXH300Connected();
                    ChkXK700Connected();
                    ChkXM300Connected();
                    ChkAK700Connected();
                    ChkAM300Connected();
                    ChkAORH5Connected();
                }).Wait(TimeSpan.FromSeconds(3));
            if (!worked)
            {
                LogFile.wrLog("[warning_41]: ChkLedDevConntTimer_Tick(), one of Check Norrano LED Devies plug-in task was time out", true);
            }
            
            try
            {
                // Counts every tick, including those whose probes timed out.
                ++this.iTimes;
            }
            catch (Exception) { this.iTimes = 0; }

            // Notifies only on change. The chained assignment moves pre_conntState to the new mask
            // before handlers run, so the same state is not reported twice. For example, with a
            // baseline of 0x0 and a device whose bit is 0x10 plugged in, the mask becomes 0x10 and
            // the event carries conntState 0x10; later ticks stay silent until the mask changes
            // again.
            if (this.ldevConnectState != this.pre_conntState)
            {
                GbLDevConntNotifydEventArgs arg = new GbLDevConntNotifydEventArgs();
                arg.conntState = pre_conntState = this.ldevConnectState;
                OnLDevConntNotify(arg);
            }

            // Polling resumes only here, after probing and any notification have completed.
            this.ChkLedDevConntTimer.Start();
        }

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a null invocation. It is virtual so a
        /// subclass can intercept or extend notifications.
        /// </summary>
        protected virtual void OnLDevConntNotify(GbLDevConntNotifydEventArgs e)
        {
            EventHandler<GbLDevConntNotifydEventArgs> handler = LDevConntNotify;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
