/*
 * An abstract base that pairs multiplayer behaviour with the ISaveable contract, leaving each
 * subclass to write its state to a JObject and read it back.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Renmelia;
using UnityEngine;
using SerializationUtilities = Prinelix.Serialization.Json.SerializationUtilities;

public abstract class Saveable : MultiplayerBehaviour, ISaveable
{
    public abstract JObject Save();
    public abstract void Load(JObject data);
}
