/*
 * Mission reward that only shows a configured name and quantity: GetIcon returns null and DoReward
 * does nothing.
 */
using UnityEngine;
using Renmelia;

namespace Prinelix
{
    public class StoryMissionReward : MissionRewardBase
    {
        [SerializeField]
        private string _name;

        [SerializeField]
        private int _quantity;

        public override string Name => _name;

        public override int Quantity => _quantity;

        public override Sprite GetIcon()
        {
            return null;
        }

        public override void DoReward()
        {

        }
    }
}
