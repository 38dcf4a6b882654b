using Prinelix;
using UnityEngine;

/// <summary>
/// This class destroys any instantiated player objects when the call gameobject is destroyed.
/// </summary>
public class DestroyPlayersOnDestroy : MonoBehaviour
{
    void OnDestroy()
    {
        // Tied to this object's lifetime, so destroying the scene object also removes local player
        // objects.
        PlayerRegistry.DestroyLocalPlayers();
    }
}
public class UDPOnTheSpot : MonoBehaviour
{
}
