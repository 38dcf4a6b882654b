/*
 * Selectable that tints a whole group of Graphics at once instead of only its target graphic.
 * DoStateTransition picks the color for the state and scales it by colorMultiplier. ColorTween
 * then cross-fades every Graphic under the target graphic's parent to that color. Only the
 * ColorTint transition is supported.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Prinelix.UI {
    public class MultiTargetSelectable: Selectable {
        private Graphic[] _graphics;
        protected Graphic[] Graphics {
            get {
                if (_graphics == null) {
                    // Collected once from the target graphic's parent, so targetGraphic must have
                    // a parent, and graphics added later are ignored.
                    _graphics = targetGraphic.transform.parent.GetComponentsInChildren<Graphic>();
                }
                return _graphics;
            }
        }

        protected override void DoStateTransition(SelectionState state, bool instant) {
            Color color;
            switch (state) {
                case SelectionState.Normal:
                    color = colors.normalColor;
                    break;
                case SelectionState.Highlighted:
                    color = colors.highlightedColor;
                    break;
                case SelectionState.Pressed:
                    color = colors.pressedColor;
                    break;
                case SelectionState.Disabled:
                    color = colors.disabledColor;
                    break;
                default:
                    // Any state not listed above falls back to black.
                    color = Color.black;
                    break;
            }
            if (gameObject.activeInHierarchy) {
                switch (transition) {
                    // For example, normalColor (0.5, 0.5, 0.5, 1) with multiplier 2 yields (1, 1,
                    // 1, 2), since the multiply scales alpha too.
                    case Transition.ColorTint: ColorTween(color * colors.colorMultiplier, instant); break;
                    default: throw new NotSupportedException();
                }
            }
        }

        private void ColorTween(Color targetColor, bool instant) {
            if (targetGraphic == null) { return; }

            Graphic[] graphics = Graphics;
            for (int i = 0; i < graphics.Length; ++i) {
                // A zero duration snaps at once; the two flags ignore time scale and fade alpha as
                // well.
                graphics[i].CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
            }
        }
    }
}
