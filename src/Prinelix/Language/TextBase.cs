using System.Linq;
using Prinelix;
using Prinelix.Obfuscated.Language;
using Rewired;
using UnityEngine;

namespace Prinelix.Language
{
    /// <summary>
    /// A text string for UI text fields. Supports localization.
    /// </summary>
    public abstract class TextBase
    {
        /// <summary>
        /// Get the objects' format or its localized format.
        /// </summary>
        /// <returns>The name of the object for debugging purposes or its local name.</returns>
        public abstract override string ToString();
    }

    /// <summary>
    /// A simple text string that doesn't need translation.
    /// </summary>
    public class SimpleText : TextBase
    {
        [SerializeField] private string _text = "";

        public SimpleText(string text)
        {
            _text = text;
        }

        public string Text => _text;

        public override string ToString()
        {
            return _text;
        }
    }

    /// <summary>
    /// A localized text string and its translation.
    /// </summary>
    public class LocalizedText : TextBase
    {
        /// <summary>
        /// Localization slug.
        /// </summary>
        [SerializeField]
        [LocalizationTermDropdown]
        [LocalizationTermPreview]
        private string _term = "NONE";

        public string Term => _term;

        public void SetTerm(string term) { _term = term; }

        private string[] _args;
        public string[] Args => _args;

        public void SetArgs(params string[] args) { _args = args; }

        public LocalizedText()
        {
        }

        public LocalizedText(string term, params string[] args)
        {
            _term = term;
            _args = args;
        }

        /// <summary>
        /// Gets the localized text based on language handler.
        /// </summary>
        /// <returns>The terms translate text in the current language.</returns>
        public virtual string GetLocalizedText()
        {
            return Localization.GetLanguageHandler().Localize(_term, _args);
        }

        public override string ToString()
        {
            return GetLocalizedText();
        }
    }

    public partial class PlatformLocalizedText : LocalizedText, ISerializationCallbackReceiver
    {
       /// <summary>
       /// The inspector wrapper list. Actions are kept as plain ids in the serialized field below.
       /// </summary>
       [SerializeField] private RewiredActionIdWrapper[] _actions = { new RewiredActionIdWrapper(-1) };

       void ISerializationCallbackReceiver.OnBeforeSerialize()
       {
            // An empty or null list keeps the old ids rather than wiping them.
            if ((_actions != null) && (_actions.Length > 0))
            {
                _rewiredActions = _actions.Select(a => a.Id).ToArray();
            }
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Rebuilds the wrappers from the stored ids. A null id list leaves the wrappers null.
            _actions = _rewiredActions?.Select(r => new RewiredActionIdWrapper(r)).ToArray();
        }

        /// <summary>
        /// Sets the ids and rebuilds the wrappers to match.
        /// </summary>
        public void SetActions(params int[] actionIds)
        {
            _rewiredActions = actionIds;
            _actions = actionIds?.Select(r => new RewiredActionIdWrapper(r)).ToArray();
        }

        /// <summary>
        /// -1 is the default action id used when none is chosen.
        /// </summary>
        [SerializeField, HideInInspector] private int[] _rewiredActions = { -1 };
        private int _playerId;

        public void SetPlayer(int playerId) { _playerId = playerId; }

        public override string GetLocalizedText()
        {
            var text = base.GetLocalizedText();

            // Glyphs are put in after translation, so the translated text must still hold the
            // glyph markers.
            text = PlatformLocalization.GetHandler().SubstituteControllerGlyphs(text, _playerId, _rewiredActions);

            return text;
        }

        [System.Serializable]
        public struct RewiredActionIdWrapper
        {
            [RewiredActionDropdown]
            public int Id;
            public RewiredActionIdWrapper(int id)
            {
                Id = id;
            }
        }
    }
}
