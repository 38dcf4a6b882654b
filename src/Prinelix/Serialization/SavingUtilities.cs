using UnityEngine;
using Prinelix.Serialization.Json;
using System;
using Prinelix.Utilities;
using Renmelia;
using Game = Prinelix.Game;

namespace Prinelix.Serialization
{
	/// <summary>
	/// Saving utilities.
	/// </summary>
	public static class SavingUtilities
	{
		/// <summary>
		/// Save the specified instance.
		/// </summary>
		/// <param name="instance">Instance.</param>
		public static JObject Save(ISaveable instance)
		{
			// Every failure, a null instance included, is logged and turned into a null return
			// instead of propagating.
			try
			{
				if (instance == null)
					throw new JSerializerException("Instance was null"); // Use JSerializerException to reuse the catch all.

				var data = instance.Save();
				if (data == null)
				{
					Debug.LogError(string.Format("SavingUtilities::Save:: Serialized object data was null for '{0}'.", instance));
					return null;
				}
				return data;
			}
			catch (Exception e)
			{
				Debug.LogError(string.Format("SavingUtilities::Save:: Error saving object '{0}'\n\n{1}", instance, e));
				return null;
			}
		}

		public static JObject SavePrefabToJObject(this ISaveablePrefab instance)
		{
            // An id of 0 could not be resolved when loading, so such objects are not saved.
            if (instance.PrefabId == 0)
            {
                Debug.LogError("SavingUtilities::SavePrefabToJObject:: Prefab Id was invalid (0) [" + instance + "]");
                return null;
            }
			return SavingUtilities.Save(instance);
		}

		/// <summary>
		/// Load the specified instance with data.
		/// </summary>
		/// <param name="instance">Instance.</param>
		/// <param name="data">Data.</param>
		public static bool Load(ISaveable instance, JObject data)
		{
			// Returns false rather than throwing. Exceptions from instance.Load are logged and
			// swallowed.
			if (data == null || data.IsNull())
			{
				Debug.LogError("SavingUtilities::Load:: Data was null or empty [" + instance?.GetType().Name + "].");
				return false;
			}

			try
			{
				instance.Load(data);
			}
			catch (Exception e)
			{
				Debug.LogError("SavingUtilities::Load:: Error loading object [" + instance?.GetType().Name + "]\n" + e);
				return false;
			}
			return true;
		}

		public static void LoadPrefabFromJData(MultiplayerZoneSync.Usage usage, JObject prefabData, Action<SaveablePrefab> preload = null,
			Action<SaveablePrefab> postLoad = null)
		{
			var prefabId = Prefabs.GetPrefabId(prefabData);
			if (prefabId == 0)
			{
				Debug.LogError("SavingUtilities::LoadPrefab:: Error loading prefab. Prefab id was null or empty.");
				return;
			}
			var referenceId = Prefabs.GetReferenceId(prefabData);

			// The host, or any player handling a non-shared prefab, spawns a local instance.
			if (MPExtensions.IsMaster(Game.Mode) || !Prefabs.IsMultiplayerEntity(Prefabs.GetPrefabId(prefabData)))
			{ //Check the app's mode and if the prefab is network sync prefab:
				var saveablePrefab = MultiplayerMng.Instantiate<SaveablePrefab>(prefabId, referenceId);
				Load(saveablePrefab, prefabData, preload, postLoad);
				return;
			}

			//The prefab is a multiplayer but the app is not the master instance, check if another instance has been spawned and is ready:
			MultiplayerZoneSync.Instance.LinkData(usage, referenceId, command =>
				{
					Load(command.Instance, prefabData, preload, postLoad);
				}, null, null);
		}

		private static void Load(SaveablePrefab saveablePrefab, JObject data, Action<SaveablePrefab> preload, Action<SaveablePrefab> postLoad)
		{
	    	// A null instance is skipped silently. preload runs before the data is applied;
	    	// postLoad runs only when loading succeeds.
	    	if (saveablePrefab)
			{
				preload?.Invoke(saveablePrefab);

				if (SavingUtilities.Load(saveablePrefab, data))
				{
					postLoad?.Invoke(saveablePrefab);
				}
				else
				{
					Debug.LogError("SavingUtilities::LoadPrefab:: Error loading. \n\nName: " + saveablePrefab.name + "\nReference Id: " +
					               saveablePrefab.ReferenceId.ToString());
				}
			}
		}
	}
}
