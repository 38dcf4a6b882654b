/*
 * Sets up a spawned aircraft. On Start it initializes the VFX and spawns one station per IPos
 * entry, placed at that entry's marker, parented to this object and given a reference back to this
 * manager. Save and Load gather the state of the VFX, objectives, door and every station into one
 * JObject. They use the keys "VFX", "Objectives" and "Door", plus each station's GameObject name.
 */
using System;
using System.Collections.Generic;
using Prinelix.Rendering;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Intro
{
    /// <summary>
    /// Pairs a station prefab with the Transform whose world position and rotation the spawned
    /// station copies.
    /// </summary>
    [Serializable]
    public class IPos
    {
        public Interactive_AIRCRAFT_STATION Prefab;
        public Transform Position;
    }
    
    public class AircraftManager : MonoBehaviour, ISaveable
    {
        [SerializeField]
        private AircraftObjectives _objectives;

        [SerializeField]
        private AircraftProximity _proximity;

        [SerializeField]
        private AircraftVFX _vfx;

        [SerializeField]
        private LodController _lodController;

        [SerializeField]
        private IPos[] _stationPrefabs;
        
        [SerializeField]
        private Interactive_AIRCRAFT_DOOR _door;

        /// <summary>
        /// Filled only by CreateStations, so it stays empty until Start has run.
        /// </summary>
        private List<Interactive_AIRCRAFT_STATION> _stations = new List<Interactive_AIRCRAFT_STATION>();

        public AircraftObjectives Objectives
        {
            get
            {
                return _objectives;
            }
        }

        public AircraftProximity Proximity
        {
            get
            {
                return _proximity;
            }
        }

        private void Start()
        {
            _vfx.Initialize(this);
            CreateStations();
        }

        private void CreateStations()
        {
            for (int i = 0; i < _stationPrefabs.Length; ++i)
            {
                var stationPrefab = _stationPrefabs[i];
                var instance = Instantiate(stationPrefab.Prefab);
                // Parenting first and then setting the world position and rotation puts each
                // station exactly on its marker, whatever this object's own transform is.
                instance.transform.SetParent(transform, false);
                instance.transform.position = stationPrefab.Position.position;
                instance.transform.rotation = stationPrefab.Position.rotation;
                instance.Initialize(this);
                _stations.Add(instance);
            }
        }

        /// <summary>
        /// Hides every spawned station instead of destroying it, so the stations stay in _stations
        /// and are still saved and loaded.
        /// </summary>
        public void EndGameObjectives_ObjectivesCompleted()
        {
            for (int i = 0; i < _stations.Count; ++i)
            {
                _stations[i].gameObject.SetActive(false);
            }
        }

        public JObject Save()
        {
            var data = new JObject();

            var vfxData = SavingUtilities.Save(_vfx);
            data.AddField("VFX", vfxData);
            
            var objectivesData = SavingUtilities.Save(_objectives);
            data.AddField("Objectives", objectivesData);

            var doorData = SavingUtilities.Save(_door);
            data.AddField("Door", doorData);

            for (int i = 0; i < _stations.Count; ++i)
            {
                var station = _stations[i];
                var stationData = SavingUtilities.Save(station);
                // Each station's state is stored under its GameObject name, and Load uses that
                // name to find it again, so names must match between save and load.
                data.AddField(station.name, stationData);
            }

            return data;
        }

        public void Load(JObject data)
        {
            var vfxData = data.GetField("VFX");
            SavingUtilities.Load(_vfx, vfxData);
            var objectivesData = data.GetField("Objectives");
            SavingUtilities.Load(_objectives, objectivesData);
            var doorData = data.GetField("Door");

            // Door data may be absent and is then skipped; the VFX and objectives data are passed
            // to SavingUtilities.Load as read.
            if (doorData != null)
            {
                SavingUtilities.Load(_door, doorData);
            }

            // Only stations that are already spawned are restored, so this must run after Start;
            // saved entries with no matching station are ignored.
            for (int i = 0; i < _stations.Count; ++i)
            {
                var station = _stations[i];
                var obData = data.GetField(station.name);
                SavingUtilities.Load(station, obData);
            }
        }
    }
}
