/*
 * Highlights a row of UI controls while the pointer is over it. Entering shows the background
 * images and turns the button graphics, the optional control graphic and the name text white.
 * Leaving hides the backgrounds, makes the button graphics transparent and greys the rest. Awake
 * starts the row unhighlighted.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OptionHighlight : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image[] _controlBackground;
    [SerializeField] private Selectable[] _controlButtons;
    [SerializeField] private Text _controlName;
    [SerializeField] private Graphic _controlControl;

    private void Awake() {
        Unhighlight();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        Highlight();
    }

    public void OnPointerExit(PointerEventData eventData) {
        Unhighlight();
    }

    public void Highlight() {
        // Each array element and each button's targetGraphic must be assigned; empty arrays simply
        // skip their loop.
        for (int i = 0; i < _controlBackground.Length; i++) {
            _controlBackground[i].enabled = true;
        }
        
        for (int i = 0; i < _controlButtons.Length; i++) {
            _controlButtons[i].targetGraphic.color = Color.white;
        }

        // Only the control graphic is optional; _controlName has no such check and must be set.
        if (_controlControl) {
            _controlControl.color = Color.white;
        }

        _controlName.color = Color.white;
    }

    public void Unhighlight() {
        for (int i = 0; i < _controlBackground.Length; i++) {
            _controlBackground[i].enabled = false;
        }
        
        for (int i = 0; i < _controlButtons.Length; i++) {
            _controlButtons[i].targetGraphic.color = Color.clear;
        }

        if (_controlControl) {
            _controlControl.color = Color.grey;
        }

        _controlName.color = Color.grey;
    }
}
