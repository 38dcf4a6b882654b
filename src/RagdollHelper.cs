// The game's helper on a player's ragdoll body: which player it belongs to and whether the body is still down.
using Prinelix;
using UnityEngine;

/// <summary>
/// Set by InteractiveObject_PLAYER_RAGDOLL when a player is knocked out; ragdolled stays true until
/// a revive starts, which ends the body's decay.
/// </summary>
public class RagdollHelper : MonoBehaviour
{
    public IPlayer player;

    public bool ragdolled;
}
