/*
 * Button for one crafting subcategory in the crafting menu. It shows that subcategory's sprite and
 * raises events for click, selection, deselection, and pointer enter and leave. Initialize must
 * run before use: it stores the subcategory, copies its Name for matching, and borrows a sprite
 * from SpriteDictionary, which OnDestroy returns. Clicks carry the subcategory, not the button.
 */
namespace Prinelix.UI.Crafting
{
    using Prinelix.Crafting;
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class TMPCraftingSubcategoryButtonViewAdapter : UButtonViewAdapter,  ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public event Action<TMPCraftingSubcategoryButtonViewAdapter, PointerEventData> MouseEnter;
        protected virtual void OnMouseEnter(TMPCraftingSubcategoryButtonViewAdapter sender, PointerEventData eventData)
        {
            MouseEnter?.Invoke(sender, eventData);
        }

        public event Action<TMPCraftingSubcategoryButtonViewAdapter, PointerEventData> MouseLeave;
        protected virtual void OnMouseLeave(TMPCraftingSubcategoryButtonViewAdapter sender, PointerEventData eventData)
        {
            MouseLeave?.Invoke(sender, eventData);
        }

        public event Action<TMPCraftingSubcategoryButtonViewAdapter> Deselected;
        protected virtual void OnDeselected(TMPCraftingSubcategoryButtonViewAdapter sender)
        {
            Deselected?.Invoke(this);
        }

        public UImageViewAdapter Image;

        private CraftingSubcategory _subcategory;
        public CraftingSubcategory Subcategory
        {
            get
            {
                return _subcategory;
            }
        }

        private string _name;
        public string Name => _name;

        private Sprite _imageSpriteResource = null;

        /// <summary>
        /// The sprite is looked up by the subcategory's Name, and
        /// CrafterMenuPresenter.GetSubcategoryButton compares against that same Name.
        /// </summary>
        public void Initialize(CraftingSubcategory subcategory)
        {
            _subcategory = subcategory;
            _name = _subcategory.Name;
            _imageSpriteResource = SpriteDictionary.GetSprite(_subcategory.Name);
            Image.Sprite = _imageSpriteResource;
        }

        /// <summary>
        /// Returns the borrowed sprite and removes all subscribers to this class's events before
        /// the base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            SpriteDictionary.ReturnSprite(_imageSpriteResource);
            MouseEnter = null;
            MouseLeave = null;
            Deselected = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Raises Click with the Subcategory as sender; the menu presenter casts that sender to
        /// CraftingSubcategory.
        /// </summary>
        public override void PerformClick()
        {
            OnClick(Subcategory);
        }

        /// <summary>
        /// Unity's event system calls these handlers on focus and pointer changes, and each one
        /// passes this button as the sender.
        /// </summary>
        void ISelectHandler.OnSelect(BaseEventData eventData)
        {
            OnSelected(this);
        }

        void IDeselectHandler.OnDeselect(BaseEventData eventData)
        {
            OnDeselected(this);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            OnMouseEnter(this, eventData);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            OnMouseLeave(this, eventData);
        }
    }
}
