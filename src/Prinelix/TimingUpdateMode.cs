namespace Prinelix
{
	/// <summary>
	/// Scaled timing halts when the game's time scale is zero, as it is while paused; unscaled
	/// timing keeps running.
	/// </summary>
	public enum TimingUpdateMode
	{
		Scaled, // Scales by Time.deltatime
		Unscaled // Scales by Time.unscaledDeltaTime
	}
}
