/*
 * Extension methods that add a serialized object to a JObject and read a JObject's data back as a
 * typed value. GetValue rejects a missing or NULL token, then Convert tries a direct cast, unwraps
 * nullable targets and parses numeric text, wrapping any conversion failure in a
 * JSerializerException.
 */
using System;
using System.Globalization;
using Prinelix.Utilities.Reflection;

namespace Prinelix.Serialization.Json
{
	public static class ExtensionMethods
	{
		public static void Add(this JObject jo, object instance)
		{
			jo.Add(JSerializer.Serialize(instance));
		}

		public static T GetValue<T>(this JObject jo)
		{
			// A null reference and a NULL-typed token are treated alike, so callers never reach
			// Convert without a token.
			if (jo == null || jo.Type == JObject.EToken.NULL)
				throw new JSerializerException("JObject::GetValue<T>:: Error getting value. JObject is null or empty.");
			return Convert<T>(jo);
		}

		private static T Convert<T>(JObject jo)
		{
			// Fast path: data already of type T is returned without parsing.
			if (jo.Data is T)
				return (T) jo.Data;

			Type type = typeof(T);
			if (type.IsNullable())
			{
				// For a nullable target, null data gives null instead of reaching ChangeType.
				if (jo.Data == null)
					return default(T);
				type = Nullable.GetUnderlyingType(type);
			}
			try
			{
				if (type.IsIntegralNumeric())
				{
					// Integral targets are parsed from the data's text with the current culture,
					// so a boxed double 5 or the string "5" both become 5.
					return (T) System.Convert.ChangeType(jo.Data.ToString(), type);
				}
				if (type.IsFloatingPointNumeric())
				{
					// Commas become dots and the text is parsed as en-US, so "1,5" and "1.5" both
					// give 1.5 whatever the machine's culture.
					return (T) System.Convert.ChangeType(jo.Data.ToString().Replace(",", "."), type, EnglishCulture);
				}
				return (T) System.Convert.ChangeType(jo.Data, type);
			}
			catch (Exception e)
			{
				throw new JSerializerException("JObject::Convert<T>:: Error converting value of type [" + jo.Data.GetType().Name + "] to type [" + type.Name +"]. \n\n" + e);
			}
		}
		public static CultureInfo EnglishCulture = new CultureInfo("en-US");
	}
}
