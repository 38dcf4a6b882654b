/*
 * Fishing HUD with a reel slider and an endurance slider, each set through NormalizedValue, and a
 * panel toggled by UpdateReelShow. SetView ignores its argument, so the panel and sliders come
 * only from inspector fields.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class FishingRodHud : ControllerBase
    {
        public IGameObjectViewAdapter Panel
        {
            get
            {
                return _panel;
            }
        }

        [SerializeField]
        private GameObjectViewAdapter _panel;
        [SerializeField]
        private TMPSliderViewAdapter _reelSlider;
        [SerializeField]
        private TMPSliderViewAdapter _enduranceSlider;

        public override void SetView(ViewAdapterBase view)
        {
        }

        public void UpdateReelValue(float value)
        {
            _reelSlider.NormalizedValue = value;
        }

        public void UpdateEnduranceValue(float value)
        {
            _enduranceSlider.NormalizedValue = value;
        }

        public void UpdateReelShow(bool show)
        {
            if (show)
            {
                Show();
            }
            else if (!show)
            {
                Hide();
            }
        }

        private void Show()
        {
            // Writes Active only when it changes, so repeated show or hide calls leave the panel
            // untouched.
            if (!_panel.Active)
            {
                _panel.Active = true;
            }
        }

        private void Hide()
        {
            if (_panel.Active)
            {
                _panel.Active = false;
            }
        }
    }
}
