/*
 * Asset mapping each crafting type to its serialized instanced mesh data; a type with no entry
 * yields null. Serializing the dictionary relies on Odin's serialized ScriptableObject base.
 */
using System.Collections.Generic;
using Prinelix.Crafting;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Prinelix.Rendering
{
    [CreateAssetMenu(menuName = "Prinelix Team/Instancing Data Asset")]
    public class InstancingData : SerializedScriptableObject
    {
        [SerializeField] private Dictionary<CraftingType, SerializedInstancedMeshData> _data;

        public IInstancedMeshData GetInstancingData(CraftingType craftingType)
        {
            if (_data.TryGetValue(craftingType, out var data))
            {
                return data;
            }
            return null;
        }
    }
}
