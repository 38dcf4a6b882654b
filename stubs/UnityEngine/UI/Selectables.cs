// Stand-in for UnityEngine.UI: Selectable and the controls built on it (Button, Toggle, Slider, Scrollbar, InputField), with Navigation, ColorBlock and AnimationTriggers.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4,
        }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
    }

    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger { get; set; } = "Normal";
        public string highlightedTrigger { get; set; } = "Highlighted";
        public string pressedTrigger { get; set; } = "Pressed";
        public string disabledTrigger { get; set; } = "Disabled";
    }

    // UI controls sit on rectangles, so a Selectable's object gets a RectTransform too.
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation,
        }

        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled,
        }

        private bool _interactable = true;
        private bool _pointerInside;
        private bool _hasSelection;

        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };
        public Transition transition { get; set; } = Transition.ColorTint;
        public Graphic targetGraphic { get; set; }

        // Unity's default tints: white, light grey when highlighted, darker when pressed, half-transparent when disabled.
        public ColorBlock colors { get; set; } = new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
            pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f),
            disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f,
        };

        public bool interactable
        {
            get { return _interactable; }
            set
            {
                if (_interactable == value) return;
                _interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                DoStateTransition(currentSelectionState, false);
            }
        }

        // False also while a CanvasGroup above says not interactable.
        public virtual bool IsInteractable()
        {
            if (!_interactable) return false;
            // Every enabled CanvasGroup above counts, since this stub has no ignoreParentGroups;
            // in Unity a group that ignores its parents stops the search there.
            foreach (CanvasGroup group in GetComponentsInParent<CanvasGroup>())
            {
                if (group.enabled && !group.interactable) return false;
            }
            return true;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                // This never gives Pressed, because this Selectable takes no pointer down or up
                // events; Unity's reports Pressed while the pointer is held on it.
                if (!IsInteractable()) return SelectionState.Disabled;
                if (_hasSelection) return SelectionState.Selected;
                if (_pointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        public virtual void Select()
        {
            if (EventSystem.current == null) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            _hasSelection = true;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            _hasSelection = false;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            _pointerInside = true;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            _pointerInside = false;
            DoStateTransition(currentSelectionState, false);
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            // SpriteSwap and Animation change nothing here, unlike Unity, which swaps the image's
            // sprite or sets the animator's trigger.
            if (!gameObject.activeInHierarchy || transition != Transition.ColorTint || targetGraphic == null) return;
            ColorBlock block = colors;
            Color tint;
            switch (state)
            {
                case SelectionState.Highlighted: tint = block.highlightedColor; break;
                case SelectionState.Pressed: tint = block.pressedColor; break;
                case SelectionState.Selected: tint = block.highlightedColor; break;
                case SelectionState.Disabled: tint = block.disabledColor; break;
                default: tint = block.normalColor; break;
            }
            targetGraphic.CrossFadeColor(tint * block.colorMultiplier, instant ? 0f : block.fadeDuration, true, true);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public Button() { UnityEventBase.Own(ref _onClick, this); }

        public ButtonClickedEvent onClick
        {
            get { return UnityEventBase.Own(ref _onClick, this); }
            set { _onClick = value; UnityEventBase.Own(ref _onClick, this); }
        }

        // A left click on an active, interactable button calls onClick.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // A null eventData counts as a left click here; Unity reads its button without a
            // check, so a null would throw.
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            onClick?.Invoke();
        }
    }

    /// <summary>
    /// Clicks do not flip this Toggle, unlike Unity's, which handles click and submit events; only
    /// setting isOn changes it, and there is no toggle group.
    /// </summary>
    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;

        private ToggleEvent _onValueChanged = new ToggleEvent();

        public Toggle() { UnityEventBase.Own(ref _onValueChanged, this); }

        public ToggleEvent onValueChanged
        {
            get { return UnityEventBase.Own(ref _onValueChanged, this); }
            set { _onValueChanged = value; UnityEventBase.Own(ref _onValueChanged, this); }
        }

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged?.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float _value;

        private SliderEvent _onValueChanged = new SliderEvent();

        public Slider() { UnityEventBase.Own(ref _onValueChanged, this); }

        public SliderEvent onValueChanged
        {
            get { return UnityEventBase.Own(ref _onValueChanged, this); }
            set { _onValueChanged = value; UnityEventBase.Own(ref _onValueChanged, this); }
        }
        // The range the scene gives the slider (the start sets it where it is not 0 to 1).
        public float minValue { get; set; } = 0f;
        /// <summary>
        /// Setting minValue or maxValue leaves the stored value as it is here; Unity clamps it
        /// again to the new range and may call onValueChanged.
        /// </summary>
        public float maxValue { get; set; } = 1f;

        // Clamped to the range; onValueChanged is called when it changes.
        public virtual float value
        {
            get { return _value; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (_value == clamped) return;
                _value = clamped;
                onValueChanged?.Invoke(clamped);
            }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
    }

    public class Scrollbar : Selectable
    {
        private float _value;

        public float value
        {
            get { return _value; }
            // No event is called when this changes, unlike Unity's Scrollbar, which has an
            // onValueChanged and calls it.
            set { _value = Mathf.Clamp01(value); }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        private string _text = string.Empty;
        private int _characterLimit;

        private SubmitEvent _onEndEdit = new SubmitEvent();

        public InputField()
        {
            UnityEventBase.Own(ref _onEndEdit, this);
            UnityEventBase.Own(ref _onValueChanged, this);
        }

        /// <summary>
        /// Nothing in this stub calls onEndEdit, since there is no typing or submit; in Unity,
        /// ending an edit calls it.
        /// </summary>
        public SubmitEvent onEndEdit
        {
            get { return UnityEventBase.Own(ref _onEndEdit, this); }
            set { _onEndEdit = value; UnityEventBase.Own(ref _onEndEdit, this); }
        }
        private OnChangeEvent _onValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged
        {
            get { return UnityEventBase.Own(ref _onValueChanged, this); }
            set { _onValueChanged = value; UnityEventBase.Own(ref _onValueChanged, this); }
        }

        // Cut to characterLimit (0: no limit); onValueChanged is called when it changes.
        public string text
        {
            get { return _text; }
            set
            {
                string next = value ?? string.Empty;
                if (_characterLimit > 0 && next.Length > _characterLimit) next = next.Substring(0, _characterLimit);
                if (next == _text) return;
                _text = next;
                onValueChanged?.Invoke(next);
            }
        }

        public int characterLimit
        {
            get { return _characterLimit; }
            set
            {
                _characterLimit = Math.Max(0, value);
                if (_characterLimit > 0 && _text.Length > _characterLimit) text = _text;
            }
        }
    }
}
