/*
 * Places an arch panel and limits how it can be damaged. Placement turns the wall collider on only
 * while the base placement runs, and destruction turns it back on. Damage is passed to the base
 * panel only when the damager is a pickupable item whose owner resolves to a player and the door
 * connector is valid. If the connector is not valid, that player gets a notification instead.
 */
using Prinelix.Crafting;
using Prinelix.Utilities;
using Prinelix;

public class Construction_ARCH : Construction_PANEL, IHaveAttribute {
    [UnityEngine.SerializeField]
    Connector _doorConnector;
    [UnityEngine.SerializeField]
    private UnityEngine.Collider _wallCollider;

    /// <summary>
    /// The wall collider is on for the whole base placement and then switched off again.
    /// </summary>
    public override void Place() {
        _wallCollider.enabled = true;
        base.Place();
        _wallCollider.enabled = false;
    }

    public override void Destroy() {
        _wallCollider.enabled = true;
        base.Destroy();
    }

    /// <summary>
    /// Damage is dropped without notice when the damager is not a live pickupable or its owner id
    /// maps to no live player.
    /// </summary>
    public override void Damage(float damage, IBase damager) {
        IPickupable damagerObject = damager as IPickupable;
        if (damagerObject.IsNullOrDestroyed()) {
            return;
        }

        IPlayer damagerPlayer = PlayerUtilities.GetPlayerFromId(damagerObject.OwnerId);
        if (damagerPlayer.IsNullOrDestroyed()) {
            return;
        }

        if (!_doorConnector.IsValid) {
            Prinelix.UI.LocalizedNotification.Post(damagerPlayer, Prinelix.UI.NotificationPriority.Low, 4.0f, "CONSTRUCTING_NTF_CANT_DESTROY_SUPPORTS_DOOR_DESC");

            return;
        }

        base.Damage(damage, damager);
    }
}
