/*
 * Shows one radial slot that holds a stack of items. Format redraws the icon, the health fill and
 * an index/count label when data is set, and again whenever navigation moves the selection within
 * the stack.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
	public class InventoryRadialMenuElement : RadialMenuElementBase<InventoryData, UInventoryRadialMenuElementViewAdapter>
	{
		public override void Initialize(IList<InventoryData> data)
		{
			base.Initialize(data);
			Format();
		}

		protected bool IsEmptySlot()
		{
			// A slot counts as empty when it has no data list, an empty list, no selection, or a
			// selection that wraps null.
			return Data == null || Data.Count == 0 || SelectedValue == null || SelectedValue.Value == null;
		}

		protected virtual void Format()
		{
			if (IsEmptySlot())
			{
				View.Image.Enabled = false;
				View.DepletedImage.Enabled = false;
				View.QuantityGroup.SetActive(false);

				return;
			}

			// SelectedIndex is zero-based, so the second of three items shows "2/3". The label
			// group is visible only when the stack has more than one item.
			View.QuantityLabel.Text = string.Format("{0}/{1}", SelectedIndex + 1, Data.Count);
			View.QuantityGroup.SetActive(Data?.Count > 1);

			View.Image.Color = Color.white;
			View.Image.Sprite = SelectedValue.Value == null ? null : Icons.GetMediumIcon(SelectedValue.Value.CraftingType.AttributeType, SelectedValue.Value.CraftingType.InteractiveType);
			View.Image.Enabled = View.Image.Sprite != null;
			// The fill follows the selected item's health fraction, and the depleted image reuses
			// the same sprite.
			View.Image.Fill = SelectedValue.GetHealthNormalized();

			View.DepletedImage.Sprite = View.Image.Sprite;
			View.DepletedImage.Enabled = View.DepletedImage.Sprite != null;
		}

        public override bool NavigateLeft()
        {
			// Redraws only when the base reports that the selection actually moved.
			bool navigated = base.NavigateLeft();
            if (navigated)
            {
				Format();
            }
			return navigated;
        }

        public override bool NavigateRight()
        {
			bool navigated = base.NavigateRight();
			if (navigated)
			{
				Format();
			}

			return navigated;
        }
	}
}
