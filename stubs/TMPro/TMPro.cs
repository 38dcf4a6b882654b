// Stand-in for TextMesh Pro (namespace TMPro): the UI text and input field the game uses. They hold their text and draw nothing.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string _text = string.Empty;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        private string _text = string.Empty;
        private int _characterLimit;

        private SubmitEvent _onEndEdit = new SubmitEvent();

        public TMP_InputField()
        {
            UnityEventBase.Own(ref _onEndEdit, this);
            UnityEventBase.Own(ref _onValueChanged, this);
        }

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

        // Focus for typing: the field becomes the event system's selection.
        public void ActivateInputField()
        {
            Select();
        }
    }
}
