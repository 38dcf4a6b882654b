/*
 * States a crafter can be in. DEFAULT is fourth, so its value is 3, not 0.
 */
using Prinelix.Serialization;
using UnityEngine;

namespace Prinelix.Crafting
{
	public enum CrafterState
	{
		CRAFTING,
		BUILDING,
		FARMING,
		DEFAULT,
		HOLD_HOE
	}
}
