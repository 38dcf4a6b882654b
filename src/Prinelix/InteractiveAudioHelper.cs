/*
 * Plays FX sounds for interactions. A given clip can be played in 2D or at this object's position,
 * or one clip can be chosen from the configured range and played at the event position, either in
 * order or at random.
 */
using UnityEngine;
using UnityEngine.Serialization;
namespace Prinelix
{
	public class InteractiveAudioHelper : MonoBehaviour
	{
		[Space]
		[SerializeField]
		private ClipSelectionMode _clipSelectionMode;

		[Header("DEFAULT AUDIO CLIP RANGE")]
		[FormerlySerializedAs("_emptyClip")]
		[SerializeField]
		private AudioClip[] _audioClips;

		/// <summary>
		/// Index of the next clip in InOrder mode, wrapped back to 0 after the last clip.
		/// </summary>
		private int _i;

		protected ClipSelectionMode ClipSelectionMode => _clipSelectionMode;

		protected AudioClip[] AudioClips => _audioClips;

		public void PlaySingle2D(AudioClip clip)
		{
			AudioManager.GetAudioPlayer().Play2D(clip, AudioMixerChannel.FX, AudioPlayMode.Single);
		}

		public void PlaySingle3D(AudioClip clip)
		{
			AudioManager.GetAudioPlayer().Play3D(clip, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);
		}

		public virtual void PlayRange(IBase sender, IBaseActionEventData data)
		{
			// With no clips configured, nothing is played and _i is left unchanged.
			if (_audioClips == null || _audioClips.Length == 0)
			{
				return;
			}
			AudioClip audioClip;
			if (_clipSelectionMode == ClipSelectionMode.InOrder)
			{
				// With 3 clips, this yields indices 0, 1, 2, then 0 again.
				audioClip = _audioClips[_i++];
				if (_i >= _audioClips.Length)
				{
					_i = 0;
				}
			}
			else
			{
				// The integer Random.Range excludes its maximum, so any index from 0 to Length-1
				// can be picked.
				audioClip = _audioClips[Random.Range(0, _audioClips.Length)];
			}
			AudioManager.GetAudioPlayer().Play3D(audioClip, data.Position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);
		}
	}
}
