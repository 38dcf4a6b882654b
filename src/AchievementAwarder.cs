/*
 * Raises an achievement-unlock event for the serialized achievement at most once per instance. In
 * multiplayer, only a call made with the owning player counts.
 */
using Prinelix;
using Prinelix.AccountServices;
using Prinelix.Events;
using Renmelia;
using UnityEngine;

public class AchievementAwarder : MonoBehaviour
{
    [SerializeField] private EAchievement _achievement;

    private bool _awarded = false;

    public void AwardTrophy(IPlayer player)
    {
        if (Prinelix.Game.Mode.IsMultiplayer())
        {
            // A null player is rejected only in multiplayer. In single-player the argument is
            // ignored.
            if (player == null || !player.IsOwner)
            {
                return;
            }
        }

        if (!_awarded)
        {
            EventManager.RaiseEvent(new AchievementUnlockEvent(_achievement));
            _awarded = true;
        }
    }
}
