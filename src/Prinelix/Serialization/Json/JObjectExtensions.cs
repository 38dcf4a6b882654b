// Extension methods of the game's JSON layer: null-safe checks on JObject and serializing any value with JSerializer.
using UnityEngine;

namespace Prinelix.Serialization.Json
{
	public static class JObjectExtensions
	{
		/// <summary>
		/// True when the node exists; GetField returns null for a missing field, so this is safe to
		/// call on its result. A JSON null is still valid here, check IsNull for that.
		/// </summary>
		public static bool IsValid(this JObject jo)
		{
			return jo != null;
		}

		/// <summary>
		/// Serializes a value with the registered serializer; components go to the component
		/// serializers.
		/// </summary>
		public static JObject Serialize(this object instance)
		{
			if (instance is Component component)
				return JSerializer.Serialize(component);

			return JSerializer.Serialize(instance);
		}
	}
}
