/*
 * Keeps a TextMeshProUGUI in sync with a localization term, substituting controller glyphs when a
 * Rewired action is set. Whenever the sibling TMPLabelViewAdapter reports a text change, the term
 * is localized and then passed through the platform handler; Refresh forces the same path. Each
 * instance registers with ScenePlatformLocalization in Awake. That registry calls Refresh on the
 * localizers bound to an action whenever the controller changes.
 */
using System;
using Prinelix.UI;
using RewiredConsts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.Language
{
    [RequireComponent(typeof (TMPLabelViewAdapter))]
    [RequireComponent(typeof (TextMeshProUGUI))]
    public class Localizer : MonoBehaviour
    {
        [Header("Localization Term")]
        [SerializeField]
        [LocalizationTermDropdown]
        [LocalizationTermPreview]
        private string _term = "NONE";

        [Header("{PLATFORM} Term")]
        [SerializeField]
        [RewiredActionDropdown]
        private int _rewiredAction = -1;

        private TMPLabelViewAdapter _label;

        private TextMeshProUGUI _text;

        private bool _dynamic;

        public string Term
        {
            get
            {
                return _term;
            }
        }

        public int RewiredAction
        {
            get
            {
                return _rewiredAction;
            }
        }
        
        private void Awake()
        {
            // Checked only once here, so the flag stays set after dynamic text overwrites _term.
            _dynamic = _term.Equals("DYNAMIC");
            // ScenePlatformLocalization must already exist at this point; OnDestroy uses the
            // null-conditional and tolerates it being gone.
            ScenePlatformLocalization.Instance.AddLocalizer(this);
        }

        private void OnDestroy()
        {
            ScenePlatformLocalization.Instance?.RemoveLocalizer(this);
        }

        private void OnEnable()
        {
            Refresh();
        }

        public void Refresh()
        {
            // The adapter is fetched and subscribed to only once, so repeated Refresh calls add no
            // duplicate handlers.
            if (_label == null)
            {
                _label = GetComponent<TMPLabelViewAdapter>();
                _label.TextChanged += Label_TextChanged;
            }

            if (_text == null)
            {
                _text = GetComponent<TextMeshProUGUI>();
            }

            Label_TextChanged(_label, EventArgs.Empty);
        }

        private void Label_TextChanged(ILabelViewAdapter sender, EventArgs args)
        {
            if (_dynamic)
            {
                _term = sender.Text;
            }

            _text.text = Format(_term);
        }

        private string Format(string term)
        {
            return LocalizePlatform(Localize(term));
        }
        
        private string Localize(string term)
        {
            // A blank term yields an empty string, which LocalizePlatform then returns as empty
            // without looking up glyphs.
            if (string.IsNullOrWhiteSpace(term))
            {
                return string.Empty;
            }

            return Localization.GetLanguageHandler().LocalizeMany(term, ' ');
        }
        
        private string LocalizePlatform(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            
            if (_rewiredAction != -1)
            {
                // Glyphs are chosen for the Rewired player that owns this label's canvas.
                var player = RewiredUtilities.GetPlayerFromCanvas(_text.canvas);
                return PlatformLocalization.GetHandler().SubstituteControllerGlyphs(text, player.id, _rewiredAction);
            }

            return text;
        }
    }
}
