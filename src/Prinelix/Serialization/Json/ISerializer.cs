// The game's value serializer contract, registered with JSerializer through CustomSerializerFor.
namespace Prinelix.Serialization.Json
{
	public interface ISerializer
	{
		JObject Serialize(object instance);
		object Deserialize(JObject data);
	}
}
