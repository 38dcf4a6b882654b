/*
 * Contract for spear targets that yield a killable speared instance with physics and pickup views.
 * Local fauna get their own hit check, release and prefab id members.
 */
using Prinelix;
using UnityEngine;

namespace Prinelix
{
    public interface ISpearable
    {
        InteractiveType Type { get; }
        bool CanSpear { get; }

        ISpearedInstance GetSpearedInstance(Vector3 position);

        bool IsLocalFauna { get; }
        bool LocalFaunaCheckHit(Vector3 postion);
        void LocalFaunaRelease();
        uint LocalFaunaSpearedInstancePrefabId { get; }
    }

    public interface ISpearedInstance : IKillable
    {
        IPhysical PhysicsObject { get; }
        IPickupable PickupableObject { get; }
    }
}
