/*
 * Value types holding LED settings, an HSL color triple, per-channel RGB calibration bytes and
 * four time values, each filled field by field from its constructor.
 */
namespace LedLib2
{
    public struct LED_SETTING
    {
        public LedMode lMode;
        /// <summary>
        /// Color is held as a single int rather than a Color value.
        /// </summary>
        public int lColor;
        public int Speed_Lv;
        public int Brightness;
        public bool bSyncMB;

        public LED_SETTING(LedMode m, int _color, int sp_lv, int _bri, bool _bSyncMb)
        {
            lMode = m;
            lColor = _color;
            Speed_Lv = sp_lv;
            Brightness = _bri;
            bSyncMB = _bSyncMb;
        }
    }

    public struct HSL_Data
    {
        public double Hue;
        public double Sat;
        public double Light;

        public HSL_Data(double _hue, double _sat, double _light)
        {
            Hue = _hue;
            Sat = _sat;
            Light = _light;
        }
    }

    public struct RGBCalibration
    {
        public byte R;
        public byte G;
        public byte B;

        /// <summary>
        /// Each int is cast to byte unchecked by default, keeping only the low 8 bits: 300 becomes
        /// 44 and -1 becomes 255.
        /// </summary>
        public RGBCalibration(int cal_r, int cal_g, int cal_b)
        {
            R = (byte)cal_r;
            G = (byte)cal_g;
            B = (byte)cal_b;
        }
    }

    public struct LEDTime
    {
        public ushort wTime0;
        public ushort wTime1;
        public ushort wTime2;
        public ushort wTime3;

        public LEDTime(ushort t0, ushort t1, ushort t2, ushort t3)
        {
            wTime0 = t0;
            wTime1 = t1;
            wTime2 = t2;
            wTime3 = t3;
        }
    }
}
