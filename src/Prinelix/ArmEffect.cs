/*
 * Matches a player effect by name against the serialized effect name.
 */
using UnityEngine;

namespace Prinelix
{
	public class ArmEffect : ArmEffectBase
	{
		[SerializeField]
		private string _effectName;

		protected override bool CheckPlayerEffect(PlayerEffect effect)
		{
			return effect.Name == _effectName;
		}
	}
}
