// Reads enums by reflection for the option buttons: the position of a value among its enum's
// values, and the attributes (e.g. DescriptionAttribute) put on each value.
using System;
using System.Reflection;

namespace Prinelix.Utilities.Reflection
{
    public static class Reflection
    {
        /// <summary>
        /// Position of the value in its enum's declared values, the index an option button shows
        /// it at; -1 when the value is not declared.
        /// </summary>
        public static int GetIndex(Enum value)
        {
            if (value == null)
                return -1;
            return Array.IndexOf(Enum.GetValues(value.GetType()), value);
        }

        /// <summary>
        /// The attribute of type T on each value of the enum, in the order of its values (null for
        /// a value without one).
        /// </summary>
        public static T[] GetAttributes<T>(this Type enumType) where T : Attribute
        {
            var values = Enum.GetValues(enumType);
            var result = new T[values.Length];
            for (int i = 0; i < values.Length; i++)
                result[i] = GetAttribute<T>(enumType, values.GetValue(i));
            return result;
        }

        /// <summary>
        /// The attribute of type T on one enum value, or null.
        /// </summary>
        public static T GetAttribute<T>(Enum value) where T : Attribute
        {
            return value == null ? null : GetAttribute<T>(value.GetType(), value);
        }

        private static T GetAttribute<T>(Type enumType, object value) where T : Attribute
        {
            string name = Enum.GetName(enumType, value);
            if (name == null)
                return null;
            FieldInfo field = enumType.GetField(name, BindingFlags.Public | BindingFlags.Static);
            return field == null ? null : field.GetCustomAttribute<T>(false);
        }
    }
}
