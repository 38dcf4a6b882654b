/*
 * Concrete inventory radial view that returns each abstract accessor of
 * InventoryRadialMenuViewAdapterBase from a field assigned in the Unity inspector.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class UInventoryRadialMenuViewAdapter : InventoryRadialMenuViewAdapterBase
	{
		[SerializeField]
		private InventoryRadialMenuElement _elementPrefab;
		[SerializeField]
		private TransformViewAdapter _elementPlaceholderPrefab;
		/// <summary>
		/// The presenter instantiates each of these two prefabs at most once and reuses the
		/// instance.
		/// </summary>
		[SerializeField]
		private InventoryRadialMenuElement _emptyHandElementPrefab;
		[SerializeField]
		private InventoryRadialMenuElement _storageElementPrefab;
		[SerializeField]
		private TransformViewAdapter _elementContainer;
		/// <summary>
		/// Parent for elements kept in the pool, separate from _elementContainer.
		/// </summary>
		[SerializeField]
		private TransformViewAdapter _pooledElementContainer;
		[SerializeField]
		private UImageViewAdapter _selector;
		[SerializeField]
		private TMPLabelViewAdapter _titleLabel;
		[SerializeField]
		private TMPLabelViewAdapter _descriptionLabel;
		/// <summary>
		/// Written in Element_Enter when an element is entered and cleared in Clear.
		/// </summary>
		[SerializeField]
		private TMPLabelViewAdapter _classificationLabel;
		[SerializeField]
		private TMPLabelViewAdapter _healthLabel;
		[SerializeField]
		private UCanvasGroupViewAdapter _canvasGroup;
		[SerializeField]
		private UCanvasGroupViewAdapter _detailsCanvasGroup;

		[SerializeField]
		private Texture2D _blurMaskTexture;

		public override InventoryRadialMenuElement ElementPrefab
		{
			get { return _elementPrefab; }
		}

		public override ITransformViewAdapter ElementPlaceholderPrefab
		{
			get { return _elementPlaceholderPrefab; }
		}

		public override InventoryRadialMenuElement EmptyHandElementPrefab
		{
			get { return _emptyHandElementPrefab; }
		}

		public override InventoryRadialMenuElement StorageElementPrefab
		{
			get { return _storageElementPrefab; }
		}

		public override ITransformViewAdapter ElementContainer
		{
			get { return _elementContainer; }
		}

		public override ITransformViewAdapter PooledElementContainer
		{
			get { return _pooledElementContainer; }
		}

		public override IImageViewAdapter SelectorImage
		{
			get { return _selector; }
		}

		public override ILabelViewAdapter TitleLabel
		{
			get { return _titleLabel; }
		}

		public override ILabelViewAdapter DescriptionLabel
		{
			get { return _descriptionLabel; }
		}

		public override ILabelViewAdapter ClassificationLabel
		{
			get { return _classificationLabel; }
		}

		public override ILabelViewAdapter HealthLabel
		{
			get { return _healthLabel; }
		}

		public override ICanvasGroupViewAdapter CanvasGroup
		{
			get { return _canvasGroup; }
		}

		public override ICanvasGroupViewAdapter DetailsCanvasGroup
		{
			get { return _detailsCanvasGroup; }
		}

		public override Texture2D BlurMaskTexture
		{
			get { return _blurMaskTexture; }
		}
	}
}
