/*
 * Byte-sized lighting mode codes in separate blocks: basic effects from 0x00 to 0x0E, further
 * modes from 0x32 to 0x38, another effect set from 0x64 to 0x70, DG_ modes from 0x71 to 0x75 and
 * monitor modes from 0x76 to 0x78.
 */
namespace Norrano.ULightingEffects.IT8297
{
    public enum LMode_8297 : byte
    {
        Null = 0x00,
        Static = 0x01,
        Pulse = 0x02,
        Flash = 0x03,
        ColorCycle = 0x04,
        Meteor = 0x05,
        Wave = 0x06,
        Ripple = 0x07,
        Random = 0x08,
        Wava1 = 0x09,
        Wave2 = 0x0A,
        Wave3 = 0x0B,
        Wave4 = 0x0C,
        Wave5 = 0x0D,
        Wave6 = 0x0E,
        /// <summary>
        /// Off is 0x32, not zero; zero is Null.
        /// </summary>
        Off = 0x32,
        DFlash = 0x33,
        Transition = 0x34,
        Demo = 0x35,
        FlashUseBeatMode = 0x36,
        DFlashUseBeatMode = 0x37,
        Beat = 0x38,

        SWave = 0x64,
        StarSlide = 0x65,
        SMeteor = 0x66,
        Shaking = 0x67,
        Explode = 0x68,
        Recover = 0x69,
        DoubleMeteor = 0x6A,
        ColorStack = 0x6B,
        ColorStack_Mono = 0x6C,
        ColorRain = 0x6D,
        ColorRain_Mono = 0x6E,
        DWave1 = 0x6F,
        SWaveMode1 = 0x70,

        DG_Static = 0x71,
        DG_Pulse = 0x72,
        DG_Flash = 0x73,
        DG_DFlash = 0x74,
        DG_ColorCycle = 0x75,


        Monitor_Mode0 = 0x76,
        Monitor_Mode1 = 0x77,
        Monitor_Mode2 = 0x78
    };
}
