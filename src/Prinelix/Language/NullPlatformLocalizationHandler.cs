/*
 * Fallback handler used when no real platform handler exists: it logs an error and returns the
 * text unchanged, with any tags left in place.
 */
using UnityEngine;

namespace Prinelix.Language
{
    public class NullPlatformLocalizationHandler : NullObject<NullPlatformLocalizationHandler>, IPlatformLocalizationHandler
    {
        public string SubstituteControllerGlyphs(string text, int playerId, params int[] actions)
        {
            Debug.LogError("NullPlatformLocalizationHandler:: No localization.");
            return text;
        }
    }
}
