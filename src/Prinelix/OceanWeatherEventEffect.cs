namespace Prinelix
{
    using System;
    using Ceto;
    using UnityEngine;
    /// <summary>
    /// `OceanWeatherEventEffect` is an inherited class of the abstract base class `WeatherEventEffectBase`.
    /// This class is responsible for managing the ocean conditions that are affected by weather events.
    /// </summary>
    public class OceanWeatherEventEffect : WeatherEventEffectBase
    {
        // Nested types...
        [Serializable]
        public struct OceanProperties
        {
            // Data...
            #region Data...
            public float WaveAge;
            public float WindSpeed;
            public float FoamAmount;
            #endregion
        }

        // Data...
        #region Data...
        [SerializeField] OceanProperties _oceanProperties;
        /// <summary>
        /// Cached on the first InitializeEffect that finds an Ocean instance, and reused for every
        /// later event.
        /// </summary>
        WaveSpectrum _spectrum;
        OceanProperties _previousOceanProperties;
        #endregion

        // Implementation...
        #region Implementation...
        /// <summary>
        /// `InitializeEffect` is an overriden function from the base class `WeatherEventEffectBase` responsible for
        /// caching the ocean spectrum and remembering its current properties.
        /// </summary>
        public override void InitializeEffect(WeatherEvent weather)
        {
            base.InitializeEffect(weather);
            if (Ceto.Ocean.Instance == null)
            {
                return;
            }
            if (_spectrum == null)
            {
                _spectrum = Ceto.Ocean.Instance.Spectrum;
            }
            // A snapshot of the ocean when this event starts. UpdateEffect lerps away from it and
            // Cease restores it.
            _previousOceanProperties = new OceanProperties
            {
                WaveAge = _spectrum.waveAge,
                WindSpeed = _spectrum.windSpeed,
                FoamAmount = _spectrum.foamAmount
            };
        }

        /// <summary>
        /// `UpdateEffect` is an overriden function from the base class `WeatherEventEffectBase` responsible for adjusting
        /// the ocean properties depending on the given fade.
        /// </summary>
        public override void UpdateEffect(float normalizedFade)
        {
            if (Ceto.Ocean.Instance == null)
            {
                return;
            }
            // Nothing is written while the spectrum is building a new condition. That frame's fade
            // is skipped, not queued.
            if (_spectrum.IsCreatingNewCondition == false)
            {
                var newWind = Mathf.Lerp(_previousOceanProperties.WindSpeed, _oceanProperties.WindSpeed, normalizedFade);
                // Wind moves only in 0.05 steps and is written only when the snapped value
                // differs; for example, 7.23 snaps to 7.25.
                newWind = Mathf.Round(newWind / 0.05f) * 0.05f;
                if (Mathf.Approximately(_spectrum.windSpeed, newWind) == false)
                {
                    _spectrum.windSpeed = newWind;
                }
                var newWaveAge = Mathf.Lerp(_previousOceanProperties.WaveAge, _oceanProperties.WaveAge, normalizedFade);
                // Wave age moves in 0.02 steps; for example, 0.853 gives 42.65 steps, which rounds
                // to 43, giving 0.86.
                newWaveAge = Mathf.Round(newWaveAge / 0.02f) * 0.02f;
                if (Mathf.Approximately(_spectrum.waveAge, newWaveAge) == false)
                {
                    _spectrum.waveAge = newWaveAge;
                }
                // Foam is written every frame, without snapping or a change check.
                _spectrum.foamAmount = Mathf.Lerp(_previousOceanProperties.FoamAmount, _oceanProperties.FoamAmount, normalizedFade);
            }
        }

        /// <summary>
        /// `Cease` is an overriden function from the base class `WeatherEventEffectBase` responsible for 
        /// restoring the ocean properties remembered when the effect was initialized.
        /// </summary>
        public override void Cease()
        {
            if (Ceto.Ocean.Instance == null)
            {
                return;
            }
            // Restores all three values from the snapshot taken at InitializeEffect, whatever fade
            // was reached.
            _spectrum.waveAge = _previousOceanProperties.WaveAge;
            _spectrum.windSpeed = _previousOceanProperties.WindSpeed;
            _spectrum.foamAmount = _previousOceanProperties.FoamAmount;
        }
        #endregion
    }
}
