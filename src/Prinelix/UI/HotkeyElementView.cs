/*
 * One hotkey slot that shows its number, a locked icon and the icon of its assigned crafting type,
 * kept current by subscribing to the data's value-change events.
 */
using Prinelix.Crafting;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class HotkeyElementView : ViewAdapterBase
    {
        [SerializeField]
        private TMPLabelViewAdapter _numberLabel;
        [SerializeField]
        private UImageViewAdapter _lockedIcon;
        [SerializeField]
        private UImageViewAdapter _icon;

        public void Initialize(HotkeyData hotkeyData)
        {
            _numberLabel.Text = hotkeyData.Number.ToString();

            hotkeyData.Locked.ValueChanged += HotkeyData_LockedValueChanged;
            // Calling the handler with the current value syncs the view at once instead of waiting
            // for the first change.
            HotkeyData_LockedValueChanged(hotkeyData.Locked.Value);

            hotkeyData.CraftingType.ValueChanged += HotkeyData_CraftingTypeValueChanged;
            HotkeyData_CraftingTypeValueChanged(hotkeyData.CraftingType.Value);
        }

        private void HotkeyData_LockedValueChanged(bool locked)
        {
            _lockedIcon.Enabled = locked;
        }

        private void HotkeyData_CraftingTypeValueChanged(CraftingType craftingType)
        {
            _icon.Enabled = craftingType != CraftingType.Empty;
            // For CraftingType.Empty the icon is only disabled; its sprite is left as it was.
            if (_icon.Enabled)
            {
                _icon.Sprite = Icons.GetSmallIcon(craftingType.AttributeType, craftingType.InteractiveType);
            }
        }
    }
}
