/*
 * Gives buttons explicit up and down navigation. SetVerticalNaviationOrder walks an array and,
 * through SetNavigationOrder on the underlying Unity Button, links each button to the nearest
 * usable neighbor above and below as found by GetActive.
 */
using Rewired;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public static class NewGameMenuPresenter_Extensions
    {
        public static void SetNavigationOrder(this IButtonViewAdapter that, IButtonViewAdapter up, IButtonViewAdapter down)
        {
            var buttonComponent = that.transform.GetComponent<Button>();

            // Adapters without a Unity Button component are left unchanged.
            if (buttonComponent == null)
            {
                return;
            }

            // Explicit mode leaves left and right unset, and a null neighbor gives no link in that
            // direction.
            buttonComponent.navigation = new Navigation()
            {
                mode = Navigation.Mode.Explicit,
                selectOnUp = up?.transform.GetComponent<Button>(),
                selectOnDown = down?.transform.GetComponent<Button>()
            };
        }

        public static IButtonViewAdapter GetActive(this IButtonViewAdapter[] items, int index, int direction)
        {
            // Steps from index by direction, skipping null, non-interactable or inactive items. An
            // index outside the array, such as -1 for the first item, returns null at once.
            for (int i = index; i < items.Length && i >= 0; i += direction)
            {
                if (items[i] != null && items[i].Interactable && items[i].transform.gameObject.activeSelf)
                {
                    return items[i];
                }
            }

            return null;
        }

        public static void SetVerticalNaviationOrder(this IButtonViewAdapter[] items)
        {
            for (int i = 0; i < items.Length; i++)
            {
                items[i].SetNavigationOrder(items.GetActive(i - 1, -1), items.GetActive(i + 1, 1));
            }
        }
    }
}
