/*
 * Turns water-still events into positional sounds through the shared audio player, which is
 * fetched once in Awake. The collecting sound plays in Persistent mode, and its handle is kept so
 * it can be stopped when collecting ends or the component is destroyed. The other events play
 * one-off Single sounds with Far roll-off; refilled and collected pass clip arrays.
 */
using UnityEngine;

namespace Prinelix {
	public class WaterStillAudio : MonoBehaviour
	{
		[SerializeField] private AudioClip _collectingAudioClip = null;
		[SerializeField] private AudioClip[] _refilledClip = null;
		[SerializeField] private AudioClip[] _collectedClip = null;
		[SerializeField] private AudioClip _drinkAudioClip = null;
		[SerializeField] private AudioClip _waterRemovedAudioClip = null;

		private IAudioPlayer _audioPlayer;
		private AudioActorHandle _collectingAudioHandle;

		private void Awake()
		{
			_audioPlayer = AudioManager.GetAudioPlayer();
		}

		private void OnDestroy()
		{
			// Stops a collecting sound still held when the object goes away; after
			// Still_StoppedCollecting the handle is Empty.
			_audioPlayer.Stop(_collectingAudioHandle);
		}

		public void Still_StartedCollecting()
		{
			// Uses VeryNear roll-off, unlike the Far roll-off of the one-off sounds.
			_collectingAudioHandle = _audioPlayer.Play3D(_collectingAudioClip, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.VeryNear, AudioPlayMode.Persistent);
		}

		public void Still_StoppedCollecting()
		{
			_audioPlayer.Stop(_collectingAudioHandle);
			// Resetting the handle marks that no collecting sound is held.
			_collectingAudioHandle = AudioActorHandle.Empty;
		}

		public void Still_Refilled()
		{
			_audioPlayer.Play3D(_refilledClip, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
		}

        public void Still_Collected()
        {
	        _audioPlayer.Play3D(_collectedClip, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
        }

        public void Still_Drank()
        {
	        _audioPlayer.Play3D(_drinkAudioClip, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
        }

        public void Still_WaterRemoved()
        {
	        _audioPlayer.Play3D(_waterRemovedAudioClip, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
        }
    }
}
