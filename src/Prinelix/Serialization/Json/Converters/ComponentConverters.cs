// Converters of the game's JSON layer between components and JObject, through the component serializers.
using UnityEngine;

namespace Prinelix.Serialization.Json.Converters
{
	public static class ComponentConverters
	{
		/// <summary>
		/// Serializes a component (Transform, Rigidbody...) with its registered component
		/// serializer; throws JSerializerException when none is registered.
		/// </summary>
		public static JObject Serialize(this Component component)
		{
			return JSerializer.Serialize(component);
		}
	}
}
