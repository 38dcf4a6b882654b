// The game's contract for an object that world generation can place in a zone (ZoneObject.Obj, SaveablePrefab).
using UnityEngine;

/// <summary>
/// A prefab that zone generation places; its GameObject is the one copied into the zone.
/// </summary>
public interface IGenerationObject
{
    GameObject gameObject { get; }
}
