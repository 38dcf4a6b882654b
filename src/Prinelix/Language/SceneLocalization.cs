/*
 * Persistent singleton that owns the game's LocalizationHandler, created from the language path in
 * Options.GeneralSettings. A second instance destroys itself in Awake. Each Options.Loaded event
 * points the existing handler at the newly loaded path instead of building a new handler.
 */
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Language
{
    public class SceneLocalization : MonoBehaviour
    {
        private LocalizationHandler _localization;

        public static SceneLocalization Instance
        {
            get;
            private set;
        }

        public LocalizationHandler GetLocalization()
        {
            return _localization;
        }

        private void Awake()
        {
            if (Instance != null)
            {
                BravaNia.Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);

            Options.Loaded += Options_Loaded;

            Initialize();
        }

        private void OnDestroy()
        {
            // _localization is null on an instance that left Awake early, hence the
            // null-conditional.
            _localization?.Dispose();

            if (Instance == this)
            {
                Instance = null;
            }

            Options.Loaded -= Options_Loaded;
        }

        private void Initialize()
        {
            var langPath = Options.GeneralSettings.LangPath;
            _localization = new LocalizationHandler(langPath, false);
        }

        private void Options_Loaded(Serialization.Json.JObject data)
        {
            var langPath = Options.GeneralSettings.LangPath;
            _localization.SetLanguagePath(langPath);
        }
    }
}
