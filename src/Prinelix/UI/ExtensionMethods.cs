/*
 * Moves a filled image's fill part of the way toward a target value on each call.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.UI
{
    public static class ExtensionMethods
    {
        public static void SmoothFill(this IFilledImageViewAdapter image, float value, float smoothing)
        {
            // Unscaled time keeps easing while the game is paused. Lerp clamps t to 1, so a large
            // step lands on the target.
            image.Fill = Mathf.Lerp(image.Fill, value, Time.unscaledDeltaTime * smoothing);
        }
    }
}
