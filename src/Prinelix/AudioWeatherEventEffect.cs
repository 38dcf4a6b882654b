namespace Prinelix
{
    using System;
    using UnityEngine;
    /// <summary>
    /// `AudioWeatherEventEffect` is an inherited class of the abstract base class `WeatherEventEffectBase`.
    /// This class is responsible for managing the effects of audio that are affected by weather events.
    /// </summary>
    public class AudioWeatherEventEffect : WeatherEventEffectBase
    {
        // Data...
        #region Data...
        [SerializeField] Audio[] _audio;
        #endregion

        // Implementation...
        #region Implementation...
        /// <summary>
        /// `InitializeEffect` is an overriden function from the base class `WeatherEventEffectBase` responsible for
        /// activating and starting all audio sources at zero volume, remembering their original volume.
        /// </summary>
        public override void InitializeEffect(WeatherEvent weather)
        {
            // The base call comes before the empty-array return, so WeatherEvent is cached even
            // when there is no audio.
            base.InitializeEffect(weather);
            if (_audio.Length == 0)
            {
                return;
            }
            for (var index = 0; index < _audio.Length; index++)
            {
                _audio[index].AudioSource.gameObject.SetActive(true);
                _audio[index].AudioSource.Play();
                // The volume is captured only on the first initialisation. Later events find the
                // source at whatever level the last fade left, so reading it again would record
                // that level instead of the authored volume.
                if (_audio[index].Initialized == false)
                {
                    _audio[index].OriginalVolume = _audio[index].AudioSource.volume;
                }
                // Sources start playing but silent. UpdateEffect then raises them from zero.
                _audio[index].AudioSource.volume = 0f;
                _audio[index].Initialized = true;
            }
        }

        /// <summary>
        /// `UpdateEffect` is an overriden function from the base class `WeatherEventEffectBase` responsible for adjusting
        /// the volume of all audio provided within the `_audio` array.
        /// </summary>
        public override void UpdateEffect(float normalizedFade)
        {
            if (_audio.Length == 0)
            {
                return;
            }
            for (var index = 0; index < _audio.Length; index++)
            {
                // The eased fade is scaled by the volume recorded at first initialisation, so the
                // source stays within its authored level while the eased value stays within 0 to
                // 1.
                var volume = Easing.EaseIn(normalizedFade, EasingType.Cubic) * _audio[index].OriginalVolume;
                _audio[index].AudioSource.volume = volume;
            }
        }

        /// <summary>
        /// `Cease` is an overriden function from the base class `WeatherEventEffectBase` responsible for 
        /// deactivating the game objects of all audio sources within the `_audio` array.
        /// </summary>
        public override void Cease()
        {
            base.Cease();
            if (_audio.Length == 0)
            {
                return;
            }
            for (var index = 0; index < _audio.Length; index++)
            {
                // Only deactivates the sources. The volume stays at the last fade value until the
                // next InitializeEffect sets it back to zero.
                _audio[index].AudioSource.gameObject.SetActive(false);
            }
        }
        #endregion

        // Nested types...
        #region Nested types...
        /// <summary>
        /// <inheritdoc cref="AudioWeatherEventEffect"/>
        /// <para><see langword="public class"/> <see cref="Audio"/>.</para>
        /// </summary>
        [Serializable]
        public class Audio
        {
            // Properties...
            #region Properties...
            /// <summary>
            /// `AudioSource` is an automatic getter property for the Unity component `AudioSource`.
            /// </summary>
            public AudioSource AudioSource => _audioSource;

            /// <summary>
            /// `OriginalVolume` is a getter and setter property for the original volume of the `AudioSource`.
            /// </summary>
            public float OriginalVolume { get => _originalVolume; set => _originalVolume = value; }

            /// <summary>
            /// `Initialized` is an automatic getter and setter property checking whether or not this class 
            /// has been setup and/or initialized.
            /// </summary>
            public bool Initialized { get => _initialized; set => _initialized = value; }
            #endregion

            // Data...
            #region Data...
            [SerializeField] AudioSource _audioSource;
            /// <summary>
            /// These are not serialized; they live only at runtime, so every weather event in a
            /// session fades back to the same authored volume.
            /// </summary>
            float _originalVolume;
            bool _initialized;
            #endregion
        }
        #endregion
    }
}
