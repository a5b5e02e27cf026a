// Stand-in for the ENE DDR LED native library (AACDDR) behind
// Norrano.ULightingEffects.Devices.ENE.MemoryModule.EneNativeMethods: a simulated ENE controller.
// SupportedTypes (default none) lists the DDR types it can drive; the last mode is kept.
using System;
using System.Collections.Generic;

namespace Norrano.ULightingEffects.Devices.ENE.MemoryModule
{
    public static class EneNativeMethods
    {
        public static HashSet<int> SupportedTypes { get; private set; } = new HashSet<int>();
        public static int DdrType { get; private set; } = -1;
        public static int[] LastMode { get; private set; }

        public static void Reset()
        {
            SupportedTypes = new HashSet<int>();
            DdrType = -1;
            LastMode = null;
        }

        // -1 when the module type cannot be driven
        public static int AACDDR_Fun(int ddrType)
        {
            if (!SupportedTypes.Contains(ddrType)) return -1;
            DdrType = ddrType;
            return 0;
        }

        public static int AACDDR_SetMode(int mode, int r, int g, int b, int speed, int bri)
        {
            if (DdrType == -1) return -1;
            LastMode = new int[] { mode, r, g, b, speed, bri };
            return 0;
        }
    }
}
