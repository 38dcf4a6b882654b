/*
 * Rewards the player with instances of a configured prefab, taking the display name and small icon
 * from that prefab's data.
 */
using Prinelix.UI;
using UnityEngine;
using Renmelia;

namespace Prinelix
{
    public class PrefabMissionReward : MissionRewardBase
    {
        [SerializeField]
        private BaseObject _rewardPrefab;

        [SerializeField]
        private int _quantity;

        public override string Name => _rewardPrefab.DisplayName;

        public override int Quantity => _quantity;

        public override Sprite GetIcon()
        {
            return Icons.GetSmallIcon(_rewardPrefab.CraftingType.AttributeType, _rewardPrefab.CraftingType.InteractiveType);
        }

        public override void DoReward()
        {
            // Clients spawn nothing here; the spawning happens on any other mode.
            if (Game.Mode.IsClient())
                return;

            // At least one instance is spawned, so a quantity of 0 or less still gives 1.
            for (int i = 0, count = Mathf.Max(1, _quantity); i < count; i++)
                MultiplayerMng.Instantiate<SaveablePrefab>(_rewardPrefab.PrefabId, MiniGuid.New());
        }
    }
}
