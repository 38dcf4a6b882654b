/*
 * Asset assigning an experience amount to each experience source. Values are stored as a
 * serialized list of pairs and read through a dictionary rebuilt from that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using PlayerSkillsSource = Prinelix.PlayerSkills.ExpSource;

[Serializable]
[CreateAssetMenu(fileName = "Exp Rewards", menuName = "Player Skills/Exp Rewards")]
public class SkillsExpRewardsAsset : ScriptableObject
{
    [Serializable]
    private class ExpPair
    {
        public PlayerSkillsSource source;
        public float value;

        public ExpPair(PlayerSkillsSource source, float value)
        {
            this.source = source;
            this.value = value;
        }
    }

    [SerializeField]
    private List<ExpPair> _expRewards;

    /// <summary>
    /// Unity's serializer does not store dictionaries, so this is rebuilt from _expRewards in
    /// OnValidate or on the first GetExp call.
    /// </summary>
    [SerializeField]
    private Dictionary<PlayerSkillsSource, float> _rewardsDictionary;

    private void OnValidate()
    {
        // If the count differs from the number of enum values, the list is rebuilt with one pair
        // per value in enum order. Known values are kept, and new sources default to 1.
        if (_expRewards != null && _expRewards.Count != Enum.GetValues(typeof(PlayerSkillsSource)).Length)
        {
            _expRewards = new List<ExpPair>();
            foreach (PlayerSkillsSource source in Enum.GetValues(typeof(PlayerSkillsSource)))
            {
                _expRewards.Add(new ExpPair(source, _rewardsDictionary != null && _rewardsDictionary.ContainsKey(source) ? _rewardsDictionary[source] : 1f));
            }
        }

        RecreateDictionary();
    }

    private void RecreateDictionary()
    {
        _rewardsDictionary = new Dictionary<PlayerSkillsSource, float>();
        foreach (ExpPair pair in _expRewards)
        {
            // A source listed twice makes Add throw.
            _rewardsDictionary.Add(pair.source, pair.value);
        }
    }

    public float GetExp(PlayerSkillsSource source)
    {
        if (_rewardsDictionary == null)
        {
            RecreateDictionary();
        }

        // A missing source logs an error and yields zero experience.
        if (!_rewardsDictionary.ContainsKey(source))
        {
            Debug.LogError(string.Format("PlayerSkills:: {0} xp not set, check the Exp Rewards asset!", source));
            return 0.0f;
        }

        return _rewardsDictionary[source];
    }
}
