/*
 * Wraps a Unity AudioSource behind IAudioSource. Most properties forward directly to the source.
 * Volume and Level are stored separately, and their product is what the AudioSource receives.
 * Pause state is tracked locally, so IsPlaying and IsPaused can report a paused source.
 */
using UnityEngine;
using UnityEngine.Audio;
namespace Prinelix
{
	public class UAudioSource : IAudioSource
	{
		private readonly AudioSource _audioSource;

		/// <summary>
		/// Both factors start at 1 so that setting one alone gives that exact volume.
		/// </summary>
		private float _volume = 1f;

		private float _level = 1f;

		private bool _isPaused;

		public Transform transform => _audioSource.transform;

		public AudioClip Clip
		{
			get
			{
				return _audioSource.clip;
			}
			set
			{
				_audioSource.clip = value;
			}
		}

		public float Volume
		{
			get
			{
				return _volume;
			}
			set
			{
				_volume = value;
				// For example, Level 0.5 and Volume 0.8 send 0.4 to the AudioSource.
				_audioSource.volume = _level * _volume;
			}
		}

		public float Level
		{
			get
			{
				return _level;
			}
			set
			{
				_level = value;
				_audioSource.volume = _level * _volume;
			}
		}

		public float Pitch
		{
			get
			{
				return _audioSource.pitch;
			}
			set
			{
				_audioSource.pitch = value;
			}
		}

		public float DopplerLevel
		{
			get
			{
				return _audioSource.dopplerLevel;
			}
			set
			{
				_audioSource.dopplerLevel = value;
			}
		}

		public float SpatialBlend
		{
			get
			{
				return _audioSource.spatialBlend;
			}
			set
			{
				_audioSource.spatialBlend = value;
			}
		}

		public float Spread
		{
			get
			{
				return _audioSource.spread;
			}
			set
			{
				_audioSource.spread = value;
			}
		}

		public float Pan
		{
			get
			{
				return _audioSource.panStereo;
			}
			set
			{
				_audioSource.panStereo = value;
			}
		}

		public int Priority
		{
			get
			{
				return _audioSource.priority;
			}
			set
			{
				_audioSource.priority = value;
			}
		}

		public bool Loop
		{
			get
			{
				return _audioSource.loop;
			}
			set
			{
				_audioSource.loop = value;
			}
		}

		/// <summary>
		/// Unity's isPlaying is false while paused, so _isPaused is added to count a paused source
		/// as still playing.
		/// </summary>
		public bool IsPlaying => _audioSource.isPlaying || _isPaused;

		public bool IsPaused => _isPaused;

		/// <summary>
		/// Only stored here and not applied to the wrapped AudioSource.
		/// </summary>
		public AudioRollOff RollOff { get; set; }

		public AudioMixerGroup OutputAudioMixerGroup
		{
			get
			{
				return _audioSource.outputAudioMixerGroup;
			}
			set
			{
				_audioSource.outputAudioMixerGroup = value;
			}
		}

		public UAudioSource(AudioSource audioSource)
		{
			_audioSource = audioSource;
		}

		public void Play()
		{
			_audioSource.Play();
			// Playing, unpausing and stopping all clear the paused flag; only Pause sets it.
			_isPaused = false;
		}

		public void Pause()
		{
			_audioSource.Pause();
			_isPaused = true;
		}

		public void Unpause()
		{
			_audioSource.UnPause();
			_isPaused = false;
		}

		public void Stop()
		{
			_audioSource.Stop();
			_isPaused = false;
		}
	}
}
