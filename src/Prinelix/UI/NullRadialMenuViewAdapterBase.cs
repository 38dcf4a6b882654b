/*
 * Null-object implementations of the radial menu model, element and view adapter. The model and
 * element methods log an error and return empty text, false or another null object. Every view
 * adapter property returns a shared null adapter or Unity's built-in black texture.
 * RadialMenuPresenterBase's Start and SetView log an error and fall back to
 * NullRadialMenuViewAdapterBase.Instance when no usable view is assigned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
    /// <summary>
    /// Each text method logs an error and returns an empty string, which the presenter would write
    /// into its title and description labels.
    /// </summary>
    public class NullRadialMenuModel : NullObject<NullRadialMenuModel>, IRadialMenuModel
    {
        public string GetDisplayName()
        {
            Debug.LogError(@"NullRadialMenuModel::GetDisplayName:: Not implemented!");
            return string.Empty;
        }

        public string GetDescription()
        {
            Debug.LogError(@"NullRadialMenuModel::GetDescription:: Not implemented!");
            return string.Empty;
        }
    }

    /// <summary>
    /// Members that return objects hand back other shared null objects: NullTransform.Instance for
    /// transform and the shared null model for SelectedValue. A caller reading the selected value
    /// therefore gets a non-null model whose text methods log errors. Initialize ignores its data,
    /// and both navigation methods log and return false.
    /// </summary>
    public class NullRadialMenuElement : NullObject<NullRadialMenuElement>, IRadialMenuElement<NullRadialMenuModel>
    {
        public Transform transform
        {
            get { return NullTransform.Instance; }
        }

        public void Initialize(IList<NullRadialMenuModel> data)
        {
            Debug.LogError(@"NullRadialMenuElement::Initialize:: Not implemented!");
        }

        public NullRadialMenuModel SelectedValue
        {
            get { return NullRadialMenuModel.Instance; }
        }

        public void Enter()
        {
            Debug.LogError(@"NullRadialMenuElement::Enter:: Not implemented!");
        }

        public void Exit()
        {
            Debug.LogError(@"NullRadialMenuElement::Exit:: Not implemented!");
        }

        public bool NavigateLeft()
        {
            Debug.LogError(@"NullRadialMenuElement::NavigateLeft:: Not implemented!");
            return false;
        }

        public bool NavigateRight()
        {
            Debug.LogError(@"NullRadialMenuElement::NavigateRight:: Not implemented!");
            return false;
        }
    }

    /// <summary>
    /// The element prefab is the shared null element, each adapter property is a shared null
    /// adapter, and BlurMaskTexture is Unity's built-in black texture.
    /// </summary>
    public class NullRadialMenuViewAdapterBase : RadialMenuViewAdapterBase<NullRadialMenuModel, NullRadialMenuElement>
    {
        public NullRadialMenuViewAdapterBase()
        {
        }

        public override ITransformViewAdapter ElementPlaceholderPrefab
        {
            get { return NullObject<NullTransformViewAdapter>.Instance; }
        }

        public override ITransformViewAdapter ElementContainer
        {
            get { return NullObject<NullTransformViewAdapter>.Instance; }
        }

        /// <summary>
        /// Single shared instance, created by the static initializer at the end of the class.
        /// </summary>
        public static NullRadialMenuViewAdapterBase Instance
        {
            get { return _Instance; }
        }

        public override NullRadialMenuElement ElementPrefab
        {
            get { return NullRadialMenuElement.Instance; }
        }

        public override ITransformViewAdapter PooledElementContainer
        {
            get { return NullObject<NullTransformViewAdapter>.Instance; }
        }

        public override IImageViewAdapter SelectorImage
        {
            get { return NullImageViewAdapter.Instance; }
        }

        public override ILabelViewAdapter TitleLabel
        {
            get { return NullLabelViewAdapter.Instance; }
        }

        public override ILabelViewAdapter DescriptionLabel
        {
            get { return NullLabelViewAdapter.Instance; }
        }

        public override ICanvasGroupViewAdapter CanvasGroup
        {
            get { return NullCanvasGroupViewAdapter.Instance; }
        }

        public override ICanvasGroupViewAdapter DetailsCanvasGroup
        {
            get { return NullCanvasGroupViewAdapter.Instance; }
        }

        public override Texture2D BlurMaskTexture
        {
            get { return Texture2D.blackTexture; }
        }

        private static readonly NullRadialMenuViewAdapterBase _Instance = new NullRadialMenuViewAdapterBase();
    }
}
