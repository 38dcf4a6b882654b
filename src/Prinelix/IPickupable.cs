/*
 * Contract for items a player can pick up, hold, store and use in crafting, tracking the current
 * and previous owner ids and raising PickedUp.
 */
using System;
using UnityEngine;

namespace Prinelix
{
    public interface IPickupable : IAnimatablePrimary, ICraftingDisplayableStorable, IStorable, ICraftingMaterial, IBase, ISaveablePrefab
    {
        bool CanPickUp { get; set; }

        bool IsPickedUp { get; set; }

        Vector3 LocalHoldingPosition { get; }

        Vector3 LocalHoldingRotation { get; }

        int OwnerId { get; }
        int PreviousOwnerId { get; }

        /// <summary>
        /// Takes the IPlayer itself, while OwnerId and PreviousOwnerId hold plain int ids.
        /// </summary>
        void SetOwner(IPlayer player);

        void Hold(bool holding);

        void SetLOD(int level);

        event Action<IPickupable> PickedUp;
    }
}
