// Stand-in for the LED USB dongle library LedUsbDongle.LedUsbDongle: simulated dongles (count set by
// a test) keeping the effect and the calibration step values they were given. A new instance finds
// the Attached dongles; Instances lists the instances made since the last Reset.
using System;
using System.Collections.Generic;

namespace LedUsbDongle
{
    public enum LedUsbDongleMode_8297
    {
        Static = 1,
    }

    public class LedUsbDongle
    {
        public static int Attached { get; set; }
        public static List<LedUsbDongle> Instances { get; private set; } = new List<LedUsbDongle>();

        public static void Reset()
        {
            Attached = 0;
            Instances = new List<LedUsbDongle>();
        }

        public LedUsbDongle()
        {
            iDevicesCount = Attached;
            Instances.Add(this);
        }

        public int iDevicesCount { get; set; }
        public Dictionary<int, int[]> Effects { get; private set; } = new Dictionary<int, int[]>();
        public Dictionary<int, int[]> CalibSteps { get; private set; } = new Dictionary<int, int[]>();
        public HashSet<int> CalibFinished { get; private set; } = new HashSet<int>();

        /// <summary>
        /// idx -1 sets every dongle.
        /// </summary>
        public uint SetLedEffect(LedUsbDongleMode_8297 mode, int iColor, int speed, int bri, int idx, bool bApply)
        {
            if (iDevicesCount < 1 || idx >= iDevicesCount) return 4317;
            for (int i = 0; i < iDevicesCount; i++)
            {
                if (idx == -1 || idx == i) Effects[i] = new int[] { (int)mode, iColor, speed, bri, bApply ? 1 : 0 };
            }
            return 0;
        }

        public void RGB_Calibration_Step_1(int idx) { Step(idx, 0, -1); }
        public void RGB_Calibration_Step_2(int idx) { Step(idx, 1, -1); }
        public void RGB_Calibration_Step_3(int idx) { Step(idx, 2, -1); }
        public void GetStep1Value(int idx, int iVal) { Step(idx, 0, iVal); }
        public void GetStep2Value(int idx, int iVal) { Step(idx, 1, iVal); }
        public void GetStep3Value(int idx, int iVal) { Step(idx, 2, iVal); }

        public void Calibration_Finish(int idx)
        {
            if (idx >= 0 && idx < iDevicesCount) CalibFinished.Add(idx);
        }

        private void Step(int idx, int step, int val)
        {
            if (idx < 0 || idx >= iDevicesCount) return;
            int[] s;
            if (!CalibSteps.TryGetValue(idx, out s)) CalibSteps[idx] = s = new int[] { -1, -1, -1 };
            s[step] = val;
        }
    }
}
