/*
 * Placeholder skill tracking: the static queries return fixed results (level 0, always unlocked),
 * and saving writes an empty object. The level, category and skill classes only hold single
 * counters or flags, which are not yet read anywhere.
 */
using System.Collections.Generic;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
    public class SkillLevel
    {
        public int xPToAdvance;
    }

    public class SkillCategory
    {
        public int PointsAccumulated;
    }

    public class Skill
    {
        public int PointsRequired;
        public bool Unlocked;
    }


    public class Skills : MonoBehaviour, ISaveable
    {
        public Dictionary<SkillCategoryType, List<int>> _skillPoints;
        private Dictionary<SkillCategoryType, SkillCategory> _skills;

        public static void AddSkillPoints(SkillCategoryType type, int points)
        {
        }

        public static int GetSkillLevel(SkillCategoryType type)
        {
            return 0;
        }

        public static bool CheckSkillUnlocked(SkillType type)
        {
            return true;
        }


        public JObject Save()
        {
            return new JObject();
        }

        public void Load(JObject data)
        {
        }
    }
}
