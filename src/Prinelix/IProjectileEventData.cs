/*
 * Data for a projectile event: its world position and the physic material involved.
 */
using UnityEngine;

namespace Prinelix
{
    public interface IProjectileEventData
    {
        Vector3 Position { get; }
        PhysicMaterial Material { get; }
    }
}
