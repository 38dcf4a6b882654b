/*
 * Reparents an object by detaching its Unity parent, storing the new target in TransformParent,
 * and then calling Parent on it.
 */
using UnityEngine;

namespace Prinelix
{
    public static class IBaseMixins
    {
        public static void ParentTo(this IBase obj, Transform transform)
        {
            obj.transform.parent = null;
            obj.TransformParent = transform;
            obj.Parent();
        }
    }
}
