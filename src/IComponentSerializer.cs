// The game's component serializer contract, registered with JSerializer through ComponentSerializerFor.
using Prinelix.Serialization.Json;
using UnityEngine;

public interface IComponentSerializer
{
	JObject Serialize(Component component);
	void Deserialize(JObject data, Component instance);
}
