// The game's manager of a group of piscus creatures (sharks and bosses); each Piscus_Creature holds the manager that spawned it.
using UnityEngine;

/// <summary>
/// A creature's Manager is set by whoever spawned it and may stay null; the creature itself asks
/// nothing of it.
/// </summary>
public class PiscusManager : MonoBehaviour
{
}
