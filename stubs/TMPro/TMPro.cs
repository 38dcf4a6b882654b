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

    /// <summary>The input field of TextMesh Pro: the UI input field (text, character limit, onEndEdit, onValueChanged).</summary>
    public class TMP_InputField : InputField
    {
        // Focus for typing: the field becomes the event system's selection.
        public void ActivateInputField()
        {
            Select();
        }
    }
}
