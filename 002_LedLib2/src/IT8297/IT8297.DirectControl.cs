using System;
using System.Threading;

namespace LedLib2.IT8297
{
    // report id of the IT8297 feature reports
    public enum USB_HID_ReportId : byte
    {
        IT8297_Command = 0xCC,
    }

    // byte 1 of an IT8297 report
    public enum Command : byte
    {
        Apply = 0x28,
        IT8297_XTM = 0x31,
        DRGB_Ctrl = 0x32,
        StripColorDefine = 0x33,
        Set_CountOfLed = 0x34,
        SaveSetting = 0x5E,
        GetMcuInfo = 0x60,
    }

    // first division of each digital strip: 8..11 strip 0, 12..15 strip 1
    public enum zone_sel
    {
        sel_div8 = 8,
        sel_div12 = 12,
    }

    // pin order of a digital strip
    public enum DStrip_Function : byte
    {
        R = 0,
        G = 1,
        B = 2,
    }

    public enum speedLv
    {
        Lv0 = 0, Lv1, Lv2, Lv3, Lv4, Lv5, Lv6, Lv7, Lv8, Lv9
    }

    /// <summary>
    /// The effect of one digital strip of the fan box: mode, colours, levels and timing.
    /// </summary>
    public class FBoxLModeParam
    {
        public SeletStrip strip = SeletStrip.dont_care;
        public LMode_8297 mode = LMode_8297.Null;
        public int iFgColor;
        public int iBgColor;
        public int sp_Lv;
        public int bri_Lv;
        public LEDTime lTime;
        public myColorObj FgCObj = new myColorObj(new RGBCalibration());
        public myColorObj BgCObj = new myColorObj(new RGBCalibration());

        public void SetMembers(SeletStrip _strip, LMode_8297 _mode, int _fgColor, int _bgColor, int _sp_Lv, int _bri_Lv, LEDTime _lTime, RGBCalibration _cal)
        {
            strip = _strip;
            mode = _mode;
            iFgColor = _fgColor;
            iBgColor = _bgColor;
            sp_Lv = _sp_Lv;
            bri_Lv = _bri_Lv;
            lTime = _lTime;
            FgCObj = new myColorObj((_fgColor >> 16) & 0xFF, (_fgColor >> 8) & 0xFF, _fgColor & 0xFF, _bri_Lv, _cal);
            BgCObj = new myColorObj((_bgColor >> 16) & 0xFF, (_bgColor >> 8) & 0xFF, _bgColor & 0xFF, _bri_Lv, _cal);
        }
    }

    /// <summary>
    /// Direct control of one digital strip: the caller's frame buffer goes to the strip as a run
    /// of reports (report id, strip id, byte offset, length, up to 57 data bytes) while output is on.
    /// </summary>
    public class DC_DLED
    {
        private readonly LED_Strip dLed;
        private byte hDevice;
        private byte[] frame = new byte[0];
        private bool bOutput;
        private object lockObj = new object();
        private ushort m_vid = 0x048D;
        private ushort m_pid = 0x8297;

        public DC_DLED(LED_Strip _strip)
        {
            dLed = _strip;
        }

        public void Initial(byte _hDevice, int _max_led_count)
        {
            lock (lockObj)
            {
                hDevice = _hDevice;
                frame = new byte[Math.Max(0, _max_led_count) * 3];
            }
        }

        public void OutputLED(bool bOn)
        {
            lock (lockObj)
            {
                bOutput = bOn;
                if (bOn)
                {
                    SendFrame();
                }
            }
        }

        public void update_buffer(byte[] dArray)
        {
            lock (lockObj)
            {
                Array.Clear(frame, 0, frame.Length);
                Array.Copy(dArray, frame, Math.Min(dArray.Length, frame.Length));
                if (bOutput)
                {
                    SendFrame();
                }
            }
        }

        private void SendFrame()
        {
            byte[] HID_Package = new byte[64];
            for (int offset = 0; offset < frame.Length; offset += HID_Package.Length - 7)
            {
                byte length = (byte)Math.Min(HID_Package.Length - 7, frame.Length - offset);
                Array.Clear(HID_Package, 0, HID_Package.Length);
                HID_Package[0] = (byte)USB_HID_ReportId.IT8297_Command;
                HID_Package[1] = (byte)dLed;
                HID_Package[2] = (byte)(offset & 0xff);
                HID_Package[3] = (byte)((offset >> 8) & 0xff);
                HID_Package[4] = length;
                Array.Copy(frame, offset, HID_Package, 5, length);
                InvkGHidApi.WriteDataToDevice(m_vid, m_pid, hDevice, HID_Package, HID_Package.Length);
            }
        }
    }
}
