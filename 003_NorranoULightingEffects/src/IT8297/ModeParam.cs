/*
 * Bundles an LED strip, a lighting mode and an integer speed into one mutable value.
 */
namespace Norrano.ULightingEffects.IT8297 {

    public struct ModeParam
    {
        public LED_Strip ledstrip;
        public LMode_8297 mode;
        public int speed;

        /// <summary>
        /// Stores each argument unchanged; speed is not range-checked.
        /// </summary>
        public ModeParam(LED_Strip _lstrip, LMode_8297 _m, int _sp)
        {
            ledstrip = _lstrip;
            mode = _m;
            speed = _sp;
        }
    }
}
