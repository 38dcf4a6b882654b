/*
 * Null-object version of the crafter menu view: one shared instance whose properties return shared
 * null adapters, Unity's built-in black texture and empty lists, and whose button methods only log
 * an error. Code holding a menu view can call it without null checks, but any request to create a
 * button returns null.
 */
using System.Collections.Generic;
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix.UI.Crafting
{
    public class NullCrafterMenuViewAdapter : CrafterMenuViewAdapterBase
    {
        /// <summary>
        /// Single shared instance; the class has no fields of its own, so every user sees the same
        /// values.
        /// </summary>
        public static NullCrafterMenuViewAdapter Instance { get; } = new NullCrafterMenuViewAdapter();

        public override ICanvasGroupViewAdapter CanvasGroup => NullViewAdapter<NullCanvasGroupViewAdapter>.Instance;
        public override ICanvasGroupViewAdapter CategoryCanvasGroup => NullViewAdapter<NullCanvasGroupViewAdapter>.Instance;
        public override ICanvasGroupViewAdapter CombinationsCanvasGroup => NullViewAdapter<NullCanvasGroupViewAdapter>.Instance;
        public override IScrollviewViewAdapter Scrollview => NullScrollviewViewAdapter.Instance;
        public override IScrollviewViewAdapter SubcategoriesScrollview => NullScrollviewViewAdapter.Instance;
        public override ILabelViewAdapter CategoryLabel => NullViewAdapter<NullLabelViewAdapter>.Instance;
        public override IGameObjectViewAdapter InfoContainer => NullObject<NullGameObjectViewAdapter>.Instance;
        public override ILabelViewAdapter InfoLabel => NullViewAdapter<NullLabelViewAdapter>.Instance;
        public override ITransformViewAdapter CategoryButtonContainer => NullObject<NullTransformViewAdapter>.Instance;
        public override ILabelButtonViewAdapter NextCategoryButton => NullLabelButtonViewAdapter.Instance;
        public override ILabelButtonViewAdapter PreviousCategoryButton => NullLabelButtonViewAdapter.Instance;
        /// <summary>
        /// Unity's shared built-in texture, so callers must not modify or destroy it.
        /// </summary>
        public override Texture2D BlurMaskTexture => Texture2D.blackTexture;
        /// <summary>
        /// A new empty list on each read, so items a caller adds are not seen by the next read.
        /// </summary>
        public override IList<TMPCraftingSubcategoryButtonViewAdapter> SubcategoryButtons => new List<TMPCraftingSubcategoryButtonViewAdapter>();
        public override IList<CombinationButtonPresenter> CombinationButtons => new List<CombinationButtonPresenter>();

        /// <summary>
        /// Only logs; no navigation is set.
        /// </summary>
        public override void SetNavigation(CraftingSubcategory currentSubcategory)
        {
            Debug.LogError("NullCrafterMenuViewAdapter::SetNavigation:: Not implemented.");
        }

        /// <summary>
        /// Callers receive null and must check the result before using it.
        /// </summary>
        public override TMPCraftingSubcategoryButtonViewAdapter CreateSubcategoryButton()
        {
            Debug.LogError("NullCrafterMenuViewAdapter::CreateSubcategoryButton:: Not implemented.");
            return null;
        }

        public override CombinationButtonPresenter CreateCombinationButton()
        {
            Debug.LogError("NullCrafterMenuViewAdapter::CreateCombinationButton:: Not implemented.");
            return null;
        }

        public override void DestroySubcategoryButtons()
        {
            Debug.LogError("NullCrafterMenuViewAdapter::DestroySubcategoryButtons:: Not implemented.");
        }

        public override void DestroyCombinationButtons()
        {
            Debug.LogError("NullCrafterMenuViewAdapter::DestroyCombinationButtons:: Not implemented.");
        }
    }
}
