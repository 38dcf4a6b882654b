/*
 * Plays a randomly chosen paddle clip as a one-shot 3D sound at the raft on each use callback.
 * Random.Range's exclusive upper bound keeps the index inside the array.
 */
using UnityEngine;

namespace Prinelix
{
	public class LifeRaftVehicleAudio : VehicleAudio<VehicleMovementBase>
	{
		[SerializeField]
		private AudioClip[] _paddleAudioClips;

		protected override void VehicleMovement_Using()
		{
			base.VehicleMovement_Using();

			AudioPlayer.Play3D(_paddleAudioClips[Random.Range(0, _paddleAudioClips.Length)], transform, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
		}
	}
}
