/*
 * Pairs an achievement id with an achieved flag that starts false when constructed.
 */
namespace Prinelix.AccountServices
{
    public class Achievement
    {
        public EAchievement Id;
        public bool Achieved;
        public Achievement(EAchievement achievementID)
        {
            Id = achievementID;
            Achieved = false;
        }
    }
}
