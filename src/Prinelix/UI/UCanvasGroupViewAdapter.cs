/*
 * Exposes a CanvasGroup's interactable flag and alpha, finding the CanvasGroup on first use and
 * caching it.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class UCanvasGroupViewAdapter : MonoBehaviour, ICanvasGroupViewAdapter
    {
        private CanvasGroup _canvasGroup;

        protected CanvasGroup CanvasGroup
        {
            get
            {
                // Unity's == null treats a destroyed component as missing, so it is fetched again.
                // RequireComponent keeps one attached.
                if (_canvasGroup == null)
                {
                    _canvasGroup = GetComponent<CanvasGroup>();
                }
                return _canvasGroup;
            }
        }

        public bool Interactable
        {
            get
            {
                return CanvasGroup.interactable;
            }
            set
            {
                CanvasGroup.interactable = value;
            }
        }

        public float Alpha
        {
            get
            {
                return CanvasGroup.alpha;
            }
            set
            {
                CanvasGroup.alpha = value;
            }
        }
    }
}
