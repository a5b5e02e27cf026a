/*
 * A plain value pairing an LED strip with an effect mode and a speed.
 */
namespace LedLib2.IT8297
{
	public struct ModeParam
	{
		public LED_Strip ledstrip;
		public LMode_8297 mode;
		public int speed;

		public ModeParam(LED_Strip _lstrip, LMode_8297 _m, int _sp)
		{
			ledstrip = _lstrip;
			mode = _m;
			speed = _sp;
		}
	}
}
