/*
 * Immutable value that carries a projectile event's hit position and physic material for
 * IProjectileEventData consumers.
 */
using UnityEngine;

namespace Prinelix
{
   public struct ProjectileEventDataVal : IProjectileEventData
   {
      public Vector3 Position { get; }
      public PhysicMaterial Material { get; }

      public ProjectileEventDataVal(Vector3 position, PhysicMaterial material)
      {
         Position = position;
         Material = material;
      }
   }
}
