/*
 * Abstract view contract for the crafter menu, exposing canvas groups, scroll views, labels and
 * category buttons as view adapter interfaces, plus lists of the subcategory and combination
 * buttons it has spawned. Implementations create and destroy those buttons and link directional
 * navigation between them in SetNavigation. TMPCrafterMenuViewAdapter does this with Unity
 * objects, and NullCrafterMenuViewAdapter stands in with inert values.
 */
using System.Collections.Generic;
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix.UI.Crafting
{
    public abstract class CrafterMenuViewAdapterBase : ViewAdapterBase
    {
        public abstract ICanvasGroupViewAdapter CanvasGroup { get; }
        public abstract ICanvasGroupViewAdapter CategoryCanvasGroup { get; }
        public abstract ICanvasGroupViewAdapter CombinationsCanvasGroup { get; }
        public abstract IScrollviewViewAdapter Scrollview { get; }
        public abstract IScrollviewViewAdapter SubcategoriesScrollview { get; }
        public abstract ILabelViewAdapter CategoryLabel { get; }
        public abstract IGameObjectViewAdapter InfoContainer { get; }
        public abstract ILabelViewAdapter InfoLabel { get; }
        public abstract ITransformViewAdapter CategoryButtonContainer { get; }
        public abstract ILabelButtonViewAdapter NextCategoryButton { get; }
        public abstract ILabelButtonViewAdapter PreviousCategoryButton { get; }
        public abstract Texture2D BlurMaskTexture { get; }

        public abstract IList<TMPCraftingSubcategoryButtonViewAdapter> SubcategoryButtons { get; }
        public abstract IList<CombinationButtonPresenter> CombinationButtons { get; }

        public abstract TMPCraftingSubcategoryButtonViewAdapter CreateSubcategoryButton();
        public abstract CombinationButtonPresenter CreateCombinationButton();
        public abstract void DestroySubcategoryButtons();
        public abstract void DestroyCombinationButtons();
        /// <summary>
        /// Links the buttons that exist when it is called, so the button lists should be filled
        /// first.
        /// </summary>
        public abstract void SetNavigation(CraftingSubcategory currentSubcategory);
    }
}
