/*
 * Plays pooled 2D and 3D audio clips through mixer groups, and gives callers handles they can use
 * to stop a sound or reach its source. Play calls take actors from per-type AudioActorFactory
 * pools and parent them under _activeParent. Stop and a SlowUpdate coroutine put them back under
 * _pooledParent. The coroutine also makes spatial actors follow their targets, pauses or pools
 * them when no player is within roll-off range, and pans and scales them by the nearby players.
 * Options events push volumes to the mixer, and the camera's underwater toggle swaps mixer
 * snapshots.
 */
using UnityEngine.Audio;
using UnityEngine;
using Prinelix;
using System.Collections.Generic;
using MEC;
using System.Linq;
using Prinelix.Utilities;
using Renmelia;
using Prinelix.Events;

public class AudioManager : MonoBehaviour, IAudioPlayer
{
	/// <summary>
	/// Priority given to 2D sources in Play2D_; 3D sources in Play3D_ get the next value up.
	/// </summary>
	public const int AUDIO_PRIORITY_2D = 126;
	public const int AUDIO_PRIORITY_3D = 127;

	/// <summary>
	/// Returns the live manager, or the shared NullAudioPlayer when none exists, so callers can
	/// play sounds without checking for a manager first.
	/// </summary>
	public static IAudioPlayer GetAudioPlayer()
	{
		IAudioPlayer audioPlayer = _Instance;
		return audioPlayer ?? NullAudioPlayer.Instance;
	}

	private static AudioManager _Instance;

	[SerializeField] private Transform _pooledParent;
	[SerializeField] private Transform _activeParent;

	[Header("MIXER")]
	[SerializeField] private AudioMixer _audioMixer;
	[SerializeField] private AudioMixerGroup _musicMixerGroup;
	[SerializeField] private AudioMixerGroup _environmentMixerGroup;
	[SerializeField] private AudioMixerGroup _fxMixerGroup;
	[SerializeField] private AudioMixerGroup _voiceMixerGroup;
	[SerializeField] private AudioMixerGroup _uiMixerGroup;

	[SerializeField] private AudioMixerSnapshot _regularMixerSnapshot;
	[SerializeField] private AudioMixerSnapshot _underwaterMixerSnapshot;

	[Header("ROLLOFF PRESETS")]
	[SerializeField] private AudioRollOff _veryNearRollOff;
	[SerializeField] private AudioRollOff _nearRollOff;
	[SerializeField] private AudioRollOff _farRollOff;
	[SerializeField] private AudioRollOff _veryFarRollOff;

	public AudioMixer AudioMixer { get { return _audioMixer; } }

	/// <summary>
	/// Scratch buffer that GetListeners fills with players in range; Awake sizes it to the local
	/// player count, and only the first returned-count entries are read.
	/// </summary>
	private IPlayer[] _listeners;
	private CoroutineHandle _updateSequence;

	private void Awake()
	{
		// Kill duplicates
		if (_Instance != null)
		{
			// Destroying the duplicate runs its OnDestroy, which returns early because _Instance
			// is not that object.
			BravaNia.Destroy(this.gameObject);
			return;
		}

		_Instance = this;

		// No using this guy for the recorder
		if (Game.State == GameState.Recorder) return;

		_listeners = new IPlayer[MPExtensions.GetLocalPlayersCount(Game.Mode)];

		// The SlowUpdate segment runs the pooling and panning pass on MEC's slower tick rather
		// than every frame.
		_updateSequence = Timing.RunCoroutine(Update_Sequence(), Segment.SlowUpdate);
	}

	private void Start()
	{
		// No using this guy for the recorder
		if (Game.State == GameState.Recorder) return;
		// The underwater subscription is made only when a level load is in progress, and is
		// deferred to the loader's post-loading callbacks; otherwise Start adds none.
		if (LevelLoader.IsLoading())
		{
			LevelLoader.CurrentLoader.PostLoading.Add(() =>
			{
				PlayerRegistry.LocalPlayer.PlayerCamera.ToggleUnderwater += Cameras_ToggleUnderwater;
			});
		}

		// Listen to options events
		EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);

		// Load the options
		LoadOptions();
	}

	protected void OnDestroy()
	{
		// A destroyed duplicate owns nothing of the live manager.
		if (_Instance != this) return;

		// With the update pass stopped first, no later tick walks the actor lists that the two
		// factories then dispose.
		Timing.KillCoroutines(_updateSequence);

		AudioActorFactory<AudioActor>.Dispose();
		AudioActorFactory<SpatialAudioActor>.Dispose();

		// Toggle off underwater
		Cameras_ToggleUnderwater(false);

		// The null checks let teardown go on when the local player or its camera is already gone.
		if(PlayerRegistry.LocalPlayer != null && PlayerRegistry.LocalPlayer.PlayerCamera != null) PlayerRegistry.LocalPlayer.PlayerCamera.ToggleUnderwater -= Cameras_ToggleUnderwater;

		// Remove events
		EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);

		if (_Instance == this) _Instance = null;
	}

	/// <summary>
	/// Each option is a linear volume converted to decibels and written to a mixer parameter by
	/// name; the names must match parameters exposed on _audioMixer, since AudioMixer.SetFloat
	/// otherwise returns false and changes nothing.
	/// </summary>
	public void LoadOptions()
	{
		_audioMixer.SetFloat("MasterVolume", BravaNia.LinearToDecibel(Options.AudioSettings.MasterVolume));
		_audioMixer.SetFloat("MusicVolume", BravaNia.LinearToDecibel(Options.AudioSettings.MusicVolume));
		_audioMixer.SetFloat("EnvironmentVolume", BravaNia.LinearToDecibel(Options.AudioSettings.EnvironmentVolume));
		_audioMixer.SetFloat("EffectsVolume", BravaNia.LinearToDecibel(Options.AudioSettings.EffectsVolume));
		_audioMixer.SetFloat("VoiceVolume", BravaNia.LinearToDecibel(Options.AudioSettings.VoiceVolume));
		_audioMixer.SetFloat("UIVolume", BravaNia.LinearToDecibel(Options.AudioSettings.UIVolume));
	}

	void EventManager_OptionsAppliedEvent(OptionsAppliedEvent e)
	{
		LoadOptions();
	}

	/// <summary>
	/// TransitionTo with zero time switches snapshots at once; OnDestroy calls this with false so
	/// the regular snapshot is left active.
	/// </summary>
	void Cameras_ToggleUnderwater(bool underwater)
	{
		AudioMixerSnapshot mixerSnapshot = underwater ? _underwaterMixerSnapshot : _regularMixerSnapshot;

		mixerSnapshot.TransitionTo(0f);
	}

	/// <summary>
	/// A null clip yields AudioActorHandle.Empty, so callers get a handle in every case and can
	/// pass it to Stop or GetAudioSource.
	/// </summary>
	public AudioActorHandle Play2D(AudioClip clip, AudioMixerChannel channel, AudioPlayMode mode = AudioPlayMode.Single)
	{
		AudioActor audioActor = Play2D_(clip, channel, mode);

		if (audioActor != null) return audioActor.Handle;

		return AudioActorHandle.Empty;
	}

	AudioActor Play2D_(AudioClip clip, AudioMixerChannel channel, AudioPlayMode mode = AudioPlayMode.Single)
	{
		if (clip == null) return null;

		AudioActor audioActor = Pop<AudioActor>();
		// 2D actors sit at the origin, and looping is on only for Persistent mode.
		audioActor.Position = Vector3.zero;
		audioActor.Source.Clip = clip;
		audioActor.Source.Loop = mode == AudioPlayMode.Persistent;
		audioActor.Source.Priority = AUDIO_PRIORITY_2D;
		audioActor.Source.OutputAudioMixerGroup = GetAudioMixerGroup(channel);
		audioActor.Source.Play();

		return audioActor;
	}

	/// <summary>
	/// Plays at a fixed position; the handle is Empty when the clip is null or a Single-mode sound
	/// has no listener in range.
	/// </summary>
	public AudioActorHandle Play3D(AudioClip clip, Vector3 position, AudioMixerChannel channel, AudioRollOffDistance distance = AudioRollOffDistance.Far, AudioPlayMode mode = AudioPlayMode.Single)
	{
		SpatialAudioActor audioActor = Play3D_(clip, position, channel, distance, mode);

		if (audioActor != null) return audioActor.Handle;

		return AudioActorHandle.Empty;
	}

	public AudioActorHandle Play3D(AudioClip[] clips, Vector3 position, AudioMixerChannel channel, AudioRollOffDistance distance = AudioRollOffDistance.Far, AudioPlayMode mode = AudioPlayMode.Single)
	{
		if (clips == null || clips.Length == 0) return AudioActorHandle.Empty;

		// Random.Range with int arguments excludes the upper bound, so with 3 clips the index is
		// 0, 1 or 2.
		AudioClip clip = clips[UnityEngine.Random.Range(0, clips.Length)];
		SpatialAudioActor audioActor = Play3D_(clip, position, channel, distance, mode);

		if (audioActor != null)
		{
			audioActor.Target = null;

			return audioActor.Handle;
		}

		return AudioActorHandle.Empty;
	}

	public AudioActorHandle Play3D(AudioClip clip, Transform target, AudioMixerChannel channel, AudioRollOffDistance distance = AudioRollOffDistance.Far, AudioPlayMode mode = AudioPlayMode.Single)
	{
		// target must be non-null, since its position is read first; the update pass then moves
		// the actor with it.
		SpatialAudioActor audioActor = Play3D_(clip, target.position, channel, distance, mode);

		if (audioActor != null)
		{
			audioActor.Target = target;

			return audioActor.Handle;
		}

		return AudioActorHandle.Empty;
	}

	SpatialAudioActor Play3D_(AudioClip clip, Vector3 position, AudioMixerChannel channel, AudioRollOffDistance distance = AudioRollOffDistance.Far, AudioPlayMode mode = AudioPlayMode.Single)
	{
		if (clip == null) return null;

		AudioRollOff audioRollOff = GetAudioRollOff(distance);

		// Counts players within the preset's MaxDistance of the starting position.
		int listeners = GetListeners(position, audioRollOff.MaxDistance);

		// A Single-mode sound with no listener in range is dropped before an actor is taken from
		// the pool.
		if (listeners == 0 && mode == AudioPlayMode.Single) return null;

		SpatialAudioActor audioActor = Pop<SpatialAudioActor>();
		audioActor.Position = position;
		audioActor.Source.Clip = clip;
		audioActor.Source.Loop = mode == AudioPlayMode.Persistent;
		audioActor.Source.OutputAudioMixerGroup = GetAudioMixerGroup(channel);
		audioActor.Source.RollOff = audioRollOff;
		audioActor.Source.Priority = AUDIO_PRIORITY_3D;
		audioActor.Target = null;

		// With no listener the actor stays stopped; a looping Persistent actor is then played by
		// the update pass once a listener comes in range.
		if (listeners > 0) audioActor.Source.Play();

		return audioActor;
	}

	/// <summary>
	/// Takes an actor from the type's factory and parents it under _activeParent; SetParent with
	/// false keeps local values, so the world position is then reset to the origin explicitly.
	/// </summary>
	private TAudioActor Pop<TAudioActor>() where TAudioActor : AudioActor
	{
		TAudioActor audioActor = AudioActorFactory<TAudioActor>.Create();

		audioActor.Source.transform.SetParent(_activeParent, false);

		audioActor.Source.transform.position = Vector3.zero;

		return audioActor;
	}

	/// <summary>
	/// Reverses Pop: reparents the actor under _pooledParent before returning it to its factory.
	/// </summary>
	private void Pool<TAudioActor>(TAudioActor audioActor) where TAudioActor : AudioActor
	{
		audioActor.Source.transform.SetParent(_pooledParent, false);

		AudioActorFactory<TAudioActor>.Pool(audioActor);
	}

	/// <summary>
	/// Searches active plain actors and then spatial ones by handle, each with a linear scan; an
	/// invalid or unknown handle changes nothing.
	/// </summary>
	public void Stop(AudioActorHandle handle)
	{
		if (!handle.IsValid()) return;

		AudioActor audioActor = AudioActorFactory<AudioActor>.GetActiveActors().FirstOrDefault(s => s.Handle == handle);

		if (audioActor != null)
		{
			Pool(audioActor);

			return;
		}

		SpatialAudioActor spatialAudioActor = AudioActorFactory<SpatialAudioActor>.GetActiveActors().FirstOrDefault(s => s.Handle == handle);

		if (spatialAudioActor != null)
		{
			Pool(spatialAudioActor);

			return;
		}
	}

	/// <summary>
	/// Falls back to NullAudioSource.Instance for invalid, unknown or no-longer-active handles, so
	/// callers can use the result without a null check.
	/// </summary>
	public IAudioSource GetAudioSource(AudioActorHandle handle)
	{
		if (!handle.IsValid()) return NullAudioSource.Instance;

		AudioActor audioActor = AudioActorFactory<AudioActor>.GetActiveActors().FirstOrDefault(s => s.Handle == handle);

		if (audioActor != null)
		{
			return audioActor.Source ?? NullAudioSource.Instance;
		}

		SpatialAudioActor spatialAudioActor = AudioActorFactory<SpatialAudioActor>.GetActiveActors().FirstOrDefault(s => s.Handle == handle);

		if (spatialAudioActor != null)
		{
			return spatialAudioActor.Source ?? NullAudioSource.Instance;
		}

		return NullAudioSource.Instance;
	}

	int GetListeners(Vector3 position, float maxDistance)
	{
		// In multiplayer modes only local players are candidates, otherwise all players; the
		// return value is how many leading entries of _listeners the callers read.
		return PlayerUtilities.FindPlayers_NonAlloc(_listeners, position, maxDistance, Game.Mode.IsMultiplayer() ? PlayerUtilities.LocalPlayers() : PlayerUtilities.AllPlayers());
	}

	/// <summary>
	/// Lists are walked from the end so that, if pooling removes an actor from the active list, the
	/// unvisited entries keep their indices.
	/// </summary>
	IEnumerator<float> Update_Sequence()
	{
		while (true)
		{
			IList<AudioActor> actors = AudioActorFactory<AudioActor>.GetActiveActors();

			for (int i = actors.Count - 1; i >= 0; i--)
			{
				AudioActor actor = actors[i];

				if (!actor.Source.Loop && !actor.Source.IsPlaying)
				{
					Pool(actor);
				}
			}

			IList<SpatialAudioActor> spatialActors = AudioActorFactory<SpatialAudioActor>.GetActiveActors();

			for (int i = spatialActors.Count - 1; i >= 0; i--)
			{
				SpatialAudioActor actor = spatialActors[i];

				if (!actor.Source.Loop && !actor.Source.IsPlaying)
				{
					Pool(actor);

					continue;
				}

				// Targeted actors take their target's position before the range check.
				if (actor.Target != null) actor.Position = actor.Target.position;

				int listeners = GetListeners(actor.Position, actor.Source.RollOff.MaxDistance);

				// Out of range, a one-shot is pooled even if still playing, while a loop is only
				// paused so it can resume later.
				if (listeners == 0)
				{
					if (!actor.Source.Loop)
					{
						Pool(actor);
					}
					else if (actor.Source.IsPlaying)
					{
						actor.Source.Pause();
					}

					continue;
				}

				float accumPan = 0f;
				float accumLev = 0f;

				for (int l = 0; l < listeners; l++)
				{
					IPlayer listener = _listeners[l];

					float distance = (listener.transform.position - actor.Position).magnitude;
					float level = actor.Source.RollOff.Evaluate(distance);
					// Each listener's level pulls the pan negative for player Id 0 and positive
					// for any other id.
					accumPan += level * (listener.Id == 0 ? -1 : 1);
					accumLev += level;
				}

				// Example: listener 0 at level 0.8 and listener 1 at 0.2 give accumPan -0.6 and
				// accumLev 1.0, so pan is -0.6 and level is Clamp01(1.0 / 2) = 0.5. With one local
				// player pan stays 0; if every level is 0, the previous pan and level are kept.
				if (accumLev > 0f)
				{
					actor.Source.Pan = Renmelia.MPExtensions.GetLocalPlayersCount(Prinelix.Game.Mode) == 1 ? 0f : accumPan / accumLev;
					actor.Source.Level = Mathf.Clamp01(accumLev / listeners);
				}

				// A paused loop resumes where it stopped; one never started, such as a Persistent
				// sound created with no listener, is played from the start.
				if (actor.Source.IsPaused)
				{
					actor.Source.Unpause();
				}
				else if (!actor.Source.IsPlaying)
				{
					actor.Source.Play();
				}
			}

			yield return 0f;
		}
	}

	/// <summary>
	/// Master, and any channel not listed, yields a null group.
	/// </summary>
	AudioMixerGroup GetAudioMixerGroup(AudioMixerChannel channel)
	{
		switch (channel)
		{
			case AudioMixerChannel.Music:
				return _musicMixerGroup;
			case AudioMixerChannel.Environment:
				return _environmentMixerGroup;
			case AudioMixerChannel.FX:
				return _fxMixerGroup;
			case AudioMixerChannel.Voice:
				return _voiceMixerGroup;
			case AudioMixerChannel.UI:
				return _uiMixerGroup;
			case AudioMixerChannel.Master:
				return null;
		}

		return null;
	}

	/// <summary>
	/// Unlisted distances fall back to the far preset, the same as the Play3D default.
	/// </summary>
	AudioRollOff GetAudioRollOff(AudioRollOffDistance distance)
	{
		switch (distance)
		{
			case AudioRollOffDistance.VeryNear:
				return _veryNearRollOff;
			case AudioRollOffDistance.Near:
				return _nearRollOff;
			case AudioRollOffDistance.Far:
				return _farRollOff;
			case AudioRollOffDistance.VeryFar:
				return _veryFarRollOff;
		}

		return _farRollOff;
	}
}
