/*
 * Extension methods that manage an IPhysical's Rigidbody: switching it between kinematic and
 * dynamic under owner rules, filling it from saved JSON, adding one when missing, and removing it.
 * Every method returns quietly for a null or destroyed object. All of them except CheckRigidbody
 * also return when no Rigidbody is present.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
    public static class IPhysicalMixins
    {
        public static void InitializeKinematic(this IPhysical physical, bool isKinematic, bool isOwner)
        {
            if (physical.IsNullOrDestroyed() || physical.rigidbody == null)
            {
                return;
            }

            // While the object is still loading, the body is stopped and held kinematic, whatever
            // isKinematic asks for.
            if (physical.gameObject.IsLoading())
            {
                physical.rigidbody.velocity = Vector3.zero;
                physical.SetKinematic(true, isOwner);
            }
            else
            {
                physical.SetKinematic(isKinematic, isOwner);
            }
        }

        public static void SetKinematic(this IPhysical physical, bool kinematic, bool isOwner = true)
        {
            if (physical.IsNullOrDestroyed() || physical.rigidbody == null)
            {
                return;
            }

            // Only the owner simulates physics. A non-owner's body is kinematic even when
            // kinematic is false, so (false, false) gives true.
            kinematic |= !isOwner;

            // Kinematic bodies cannot use the continuous modes, so any non-discrete mode is
            // swapped for ContinuousSpeculative before isKinematic is set.
            if (kinematic && physical.rigidbody.collisionDetectionMode != CollisionDetectionMode.Discrete)
            {
                physical.rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
            }

            physical.rigidbody.useGravity = !kinematic;
            physical.rigidbody.isKinematic = kinematic;

            // When the body turns dynamic again, it takes back the collision mode configured on
            // the object.
            if (!kinematic)
            {
                physical.rigidbody.collisionDetectionMode = physical.CollisionDetectionMode;
            }
        }

        public static void LoadRigidbody(this IPhysical physical, JObject data)
        {
            if (physical.IsNullOrDestroyed() || physical.rigidbody == null)
            {
                return;
            }

            JObject field = data.GetField("Rigidbody");

            // Data with no Rigidbody field leaves the body unchanged.
            if (field != null)
            {
                JSerializer.DeserializeInto(field, physical.rigidbody);
            }
        }

        public static void CheckRigidbody(this IPhysical physical, bool IsOwner)
        {
            if (physical.IsNullOrDestroyed() || physical.rigidbody != null)
            {
                return;
            }

            Rigidbody rigidbody = physical.gameObject.AddComponent<Rigidbody>();

            // A body newly added on a non-owner starts kinematic, which matches the owner rule in
            // SetKinematic.
            if (!IsOwner)
            {
                rigidbody.isKinematic = true;
            }
        }

        public static void RemoveRigidbody(this IPhysical physical, bool IsOwner)
        {
            if (physical.IsNullOrDestroyed() || physical.rigidbody == null)
            {
                return;
            }

            physical.rigidbody.Destroy();
        }
    }
}
