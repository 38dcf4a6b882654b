/*
 * Turns the inventory menu button into show and hide calls on a radial menu controller, in two
 * styles that are polled through CheckInput. The toggle style flips the menu on each button
 * release. The rocker style opens on press and closes as soon as the button is no longer held.
 * Both styles ignore input while the menu is Reserved and raise OpenKeyUp before calling Hide.
 */
using Rewired;
using Prinelix.Utilities;

namespace Prinelix.UI
{
    using Player = global::Rewired.Player;
    public abstract class RadialMenuInput
    {
        public event System.Action OpenKeyUp;

        protected readonly Player Input;

        protected RadialMenuInput(Player input)
        {
            Input = input;
        }

        public abstract void CheckInput();

        /// <summary>
        /// Subclasses call this before Hide, so OpenKeyUp listeners run while the menu is still
        /// open.
        /// </summary>
        protected virtual void OnOpenKeyUp()
        {
            OpenKeyUp?.Invoke();
        }
    }

    public class ToggleRadialMenuInput : RadialMenuInput
    {
        private readonly IRadialMenuController _menu;

        public ToggleRadialMenuInput(IRadialMenuController menu, Player input) : base(input)
        {
            _menu = menu;
        }

        public override void CheckInput()
        {
            if (Input.GetButtonUp(RewiredAction.Inventory_Menu))
            {
                OpenState currentState = _menu.Open;
                if (currentState == OpenState.Reserved)
                    return;

                // Reserved has already returned above, so this is true only for Open.
                if (currentState.IsOpen())
                {
                    OnOpenKeyUp();
                    _menu.Hide();
                }
                else
                {
                    _menu.Show();
                }
            }
        }
    }

    public class RockerRadialMenuInput : RadialMenuInput
    {
        private readonly IRadialMenuController _menu;

        public RockerRadialMenuInput(IRadialMenuController menu, Player input) : base(input)
        {
            _menu = menu;
        }

        public override void CheckInput()
        {
            OpenState currentState = _menu.Open;
            if (currentState == OpenState.Reserved)
                return;

            switch (currentState)
            {
                case OpenState.Closed:
                    {
                        if (Input.GetButtonDown(RewiredAction.Inventory_Menu))
                            _menu.Show();
                    }
                    break;
                default:
                    {
                        // Any state other than Closed that reaches here is open. Because the held
                        // state is polled, the menu closes on the first frame the button is not
                        // held.
                        if (!Input.GetButton(RewiredAction.Inventory_Menu))
                        {
                            OnOpenKeyUp();
                            _menu.Hide();
                        }
                    }
                    break;
            }
        }
    }
}
