/*
 * Grants a mission item reward. A temporary local copy is used to post a "stored" notice to the
 * first player whose storage can take it. On a non-client, a networked item is then spawned and
 * pushed into the first player's storage that has room, or it is placed at the first player's
 * position.
 */
using UnityEngine;
using Prinelix.UI;
using Renmelia;
using Prinelix.Language;
using Prinelix.Utilities;

namespace Prinelix
{
    public class ItemMissionReward : MissionRewardBase
    {
        [SerializeField]
        private InteractiveObject _reward;

        [SerializeField]
        private int _quantity = 1;

        public override string Name { get { return _reward.DisplayName; } }
        public override int Quantity { get { return _quantity; } }

        public override Sprite GetIcon()
        {
            // The icon is loaded from Icons/Medium, using the item's InteractiveType name as the
            // file name.
            return Resources.Load<Sprite>($"Icons/Medium/{_reward.CraftingType.InteractiveType.ToString()}");
        }

        public override void DoReward()
        {
            // This instance exists only to test CanPush and read DisplayName for the notice, and
            // it is destroyed right after the loop.
            InteractiveObject localCopy = GameObject.Instantiate<InteractiveObject>(_reward);

            foreach(var player in PlayerRegistry.AllPlayers)
            {
                if(player.Holder.Storage.CanPush(localCopy, true))
                {
                    PlatformLocalizedText notice = new PlatformLocalizedText();
                    notice.SetTerm("INVENTORY_MENU_NTF_ITEM_STORED_DESC");
                    notice.SetArgs(new string[] { localCopy.DisplayName });
                    notice.SetActions(new int[] { RewiredAction.Inventory_Menu });
                    LocalizedNotification.Post(player, NotificationPriority.Immediate, 8f, notice, true);
                    // The loop breaks here, so only the first player who can store the item gets
                    // the notice.
                    break;
                }
            }

            BravaNia.Destroy<InteractiveObject>(localCopy);

            // Clients stop here and never spawn the replicated item.
            if(MPExtensions.IsClient(Game.Mode))
            {
                return;
            }
            InteractiveObject rewardItem = MultiplayerMng.Instantiate<InteractiveObject>(_reward.PrefabId, MiniGuid.New());

            foreach (var player in PlayerRegistry.AllPlayers)
            {
                if (player.Holder.Storage.CanPush(rewardItem, true))
                {
                    player.Holder.Storage.ReplicatedPush(rewardItem as IPickupable);
                    return;
                }
            }

            // This runs only when no player's storage accepted the item, so the item is left lying
            // at the first player's position.
            rewardItem.transform.position = PlayerRegistry.AllPlayers.FirstOrDefault_NonAlloc().transform.position;
        }
    }
}
