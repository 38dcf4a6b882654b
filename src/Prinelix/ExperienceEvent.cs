using Prinelix.Events;

namespace Prinelix
{
    /// <summary>
    /// Requests skill experience either from a named source or as a custom amount. The unused field
    /// stays at its default.
    /// </summary>
    public class ExperienceEvent : IEvent
    {
        private readonly int _Id;

        public int Id => _Id;

        private readonly PlayerSkills.ExpSource _expSource;

        public PlayerSkills.ExpSource ExpSource => _expSource;

        private readonly float _customExp;

        public float CustomExp => _customExp;

        private readonly PlayerSkills.Skills _skill;

        public PlayerSkills.Skills Skill => _skill;

        /// <summary>
        /// Constructor for awarding skill experience without specifying a value.
        /// </summary>
        public ExperienceEvent(int Id, PlayerSkills.Skills skill, PlayerSkills.ExpSource expSource)
        {
            _Id = Id;
            _skill = skill;
            _expSource = expSource;
        }

        /// <summary>
        /// Constructor for awarding skill experience with a custom value.
        /// </summary>
        public ExperienceEvent(int Id, PlayerSkills.Skills skill, float experience)
        {
            _Id = Id;
            _skill = skill;              
            _customExp = experience;
        }
    }
}
