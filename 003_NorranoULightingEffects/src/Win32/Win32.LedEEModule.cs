namespace Norrano.ULightingEffects.Win32
{
    /// <summary>
    /// LED EE module api return value enumeration
    /// </summary>
    public enum GVLED_RESULT : uint
    {
        GV_LED_API_OK = 0,
        GV_LED_API_FAIL = 1,
        GV_LED_API_DEVICE_NOT_AVAILABLE = 2,
    }
}
