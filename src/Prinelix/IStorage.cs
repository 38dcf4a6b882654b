/*
 * Generic storage contract. Players reserve and open the storage. Items are pushed after an
 * optional CanPush check, then popped, selected or looked up by type, crafting type or reference
 * id. Events report selection, pop, push, open and close.
 */
using Prinelix.Crafting;
using Renmelia;
using System;
using System.Collections.Generic;

namespace Prinelix
{
    public interface IStorage<TStoredType>
    {
        string Name { get; }
        bool IsOpened { get; }
        LoadState LoadState { get; }

        IEnumerable<TStoredType> GetStored();

        void ReserveFor(int playerId);

        void Open(int playerId);

        void Close();

        /// <summary>
        /// When the notification argument is omitted, it defaults to true.
        /// </summary>
        bool CanPush(TStoredType obj, bool notification = true);

        bool Push(TStoredType obj);

        void Pop(TStoredType obj);

        void PopNext(TStoredType obj);

        bool Has(TStoredType obj);

        void Select(TStoredType obj);

        /// <summary>
        /// The class constraint on these Get overloads lets them return null.
        /// </summary>
        T Get<T>() where T : class, TStoredType;
        T Get<T>(CraftingType craftingType) where T : class, TStoredType;
        T Get<T>(MiniGuid referenceId) where T : class, TStoredType;

        event Action<TStoredType> SelectionChanged;
        event Action<TStoredType> Popped;
        event Action<TStoredType, bool> Pushed;
        event Action Opened;
        event Action Closed;
    }
}
