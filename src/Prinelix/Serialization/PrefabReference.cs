/*
 * Holds a saveable prefab together with a path and a numeric id, with no behaviour of its own.
 */
using UnityEngine;

namespace Prinelix.Serialization
{
    public class PrefabReference
    {
        public SaveablePrefab Prefab;
        public string Path;
        public uint Id;
    }
}
