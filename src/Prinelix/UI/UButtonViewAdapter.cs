/*
 * Wraps a Unity Button. Clicks are routed through PerformClick, and both Interactable and Enabled
 * map to the button's interactable flag.
 */
using Prinelix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prinelix.UI
{
    [RequireComponent(typeof(Button))]
    public class UButtonViewAdapter : ButtonViewAdapterBase<Button>
    {
        public override Color Color
        {
            get
            {
                // Color covers only the highlighted tint. ColorBlock is a struct, so the setter
                // copies it, changes it and assigns it back.
                return Button.colors.highlightedColor;
            }
            set
            {
                ColorBlock colors = Button.colors;
                colors.highlightedColor = value;
                Button.colors = colors;
            }
        }

        public override Button GetUnderlyingElement()
        {
            return Button;
        }

        public override bool Interactable
        {
            get
            {
                return Button.interactable;
            }
            set
            {
                Button.interactable = value;
            }
        }

        public override bool Enabled
        {
            get
            {
                return Button.interactable;
            }
            set
            {
                Button.interactable = value;
            }
        }

        protected virtual void Awake()
        {
            // RemoveAllListeners drops only runtime listeners, not inspector ones, so PerformClick
            // is added exactly once.
            Button.onClick.RemoveAllListeners();
            Button.onClick.AddListener(PerformClick);
        }

        protected override void OnDestroy()
        {
            Button.onClick.RemoveAllListeners();
            Button.onClick = null;
            base.OnDestroy();
        }

        public override void Select()
        {
            // Selects through the EventSystem and calls OnSelect with null to refresh the visual
            // state, then raises Selected through the base class.
            Button.Select();
            Button.OnSelect(null);
            base.Select();
        }
    }
}
