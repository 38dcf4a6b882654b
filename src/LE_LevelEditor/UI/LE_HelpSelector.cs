/*
 * Turns the mouse-and-keyboard toggle of the inputs help panel on at scene start, and logs an
 * error if that inspector reference is unset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LE_LevelEditor.UI
{
    /// <summary>
    /// LE_Help: Help selector. Controls "Inputs" GUI.
    /// </summary>
    public class LE_HelpSelector : MonoBehaviour
    {
        [SerializeField]
        Toggle MOUSE_AND_KEYBOARD_TOGGLE;

        void Start()
        {
            if (MOUSE_AND_KEYBOARD_TOGGLE != null)
            {
                MOUSE_AND_KEYBOARD_TOGGLE.isOn = true;
            }
            else
            {
                Debug.LogError("LE_HelpSelector: MOUSE_AND_KEYBOARD_TOGGLE were not set in inspector!");
            }
        }

    }
}
