/*
 * Keeps a process-wide list of multiplayer storage references that can be looked up by MiniGuid,
 * and defines a storage slot holding a list of objects with a crafting type. Slots compare by
 * their fixed index by default, or by object count through QuantityComparer. Linking a storage
 * also subscribes its OnDisconnect to player disconnect events until it is unlinked.
 */
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix;
using Prinelix.Serialization.Json;
using Renmelia;
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Utilities;

namespace Prinelix
{
  public static class StorageRegistry
  {
    private static List<IMultiplayerStorageReference> _allStorages = new List<IMultiplayerStorageReference>();

    public static void Link(IMultiplayerStorageReference slotStorage)
    {
      // The duplicate check keeps a storage from being listed twice and from getting a second
      // disconnect listener.
      if (!_allStorages.Contains(slotStorage))
      {
        _allStorages.Add(slotStorage);
        EventManager.AddListener<PlayerDisconnectedEvent>(slotStorage.OnDisconnect);
      }
    }

    public static void Unlink(IMultiplayerStorageReference slotStorage)
    {
      _allStorages.Remove(slotStorage);
      EventManager.RemoveListener<PlayerDisconnectedEvent>(slotStorage.OnDisconnect);
    }

    public static IMultiplayerStorageReference Get(MiniGuid referenceId)
    {
      // The id is passed to the predicate as a separate argument rather than captured by the
      // lambda.
      return _allStorages.FirstOrDefault_NonAlloc(
        (slotStorage, id) => slotStorage.ReferenceId.Equals(id), 
        referenceId);
    }
  }

  public class StorageSlot<TStoredType> : IComparable<StorageSlot<TStoredType>>
  {
    private readonly int _index;

    public IList<TStoredType> Objects => _objects;
    private List<TStoredType> _objects = new List<TStoredType>();
    public CraftingType CraftingType { get; set; } = CraftingType.Empty;

    public StorageSlot(int index)
    {
      _index = index;
    }

    /// <summary>
    /// A null other sorts before this slot; otherwise slots order by index, so index 2 against
    /// index 5 gives -1.
    /// </summary>
    public int CompareTo(StorageSlot<TStoredType> other)
    {
      if (other == null)
        return 1;
      if (_index > other._index)
        return 1;
      if (_index < other._index)
        return -1;
      return 0;
    }

    public class QuantityComparer : IComparer<StorageSlot<TStoredType>>
    {
      public int Compare(StorageSlot<TStoredType> a, StorageSlot<TStoredType> b)
      {
        if (b == null || b.Objects == null)
          return 1;

        // Fewer objects sort first, so a slot with 3 objects against one with 5 gives -1.
        if (a.Objects.Count > b.Objects.Count)
          return 1;

        if (a.Objects.Count < b.Objects.Count)
          return -1;

        return 0;
      }
    }

    public static QuantityComparer QuantityComparison { get; } = new QuantityComparer();
  }
}
