/*
 * Wraps Unity physics queries to return components of type T found on the colliders they hit.
 * Overlap, sphere-cast and ray-cast variants each make one Physics query and take GetComponent<T>
 * from each hit collider; list-returning variants skip colliders without T and drop duplicates,
 * since several colliders can share one component. Single-result and bool variants look only at
 * the hit their query returns, while GetComponentsInSphere_MinAlloc writes into caller-owned
 * buffers instead of allocating lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Utilities
{
    public static class PrinelixPhysics
    {
        public static IList<T> GetComponentsInBounds<T>(Collider[] colliders, int layermask) where T : Component
        {
            List<T> output = new List<T>();

            // The colliders need to be of the same object or they won't intersect, which is expected.
            for (int i = 0; i < colliders.Length; i++)
            {
                Collider collider = colliders[i];

                // get the corner points of bounds
                Vector3 min = collider.bounds.min;
                Vector3 max = collider.bounds.max;

                // Find the diagonal distance between corners
                float diagDist = (min - max).magnitude * Mathf.Sqrt(2) * 0.5f;

                // Doing this is faster than using OverlapBoxNonAlloc.
                Collider[] results = Physics.OverlapSphere(collider.bounds.center, diagDist, layermask);
                for (int k = 0; k < results.Length; k++)
                {
                    // The sphere over-selects, so only colliders whose axis-aligned bounds overlap
                    // this one are kept; an input collider on the mask matches itself.
                    if (collider.bounds.Intersects(results[k].bounds))
                    {
                        var comp = results[k].GetComponent<T>();
                        if (comp != null && !output.Contains(comp))
                            output.Add(comp);
                    }
                }

            }

            return output;
        }

        public static IList<T> GetComponentsInSphere<T>(this Vector3 position, float radius, int layermask) where T : Component
        {
            // UseGlobal follows the project-wide setting for whether triggers are hit.
            var overlaps = Physics.OverlapSphere(position, radius, layermask, QueryTriggerInteraction.UseGlobal);
            List<T> output = new List<T>();

            foreach(var col in overlaps)
            {
                var comp = col.GetComponent<T>();
                if(comp != null && !output.Contains(comp))
                    output.Add(comp);
            }
            return output;
        }

        public static int GetComponentsInSphere_MinAlloc<T>(Vector3 position, float radius, int layermask, Collider[] colliders, T[] results) where T : Component
        {
            if (results == null || results.Length <= 0 || colliders == null || colliders.Length <= 0)
            {
                return 0;
            }

            // If the OverlapSphereNonAlloc initially fails, then cancel and move on. No use retrying every frame
            int overlaps = Physics.OverlapSphereNonAlloc(position, radius, colliders, layermask);
            if (overlaps > 0)
            {
                int resultCount = 0;
                for (int i = 0; i < overlaps; i++)
                {
                    var comp = colliders[i].GetComponent<T>();
                    if (comp != null)
                    {
                        bool shouldAdd = true;
                        for (int k = 0; k < resultCount; k++)
                        {
                            if (results[k] == comp) // Just check reference instead of ID, its faster
                            {
                                // Already found this component, so we don't need to add it again.
                                shouldAdd = false;
                            }
                        }

                        if (shouldAdd)
                        {
                            // Only the first returned count of results is written by this call;
                            // slots past it may still hold components from earlier calls. Example:
                            // with two result slots and three distinct components found, the loop
                            // stops at 2 and returns 2.
                            results[resultCount] = comp;
                            resultCount++;
                            if (resultCount >= results.Length)
                            {
                                break; // Break out of for loop and return resultCount
                            }
                        }

                    }

                }
                return resultCount;
            }

            return 0;
        }

        public static T GetComponentSphereCast<T>(Ray ray, float radius, float distance, int layermask) where T : Component
        {
            if (Physics.SphereCast(ray, radius, out RaycastHit hit, distance, layermask))
            {
                // Only the nearest hit is checked; if that collider lacks T the result is null
                // even when a farther hit has it.
                return hit.collider.GetComponent<T>();
            }
            else
            {
                return null;
            }
        }

        public static IList<T> GetComponentSphereCastAll<T>(Ray ray, float radius, float distance, int layermask) where T : Component
        {
            var hits = Physics.SphereCastAll(ray, radius, distance, layermask);
            List<T> output = new List<T>();

            foreach( var hit in hits)
            {
                var comp = hit.collider.GetComponent<T>();
                if(comp != null && !output.Contains(comp))
                    output.Add(comp);
            }
            return output;
        }

        public static T GetComponentRaycast<T>(Ray ray, float distance, int layermask, RaycastHitGetBody getBody = RaycastHitGetBody.Collider) where T : Component
        {
            if (Physics.Raycast(ray, out RaycastHit hit, distance, layermask))
            {
                // getBody defines whether we check for a Rigidbody first, or the Collider first.
                if (getBody == RaycastHitGetBody.Rigidbody && hit.rigidbody != null)
                    return hit.rigidbody.GetComponent<T>();
                else
                    return hit.collider.GetComponent<T>();
            }
    
            return null;
        }

        public static T GetComponentRaycastAll<T>(Ray ray, float distance, int layermask) where T : Component
        {
            var hits = Physics.RaycastAll(ray, distance, layermask);
            // Returns the first match in the order Physics.RaycastAll reports hits, which is not
            // guaranteed to be nearest first.
            foreach (var hit in hits)
            {
                var comp = hit.collider.GetComponent<T>();
                if (comp != null)
                {
                    return comp;
                }
            }
            return null;
        }

        public static IList<T> GetComponentsRaycastAll<T>(Ray ray, float distance, int layermask) where T : Component
        {
            var hits = Physics.RaycastAll(ray, distance, layermask);
            // Unlike the other list queries this returns null, not an empty list, when nothing is
            // hit, so callers must check for null.
            if(hits == null || hits.Length == 0)
                return null;

            List<T> output = new List<T>();

            foreach (var hit in hits)
            {
                var comp = hit.collider.GetComponent<T>();

                if (comp != null && !output.Contains(comp))
                    output.Add(comp);
            }
            return output;
        }

        public static bool CheckComponentInSphere<T>(Vector3 position, float radius, int layermask) where T : Component
        {
            var colliders = Physics.OverlapSphere(position, radius, layermask);
            foreach (var col in colliders)
            {
                // Uses Unity's object-to-bool test, true when a component was found, and stops at
                // the first one.
                if (col.GetComponent<T>())
                    return true;
            }
            return false;
        }

        public static bool CheckComponentRaycast<T>(Ray ray, float distance, int layermask) where T : Component
        {
            // Only the nearest hit counts, as in the ray cast that returns a component.
            if (Physics.Raycast(ray, out RaycastHit hit, distance, layermask) && hit.collider.GetComponent<T>())
            {
                return true;
            }
            return false;
        }

        public static bool CheckComponentSpherecast<T>(Ray ray, float radius, float distance, int layermask) where T : Component
        {
            // Same nearest-hit rule for a swept sphere.
            if (Physics.SphereCast(ray, radius, out var hit, distance, layermask) && hit.collider.GetComponent<T>())
            {
                return true;
            }
            return false;
        }

    }
}
