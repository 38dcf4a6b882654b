// The game's audio routing values: mixer channel, play mode and roll-off distance of a sound played through
// AudioManager (IAudioPlayer), and the curve type of an AudioRollOff.
/// <summary>
/// Mixer group a sound plays on; Master has no group of its own and goes to the mixer's default
/// output.
/// </summary>
public enum AudioMixerChannel
{
	Master,
	Music,
	Environment,
	FX,
	Voice,
	UI
}

/// <summary>
/// Single plays once and is dropped when nobody hears it; Persistent loops and is paused while out
/// of range.
/// </summary>
public enum AudioPlayMode
{
	Single,
	Persistent
}

/// <summary>
/// Picks one of AudioManager's roll-off presets; unknown values use Far.
/// </summary>
public enum AudioRollOffDistance
{
	VeryNear,
	Near,
	Far,
	VeryFar
}

/// <summary>
/// None keeps full level at any distance.
/// </summary>
public enum AudioRollOffCurveType
{
	None,
	Linear,
	Logarithmic
}
