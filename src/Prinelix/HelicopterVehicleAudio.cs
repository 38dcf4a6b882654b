/*
 * Plays helicopter engine-failure sounds in response to the movement component's EngineFailed
 * event. A failure starts a persistent warning loop near the craft plus a far-reaching one-shot
 * clip. Recovery replays the one-shot and ends the loop. The loop is also ended when the operator
 * leaves and when the component is destroyed.
 */
using UnityEngine;

namespace Prinelix
{
	public class HelicopterVehicleAudio : VehicleAudio<HelicopterVehicleMovement>
	{
		[SerializeField]
		private AudioClip _warningAudioClip;
		[SerializeField]
		private AudioClip _engineFailedClip;

		/// <summary>
		/// Handle of the warning loop; Stop ends it and resets it to AudioActorHandle.Empty.
		/// </summary>
		private AudioActorHandle _warningAudioHandle;

		protected override void Start()
		{
			base.Start();

			if (VehicleMovement != null)
			{
				VehicleMovement.EngineFailed += VehicleMovement_EngineFailed;
			}
		}

		protected override void OnDestroy()
		{
			Stop();

			if (VehicleMovement != null)
			{
				VehicleMovement.EngineFailed -= VehicleMovement_EngineFailed;
			}

			base.OnDestroy();
		}

		protected override void VehicleMovement_Operated(bool active)
		{
			base.VehicleMovement_Operated(active);

			if (!active)
				Stop();
		}

		private void VehicleMovement_EngineFailed(bool failed)
		{
			if (failed)
				EngineFailed();
			else
				EngineRestored();
		}

		private void EngineFailed()
		{
			_warningAudioHandle = AudioPlayer.Play3D(_warningAudioClip, transform, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Persistent);
			AudioPlayer.Play3D(_engineFailedClip, transform, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
		}

		private void EngineRestored()
		{
			AudioPlayer.Play3D(_engineFailedClip, transform, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
			Stop();
		}

		private void Stop()
		{
			AudioPlayer.Stop(_warningAudioHandle);
			_warningAudioHandle = AudioActorHandle.Empty;
		}
	}
}
