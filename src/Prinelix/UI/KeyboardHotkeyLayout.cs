/*
 * Puts each of the first Elements hotkey elements at its parent's local origin with identity
 * rotation; unlike the d-pad layout, it adds no offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
    public class KeyboardHotkeyLayout : HotkeyLayout
    {
        public override void DoLayout(IList<HotkeyElementView> hotkeyElements)
        {
            int count = Mathf.Min(Elements, hotkeyElements.Count);
            for (int i = 0; i < count; i++)
            {
                var hotkeyElement = hotkeyElements[i];
                hotkeyElement.transform.localPosition = Vector3.zero;
                hotkeyElement.transform.localRotation = Quaternion.identity;
            }
        }
    }
}
