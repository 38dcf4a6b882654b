/*
 * Chooses between an info tooltip and a material tooltip for crafting.
 */
using UnityEngine;
using Prinelix.UI;

namespace Prinelix.UI
{
	public enum CraftingTooltipType
	{
		Info,
		Material
	}
}
