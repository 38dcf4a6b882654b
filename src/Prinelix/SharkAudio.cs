/*
 * Plays a shark's sounds: a persistent ambient sound attached to its transform, and one-shots for
 * attacks, raft attacks and damage. Start subscribes to the events and starts the ambient sound
 * only when both components are present. OnDestroy unhooks each component separately and always
 * stops the ambient handle.
 */
using UnityEngine;
namespace Prinelix
{
	public class SharkAudio : MonoBehaviour
	{
		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		private Piscus_Creature _piscus;

		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		private InteractiveObject _shark;

		[SerializeField]
		private AudioClip _ambientClip;

		[SerializeField]
		private AudioClip _attackedRaftAudioClip;

		[SerializeField]
		private AudioClip[] _attackedAudioClips;

		[SerializeField]
		private AudioClip[] _damagedAudioClips;

		private AudioActorHandle _ambientHandle;

		private void Start()
		{
			if ((Object)_piscus != (Object)null && (Object)_shark != (Object)null)
			{
				_piscus.Attacked += Shark_Attacked;
				_piscus.AttackedRaft += Shark_AttackedRaft;
				_shark.Damaged.AddListener(Shark_Damaged);
				// Passing the transform rather than a position makes the ambient sound follow the
				// shark.
				_ambientHandle = AudioManager.GetAudioPlayer().Play3D(_ambientClip, base.transform, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Persistent);
			}
		}

		private void OnDestroy()
		{
			if ((Object)_piscus != (Object)null)
			{
				_piscus.Attacked -= Shark_Attacked;
				_piscus.AttackedRaft -= Shark_AttackedRaft;
			}
			if ((Object)_shark != (Object)null)
			{
				_shark.Damaged.RemoveListener(Shark_Damaged);
			}
			// Runs even when Start skipped playback, in which case the handle still holds its
			// default value.
			AudioManager.GetAudioPlayer().Stop(_ambientHandle);
			_ambientHandle = AudioActorHandle.Empty;
		}

		public void Shark_Attacked()
		{
			// The whole array is passed, so clip choice is left to the audio player.
			AudioManager.GetAudioPlayer().Play3D(_attackedAudioClips, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
		}

		public void Shark_AttackedRaft()
		{
			AudioManager.GetAudioPlayer().Play3D(_attackedRaftAudioClip, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
		}

		public void Shark_Damaged(IBase sender, IBaseActionEventData data)
		{
			AudioManager.GetAudioPlayer().Play3D(_damagedAudioClips, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
		}
	}
}
