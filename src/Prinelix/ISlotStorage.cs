/*
 * Multiplayer storage whose contents sit in slots, which can be enumerated in an optional comparer
 * order and counted by SlotCount.
 */
using Renmelia;
using System.Collections.Generic;

namespace Prinelix
{
    public interface ISlotStorage<TStoredType> : IMultiplayerStorage<TStoredType>
    {
        IEnumerable<StorageSlot<TStoredType>> GetSlots(IComparer<StorageSlot<TStoredType>> comparer = null);

        int SlotCount { get; }

    }
}
