using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace LedLib2.IT8295
{
    /// <summary>
    /// One division's effect as the IT8295 takes it: 16 bytes, so two divisions fill one 32-byte
    /// SMBus block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DataFormat_8295
    {
        public byte Reserve0;
        public byte Mode_Sel;
        public byte MaxBrightness;
        public byte MinBrightness;
        public UInt32 dwColor;             // B G R
        public UInt16 wTime_base0;
        public UInt16 wTime_base1;
        public UInt16 wTime_base2;
        public byte CtrlVal0;
        public byte CtrlVal1;

        public DataFormat_8295(byte mode, byte maxBri, byte minBri, uint uColor, ushort wt0, ushort wt1, ushort wt2, byte cv0, byte cv1)
        {
            Reserve0 = 0;
            Mode_Sel = mode;
            MaxBrightness = maxBri;
            MinBrightness = minBri;
            dwColor = uColor;
            wTime_base0 = wt0;
            wTime_base1 = wt1;
            wTime_base2 = wt2;
            CtrlVal0 = cv0;
            CtrlVal1 = cv1;
        }
    }

    /// <summary>
    /// A transition of a scene: fade to cEnd in uTrTime.
    /// </summary>
    public class TransitionData_8295
    {
        public Color cStart;
        public Color cEnd;
        public UInt16 uTrTime;

        public TransitionData_8295(Color _start, Color _end, UInt16 _trTime)
        {
            cStart = _start;
            cEnd = _end;
            uTrTime = _trTime;
        }
    }

    /// <summary>
    /// The scene of one division: its steps and the transitions between them.
    /// </summary>
    public class SceneModeData_8295
    {
        public int m_mcuDivs;
        public List<ScenesData> m_lstSCD = new List<ScenesData>();
        public List<TransitionData_8295> m_lstTRD = new List<TransitionData_8295>();
    }
}
