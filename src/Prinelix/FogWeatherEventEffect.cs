namespace Prinelix
{
    using PostEffects;
    using UnityEngine;
    /// <summary>
    /// `FogWeatherEventEffect` is an inherited class of the abstract base class `WeatherEventEffectBase`.
    /// This class is responsible for managing the fog effects that are affected by weather events.
    /// </summary>
    public class FogWeatherEventEffect : WeatherEventEffectBase
    {
        // Data...
        #region Data...
        [Range(0f, 1f), SerializeField] float _affectFogPercent;
        [SerializeField] float _fogHeight = 80f;
        [SerializeField] float _fogVisibility;
        [SerializeField] AtmosphericFogController _fogController;
        #endregion
        
        // Implementation...
        #region Implementation...
        /// <summary>
        /// `UpdateEffect` is an overriden function from the base class `WeatherEventEffectBase` responsible for adjusting
        /// the storm fade of the scene and the fog height and visibility depending on the given fade.
        /// </summary>
        public override void UpdateEffect(float normalizedFade)
        {
            // _StormFade is a global shader value shared by every material that reads it.
            // _affectFogPercent caps it; for example, fade 1 with 0.4 gives 0.4.
            Shader.SetGlobalFloat("_StormFade", normalizedFade * _affectFogPercent);
            if (_fogController != null)
            {
                // Lerps from the controller's original values, so fade 0 leaves the fog untouched.
                // For example, an original height of 120 lerped toward 80 at fade 0.5 gives 100.
                _fogController.Height = Mathf.Lerp(_fogController.OriginalHeight, _fogHeight, normalizedFade);
                _fogController.StartDistance = Mathf.Lerp(_fogController.OriginalStartDistance, _fogVisibility, normalizedFade);
            }
        }

        /// <summary>
        /// `Cease` is an overriden function from the base class `WeatherEventEffectBase` responsible for 
        /// resetting the storm fade and restoring the original fog height and start distance.
        /// </summary>
        public override void Cease()
        {
            base.Cease();
            // Sets the global and the original fog values directly, rather than relying on a final
            // UpdateEffect at zero.
            Shader.SetGlobalFloat("_StormFade", 0f);
            if (_fogController != null)
            {
                _fogController.Height = _fogController.OriginalHeight;
                _fogController.StartDistance = _fogController.OriginalStartDistance;
            }
        }
        #endregion
    }
}
