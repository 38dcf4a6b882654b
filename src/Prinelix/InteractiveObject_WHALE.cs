/*
 * Caches the object's Whale_Creature component on Start if none is set; Save and Load add nothing
 * to the base behaviour.
 */
using Prinelix.Serialization.Json;
using UnityEngine;
namespace Prinelix
{
	public class InteractiveObject_WHALE : InteractiveObject
	{
		private Whale_Creature _whaleCreature;
		protected override void Start()
		{
			base.Start();
			if (!_whaleCreature)
			{
				_whaleCreature = GetComponent<Whale_Creature>();
			}
		}
		public override JObject Save()
		{
			return base.Save();
		}
		public override void Load(JObject data)
		{
			base.Load(data);
		}
	}
}
