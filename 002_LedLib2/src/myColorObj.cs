using System;
using System.Drawing;

namespace LedLib2
{
    /// <summary>
    /// A colour scaled by a brightness level (0..9 gives 10%..100%) and laid out for a strip whose
    /// calibration tells the byte position (0..2) of each channel. A calibration that is no
    /// permutation of 0, 1, 2 (e.g. the default) keeps the order R, G, B.
    /// </summary>
    public class myColorObj
    {
        private RGBCalibration cal;
        private int bri_lv = 9;

        public byte R { get; private set; }
        public byte G { get; private set; }
        public byte B { get; private set; }

        public myColorObj(RGBCalibration _cal)
        {
            cal = _cal;
        }

        public myColorObj(Color c, RGBCalibration _cal)
        {
            cal = _cal;
            Set(c);
        }

        public myColorObj(int r, int g, int b, int bri_Lv, RGBCalibration _cal)
        {
            cal = _cal;
            bri_lv = Math.Max(0, Math.Min(9, bri_Lv));
            Set(Color.FromArgb(r & 0xFF, g & 0xFF, b & 0xFF));
        }

        public void Set(Color c)
        {
            R = (byte)(c.R * (bri_lv + 1) / 10);
            G = (byte)(c.G * (bri_lv + 1) / 10);
            B = (byte)(c.B * (bri_lv + 1) / 10);
        }

        public byte[] GetArray()
        {
            return ToArray(R, G, B, cal.R, cal.G, cal.B);
        }

        internal static byte[] ToArray(byte r, byte g, byte b, byte posR, byte posG, byte posB)
        {
            byte[] _data = new byte[3];
            if (posR < 3 && posG < 3 && posB < 3 && posR != posG && posG != posB && posR != posB)
            {
                _data[posR] = r;
                _data[posG] = g;
                _data[posB] = b;
            }
            else
            {
                _data[0] = r;
                _data[1] = g;
                _data[2] = b;
            }
            return _data;
        }
    }

    /// <summary>
    /// The older colour object of the monitor LEDs: the calibration is one for all objects
    /// (static R_Cal, G_Cal, B_Cal), the brightness a level 0..9.
    /// </summary>
    public class myColorObj_Old
    {
        public static byte R_Cal = 0;
        public static byte G_Cal = 1;
        public static byte B_Cal = 2;

        public byte R { get; private set; }
        public byte G { get; private set; }
        public byte B { get; private set; }

        public myColorObj_Old(int r, int g, int b, int bri_Lv)
        {
            int lv = Math.Max(0, Math.Min(9, bri_Lv));
            R = (byte)((r & 0xFF) * (lv + 1) / 10);
            G = (byte)((g & 0xFF) * (lv + 1) / 10);
            B = (byte)((b & 0xFF) * (lv + 1) / 10);
        }

        public byte[] GetArray()
        {
            return myColorObj.ToArray(R, G, B, R_Cal, G_Cal, B_Cal);
        }
    }

    /// <summary>
    /// A pattern of one area: its PatternType and the scene steps behind its buttons.
    /// </summary>
    public class Pattern_class
    {
        public int Type { get; set; }
        public System.Collections.Generic.List<LED_V4.Color_Sceenes_class> But_Args { get; set; } = new System.Collections.Generic.List<LED_V4.Color_Sceenes_class>();
    }

    /// <summary>
    /// One area of the board (Area_index / 2 is the MCU, Area_index % 2 the division) and its pattern.
    /// </summary>
    public class Area_class
    {
        public int Area_index { get; set; }
        public Pattern_class Pattern_info { get; set; } = new Pattern_class();
    }
}
