// Stand-in for the handle record of the vendor's USB HID libraries (namespace HID_Struct).
using System;

namespace HID_Struct
{
    /// <summary>Which transport reaches a monitor (index: 0 VIA, 1 Realtek, 2 Genesys, 3 MTK,
    /// 5 Windows physical-monitor handle) and its handle on that transport.</summary>
    public struct Monitor_Handle
    {
        public int index;
        public IntPtr VIA;
        public IntPtr MTK;
        public int Realtek;
        public int Genesys;
        public IntPtr MS;
    }
}
