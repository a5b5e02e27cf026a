using System;

namespace LedLib2.H2Ram
{
    /// <summary>
    /// The one ISA bridge of this machine, through which the BIOS share memory is switched.
    /// </summary>
    public class ISABridgeManagement
    {
        private static readonly ISABridgeManagement instance = new ISABridgeManagement();
        private readonly ISABridgeBase bridge = new IntelISABridge();

        public static ISABridgeManagement Instance
        {
            get { return instance; }
        }

        public bool EnableShareMemory(bool bEnable, out bool pPreviousEnableStatus)
        {
            return bridge.EnableShareMemory(bEnable, out pPreviousEnableStatus);
        }
    }

    public static class PciFunctionAddress
    {
        /// <summary>
        /// The configuration address written to port 0xCF8: enable bit, bus, device, function and
        /// the dword-aligned register.
        /// </summary>
        public static UInt32 ToAddress(UInt32 bus, UInt32 device, UInt32 function, UInt32 index)
        {
            return 0x80000000u | ((bus & 0xFF) << 16) | ((device & 0x1F) << 11) | ((function & 0x07) << 8) | (index & 0xFC);
        }
    }

    public static class BitWiseHelper
    {
        public static UInt32 BitSet(UInt32 value, int bit)
        {
            return value | (1u << bit);
        }

        public static UInt32 ZeroBit(UInt32 value, int bit)
        {
            return value & ~(1u << bit);
        }
    }
}
