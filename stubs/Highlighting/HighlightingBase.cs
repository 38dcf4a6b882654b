// Stand-in for Highlighting System: HighlightingBase, the camera component that renders highlights (here: it marks a highlighting camera).
using UnityEngine;

namespace HighlightingSystem
{
    public class HighlightingBase : MonoBehaviour
    {
        /// <summary>True if the camera has an enabled HighlightingBase.</summary>
        public static bool IsHighlightingCamera(Camera camera)
        {
            if (camera == null)
                return false;
            HighlightingBase highlighting = camera.GetComponent<HighlightingBase>();
            return highlighting != null && highlighting.isActiveAndEnabled;
        }
    }
}
