/*
 * Carries one achievement id as an event payload, set once at construction and exposed through a
 * read-only property.
 */
using Prinelix.Events;

namespace Prinelix.AccountServices
{
    public class AchievementUnlockEvent : IEvent
    {
        private readonly EAchievement _achievement;

        public EAchievement Achievement => _achievement;

        public AchievementUnlockEvent(EAchievement achievement)
        {
            _achievement = achievement;
        }
    }
}
