/*
 * Reports a position as cheating only when it lies in a zone flagged as a user map; with no zone
 * found, returns false.
 */
using UnityEngine;

namespace Prinelix.AccountServices
{
    public static class AchievementTools
    {
        public static bool IsCheating(Vector3 position)
        {
            Zone zone = StrandedWorld.GetZone(position, false);
            return zone != null ? zone.IsUserMap : false;
        }
    }
}
