/*
 * Implements ICheckBounds by logging an error on every call and reporting each position as out of
 * bounds.
 */
using UnityEngine;

namespace Prinelix
{
    public class NullCheckBounds : NullObject<NullCheckBounds>, ICheckBounds
    {
        public bool InBounds(Vector3 position)
        {
            Debug.LogError("NullCheckBounds::InBounds:: Not implemented.");

            return false;
        }
    }
}
