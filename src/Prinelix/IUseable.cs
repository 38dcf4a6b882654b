/*
 * Contract for usable items that can be used on their own or on another object. Each has use
 * flags, using constraints, a description per target and a Used event.
 */
using Prinelix;
using UnityEngine;

namespace Prinelix
{
    public interface IUseable : IAnimatablePrimary, IBase, IHasCraftingType
    {
        bool CanUse { get; set; }
        bool CanUseOnObjects { get; set; }
        bool SingleUse { get; }

        UsingConstraint UsingConstraints { get; }

        void Use();

        void UseOnObject(IBase obj);

        string GetUsingDescription(IBase obj);

        BaseActionUnityEvent Used { get; }
    }
}
