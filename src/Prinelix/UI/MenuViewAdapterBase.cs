/*
 * Base for menu views. It holds a Rewired Player that callers assign through SetInput, reports
 * Active from Visible, and selects the subclass's first button on request.
 */
using Prinelix.Utilities;
using Rewired;
using UnityEngine;

namespace Prinelix.UI
{
    using Player = global::Rewired.Player;
    public abstract class MenuViewAdapterBase : ViewAdapterBase, IMenuPanel
    {
        private Player _input;

        public abstract IButtonViewAdapter GetFirstButton();

        public virtual bool Active => Visible;
        public Player Input => _input;

        public virtual void SetInput(Player input)
        {
            _input = input;
        }

        public virtual void SelectFirstButton()
        {
            var bvl = GetFirstButton();
            // Nothing is selected when BravaNia.IsNullOrDestroyed reports the button.
            if (!BravaNia.IsNullOrDestroyed(bvl))
            {
                bvl.Select();
            }
        }
    }
}
