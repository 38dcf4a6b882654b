/*
 * Concrete quick-craft radial menu view that returns serialized scene references for each abstract
 * part of its base. These parts are the element prefab and placeholder, the element and pooled
 * containers, the selector image, the title and description labels, two canvas groups and the blur
 * mask texture. It adds no behavior of its own, so Show and Hide come from the base's root object
 * toggle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public class UQuickCrafterRadialMenuViewAdapter : QuickCrafterRadialMenuViewAdapterBase
	{
		/// <summary>
		/// Prefab returned as ElementPrefab for the radial base to create elements from.
		/// </summary>
		[SerializeField]
		private QuickCrafterRadialMenuElement _elementPrefab;

		/// <summary>
		/// Transform returned as ElementPlaceholderPrefab for the radial base.
		/// </summary>
		[SerializeField]
		private TransformViewAdapter _elementPlaceholderPrefab;

		[SerializeField]
		private TransformViewAdapter _elementContainer;

		/// <summary>
		/// Transform returned as PooledElementContainer for the radial base.
		/// </summary>
		[SerializeField]
		private TransformViewAdapter _pooledElementContainer;

		[SerializeField]
		private UImageViewAdapter _selector;

		[SerializeField]
		private TMPLabelViewAdapter _titleLabel;

		[SerializeField]
		private TMPLabelViewAdapter _descriptionLabel;

		[SerializeField]
		private UCanvasGroupViewAdapter _canvasGroup;

		[SerializeField]
		private UCanvasGroupViewAdapter _detailsCanvasGroup;

		/// <summary>
		/// Texture that QuickCrafterRadialMenuPresenter.Show gives to the menu effect as its mask.
		/// </summary>
		[SerializeField]
		private Texture2D _blurMaskTexture;

		public override QuickCrafterRadialMenuElement ElementPrefab { get { return _elementPrefab; } }

		public override ITransformViewAdapter ElementPlaceholderPrefab { get { return _elementPlaceholderPrefab; } }

		public override ITransformViewAdapter ElementContainer { get { return _elementContainer; } }

		public override ITransformViewAdapter PooledElementContainer { get { return _pooledElementContainer; } }

		public override IImageViewAdapter SelectorImage { get { return _selector; } }

		public override ILabelViewAdapter TitleLabel { get { return _titleLabel; } }

		public override ILabelViewAdapter DescriptionLabel { get { return _descriptionLabel; } }

		public override ICanvasGroupViewAdapter CanvasGroup { get { return _canvasGroup; } }

		public override ICanvasGroupViewAdapter DetailsCanvasGroup { get { return _detailsCanvasGroup; } }

		public override Texture2D BlurMaskTexture { get { return _blurMaskTexture; } }
	}
}
