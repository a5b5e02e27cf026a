/*
 * Byte codes selecting one of two LED strips, 0x58 and 0x59.
 */
namespace Norrano.ULightingEffects.IT8297
{
    public enum LED_Strip : byte
    {
        Strip_0       = 0x58,
        Strip_1       = 0x59              
    }
}
