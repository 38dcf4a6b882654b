/*
 * Contract for objects with a position and distance that are told when a player enters or leaves
 * proximity; InProximity can be set from outside.
 */
using UnityEngine;

namespace Prinelix
{
    public interface IPlayerProximityHandler
    {
        Vector3 Position { get; }
        float ProximityDistance { get; }
        bool InProximity { get; set; }

        void OnEnteredPlayerProximity(PlayerData playerData);
        void OnLeftPlayerProximity(PlayerData playerData);
    }
}
