// The game's store for small per-user records (stats, achievements) kept in PlayerPrefs as JSON text.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Obfuscated.Serialization
{
	public static class SavingUtilities
	{
		/// <summary>
		/// Serializes like the engine's own JSON utility: public fields and [SerializeField]
		/// private fields, no properties.
		/// </summary>
		private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldContractResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		};

		/// <summary>
		/// Stores a JSON node under the key; a null node removes the key.
		/// </summary>
		public static void SaveToPrefs(string key, JObject data)
		{
			if (data == null)
			{
				DeleteFromPrefs(key);
				return;
			}

			PlayerPrefs.SetString(key, data.ToString());
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Stores an object's serialized fields under the key; a null object removes the key.
		/// </summary>
		public static void SaveToPrefs<T>(string key, T value)
		{
			if (value == null)
			{
				DeleteFromPrefs(key);
				return;
			}

			if (value is JObject jo)
			{
				SaveToPrefs(key, jo);
				return;
			}

			try
			{
				PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value, _settings));
				PlayerPrefs.Save();
			}
			catch (Exception e)
			{
				Debug.LogError("SavingUtilities::SaveToPrefs:: Could not save [" + key + "].\n" + e);
			}
		}

		/// <summary>
		/// Returns the node stored under the key, or null when the key is missing or its text is
		/// not valid JSON.
		/// </summary>
		public static JObject LoadFromPrefs(string key)
		{
			if (!PlayerPrefs.HasKey(key))
				return null;

			try
			{
				return new JObject(PlayerPrefs.GetString(key));
			}
			catch (JSerializerException e)
			{
				Debug.LogError("SavingUtilities::LoadFromPrefs:: Could not read [" + key + "].\n" + e.Message);
				return null;
			}
		}

		/// <summary>
		/// Returns the object stored under the key, or default when the key is missing or
		/// unreadable.
		/// </summary>
		public static T LoadFromPrefs<T>(string key)
		{
			if (!PlayerPrefs.HasKey(key))
				return default(T);

			try
			{
				return JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(key), _settings);
			}
			catch (Exception e)
			{
				Debug.LogError("SavingUtilities::LoadFromPrefs:: Could not read [" + key + "].\n" + e.Message);
				return default(T);
			}
		}

		public static void DeleteFromPrefs(string key)
		{
			if (!PlayerPrefs.HasKey(key))
				return;

			PlayerPrefs.DeleteKey(key);
			PlayerPrefs.Save();
		}

		private sealed class FieldContractResolver : DefaultContractResolver
		{
			protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new System.Collections.Generic.List<MemberInfo>();
				for (var type = objectType; type != null && type != typeof(object); type = type.BaseType)
				{
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (field.IsDefined(typeof(NonSerializedAttribute), false))
							continue;
						if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
							members.Add(field);
					}
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}
	}
}
