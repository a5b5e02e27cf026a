/*
 * Produces colour sequences by walking the hue around the colour wheel and converting HSL to RGB.
 * HSLObject holds the current hue, a step and a lightness taken from one of ten brightness levels.
 * Each GetColor or GetColorArray call returns the colour at the current hue, then advances the hue
 * by the step. ColorUtil supplies both conversions, with hue in degrees and saturation and
 * lightness in 0..1.
 */
using System;

namespace LedLib2
{
    public class HSLObject
    {
        double Hue;
        int iStep;
        uint bri_lv;
        double Lightness;
        myColorObj cobj = null;
        
        /// <summary>
        /// Bri_Lv is capped at 9. Lightness is half the Brightness factor, so level 9 gives 0.5
        /// (fully saturated colour) and level 0 gives 0.05. step2 is one hundredth of the hue step.
        /// Only this overload sets cobj, so GetColorArray returns three zero bytes until it has
        /// run.
        /// </summary>
        public void Init_Obj(double start_hue, uint Bri_Lv, int Step, RGBCalibration _rgbCal)
        {
            cobj = new myColorObj(_rgbCal);
            Hue = start_hue;
            if (Bri_Lv > 9) Bri_Lv = 9;
            bri_lv = Bri_Lv;
            Lightness = 0.5 * Brightness[Bri_Lv];
            iStep = Step;
            step2 = 0.01 * (double)Step;
        }
        public void Init_Obj(double start_hue, uint Bri_Lv, int Step)
        {
            Hue = start_hue;
            if (Bri_Lv > 9) Bri_Lv = 9;
            bri_lv = Bri_Lv;
            Lightness = 0.5 * Brightness[Bri_Lv];
            iStep = Step;
            step2 = 0.01 * (double)Step;
        }
        public System.Drawing.Color GetColor()
        {
            // Saturation is fixed at 1 in every colour this class produces.
            System.Drawing.Color clr = ColorUtil.HSL2RGB(Hue, 1, Lightness);

            Hue += (double)iStep;
            // Wraps by one turn, also when a step skips 360 (e.g. start 0, step 7).
            if (Hue >= 360) Hue -= 360;

            return clr;
        }
        private double light2 = 0.5;
        private double step2 = 1;

        /// <summary>
        /// A call with no argument binds to the parameterless GetColor overload, so this one runs
        /// only when a bool is passed explicitly.
        /// </summary>
        public System.Drawing.Color GetColor(bool bPatchBlue = false)
        {
            double dbLight = 0;
            
            // Inside 220..240 lightness climbs by step2 each call, then falls by the same amount
            // inside 241..260. The rise takes one step more than the fall, so light2 goes back to
            // its start outside the band, and each turn of the hue starts from the same lightness.
            if (bPatchBlue && (Hue > 219 && Hue < 241))
                dbLight = light2 += step2;
            else if (bPatchBlue && (Hue > 240 && Hue < 261))
                dbLight = light2 -= step2;
            else
            {
                // Example: with Step 1 and whole-degree hues, the band returns lightness 0.51 at
                // hue 220, rising to 0.71 at hue 240.
                dbLight = Lightness;
                light2 = 0.5;
            }

            System.Drawing.Color clr = ColorUtil.HSL2RGB(Hue, 1, dbLight);

            Hue += (double)iStep;
            if (Hue == 360) Hue = 0;

            return clr;
        }

        /// <summary>
        /// Hands the current colour to cobj and returns cobj's array. Without cobj, the hue does
        /// not advance.
        /// </summary>
        public byte[] GetColorArray()
        {
            byte[] _data;
            if (cobj != null)
            {
                System.Drawing.Color clr = ColorUtil.HSL2RGB(Hue, 1, Lightness);
                cobj.Set(clr);
                _data = cobj.GetArray();

                Hue += (double)iStep;
                if (Hue == 360) Hue = 0;
            }
            else
            {
                _data = new byte[3];
            }

            return _data;
        }
        static double[] Brightness = { 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1.0};
    }
    public static class ColorUtil
    {
        /// <summary>
        /// Lightness is the midpoint of the largest and smallest channels, and greys get hue and
        /// saturation 0. Example indigo 0x4B0082: r 0.294, g 0, b 0.510 give l 0.255 and s 1. Blue
        /// is the largest, so h = (4 + 1 − 0.424) × 60 ≈ 274.6.
        /// </summary>
        public static void RGB2HSL(System.Drawing.Color _rgb, out double _h, out double _s, out double _l)
        {
            double var_r = ((double)_rgb.R / 255);
            double var_g = ((double)_rgb.G / 255);
            double var_b = ((double)_rgb.B / 255);
            double var_Min;
            double var_Max;
            double del_Max;

            var_Min = var_r;
            if (var_Min > var_g) var_Min = var_g;
            if (var_Min > var_b) var_Min = var_b;

            var_Max = var_r;
            if (var_Max < var_g) var_Max = var_g;
            if (var_Max < var_b) var_Max = var_b;

            del_Max = var_Max - var_Min;

            // Luminosity 
            _l = (var_Max + var_Min) / 2;

            if (Math.Abs(del_Max) < 0.00001)
            {
                _s = 0;
                _h = 0;
            }
            else
            {
                // Saturation
                if (_l < 0.5)
                    _s = del_Max / (var_Max + var_Min);
                else
                    _s = del_Max / (2 - var_Max - var_Min);

                double del_R = (var_Max - var_r) / del_Max;
                double del_G = (var_Max - var_g) / del_Max;
                double del_B = (var_Max - var_b) / del_Max;

                // Hue 
                if (var_r == var_Max) 
                    _h = del_B - del_G;
                else if (var_g == var_Max) 
                    _h = 2.0 + del_R - del_B;
                else 
                    _h = 4.0 + del_G - del_R;


                _h = _h * 60;

                if (_h < 0)
                    _h += 360;
            }
        }

        /// <summary>
        /// q1 is the upper channel level and q2 = 2L − q1 the lower one; each channel samples
        /// QqhToRgb at hue +120, 0 and −120. Example: hue 0, S 1, L 0.5 gives q1 1 and q2 0, so the
        /// result is (255, 0, 0).
        /// </summary>
        public static System.Drawing.Color HSL2RGB(double _Hue, double _Sat, double _Light)
        {
            double q1;
            if (_Light <= 0.5)
            {
                q1 = _Light * (1.0 + _Sat);
            }
            else
            {
                q1 = _Light + _Sat - _Light * _Sat;
            }

            double q2 = 2.0 * _Light - q1;

            // 分别计算红绿蓝
            double r, g, b;

            if (_Sat == 0)
            {
                r = _Light;
                g = _Light;
                b = _Light;
            }
            else
            {
                r = QqhToRgb(q2, q1, _Hue + 120.0);
                g = QqhToRgb(q2, q1, _Hue);
                b = QqhToRgb(q2, q1, _Hue - 120.0);
            }

            // Scaling truncates toward zero, so 0.5 becomes 127, not 128.
            int iR = (int)(r * 255.0);
            int iG = (int)(g * 255.0);
            int iB = (int)(b * 255.0);

            return System.Drawing.Color.FromArgb(iR, iG, iB);

        }

        /// <summary>
        /// The first argument is the low level and the second the high level, the reverse of the
        /// names used in HSL2RGB. Hue is wrapped once, then the output ramps up over 0..60, stays
        /// high to 180, ramps down to 240, and stays low after that.
        /// </summary>
        private static double QqhToRgb(double q1, double q2, double hue)
        {
            if (hue > 360)
                hue = hue - 360;
            else if (hue < 0)
                hue = hue + 360;

            if (hue < 60)
                return q1 + (q2 - q1) * hue / 60.0;
            else if (hue < 180)
                return q2;
            else if (hue < 240)
                return q1 + (q2 - q1) * (240 - hue) / 60.0;
            else
                return q1;
        }
        
    }
}
