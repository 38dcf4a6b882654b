/*
 * Spawns loot containers at configured spawn points, choosing at most one container per point with
 * a weighted random draw. Initialize runs spawning from Start, from a custom-map load or from
 * Load, and the generated flag limits it to one pass. Spawned storage containers get event
 * handlers and their reference ids are collected. Each open, pickup or drag removes one id, and
 * when the list empties a ships-scavenged stat or a shelter-scavenged event is raised once. Save
 * and Load persist the flags and the ids still outstanding.
 */
using System;
using System.Collections.Generic;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;
using Random = System.Random;

public class LootContainerSpawner : SaveablePrefab
{
    /// <summary>
    /// Chooses the completion signal: the ShipsScavenged stat when true, ScavengedShelterEvent
    /// otherwise.
    /// </summary>
    [SerializeField] private bool IsOnShipwreck = true;

    [HideInInspector]
    public bool debugGizmos;
    [SerializeField] private Transform _shipwreckMarker;
    [SerializeField] private List<Spawn> _containerSpawn;
    private Boolean _containersGenerated;
    private Boolean _scavenged;

    private bool _customMap = false;

    /// <summary>
    /// Reference ids of spawned storage containers that have not yet been interacted with.
    /// </summary>
    List<MiniGuid> _containerIds = new List<MiniGuid>();

    public List<Spawn> containerSpawn => _containerSpawn;

    private void Start()
    {
        debugGizmos = false;
        // While the level is loading, Start does nothing and Load calls Initialize instead.
        if(LevelLoader.IsLoading(this.gameObject)) return;
        Initialize();
    }

    public override void OnCustomMapLoaded()
    {
        base.OnCustomMapLoaded();
        // Set before Initialize so that Setup forwards OnCustomMapLoaded to each spawned object.
        _customMap = true;
        
        Initialize();
    }

    void Initialize()
    {
        SpawnContainers();
        
        if (_shipwreckMarker != null)
        {
            // The marker takes this object's x and z at a fixed height of 0.2.
            _shipwreckMarker.transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
        }
    }

    private void SpawnContainers()
    {
        if (_containersGenerated)
            return;

        WollieSpawner wollieSpawnerAttachedToGameObject = this.gameObject.GetComponent<WollieSpawner>();

        if (wollieSpawnerAttachedToGameObject != null)
        {
            Zone zone = StrandedWorld.GetZone(this.transform.position, false);
            if (zone != null)
            {
                // Adds a spawn point whose only container has rarity 100. The draw below is at
                // most 99, so this point always spawns the Wollie prefab.
                if (zone.HasShelter && zone.HasWollie)
                    _containerSpawn.Add(new Spawn() { position = wollieSpawnerAttachedToGameObject.WolliePosition, containers = new Container[] { new Container() { prefab = Prinelix.Singleton<StrandedWorld>.Instance.ProceduralObjectsManager.WolliePrefab, rarity = 100 } } });
            }
            else
                Debug.LogWarning("LootContainerSpawner :: Error finding zone for Wollie Spawner!");
        }

        var random = Prinelix.Singleton<StrandedWorld>.Instance.GenerateLocalSeed(transform.position);

        foreach (Spawn spawn in containerSpawn)
        {
            // Integer division makes this a whole number from 0 to 99.
            float randomValue = random.Next(1000) / 10;
            float rarity = 0;

            foreach (Container container in spawn.containers)
            {                
                // The rarities add up along the array. With weights 30 and 50, a draw of 45 fails
                // 45 <= 30 and passes 45 <= 80, so the second container spawns. A draw of 90
                // spawns nothing.
                if (randomValue <= rarity + container.rarity && !spawn.occupied)
                {                
                    Vector3 position = spawn.position.position;
                    Quaternion rotation = spawn.position.rotation;

                    var saveablePrefab = BravaNia.GetInterface<ISaveablePrefab>(container.prefab);

                    if (!BravaNia.IsNullOrDestroyed(saveablePrefab))
                    {
                        var prefabId = saveablePrefab.PrefabId;
                        // The same id goes to Instantiate on the master and to LinkData elsewhere,
                        // and that id is how the two sides refer to one container.
                        var id = MiniGuid.NewFrom(position, prefabId, 48879);

                        // spawn this prefab
                        var isMultiplayerEntity = Prinelix.Serialization.Prefabs.IsMultiplayerEntity(prefabId);

                        if (Prinelix.Game.Mode.IsMaster() || !isMultiplayerEntity)
                        {
                            // singleplayer or master
                            Setup(MultiplayerMng.Instantiate<SaveablePrefab>(prefabId, position, rotation, id));
                        }
                        else
                        {
                            // server can sync to the data
                            MultiplayerZoneSync.Instance.LinkData(MultiplayerZoneSync.Usage.LootContainerSpawner, id, command =>
                            {
                                Setup(command.Instance);
                            });
                        }
                    }
                    else
                    {
                        // Prefabs without ISaveablePrefab are placed under this object's parent
                        // with no Setup, so they never count toward scavenging.
                        Instantiate(container.prefab, position, rotation, transform.parent);
                    }

                    // Stops later containers in this spawn point's array from also spawning.
                    spawn.occupied = true;
                }

                rarity += container.rarity;
            }
        }
        // Set after the loop, so a loaded spawner with this flag skips spawning entirely.
        _containersGenerated = true;
    }

    void Setup(SaveablePrefab saveablePrefab)
    {
        // update parent
        if (saveablePrefab is InteractiveObject instance)
        {
            instance.transform.parent = this.transform.parent;
            // The spawned object becomes a sibling of the spawner.
            instance.TransformParent = this.transform.parent;
            
            if(_customMap)
                instance.OnCustomMapLoaded();
            
            if(instance is Interactive_STORAGE storage)
            {
                storage.PickedUp += Storage_PickedUp;
                storage.BeginDragged += Storage_BeginDragged;
                storage.Opened += Storage_Opened;

                // Only storage containers are tracked, so only they decide when scavenging
                // completes.
                _containerIds.Add(storage.ReferenceId);
            }
        }
    }

    private void Storage_Opened(Interactive_STORAGE sender)
    {
        CheckScavenged(sender.ReferenceId);
    }

    private void Storage_PickedUp(IPickupable sender)
    {
        CheckScavenged(sender.ReferenceId);
    }

    private void Storage_BeginDragged(IDraggable sender)
    {
        var saveablePrefab = sender as ISaveablePrefab;
        
        if(!BravaNia.IsNullOrDestroyed(saveablePrefab))
        {
            CheckScavenged(saveablePrefab.ReferenceId);
        }
    }

    void CheckScavenged(MiniGuid refId)
    {
        // Interactions before generation or after completion are ignored. The handlers stay
        // subscribed.
        if (!_containersGenerated || _scavenged)
            return;

        // An id is removed on its first interaction, so repeated opens or drags of the same
        // container find nothing and count only once.
        var index = _containerIds.FindIndex(id => id.Equals(refId));

        if (index != -1)
        {
            _containerIds.RemoveAt(index);

            // With three tracked containers, opening A leaves 2, dragging A again is ignored,
            // picking up B leaves 1 and opening C leaves 0, which raises the signal.
            if (_containerIds.Count == 0)
            {
                if (IsOnShipwreck)
                {
                    EventManager.RaiseEvent(new Prinelix.Obfuscated.Users.AddStatsEvent(0,
                        new Prinelix.Obfuscated.Users.Stats() {ShipsScavenged = 1}));
                }
                else
                {
                    EventManager.RaiseEvent(new ScavengedShelterEvent());
                }

                _scavenged = true;
            }
        }
    }
     
    public override JObject Save()
    {
        JObject jObject = base.Save();
        JObject transformData = JSerializer.Serialize(this.transform);
        jObject.AddField("Transform", transformData);
        jObject.AddField("containersGenerated", JSerializer.Serialize(  (object)this._containersGenerated));
        jObject.AddField("Scavenged", JSerializer.Serialize(  (object)this._scavenged) );

        JObject jsonIds = new JObject();

        for (int i = 0; i < _containerIds.Count; i++)
        {
            // Ids are stored as strings and turned back into MiniGuid values with ToMiniGuid in
            // Load.
            jsonIds.Add(JSerializer.Serialize(_containerIds[i].ToString()));
        }
        
        jObject.AddField("ContainerIDs", jsonIds);
  
        return jObject;
    }

    public override void Load(JObject data)
    {
        base.Load(data);
        
        if(data is not null && data.IsNull() == false)
        {
            JSerializer.DeserializeInto(data.GetField("Transform"), this.transform);
            CompleteTransformSerialization();

            bool generated = data.GetField("containersGenerated").GetValue<bool>();

            _containersGenerated = generated;

            var scavDataJObject = data.GetField("Scavenged");
            // A missing Scavenged field leaves the flag at its default of false.
            if(scavDataJObject is not null)
            {
                _scavenged = scavDataJObject.GetValue<bool>();
            }

            var containerIdsData = data.GetField("ContainerIDs");

            if(containerIdsData is not null && containerIdsData.Children is not null)
            {
                for (int i = 0; i < containerIdsData.Children.Count; i++)
                {
                    var id = containerIdsData.Children[i].GetValue<String>().ToMiniGuid();

                    // Default ids are skipped.
                    if (!id.IsDefault())
                    {
                        var container   = MultiplayerMng.FindObject<Interactive_STORAGE>(id);

                        // Ids whose storage object cannot be found are not re-added, so they are
                        // neither tracked nor saved again.
                        if (container != null)
                        {
                            container.PickedUp += Storage_PickedUp;
                            container.BeginDragged += Storage_BeginDragged;
                            container.Opened += Storage_Opened;
                            _containerIds.Add(id);
                        }
                    }
                }
            }
        }

        // If the generated flag was restored as true, this only repositions the marker. Otherwise
        // spawning runs now.
        Initialize();
    }

    [Serializable]
    public class Spawn
    {
        public string Name;
        public Transform position;
        public Container[] containers;
        /// <summary>
        /// Marks a spawn point as filled, so SpawnContainers places nothing further there.
        /// </summary>
        [HideInInspector]
        public bool occupied;
    }

    [Serializable]
    public class Container
    {
        [HideInInspector]
        public string Name;
        public GameObject prefab;
        /// <summary>
        /// A weight on the 0–99 draw that adds up over the array. If the total is below 100, some
        /// draws spawn nothing at this point.
        /// </summary>
        public float rarity;
    }
}
