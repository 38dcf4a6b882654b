/*
 * Implements IAudioPlayer with methods that do nothing: every play call returns
 * AudioActorHandle.Empty, Stop ignores its handle, and GetAudioSource returns
 * NullAudioSource.Instance. AudioManager.GetAudioPlayer hands out the shared Instance when no
 * manager exists.
 */
using Prinelix;
using UnityEngine;

public class NullAudioPlayer : IAudioPlayer
{
	/// <summary>
	/// One shared instance is enough because the class holds no state.
	/// </summary>
	public static NullAudioPlayer Instance { get; } = new NullAudioPlayer();
	public AudioActorHandle Play2D(AudioClip clip, AudioMixerChannel channel, AudioPlayMode mode = AudioPlayMode.Single) { return AudioActorHandle.Empty; }
	public AudioActorHandle Play3D(AudioClip clip, Vector3 position, AudioMixerChannel channel, AudioRollOffDistance distance = AudioRollOffDistance.Far, AudioPlayMode mode = AudioPlayMode.Single) { return AudioActorHandle.Empty; }
	public AudioActorHandle Play3D(AudioClip[] clips, Vector3 position, AudioMixerChannel channel, AudioRollOffDistance distance = AudioRollOffDistance.Far, AudioPlayMode mode = AudioPlayMode.Single) { return AudioActorHandle.Empty; }
	public AudioActorHandle Play3D(AudioClip clip, Transform target, AudioMixerChannel channel, AudioRollOffDistance distance = AudioRollOffDistance.Far, AudioPlayMode mode = AudioPlayMode.Single) { return AudioActorHandle.Empty; }
	public void Stop(AudioActorHandle handle) { }
	public IAudioSource GetAudioSource(AudioActorHandle handle) { return NullAudioSource.Instance; }
}
