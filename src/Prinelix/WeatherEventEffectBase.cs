namespace Prinelix
{
    using UnityEngine;
    /// <summary>
    /// `WeatherEventEffectBase` is a serializable abstract base class for all effects related to `WeatherEvent` classes. This class
    /// cannot be used to create prefabs and instead should be abstracted for each weather event effect and reused throughout the experience.
    /// </summary>
    [System.Serializable]
    public abstract class WeatherEventEffectBase : MonoBehaviour
    {
        // Properties...
        #region Properties...
        /// <summary>
        /// `WeatherEvent` is a protected property that is our cached `WeatherEvent` instance.
        /// </summary>
        protected WeatherEvent WeatherEvent => _weatherEvent;
        #endregion

        // Implementation...
        #region Implementation...
        /// <summary>
        /// `InitializeEffect` is a normal virtual function not requiring an overriden instance. This function is
        /// responsible for updating our instance of the `WeatherEvent` class and can be overriden.
        /// </summary>
        public virtual void InitializeEffect(WeatherEvent weather)
        {
            // Overrides call this first, so WeatherEvent is set even when they return early for an
            // empty array or a missing ocean. The base Cease leaves the cached event in place.
            _weatherEvent = weather;
        }

        /// <summary>
        /// `Cease` is a normal virtual function not requiring an overriden instance. This function is responsible
        /// for handling clean-up after a weather event has ended and can be overriden.
        /// </summary>
        public virtual void Cease()
        {
        }

        /// <summary>
        /// `UpdateEffect` is an abstract function requiring an overriden instance and is responsible for updating
        /// the effect(s) and provides a normalized float as the argument `normalized fade`.
        /// </summary>
        public abstract void UpdateEffect(float normalizedFade);
        #endregion

        // Data...
        #region Data...
        WeatherEvent _weatherEvent;
        #endregion
    }
}
