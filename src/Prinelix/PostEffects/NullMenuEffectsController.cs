/*
 * Implements the menu-effects interface with methods that only log an error each time they are
 * called.
 */
using UnityEngine;


namespace Prinelix.PostEffects
{
    public class NullMenuEffectsController : NullObject<NullMenuEffectsController>, IMenuEffectsController
    {
        public void SetMaskTexture(Texture2D texture)
        {
            Debug.LogError($"NullMenuEffectsController::SetTexture:: Not implemented!");
        }

        public void Show()
        {
            Debug.LogError($"NullMenuEffectsController::Show:: Not implemented!");
        }

        public void Hide()
        {
            Debug.LogError($"NullMenuEffectsController::Hide:: Not implemented!");
        }
    }
}
