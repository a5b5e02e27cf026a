// Stand-in for the mouse LED SDK wrapper LedLib2.ZalleRaLedDevice.InvkMX780Lib: simulated mice by
// device path; each call stores its values under the setting's name for that path. Default: none.
using System;
using System.Collections.Generic;

namespace LedLib2.ZalleRaLedDevice
{
    public static class InvkMX780Lib
    {
        private static readonly object lockObj = new object();
        public static Dictionary<string, Dictionary<string, int[]>> Mice { get; private set; } = new Dictionary<string, Dictionary<string, int[]>>();

        public static void Attach(string devPath)
        {
            lock (lockObj) { Mice[devPath] = new Dictionary<string, int[]>(); }
        }

        public static void Reset()
        {
            lock (lockObj) { Mice = new Dictionary<string, Dictionary<string, int[]>>(); }
        }

        public static bool ResetToMouseSetting(string path)
        {
            lock (lockObj)
            {
                if (!Mice.ContainsKey(path)) return false;
                Mice[path].Clear();
                return true;
            }
        }

        public static bool SetLEDLightingMode(string path, int mode) { return Set(path, "LightingMode", mode); }
        public static bool SetBackgroundLightingBrightness(string path, int bri) { return Set(path, "Brightness", bri); }
        public static bool SetLEDBreathingSpeed(string path, int a, int b, int speed) { return Set(path, "BreathingSpeed", a, b, speed); }
        public static bool SetDPILEDGroupBackgroundColor(string path, int grp, int r, int g, int b) { return Set(path, "DPIBackground", grp, r, g, b); }
        public static bool SetLOGOLEDBackgroundColor(string path, int grp, int r, int g, int b) { return Set(path, "LOGOBackground", grp, r, g, b); }
        public static bool SetTAILLEDBackgroundColor(string path, int grp, int r, int g, int b) { return Set(path, "TAILBackground", grp, r, g, b); }
        public static bool SetWHEELLEDBackgroundColor(string path, int grp, int r, int g, int b) { return Set(path, "WHEELBackground", grp, r, g, b); }
        public static bool SetDPILEDGroupBreathingColor(string path, int grp, int bri, int r, int g, int b) { return Set(path, "DPIBreathing", grp, bri, r, g, b); }
        public static bool SetLOGOLEDGroupBreathingColor(string path, int grp, int bri, int r, int g, int b) { return Set(path, "LOGOBreathing", grp, bri, r, g, b); }
        public static bool SetTAILLEDGroupBreathingColor(string path, int grp, int bri, int r, int g, int b) { return Set(path, "TAILBreathing", grp, bri, r, g, b); }
        public static bool SetWHEELLEDGroupBreathingColor(string path, int grp, int bri, int r, int g, int b) { return Set(path, "WHEELBreathing", grp, bri, r, g, b); }
        public static bool SetDPILEDGroupBreathingNumber(string path, int n) { return Set(path, "DPIBreathingNumber", n); }
        public static bool SetLOGOLEDGroupBreathingNumber(string path, int n) { return Set(path, "LOGOBreathingNumber", n); }
        public static bool SetTAILLEDGroupBreathingNumber(string path, int n) { return Set(path, "TAILBreathingNumber", n); }
        public static bool SetWHEELLEDGroupBreathingNumber(string path, int n) { return Set(path, "WHEELBreathingNumber", n); }

        private static bool Set(string path, string name, params int[] vals)
        {
            lock (lockObj)
            {
                Dictionary<string, int[]> m;
                if (path == null || !Mice.TryGetValue(path, out m)) return false;
                m[name] = vals;
                return true;
            }
        }
    }
}
