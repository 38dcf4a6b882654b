/*
 * Plays a clip as 2D audio on the UI mixer channel in Single mode through the shared audio player.
 */
using UnityEngine;

namespace Prinelix {
	public class UIAudioHelper : MonoBehaviour
	{
		public void PlaySingle2D(AudioClip clip)
		{
			AudioManager.GetAudioPlayer().Play2D(clip, AudioMixerChannel.UI, AudioPlayMode.Single);
		}
	}
}
