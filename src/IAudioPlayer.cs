// The game's contract for playing sounds on mixer channels (AudioManager, or NullAudioPlayer when there is no manager).
using Prinelix;
using UnityEngine;

/// <summary>
/// Each play method returns an AudioActorHandle, which Stop and GetAudioSource take back to reach
/// that sound later.
/// </summary>
public interface IAudioPlayer
{
	/// <summary>
	/// Unlike the Play3D overloads, this takes no position or roll-off distance.
	/// </summary>
	AudioActorHandle Play2D(AudioClip clip, AudioMixerChannel channel, AudioPlayMode mode = AudioPlayMode.Single);
	AudioActorHandle Play3D(AudioClip clip, Vector3 position, AudioMixerChannel channel, AudioRollOffDistance distance = AudioRollOffDistance.Far, AudioPlayMode mode = AudioPlayMode.Single);
	/// <summary>
	/// Takes an array of clips in place of one clip.
	/// </summary>
	AudioActorHandle Play3D(AudioClip[] clips, Vector3 position, AudioMixerChannel channel, AudioRollOffDistance distance = AudioRollOffDistance.Far, AudioPlayMode mode = AudioPlayMode.Single);
	/// <summary>
	/// Takes a target Transform instead of a fixed position.
	/// </summary>
	AudioActorHandle Play3D(AudioClip clip, Transform target, AudioMixerChannel channel, AudioRollOffDistance distance = AudioRollOffDistance.Far, AudioPlayMode mode = AudioPlayMode.Single);
	void Stop(AudioActorHandle handle);
	IAudioSource GetAudioSource(AudioActorHandle handle);
}
