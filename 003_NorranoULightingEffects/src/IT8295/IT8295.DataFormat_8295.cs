/*
 * Byte-sized codes for the controller: LMode_8295 lists effect modes and ArrayPattern lists
 * pattern selections, with zero meaning none or off in both.
 */
namespace Norrano.ULightingEffects.IT8295
{
    public enum LMode_8295 : byte
    {
        Null = 0x00,
        Pulse = 0x01,
        Music = 0x02,
        Cycle = 0x03,
        Static = 0x04,
        Flash = 0x05,
        Random = 0x06,
        Intelligent = 0x07,
        Transition = 0x08,
        Demo = 0x09,
        Wave = 0x0A,
        StarSlide = 0x0B,
        Meteor = 0x0C,
        Shaking = 0x0D,
        Explode = 0x0E,
        Recover = 0x0F,
        DoubleMeteor = 0x10,
        ColorStack = 0x11,
        ColorRain = 0x12,
        AllWave = 0x13,
        /// <summary>
        /// Mode values jump from 0x13 to 0x64 (100), so the last four modes sit apart; Off here is
        /// 0x67, while value 0 is Null.
        /// </summary>
        DFlash = 0x64,
        FlashUseBeatMode = 0x65,
        DFlashUseBeatMode = 0x66,
        Off=0x67

    };

    public enum ArrayPattern : byte
    {
        Off = 0x00,
        Pattern1 = 0x01,
        Pattern2 = 0x02,
        Pattern3 = 0x03,
        Pattern4 = 0x04,
        Pattern5 = 0x05,
        Pattern6 = 0x06

    };
}
