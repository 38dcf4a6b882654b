// The game's status effects of a player (bleeding, poison, starvation, sunblock...): one PlayerEffect each, named by StatusEffectName.
using Prinelix.Language;

namespace Prinelix
{
    /// <summary>
    /// The status effects that Statistics applies and removes. Each effect's Name is its
    /// StatusEffectName key (so `nameof(StatusEffect.X)` matches it) and its DisplayName the
    /// localization term shown on the watch and the game-over screen. Rates are per game hour,
    /// durations in game hours (-1: until removed). STARVING is another name for STARVATION.
    /// CreateEffects builds them anew for the current difficulty: on Hard the harmful rates double.
    /// Effects are equal by name, so one applied before a rebuild is still found and removed.
    /// Each read gives a fresh copy, so every application keeps its own start time.
    /// </summary>
    public static class StatusEffect
    {
        #region positive
        public static PlayerEffect HEALTH_REGENERATION => Copy(_health_regeneration);
        public static PlayerEffect SUNBLOCK => Copy(_sunblock);
        public static PlayerEffect SHARK_REPELLENT => Copy(_shark_repellent);
        public static PlayerEffect BOOST_BREATH => Copy(_boost_breath);
        public static PlayerEffect SPLINT => Copy(_splint);
        #endregion

        #region negative
        public static PlayerEffect TIRED => Copy(_tired);
        public static PlayerEffect BLEEDING => Copy(_bleeding);
        public static PlayerEffect STARVATION => Copy(_starvation);
        public static PlayerEffect STARVING => STARVATION;
        public static PlayerEffect DEHYDRATION => Copy(_dehydration);
        public static PlayerEffect BROKEN_BONES => Copy(_broken_bones);
        public static PlayerEffect ILLNESS => Copy(_illness);
        public static PlayerEffect HYPOTHERMIA => Copy(_hypothermia);
        public static PlayerEffect POISON => Copy(_poison);
        public static PlayerEffect DROWNING => Copy(_drowning);
        public static PlayerEffect SUNSTROKE => Copy(_sunstroke);
        public static PlayerEffect DIARRHOEA => Copy(_diarrhoea);
        public static PlayerEffect MALNUTRITION => Copy(_malnutrition);
        #endregion

        private static PlayerEffect _health_regeneration;
        private static PlayerEffect _sunblock;
        private static PlayerEffect _shark_repellent;
        private static PlayerEffect _boost_breath;
        private static PlayerEffect _splint;
        private static PlayerEffect _tired;
        private static PlayerEffect _bleeding;
        private static PlayerEffect _starvation;
        private static PlayerEffect _dehydration;
        private static PlayerEffect _broken_bones;
        private static PlayerEffect _illness;
        private static PlayerEffect _hypothermia;
        private static PlayerEffect _poison;
        private static PlayerEffect _drowning;
        private static PlayerEffect _sunstroke;
        private static PlayerEffect _diarrhoea;
        private static PlayerEffect _malnutrition;

        static StatusEffect()
        {
            CreateEffects(1f);
        }

        /// <summary>
        /// Rebuilds the effects for the server's difficulty.
        /// </summary>
        public static void CreateEffects()
        {
            var hard = PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Hard;
            CreateEffects(hard ? 2f : 1f);
        }

        private static void CreateEffects(float harm)
        {
            // name, display name, positive, fluids/h, calories/h, temperature/h, health/h, duration h
            _health_regeneration = new PlayerEffect(StatusEffectName.HEALTH_REGENERATION, LocalizationTerms.PLAYER_STATUS_EFFECT_HEALTHY, true, 0f, 0f, 0f, 50f);
            _sunblock = new PlayerEffect(StatusEffectName.SUNBLOCK, LocalizationTerms.PLAYER_STATUS_EFFECT_SUNBLOCK, true, 0f, 0f, 0f, 0f, 8f);
            _shark_repellent = new PlayerEffect(StatusEffectName.SHARK_REPELLENT, LocalizationTerms.PLAYER_STATUS_EFFECT_SHARK_REPELLENT, true, 0f, 0f, 0f, 0f, 4f);
            _boost_breath = new PlayerEffect(StatusEffectName.BOOST_BREATH, LocalizationTerms.PLAYER_STATUS_EFFECT_BREATH_BOOST, true, 0f, 0f, 0f, 0f, 4f);
            _splint = new PlayerEffect(StatusEffectName.SPLINT, LocalizationTerms.PLAYER_STATUS_EFFECT_SPLINT, true, 0f, 0f, 0f, 0f, 24f);

            _tired = new PlayerEffect(StatusEffectName.TIRED, LocalizationTerms.PLAYER_STATUS_EFFECT_TIRED, false, 0f, -10f * harm, 0f, 0f);
            _bleeding = new PlayerEffect(StatusEffectName.BLEEDING, LocalizationTerms.PLAYER_STATUS_EFFECT_BLEEDING, false, 0f, 0f, 0f, -50f * harm, 6f);
            _starvation = new PlayerEffect(StatusEffectName.STARVING, LocalizationTerms.PLAYER_STATUS_EFFECT_STARVATION, false, 0f, 0f, 0f, -25f * harm);
            _dehydration = new PlayerEffect(StatusEffectName.DEHYDRATION, LocalizationTerms.PLAYER_STATUS_EFFECT_DEHYDRATION, false, 0f, 0f, 0f, -50f * harm);
            _broken_bones = new PlayerEffect(StatusEffectName.BROKEN_BONES, LocalizationTerms.PLAYER_STATUS_EFFECT_BROKEN_BONES, false, 0f, 0f, 0f, -5f * harm, 48f);
            _illness = new PlayerEffect(StatusEffectName.ILLNESS, LocalizationTerms.PLAYER_STATUS_EFFECT_ILLNESS, false, -25f * harm, -25f * harm, 0f, 0f);
            _hypothermia = new PlayerEffect(StatusEffectName.HYPOTHERMIA, LocalizationTerms.PLAYER_STATUS_EFFECT_ILLNESS, false, 0f, -25f * harm, -1f * harm, -10f * harm);
            _poison = new PlayerEffect(StatusEffectName.POISON, LocalizationTerms.PLAYER_STATUS_EFFECT_POISONING, false, -25f * harm, 0f, 0f, -50f * harm, 3f);
            _drowning = new PlayerEffect(StatusEffectName.DROWNING, LocalizationTerms.PLAYER_STATUS_EFFECT_DROWNING, false, 0f, 0f, 0f, 0f);
            _sunstroke = new PlayerEffect(StatusEffectName.SUNSTROKE, LocalizationTerms.PLAYER_STATUS_EFFECT_SUNSTROKE, false, -50f * harm, 0f, 0f, 0f);
            _diarrhoea = new PlayerEffect(StatusEffectName.DIARRHOEA, LocalizationTerms.PLAYER_STATUS_EFFECT_DIARRHOEA, false, -50f * harm, 0f, 0f, 0f, 2f);
            _malnutrition = new PlayerEffect(StatusEffectName.MALNUTRITION, LocalizationTerms.PLAYER_STATUS_EFFECT_MALNUTRITION, false, 0f, 0f, 0f, -10f * harm);
        }
    
        private static PlayerEffect Copy(PlayerEffect effect)
        {
            return new PlayerEffect(effect.Name, effect.DisplayName, effect.PositiveEffect, effect.FluidsPerHour, effect.CaloriesPerHour,
                effect.TemperaturePerHour, effect.HealthPerHour, effect.Duration);
        }
}
}
