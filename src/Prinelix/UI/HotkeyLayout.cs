/*
 * Layout asset that positions hotkey element views; Elements caps how many elements a layout
 * arranges and how many UHotkeyView creates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prinelix.UI
{
    public abstract class HotkeyLayout : ScriptableObject
    {
        [SerializeField]
        private int _elements;

        public int Elements
        {
            get
            {
                return _elements;
            }
        }

        public abstract void DoLayout(IList<HotkeyElementView> hotkeyElements);
    }
}
