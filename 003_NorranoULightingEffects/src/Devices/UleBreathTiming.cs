/*
 * Maps a breath speed index to a timing value: 0 gives 1600, and 1 to 5 give 1400, 1200, 1000, 900
 * and 800. Any other index, negative included, gives 1600.
 */
namespace Norrano.ULightingEffects.Devices
{
    internal static class UleBreathTiming
    {
        public static ushort To(int timingIdex)
        {
            ushort timing = 0;

            switch (timingIdex)
            {
                case 0:
                default: timing = 1600; break;
                case 1: timing = 1400; break;
                case 2: timing = 1200; break;
                case 3: timing = 1000; break;
                case 4: timing = 900; break;
                case 5: timing = 800; break;
            }

            return timing;
        }
    }
}
