/*
 * Drives the LED lighting of two peripherals: a keyboard through the native HidDll exports and a
 * mouse through InvkMX780Lib, which addresses it by a device path found by HID enumeration.
 * Construction runs a first presence scan. A 5-second timer then repeats the scan, keeping bit
 * 0x01 (keyboard usable) and bit 0x02 (mouse found) in ConntState, and raises GLDevConntNotify
 * whenever that bitmask differs from the last one reported. SetLedMode and SetLedColor route to
 * the device the caller picks. Keyboard calls select profile 0 before sending. Mouse calls store
 * the mode or color and then reapply both through ApplyToMX780.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.Timers;


namespace LedLib2.ZalleRaLedDevice
{
    public class FENROTORLedDevCtrlObject
    {
        /// <summary>
        /// Raised from the timer's Elapsed handler, so subscribers run on a thread-pool thread. The
        /// args carry FenrotorDevice.Unknown and the new bitmask.
        /// </summary>
        public event EventHandler<FenrotorLDevConntNotifydEventArgs> GLDevConntNotify;

        #region _
        /// <summary>
        /// Bitmask last handed to subscribers. It starts at 0, so the first tick after construction
        /// raises the event if the constructor's scan set any bit.
        /// </summary>
        uint pre_ConntState;
        /// <summary>
        /// Bit 0x01 is set while the keyboard DLL initialised successfully, and bit 0x02 while a
        /// mouse path was found. With both present the value is 0x03.
        /// </summary>
        uint ConntState;
        /// <summary>
        /// Color packed as 0xRRGGBB and shared by both devices. ApplyToMX780 splits it into bytes
        /// whenever the mouse mode or color changes.
        /// </summary>
        uint curColor;
        /// <summary>
        /// Last mode sent to the keyboard. SetLedColor checks it for 0x04 to choose the breathing
        /// color call.
        /// </summary>
        uint KM780Mode;
        /// <summary>
        /// ApplyToMX780 acts only on 0x00 and 0x02. Any other stored value makes it return false.
        /// </summary>
        uint MX780Mode;
        /// <summary>
        /// Presence seen by the previous scan. Initialisation runs only on a change from absent to
        /// present.
        /// </summary>
        bool KM780Connected;
        bool MX780Connected;
        /// <summary>
        /// Set once InitialDllInfo has been called and cleared after UnIntialDllInfo, so the DLL is
        /// not initialised twice while the keyboard stays plugged in.
        /// </summary>
        bool KM780_DllInit;
        /// <summary>
        /// An empty string means no mouse. TurnOff_MX780 and ApplyToMX780 refuse to act on it.
        /// </summary>
        string MouseDevPath = "";               // MX780用的路徑
        /// <summary>
        /// Holds the eight lists returned by HIDFunction.ListForHidDevice. Index 0 holds the mouse
        /// interface paths.
        /// </summary>
        ArrayList[] DeviceTemp;
        System.Timers.Timer ChkFenrotorDevConntTimer = new System.Timers.Timer();
        #endregion

        #region properties
        /// <summary>
        /// True only after InitialDllInfo returned 1 for a keyboard that the USB scan found.
        /// </summary>
        public bool KM780_CanControl
        {
            private set;
            get;
        }

        /// <summary>
        /// True while the HID enumeration produced at least one mouse path.
        /// </summary>
        public bool MX780_CanControl
        {
            private set;
            get;
        }
        #endregion

        #region constructor & destructor
        /// <summary>
        /// The first scan must run before the mouse reset and before the timer starts, because both
        /// depend on the flags and on MouseDevPath that the scan sets.
        /// </summary>
        public FENROTORLedDevCtrlObject()
        {
            KM780_CanControl = false;
            MX780_CanControl = false;

            ChkDeviceConnected();

            // 將滑鼠設置成內建模式
            if (MX780_CanControl)
            {
                InvkMX780Lib.ResetToMouseSetting(MouseDevPath);
            }

            // 設定timer
            ChkFenrotorDevConntTimer.Elapsed += ChkFenrotorDevConntTimer_Tick;
            ChkFenrotorDevConntTimer.Interval = 5000;                            // 每5秒檢查一次
            // From here on, ticks run on a thread-pool thread, so ChkDeviceConnected can touch the
            // same fields that the public setters use.
            ChkFenrotorDevConntTimer.Start();
        }
        /// <summary>
        /// Releases the keyboard DLL state when the object is finalised.
        /// </summary>
        ~FENROTORLedDevCtrlObject()
        {
            InvkHidDll.UnIntialDllInfo();
        }
        #endregion

        #region public methods
        // 要讓 KM780 做以下的動作順序:
        // 1. set current profile
        // 2. set led mode
        // 3. set color
        public bool SetLedMode(FenrotorDevice dev, uint mode)
        {
            // On the keyboard path, false comes only from a missing keyboard or from
            // SetCurrentProfile returning 0. The SendLedMode result is not inspected. An exception
            // is logged and the initial true is returned.
            bool fRet = true;
            int nTemp = -1;

            try
            {
                switch (dev)
                {
                    case FenrotorDevice.Keyboard_KM780:
                        if (KM780_CanControl == false)
                        {
                            return (false);
                        }
                        // Profile 0 is selected first. A return of 0 is treated as failure and
                        // stops before the mode changes.
                        nTemp = InvkHidDll.SetCurrentProfile(0);
                        if (nTemp == 0)
                        {
                            return (false);
                        }
                        // Stored before sending, so a later SetLedColor picks the breathing or
                        // plain color call from this value.
                        KM780Mode = mode;
                        nTemp = InvkHidDll.SendLedMode(0, mode);
                        break;
                    case FenrotorDevice.Mouse_MX780:
                        if (MX780_CanControl == false)
                        {
                            return (false);
                        }
                        // Stores the mode and re-sends the last color to the mouse in that mode.
                        fRet = SetMX780_Mode(mode);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex545]: FENROTORLedDevCtrlObject.SetLedMode(), " + ex.Message, true);
            }

            return fRet;
        }
        public bool SetLedColor(FenrotorDevice dev, uint _color)
        {
            bool fRet = true;
            int nTemp = -1;
            // Stored even when the device can't be controlled, so a later mouse mode change reuses
            // this color.
            curColor = _color;

            try
            {
                switch (dev)
                {
                    case FenrotorDevice.Keyboard_KM780:
                        if (KM780_CanControl == false)
                        {
                            return (false);
                        }
                        nTemp = InvkHidDll.SetCurrentProfile(0);
                        if (nTemp == 0)
                        {
                            return (false);
                        }
                        // Mode 0x04 uses the breathing color export. Every other mode uses the
                        // plain one.
                        if (KM780Mode == 0x04)
                        {
                            nTemp = InvkHidDll.SendBreathingLedColor(0, _color);
                        }
                        else
                        {
                            nTemp = InvkHidDll.SendLedColor(0, _color);
                        }
                        break;
                    case FenrotorDevice.Mouse_MX780:
                        if (MX780_CanControl == false)
                        {
                            return (false);
                        }
                        fRet = SetMX780_Color(_color);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex544]: FENROTORLedDevCtrlObject.SetLedColor(), " + ex.Message, true);
                // Unlike SetLedMode, an exception here reports failure.
                fRet = false;
            }

            return fRet;
        }

        /// <summary>
        /// True when either device is usable. It reflects the last scan, which can be up to one
        /// timer interval old.
        /// </summary>
        public bool FenrotorDevsConnected()
        {
            if (KM780_CanControl == true || MX780_CanControl == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each half checks its own flag, so calling this with only one device present is harmless.
        /// </summary>
        public void TurnOff()
        {
            TurnOff_KM780();
            TurnOff_MX780();
        }

        /// <summary>
        /// Selects profile 0, then sends mode 0 and color 0. The return values are ignored.
        /// </summary>
        public void TurnOff_KM780()
        {
            try
            {
                if (KM780_CanControl == true)
                {
                    InvkHidDll.SetCurrentProfile(0);
                    InvkHidDll.SendLedMode(0, 0);
                    InvkHidDll.SendLedColor(0, 0);
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex484]: FENROTORLedDevCtrolObject.TurnOff_KM780(), " + ex.Message, true);
            }
        }

        public void TurnOff_MX780()
        {
            try
            {
                // Resets the mouse to its built-in setting, then repeats the static-mode sequence
                // of ApplyToMX780 with color 0,0,0: brightness 0xff, the four DPI groups 1 to 4,
                // logo, wheel and tail, and mode 0x00 last.
                if (MX780_CanControl == true && MouseDevPath != "")
                {
                    InvkMX780Lib.ResetToMouseSetting(MouseDevPath);
                    InvkMX780Lib.SetBackgroundLightingBrightness(MouseDevPath, 0xff);
                    InvkMX780Lib.SetDPILEDGroupBackgroundColor(MouseDevPath, 1, 0, 0, 0);
                    InvkMX780Lib.SetDPILEDGroupBackgroundColor(MouseDevPath, 2, 0, 0, 0);
                    InvkMX780Lib.SetDPILEDGroupBackgroundColor(MouseDevPath, 3, 0, 0, 0);
                    InvkMX780Lib.SetDPILEDGroupBackgroundColor(MouseDevPath, 4, 0, 0, 0);
                    InvkMX780Lib.SetLOGOLEDBackgroundColor(MouseDevPath, 0, 0, 0, 0);
                    InvkMX780Lib.SetWHEELLEDBackgroundColor(MouseDevPath, 0, 0, 0, 0);
                    InvkMX780Lib.SetTAILLEDBackgroundColor(MouseDevPath, 0, 0, 0, 0);
                    InvkMX780Lib.SetLEDLightingMode(MouseDevPath, 0x00);
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex321]: FENROTORLedDevCtrolObject.TurnOff_MX780(), " + ex.Message, true);
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Works in two stages: a WMI scan that only checks for the two VID/PID strings, then
        /// per-device setup done only when presence changes. Each device has its own try block, so
        /// a keyboard failure does not skip the mouse block.
        /// </summary>
        private void ChkDeviceConnected()
        {
            int nRet = 0;

            // 列出所有的 usb devices
            List<USBDeviceInfo> USBDevices = GetUSBDevices();
            // 找裝置
            bool bKM780 = false;
            bool bMX780 = false;
            // DeviceID is upper-cased before matching, so the case of the reported ID does not
            // matter.
            foreach (USBDeviceInfo usb in USBDevices)
            {
                if (usb.DeviceID.ToUpper().Contains(@"USB\VID_28DA&PID_1101"))       // KM780
                {
                    bKM780 = true;
                }
                if (usb.DeviceID.ToUpper().Contains(@"USB\VID_28DA&PID_3101"))       // MX780
                {
                    bMX780 = true;
                }
            }

            //============================================ Init for KM780 
            try
            {
                if (bKM780)
                {
                    // Example: if the keyboard was absent last scan and the DLL is not
                    // initialised, it initialises now. On later scans with it still present, both
                    // conditions fail and nothing is repeated.
                    if (KM780Connected != bKM780 && KM780_DllInit == false)
                    {
                        LogFile.wrLog("InvkHidDll.InitialDllInfo() Start.");
                        nRet = InvkHidDll.InitialDllInfo(IntPtr.Zero);
                        LogFile.wrLog("InvkHidDll.InitialDllInfo() End.");

                        // Only a return value of 1 counts as success.
                        KM780_CanControl = ((nRet == 1) ? true : false);
                        KM780_DllInit = true;

                        if (KM780_CanControl == true)
                        {
                            // The profile result is not checked. The bit depends only on the init
                            // result.
                            nRet = InvkHidDll.SetCurrentProfile(0);
                            ConntState |= 0x01;
                        }
                    }
                }
                else
                {
                    if (KM780_DllInit == true)
                    {
                        KM780_DllInit = false;
                        KM780_CanControl = false;
                        InvkHidDll.UnIntialDllInfo();
                        LogFile.wrLog("InvkHidDll.UnIntialDllInfo() is called.");
                    }
                    // Cleared on every scan without a keyboard, whether or not the DLL had been
                    // initialised.
                    ConntState &= ~((uint)0x01);
                }
                // Recorded even when init failed. Since KM780_DllInit is then true, a retry
                // happens only after the keyboard disappears, the DLL is released, and it
                // reappears.
                KM780Connected = bKM780;        // last time
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex529]: ChkDeviceConnected() Init KM780 fail, " + ex.Message, true);
            }

            //============================================= Init for MX780
            try
            {
                if (bMX780)
                {
                    if (MX780Connected != bMX780)
                    {
                        // Re-enumerates HID only when the mouse newly appears. While it stays
                        // present, the stored path is reused.
                        DeviceTemp = HIDFunction.ListForHidDevice();

                        // 找到的 ZalleRa Mouse 數量 > 0
                        if (DeviceTemp[0].Count > 0)
                        {
                            // With several matching mice, only the path at index 0 is controlled.
                            ConntState |= 0x02;
                            MX780_CanControl = true;

                            MouseDevPath = DeviceTemp[0][0].ToString();      // take the first one     
                        }
                        else
                        {
                            ConntState &= ~((uint)0x02);
                            MouseDevPath = "";
                            MX780_CanControl = false;
                        }
                    }
                }
                else
                {
                    // Clearing on absence makes the next appearance count as a transition and
                    // re-enumerate.
                    ConntState &= ~((uint)0x02);
                    MouseDevPath = "";
                    MX780_CanControl = false;
                }
                MX780Connected = bMX780;
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex530]: ChkDeviceConnected() Init MX780 fail, " + ex.Message, true);
            }
        }

        /// <summary>
        /// Queries Win32_USBHub through WMI and returns DeviceID, PNPDeviceID and Description for
        /// each result. The searcher is disposed after Get. An exception while iterating is
        /// swallowed, so the list may be partial or empty.
        /// </summary>
        private List<USBDeviceInfo> GetUSBDevices()
        {
            ManagementObjectCollection moc;
            using (var searcher = new ManagementObjectSearcher(
                "Select * From Win32_USBHub"))
            {
                moc = searcher.Get();
            }
            List<USBDeviceInfo> usbDevices = new List<USBDeviceInfo>();
            try
            {
                foreach (ManagementBaseObject obj in moc)
                {
                    usbDevices.Add(new USBDeviceInfo(
                    (string)obj.GetPropertyValue("DeviceID"),
                    (string)obj.GetPropertyValue("PNPDeviceID"),
                    (string)obj.GetPropertyValue("Description")
                    ));
                }
            }
            catch (Exception)
            {
                /* do nothing */
            }
            moc.Dispose();

            return usbDevices;
        }

        protected virtual void OnGLDevConntNotify(FenrotorLDevConntNotifydEventArgs e)
        {
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call cannot leave it null.
            EventHandler<FenrotorLDevConntNotifydEventArgs> handler = GLDevConntNotify;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Repeats the presence scan and raises the event only on a change. Example: unplugging the
        /// keyboard with both devices present moves ConntState from 0x03 to 0x02, so subscribers
        /// receive 0x02.
        /// </summary>
        void ChkFenrotorDevConntTimer_Tick(Object sender, EventArgs e)
        {
            try
            {
                ChkDeviceConnected();

                if (ConntState != pre_ConntState)
                {
                    FenrotorLDevConntNotifydEventArgs FenrotorDevNotifyEventArgs = new FenrotorLDevConntNotifydEventArgs();
                    FenrotorDevNotifyEventArgs.FenrotorDev = FenrotorDevice.Unknown;
                    // The assignment happens before the event is raised, so the next tick compares
                    // against the value just reported.
                    FenrotorDevNotifyEventArgs.GConntState = pre_ConntState = ConntState;
                    OnGLDevConntNotify(FenrotorDevNotifyEventArgs);        // notify event out
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex742]: ChkFenrotorDevConntTimer_Tick(), " + ex.Message, true);
            }
        }

        /// <summary>
        /// Mode and color are applied together, so changing the mode re-sends the last stored
        /// color.
        /// </summary>
        private bool SetMX780_Mode(uint m)
        {
            bool fRet = true;
            MX780Mode = m;

            fRet = ApplyToMX780();
            return fRet;
        }
        /// <summary>
        /// Changing the color re-sends it in the stored mode.
        /// </summary>
        private bool SetMX780_Color(uint _c)
        {
            bool fRet = true;
            curColor = _c;

            fRet = ApplyToMX780();
            return fRet;
        }
        /// <summary>
        /// Turns curColor into bytes and writes them to every LED group for the stored mode,
        /// setting the lighting mode as the final call. Returns false for no path, an unhandled
        /// mode, or an exception.
        /// </summary>
        private bool ApplyToMX780()
        {
            bool fRet = true;
            byte rVal, gVal, bVal;

            // Example: 0x12AB34 gives r 0x12, g 0xAB, b 0x34. Any bits above 0xFFFFFF are ignored.
            rVal = (byte)((curColor & 0xff0000) >> 16);
            gVal = (byte)((curColor & 0x00ff00) >> 8);
            bVal = (byte)(curColor & 0x0000ff);

            if (MouseDevPath == "")         // 找滑鼠
            {
                LogFile.wrLog("[err_545]: ApplyToMX780(), MouseDevPath is null.", true);
                return false;
            }

            try
            {
                switch (MX780Mode)
                {
                    // Sets full brightness and the same color on DPI groups 1 to 4, logo, wheel
                    // and tail, then selects mode 0x00.
                    case 0x00:          // static
                        InvkMX780Lib.SetBackgroundLightingBrightness(MouseDevPath, 0xff);
                        InvkMX780Lib.SetDPILEDGroupBackgroundColor(MouseDevPath, 1, rVal, gVal, bVal);
                        InvkMX780Lib.SetDPILEDGroupBackgroundColor(MouseDevPath, 2, rVal, gVal, bVal);
                        InvkMX780Lib.SetDPILEDGroupBackgroundColor(MouseDevPath, 3, rVal, gVal, bVal);
                        InvkMX780Lib.SetDPILEDGroupBackgroundColor(MouseDevPath, 4, rVal, gVal, bVal);
                        InvkMX780Lib.SetLOGOLEDBackgroundColor(MouseDevPath, 0x00, rVal, gVal, bVal);
                        InvkMX780Lib.SetWHEELLEDBackgroundColor(MouseDevPath, 0x00, rVal, gVal, bVal);
                        InvkMX780Lib.SetTAILLEDBackgroundColor(MouseDevPath, 0x00, rVal, gVal, bVal);
                        InvkMX780Lib.SetLEDLightingMode(MouseDevPath, 0x00);
                        break;
                    // Gives indices 0 to 3 the same speed arguments and each group one breathing
                    // entry at index 0 with the color, then selects mode 0x02.
                    case 0x02:          // breathing
                        InvkMX780Lib.SetLEDBreathingSpeed(MouseDevPath, 0, 1, 500);
                        InvkMX780Lib.SetLEDBreathingSpeed(MouseDevPath, 1, 1, 500);
                        InvkMX780Lib.SetLEDBreathingSpeed(MouseDevPath, 2, 1, 500);
                        InvkMX780Lib.SetLEDBreathingSpeed(MouseDevPath, 3, 1, 500);
                        InvkMX780Lib.SetDPILEDGroupBreathingNumber(MouseDevPath, 1);
                        InvkMX780Lib.SetLOGOLEDGroupBreathingNumber(MouseDevPath, 1);
                        InvkMX780Lib.SetWHEELLEDGroupBreathingNumber(MouseDevPath, 1);
                        InvkMX780Lib.SetTAILLEDGroupBreathingNumber(MouseDevPath, 1);
                        InvkMX780Lib.SetDPILEDGroupBreathingColor(MouseDevPath, 0, 0xff, rVal, gVal, bVal);
                        InvkMX780Lib.SetLOGOLEDGroupBreathingColor(MouseDevPath, 0, 0xff, rVal, gVal, bVal);
                        InvkMX780Lib.SetWHEELLEDGroupBreathingColor(MouseDevPath, 0, 0xff, rVal, gVal, bVal);
                        InvkMX780Lib.SetTAILLEDGroupBreathingColor(MouseDevPath, 0, 0xff, rVal, gVal, bVal);
                        InvkMX780Lib.SetLEDLightingMode(MouseDevPath, 0x02);
                        break;
                    // Other modes return false without sending anything to the mouse.
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                fRet = false;
                LogFile.wrLog("[ex116]: ApplyToMX780(), " + ex.Message, true);
            }

            return fRet;
        }
        #endregion
    }

    /// <summary>
    /// Immutable holder for three WMI properties. Only DeviceID is used for matching here.
    /// </summary>
    public class USBDeviceInfo
    {
        public string DeviceID { get; private set; }
        public string PnpDeviceID { get; private set; }
        public string Description { get; private set; }

        public USBDeviceInfo(string devID, string pnpDevID, string desc)
        {
            DeviceID = devID;
            PnpDeviceID = pnpDevID;
            Description = desc;
        }
    }

    /// <summary>
    /// GConntState carries the new ConntState bitmask.
    /// </summary>
    public class FenrotorLDevConntNotifydEventArgs : EventArgs
    {
        public FenrotorDevice FenrotorDev { get; set; }
        public uint GConntState { get; set; }
    }


    /// <summary>
    /// The lists and the handle used during enumeration are static and shared. Each
    /// ListForHidDevice call clears and refills DeviceName, DeviceMName, DeviceVID, DevicePID and
    /// DeviceSN, and returns those same instances, so a caller must copy them to keep them past the
    /// next call.
    /// </summary>
    public class HIDFunction
    {
        /// <summary>
        /// Collects the paths of present interfaces, then narrows them in steps: zero feature
        /// report length, VIDAry, PIDAry, moving "mi_00" paths aside, keeping "mi_01&amp;col03"
        /// paths, and SNAry matched against the version number. Returns null only for an unexpected
        /// pointer size.
        /// </summary>
        public static ArrayList[] ListForHidDevice()
        {
            String DevicePathName = "";
            bool Result;
            IntPtr DeviceInfoSet;
            int MemberIndex = 0;
            IntPtr NullHandle = IntPtr.Zero;
            DevicePathName = "";
            Result = false;
            DeviceInfoSet = IntPtr.Zero;
            MemberIndex = 0;
            NullHandle = IntPtr.Zero;

            NativeMethods.DeviceInterfaceData deviceInterfaceData = default(NativeMethods.DeviceInterfaceData);


            // Lists only present devices that expose the HID_GUID interface class.
            DeviceInfoSet = NativeMethods.SetupDiGetClassDevs(ref HID_GUID, null, NullHandle,
                NativeMethods.DIGCF_PRESENT | NativeMethods.DIGCF_DEVICEINTERFACE);

            // 设备大小  结构体大小  位数
            if (IntPtr.Size == 8)
                deviceInterfaceData.Size = 32;
            else if (IntPtr.Size == 4)
                deviceInterfaceData.Size = 28;
            else
                return null;

            // Interfaces are requested by index from 0 until the call returns false.
            Result = NativeMethods.SetupDiEnumDeviceInterfaces(DeviceInfoSet, 0, ref HID_GUID, (uint)MemberIndex,
                ref deviceInterfaceData);
            // Clears the paths left over from the previous call.
            str.Clear();

            do
            {
                if (Result)
                {
                    DevicePathName = GetDevicePath(DeviceInfoSet, ref deviceInterfaceData);
                    str.Add(DevicePathName);
                    MemberIndex += 1;
                    Result = NativeMethods.SetupDiEnumDeviceInterfaces(DeviceInfoSet, 0, ref HID_GUID,
                        (uint)MemberIndex, ref deviceInterfaceData);
                }
            }
            while (Result);

            // Released once every path has been copied into a managed string.
            NativeMethods.SetupDiDestroyDeviceInfoList(DeviceInfoSet);

            // GetDevice in mode 2 refreshes the static OpenCapabilities, so it is read immediately
            // after the call. After a removal, i steps back so the shifted element is not skipped;
            // i = -1 followed by i++ returns to 0.
            for (int i = 0; str.Count > i; i++)
            {
                CompareDevice = GetDevice(str[i], 2);
                if (OpenCapabilities.FeatureReportByteLength == 0)
                {
                    str.RemoveAt(i);
                    if (i == 0)
                        i = -1;
                    else
                        i--;
                }
            }
            // Keeps a path if it contains any VIDAry entry. A path is removed only after the last
            // entry fails. Example: with three entries and no match, the removal happens at j = 2.
            // An empty VIDAry removes nothing.
            for (int i = 0; str.Count > i; i++)
            {
                for (int j = 0; ShareCode.VIDAry.Length > j; j++)
                {
                    if (str[i].ToString().Contains(ShareCode.VIDAry[j]))
                    {
                        break;
                    }
                    else
                    {
                        if (j + 1 == ShareCode.VIDAry.Length)
                        {
                            str.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }

            }

            // Same VID filter applied to KBstr.
            for (int i = 0; KBstr.Count > i; i++)
            {
                for (int j = 0; ShareCode.VIDAry.Length > j; j++)
                {
                    if (KBstr[i].ToString().Contains(ShareCode.VIDAry[j]))
                    {
                        break;
                    }
                    else
                    {
                        if (j + 1 == ShareCode.VIDAry.Length)
                        {
                            KBstr.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }

            }
            // Same pattern, using PIDAry.
            for (int i = 0; str.Count > i; i++)
            {
                for (int j = 0; ShareCode.PIDAry.Length > j; j++)
                {
                    if (str[i].ToString().Contains(ShareCode.PIDAry[j]))
                    {
                        break;
                    }
                    else
                    {
                        if (j + 1 == ShareCode.PIDAry.Length)
                        {
                            str.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }

            }
            // Cleared here because GetDevice in mode 1 appends to DeviceName and DeviceMName.
            DeviceVID.Clear();
            DevicePID.Clear();
            DeviceSN.Clear();
            DeviceName.Clear();
            DeviceMName.Clear();

            ArrayList Usbstr = new ArrayList();

            // Contains is case-sensitive. Paths with "mi_00" leave str and are returned separately
            // at index 7.
            for (int i = 0; str.Count > i; i++)
            {
                if (str[i].ToString().Contains("mi_00"))
                {
                    Usbstr.Add(str[i]);
                    str.RemoveAt(i);
                    i--;
                }
            }

            ArrayList col03str = new ArrayList();

            // Only "mi_01&col03" paths go on to the attribute and version checks. Everything else
            // remaining in str is not returned.
            for (int i = 0; str.Count > i; i++)
            {
                if (str[i].ToString().Contains("mi_01&col03"))
                {
                    col03str.Add(str[i]);
                    str.RemoveAt(i);
                    i--;
                }
            }

            // Each GetDevice mode-1 call appends one name to each of the two name lists, so all
            // five lists grow in step and stay index-aligned with col03str.
            for (int i = 0; col03str.Count > i; i++)
            {
                CompareDevice = GetDevice(col03str[i], 1);
                DeviceVID.Add(CompareDevice.VendorID);
                DevicePID.Add(CompareDevice.ProductID);
                DeviceSN.Add(CompareDevice.VersionNumber);
            }

            // A path whose version number matches no SNAry entry is removed at the same index from
            // all six lists, so the lists stay aligned.
            for (int i = 0; col03str.Count > i; i++)
            {
                for (int j = 0; ShareCode.SNAry.Length > j; j++)
                {
                    if (Convert.ToInt32(DeviceSN[i]) == ShareCode.SNAry[j])
                    {
                        break;
                    }
                    else
                    {
                        if (j + 1 == ShareCode.SNAry.Length)
                        {
                            DeviceName.RemoveAt(i);
                            DeviceMName.RemoveAt(i);
                            DeviceVID.RemoveAt(i);
                            DevicePID.RemoveAt(i);
                            DeviceSN.RemoveAt(i);
                            col03str.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }

            }
            #region  归纳数据
            // Slot layout: 0 paths, 1 names, 2 second names, 3 VIDs, 4 PIDs, 5 version numbers, 6
            // "Mouse" per path, 7 the mi_00 paths.
            ArrayList[] ReturnArrayList = new ArrayList[8];
            ArrayList DevType = new ArrayList();
            for (int i = 0; col03str.Count > i; i++)
            {
                DevType.Add("Mouse");
            }
            ReturnArrayList[0] = col03str;
            ReturnArrayList[1] = DeviceName;
            ReturnArrayList[2] = DeviceMName;
            ReturnArrayList[3] = DeviceVID;
            ReturnArrayList[4] = DevicePID;
            ReturnArrayList[5] = DeviceSN;
            ReturnArrayList[6] = DevType;
            ReturnArrayList[7] = Usbstr;
            #endregion
            return ReturnArrayList;
        }

        /// <summary>
        /// Uses a two-call pattern: the first call without a buffer only reports requiredSize and
        /// is expected to return false, and the second fills the fixed structure. Returns null if
        /// the first call succeeds or the second fails.
        /// </summary>
        internal static String GetDevicePath(IntPtr hInfoSet, ref NativeMethods.DeviceInterfaceData oInterface)
        {
            uint requiredSize = 0;
            NativeMethods.DeviceInterfaceDetailData deviceInterfaceDetailData =
            default(NativeMethods.DeviceInterfaceDetailData);

            // 设备大小  结构体大小  位数
            if (IntPtr.Size == 4)
                deviceInterfaceDetailData.Size = 5; // 32bits NET 3.0
            else if (IntPtr.Size == 8)
                deviceInterfaceDetailData.Size = 8; // 64bits NET 3.0

            if (!NativeMethods.SetupDiGetDeviceInterfaceDetail(hInfoSet, ref oInterface, IntPtr.Zero, 0, ref requiredSize,
                IntPtr.Zero)
                && NativeMethods.SetupDiGetDeviceInterfaceDetail(hInfoSet, ref oInterface,
                    ref deviceInterfaceDetailData, requiredSize, ref requiredSize, IntPtr.Zero))
            {
                return deviceInterfaceDetailData.DevicePath;
            }
            return null;
        }
        public HIDFunction()
        {

        }
        /// <summary>
        /// Interface class GUID passed to both SetupDi enumeration calls.
        /// </summary>
        private static Guid HID_GUID = new Guid("{0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30}}");

        /// <summary>
        /// Set by each GetDevice call and read by GetDeviceCapabilities, so the two must run in
        /// that order.
        /// </summary>
        internal static IntPtr OpenHIDHandle = IntPtr.Zero;
        /// <summary>
        /// Reset by GetDevice before each capability query, so a failed query leaves zeros and the
        /// device is dropped by the feature-length filter.
        /// </summary>
        internal static NativeMethods.HidCaps OpenCapabilities;
        internal static NativeMethods.HIDD_ATTRIBUTES Attributes;

        internal static ArrayList DeviceVID = new ArrayList();
        internal static ArrayList DevicePID = new ArrayList();
        internal static ArrayList DeviceSN = new ArrayList();
        internal static ArrayList DeviceName = new ArrayList();
        internal static ArrayList DeviceMName = new ArrayList();

        /// <summary>
        /// Working list of interface paths that ListForHidDevice narrows step by step.
        /// </summary>
        internal static ArrayList str = new ArrayList();
        internal static ArrayList KBstr = new ArrayList();

        private static IntPtr PreparsedData2 = IntPtr.Zero;
        /// <summary>
        /// Result of the latest GetDevice call.
        /// </summary>
        private static NativeMethods.HIDD_ATTRIBUTES CompareDevice = default(NativeMethods.HIDD_ATTRIBUTES);

        /// <summary>
        /// Opens the path with access 0 and shared read/write. Mode 1 also collects names, mode 2
        /// reads only attributes and capabilities, and both close the handle. Mode 0 returns the
        /// Attributes left by the previous call. An empty path returns a default structure.
        /// </summary>
        internal static NativeMethods.HIDD_ATTRIBUTES GetDevice(object DevicePath, int FunctionNum)
        {
            if (DevicePath.ToString().Length > 0)
            {
                OpenHIDHandle = NativeMethods.CreateFile(DevicePath.ToString(), 0, NativeMethods.FILE_SHARE_READ |
                                                               NativeMethods.FILE_SHARE_WRITE, IntPtr.Zero, NativeMethods.OPEN_EXISTING,
                                                               0xC0000000, IntPtr.Zero);
                switch (FunctionNum)
                {
                    case 0:
                        break;                 // PID SN vId
                    case 1:
                        Attributes = new NativeMethods.HIDD_ATTRIBUTES();
                        Attributes.Size = (ushort)Marshal.SizeOf(Attributes);
                        NativeMethods.HidD_GetAttributes(OpenHIDHandle, out Attributes);
                        OpenCapabilities = new NativeMethods.HidCaps();
                        GetDeviceCapabilities(OpenHIDHandle);
                        DeviceName.Add(Functions.GetPName());
                        DeviceMName.Add(Functions.GetMName());
                        Functions.CloseHandle(OpenHIDHandle);
                        break;                // PID SN vId  DeviceMName DeviceName
                    case 2:
                        Attributes = new NativeMethods.HIDD_ATTRIBUTES();
                        Attributes.Size = (ushort)Marshal.SizeOf(Attributes);
                        NativeMethods.HidD_GetAttributes(OpenHIDHandle, out Attributes);
                        OpenCapabilities = new NativeMethods.HidCaps();
                        GetDeviceCapabilities(OpenHIDHandle);
                        Functions.CloseHandle(OpenHIDHandle);
                        break;                 // PID SN vId
                }
                return Attributes;
            }
            return default(NativeMethods.HIDD_ATTRIBUTES);
        }

        internal static void GetDeviceCapabilities(IntPtr DeviceHandle)
        {
            // Reset so a failed GetPreparsedData call does not pass a stale pointer to
            // HidP_GetCaps.
            PreparsedData2 = IntPtr.Zero;
            try
            {
                // Reads the static OpenHIDHandle that GetDevice just set, not the parameter. -1 is
                // the invalid-handle value CreateFile returns on failure.
                if ((int)OpenHIDHandle != -1)
                {
                    NativeMethods.HidD_GetPreparsedData(OpenHIDHandle, ref PreparsedData2);
                    NativeMethods.HidP_GetCaps(PreparsedData2, ref OpenCapabilities);
                    // The preparsed data is freed once its capabilities are copied into
                    // OpenCapabilities.
                    NativeMethods.HidD_FreePreparsedData(ref PreparsedData2);
                }
            }
            catch (AccessViolationException)
            {
            }
        }
    }

    /// <summary>
    /// Cdecl imports from HidDll.dll. Callers always pass profile 0, treat InitialDllInfo == 1 as
    /// success, and treat SetCurrentProfile == 0 as failure.
    /// </summary>
    public class InvkHidDll
    {
        const string ModuleName = @"HidDll.dll";

        [DllImport(ModuleName, EntryPoint = "InitialDllInfo", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
        public static extern int InitialDllInfo(IntPtr hWnd);
        [DllImport(ModuleName, EntryPoint = "UnIntialDllInfo", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
        public static extern void UnIntialDllInfo();
        [DllImport(ModuleName, EntryPoint = "SetCurrentProfile", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
        public static extern int SetCurrentProfile(UInt32 ProfileID);
        [DllImport(ModuleName, EntryPoint = "SendLedColor", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
        public static extern int SendLedColor(UInt32 ProfileID, UInt32 color);
        [DllImport(ModuleName, EntryPoint = "SendBreathingLedColor", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
        public static extern int SendBreathingLedColor(UInt32 ProfileID, UInt32 color);
        [DllImport(ModuleName, EntryPoint = "SendLedMode", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
        public static extern int SendLedMode(UInt32 ProfileID, UInt32 mode);
    }

}
