/*
 * Finds the nearest player within 3.3 units and, unless they already hold an item of the
 * provider's crafting type, selects a matching stored item for them through the holder's
 * replicated select.
 */
using Prinelix.Crafting;
using Prinelix.Utilities;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Prinelix
{
	public class ForceItemEquip : SerializedMonoBehaviour
	{
		[SerializeField]
		private ICraftingTypeProvider _craftingTypeProvider;

		public void DoForceEquipItem()
		{
			IPlayer player = PlayerUtilities.FindClosestPlayer(base.transform.position, 3.3000002f);
			if (player.IsNullOrDestroyed())
			{
				return;
			}
			IPickupable playerItem = GetPlayerItem(player, _craftingTypeProvider.GetCraftingType());
			if (!playerItem.IsNullOrDestroyed())
			{
				player.Holder.ReplicatedSelect(playerItem);
			}
		}

		private IPickupable GetPlayerItem(IPlayer player, CraftingType type)
		{
			IPickupable result = null;
			// Null stays the result when the held object already has this type. An empty hand
			// gives a null type, which differs from any type, so storage is searched.
			if (player.Holder.CurrentObject?.CraftingType != type)
			{
				result = player.Holder.Storage.Get<IPickupable>(type);
			}
			return result;
		}
	}
}
