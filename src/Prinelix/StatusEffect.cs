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
    /// </summary>
    public static class StatusEffect
    {
        #region positive
        public static PlayerEffect HEALTH_REGENERATION { get; private set; }
        public static PlayerEffect SUNBLOCK { get; private set; }
        public static PlayerEffect SHARK_REPELLENT { get; private set; }
        public static PlayerEffect BOOST_BREATH { get; private set; }
        public static PlayerEffect SPLINT { get; private set; }
        #endregion

        #region negative
        public static PlayerEffect TIRED { get; private set; }
        public static PlayerEffect BLEEDING { get; private set; }
        public static PlayerEffect STARVATION { get; private set; }
        public static PlayerEffect STARVING => STARVATION;
        public static PlayerEffect DEHYDRATION { get; private set; }
        public static PlayerEffect BROKEN_BONES { get; private set; }
        public static PlayerEffect ILLNESS { get; private set; }
        public static PlayerEffect HYPOTHERMIA { get; private set; }
        public static PlayerEffect POISON { get; private set; }
        public static PlayerEffect DROWNING { get; private set; }
        public static PlayerEffect SUNSTROKE { get; private set; }
        public static PlayerEffect DIARRHOEA { get; private set; }
        public static PlayerEffect MALNUTRITION { get; private set; }
        #endregion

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
            HEALTH_REGENERATION = new PlayerEffect(StatusEffectName.HEALTH_REGENERATION, LocalizationTerms.PLAYER_STATUS_EFFECT_HEALTHY, true, 0f, 0f, 0f, 50f);
            SUNBLOCK = new PlayerEffect(StatusEffectName.SUNBLOCK, LocalizationTerms.PLAYER_STATUS_EFFECT_SUNBLOCK, true, 0f, 0f, 0f, 0f, 8f);
            SHARK_REPELLENT = new PlayerEffect(StatusEffectName.SHARK_REPELLENT, LocalizationTerms.PLAYER_STATUS_EFFECT_SHARK_REPELLENT, true, 0f, 0f, 0f, 0f, 4f);
            BOOST_BREATH = new PlayerEffect(StatusEffectName.BOOST_BREATH, LocalizationTerms.PLAYER_STATUS_EFFECT_BREATH_BOOST, true, 0f, 0f, 0f, 0f, 4f);
            SPLINT = new PlayerEffect(StatusEffectName.SPLINT, LocalizationTerms.PLAYER_STATUS_EFFECT_SPLINT, true, 0f, 0f, 0f, 0f, 24f);

            TIRED = new PlayerEffect(StatusEffectName.TIRED, LocalizationTerms.PLAYER_STATUS_EFFECT_TIRED, false, 0f, -10f * harm, 0f, 0f);
            BLEEDING = new PlayerEffect(StatusEffectName.BLEEDING, LocalizationTerms.PLAYER_STATUS_EFFECT_BLEEDING, false, 0f, 0f, 0f, -50f * harm, 6f);
            STARVATION = new PlayerEffect(StatusEffectName.STARVING, LocalizationTerms.PLAYER_STATUS_EFFECT_STARVATION, false, 0f, 0f, 0f, -25f * harm);
            DEHYDRATION = new PlayerEffect(StatusEffectName.DEHYDRATION, LocalizationTerms.PLAYER_STATUS_EFFECT_DEHYDRATION, false, 0f, 0f, 0f, -50f * harm);
            BROKEN_BONES = new PlayerEffect(StatusEffectName.BROKEN_BONES, LocalizationTerms.PLAYER_STATUS_EFFECT_BROKEN_BONES, false, 0f, 0f, 0f, -5f * harm, 48f);
            ILLNESS = new PlayerEffect(StatusEffectName.ILLNESS, LocalizationTerms.PLAYER_STATUS_EFFECT_ILLNESS, false, -25f * harm, -25f * harm, 0f, 0f);
            HYPOTHERMIA = new PlayerEffect(StatusEffectName.HYPOTHERMIA, LocalizationTerms.PLAYER_STATUS_EFFECT_ILLNESS, false, 0f, -25f * harm, -1f * harm, -10f * harm);
            POISON = new PlayerEffect(StatusEffectName.POISON, LocalizationTerms.PLAYER_STATUS_EFFECT_POISONING, false, -25f * harm, 0f, 0f, -50f * harm, 3f);
            DROWNING = new PlayerEffect(StatusEffectName.DROWNING, LocalizationTerms.PLAYER_STATUS_EFFECT_DROWNING, false, 0f, 0f, 0f, 0f);
            SUNSTROKE = new PlayerEffect(StatusEffectName.SUNSTROKE, LocalizationTerms.PLAYER_STATUS_EFFECT_SUNSTROKE, false, -50f * harm, 0f, 0f, 0f);
            DIARRHOEA = new PlayerEffect(StatusEffectName.DIARRHOEA, LocalizationTerms.PLAYER_STATUS_EFFECT_DIARRHOEA, false, -50f * harm, 0f, 0f, 0f, 2f);
            MALNUTRITION = new PlayerEffect(StatusEffectName.MALNUTRITION, LocalizationTerms.PLAYER_STATUS_EFFECT_MALNUTRITION, false, 0f, 0f, 0f, -10f * harm);
        }
    }
}
