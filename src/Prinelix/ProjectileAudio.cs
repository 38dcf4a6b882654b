/*
 * Plays a sound when a projectile sticks or breaks, chosen by the physic material it hit. Start
 * hooks the ProjectileMovement events and OnDestroy unhooks them. Both handlers ask
 * GetMaterialAudioClip for a clip from their own table and play it at the event position with Far
 * roll-off.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Prinelix
{
	public class ProjectileAudio : MonoBehaviour
	{
		[SerializeField]
		[PREFAB_PROCESSOR_GetComponent]
		private ProjectileMovement _projectile;

		[SerializeField]
		private PhysicMaterialAudio[] _stuckMaterialAudioClips;

		[SerializeField]
		private PhysicMaterialAudio[] _brokenMaterialAudioClips;

		private void Start()
		{
			if ((Object)_projectile != (Object)null)
			{
				_projectile.Stuck += Projectile_Stuck;
				_projectile.Broken += Projectile_Broken;
			}
		}

		private void OnDestroy()
		{
			if ((Object)_projectile != (Object)null)
			{
				_projectile.Stuck -= Projectile_Stuck;
				_projectile.Broken -= Projectile_Broken;
			}
		}

		private void Projectile_Stuck(ProjectileMovement sender, IProjectileEventData data)
		{
			AudioClip materialAudioClip = GetMaterialAudioClip(_stuckMaterialAudioClips, data.Material);
			AudioManager.GetAudioPlayer().Play3D(materialAudioClip, data.Position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
		}

		private void Projectile_Broken(ProjectileMovement sender, IProjectileEventData data)
		{
			AudioClip materialAudioClip = GetMaterialAudioClip(_brokenMaterialAudioClips, data.Material);
			AudioManager.GetAudioPlayer().Play3D(materialAudioClip, data.Position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
		}

		/// <summary>
		/// Finds the first entry whose Material is the same reference as the hit material and
		/// returns one of its clips at random. For 3 clips, the index is 0, 1 or 2. It returns null
		/// when no entry matches or the matching entry's clips are null or empty.
		/// </summary>
		private AudioClip GetMaterialAudioClip(IEnumerable<PhysicMaterialAudio> materialClips, PhysicMaterial material)
		{
			PhysicMaterialAudio physicMaterialAudio = materialClips.FirstOrDefault((PhysicMaterialAudio p) => p.Material == material);
			if (physicMaterialAudio?.Clips != null && physicMaterialAudio.Clips.Length != 0)
			{
				return physicMaterialAudio.Clips[Random.Range(0, physicMaterialAudio.Clips.Length)];
			}
			return null;
		}
	}
}
