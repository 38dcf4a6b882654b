/*
 * Asset holding, for each of five skills, an eight-entry multiplier table indexed by skill level.
 * OnValidate resets any table whose length is not eight to built-in defaults. The getters map a
 * level to an index.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "Effect Multipliers", menuName = "Player Skills/Effect Multipliers")]
public class SkillsEffectMultipliersAsset : ScriptableObject
{
    [SerializeField]
    private float[] _hunting;

    [SerializeField]
    private float[] _cooking;

    [SerializeField]
    private float[] _harvesting;

    [SerializeField]
    private float[] _physical;

    [SerializeField]
    private float[] _craftsmanship;

    private void OnValidate()
    {
        // Any table not exactly eight long is replaced wholesale, discarding its edited values.
        if (_hunting.Length != 8)
        {
            // Hunting, cooking and harvesting share this curve from 1.0 up to 2.15.
            _hunting = new float[] { 1.0f, 1.1f, 1.15f, 1.25f, 1.35f, 1.5f, 1.75f, 2.15f };
        }

        if (_cooking.Length != 8)
        {
            _cooking = new float[] { 1.0f, 1.1f, 1.15f, 1.25f, 1.35f, 1.5f, 1.75f, 2.15f };
        }

        if (_harvesting.Length != 8)
        {
            _harvesting = new float[] { 1.0f, 1.1f, 1.15f, 1.25f, 1.35f, 1.5f, 1.75f, 2.15f };
        }

        if (_physical.Length != 8)
        {
            _physical = new float[] { 1.0f, 1.05f, 1.1f, 1.15f, 1.2f, 1.25f, 1.35f, 1.5f };
        }

        if (_craftsmanship.Length != 8)
        {
            // Craftsmanship rises in steps of three levels: 0.3, 0.6, then 0.9.
            _craftsmanship = new float[] { 0.3f, 0.3f, 0.3f, 0.6f, 0.6f, 0.6f, 0.9f, 0.9f };
        }
    }

    public float GetHunting(int level)
    {
        // Expects a level of at least 1; zero or below gives a negative index and throws. With
        // defaults, level 3 reads index 2 (1.15), and any level from 7 up reads index 7 (2.15).
        if (level < 7)
        {
            return _hunting[level - 1];
        }
        else
        {
            return _hunting[7];
        }
    }

    public float GetCooking(int level)
    {
        // Same level-to-index mapping as GetHunting.
        if (level < 7)
        {
            return _cooking[level - 1];
        }
        else
        {
            return _cooking[7];
        }
    }

    public float GetHarvesting(int level)
    {
        if (level < 7)
        {
            return _harvesting[level - 1];
        }
        else
        {
            return _harvesting[7];
        }
    }

    public float GetPhysical(int level)
    {
        // With defaults, level 5 reads index 4, giving 1.2.
        if (level < 7)
        {
            return _physical[level - 1];
        }
        else
        {
            return _physical[7];
        }
    }

    public float GetCraftsmanship(int level)
    {
        // With defaults, level 4 reads index 3, giving 0.6.
        if (level < 7)
        {
            return _craftsmanship[level - 1];
        }
        else
        {
            return _craftsmanship[7];
        }
    }
}
