/*
 * Abstract view contract for a crafting combination button, exposing its labels, state icons,
 * canvas group and button, a prefab and container for material entries, and a craftsmanship level
 * display; UCombinationButtonViewAdapter fills it from serialized references.
 */
namespace Prinelix.UI.Crafting
{
    public abstract class CombinationButtonViewAdapterBase : ViewAdapterBase
    {
        public abstract ILabelViewAdapter NameLabel { get; }
        public abstract IImageViewAdapter Icon { get; }
        public abstract IImageViewAdapter LockedIcon { get; }
        public abstract IImageViewAdapter CraftedIcon { get; }

        public abstract ICanvasGroupViewAdapter CanvasGroup { get; }
        public abstract IButtonViewAdapter Button { get; }

        public abstract CombinationMaterialPresenter MaterialPrefab { get; }
        public abstract UnityEngine.GameObject MaterialsContainer { get; }

        public abstract UnityEngine.GameObject CraftsmanshipLevelGroup { get; }
        public abstract ILabelViewAdapter CraftsmanshipLevelLabel { get; }
    }
}
