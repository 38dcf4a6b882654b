/*
 * Extends InteractiveAudioCombos with one serialized BaseObject reference, _base, tagged for
 * prefab processing.
 */
using UnityEngine;

namespace Prinelix
{
	public class DamageAudioHelper : InteractiveAudioCombos
	{
		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		private BaseObject _base;
	}
}
