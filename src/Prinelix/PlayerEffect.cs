/*
 * Describes a status effect on the player: per-hour rates for health, fluids, calories and
 * temperature, a duration, a start time and whether it counts as positive. Effects compare and
 * hash by Name alone, so two instances with the same name but different rates are equal. Save and
 * Load map the fields to a JObject, and Load treats the display name and the positive flag as
 * optional.
 */
using System;
using UnityEngine;
using Prinelix.Serialization.Json;

namespace Prinelix
{
    [Serializable]
    public class PlayerEffect : ISaveable
    {
        #region Properties

        [SerializeField] private string _name;

        public string Name
        {
            get { return _name; }
        }
        [SerializeField] private string _displayName;

        public string DisplayName
        {
            get
            {
                // Falls back to Name when empty and caches that value in _displayName, so later
                // reads and saves return the name even if no display name was ever set.
                if (string.IsNullOrEmpty(_displayName))
                    _displayName = _name;
                return _displayName;
            }
        }

        [SerializeField] private float _healthPerHour;

        public float HealthPerHour
        {
            get { return _healthPerHour; }
        }

        [SerializeField] private float _fluidsPerHour;

        public float FluidsPerHour
        {
            get { return _fluidsPerHour; }
        }

        [SerializeField] private float _caloriesPerHour;

        public float CaloriesPerHour
        {
            get { return _caloriesPerHour; }
        }

        /// <summary>
        /// Not serialized by Unity, so it is set only by the constructor or by Load.
        /// </summary>
        private float _temperaturePerHour;

        public float TemperaturePerHour
        {
            get { return _temperaturePerHour; }
        }

        /// <summary>
        /// Defaults to -1 when neither the inspector nor the constructor supplies a value.
        /// </summary>
        [SerializeField] private float _duration = -1f;

        public float Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        [SerializeField] private bool _positiveEffect;

        public bool PositiveEffect
        {
            get { return _positiveEffect; }
            set { _positiveEffect = value; }
        }

        public DateTime StartedTime { get; set; }

        public PlayerEffect() { }

        public PlayerEffect(string name, string displayName, bool positiveEffect, float fluidsPerHour, float caloriesPerHour,
            float temperaturePerHour, float healthPerHour, float duration = -1f)
        {
            _name = name;
            _displayName = displayName;
            _positiveEffect = positiveEffect;
            _fluidsPerHour = fluidsPerHour;
            _caloriesPerHour = caloriesPerHour;
            _temperaturePerHour = temperaturePerHour;
            _healthPerHour = healthPerHour;
            _duration = duration;
        }
        #endregion Properties

        #region Comparison

        public static bool operator ==(PlayerEffect a, PlayerEffect b)
        {
            // Compares names only, with null-safe access: two null references are equal, and a
            // null reference also equals an effect whose Name is null.
            return a?.Name == b?.Name;
        }

        public static bool operator !=(PlayerEffect a, PlayerEffect b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var effect = obj as PlayerEffect;
            // A non-PlayerEffect argument becomes null here, so it matches only when this Name is
            // null as well.
            return effect?.Name == Name;
        }

        public override int GetHashCode()
        {
            // Hashes the same Name used for equality, so equal effects share a hash.
            return Name.GetHashCode();
        }
        #endregion Comparison

        #region Saving

        public JObject Save()
        {
            var data = new JObject();

            // Stored keys differ from property names (fluids go under WaterEffectRate, calories
            // under CalorieEffectRate, and so on), and Load must use the same keys.
            data.AddField("EffectName", JSerializer.Serialize(Name));
            // Uses the DisplayName getter, so an unset display name is saved as the effect name.
            data.AddField("DisplayName", JSerializer.Serialize(DisplayName));
            data.AddField("WaterEffectRate", JSerializer.Serialize(FluidsPerHour));
            data.AddField("CalorieEffectRate", JSerializer.Serialize(CaloriesPerHour));
            data.AddField("TemperatureEffectRate", JSerializer.Serialize(TemperaturePerHour));
            data.AddField("HealthEffectRate", JSerializer.Serialize(HealthPerHour));
            data.AddField("Duration", JSerializer.Serialize(Duration));
            data.AddField("StartedTime", JSerializer.Serialize(StartedTime));
            data.AddField("PositiveEffect", JSerializer.Serialize(PositiveEffect));

            return data;
        }

        public void Load(JObject data)
        {
            var name = data.GetField("EffectName").GetValue<string>();
            _name = name;

            var displayName = data.GetField("DisplayName");
            // DisplayName and PositiveEffect are optional on load, and the current field values
            // are kept when they are absent. Every other field is read without a check.
            if (displayName != null)
                _displayName = displayName.GetValue<string>();

            var waterEffectRate = data.GetField("WaterEffectRate").GetValue<float>();
            _fluidsPerHour = waterEffectRate;

            var calorieEffectRate = data.GetField("CalorieEffectRate").GetValue<float>();
            _caloriesPerHour = calorieEffectRate;

            var temperatureEffectRate = data.GetField("TemperatureEffectRate").GetValue<float>();
            _temperaturePerHour = temperatureEffectRate;

            var healthEffectRate = data.GetField("HealthEffectRate").GetValue<float>();
            _healthPerHour = healthEffectRate;

            var duration = data.GetField("Duration").GetValue<float>();
            _duration = duration;

            var startedTime = data.GetField("StartedTime");
            // Deserialized with JSerializer to match the Serialize call in Save.
            StartedTime = JSerializer.Deserialize<DateTime>(startedTime);

            var hasPositiveEffect = data.GetField("PositiveEffect");
            if (hasPositiveEffect != null)
                _positiveEffect = hasPositiveEffect.GetValue<bool>();
        }
        #endregion Saving
    }
}
