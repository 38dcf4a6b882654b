// Helpers of the game's JSON layer that wrap plain values in JObject nodes.
namespace Prinelix.Serialization.Json
{
	public static class SerializationUtilities
	{
		/// <summary>
		/// A string node; a null string gives a JSON null.
		/// </summary>
		public static JObject SerializeString(string value)
		{
			return new JObject((object)value);
		}
	}
}
