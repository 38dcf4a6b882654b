/*
 * Loads a saved map from JSON as a coroutine, turning each child entry into a copy of a registered
 * editor object. LoadMap starts LoadMap_Sequence on the MEC scheduler. The sequence initializes
 * the editor's objects and waits one frame. In that next frame it reads every entry: it resolves
 * the prefab id, clones the matching reference and parks the clone in the object dump container.
 * It then applies the entry's saved "Transform" data. Bad entries are logged and skipped, and the
 * loop continues.
 */
using System;
using System.Collections.Generic;
using Prinelix;
using Prinelix.Serialization.Json;
using LE_LevelEditor;
using LE_LevelEditor.Core;
using MEC;
using UnityEngine;

public class MapLoader : ILoader
{
	private List<Action> _deferredLoading = new List<Action>();

	private List<Action> _postLoading = new List<Action>();

	private List<Action> _physicalLoading = new List<Action>();

	public IList<Action> DeferredLoading => _deferredLoading;

	public IList<Action> PostLoading => _postLoading;

	public IList<Action> PhysicalLoading => _physicalLoading;

	public bool IsLoading { get; set; }

	public CoroutineHandle LoadMap(JObject data)
	{
		// The returned handle lets callers wait on or stop the load.
		return Timing.RunCoroutine(LoadMap_Sequence(data));
	}

	public IEnumerator<float> LoadMap_Sequence(JObject data)
	{
		Singleton<LE_LevelEditorMain>.Instance.InitializeObjects();
		// This is the only yield, so every entry after the pause is processed in a single frame.
		yield return 0f;
		// Staging position for new clones, far above the scene; it moves along z as objects are
		// placed.
		Vector3 objPos = new Vector3(0f, 5000f, 0f);
		if (data != null && !data.IsNull())
		{
			foreach (JObject child in data.Children)
			{
				JObject prefab = child.GetField("prefab");
				if (!prefab)
				{
					Debug.LogError("MapLoader::LoadMap:: Error loading. No prefab id field found for object data.");
					continue;
				}
				// A converted id of zero means there is no usable prefab, so the entry is skipped.
				uint prefabId = Prinelix.Serialization.Prefabs.ConvertLegacyPrefabId(prefab);
				if (prefabId == 0)
				{
					Debug.LogError("MapLoader::LoadMap:: Error loading instantiated object with empty prefab id.");
					continue;
				}
				GameObject result = null;
				// Linear search; the first reference whose Id matches is cloned.
				foreach (LE_Object mapObject in Singleton<LE_LevelEditorMain>.Instance.MapObjectReferences)
				{
					if (mapObject.Id == prefabId)
					{
						result = UnityEngine.Object.Instantiate(mapObject.gameObject);
						result.name = result.name.Replace("(Clone)", "");
						break;
					}
				}
				if (result != null)
				{
					result.transform.position = objPos;
					result.transform.parent = Singleton<LE_LevelEditorMain>.Instance.ObjectDumpContainer;
					// Advances only for successful clones, so the third placed object starts at
					// (0, 5000, 100).
					objPos += new Vector3(0f, 0f, 50f);
					try
					{
						// Runs after the staging pose and parenting are set, so the saved
						// transform data can override them.
						JSerializer.DeserializeInto(child.GetField("Transform"), result.gameObject.transform);
					}
					catch (Exception ex)
					{
						Exception ex2 = ex;
						Debug.LogError("MapLoader::LoadMap:: Error loading editor object. Object has now been destroyed. \n\nName: " + result.name + "\nMessage: " + ex2);
					}
				}
				else
				{
					Debug.LogError("mapLoader:: Error loading object " + prefabId + " :: no object to be instantiated!");
				}
			}
		}
		else
		{
			Debug.LogError("mapLoader:: Error loading map data:: no data!");
		}
	}
}
