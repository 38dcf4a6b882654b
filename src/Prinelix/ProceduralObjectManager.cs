/*
 * Holds generation data set in the scene for procedural objects: one ZoneObjects set for shelters,
 * ZoneObjects lists grouped by biome type and by name, and a prefab reference. Nothing in this
 * code reads or changes that data.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Prinelix
{
    [System.Serializable]
    public class BiomeCategory
    {
        public Zone.BiomeType Biome;
        public List<ZoneObjects> ProceduralObjects;
    }

    [System.Serializable]
    public class ObjectCategory
    {
        public string Name;
        public List<ZoneObjects> ProceduralObjects;
    }

    public class ProceduralObjectManager : MonoBehaviour
    {
        #region Members
        // Prefabs
        public GameObject WolliePrefab;

        // Generation
        [SerializeField]
        private ZoneObjects _sheltersGeneration;

        [SerializeField]
        private List<BiomeCategory> _biomeGeneration;

        [SerializeField]
        private List<ObjectCategory> _objectGeneration;
        #endregion


        #region Properties
        public ZoneObjects SheltersGeneration => _sheltersGeneration;
        /// <summary>
        /// Returns the serialized list itself, so callers that add or remove entries change this
        /// component's data.
        /// </summary>
        public IList<BiomeCategory> BiomeGeneration => _biomeGeneration;
        public IList<ObjectCategory> ObjectGeneration => _objectGeneration;
        #endregion
    }
}
