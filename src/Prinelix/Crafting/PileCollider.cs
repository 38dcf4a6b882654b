/*
 * Keeps a box collider sized to the visible contents of an item pile. Awake subscribes to the
 * push, pop and close events of the pile's slot storage, and OnDestroy unsubscribes. Each relevant
 * event asks the pile renderer for the bounds that match the current stored count and copies their
 * size and center onto the collider. While the storage is open, pushes and pops are ignored, and a
 * single recalculation happens when it closes.
 */
using Prinelix.Rendering;
using UnityEngine;

namespace Prinelix.Crafting
{
    [RequireComponent(typeof(BoxCollider))]
    public class PileCollider : MonoBehaviour
    {
        [SerializeField] private ConstructionObject_ITEM_PILE _pile;
        [SerializeField] private BoxCollider _collider;
        [SerializeField] private PileRendering _rendering;

        private void Awake()
        {
            _pile.SlotStorage.Pushed += SlotStorage_Pushed;
            _pile.SlotStorage.Popped += SlotStorage_Popped;
            _pile.SlotStorage.Closed += SlotStorage_Closed;
        }
        private void OnDestroy()
        {
            if (_pile == null)
            {
                    return;
            }

            _pile.SlotStorage.Pushed -= SlotStorage_Pushed;
            _pile.SlotStorage.Popped -= SlotStorage_Popped;
            _pile.SlotStorage.Closed -= SlotStorage_Closed;
        }

        private void SlotStorage_Pushed(IPickupable obj, bool success)
        {
            // A rejected push is ignored and the collider keeps its current size.
            if (!success)
            {
                return;
            }

            // Changes made while the storage is open are caught up by the one recalculation in
            // SlotStorage_Closed.
            if (_pile.SlotStorage.IsOpened)
            {
                return;
            }

            RecalculateColliderBounds();
        }
        private void SlotStorage_Popped(IPickupable obj)
        {
            if (_pile.SlotStorage.IsOpened)
            {
                return;
            }

            RecalculateColliderBounds();
        }
        private void SlotStorage_Closed()
        {
            RecalculateColliderBounds();
        }

        private void RecalculateColliderBounds()
        {
            // The bounds come from the renderer for the given item count, so the collider follows
            // the drawn pile rather than the pile's capacity.
            Bounds bounds = _rendering.Renderer.GetBounds(_pile.SlotStorage.GetStoredCount());
            _collider.size = bounds.size;
            _collider.center = bounds.center;
        }
    }
}
