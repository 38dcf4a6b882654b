/*
 * Pools plants by plant type and builds fruit from per-type data. Inspector-edited PlantData is
 * kept in a dictionary, which is flattened into two parallel lists for Unity serialization and
 * rebuilt after load. Awake then makes one empty stack for each configured type. CreatePlant pops
 * a pooled plant, or instantiates and initializes a new one; DestroyPlant pushes a plant back.
 * CreateFruit spawns the harvested prefab through the multiplayer manager.
 */
using Prinelix.DataStructures;
using System;
using System.Collections.Generic;
using UnityEngine;
using Prinelix;
using Prinelix.Crafting;

public class FarmingManager: MonoBehaviour, IPlantFactory, IFruitFactory, ISerializationCallbackReceiver
{
  [SerializeField]
  private Transform _pooledPlantsParent;
  [SerializeField]
  [HideInInspector]
  private List<PlantType> _keys;
  [SerializeField]
  [HideInInspector]
  private List<PlantData> _values;
  private Dictionary<PlantType, PlantData> _plantData;
  private Dictionary<PlantType, Stack<Plant>> _plantStacks = new Dictionary<PlantType, Stack<Plant>>();

  /// <summary>
  /// Unity cannot serialize a Dictionary, so its pairs are copied into _keys and _values in
  /// matching order.
  /// </summary>
  void ISerializationCallbackReceiver.OnBeforeSerialize()
  {
    _keys.Clear();
    _values.Clear();

    if (_plantData == null)
    {
      return;
    }

    foreach (var kvp in _plantData)
    {
      _keys.Add(kvp.Key);
      _values.Add(kvp.Value);
    }
  }

  void ISerializationCallbackReceiver.OnAfterDeserialize()
  {
    _plantData = new Dictionary<PlantType, PlantData>();
    // Keys and values are paired by index. Entries past the end of the shorter list are dropped,
    // and a repeated key makes Dictionary.Add throw.
    for (var i = 0; i < Mathf.Min(_keys.Count, _values.Count); i++)
    {
      _plantData.Add(_keys[i], _values[i]);
    }
  }

  private void Awake()
  {
   InitializePlantStacks();
  }

  private void InitializePlantStacks()
  {
   foreach (var plantKvp in _plantData)
   {
      var plantType = plantKvp.Key;
      if (!_plantStacks.ContainsKey(plantType))
      {
        _plantStacks.Add(plantType, new Stack<Plant>());
      }
   }
  }

  public InteractiveObject_FOOD CreateFruit(PlantType type)
  {
    PlantData data;
    // An unknown type leaves data null, so the method returns null instead of throwing.
    _plantData.TryGetValue(type, out data);
    if (data == null)
    {
      return null;
    }

    return Renmelia.MultiplayerMng.Instantiate<InteractiveObject_FOOD>(data.HarvestedPrefab.PrefabId, Renmelia.MiniGuid.New(), null);
  }

  public Plant CreatePlant(PlantType plantType)
  {
    return PopPlant(plantType);
  }

  public void DestroyPlant(Plant plant)
  {
    PushPlant(plant);
  }
  private Plant PopPlant(PlantType plantType)
  {
    Plant plant;
    // These indexers throw for a type with no configured data, so plantType must be one of the
    // dictionary's keys.
    if (_plantStacks[plantType].Count > 0)
    {
      plant = _plantStacks[plantType].Pop();
    }
    else
    {
      plant = Instantiate(_plantData[plantType].PlantPrefab);
      // Only new instances are initialized. HarvestTime becomes the plant's growth time, which is
      // used both for its stages and for its fruit.
      plant.Initialize(this, plantType, _plantData[plantType].HarvestTime);
    }
    // Reset runs on both paths, so a reused plant restarts its growth and fruit timers.
    plant.Reset();
    return plant;
  }

  private void PushPlant(Plant plant)
  {
    // The plant is only reparented, not deactivated, before it waits in the stack.
    plant.transform.parent = _pooledPlantsParent;
    _plantStacks[plant.PlantType].Push(plant);
  }
}
