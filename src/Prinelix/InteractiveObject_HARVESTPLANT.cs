/*
 * Harvestable plant that, once grown, takes damage until its health runs out. It then spawns its
 * resource prefabs, switches to the harvested model and disables its colliders until
 * HoursToRespawn game hours pass. A poll every game hour compares the time since the last harvest
 * with that duration and swaps the models to match. Plants with no respawn time are shown fully
 * grown and never polled. A seed item can be created and attached at a marker, and the last
 * harvest time is saved and restored.
 */
using UnityEngine;
using Prinelix.Utilities;
using static Prinelix.PlayerSkills;
using System;
using Renmelia;
using Prinelix.Serialization.Json;
using Prinelix.PlayerStats;
using Prinelix.MP;
using Prinelix.Bolt;
using Prinelix.UI;

namespace Prinelix
{
    public class InteractiveObject_HARVESTPLANT : InteractiveObject
    {
        [System.Serializable]
        public class HarvestResources
        {
            public GameObject HarvestPrefab;
            public Transform HarvestPosition;
            /// <summary>
            /// A value of 1 or less spawns one object at HarvestPosition; larger values spawn a
            /// ring around it.
            /// </summary>
            public int SpawnAmount = 1;
        }


        /// <summary>
        /// Multiplied by 1.5 on Hard difficulty in Start, so 48 becomes 72; zero or less turns
        /// respawning off.
        /// </summary>
        [SerializeField] private float          HoursToRespawn = 48f;
        [SerializeField] private HarvestResources[] _resources;
        [SerializeField] private GameObject     _fullModel;
        [SerializeField] private GameObject     _harvestedModel;


        //--------------------------------------
        private bool        _canRespawn;
        /// <summary>
        /// Regrowth is measured from this time; the plant counts as grown once more than
        /// HoursToRespawn hours have passed.
        /// </summary>
        private DateTime    _lastHarvestedTime;

        [HideInInspector] public BaseActionUnityEvent Harvested;

        [SerializeField] private InteractiveObject_FOOD _seedPrefab;
        [SerializeField] private Transform _seedPosition;
        
        private void CreateSeed()
        {
            // Clients skip creation; the seed is made through MultiplayerMng, parented to this
            // plant's parent and attached at the seed marker.
            if(_seedPrefab == null || MPExtensions.IsClient( Game.Mode )) { return; }
            
            InteractiveObject_FOOD seed = MultiplayerMng.Instantiate<InteractiveObject_FOOD>( _seedPrefab.PrefabId, MiniGuid.New(), transform.parent );
            seed.transform.position = _seedPosition.position;
            seed.transform.rotation = _seedPosition.rotation;
            seed.Attach( new StaticAttachingAnchor( _seedPosition ) );
        }

        
        protected override void Start()
        {
            base.Start();
            
            // Difficulty scaling must come before the _canRespawn check and the clock setup, since
            // both read HoursToRespawn.
            SetDifficultyParams();
            
            _canRespawn = HoursToRespawn > 0;

            if(LevelLoader.IsLoading()) return;

            CreateSeed();
            // Backdating by twice the respawn time makes the plant start grown: with 48 hours, 96
            // hours have passed, which is more than 48.
            _lastHarvestedTime = DateTimeTools.RemoveHours( GameTime.Now, HoursToRespawn * 2 );

            Initialize();
        }


        private void SetDifficultyParams()
        {
            EGameDifficultyMode difficulty = PlayerUtilities.GetServerGameDifficulty();
            
            if( difficulty == EGameDifficultyMode.Hard )
            {
                HoursToRespawn *= 1.5f;
            }
        }
        
        
        public override void OnCustomMapLoaded()
        {
            base.OnCustomMapLoaded();
            
            _lastHarvestedTime = DateTimeTools.RemoveHours( GameTime.Now, HoursToRespawn * 2 );
            
            Initialize();

            CreateSeed();
        }


        void Initialize()
        {
            if( _canRespawn )
            {
                // The first poll runs at once, then every game hour.
                InvokeRepeating( "PollRespawn", 0 , GameTime.OneGameHour * 1f ); 
            }
            else
            {
                UpdateStage( true );
            }            
        }


        public override void OnDestroy()
        {
            if(_canRespawn)
            {
                CancelInvoke( "PollRespawn" );
            }
            base.OnDestroy();
        }


        void PollRespawn()
        {
            bool isRespawned = GameTime.GetHoursSince(_lastHarvestedTime) > HoursToRespawn;

            UpdateStage( isRespawned );
        }


        public override void Damage( float damage, IBase damager )
        {
            OnDamaged( damage, damager );

            // Damage to a plant that is still regrowing is reported through OnDamaged but changes
            // no health.
            if( GameTime.GetHoursSince( _lastHarvestedTime ) > HoursToRespawn )
            {
                var damagePlayerHolder = damager as IPickupable;
                // Multipliers and experience apply only when the damager is an IPickupable.
                if( !damagePlayerHolder.IsNullOrDestroyed() )
                {
                    BaseUtilities.DoPlayerDamageMultipliers_Harvesting( ref damage, damagePlayerHolder );
                }

                HealthPoints -= damage;

                if( HealthPoints <= 0 )
                {
                    // Experience is based on the full health, not on the final hit.
                    float originalHealth = OriginalHealthPoints;

                    if(!damagePlayerHolder.IsNullOrDestroyed()){
                        BaseUtilities.DoPlayerDamageExperience_Harvesting( originalHealth, damagePlayerHolder );
                    }

                    SpawnHarvest();
                }
            }
        }


        private void SpawnHarvest()
        {
            // Health is refilled at once, so the next cycle needs full damage again.
            HealthPoints = OriginalHealthPoints;

            // Only the master spawns resources; other peers still run the local state changes
            // below.
            if( MPExtensions.IsMaster( Game.Mode ) )
            {
                for (int i = 0; i < _resources.Length; i++)
                {
                    HarvestResources curResource = _resources[i];
                    if (curResource.SpawnAmount <= 1)
                    {
                        MultiplayerMng.Instantiate<SaveablePrefab>( curResource.HarvestPrefab.GetComponent<SaveablePrefab>().PrefabId, curResource.HarvestPosition.position, curResource.HarvestPosition.rotation, MiniGuid.New(), null );
                    }
                    else
                    {
                        // Instantiate logs around the center in a circular way, because they would clip into each other otherwise.
                        float distance = 0.5f; // Rough distance of one log from center 
                        Vector3 baseAxis = new Vector3( 0, 1, 0 ); // "Wood logs grow upwards"
                        // With the upward base axis this works out to (1, 0, 1), a horizontal
                        // vector. Rotating it about the up axis traces a ring in the plant's local
                        // horizontal plane, and its length of √2 times 0.5 puts spawns about 0.71
                        // units out.
                        Vector3 normalAxis = new Vector3( 1 - Mathf.Clamp01( baseAxis.x ), 1 - Mathf.Clamp01( baseAxis.y ), 1 - Mathf.Clamp01( baseAxis.z ) );
                        int spawnCount = 0;

                        for (int j = 0; j < curResource.SpawnAmount; j++)
                        {
                            // Spreads objects evenly: with SpawnAmount 4, the angles are 0, 90,
                            // 180 and 270 degrees.
                            float spawnDegree = 360f / curResource.SpawnAmount * spawnCount++;

                            Vector3 offset = transform.rotation * ( Quaternion.AngleAxis( spawnDegree, baseAxis ) * normalAxis ) * distance;

                            Vector3 spawnLocation = curResource.HarvestPosition.position + offset;

                            SaveablePrefab obj = MultiplayerMng.Instantiate<SaveablePrefab>( curResource.HarvestPrefab.GetComponent<SaveablePrefab>().PrefabId, spawnLocation, curResource.HarvestPosition.rotation, MiniGuid.New(), null );

                            // Each spawned object faces the plant's own position.
                            obj.transform.forward = ( transform.position - spawnLocation ).normalized;
                        }
                    }
                }
            }

            transform.CheckForProjectilesInChildren();
            
            Harvested?.Invoke( this, BaseActionEventData.Empty );

            // Recording the time here keeps the hourly poll showing the harvested stage until
            // regrowth.
            _lastHarvestedTime = GameTime.Now;

            UpdateStage( false );
        }


        private void UpdateStage( bool respawned )
        {
            _fullModel.SetActive( respawned );
            
            if(_harvestedModel != null)
                _harvestedModel.SetActive( !respawned );

            // Colliders are off while harvested, so the plant cannot be hit again until it
            // respawns.
            for (int i = 0; i < colliders.Length; i++)
                colliders[i].enabled = respawned;
        }


        public override JObject Save()
        {
            JObject obj = base.Save();

            // Saved under StartedTime, which Load reads back.
            obj.AddField( "StartedTime", JSerializer.Serialize( _lastHarvestedTime ) );
            return obj;
        }

        
        public override void Load( JObject data )
        {
            base.Load( data );
            
            JObject field = data.GetField( "StartedTime" );
            
            if( field )
            {
                _lastHarvestedTime = JSerializer.Deserialize<DateTime>( field );
            }

            // Starts polling, or shows the full model, for loaded plants, since Start skips this
            // during level loading.
            Initialize();
        }
    }
}
