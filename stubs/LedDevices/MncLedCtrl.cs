// Stand-in for the mono-colour LED library monocled.MncLedCtrl (boards whose LEDs are GPIO driven):
// a simulated controller that keeps the mode, colour and GPIO state it was given.
using System;
using System.Collections.Generic;

namespace monocled
{
    public class MncLedCtrl
    {
        public int iManufacter { get; set; }
        public uint uPid { get; set; }
        public uint uChipId { get; set; }
        public uint GpioPinConfigType { get; set; }
        public int iGpioType { get; set; }

        public int MonoLedMode { get; private set; } = -1;
        public int LedMode1 { get; private set; } = -1;
        public int LedColor1 { get; private set; }
        public int[] Gpio { get; private set; } = new int[3];

        // every controller made, so a test can see what the library drove
        public static List<MncLedCtrl> Instances { get; private set; } = new List<MncLedCtrl>();

        public MncLedCtrl()
        {
            lock (Instances) { Instances.Add(this); }
        }

        public int SetMonoLedMode(int iMode)
        {
            MonoLedMode = iMode;
            return 0;
        }

        /// <summary>
        /// iDivs -1 means all divisions.
        /// </summary>
        public int SetLedMode_1(int iDivs, int iMode, int iColor)
        {
            LedMode1 = iMode;
            LedColor1 = iColor;
            return 0;
        }

        public void GPIO_Ctrl(int iR, int iG, int iB)
        {
            Gpio = new int[] { iR, iG, iB };
        }
    }
}
