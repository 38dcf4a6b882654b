/*
 * Abstract view for the inventory radial menu. Show and Hide switch a root GameObject and call the
 * base only when its active state actually changes, so repeated calls do nothing. The other
 * members are abstract accessors that a concrete adapter supplies.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public abstract class InventoryRadialMenuViewAdapterBase : RadialMenuViewAdapterBase<InventoryData, InventoryRadialMenuElement>
	{
		[SerializeField]
		private GameObject _menuGameObject;

		public override void Show()
		{
			if (!_menuGameObject.activeSelf)
			{
				_menuGameObject.SetActive(true);
				base.Show();
			}
		}

		public override void Hide()
		{
			if (_menuGameObject.activeSelf)
			{
				_menuGameObject.SetActive(false);
				base.Hide();
			}
		}

		public abstract override ICanvasGroupViewAdapter CanvasGroup { get; }

		public abstract override ICanvasGroupViewAdapter DetailsCanvasGroup { get; }

		public abstract override ITransformViewAdapter ElementContainer { get; }

		public abstract override InventoryRadialMenuElement ElementPrefab { get; }

		public abstract override ITransformViewAdapter ElementPlaceholderPrefab { get; }
		/// <summary>
		/// Prefabs for the reserved element at index 0; the presenter's Layout picks one of them
		/// based on the destination storage.
		/// </summary>
		public abstract InventoryRadialMenuElement EmptyHandElementPrefab { get; }
		public abstract InventoryRadialMenuElement StorageElementPrefab { get; }

		public abstract override ITransformViewAdapter PooledElementContainer { get; }

		public abstract override IImageViewAdapter SelectorImage { get; }

		public abstract override ILabelViewAdapter TitleLabel { get; }

		public abstract override ILabelViewAdapter DescriptionLabel { get; }

		/// <summary>
		/// Labels beyond the base set, written when an element is entered and cleared by Clear.
		/// </summary>
		public abstract ILabelViewAdapter ClassificationLabel { get; }

		public abstract ILabelViewAdapter HealthLabel { get; }

		public abstract override Texture2D BlurMaskTexture { get; }
	}
}
