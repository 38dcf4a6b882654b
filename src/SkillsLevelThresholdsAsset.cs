/*
 * Holds per-difficulty threshold arrays for five skills. Each getter picks an entry by casting the
 * server difficulty to int, so the array order must match the enum's numeric values.
 */
using UnityEngine;
using Prinelix;

[System.Serializable]
[CreateAssetMenu(fileName = "Level Thresholds", menuName = "Player Skills/Level Thresholds")]
public class SkillsLevelThresholdsAsset : ScriptableObject
{
    [System.Serializable]
    private class LevelThresholds
    {
        /// <summary>
        /// Not used in lookup; the entry is chosen only by its position in the array.
        /// </summary>
        public EGameDifficultyMode Difficulty;

        /// <summary>
        /// The arrays are returned as stored, so a caller changing elements changes the asset's
        /// data.
        /// </summary>
        public float[] HuntingLevelThresholds;
        public float[] CookingLevelThresholds;
        public float[] HarvestingLevelThresholds;
        public float[] PhysicalLevelThresholds;
        public float[] CraftsmanshipLevelThresholds;
    }

    [SerializeField]
    private LevelThresholds[] _thresholds;

    public float[] GetHunting()
    {
        // For a difficulty whose numeric value is 1, this reads the second entry.
        return _thresholds[(int)PlayerUtilities.GetServerGameDifficulty()].HuntingLevelThresholds;
    }

    public float[] GetCooking()
    {
        return _thresholds[(int)PlayerUtilities.GetServerGameDifficulty()].CookingLevelThresholds;
    }

    public float[] GetHarvesting()
    {
        return _thresholds[(int)PlayerUtilities.GetServerGameDifficulty()].HarvestingLevelThresholds;
    }

    public float[] GetPhysical()
    {
        return _thresholds[(int)PlayerUtilities.GetServerGameDifficulty()].PhysicalLevelThresholds;
    }

    public float[] GetCraftsmanship()
    {
        return _thresholds[(int)PlayerUtilities.GetServerGameDifficulty()].CraftsmanshipLevelThresholds;
    }
}
