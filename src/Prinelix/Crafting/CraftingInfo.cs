/*
 * Plain data holder grouping a craftsmanship level, a crafting type, a prefab id and a set of
 * material types.
 */
using System.Collections.Generic;

namespace Prinelix.Crafting
{
	public class CraftingInfo
	{
		public int CurrentCraftsmanshipLevel;
		public CraftingType CurrentType;
		public uint CurrentPrefabId;
		public IEnumerable<CraftingType> CurrentMaterials;
	}
}
