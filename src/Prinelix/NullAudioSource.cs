/*
 * An IAudioSource that produces no sound. One shared Instance stores whatever property values are
 * set on it. IsPlaying and IsPaused are always false, and Play, Pause, Unpause and Stop do
 * nothing.
 */
using Prinelix.UI;
using UnityEngine;
using UnityEngine.Audio;
namespace Prinelix
{
	public sealed class NullAudioSource : IAudioSource
	{
		public static NullAudioSource Instance { get; } = new NullAudioSource();


		/// <summary>
		/// Returns the shared NullTransform rather than a scene transform.
		/// </summary>
		public Transform transform => NullTransform.Instance;

		public AudioClip Clip { get; set; }

		public float Volume { get; set; }

		public float Level { get; set; }

		public float Pitch { get; set; }

		public float DopplerLevel { get; set; }

		public float SpatialBlend { get; set; }

		public float Spread { get; set; }

		public float Pan { get; set; }

		public int Priority { get; set; }

		public bool Loop { get; set; }

		/// <summary>
		/// Getter-only and never assigned, so it stays false.
		/// </summary>
		public bool IsPlaying { get; }

		public bool IsPaused { get; }

		public AudioRollOff RollOff { get; set; }

		public AudioMixerGroup OutputAudioMixerGroup { get; set; }

		public void Play()
		{
		}

		public void Pause()
		{
		}

		public void Unpause()
		{
		}

		public void Stop()
		{
		}
	}
}
