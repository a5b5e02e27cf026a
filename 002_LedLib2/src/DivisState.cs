/*
 * Value type bundling one division's LED mode, color and act mode; the second constructor copies
 * all three fields from another DivisState.
 */
using System.Drawing;
using LedLib2.IT8297;

namespace LedLib2
{
    public struct DivisState
    {
        public LedMode DivMode;
        public Color DivColor;
        public McuActMode ActMode;

        public DivisState(LedMode _m, Color _c, McuActMode _act)
        {
            DivMode = _m;
            DivColor = _c;
            ActMode = _act;
        }

        public DivisState(DivisState _ds) 
        {
            DivMode = _ds.DivMode;
            DivColor = _ds.DivColor;
            ActMode = _ds.ActMode;
        }
    }
}
