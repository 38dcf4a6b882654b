/*
 * A construction object that adds no behaviour of its own to ConstructionObject.
 */
using Prinelix.Serialization.Json;
using UnityEngine;
using Prinelix.Crafting;

public class Interactive_BOWDRILL : ConstructionObject
{
}
