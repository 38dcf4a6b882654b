/*
 * Contract for items reloaded with a pickupable, which CanReloadWith can check first, and the
 * animation used.
 */
using UnityEngine;

namespace Prinelix
{
    public interface IReloadable
    {
        AnimationType ReloadAnimation { get; }

        bool Reloaded { get; }

        bool CanReloadWith(IPickupable pickupable);

        void Reload(IPickupable pickupable);
    }
}
