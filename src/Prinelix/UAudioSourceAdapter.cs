/*
 * Exposes the AudioSource on the same GameObject through IAudioSourceAdapter. The source is
 * fetched lazily on first use and fetched again whenever the cached reference compares equal to
 * null.
 */
using UnityEngine;
using Prinelix.UI;

namespace Prinelix
{
	[RequireComponent(typeof(AudioSource))]
	public class UAudioSourceAdapter : MonoBehaviour, IAudioSourceAdapter
	{
		private AudioSource _audioSource;
		protected AudioSource AudioSource
		{
			get
			{
				if (_audioSource == null)
					_audioSource = GetComponent<AudioSource>();

				return _audioSource;
			}
		}

		public void Play() => AudioSource.Play();
		public void Stop() => AudioSource.Stop();
	}
}
