namespace Norrano.ULightingEffects.Devices.Corsair.Enumeration
{
    public enum CorsairDeviceCaps
    {
        CDC_None = 0x0000,
        CDC_Lighting = 0x0001,
        CDC_PropertyLookup = 0x0002
    };

    /// <summary>
    /// Each ID carries its value type in its high bits, and IDs of that type count up from the type
    /// base. For example, SidetoneEnabled is 0x1002.
    /// </summary>
    public enum CorsairDevicePropertyId
    {
        // Boolean
        CDPI_Headset_MicEnabled = (int)CorsairDevicePropertyType.CDPT_Boolean,
        CDPI_Headset_SurroundSoundEnabled,
        CDPI_Headset_SidetoneEnabled,

        // Int32
        CDPI_Headset_EqualizerPreset = (int)CorsairDevicePropertyType.CDPT_Int32
    };

    public enum CorsairDevicePropertyType
    {
        CDPT_Boolean = 0x1000,
        CDPT_Int32 = 0x2000
    };

    public enum CorsairDeviceType
    {
        CDT_Unknown = 0,
        CDT_Mouse,
        CDT_Keyboard,
        CDT_Headset,
        CDT_MouseMat,
        CDT_HeadsetStand,
        CDT_CommanderPro,
        CDT_LightingNodePro,
        CDT_MemoryModule,
        CDT_Cooler,
    };

    /// <summary>
    /// Order defines the numeric codes returned by CorsairGetLastError, so entries must not be
    /// reordered or inserted.
    /// </summary>
    public enum CorsairError
    {
        /// <summary> Success </summary>
        CE_Success = 0,

        /// <summary> The Corsair Utility Engine application was not found </summary>
        CE_ServerNotFound,

        /// <summary> Another client application has requested exclusive lighting control. See CorsairAccessMode and CorsairRequestControl </summary>
        CE_NoControl,

        /// <summary> Protocol handshake missing. See CorsairPerformProtocolHandshake </summary>
        CE_ProtocolHandshakeMissing,


        CE_IncompatibleProtocol,

        /// <summary> One or multiple arguments are invalid </summary>
        CE_InvalidArguments,
    };

    public enum CorsairAccessMode
    {
        CAM_ExclusiveLightingControl
    }

    /// <summary>
    /// Explicit values mirror the SDK's channel device type numbers.
    /// </summary>
    public enum CorsairChannelDeviceType : int
    {
        CCDT_Invalid = 0,
        CCDT_HD_Fan = 1,
        CCDT_SP_Fan = 2,
        CCDT_LL_Fan = 3,
        CCDT_ML_Fan = 4,
        CCDT_Strip = 5,
        CCDT_DAP = 6,
        CCDT_Pump = 7,
    }
}

namespace Norrano.ULightingEffects.Devices.Corsair
{
    /// <summary>
    /// Static is 0x10, not 10, which leaves a gap after Sequential.
    /// </summary>
    internal enum CorsairLedModeV2
    {
        Unknown=-1,
        Color_Shift = 0,
        Color_Pulse = 1,
        Spiral_RainBow = 2,
        Rainbow_Wave = 3,
        Color_Wave = 4,
        Visor = 5,
        Rain = 6,
        Marquee = 7,
        Rainbow = 8,
        Sequential = 9,
        Static = 0x10
    }
}
