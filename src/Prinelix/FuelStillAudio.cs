/*
 * Plays a fuel still's sounds through public callbacks. Starting to boil begins two persistent
 * sounds at the still's position. Stopping stops both and clears their handles, and refilling
 * plays a one-shot that carries to Far roll-off. OnDestroy stops any persistent sounds that are
 * still running.
 */
using UnityEngine;
namespace Prinelix
{
	public class FuelStillAudio : MonoBehaviour
	{
		[SerializeField]
		private AudioClip _boilingAudioClip;
		[SerializeField]
		private AudioClip _collectingAudioClip;
		[SerializeField]
		private AudioClip _refilledClip;
		private IAudioPlayer _audioPlayer;
		private AudioActorHandle _boilingAudioHandle;
		private AudioActorHandle _collectingAudioHandle;
		private void Awake()
		{
			_audioPlayer = AudioManager.GetAudioPlayer();
		}
		private void OnDestroy()
		{
			_audioPlayer.Stop(_boilingAudioHandle);
			_audioPlayer.Stop(_collectingAudioHandle);
		}
		public void Still_StartedBoiling()
		{
			// Boiling is heard at Near range and collecting only at VeryNear range.
			_boilingAudioHandle = _audioPlayer.Play3D(_boilingAudioClip, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Persistent);
			_collectingAudioHandle = _audioPlayer.Play3D(_collectingAudioClip, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.VeryNear, AudioPlayMode.Persistent);
		}
		public void Still_StoppedBoiling()
		{
			_audioPlayer.Stop(_boilingAudioHandle);
			_boilingAudioHandle = AudioActorHandle.Empty;
			_audioPlayer.Stop(_collectingAudioHandle);
			_collectingAudioHandle = AudioActorHandle.Empty;
		}
		public void Still_Refilled()
		{
			_audioPlayer.Play3D(_refilledClip, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
		}
	}
}
