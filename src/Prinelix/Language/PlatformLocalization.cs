/*
 * Returns the scene's platform handler, or the shared null handler when the scene has none, so
 * callers never receive null.
 */
using Rewired;
using UnityEngine;

namespace Prinelix.Language
{
    public static class PlatformLocalization
    {
        public static IPlatformLocalizationHandler GetHandler()
        {
            IPlatformLocalizationHandler handler = ScenePlatformLocalization.Instance.GetPlatformLocalization();
            
            return (handler == null) ? NullObject<NullPlatformLocalizationHandler>.Instance : handler;
        }
    }
}
