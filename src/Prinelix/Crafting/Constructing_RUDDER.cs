/*
 * Rudder construction whose interaction is handled entirely by the base vehicle class.
 */
using Prinelix.Events;
using Renmelia;
using UnityEngine;
using Prinelix.Crafting;

namespace Prinelix.Crafting
{
	public class Constructing_RUDDER : Constructing_VEHICLE
	{
		public override bool Interact(IPlayer player) {
			return base.Interact(player);
		}
	}
}
