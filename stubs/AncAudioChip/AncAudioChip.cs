// Stands in for the headset audio chip's vendor DLL (ANC on/off, noise-cancel level, microphone
// position, mouse DPI), whose name the QUALAFEN code never gives: its dllexp_* calls come here.
// The chip keeps one value per register id (QUALAFEN reads and writes 10 ENC mode, 11 NC level,
// 12 DSP mode), so a set followed by a get returns what was set.
// The default is an empty machine: no chip is attached, reads give 0 and writes are refused.
using System.Collections.Generic;

namespace AncAudio
{
    public static class AncAudioChip
    {
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_INVALID_OPERATION = 4317;

        private static readonly object sync = new object();
        private static readonly Dictionary<uint, uint> registers = new Dictionary<uint, uint>();

        /// <summary>Whether a chip is attached; a test sets it.</summary>
        public static bool Attached { get; set; }

        /// <summary>Whether the attached chip reports mouse DPI support; a test sets it.</summary>
        public static bool MouseDpiSupported { get; set; }

        /// <summary>Value of a register; 0 when it was never set or no chip is attached.</summary>
        public static uint dllexp_GetRegValue(uint reg_id)
        {
            lock (sync)
            {
                uint value;
                if (Attached && registers.TryGetValue(reg_id, out value))
                {
                    return value;
                }
                return 0;
            }
        }

        /// <summary>Stores a register value; 4317 when no chip is attached.</summary>
        public static int dllexp_SetRegValue(uint reg_id, uint value)
        {
            lock (sync)
            {
                if (!Attached)
                {
                    return ERROR_INVALID_OPERATION;
                }
                registers[reg_id] = value;
                return ERROR_SUCCESS;
            }
        }

        /// <summary>Prepares the chip's mouse DPI reading; the stand-in has nothing to prepare.</summary>
        public static void dllexp_InitialMouseDPI()
        {
        }

        public static unsafe void dllexp_SupportMouseDPI(bool* support)
        {
            *support = Attached && MouseDpiSupported;
        }
    }
}
