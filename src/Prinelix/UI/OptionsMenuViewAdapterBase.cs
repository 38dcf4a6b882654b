/*
 * Declares what the options menu presenter needs from its view: one tab button per panel, back and
 * apply buttons, a scrollbar, tooltip text and a factory for category headers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public abstract class OptionsMenuViewAdapterBase : MenuViewAdapterBase
    {
        /// <summary>
        /// A plain settable property; the presenter stores the selected tab's button here and sets
        /// it to null on hide.
        /// </summary>
        public IButtonViewAdapter CurrentPanelButton { get; set; }

        public abstract IScrollbarViewAdapter Scrollbar { get; }
        public abstract IButtonViewAdapter GeneralButton { get; }
        public abstract IButtonViewAdapter GraphicsButton { get; }
        public abstract IButtonViewAdapter AudioButton { get; }
        public abstract IButtonViewAdapter InputButton { get; }
        public abstract IButtonViewAdapter AboutButton { get; }
        public abstract IButtonViewAdapter BackButton { get; }
        public abstract IButtonViewAdapter ApplyButton { get; }

        public abstract IOptionCategoryHeader CreateOptionCategoryHeader(IOptionPanel panel);
        public abstract void DestroyOptionCategoryHeaders();
        public abstract void SetTooltip(string tooltip);
    }
}
