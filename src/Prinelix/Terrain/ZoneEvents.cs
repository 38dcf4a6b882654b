/*
 * Turns global campfire and crop events into per-zone counts: each handler finds the zone at the
 * event position, increments its counter and raises a local event for listeners on this component.
 */
using System;
using Prinelix.Events;
using UnityEngine;

namespace Prinelix.Terrain
{
    public class ZoneEvents : MonoBehaviour
    {
        public event Action<Zone> CampFirePlaced;
        public event Action<Zone, PlantType> CropPlanted;

        /// <summary>
        /// Subscribing here and unsubscribing in OnDestroy ties the global listeners to this
        /// object's lifetime; OnDestroy also drops all local subscribers.
        /// </summary>
        private void Awake()
        {
            EventManager.AddListener<CampFirePlacedEvent>(EventManager_CampFirePlacedEvent);
            EventManager.AddListener<CropPlantedEvent>(EventManager_PlantedCropEvent);
        }

        private void OnDestroy()
        {
            EventManager.RemoveListener<CampFirePlacedEvent>(EventManager_CampFirePlacedEvent);
            EventManager.RemoveListener<CropPlantedEvent>(EventManager_PlantedCropEvent);
            CampFirePlaced = null;
            CropPlanted = null;
        }

        private void EventManager_CampFirePlacedEvent(CampFirePlacedEvent e)
        {
            // When no zone is found at the position, the event is ignored.
            var zone = StrandedWorld.GetZone(e.Position, false);
            if (zone != null)
            {
                zone.Attributes.CampFires++;
                CampFirePlaced?.Invoke(zone);
                Debug.Log("ZoneEvents: '" + zone.name + "' campfires: " + zone.Attributes.CampFires);
            }
        }

        private void EventManager_PlantedCropEvent(CropPlantedEvent e)
        {
            var zone = StrandedWorld.GetZone(e.Position, false);
            // Only plant types already present as keys are counted, so an unlisted type is ignored
            // rather than added.
            if (zone != null && zone.Attributes.Crops.ContainsKey(e.PlantType))
            {
                zone.Attributes.Crops[e.PlantType]++;
                CropPlanted?.Invoke(zone, e.PlantType);
                Debug.Log("ZoneEvents: '" + zone.name + "' crops: " + zone.Attributes.Crops[e.PlantType]);
            }
        }
    }
}
