/*
 * Places up to Elements hotkey elements a quarter turn apart on a circle of radius _elementRadius
 * around the parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prinelix.UI
{
    public class DPadHotkeyLayout : HotkeyLayout
    {
        [SerializeField]
        private float _elementRadius;

        public override void DoLayout(IList<HotkeyElementView> hotkeyElements)
        {
            int count = Mathf.Min(Elements, hotkeyElements.Count);
            for(int i = 0; i < count; i++)
            {
                var hotkeyElement = hotkeyElements[i];
                // x takes the sine and y the cosine, so with radius r: i=0 sits at (0, r), 1 at
                // (r, 0), 2 at (0, -r) and 3 at (-r, 0), clockwise from the top.
                var angle = (Mathf.PI / 2f) * i;
                var sin = Mathf.Sin(angle);
                var cos = Mathf.Cos(angle);
                hotkeyElement.transform.localPosition = new Vector3(sin, cos, 0) * _elementRadius;
            }
        }
    }
}
