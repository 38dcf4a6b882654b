/*
 * Extension helpers: one applies a layer to a transform and its whole hierarchy, and the other
 * tells whether a pickupable is a DummyPickupable.
 */
using UnityEngine;

namespace Prinelix
{
    public static class BaseExtensions
    {
        public static void SetLayerRecursively(this Transform transform, int layer)
        {
            // Objects already on the projectile layer keep that layer, but their children are
            // still visited.
            if (transform.gameObject.layer != Layers.PROJECTILES)
            {
                transform.gameObject.layer = layer;
            }

            foreach (Transform child in transform)
            {
                child.SetLayerRecursively(layer);
            }
        }
    }

    public static class IPickupable_Extensions
    {
        public static bool IsDummy(this IPickupable pickupable)
        {
            return pickupable is Crafting.DummyPickupable;
        }
    }
}
