/*
 * Makes a pick do a fixed 20 mining damage to rocks that require a pick, then calls DamageObject
 * on the rock; any other target falls back to base construction-tool use.
 */
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using UnityEngine;
namespace Prinelix
{
	public class InteractiveObject_PICK : ConstructionObject
	{
		private float _pickMiningDamage = 20f;
		public override void UseOnObject(IBase obj)
		{
			InteractiveObject_MININGROCK interactiveObject_MININGROCK = obj as InteractiveObject_MININGROCK;
			if (interactiveObject_MININGROCK != null && interactiveObject_MININGROCK.RequirePick)
			{
				interactiveObject_MININGROCK.PickMine(_pickMiningDamage, this);
				DamageObject(obj);
			}
			else
			{
				base.UseOnObject(obj);
			}
		}
	}
}
