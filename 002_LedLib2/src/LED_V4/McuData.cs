using System;
using System.Drawing;

namespace LedLib2.LED_V4
{
    /// <summary>
    /// One step of a custom scene: a colour (ARGB), its colour index, brightness and speed levels,
    /// the scene type (SceneType), the show time and the transition time to the next step.
    /// </summary>
    public class Color_Sceenes_class
    {
        public uint Color { get; set; }
        public int Color_Idx { get; set; }
        public int Bri { get; set; }
        public int Speed { get; set; }
        public int Scenes_type { get; set; }
        public int Showtime { get; set; }
        public int TransitionsTime { get; set; }
    }

    /// <summary>
    /// Calibration of one pin header: the MCU address and division it sits on, and the pin
    /// (0..2) each colour channel is wired to.
    /// </summary>
    public class PinHeader
    {
        public int phMcuAddr;
        public int phDivision;
        public int ph_R;
        public int ph_G;
        public int ph_B;
        public int ph_W;

        public PinHeader()
        {
            ph_R = 0;
            ph_G = 1;
            ph_B = 2;
        }

        public PinHeader(int _addr, int _divs, int _r, int _g, int _b, int _w)
        {
            phMcuAddr = _addr;
            phDivision = _divs;
            ph_R = _r;
            ph_G = _g;
            ph_B = _b;
            ph_W = _w;
        }

        public void CopyFrom(PinHeader _ph)
        {
            phMcuAddr = _ph.phMcuAddr;
            phDivision = _ph.phDivision;
            ph_R = _ph.ph_R;
            ph_G = _ph.ph_G;
            ph_B = _ph.ph_B;
            ph_W = _ph.ph_W;
        }
    }

    /// <summary>
    /// One channel's change: direction (0 none, 1 up, 2 down) and size.
    /// </summary>
    public class ColorData
    {
        public uint dirVal;
        public uint colrVal;

        public ColorData()
        {
        }

        public ColorData(uint _dir, uint _val)
        {
            dirVal = _dir;
            colrVal = _val;
        }
    }

    /// <summary>
    /// The change of all three channels over uTime.
    /// </summary>
    public class DiffColor
    {
        public ColorData cR;
        public ColorData cG;
        public ColorData cB;
        public ushort uTime;

        public DiffColor(ColorData _r, ColorData _g, ColorData _b, ushort _time)
        {
            cR = _r;
            cG = _g;
            cB = _b;
            uTime = _time;
        }
    }

    /// <summary>
    /// A scene transition from cStart to cEnd taking uTrTime.
    /// </summary>
    public class TransitionData
    {
        public Color cStart;
        public Color cEnd;
        public DiffColor difColor;
        public ushort uTrTime;

        public TransitionData(Color _start, Color _end, DiffColor _dc, ushort _trTime)
        {
            cStart = _start;
            cEnd = _end;
            difColor = _dc;
            uTrTime = _trTime;
        }
    }
}
