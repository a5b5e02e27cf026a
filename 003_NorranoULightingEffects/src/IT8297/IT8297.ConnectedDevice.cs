/*
 * Connected_Devices pairs a device number with a byte-sized McuOnDevice kind; 100 marks unknown
 * devices, apart from the 0 to 5 range.
 */
using System;

namespace Norrano.ULightingEffects.IT8297
{
    [Serializable]
    public struct Connected_Devices
    {
        public int devNum;
        public McuOnDevice device;
    }

    public enum McuOnDevice : byte
    {
        Demo = 0,
        Motherboard = 1,
        LEDBox = 2,
        Monitor = 3,
        Others = 4,
        UsbDongle = 5,   //for dongle project

        UnknwonDevices = 100
    }
}
