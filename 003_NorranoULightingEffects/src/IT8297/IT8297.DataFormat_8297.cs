/*
 * Fields for one lighting effect setting: two zone-select words, a mode byte with maximum and
 * minimum brightness, two uint colors, four time bases and four control bytes.
 */
namespace Norrano.ULightingEffects.IT8297
{
    public struct DataFormat_8297
    {
        public uint Zone_Sel0;
        public uint Zone_Sel1;
        public byte Reserve0;
        public byte Mode_Sel;
        public byte MaxBrightness;
        public byte MinBrightness;
        public uint dwColor0;
        public uint dwColor1;
        public ushort wTime_base0;
        public ushort wTime_base1;
        public ushort wTime_base2;
        public ushort wTime_base3;
        public byte CtrlVal0;
        public byte CtrlVal1;
        public byte CtrlOem0;
        public byte CtrlOem1;
    }
}
