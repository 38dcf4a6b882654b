/*
 * Unity implementation of the radial bar view. It exposes serialized canvas group and fill image
 * adapters, and it swaps the icon image's sprite according to the attribute type, using one
 * serialized sprite per type.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class URadialBarViewAdapter : RadialBarViewAdapterBase
    {
        [SerializeField] private UCanvasGroupViewAdapter _canvasGroup = null;
        [SerializeField] private UFilledImageViewAdapter _radialBar = null;
        [SerializeField] private UImageViewAdapter _iconImage = null;

        [SerializeField] private Sprite _healthSprite = null;
        [SerializeField] private Sprite _waterSprite = null;
        [SerializeField] private Sprite _fuelSprite = null;
        [SerializeField] private Sprite _completionSprite = null;
        [SerializeField] private Sprite _constructionSprite = null;

        public override ICanvasGroupViewAdapter CanvasGroup { get { return _canvasGroup; } }
        public override IFilledImageViewAdapter RadialBar { get { return _radialBar; } }

        public override void SetIcon(IconType iconType)
        {
            Sprite newSprite;
            switch (iconType)
            {
                case IconType.Water:
                    newSprite = _waterSprite;
                    break;
                case IconType.Fuel:
                    newSprite = _fuelSprite;
                    break;
                case IconType.Completion:
                    newSprite = _completionSprite;
                    break;
                case IconType.Construction:
                    newSprite = _constructionSprite;
                    break;
                // Health and any IconType without its own case use the health sprite, so any other
                // type shows the health icon.
                case IconType.Health:
                default:
                    newSprite = _healthSprite;
                    break;
            }

            _iconImage.Sprite = newSprite;
        }
    }
}
