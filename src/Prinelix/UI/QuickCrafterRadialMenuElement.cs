/*
 * A radial menu element that holds crafting data, sets its icon from the selected combination's
 * crafting type and passes its element type to the view for the badge.
 */
using System.Collections;
using System.Collections.Generic;
using Prinelix.Crafting;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public class QuickCrafterRadialMenuElement : RadialMenuElementBase<CraftingData, TMPQuickCrafterRadialMenuElementViewAdapter>
	{
		private QuickCrafterRadialElementType _elementType;

		public QuickCrafterRadialElementType ElementType
		{
			get { return _elementType; }
			// The setter forwards the element type straight to the view, which changes the badge
			// and the pile image.
			set
			{
				_elementType = value;

				View.SetElementType(_elementType);
			}
		}

		public override void Initialize(IList<CraftingData> data)
		{
			base.Initialize(data);
			// Format runs after the base has chosen the first item as the selected value.
			Format();
		}

		protected virtual void Format()
		{
			// With no data or no selection, the current icon is left as it is.
			if (Data != null && SelectedValue != null)
			{
				View.Image.Sprite = Icons.GetSmallIcon(SelectedValue.Value.CraftingType.AttributeType, SelectedValue.Value.CraftingType.InteractiveType);

				// The image is disabled when the icon lookup finds no sprite for that attribute
				// and interactive type.
				View.Image.Enabled = View.Image.Sprite != null;
			}
		}
	}
}
