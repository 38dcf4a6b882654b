/*
 * Tracks five player skills, each as a float experience total and an int level from 0 to
 * NUM_LEVELS, and turns them into display fractions and effect multipliers read from the assigned
 * assets. The public ReplicatedAdd methods gate on loading, pause and ownership and then call the
 * private Add methods, which clamp experience, raise a level and notify. In multiplayer they then
 * post a ReplicateSkill message, whose OnPeer writes the same fields on other peers without
 * notifying. Awake must run first because it caches each skill's top threshold as the clamp
 * maximum. Only experience is saved; Load rebuilds levels with FindLevel.
 */
using System;
using Renmelia;
using JetBrains.Annotations;
using UnityEngine;
using Prinelix.Serialization.Json;

namespace Prinelix
{
    [RequireComponent(typeof(Movement))]
    public class PlayerSkills : MonoBehaviour, INeedPlayerComponent, ISaveable
    {
        /// <summary>
        /// Raised once for each single level gained through the Add methods, and OnDestroy drops
        /// all subscribers. Debug setters, Load and replicated updates change levels without
        /// raising it.
        /// </summary>
        public event EventHandler SkillLevelIncreased;
        /// <summary>
        /// Virtual so a subclass can hook level-ups; the sender is passed through unchanged.
        /// </summary>
        [PublicAPI]
        protected virtual void OnSkillLevelIncreased(object sender, EventArgs e)
        {
            SkillLevelIncreased?.Invoke(sender, e);
        }

        /// <summary>
        /// Levels run from 0 to NUM_LEVELS, and every threshold array is read at index NUM_LEVELS -
        /// 1, so each must hold at least this many entries.
        /// </summary>
        public const int NUM_LEVELS = 7;
        public const float CAMPFIRE_COOKING_RANGE = 8f;
        public const float HARVEST_XP_FACTOR = 0.5f;

        public bool DisplayGUI = true;

        [SerializeField]
        private SkillsExpRewardsAsset _expRewards;

        [SerializeField]
        private SkillsLevelThresholdsAsset _levelThresholds;

        [SerializeField]
        private SkillsEffectMultipliersAsset _effectMultipliers;

        /// <summary>
        /// Cached in Awake from the last threshold of each skill; experience is clamped to these on
        /// add and on replicated receive.
        /// </summary>
        private float HUNTING_POINTS_MAXIMUM;
        private float COOKING_POINTS_MAXIMUM;
        private float HARVESTING_POINTS_MAXIMUM;
        private float PHYSICAL_POINTS_MAXIMUM;
        private float CRAFTSMANSHIP_POINTS_MAXIMUM;

        /// <summary>
        /// Each displayed percent runs from 0 to 1 across all seven tiers, with progress inside the
        /// current tier filling that tier's 1/7 share; see GetNormalizedValueInTiers.
        /// </summary>
        public float HuntingDisplayedPercent
        {
            get { return GetNormalizedValueInTiers(_huntingExp, _levelThresholds.GetHunting()); }
        }
        public float CookingDisplayedPercent
        {
            get { return GetNormalizedValueInTiers(_cookingExp, _levelThresholds.GetCooking()); }
        }
        public float HarvestingDisplayedPercent
        {
            get { return GetNormalizedValueInTiers(_harvestingExp, _levelThresholds.GetHarvesting()); }
        }
        public float PhysicalDisplayedPercent
        {
            get { return GetNormalizedValueInTiers(_physicalExp, _levelThresholds.GetPhysical()); }
        }
        public float CraftsmanshipDisplayedPercent
        {
            get { return GetNormalizedValueInTiers(_craftsmanshipExp, _levelThresholds.GetCraftsmanship()); }
        }

        /// <summary>
        /// 0 to 1. If physical is level 0, will override as 1
        /// </summary>
        public float PhysicalPercentage
        {
            // Example: level 3 gives 3/7 ≈ 0.43, level 0 is read as level 1 and gives 1/7, and
            // level 7 gives 1.
            get { return (_physicalLevel == 0 ? 1 : _physicalLevel) / (float) NUM_LEVELS; }
        }

        public float HuntingMultiplier
        {
            get
            {
                // Level 0 means no bonus, so the multiplier is 1 and the asset is not consulted;
                // cooking, harvesting and physical follow the same rule.
                if (_huntingLevel == 0)
                {
                    return 1f;
                }

                return _effectMultipliers.GetHunting(_huntingLevel);
            }
        }

        public float CookingMultiplier
        {
            get
            {
                if (_cookingLevel == 0)
                {
                    return 1f;
                }

                return _effectMultipliers.GetCooking(_cookingLevel);
            }
        }

        public float HarvestingMultiplier
        {
            get
            {
                if (_harvestingLevel == 0)
                {
                    return 1f;
                }

                return _effectMultipliers.GetHarvesting(_harvestingLevel);
            }
        }

        public float PhysicalMultiplier
        {
            get
            {
                if (_physicalLevel == 0)
                {
                    return 1f;
                }

                return _effectMultipliers.GetPhysical(_physicalLevel);
            }
        }

        public float CraftsmanshipMultiplier
        {
            get
            {
                // Unlike the other skills, craftsmanship at level 0 uses the asset's level 1
                // multiplier rather than a neutral 1.
                if (_craftsmanshipLevel == 0)
                {
                    return _effectMultipliers.GetCraftsmanship(1);
                }

                return _effectMultipliers.GetCraftsmanship(_craftsmanshipLevel);
            }
        }

        public int CraftsmanshipLevel
        {
            get { return _craftsmanshipLevel; }
        }

        /// <summary>
        /// A level is the count of thresholds reached: level L means experience is at least
        /// thresholds[L - 1], and the level also indexes the next threshold to reach.
        /// </summary>
        private int _huntingLevel;
        private int _cookingLevel;
        private int _harvestingLevel;
        private int _physicalLevel;
        private int _craftsmanshipLevel;

        /// <summary>
        /// After every add or replicated update, experience stays between 0 and the skill's cached
        /// maximum; only these totals are saved.
        /// </summary>
        private float _huntingExp;
        private float _cookingExp;
        private float _harvestingExp;
        private float _physicalExp;
        private float _craftsmanshipExp;

        #region INeedPlayerComponent
        private IPlayer _player;
        IPlayer INeedPlayerComponent.Player { get { return _player; } }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }
        #endregion

        /// <summary>
        /// Must run before any experience is added or received, since the clamps use these maxima;
        /// it requires _levelThresholds to be assigned.
        /// </summary>
        protected void Awake()
        {
            HUNTING_POINTS_MAXIMUM = _levelThresholds.GetHunting()[NUM_LEVELS - 1];
            COOKING_POINTS_MAXIMUM = _levelThresholds.GetCooking()[NUM_LEVELS - 1];
            HARVESTING_POINTS_MAXIMUM = _levelThresholds.GetHarvesting()[NUM_LEVELS - 1];
            PHYSICAL_POINTS_MAXIMUM = _levelThresholds.GetPhysical()[NUM_LEVELS - 1];
            CRAFTSMANSHIP_POINTS_MAXIMUM = _levelThresholds.GetCraftsmanship()[NUM_LEVELS - 1];
        }

        /// <summary>
        /// Releases the delegate list so this component no longer holds references to its
        /// subscribers.
        /// </summary>
        private void OnDestroy()
        {
            SkillLevelIncreased = null;
        }

        // skillTerm is for "PLAYER_SKILL_HUNTING"
        private void LevelUpNotification(string skillTerm)
        {
            // Only the owning player's client shows the notification, as an immediate eight-second
            // message addressed to this player's id and localized from skillTerm.
            if (_player.IsOwner)
            {
                var notification = new UI.LocalizedNotification(new UI.Notification())
                                   {
                                       Priority = UI.NotificationPriority.Immediate,
                                       Duration = 8f,
                                       PlayerId = _player.Id
                                   };

                notification.MessageText.SetTerm(skillTerm);
                new UI.SkillNotification(notification).Raise();
            }
        }

        /// <summary>
        /// Maps experience onto 0..1, where each of the NUM_LEVELS tiers is an equal 1/NUM_LEVELS
        /// share. It finds the first tier whose threshold is at or above the clamped value, then
        /// adds progress between the previous threshold (0 for the first) and that one as a
        /// fraction. Example with tiers 100, 200, …: 150 finds i = 1, prev = 100 and fraction 0.5,
        /// giving 1.5/7 ≈ 0.21; exactly 100 gives 1/7, and the last threshold gives 1.
        /// </summary>
        private float GetNormalizedValueInTiers(float value, float[] tiers)
        {
            var clamped = Mathf.Clamp(value, 0f, tiers[NUM_LEVELS - 1]);
            for (int i = 0; i < NUM_LEVELS; i++)
            {
                if (clamped <= tiers[i])
                {
                    var prev = i > 0 ? tiers[i - 1] : 0f;
                    var fraction = (clamped - prev) / (tiers[i] - prev);
                    return (i + fraction) / NUM_LEVELS;
                }
            }

            // Reached only when no comparison succeeds, since the clamp keeps any ordinary value
            // at or below the last tier.
            return 0.0f;
        }

        /// <summary>
        /// Adds the asset's reward for source, clamps to the cached maximum and raises at most one
        /// level per call. A reward that crosses two thresholds lifts the level by one, and a later
        /// call re-checks against the next threshold. The other Add methods follow the same steps.
        /// </summary>
        private void AddHunting(ExpSource source)
        {
            _huntingExp += _expRewards.GetExp(source);
            _huntingExp = Mathf.Clamp(_huntingExp, 0, HUNTING_POINTS_MAXIMUM);

            // Checking the level against NUM_LEVELS first stops the threshold lookup from indexing
            // past the last entry once the skill is maxed.
            if (_huntingLevel != NUM_LEVELS && _huntingExp >= _levelThresholds.GetHunting()[_huntingLevel])
            {
                _huntingLevel++;
                // The notification is raised before the event, so handlers run after the message
                // is out.
                LevelUpNotification("PLAYER_SKILL_HUNTING");

                OnSkillLevelIncreased(this, EventArgs.Empty);
            }
        }

        private void AddCooking(ExpSource source)
        {
            _cookingExp += _expRewards.GetExp(source);
            _cookingExp = Mathf.Clamp(_cookingExp, 0, COOKING_POINTS_MAXIMUM);

            if (_cookingLevel != NUM_LEVELS && _cookingExp >= _levelThresholds.GetCooking()[_cookingLevel])
            {
                _cookingLevel++;
                LevelUpNotification("PLAYER_SKILL_COOKING");

                OnSkillLevelIncreased(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Harvesting takes a raw experience amount rather than an ExpSource, so the caller sets
        /// the reward size; craftsmanship does the same.
        /// </summary>
        private void AddHarvesting(float exp)
        {
            _harvestingExp += exp;
            _harvestingExp = Mathf.Clamp(_harvestingExp, 0, HARVESTING_POINTS_MAXIMUM);

            if (_harvestingLevel != NUM_LEVELS && _harvestingExp >= _levelThresholds.GetHarvesting()[_harvestingLevel])
            {
                _harvestingLevel++;
                LevelUpNotification("PLAYER_SKILL_HARVESTING");

                OnSkillLevelIncreased(this, EventArgs.Empty);
            }
        }

        private void AddPhysical(ExpSource source)
        {
            _physicalExp += _expRewards.GetExp(source);
            _physicalExp = Mathf.Clamp(_physicalExp, 0, PHYSICAL_POINTS_MAXIMUM);

            if (_physicalLevel != NUM_LEVELS && _physicalExp >= _levelThresholds.GetPhysical()[_physicalLevel])
            {
                _physicalLevel++;
                LevelUpNotification("PLAYER_SKILL_PHYSICAL");

                OnSkillLevelIncreased(this, EventArgs.Empty);
            }
        }

        private void AddCraftsmanship(float exp)
        {
            _craftsmanshipExp += exp;
            _craftsmanshipExp = Mathf.Clamp(_craftsmanshipExp, 0, CRAFTSMANSHIP_POINTS_MAXIMUM);

            if (_craftsmanshipLevel != NUM_LEVELS && _craftsmanshipExp >= _levelThresholds.GetCraftsmanship()[_craftsmanshipLevel])
            {
                _craftsmanshipLevel++;
                LevelUpNotification("PLAYER_SKILL_CRAFTSMANSHIP");

                OnSkillLevelIncreased(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Debug method only.
        /// </summary>
        /// <param name="level"></param>
        /// <returns>Returns false if level was invalid (negative)</returns>
        public bool DebugSetHuntingLevel(int level)
        {
            if (level < 0)
            {
                return false;
            }

            // Levels above NUM_LEVELS are capped rather than rejected, so 9, for example, becomes
            // 7.
            if (level > NUM_LEVELS)
            {
                level = NUM_LEVELS;
            }

            if (level == 0)
            {
                _huntingExp = 0;
                _huntingLevel = 0;
            }
            else
            {
                _huntingLevel = level;
                // Sets experience to exactly the minimum for the level, thresholds[level - 1], so
                // FindLevel and later adds agree with the level. No notification, event or
                // replication follows.
                _huntingExp = _levelThresholds.GetHunting()[level - 1];
            }

            return true;
        }

        /// <summary>
        /// Debug method only.
        /// </summary>
        /// <param name="level"></param>
        /// <returns>Returns false if level was invalid (negative)</returns>
        public bool DebugSetCookingLevel(int level)
        {
            if (level < 0)
            {
                return false;
            }

            if (level > NUM_LEVELS)
            {
                level = NUM_LEVELS;
            }

            if (level == 0)
            {
                _cookingExp = 0;
                _cookingLevel = 0;
            }
            else
            {
                _cookingLevel = level;
                // Same capping and threshold placement as DebugSetHuntingLevel: level 3, for
                // example, puts experience at the third threshold, index 2.
                _cookingExp = _levelThresholds.GetCooking()[level - 1];
            }

            return true;
        }

        /// <summary>
        /// Debug method only.
        /// </summary>
        /// <param name="level"></param>
        /// <returns>Returns false if level was invalid (negative)</returns>
        public bool DebugSetHarvestingLevel(int level)
        {
            if (level < 0)
            {
                return false;
            }

            if (level > NUM_LEVELS)
            {
                level = NUM_LEVELS;
            }

            if (level == 0)
            {
                _harvestingExp = 0;
                _harvestingLevel = 0;
            }
            else
            {
                _harvestingLevel = level;
                _harvestingExp = _levelThresholds.GetHarvesting()[level - 1];
            }

            return true;
        }

        /// <summary>
        /// Debug method only.
        /// </summary>
        /// <param name="level"></param>
        /// <returns>Returns false if level was invalid (negative)</returns>
        public bool DebugSetPhysicalLevel(int level)
        {
            if (level < 0)
            {
                return false;
            }

            if (level > NUM_LEVELS)
            {
                level = NUM_LEVELS;
            }

            if (level == 0)
            {
                _physicalExp = 0;
                _physicalLevel = 0;
            }
            else
            {
                _physicalLevel = level;
                _physicalExp = _levelThresholds.GetPhysical()[level - 1];
            }

            return true;
        }

        /// <summary>
        /// Debug method only.
        /// </summary>
        /// <param name="level"></param>
        /// <returns>Returns false if level was invalid (negative)</returns>
        public bool DebugSetCraftsmanshipLevel(int level)
        {
            if (level < 0)
            {
                return false;
            }

            if (level > NUM_LEVELS)
            {
                level = NUM_LEVELS;
            }

            if (level == 0)
            {
                _craftsmanshipExp = 0;
                _craftsmanshipLevel = 0;
            }
            else
            {
                _craftsmanshipLevel = level;
                _craftsmanshipExp = _levelThresholds.GetCraftsmanship()[level - 1];
            }

            return true;
        }

        /// <summary>
        /// Entry point for hunting experience. It does nothing while a level loads, while game time
        /// is paused, before a player is set or on a non-owner, so only the owner's client changes
        /// its own skills and then broadcasts them.
        /// </summary>
        public void ReplicatedAddHunting(ExpSource source)
        {
            if (LevelLoader.IsLoading() || Singleton<GameTime>.Instance.Paused || _player == null || !_player.IsOwner)
                return;
            
            AddHunting(source);

            // In multiplayer the resulting totals are posted, not the increment, so peers
            // overwrite rather than add, and a repeated message leaves the same state.
            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateSkill()
                {
                    Type = Skills.HUNTING,
                    Exp = _huntingExp,
                    Level = _huntingLevel,
                    Player = _player

                }.Post();
            }
        }

        public void ReplicatedAddCooking(ExpSource source)
        {
            if (LevelLoader.IsLoading() || Singleton<GameTime>.Instance.Paused || _player == null || !_player.IsOwner)
                return;

            // Of the five entry points, only cooking is also ignored while the player is knocked
            // out.
            if (_player.Statistics.KnockedOut)
                return;

            AddCooking(source);

            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateSkill()
                {
                    Type = Skills.COOKING,
                    Exp = _cookingExp,
                    Level = _cookingLevel,
                    Player = _player

                }.Post();
            }
        }

        public void ReplicatedAddHarvesting(float exp)
        {
            if (LevelLoader.IsLoading() || Singleton<GameTime>.Instance.Paused || _player == null || !_player.IsOwner)
                return;

            AddHarvesting(exp);

            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateSkill()
                {
                    Type = Skills.HARVESTING,
                    Exp = _harvestingExp,
                    Level = _harvestingLevel,
                    Player = _player

                }.Post();
            }
        }

        public void ReplicatedAddPhysical(ExpSource source)
        {
            if (LevelLoader.IsLoading() || Singleton<GameTime>.Instance.Paused || _player == null || !_player.IsOwner)
                return;

            AddPhysical(source);

            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateSkill()
                {
                    Type = Skills.PHYSICAL,
                    Exp = _physicalExp,
                    Level = _physicalLevel,
                    Player = _player

                }.Post();
            }
        }

        public void ReplicatedAddCraftsmanship(float exp)
        {
            if (LevelLoader.IsLoading() || Singleton<GameTime>.Instance.Paused || _player == null || !_player.IsOwner)
                return;

            AddCraftsmanship(exp);

            if (Game.Mode.IsMultiplayer())
            {
                new ReplicateSkill()
                {
                    Type = Skills.CRAFTSMANSHIP,
                    Exp = _craftsmanshipExp,
                    Level = _craftsmanshipLevel,
                    Player = _player

                }.Post();
            }
        }

        #region Replicate Messages
        /// <summary>
        /// Carries one skill's absolute experience and level for a player to other peers.
        /// </summary>
        class ReplicateSkill : MultiplayerMessage
        {
            public Skills Type;

            [Replicate]
            public IPlayer Player;

            [Replicate]
            public float Exp;

            [Replicate]
            public int Level;

            /// <summary>
            /// Type has no [Replicate] attribute, so it is written here as one byte after the base
            /// data. Read must take it at the same point, and the order of the Skills enum fixes
            /// the byte values.
            /// </summary>
            public override void Write(UdpKit.UdpPacket packet)
            {
                base.Write(packet);

                packet.WriteByte((byte)Type);
            }

            public override void Read(UdpKit.UdpPacket packet)
            {
                base.Read(packet);

                Type = (Skills)packet.ReadByte();
            }

            /// <summary>
            /// Runs on the receiving peer and writes fields directly, so no level-up notification
            /// or SkillLevelIncreased event fires there.
            /// </summary>
            public override void OnPeer()
            {
                if (Player == null || Player.PlayerSkills == null)
                    return;

                PlayerSkills skills = Player.PlayerSkills;
                // Incoming values are bounded before use: the level to 0..NUM_LEVELS, NaN
                // experience to 0, and experience to the receiver's own cached maximum. A Type
                // byte outside the enum matches no case and changes nothing.
                int level = Mathf.Clamp(Level, 0, NUM_LEVELS);
                float exp = float.IsNaN(Exp) ? 0f : Exp;

                switch (Type) {

                    case Skills.HUNTING:
                        skills._huntingExp = Mathf.Clamp(exp, 0, skills.HUNTING_POINTS_MAXIMUM);
                        skills._huntingLevel = level;
                        break;

                    case Skills.COOKING:
                        skills._cookingExp = Mathf.Clamp(exp, 0, skills.COOKING_POINTS_MAXIMUM);
                        skills._cookingLevel = level;
                        break;

                    case Skills.HARVESTING:
                        skills._harvestingExp = Mathf.Clamp(exp, 0, skills.HARVESTING_POINTS_MAXIMUM);
                        skills._harvestingLevel = level;
                        break;

                    case Skills.PHYSICAL:
                        skills._physicalExp = Mathf.Clamp(exp, 0, skills.PHYSICAL_POINTS_MAXIMUM);
                        skills._physicalLevel = level;
                        break;

                    case Skills.CRAFTSMANSHIP:
                        skills._craftsmanshipExp = Mathf.Clamp(exp, 0, skills.CRAFTSMANSHIP_POINTS_MAXIMUM);
                        skills._craftsmanshipLevel = level;
                        break;
                }
            }
        }
		#endregion

        #region Enums
        /// <summary>
        /// Values are sent as a byte in ReplicateSkill, so reordering or inserting members changes
        /// what peers decode.
        /// </summary>
        public enum Skills
        {
            HUNTING,
            COOKING,
            HARVESTING,
            PHYSICAL,
            CRAFTSMANSHIP,
        }

        /// <summary>
        /// Each source is turned into experience by _expRewards.GetExp; the comments inside label
        /// each group by skill.
        /// </summary>
        public enum ExpSource
        {
            //HUNTING
            ANIMAL_HIT,
            SMALL_KILL,
            SHARK_KILL,
            MONSTER_KILL,

            //COOKING
            CAMPFIRE_COOKING,
            FOOD_COOKED_SMALL,
            FOOD_COOKED_MEDIUM,
            FOOD_COOKED_LARGE,

            //PHYSICAL 
            SWIMMING,

            //CRAFTSMANSHIP
            HAMMER_HIT,
            DECONSTRUCTION_HIT,
            CAMPFIRE_FAIL,
            CAMPFIRE_LIGHT,
        }
		#endregion

        #region ISaveable
        /// <summary>
        /// Only experience is stored and levels are rebuilt from it on Load, so changing the
        /// threshold assets changes the loaded levels.
        /// </summary>
        public JObject Save()
        {
            var data = new JObject();

            data.AddField("hunting", (JSerializer.Serialize(_huntingExp)));
            data.AddField("cooking", (JSerializer.Serialize(_cookingExp)));
            data.AddField("harvesting", (JSerializer.Serialize(_harvestingExp)));
            data.AddField("physical", (JSerializer.Serialize(_physicalExp)));
            data.AddField("craftsmanship", (JSerializer.Serialize(_craftsmanshipExp)));
            return data;
        }

        public void Load(JObject data)
        {
            // Null or JSON-null data leaves the current values untouched; a missing field loads as
            // 0 experience and level 0.
            if (data == null || data.IsNull())
                return;

            _huntingExp = data.GetField("hunting")?.GetValue<float>() ?? default(float);
            _huntingLevel = FindLevel(_huntingExp, _levelThresholds.GetHunting());

            _cookingExp = data.GetField("cooking")?.GetValue<float>() ?? default(float);
            _cookingLevel = FindLevel(_cookingExp, _levelThresholds.GetCooking());

            _harvestingExp = data.GetField("harvesting")?.GetValue<float>() ?? default(float); 
            _harvestingLevel = FindLevel(_harvestingExp, _levelThresholds.GetHarvesting());

            _physicalExp = data.GetField("physical")?.GetValue<float>() ?? default(float); 
            _physicalLevel = FindLevel(_physicalExp, _levelThresholds.GetPhysical());

            _craftsmanshipExp = data.GetField("craftsmanship")?.GetValue<float>() ?? default(float); 
            _craftsmanshipLevel = FindLevel(_craftsmanshipExp, _levelThresholds.GetCraftsmanship());
        }

        /// <summary>
        /// Returns the number of thresholds the experience has reached, matching how the Add
        /// methods count levels. Example with thresholds 100 to 700 in steps of 100: 250 lies in
        /// [200, 300) at i = 1 and gives 2. Values of 700 and above give the array length, 7, and
        /// values near zero or below 100 give 0.
        /// </summary>
        private int FindLevel(float experience, float[] expThresholds)
        {
            if (Mathf.Approximately(experience, 0f)) return 0;

            if (experience < expThresholds[0]) return 0;

            for (int i = 0; i < expThresholds.Length - 1; i++)
            {
                if (experience >= expThresholds[i] && experience < expThresholds[i + 1]) return i + 1;
            }

            return expThresholds.Length;
        }
        #endregion
    }
}
