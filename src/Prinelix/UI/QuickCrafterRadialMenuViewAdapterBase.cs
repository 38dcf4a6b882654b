/*
 * Base for the quick-craft radial menu view. Concrete views must supply every part the radial base
 * reads, such as containers, prefabs, labels, canvas groups and the blur mask. Show and Hide flip
 * a serialized root object and call the base only on a change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public abstract class QuickCrafterRadialMenuViewAdapterBase : RadialMenuViewAdapterBase<CraftingData, QuickCrafterRadialMenuElement>
	{
		/// <summary>
		/// Root object whose active flag is the menu's visibility.
		/// </summary>
		[SerializeField]
		private GameObject _menuGameObject;

		public abstract override ICanvasGroupViewAdapter CanvasGroup { get; }

		public abstract override ICanvasGroupViewAdapter DetailsCanvasGroup { get; }

		public abstract override ITransformViewAdapter ElementContainer { get; }

		public abstract override QuickCrafterRadialMenuElement ElementPrefab { get; }

		public abstract override ITransformViewAdapter ElementPlaceholderPrefab { get; }

		public abstract override ITransformViewAdapter PooledElementContainer { get; }

		public abstract override IImageViewAdapter SelectorImage { get; }

		public abstract override ILabelViewAdapter TitleLabel { get; }

		public abstract override ILabelViewAdapter DescriptionLabel { get; }

		/// <summary>
		/// The blur mask is read by QuickCrafterRadialMenuPresenter.Show for the menu effect.
		/// </summary>
		public abstract override Texture2D BlurMaskTexture { get; }

		public override void Show()
		{
			// Because of this guard, a repeated Show is a no-op, so base.Show runs once per
			// hidden-to-shown change.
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
	}
}
