/*
 * Plays a garden plot's sounds at the plot's position with Near roll-off. Planting passes the
 * whole clip array to the player, while watering and clearing each play one clip. The player is
 * fetched in Awake, so these callbacks depend on Awake having run.
 */
using UnityEngine;
namespace Prinelix
{
	public class PlotAudio : MonoBehaviour
	{
		[SerializeField]
		private AudioClip[] _plantedAudioClips;

		[SerializeField]
		private AudioClip _wateredAudioClip;

		[SerializeField]
		private AudioClip _clearedAudioClip;

		private IAudioPlayer _audioPlayer;

		private void Awake()
		{
			_audioPlayer = AudioManager.GetAudioPlayer();
		}

		public void Plot_Planted()
		{
			_audioPlayer.Play3D(_plantedAudioClips, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);
		}

		public void Plot_Watered()
		{
			_audioPlayer.Play3D(_wateredAudioClip, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);
		}

		public void Plot_Cleared()
		{
			_audioPlayer.Play3D(_clearedAudioClip, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);
		}
	}
}
