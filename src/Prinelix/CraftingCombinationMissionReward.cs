/*
 * Mission reward that unlocks one crafting combination, found by its serialized name, for every
 * registered player. Each player then gets an immediate eight-second notification naming the
 * combination. The reward's name and icon come from the same name lookup.
 */
using UnityEngine;
using Prinelix.Crafting;
using Prinelix.UI;

namespace Prinelix
{
    public class CraftingCombinationMissionReward : MissionRewardBase
    {
	    [SerializeField]
        private string _craftingCombinationName;

        public override string Name => CraftingCombinations.GetCombinationTerm(_craftingCombinationName);
        public override int Quantity => 1;

        public override Sprite GetIcon()
        {
            return CraftingCombinations.GetCombinationIcon(_craftingCombinationName);
        }

        public override void DoReward()
        {
            foreach (IPlayer player in PlayerRegistry.AllPlayers)
            {
                // Each player's crafter holds its own copy of the combinations, so the unlock is
                // applied to each one separately.
                CraftingCombination combination = player.Crafter.CraftingCombinations.GetCombination(_craftingCombinationName);
                combination.Unlocked = true;
                var gameMessage = new LocalizedNotification(new Notification());
                gameMessage.Priority = NotificationPriority.Immediate;
                gameMessage.Duration = 8f;
                gameMessage.MessageText.SetTerm("MISSIONS_MISSION_CRAFTING_COMBINATION_UNLOCK_NTF");
                // The combination's term fills the argument slot of the localized unlock message.
                gameMessage.MessageText.SetArgs(combination.Term);
                gameMessage.Raise();
            }
        }
    }
}
