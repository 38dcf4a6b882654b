/*
 * Adds a rattle sound to the base animal audio. It subscribes to Animal.Rattled after base.Start
 * and unsubscribes before base.OnDestroy, so the handler is attached only while the base setup is
 * in place.
 */
using UnityEngine;
namespace Prinelix
{

	public class SnakeAudio : AnimalAudioBase<Snake>
	{
		[SerializeField]
		private AudioClip[] _rattledAudioClips;

		protected override void Start()
		{
			base.Start();
			if ((Object)Animal != (Object)null)
			{
				Animal.Rattled += Snake_Rattled;
			}
		}

		protected override void OnDestroy()
		{
			if ((Object)Animal != (Object)null)
			{
				Animal.Rattled -= Snake_Rattled;
			}
			base.OnDestroy();
		}

		public void Snake_Rattled()
		{
			// The rattle carries to Far roll-off and plays at the snake's current position.
			AudioManager.GetAudioPlayer().Play3D(_rattledAudioClips, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
		}
	}
}
