/*
 * View for one quick-craft radial element that exposes its selectable and icon image. It also sets
 * a type badge and a pile marker from the element type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public class TMPQuickCrafterRadialMenuElementViewAdapter : ViewAdapterBase, IRadialMenuElementViewAdapter
	{
		[SerializeField]
		private SelectableBase _selectable;

		[SerializeField]
		private UFilledImageViewAdapter _image;

		[SerializeField]
		private UImageViewAdapter _elementTypeImage;

		[SerializeField]
		private UImageViewAdapter _dynamicImage;

		public SelectableBase Selectable { get { return _selectable; } }

		public IFilledImageViewAdapter Image { get { return _image; } }
		public IImageViewAdapter ElementTypeImage { get { return _elementTypeImage; } }
		public void SetElementType(QuickCrafterRadialElementType type)
		{
			// The pile marker is on only for Pile.
			_dynamicImage.Enabled = type == QuickCrafterRadialElementType.Pile;

			// Standard hides the badge's parent object and loads no sprite.
			if (type == QuickCrafterRadialElementType.Standard)
			{
				_elementTypeImage.transform.parent.gameObject.SetActive(false);
				return;
			}

			// The badge sprite path is built from the enum name, so Previous loads
			// Sprites/Crafter_Previous_Icon from Resources.
			_elementTypeImage.Sprite = Resources.Load<Sprite>(string.Format("Sprites/Crafter_{0}_Icon", type));
			_elementTypeImage.transform.parent.gameObject.SetActive(true);
		}
	}
}
