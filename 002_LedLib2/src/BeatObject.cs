/*
 * Switches an LED output in time with the sound on the default playback device. Every 10 ms,
 * BeatTimer samples the device's master peak level and turns the LED on via
 * InvkSMBCtrl.BeatGpioCtrl when the level rises and off when it falls. StartBeatWork, BeatCtrl and
 * the tick handler all change the same state (bBeatWorking, bLedOn, the counters) under beatLock.
 * ColorGradientObject separately builds two static 140-entry colour tables by stepping hue between
 * seven base colours at a chosen brightness. Initial_Data must fill a table before GetColor reads
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MODAPI;
using LedLib2.LED_V4;

namespace LedLib2
{
    public class BeatObject
    {
        /// <summary>
        /// Only sets up the two timers; it starts neither of them. BeatTimer begins ticking only
        /// when StartBeatWork(true) is called.
        /// </summary>
        public BeatObject()
        {
            bBeatWorking = false;
            ChkAudioDevTimer.Elapsed += new System.Timers.ElapsedEventHandler(ChkAudioDevTimer_Tick);
            ChkAudioDevTimer.Interval = 3000;
            BeatTimer.Elapsed += new System.Timers.ElapsedEventHandler(BeatTimer_Tick);
            BeatTimer.Interval = 10;
        }

        private System.Timers.Timer ChkAudioDevTimer = new System.Timers.Timer();
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on thread-pool threads, so ticks can run alongside
        /// calls from other threads; that is why every state change goes through beatLock.
        /// </summary>
        private System.Timers.Timer BeatTimer = new System.Timers.Timer();
         
        //if true, Workthread will really voice LED.
        public bool bBeatWorking { get; private set; }
        /// <summary>
        /// Counts consecutive zero-level samples; BeatWork uses it to delay switching the LED off
        /// during silence.
        /// </summary>
        private int iCount = 0;
        /// <summary>
        /// Previous nonzero peak, scaled by 1000; zero samples never overwrite it.
        /// </summary>
        private int ibefore = 0;
        /// <summary>
        /// Mirrors the last value written to the beat GPIO, so each transition is written once
        /// rather than on every tick.
        /// </summary>
        private bool bLedOn = false;
        private readonly object beatLock = new object();

        /// <summary>
        /// Manual override. It stops automatic beat mode if it is running, then writes iCtrl
        /// straight to the GPIO. bLedOn becomes true only for 1; any other value is passed through
        /// but recorded as off. Because it takes beatLock, it waits for any tick that is in
        /// progress to finish first.
        /// </summary>
        public void BeatCtrl(int iCtrl)
        {
            lock (beatLock)
            {
                if (BeatTimer.Enabled)
                {
                    BeatTimer.Stop();
                    bBeatWorking = false;
                    bLedOn = false;
                    LogFile.wrLog("[msg_748]: BeatCtrl(), Stop BeatTimer.", false);
                }
                bLedOn = iCtrl == 1 ? true : false;
                InvkSMBCtrl.BeatGpioCtrl(iCtrl);
            }
        }

        /// <summary>
        /// Passing true resets both counters and starts the timer only if it is stopped, so a
        /// repeat call just resets the counters. Passing false stops the timer and forces the LED
        /// off, but only if the timer was running.
        /// </summary>
        public void StartBeatWork(bool bStart)
        {
            lock (beatLock)
            {
                if (bStart)
                {
                    iCount = 0;
                    ibefore = 0;
                    if (!BeatTimer.Enabled)
                    {
                        bBeatWorking = true;
                        BeatTimer.Start();
                    }
                }
                else
                {
                    if (BeatTimer.Enabled)
                    {
                        bBeatWorking = false;
                        BeatTimer.Stop();
                        LedLib2.LED_V4.InvkSMBCtrl.BeatGpioCtrl(0);
                        bLedOn = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs with beatLock held. The peak level is scaled to 0..1000 and truncated; for example,
        /// MasterPeakValue 0.4567 becomes 456.
        /// </summary>
        private void BeatWork()
        {
            int iPeakResult = 0;
            float fPeakResult = 0f;
            int iDif = 0;

            if (!bBeatWorking) return;

            try
            {
                // A new enumerator and device lookup happen on every tick. Any failure is logged
                // and leaves iPeakResult at 0, which then counts as a silent sample.
                NAudio.CoreAudioApi.MMDeviceEnumerator ADEnumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();
                NAudio.CoreAudioApi.MMDevice m_ADevice = ADEnumerator.GetDefaultAudioEndpoint(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.Role.Multimedia);
                if (m_ADevice != null)
                {
                    fPeakResult = m_ADevice.AudioMeterInformation.MasterPeakValue;
                    iPeakResult = (int)(fPeakResult * 1000d);
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex594]: " + ex.Message, false);
            }

            // Trace: with ibefore 300, a peak of 450 gives iDif −150 and turns the LED on. A
            // following peak of 200 gives iDif 250 and turns it off. An equal peak changes nothing
            // but still resets iCount.
            if (iPeakResult != 0)
            {
                iDif = ibefore - iPeakResult;
                if (iDif < 0)
                {
                    iCount = 0;
                    if (Math.Abs(iDif) > 0 && !bLedOn)
                    {
                        bLedOn = true;
                        LedLib2.LED_V4.InvkSMBCtrl.BeatGpioCtrl(1);
                    }
                }
                else if (iDif > 0)
                {
                    iCount = 0;
                    if (Math.Abs(iDif) > 0 && bLedOn)
                    {
                        bLedOn = false;
                        LedLib2.LED_V4.InvkSMBCtrl.BeatGpioCtrl(0);
                    }
                }
                ibefore = iPeakResult;
            }
            else
            {
                // Zero samples raise iCount to 3 over three ticks. The fourth zero tick then turns
                // a lit LED off, roughly 40 ms of silence at the 10 ms interval. While the LED is
                // off, iCount just keeps climbing.
                if (iCount == 3 && bLedOn)
                {
                    bLedOn = false;
                    LedLib2.LED_V4.InvkSMBCtrl.BeatGpioCtrl(0);
                }
                else iCount++;
            }
        }

        private void ChkAudioDevTimer_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// TryEnter instead of lock: if beatLock is held by StartBeatWork, BeatCtrl or an
        /// overlapping tick, this tick is dropped rather than queued behind it.
        /// </summary>
        private void BeatTimer_Tick(object sender, EventArgs e)
        {
            if (!Monitor.TryEnter(beatLock)) return;
            try
            {
                BeatWork();
            }
            finally
            {
                Monitor.Exit(beatLock);
            }
        }
    }
    public static class ColorGradientObject
    {
        #region 設定色板
        /// <summary>
        /// Equals the 7 × 20 entries that Initial_Data writes; GetColor uses it as its bounds
        /// check.
        /// </summary>
        public static int grad_data_count = 140;
        #region 7色漸層色
        private static double[] Brightness = { 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1.0 };

        private static List<System.Drawing.Color> lstColorArray1 = new List<System.Drawing.Color>(grad_data_count);
        private static List<System.Drawing.Color> lstColorArray2 = new List<System.Drawing.Color>(grad_data_count);

        #region 漸層色表顏色 原始設定
        private const int COLOR_RED = 0xFF0000;
        private const int COLOR_ORANGE = 0xFF7F00;
        private const int COLOR_YELLOW = 0xFFFF00;
        private const int COLOR_GREEN = 0x00FF00;
        private const int COLOR_BLUE = 0x0000FF;
        private const int COLOR_INDIGO = 0x4B0082;
        private const int COLOR_PURPLE = 0x8F00FF;
        #endregion
        /// <summary>
        /// ary_idx 0 or 1 selects which table is cleared and rebuilt; any other value returns with
        /// no change. bri_Lv −1 keeps each base colour's own lightness, 0..9 scales it by
        /// Brightness (0.1..1.0), and out-of-range values are treated as 9.
        /// </summary>
        public static void Initial_Data(int ary_idx, int bri_Lv)
        {
            double hue = 0, sat = 0, light = 0, fixLight = 0;
            List<HSL_Data> listColor = new List<HSL_Data>(7);
            if (bri_Lv < -1 || bri_Lv > 9) bri_Lv = 9;

            switch (ary_idx)
            {
                case 0:
                    if (lstColorArray1.Count > 0)
                        lstColorArray1.Clear();
                    break;
                case 1:
                    if (lstColorArray2.Count > 0)
                        lstColorArray2.Clear();
                    break;

                default: return;
            }

            ColorUtil.RGB2HSL(System.Drawing.Color.FromArgb(COLOR_RED), out hue, out sat, out light);
            if (bri_Lv == -1)
                fixLight = light;
            else
                fixLight = light * Brightness[bri_Lv];
            listColor.Add(new HSL_Data(hue, sat, fixLight));
            ColorUtil.RGB2HSL(System.Drawing.Color.FromArgb(COLOR_ORANGE), out hue, out sat, out light);
            if (bri_Lv == -1)
                fixLight = light;
            else
                fixLight = light * Brightness[bri_Lv];
            listColor.Add(new HSL_Data(hue, sat, fixLight));
            ColorUtil.RGB2HSL(System.Drawing.Color.FromArgb(COLOR_YELLOW), out hue, out sat, out light);
            if (bri_Lv == -1)
                fixLight = light;
            else
                fixLight = light * Brightness[bri_Lv];
            listColor.Add(new HSL_Data(hue, sat, fixLight));
            ColorUtil.RGB2HSL(System.Drawing.Color.FromArgb(COLOR_GREEN), out hue, out sat, out light);
            if (bri_Lv == -1)
                fixLight = light;
            else
                fixLight = light * Brightness[bri_Lv];
            listColor.Add(new HSL_Data(hue, sat, fixLight));
            ColorUtil.RGB2HSL(System.Drawing.Color.FromArgb(COLOR_BLUE), out hue, out sat, out light);
            if (bri_Lv == -1)
                fixLight = light;
            else
                fixLight = light * Brightness[bri_Lv];
            listColor.Add(new HSL_Data(hue, sat, fixLight));
            ColorUtil.RGB2HSL(System.Drawing.Color.FromArgb(COLOR_INDIGO), out hue, out sat, out light);
            if (bri_Lv == -1)
                fixLight = light;
            else
                fixLight = light * Brightness[bri_Lv];
            listColor.Add(new HSL_Data(hue, sat, fixLight));
            ColorUtil.RGB2HSL(System.Drawing.Color.FromArgb(COLOR_PURPLE), out hue, out sat, out light);
            if (bri_Lv == -1)
                fixLight = light;
            else
                fixLight = light * Brightness[bri_Lv];
            listColor.Add(new HSL_Data(hue, sat, fixLight));

            // Each base colour adds its own entry plus 19 hues, each a further twentieth of the
            // way to the next colour's hue, using the start colour's saturation and lightness. The
            // last segment runs from purple up to hue 360 instead of back to red's hue.
            for (int i = 0; i < 7; i++)
            {
                double dst_data = 0, dst_idx = 0, grad_hue = 0, grad_s = 0, grad_data = 0;
                HSL_Data data_start, data_end;
                data_start = listColor[i];
                if (i < 6)
                    data_end = listColor[i + 1];
                else data_end = listColor[0];
                dst_data = data_start.Hue;
                if (i == 6)
                    dst_idx = 360;
                else
                    dst_idx = data_end.Hue;
                // Example: red has hue 0 and orange about 29.9, so each step is about 1.49
                // degrees.
                grad_s = (double)(dst_idx - (dst_data)) / 20;
                System.Drawing.Color clr = ColorUtil.HSL2RGB(data_start.Hue, data_start.Sat, data_start.Light);
                if (ary_idx == 0)
                    lstColorArray1.Add(clr);
                else
                    lstColorArray2.Add(clr);
                
                for (int x = 0; x < 19; x++)
                {
                    grad_hue += grad_s;
                    grad_data = dst_data + grad_hue;
                    clr = ColorUtil.HSL2RGB(grad_data, data_start.Sat, data_start.Light);
                    if (ary_idx == 0)
                        lstColorArray1.Add(clr);
                    else
                        lstColorArray2.Add(clr);
                }
            }
        }

        /// <summary>
        /// An index outside 0..139 returns Black. Any ary_idx other than 0 reads the second table.
        /// </summary>
        public static System.Drawing.Color GetColor(int ary_idx, int index)
        {
            if (index < 0 || index > grad_data_count - 1)
                return System.Drawing.Color.Black;
            else
            {
                if (ary_idx == 0)
                    return lstColorArray1[index];
                else
                    return lstColorArray2[index];
            }
        }
        #endregion
        #endregion
    }
}
