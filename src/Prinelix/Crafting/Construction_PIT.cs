/*
 * Pit construction that takes damage only from a pickupable whose owner resolves to a player.
 * While any of its connectors is invalid, it refuses the damage and notifies that owner.
 */
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_PIT : Constructing
    {
        public override void Damage(float damage, IBase damager)
        {
            IPickupable pickup = damager as IPickupable;
            if (pickup.IsNullOrDestroyed())
                return;

            IPlayer owner = PlayerUtilities.GetPlayerFromId(pickup.OwnerId);
            if (owner.IsNullOrDestroyed())
                return;

            for (int i = 0; i < MyConnectors.Length; i++)
            {
                if (!MyConnectors[i].IsValid)
                {
                    LocalizedNotification.Post(owner, UI.NotificationPriority.Low, 4f, "CONSTRUCTING_NTF_CANT_DESTROY_ANOTHER_DEPENDS_DESC");
                    return;
                }
            }

            base.Damage(damage, damager);
        }
    }
}
