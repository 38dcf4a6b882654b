/*
 * Holds a mission's reward components; paying out runs each reward's DoReward in array order, then
 * invokes the optional interacter event with the player.
 */
using UnityEngine;

namespace Prinelix
{
    public class MissionRewardProvider : MonoBehaviour, IMissionRewardProvider
    {
        [SerializeField] private MissionRewardBase[] _rewards;

        [SerializeField] private InteracterUnityEvent _reward;

        public IMissionReward[] GetRewards()
        {
            return _rewards;
        }

        public void DoRewards(IPlayer player)
        {
            foreach (var reward in _rewards)
            {
                reward.DoReward();
            }
            if (_reward != null)
                _reward.Invoke(player);
        }
    }
}
