/*
 * Converts objects and components to and from JObject trees by dispatching to serializer instances
 * registered per exact runtime type. The static constructor fills both registries once, scanning
 * the assembly returned by GetCallingAssembly for CustomSerializerFor and ComponentSerializerFor
 * attributes. Each call checks, in order, for null input, then JSON-native types handled directly,
 * then a registered serializer. It throws JSerializerException when none matches. Subclasses of a
 * registered type are not matched.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Prinelix.Networking;
using Prinelix.Utilities.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Prinelix.Serialization.Json
{
	public static class JSerializer
	{
		private static Dictionary<Type, ISerializer> _serializers;
		private static Dictionary<Type, IComponentSerializer> _componentSerializers;

		static JSerializer()
		{
			_serializers = new Dictionary<Type, ISerializer>();
			_componentSerializers = new Dictionary<Type, IComponentSerializer>();

			GetSerializers();
		}

		private static void GetSerializers()
		{
			try
			{
				var types = Assembly.GetCallingAssembly().GetTypes();

				foreach (var type in types)
				{
					// One type can register for several targets. If two types claim the same
					// target, the one scanned last wins. A type that doesn't implement ISerializer
					// is stored as null.
					foreach (CustomSerializerFor attr in Attribute.GetCustomAttributes(type, typeof(CustomSerializerFor), false))
					{
						_serializers[attr.type] = Activator.CreateInstance(type) as ISerializer;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Error getting attribute from assembly.\n" + e);
			}

			// A separate try block lets the component scan run even if the first scan throws.
			try
			{
				var types = Assembly.GetCallingAssembly().GetTypes();

				foreach (var type in types)
				{
					foreach (ComponentSerializerFor attr in Attribute.GetCustomAttributes(type, typeof(ComponentSerializerFor), false))
					{
						_componentSerializers[attr.type] = Activator.CreateInstance(type) as IComponentSerializer;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Error getting attribute from assembly.\n" + e);
			}
		}

		public static JObject Serialize(object instance)
		{
			if (instance == null)
			{
				Debug.LogWarning("Object was null.");
				return null;
			}

			var type = instance.GetType();

			// Special catch for native data types
			if (type.IsJNative())
			{
				return new JObject(instance);
			}

			if (_serializers.ContainsKey(type))
			{
				return _serializers[type].Serialize(instance);
			}

			throw new JSerializerException("No serializer found for object type of '" + instance.GetType().Name + "'. Object will not be serialized.");
		}

		/// <summary>
		/// This overload is picked only when the argument's static type is a Component. The ! uses
		/// Unity's null check, which also treats destroyed objects as null.
		/// </summary>
		public static JObject Serialize(Component instance)
		{
			if (!instance)
			{
				Debug.LogWarning("Component was null.");
				return null;
			}

			var type = instance.GetType();

			if (_componentSerializers.ContainsKey(type))
			{
				return _componentSerializers[type].Serialize(instance);
			}

			throw new JSerializerException("No component serializer found for component type of '" + instance.GetType().Name + "'. Component will not be serialized.");
		}

		public static T Deserialize<T>(JObject data)
		{
			var type = typeof(T);

			if (data == null || data.Type == JObject.ObjectType.Null)
			{
				throw new JSerializerException("JSON Data is null or empty for type of '" + type.Name + "'. Data will not be deserialized.");
			}

			if (type.IsJNative())
			{
				if (type.IsEnum)
				{
					// Enums count as native and are read from their name, ignoring case.
					return (T) Enum.Parse(type, data.GetValue<string>(), true);
				}

				return data.GetValue<T>();
			}

			if (_serializers.ContainsKey(type))
			{
				return (T) _serializers[type].Deserialize(data);
			}

			throw new JSerializerException("No serializer found for object type of '" + type.Name + "' \nThe default value for type of '" + type.Name + "' has been returned.");
		}

		public static void DeserializeInto(JObject data, Component instance)
		{
			// Component data must also have a non-null Children list.
			if (data == null || data.Type == JObject.ObjectType.Null || data.Children == null)
			{
				throw new JSerializerException("JSON Data is null or empty for component type of '" + instance.GetType().Name + "'. Component will not be deserialized.");
			}

			var type = instance.GetType();

			if (_componentSerializers.ContainsKey(type))
			{
				_componentSerializers[type].Deserialize(data, instance);
				return;
			}

			throw new JSerializerException("No component serializer found for component type of '" + instance.GetType().Name + "'. Component will not be deserialized.");
		}
	}
}
