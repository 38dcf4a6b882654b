/*
 * Per-type plant settings: fruit regrowth hours, the plant prefab to pool and the harvested fruit
 * prefab.
 */
using System;
using UnityEngine;
using Prinelix;

[Serializable]
public class PlantData
{
  [Tooltip("Time to generate a fruit, in game hours.")]
  public float HarvestTime;
  public Plant PlantPrefab;
  public InteractiveObject_FOOD HarvestedPrefab;
}
