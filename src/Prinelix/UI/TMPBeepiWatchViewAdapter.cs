/*
 * Drives a watch display that its own camera renders into a 256x256 render texture. A controller
 * pushes temperature, time, needs and skill values through the setters, which write labels, slider
 * bars and sprites. Screens are the GameObjects in _watchModes, one active at a time, and mode 2
 * also rebuilds a list of status effect labels from the controller's player. SetController must be
 * called before mode 2 is shown. Show and Hide switch the camera on and off, so the texture is
 * only rendered while the watch is visible.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
    public class TMPBeepiWatchViewAdapter : WatchViewAdapterBase
    {
        [SerializeField]
        UnityEngine.Camera _camera;

        [SerializeField]
        GameObjectViewAdapter[] _watchModes;
        [SerializeField]
        TransformViewAdapter _statusLabelsContainer;
        [SerializeField]
        TMPLabelViewAdapter _statusLabelPrefab;

        [SerializeField]
        UImageViewAdapter _healthIcon;
        [SerializeField]
        UImageViewAdapter _hungerIcon;
        [SerializeField]
        UImageViewAdapter _thirstIcon;
        [SerializeField]
        UImageViewAdapter _sleepIcon;

        [SerializeField]
        USliderViewAdapter _healthBar;
        [SerializeField]
        USliderViewAdapter _hungerBar;
        [SerializeField]
        USliderViewAdapter _thirstBar;
        [SerializeField]
        USliderViewAdapter _sleepBar;

        [SerializeField]
        USliderViewAdapter _huntingBar;
        [SerializeField]
        USliderViewAdapter _cookingBar;
        [SerializeField]
        USliderViewAdapter _harvestingBar;
        [SerializeField]
        USliderViewAdapter _physicalBar;
        [SerializeField]
        USliderViewAdapter _craftsmanshipBar;

        [Space]
        [SerializeField]
        TMPLabelViewAdapter _huntingLabel;
        [SerializeField]
        TMPLabelViewAdapter _cookingLabel;
        [SerializeField]
        TMPLabelViewAdapter _harvestingLabel;
        [SerializeField]
        TMPLabelViewAdapter _physicalLabel;
        [SerializeField]
        TMPLabelViewAdapter _craftsmanshipLabel;

        [Space]
        [SerializeField]
        TMPLabelViewAdapter _clockLabel;
        [SerializeField]
        TMPLabelViewAdapter _dateLabel;
        [SerializeField]
        TMPLabelViewAdapter _temperatureLabel;
        [SerializeField]
        TMPLabelViewAdapter _daysLabel;
        [SerializeField]
        TMPLabelViewAdapter _uvIndexLabel;

        [SerializeField]
        UImageViewAdapter _temperatureImage;
        [SerializeField]
        Sprite _temperatureSprite;
        [SerializeField]
        Sprite _heatwaveSprite;

        public override Camera Camera => _camera;

        bool _celsius;
        /// <summary>
        /// -1 means no mode has been chosen yet, and no mode object matches it.
        /// </summary>
        int _currentMode = -1;
        WatchController _controller;

        void Start()
        {
            // Depth 0 means the texture has no depth buffer.
            var renderTexture = new RenderTexture(256, 256, 0, RenderTextureFormat.ARGB32)
            {
                filterMode = FilterMode.Bilinear,
                anisoLevel = 7,
                useMipMap = false,
                wrapMode = TextureWrapMode.Clamp
            };

            _camera.targetTexture = renderTexture;
        }

        public override void SetController(WatchController controller)
        {
            _controller = controller;
        }

        void OnDestroy()
        {
            // The texture created in Start belongs to this adapter, so it is destroyed with the
            // adapter and detached from the camera.
            Prinelix.Utilities.BravaNia.Destroy(_camera.targetTexture);
            _camera.targetTexture = null;
        }

        public override void Show()
        {
            _camera.enabled = true;
            
            // Reapplies the stored mode so that mode 2 refreshes its status labels on every Show.
            // With the initial -1, the call returns early and leaves the mode objects as they are.
            SetWatchMode(_currentMode);

            base.Show();
        }

        public override void Hide()
        {
            _camera.enabled = false;

            base.Hide();
        }

        public override void SetTemperature(float temperature)
        {
            // The raw value is labelled F, and Celsius mode converts it with ToCelsius. For
            // example, 72.46 shows as " 72.5F": F1 rounds it to 72.5, then it is padded to five
            // characters.
            var displayedTemperature = _celsius ? temperature.ToCelsius() : temperature;
            _temperatureLabel.Text = $"{displayedTemperature.ToString("F1").PadLeft(5, ' ')}{(_celsius ? "C": "F")}";
        }

        public override void SetTemperatureUnits(Temperature temperature)
        {
            // Only stores the flag; the label shows the new unit at the next SetTemperature call.
            _celsius = temperature == Temperature.CELSIUS;
        }

        public override void SetHeatwave(bool heatwave)
        {
            _temperatureImage.Sprite = heatwave ? _heatwaveSprite : _temperatureSprite;
        }

        public override void SetUVIndex(string uvIndex)
        {
            _uvIndexLabel.Text = uvIndex;
        }

        public override void SetClock(string clock)
        {
            _clockLabel.Text = clock;
        }

        public override void SetDate(string date)
        {
            _dateLabel.Text = date;
        }

        public override void SetDays(string days)
        {
            _daysLabel.Text = $"{days} DAYS SURVIVED";
        }

        public override void SetHealth(float health)
        {
            _healthBar.NormalizedValue = health;
        }

        public override void SetHunger(float hunger)
        {
            _hungerBar.NormalizedValue = hunger;
        }

        public override void SetThirst(float thirst)
        {
            _thirstBar.NormalizedValue = thirst;
        }

        public override void SetSleep(float sleep)
        {
            _sleepBar.NormalizedValue = sleep;
        }

        public override void SetHunting(float hunting)
        {
            // The label is enabled only when the value is zero or below; the other four skill
            // setters follow the same rule.
            _huntingLabel.Enabled = hunting <= 0;
            _huntingBar.NormalizedValue = hunting;
        }

        public override void SetCooking(float cooking)
        {
            _cookingLabel.Enabled = cooking <= 0;
            _cookingBar.NormalizedValue = cooking;
        }

        public override void SetHarvesting(float harvesting)
        {
            _harvestingLabel.Enabled = harvesting <= 0;
            _harvestingBar.NormalizedValue = harvesting;
        }

        public override void SetPhysical(float physical)
        {
            _physicalLabel.Enabled = physical <= 0;
            _physicalBar.NormalizedValue = physical;
        }

        public override void SetCraftsmanship(float craftsmanship)
        {
            _craftsmanshipLabel.Enabled = craftsmanship <= 0;
            _craftsmanshipBar.NormalizedValue = craftsmanship;
        }

        public override void SetWatchMode(int mode)
        {
            // Selecting the current mode again is skipped, except for mode 2, whose status labels
            // are rebuilt each time it is set.
            if (_currentMode != 2 && _currentMode == mode)
            {
                return;
            }

            _currentMode = mode;

            // Activates only the object at index mode; an index outside the array, such as -1,
            // deactivates all of them.
            for (int index = 0; index < _watchModes.Length; index += 1)
            {
                var setEnabled = index == _currentMode;
                _watchModes[index].Active = setEnabled;
            }

            if (_currentMode == 2)
            {
                // Needs SetController to have been called first. A null statusLabels list leaves
                // the previous labels in place.
                var statusLabels = _controller.Player.Statistics.GetStatusEffectsWatch();
                if (statusLabels != null)
                {
                    CreateStatusLabels(statusLabels);
                }
            }
        }

        public override void CycleWatchModeForward()
        {
            int mode = _currentMode + 1;

            // Wraps past the last screen back to 0. With three modes, 2 goes to 0, and the initial
            // -1 also goes to 0.
            if (mode > _watchModes.Length - 1)
            {
                mode = 0;
            }

            SetWatchMode(mode);
        }

        public override void CycleWatchModeBackward()
        {
            int mode = _currentMode - 1;

            // Wraps below 0 to the last screen; starting from the initial -1 this also gives the
            // last screen.
            if (mode < 0)
            {
                mode = _watchModes.Length - 1;
            }

            SetWatchMode(mode);
        }

        public void CreateStatusLabels(IList<string> labels)
        {
            // The old labels are destroyed before new ones are made, so the container holds only
            // the latest list.
            Prinelix.Utilities.BravaNia.DestroyAllChildren(_statusLabelsContainer);

            for (int index = 0; index < labels.Count; index += 1)
            {
                var label = labels[index];

                var newLabel = Instantiate(_statusLabelPrefab);
                // Passing false keeps the prefab's local layout under the container instead of its
                // world position.
                newLabel.transform.SetParent(_statusLabelsContainer.Transform, false);
                newLabel.Text = label.ToUpper();
            }
        }
    }
}
