/*
 * Builds the 12-color rainbow for wave LED effects. Init_Data creates twelve HSLObject entries 30
 * degrees of hue apart, using the given brightness, speed step and calibration. The getters read
 * their current colors out in stored or reversed order, depending on iDirect. Init_Data must run
 * before any getter, since the getters index the list up to entry 11.
 */
using System;

using System.Collections.Generic;


namespace LedLib2
{
    public class WaveObject
    {
        public int iDirect { get; private set; }

        private byte[] ary = new byte[36];

        //  [1.0.1.17] add "Brightness_Lv, RGBCalibration _rgbCal" paramters for new calibration
        public void Init_Data(int Brightness_Lv, int sp_lv, int Direction, RGBCalibration _rgbCal)
        {
            iDirect = Direction;

            // Speed levels pair up: 0 and 1 give step 1, 2 and 3 give 3, 4 and 5 give 5. Any other
            // level keeps the previous wStep, which is 0 before the first call.
            switch (sp_lv)
            {
                case 0:
                case 1:
                    wStep = 1;           // fast 
                    break;
                case 2:
                case 3:
                    wStep = 3;           // normal
                    break;
                case 4:
                case 5:
                    wStep = 5;           // slow
                    break;
            }

            if (this.lstWavColor.Count > 0)
                this.lstWavColor.Clear();

            int index, angle;
            HSLObject hslobj;

            // Hues run 0, 30, 60 up to 330, so the twelfth entry stops one step short of a full
            // circle.
            for (index = 0, angle = 0; index < 12; index++)
            {
                hslobj = new HSLObject();

                hslobj.Init_Obj(angle, (uint)Brightness_Lv, wStep, _rgbCal);
                lstWavColor.Add(hslobj);

                angle += 30;
            }

        }

        public int wStep { get; private set; }

        /// <summary>
        /// Returns the ary field itself, so the array handed out is overwritten by the next call to
        /// either wave getter.
        /// </summary>
        public byte[] GetWaveData()
        {
            for (int i = 0; i < 12; i++)
            {
                Array.Copy(lstWavColor[i].GetColorArray(), 0, ary, i * 3, 3);
            }
            // Reversing the whole byte array also mirrors each color's three bytes: bytes a0 a1 a2
            // of the first color end up last as a2 a1 a0. GetWaveData1 reverses only the color
            // order and keeps each triple intact.
            if (this.iDirect != 0)
            {
                //倒過來
                Array.Reverse(ary);
            }

            return ary;
        }

        public byte[] GetWaveData1()
        {
            int index;

            if (this.iDirect == 0)
            {
                for (index = 0; index < 12; index++)
                {
                    Array.Copy(lstWavColor[index].GetColorArray(), 0, ary, index * 3, 3);
                }
            }
            else
            {
                index = 11;
                for (int count = 0; count < 12; count++)
                {
                    Array.Copy(lstWavColor[index].GetColorArray(), 0, ary, count * 3, 3);
                    index--;
                }

            }

            return ary;
        }

        public void GetColorArray(int color_count, ref System.Drawing.Color[] cArray)
        {
            int count;
            for (count = 0; count < color_count; count++)
            {
                cArray[count] = lstWavColor[count].GetColor(false);
            }

            // Only a direction of exactly 1 reverses here, and the whole cArray is reversed, not
            // just its first color_count entries.
            if (iDirect == 1)
                Array.Reverse(cArray);
        }

        private List<HSLObject> lstWavColor = new List<HSLObject>(12);

    }
}
