// The null or destroyed test and the safe destroys, called by name (the same rules as BravaNia).
using UnityEngine;

namespace Prinelix.Utilities
{
    public static class PrinelixTeam
    {
        public static bool IsNullOrDestroyed(object obj) => BravaNia.IsNullOrDestroyed(obj);

        public static bool IsValid(object obj) => BravaNia.IsValid(obj);

        public static void Destroy<T>(T obj) where T : Object => BravaNia.Destroy(obj);

        public static void DestroyImmediate(Object obj) => BravaNia.DestroyImmediate(obj);

        public static void DestroyAllChildren(Transform transform) => BravaNia.DestroyAllChildren(transform);

        public static void DestroyAllChildrenImmediate(Transform transform) => BravaNia.DestroyAllChildrenImmediate(transform);
    }
}
