/*
 * Identifies monitor models by display size, with Unknown as zero.
 */
using LedLib2.IT8295;

namespace LedLib2.LedDevsUseIT8295
{
    public enum MonitorModel : int
    {
        Unknown = 0,
        //display size
        Inch_27 = 1,
        Inch_25 = 2,
        Curved_27 = 3
    };
}
