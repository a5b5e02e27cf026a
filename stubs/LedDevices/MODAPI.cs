// Stand-in for the MODAPI memory-module SDK (DDR4 ENE Gen2 LED controllers behind the board's
// SMBus): the board's module list (set by a test; default none) and per-module LED state that the
// Ddr4EneGen2 calls write.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MODAPI
{
    public class Module
    {
        public bool HasLeds { get; set; }
        public Leds.PatternMode PatternMode { get; set; }
        public Color Color { get; set; }
        public byte UserPattern { get; set; }
        public byte StandardPattern { get; set; }
        public byte Speed { get; set; }
        public int TimingOn { get; set; }
        public int TimingOff { get; set; }
    }

    public class Motherboard
    {
        public static Motherboard Instance { get; private set; } = new Motherboard();
        public List<Module> Modules { get; set; } = new List<Module>();

        public static void Reset()
        {
            Instance = new Motherboard();
        }
    }

    public static class Leds
    {
        public enum PatternMode
        {
            Standard = 0,
            Manual = 1,
        }

        public static class Ddr4EneGen2
        {
            public static void SetPatternMode(List<Module> modules, PatternMode mode)
            {
                foreach (Module m in modules) m.PatternMode = mode;
            }

            // led 0xFF: every LED of the module
            public static void SetColor(List<Module> modules, byte led, Color c)
            {
                foreach (Module m in modules) m.Color = c;
            }

            public static void SetUserPattern(List<Module> modules, byte led, byte pattern)
            {
                foreach (Module m in modules) m.UserPattern = pattern;
            }

            public static void SetStandardPattern(List<Module> modules, byte pattern, object arg1, object arg2, object arg3)
            {
                foreach (Module m in modules) m.StandardPattern = pattern;
            }

            public static void SetSpeed(List<Module> modules, byte led, byte speed, bool bApply)
            {
                foreach (Module m in modules) m.Speed = speed;
            }

            public static void SetTiming(List<Module> modules, byte led, int on, int off)
            {
                foreach (Module m in modules)
                {
                    m.TimingOn = on;
                    m.TimingOff = off;
                }
            }
        }
    }
}
