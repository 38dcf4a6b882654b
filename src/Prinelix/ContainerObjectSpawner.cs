/*
 * Inspector data for spawn points inside a container: each slot has a transform, candidate prefabs
 * with a rarity value, and a hidden occupied flag used at runtime.
 */
using UnityEngine;

namespace Prinelix
{
    public class ContainerObjectSpawner : MonoBehaviour
    {
        [SerializeField]
        private Slot[] _objectSlots;
        public Slot[] objectSlots { get { return _objectSlots; } }


        [System.Serializable]
        public class Slot
        {
            public Transform slot;
            public SlotItem[] items;

            [HideInInspector]
            public bool occupied;
        }


        [System.Serializable]
        public class SlotItem
        {
            public GameObject prefab;
            public float rarity;
        }
    }
}
