/*
 * Keeps a pile's instanced mesh drawing in step with its slot storage. When the first item is
 * pushed successfully, the renderer is given the mesh data for that item's crafting type; after
 * that every push or pop sets DrawCount to the stored count. For example, three pushes give counts
 * 1, 2 and 3, and one pop then draws 2.
 */
using Prinelix.Crafting;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Rendering
{
    public class PileRendering : MonoBehaviour
    {
        [SerializeField] private ConstructionObject_ITEM_PILE _pile;
        [SerializeField] private InstancingData _instancingData;
        [SerializeField] private InstancedMeshRenderer _renderer;
        public InstancedMeshRenderer Renderer => _renderer;

        public void Initialize(CraftingType craftingType)
        {
            var data = _instancingData.GetInstancingData(craftingType);
            _renderer.SetData(data);
        }

        private void Awake()
        {
            _pile.SlotStorage.Pushed += Storage_Pushed;
            _pile.SlotStorage.Popped += Storage_Popped;
        }

        private void OnDestroy()
        {
            _pile.SlotStorage.Pushed -= Storage_Pushed;
            _pile.SlotStorage.Popped -= Storage_Popped;
        }

        private void Storage_Pushed(IPickupable obj, bool success)
        {
            if (success == false)
                return;

            int count = _pile.SlotStorage.GetStoredCount();
            if (count == 1)
            {
                Initialize(obj.CraftingType);
            }
            _renderer.DrawCount = count;
        }

        private void Storage_Popped(IPickupable obj)
        {
            _renderer.DrawCount = _pile.SlotStorage.GetStoredCount();
        }
    }
}
