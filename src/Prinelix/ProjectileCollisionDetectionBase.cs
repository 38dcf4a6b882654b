/*
 * Abstract ScriptableObject for pluggable projectile ray tests that report a hit through hitInfo.
 */
using UnityEngine;

namespace Prinelix
{
   public abstract class ProjectileCollisionDetectionBase : ScriptableObject
   {
      public abstract bool CheckCollisions(Ray ray, out RaycastHit hitInfo, float distance, int layermask);
   }
}
