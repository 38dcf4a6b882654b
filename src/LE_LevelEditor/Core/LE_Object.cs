// The map editor's placeable object: a prefab that a map can hold, known by its prefab id.
using UnityEngine;

namespace LE_LevelEditor.Core
{
    /// <summary>
    /// Marks a prefab as placeable in the map editor. Id is the prefab id written to and read from
    /// a map's object data; when none is set, the SaveablePrefab on the object gives it.
    /// </summary>
    public class LE_Object : MonoBehaviour
    {
        [SerializeField]
        private uint _id;

        public uint Id
        {
            get
            {
                if (_id == 0)
                {
                    SaveablePrefab prefab = GetComponent<SaveablePrefab>();
                    if (prefab != null)
                    {
                        _id = prefab.PrefabId;
                    }
                }
                return _id;
            }
        }
    }
}
