// Type rules of the game's JSON layer: which types JObject holds directly and how GetValue converts numbers.
using System;

namespace Prinelix.Serialization.Json
{
	public static class JTypeExtensions
	{
		/// <summary>
		/// Types that a JObject holds as a plain value instead of going through a serializer:
		/// bool, string, char, the numeric types and enums (stored by name), and nullable forms of
		/// them.
		/// </summary>
		public static bool IsJNative(this Type type)
		{
			if (type == null)
				return false;
			if (type.IsNullable())
				type = Nullable.GetUnderlyingType(type);

			return type.IsEnum
			       || type == typeof(bool)
			       || type == typeof(string)
			       || type == typeof(char)
			       || type.IsIntegralNumeric()
			       || type.IsFloatingPointNumeric();
		}

		public static bool IsNullable(this Type type)
		{
			return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
		}

		public static bool IsIntegralNumeric(this Type type)
		{
			return type == typeof(sbyte) || type == typeof(byte)
			       || type == typeof(short) || type == typeof(ushort)
			       || type == typeof(int) || type == typeof(uint)
			       || type == typeof(long) || type == typeof(ulong);
		}

		public static bool IsFloatingPointNumeric(this Type type)
		{
			return type == typeof(float) || type == typeof(double) || type == typeof(decimal);
		}
	}
}
