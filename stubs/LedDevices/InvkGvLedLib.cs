// Stand-in for the peripherals LED SDK wrapper LedLib2.TalmeLin.InvkGvLedLib (cases, coolers,
// headset, mice, keyboards by USB VID/PID). Simulated devices: a test attaches a VID/PID; Init
// hands out its index; the configs set per index are kept and read back. Default: no device.
using System;
using System.Collections.Generic;

namespace LedLib2.TalmeLin
{
    public static class InvkGvLedLib
    {
        private static readonly object lockObj = new object();
        private static List<int> attached = new List<int>();
        public static Dictionary<int, object> Configs { get; private set; } = new Dictionary<int, object>();
        public static Dictionary<int, int> Saves { get; private set; } = new Dictionary<int, int>();

        public static void Attach(int vid, int pid)
        {
            lock (lockObj) { attached.Add(vid << 16 | pid); }
        }

        public static void Detach(int vid, int pid)
        {
            lock (lockObj) { attached.Remove(vid << 16 | pid); }
        }

        public static void Reset()
        {
            lock (lockObj)
            {
                attached = new List<int>();
                Configs = new Dictionary<int, object>();
                Saves = new Dictionary<int, int>();
            }
        }

        public static bool GvLedInit(int vid, int pid, ref int idx)
        {
            lock (lockObj)
            {
                idx = attached.IndexOf(vid << 16 | pid);
                return idx >= 0;
            }
        }

        public static bool GvLedXSet(int idx, GVLED_XCFG cfg) { return Set(idx, cfg); }
        public static bool GvLedMSet(int idx, GVLED_MCFG cfg) { return Set(idx, cfg); }
        public static bool GvLedKSet(int idx, GVLED_KCFG cfg) { return Set(idx, cfg); }
        public static bool GvLedAM300Set(int idx, GVLED_MCFG cfg) { return Set(idx, cfg); }

        public static bool GvLedXGet(int idx, ref GVLED_XCFG cfg) { return Get(idx, ref cfg); }
        public static bool GvLedMGet(int idx, ref GVLED_MCFG cfg) { return Get(idx, ref cfg); }

        public static bool GvLedXSave(int idx)
        {
            lock (lockObj)
            {
                if (idx < 0 || idx >= attached.Count) return false;
                int n;
                Saves[idx] = Saves.TryGetValue(idx, out n) ? n + 1 : 1;
                return true;
            }
        }

        private static bool Set(int idx, object cfg)
        {
            lock (lockObj)
            {
                if (idx < 0 || idx >= attached.Count) return false;
                Configs[idx] = cfg;
                return true;
            }
        }

        private static bool Get<T>(int idx, ref T cfg)
        {
            lock (lockObj)
            {
                object o;
                if (!Configs.TryGetValue(idx, out o) || !(o is T)) return false;
                cfg = (T)o;
                return true;
            }
        }
    }
}
