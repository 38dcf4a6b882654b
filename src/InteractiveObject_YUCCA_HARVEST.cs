/*
 * Makes a harvestable food plant that, once its health is used up, restores its health, spawns its
 * configured resources and removes itself. Spawning happens only on the master; every peer runs
 * the projectile check, the Harvested event and the destruction.
 */
using System;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class InteractiveObject_YUCCA_HARVEST : InteractiveObject_FOOD
{
    [SerializeField]
    private HarvestResources[] _resources;

    [HideInInspector]
    public BaseActionUnityEvent Harvested;

    public override void Damage(float damage, IBase damager)
    {
        // OnDamaged sees the raw damage before the harvesting multipliers change it.
        OnDamaged(damage, damager);

        IPickupable holdableDamager = damager as IPickupable;
        BaseUtilities.DoPlayerDamageMultipliers_Harvesting(ref damage, holdableDamager);

        HealthPoints -= damage;

        if (HealthPoints <= 0)
        {
            BaseUtilities.DoPlayerDamageExperience_Harvesting(OriginalHealthPoints, holdableDamager);
            SpawnHarvest();
        }
    }

    private void SpawnHarvest()
    {
        HealthPoints = OriginalHealthPoints;

        if (Game.Mode.IsMaster())
        {
            for (int i = 0; i < _resources.Length; i++)
            {
                HarvestResources resource = _resources[i];

                // A count of 1 or less, including 0, spawns one item exactly at the harvest point.
                if (resource.SpawnAmount <= 1)
                {
                    MultiplayerMng.Instantiate<SaveablePrefab>(resource.HarvestPrefab.GetComponent<SaveablePrefab>().PrefabId, resource.HarvestPosition.position, resource.HarvestPosition.rotation, MiniGuid.New(), null);
                }
                else
                {
                    Vector3 up = Vector3.up;
                    float radius = 0.5f;
                    // With up fixed as world up, this axis is (1,0,1), so offsets lie in the
                    // horizontal plane and have a length of 0.5 times root 2, about 0.71.
                    Vector3 axis = new Vector3(1.0f - Mathf.Clamp01(up.x), 1.0f - Mathf.Clamp01(up.y), 1.0f - Mathf.Clamp01(up.z));
                    int spawnCountDivisor = 0;

                    for (int j = 0; j < resource.SpawnAmount; j++)
                    {
                        // Items are spread evenly on a ring, e.g. SpawnAmount 4 gives angles 0,
                        // 90, 180 and 270; the ring turns with this object's rotation.
                        float angle = 360f / resource.SpawnAmount * spawnCountDivisor++;
                        Vector3 offset = (transform.rotation * ((Quaternion.AngleAxis(angle, up) * axis) * radius));
                        Vector3 spawnPos = resource.HarvestPosition.position + offset;
                        
                        SaveablePrefab spawned = MultiplayerMng.Instantiate<SaveablePrefab>(resource.HarvestPrefab.GetComponent<SaveablePrefab>().PrefabId, spawnPos, resource.HarvestPosition.rotation, MiniGuid.New(), null);
                        // Each spawned item is turned to face this object's position.
                        spawned.transform.forward = (transform.position - spawnPos).normalized;
                    }
                }
            }
        }

        transform.CheckForProjectilesInChildren();
        Harvested?.Invoke(this, BaseActionEventData.Empty);
        Detach();
        BravaNia.Destroy(gameObject);
    }

    [Serializable]
    public class HarvestResources
    {
        public GameObject HarvestPrefab;
        public Transform HarvestPosition;
        /// <summary>
        /// Defaults to one item per entry.
        /// </summary>
        public int SpawnAmount = 1;
    }
}
