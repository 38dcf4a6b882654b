/*
 * Drives the Ceto ocean's look and shared water shader values every frame. Update samples two
 * visibility curves at the normalized time of day. It then blends morning and midday colours by
 * sun altitude, darkening them toward weather colours while a storm event runs. The results go
 * into the Ocean instance and into global shader properties. At Start it copies the wind angle to
 * the ocean and applies water quality from the graphics options, and it reapplies quality whenever
 * options are applied.
 */
using Prinelix.Events;
using Ceto;
using static Options;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prinelix
{
    public class CetoSettings : Singleton<CetoSettings>
    {
        private float _aboveVisibility;
        private float _belowVisibility;

        [SerializeField] private AnimationCurve _aboveVisibilityCurve;
        [SerializeField] private AnimationCurve _belowVisibilityCurve;

        private Color _currentWaterColor;
        private Color _currentUnderwaterColor;
        private Color _currentScatterColor;
        private Color _currentUnderwaterInscatterColor;

        [SerializeField] private Color _morningWaterColor;
        [SerializeField] private Color _middayWaterColor;

        [SerializeField] private Color _morningUnderwaterColor;
        [SerializeField] private Color _middayUnderwaterColor;
        
        [SerializeField] private Color _morningScatterColor;
        [SerializeField] private Color _middayScatterColor;
        
        [SerializeField] private Color _morningUnderwaterInscatterColor;
        [SerializeField] private Color _middayUnderwaterInscatterColor;

        [SerializeField] private Color _weatherScatterColor;
        [SerializeField] private Color _weatherUnderwaterColor;

        [SerializeField] private Texture2D _causticsTexture;

        private UnderWater _underwater;
        private WaveSpectrum _waveSpectrum;

        public float BelowVisibility => _belowVisibility;

        public Color CurrentWaterColor => _currentWaterColor;

        public Color CurrentUnderwaterColor => _currentUnderwaterColor;

        public Color CurrentScatterColor => _currentScatterColor;

        public Color CurrentUnderwaterInscatterColor => _currentUnderwaterInscatterColor;

        public Color MorningWaterColor => _morningWaterColor;

        public Color MiddayWaterColor => _middayWaterColor;
        
        public Color MorningUnderwaterColor => _morningUnderwaterColor;

        public Color MiddayUnderwaterColor => _middayUnderwaterColor;
        
        public Color MorningScatterColor => _morningScatterColor;

        public Color MiddayScatterColor => _middayScatterColor;
        
        public Color MorningUnderwaterInscatterColor => _morningUnderwaterInscatterColor;

        public Color MiddayUnderwaterInscatterColor => _middayUnderwaterInscatterColor;

        public UnderWater Underwater
        {
            get
            {
                // Unity's object bool test also catches destroyed objects, so a missing or
                // destroyed reference is fetched again from the ocean.
                if (!_underwater)
                {
                    _underwater = Ceto.Ocean.Instance.UnderWater;
                }

                return _underwater;
            }
        }

        public WaveSpectrum WaveSpectrum
        {
            get
            {
                if (!_waveSpectrum)
                {
                    _waveSpectrum = Ceto.Ocean.Instance.Spectrum;
                }

                return _waveSpectrum;
            }
        }

        private void Start()
        {
            // Wind direction is copied once here; nothing in this class updates it later.
            Ceto.Ocean.Instance.windDir = Wind.Angle;
            EventManager.AddListener<OptionsAppliedEvent>(OnOptionsApplied);
            LoadOptions();
        }

        protected override void OnDestroy()
        {
            // The listener is removed before the base teardown, pairing the AddListener in Start.
            EventManager.RemoveListener<OptionsAppliedEvent>(OnOptionsApplied);
            base.OnDestroy();
        }

        private void OnOptionsApplied(OptionsAppliedEvent e)
        {
            LoadOptions();
        }

        public void LoadOptions()
        {
            WaveSpectrum spectrum = Ceto.Ocean.Instance.Spectrum;
            ProjectedGrid grid = Ceto.Ocean.Instance.Grid;
            // Maps quality to grid resolution, FFT size and feature toggles. ULTRA and HIGH differ
            // only in grid resolution, and HIGH and MEDIUM only in Fourier size. LOW also turns
            // off foam, and LAPTOP also turns off displacements and read-back. A value without a
            // case leaves the current settings untouched.
            switch (Options.GraphicsSettings.WaterQuality)
            {
                case Quality_LAPTOP_ULTRA.ULTRA:
                    grid.resolution = MESH_RESOLUTION.HIGH;
                    spectrum.fourierSize = FOURIER_SIZE.MEDIUM_64_CPU;
                    spectrum.disableDisplacements = false;
                    spectrum.disableReadBack = false;
                    spectrum.disableFoam = false;
                    break;
                case Quality_LAPTOP_ULTRA.HIGH:
                    grid.resolution = MESH_RESOLUTION.MEDIUM;
                    spectrum.fourierSize = FOURIER_SIZE.MEDIUM_64_CPU;
                    spectrum.disableDisplacements = false;
                    spectrum.disableReadBack = false;
                    spectrum.disableFoam = false;
                    break;
                case Quality_LAPTOP_ULTRA.MEDIUM:
                    grid.resolution = MESH_RESOLUTION.MEDIUM;
                    spectrum.fourierSize = FOURIER_SIZE.LOW_32_CPU;
                    spectrum.disableDisplacements = false;
                    spectrum.disableReadBack = false;
                    spectrum.disableFoam = false;
                    break;
                case Quality_LAPTOP_ULTRA.LOW:
                    grid.resolution = MESH_RESOLUTION.LOW;
                    spectrum.fourierSize = FOURIER_SIZE.LOW_32_CPU;
                    spectrum.disableDisplacements = false;
                    spectrum.disableReadBack = false;
                    spectrum.disableFoam = true;
                    break;
                case Quality_LAPTOP_ULTRA.LAPTOP:
                    grid.resolution = MESH_RESOLUTION.LOW;
                    spectrum.fourierSize = FOURIER_SIZE.LOW_32_CPU;
                    spectrum.disableDisplacements = true;
                    spectrum.disableReadBack = true;
                    spectrum.disableFoam = true;
                    break;
            }
        }

        public void SetCaustics(bool caustics)
        {
            // One keyword is enabled and its opposite disabled, so exactly one caustics variant is
            // active; for example, true enables the ON keyword and disables OFF.
            Shader.EnableKeyword(caustics ? "PRINELIX_CAUSTICS_ON" : "PRINELIX_CAUSTICS_OFF");
            Shader.DisableKeyword(caustics ? "PRINELIX_CAUSTICS_OFF" : "PRINELIX_CAUSTICS_ON");
        }

        private void Update()
        {
            // Visibility is computed first because UpdateWaterColor pushes _AboveVisibility and
            // _BelowVisibility to shaders, so this frame's values are sent.
            UpdateWaterVisibility(GameTime.Instance.NormalizedTime);
            UpdateWaterColor(Atmosphere.Instance.CurrentIlluminary.Light, Atmosphere.Instance.Altitude);
        }

        #region Colors

        public void UpdateWaterVisibility(float normalizedTime)
        {
            _aboveVisibility = _aboveVisibilityCurve.Evaluate(normalizedTime);
            _belowVisibility = _belowVisibilityCurve.Evaluate(normalizedTime);
        }

        public void UpdateWaterColor(Light light, float altitude)
        {
            //Fade based on WeatherEvent
            WeatherEvent weatherEvent = AtmosphereStorm.Instance?.CurrentWeatherEvent;
            // The weather factor is 1 with no started event; with a started event at fade 0.25 it
            // becomes 0.75.
            float weatherFactor = weatherEvent != null && weatherEvent.HasStarted ? 1f - weatherEvent.NormalizedFadeValue : 1f;
            // Negative altitude is clamped to 0, so at night the blends sit on the morning
            // colours. For example, altitude 0.5 with factor 0.75 gives lerpAlt 0.375.
            float lerpAlt = Mathf.Max(0f, altitude) * weatherFactor;
		    // An exponent below 1 lifts small values: 0.375 becomes about 0.555, so water and
		    // underwater colours reach midday sooner than scatter colours, which use the linear
		    // lerpAlt.
		    float lerpAltPow = Mathf.Pow(lerpAlt, 0.6f);
            // Uses raw altitude, not the weather-scaled value, so scatter still blends in daylight
            // during a storm, only with a smaller factor.
            bool isDaytime = (altitude > 0f);

            _currentWaterColor = Color.Lerp(_morningWaterColor, _middayWaterColor, lerpAltPow);
            _currentUnderwaterColor = Color.Lerp(_morningUnderwaterColor, _middayUnderwaterColor, lerpAltPow);
            _currentScatterColor = isDaytime ? Color.Lerp(_morningScatterColor, _middayScatterColor, lerpAlt) : Color.black;
            _currentUnderwaterInscatterColor = isDaytime ? Color.Lerp(_morningUnderwaterInscatterColor, _middayUnderwaterInscatterColor, lerpAlt) : Color.black;
            
            //Fade from weather to black at night
            if (weatherEvent != null && weatherEvent.HasStarted)
            {
                // Color.Lerp clamps its factor, so at zero or negative altitude these targets are
                // black. The scatter and underwater colours then move toward them by the fade
                // value, while water and inscatter colours are left as blended above.
                Color nightScatterColor = Color.Lerp(Color.black, _weatherScatterColor, altitude);
                Color nightUnderwaterColor = Color.Lerp(Color.black, _weatherUnderwaterColor, altitude);
                _currentScatterColor = Color.Lerp(_currentScatterColor, nightScatterColor, weatherEvent.NormalizedFadeValue);
                _currentUnderwaterColor = Color.Lerp(_currentUnderwaterColor, nightUnderwaterColor, weatherEvent.NormalizedFadeValue);
            }

            // Foam follows raw altitude, ignoring weather: 0.05 at or below the horizon, rising to
            // 2 at altitude 1.
            Ceto.Ocean.Instance.foamIntensity = Mathf.Lerp(0.05f, 2f, Mathf.Pow(Mathf.Max(0f, altitude), 0.6f));

            // The sun object and absorption tint follow whichever light is currently illuminating,
            // so a switch of light takes effect the next frame.
            Ceto.Ocean.Instance.m_sun = light.gameObject;
            Ceto.Ocean.Instance.UnderWater.aboveAbsorptionModifier.tint = light.color;
            Ceto.Ocean.Instance.UnderWater.aboveInscatterModifier.color = _currentWaterColor;

            // _SunFade is lerpAlt clamped to 0..1, so it carries the weather dimming as well.
            Shader.SetGlobalFloat("_SunFade", Mathf.Clamp01(lerpAlt));
            Shader.SetGlobalFloat("_AboveVisibility", _aboveVisibility);
            Shader.SetGlobalFloat("_BelowVisibility", _belowVisibility);
            // Colours are converted to linear space before being set as shader globals.
            Shader.SetGlobalColor("_Prinelix_OceanColor", _currentWaterColor.linear);
            Shader.SetGlobalColor("_Prinelix_OceanScatterColor", _currentScatterColor.linear);
            Shader.SetGlobalColor("_Prinelix_UnderwaterColor", _currentUnderwaterColor.linear);
            Shader.SetGlobalColor("_Prinelix_UnderwaterInscatterColor", _currentUnderwaterInscatterColor.linear);
            Shader.SetGlobalTexture("Prinelix_CausticsTex", _causticsTexture);
        }

        #endregion
    }
}
