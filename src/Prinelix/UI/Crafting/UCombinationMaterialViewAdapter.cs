/*
 * Material entry view that shows a small icon for a crafting type, a quantity label and, through
 * colour and interactability, whether the requirement is met.
 */
using Prinelix.Crafting;
using Prinelix.Utilities.UGUI;
using UnityEngine;

namespace Prinelix.UI.Crafting
{
    public class UCombinationMaterialViewAdapter : CombinationMaterialViewAdapterBase
    {
        [SerializeField] private TMPLabelViewAdapter _quantityLabel;
        [SerializeField] private UImageViewAdapter _icon;
        [SerializeField] private USelectableViewAdapter _selectable;

        private string _quantityText;

        public override void SetIcon(CraftingType type)
        {
            _icon.Sprite = Icons.GetSmallIcon(type.AttributeType, type.InteractiveType);
        }

        public override void SetRequired(int value)
        {
            // A value of 3 becomes "3x"; the text is also kept in _quantityText.
            _quantityText = value + "x";
            _quantityLabel.Text = _quantityText;
        }

        public override void SetEnough(bool value)
        {
            // True gives bright text and an interactable selectable; false gives red text and a
            // non-interactable one.
            _quantityLabel.Color = value
                ? UGUIColor.TEXT_BRIGHT
                : UGUIColor.TEXT_RED;

            _selectable.Interactable = value;
        }
    }
}
