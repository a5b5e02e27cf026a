namespace LedLib2.LedDevsUseIT8232
{
	public enum IT8232_LedMode
	{
		/// <summary>
		/// KeepCurrentMode (-1) tells SetLedEffect to reuse the stored mode instead of setting a
		/// new one.
		/// </summary>
		KeepCurrentMode = -1,
		Static = 0,
		Pulse = 1,
		Pulse_ColorCycle,
		Flash,
		ColorCycle,
		Wave,
		DFlash
	}
}
