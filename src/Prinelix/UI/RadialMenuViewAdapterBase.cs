/*
 * Abstract contract for the scene parts a radial menu presenter uses: the element and placeholder
 * prefabs, containers for laid-out and pooled elements, the selector image, the title and
 * description labels, and two canvas groups.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public abstract class RadialMenuViewAdapterBase<TModel, TElement> : ViewAdapterBase
        where TModel : class, IRadialMenuModel
        where TElement : class, IRadialMenuElement<TModel>
    {
        public abstract ITransformViewAdapter ElementPlaceholderPrefab { get; }
        public abstract ITransformViewAdapter ElementContainer { get; }

        public abstract TElement ElementPrefab { get; }

        /// <summary>
        /// Idle pooled elements and inserted elements taken out of the layout are parked under this
        /// transform.
        /// </summary>
        public abstract ITransformViewAdapter PooledElementContainer { get; }

        public abstract IImageViewAdapter SelectorImage { get; }

        public abstract ILabelViewAdapter TitleLabel { get; }
        public abstract ILabelViewAdapter DescriptionLabel { get; }

        /// <summary>
        /// CanvasGroup is faded and scaled for show and hide; DetailsCanvasGroup is faded whenever
        /// the entered element changes.
        /// </summary>
        public abstract ICanvasGroupViewAdapter CanvasGroup { get; }
        public abstract ICanvasGroupViewAdapter DetailsCanvasGroup { get; }
        public abstract Texture2D BlurMaskTexture { get; }
    }
}
