/*
 * Turns a single panel GameObject on or off, then hands over to the base view's own show and hide
 * handling.
 */
namespace Prinelix.UI.Crafting
{
    using UnityEngine;

    public class CraftingOSDView : ViewAdapterBase
    {
        [SerializeField] private GameObject _panel = null;

        public override void Show()
        {
            _panel.SetActive(true);
            base.Show();
        }

        public override void Hide()
        {
            _panel.SetActive(false);
            base.Hide();
        }
    }
}
