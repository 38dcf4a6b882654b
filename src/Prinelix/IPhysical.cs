/*
 * Contract for objects that expose a Unity Rigidbody and can have their physics turned on and off.
 */
using Prinelix;
using UnityEngine;

namespace Prinelix
{
    public interface IPhysical : IBase, IHasCraftingType
    {
        Rigidbody rigidbody { get; }

        bool IsKinematic { get; }

        CollisionDetectionMode CollisionDetectionMode { get; set; }

        void EnablePhysics();

        void DisablePhysics();
    }
}
