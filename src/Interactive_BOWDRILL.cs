using Prinelix.Serialization.Json;
using UnityEngine;

/// <summary>
/// Construction object with no behavior beyond its base.
/// </summary>
public class Interactive_BOWDRILL : ConstructionObject
{
}
