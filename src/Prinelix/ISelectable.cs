/*
 * Contract for base objects that carry a crafting type and a Selecting component.
 */
using Prinelix;
using UnityEngine;

namespace Prinelix
{
    public interface ISelectable : IBase, IHasCraftingType
    {
        Selecting Selecting { get; }
    }
}
