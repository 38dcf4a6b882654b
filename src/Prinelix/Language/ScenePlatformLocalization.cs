/*
 * Persistent singleton that creates the PlatformLocalizationHandler from the ControllerGlyphs
 * resource and keeps a registry of Localizers. When Rewired reports a controller change, it
 * refreshes every registered Localizer that is bound to an action, so on-screen glyphs follow the
 * active device. A second instance destroys itself in Awake.
 */
using System.Collections.Generic;
using Prinelix.Events;
using UnityEngine;

namespace Prinelix.Language
{
    public class ScenePlatformLocalization : MonoBehaviour
    {
        [SerializeField]
        private PlatformLocalizationHandler _platformLocalization;

        private List<Localizer> _localizers = new List<Localizer>();

        public static ScenePlatformLocalization Instance
        {
            get;
            private set;
        }

        public PlatformLocalizationHandler GetPlatformLocalization()
        {
            return _platformLocalization;
        }

        private void Awake()
        {
            if (Instance != null)
            {
                Utilities.BravaNia.Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);

            var glyphsAsset = Resources.Load<ControllerGlyphs>("Localization/ControllerGlyphs");
            
            if (glyphsAsset == null)
            {
                Debug.LogError("ScenePlatformLocalization:: Failed to load glyphs asset.");
                // If the asset is missing, the handler stays null and no controller listener is
                // added; PlatformLocalization.GetHandler then falls back to the null handler.
                return;
            }
            
            _platformLocalization = new PlatformLocalizationHandler(glyphsAsset);
            EventManager.AddListener<RewiredControllerChangedEvent>(EventManager_RewiredControllerChanged);
        }

        private void OnDestroy()
        {
            EventManager.RemoveListener<RewiredControllerChangedEvent>(EventManager_RewiredControllerChanged);
            
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void AddLocalizer(Localizer localizer)
        {
            // Duplicates are ignored, so a single RemoveLocalizer call fully unregisters a
            // Localizer.
            if (!_localizers.Contains(localizer))
            {
                _localizers.Add(localizer);
            }
        }

        public void RemoveLocalizer(Localizer localizer)
        {
            _localizers.Remove(localizer);
        }

        private void EventManager_RewiredControllerChanged(RewiredControllerChangedEvent e)
        {
            Refresh();
        }
        
        private void Refresh()
        {
            Debug.Log($"ScenePlatformLocalization:: Refreshing widgets...");
			
            for (int i = 0; i < _localizers.Count; i++)
            {
                var localizer = _localizers[i];
			
                // Only localizers bound to an action depend on the controller, so the rest are
                // skipped.
                if (localizer.RewiredAction != -1)
                {
                    localizer.Refresh();
                }
            }
        }
    }
}
