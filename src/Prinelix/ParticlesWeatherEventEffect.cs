namespace Prinelix
{
    using System;
    using UnityEngine;
    /// <summary>
    /// `ParticlesWeatherEventEffect` is an inherited class of the abstract base class `WeatherEventEffectBase`.
    /// This class is responsible for managing the particle effects attached to a `WeatherEvent` classes.
    /// </summary>
    public class ParticlesWeatherEventEffect : WeatherEventEffectBase
    {
        // Data...
        #region Data...
        [SerializeField] Particles[] _particles;
        #endregion

        // Implementation...
        #region Implementation...
        /// <summary>
        /// <inheritdoc cref="WeatherEventEffectBase.InitializeEffect"/>
        /// </summary>
        public override void InitializeEffect(WeatherEvent weather)
        {
            base.InitializeEffect(weather);
            if (_particles.Length == 0)
            {
                return;
            }
            for (var index = 0; index < _particles.Length; index++)
            {
                var particle = _particles[index];
                // The rate is captured once, because later events find it already faded.
                // constantMax means a curve or a random range is recorded as its upper value.
                if (particle.Initialized == false)
                {
                    particle.OriginalEmission = particle.ParticleSystem.emission.rateOverTime.constantMax;
                    particle.Initialized = true;
                }
                // Unity's emission module is a value handle that still writes through to the
                // particle system, so assigning to this local copy takes effect.
                var emission = particle.ParticleSystem.emission;
                // Starts at zero emission. UpdateEffect scales it up with the fade.
                emission.rateOverTime = 0f;
                particle.ParticleSystem.gameObject.SetActive(true);
                particle.ParticleSystem.Play();
            }
        }

        /// <summary>
        /// `UpdateEffect` is an overriden function from the base class `WeatherEventEffectBase` responsible for adjusting
        /// the emission of the given `ParticleSystem` depending on the given fade, following the local player's height
        /// and hiding the particles while the player is under water.
        /// </summary>
        public override void UpdateEffect(float normalizedFade)
        {
            if (_particles.Length == 0)
            {
                return;
            }
            for (var index = 0; index < _particles.Length; index++)
            {
                var particle = _particles[index];
                // Linear in the fade; for example, fade 0.25 with an original rate of 200 gives 50
                // per second.
                var constant = normalizedFade * particle.OriginalEmission;
                var emission = particle.ParticleSystem.emission;
                emission.rateOverTime = constant;
                
                // Moves this effect's own transform to 1.4 above the local player's height,
                // repeated once per entry. PlayerRegistry.LocalPlayer must be set whenever this
                // runs.
                transform.position = new Vector3(transform.position.x, PlayerRegistry.LocalPlayer.transform.position.y + 1.4f, transform.position.z);
                
                // The renderer is looked up on every update and must sit on the same GameObject as
                // the particle system.
                var particleSystemRenderer = particle.ParticleSystem.gameObject.GetComponent<ParticleSystemRenderer>();
                
                // Hidden only while in water and not floating. A player floating at the surface
                // still sees the particles.
                if (PlayerRegistry.LocalPlayer.Movement.InWater && !PlayerRegistry.LocalPlayer.Movement.isFloating)
                {
                    particleSystemRenderer.enabled = false;
                }
                else
                {
                    particleSystemRenderer.enabled = true;
                }
            }
        }

        /// <summary>
        /// <inheritdoc cref="WeatherEventEffectBase.Cease"/>
        /// </summary>
        public override void Cease()
        {
            base.Cease();
            if (_particles.Length == 0)
            {
                return;
            }
            for (var index = 0; index < _particles.Length; index++)
            {
                // Only deactivates the systems. Emission keeps its last rate until the next
                // InitializeEffect sets it to zero.
                _particles[index].ParticleSystem.gameObject.SetActive(false);
            }
        }
        #endregion

        // Nested types...
        #region Nested types...
        /// <summary>
        /// <inheritdoc cref="ParticlesWeatherEventEffect"/>
        /// <para><see langword="public class"/> <see cref="Particles"/>.</para>
        /// </summary>
        [Serializable]
        public class Particles
        {
            // Properties...
            #region Properties...
            /// <summary>
            /// `ParticleSystem` is an automatic getter property referencing the Unity component `ParticleSystem`.
            /// </summary>
            public ParticleSystem ParticleSystem => _particleSystem;

            /// <summary>
            /// `OriginalEmission` is a getter and setter property for the original emission rate of the `ParticleSystem`.
            /// </summary>
            public float OriginalEmission { get => _originalEmission; set => _originalEmission = value; }

            /// <summary>
            /// `Initialized` is an automatic boolean getter and setter property checking whether or not this class 
            /// has been setup and/or initialized.
            /// </summary>
            public bool Initialized { get => _initialized; set => _initialized = value; }
            #endregion

            // Data...
            #region Data...
            [SerializeField] ParticleSystem _particleSystem;
            float _originalEmission;
            bool _initialized;
            #endregion
        }
        #endregion
    }
}
