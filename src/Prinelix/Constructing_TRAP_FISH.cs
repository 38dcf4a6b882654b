/*
 * Fish trap construction that, once set in water, periodically rolls a fish from the world's fish
 * spawner and holds it until a player collects it. Only the owner polls. Each game hour it checks
 * that the trap is set, resting in water, empty, and that more than three game hours have passed
 * since the last catch. It then calls Trap, which shows the fish mesh on a proxy and replicates
 * the catch to peers through ReplicateTrap. Interaction moves between setting, collecting and
 * dismantling, and Save/Load carry the set state, the last catch time and the caught fish's prefab
 * id.
 */
using System;
using Prinelix.Crafting;
using Prinelix.Rendering;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Events;
using static Prinelix.PlayerSkills;
using Prinelix.Obfuscated.Users;
using Renmelia;
using UnityEngine;
using UnityEngine.Events;
using Prinelix.MP;
using Prinelix.Notebook;


namespace Prinelix
{
    public class Constructing_TRAP_FISH : ConstructionObject
    {
        /// <summary>
        /// Minimum number of game hours between catches, compared inside the poll.
        /// </summary>
        private const float CATCH_INTERVAL_HOURS = 3f;

        [SerializeField]
        private RenderableProxy _proxy = null;
        [SerializeField]
        private GameObject _trapAssembled = null;
        [SerializeField]
        private GameObject _trapDismantled = null;

        /// <summary>
        /// True while the trap is assembled; it decides which model is active, whether physics is
        /// on and which interaction applies.
        /// </summary>
        private bool     _trapSet;
        /// <summary>
        /// Game time of the last catch or of setting the trap; the poll measures the catch interval
        /// from it.
        /// </summary>
        private DateTime _lastCaughtTime;

        private IFishable _currentTrappable = null;

        [HideInInspector]
        [SerializeField]
        public UnityEvent OnTrapped = null;

        [HideInInspector]
        [SerializeField]
        public UnityEvent OnSetTrap = null;

        //----------------------------------------------------------------------


        public override string GetInteractionDescription( int playerId, IBase obj )
        {
            // The localization keys mirror the branches of InteractTrap: collect a catch,
            // dismantle an empty set trap, or set an unset one.
            if( _trapSet )
            {
                if( HasTrapped )
                {
                    return "ITEM_INTERACTION_DESCRIPTION_COLLECT";
                }
                else
                {
                    return "ITEM_INTERACTION_DESCRIPTION_DISMANTLE";
                }
            }
            else
            {
                return "ITEM_INTERACTION_DESCRIPTION_SET";
            }
        }


        public bool HasTrapped { get => _currentTrappable != null; }


        //--------------------------------------------------------------------------------
        protected override void Start()
        {
            base.Start();

            // During level loading, setup is left to Load, which applies the saved state and
            // starts polling itself.
            if( LevelLoader.IsLoading() ) return;

            // A freshly placed trap starts dismantled, with physics on and no catch.
            DismantleTrap();

            _lastCaughtTime = GameTime.Now;
            StartPollingOnOwner();
        }


        private void StartPollingOnOwner()
        {
            if( !IsOwner ) return;

            // Mathf.Min(1, 3) yields 1, so the poll runs every game hour after a one-second delay,
            // whatever the catch interval.
            float catchHours = Mathf.Min( 1f, CATCH_INTERVAL_HOURS );
            float catchSeconds = catchHours * GameTime.OneGameHour;

            InvokeRepeating( "Poll_InvokeRepeating", 1f, catchSeconds );
        }


        public override void OnDestroy()
        {
            // Stops the repeating poll and drops listeners so nothing fires on a destroyed object.
            CancelInvoke( "Poll_InvokeRepeating" );
            OnTrapped = null;
            OnSetTrap = null;

            base.OnDestroy();
        }



        private void SetTrap()
        {
            _trapSet = true;

            _trapAssembled.SetActive( _trapSet );
            _trapDismantled.SetActive( !_trapSet );
            // Restarts the catch clock, so the first catch needs more than three game hours after
            // setting.
            _lastCaughtTime = GameTime.Now;

            // A set trap is held in place; DismantleTrap turns physics back on.
            DisablePhysics();

            OnSetTrap?.Invoke();
        }


        private void DismantleTrap()
        {
            _trapSet = false;

            _trapAssembled.SetActive( _trapSet );
            _trapDismantled.SetActive( !_trapSet );

            EnablePhysics();
            // Dismantling also throws away any catch still in the trap.
            ResetTrap();
        }

        
        private void ResetTrap()
        {
            _proxy.MeshFilter.mesh = null;
            _proxy.Renderer.material = null;
            _currentTrappable = null;
        }


        private void Poll_InvokeRepeating()
        {
            if( !_trapSet ) return;
            // A trap that was moved out of water, is moving or is being dragged does not catch,
            // but its clock keeps running.
            if( !ValidatePosition() ) return;

            // Trap resets the clock, but collecting does not. So a fish collected long after it
            // was caught can be followed by a new catch at the next poll.
            if( GameTime.GetHoursSince( _lastCaughtTime ) > CATCH_INTERVAL_HOURS && !HasTrapped )
            {
                // SelectRandomFish returns null when no spawner entry fits this height; Trap then
                // does nothing.
                Trap( SelectRandomFish() );
            }
        }
        
        
        public void Trap( FishBase trappable )
        {
            // Null input, such as a failed prefab lookup on a peer, leaves the trap unchanged.
            if( trappable == null ) return;

            _currentTrappable = trappable;
            _lastCaughtTime = GameTime.Now;

            CreateProxy( trappable.FishTemplate.Renderable );

            OnTrapped?.Invoke();

            // Only the owner posts the message, so a peer running Trap from OnPeer does not post
            // it again.
            if( IsOwner )
            {
                new ReplicateTrap
                {
                    TrapFish = this,
                    FishPrefabId = (short)trappable.FishingData.FishPrefab.PrefabId
                }.Post();
            }
        }
        
        
        /// <summary>
        /// Multiplayer message carrying the trap and the caught fish's prefab id; receivers turn
        /// the id back into a FishBase and apply the same catch.
        /// </summary>
        public class ReplicateTrap : MultiplayerMessage
        {
            [Replicate] public Constructing_TRAP_FISH TrapFish;
            [Replicate] public short FishPrefabId;

            public override void OnPeer()
            {
                TrapFish.Trap( GetFishPrefab( (uint)FishPrefabId ) );
            }
        }


        private void CreateProxy( Renderable template )
        {
            _proxy.MeshFilter.sharedMesh = template.Mesh;
            _proxy.Renderer.sharedMaterial = template.Material;
        }


        /// <summary>
        /// Returns the FishBase of the spawner entry whose fish prefab id matches, or null if the
        /// spawner or a match is missing.
        /// </summary>
        private static FishBase GetFishPrefab( uint prefabID )
        {
            FishSpawner fishSpawner = UnityEngine.Object
                .FindObjectOfType<PlayerDetailSpawnerManager>()
                .Fish_Spawner as FishSpawner;

            if( fishSpawner == null )
            {
                Debug.LogError( "Constructing_Trap_Fish :: Load : Error Finding FishSpawners" );
                return null;
            }

            foreach( CellObjectSettings<FishBase> settings in fishSpawner.CellObjectsSettings )
            {
                Interactive_FISH fish = settings.Prefab.FishingData.FishPrefab;
                
                if( fish == null ) continue;
                if( fish.PrefabId != prefabID ) continue;

                return settings.Prefab;
            }

            return null;
        }


        private FishBase SelectRandomFish()
        {
            FishSpawner fishSpawner = UnityEngine.Object.FindObjectOfType<PlayerDetailSpawnerManager>().Fish_Spawner as FishSpawner;

            if( fishSpawner == null )
            {
                Debug.LogError( "Constructing_Trap_Fish :: Load : Error Finding FishSpawners" );
                return null;
            }

            // Weighted pick: each entry whose height band strictly contains the trap's y adds its
            // MaximumInstances as a weight. Example: eligible weights 2 and 6 give a total of 8. A
            // roll of 5 skips the first (5 > 2, leaving 3) and picks the second (3 <= 6).
            int totalInstances = 0;

            foreach( CellObjectSettings<FishBase> settings in fishSpawner.CellObjectsSettings )
            {
                if( settings.Prefab.FishingData.FishPrefab == null ) continue;

                if( transform.position.y > settings.MinimumWorldHeight && transform.position.y < settings.MaximumWorldHeight )
                {
                    totalInstances += settings.MaximumInstances;
                }
            }

            float value = UnityEngine.Random.value * totalInstances;

            // This pass must apply exactly the same filters as the first, or the roll and the
            // weights no longer line up.
            foreach( CellObjectSettings<FishBase> settings in fishSpawner.CellObjectsSettings )
            {
                if( settings.Prefab.FishingData.FishPrefab == null ) continue;

                if( transform.position.y > settings.MinimumWorldHeight && transform.position.y < settings.MaximumWorldHeight )
                {
                    if( value <= settings.MaximumInstances )
                    {
                        return settings.Prefab;
                    }

                    value -= settings.MaximumInstances;
                }
            }

            // Reached when no entry is eligible, since the total is then zero.
            return null;
        }


        public override bool Interact( IPlayer player )
        {
            if( InteractTrap( player ) )
                return true;

            return false;
        }

        
        public override bool InteractWithObject( IPlayer player, IBase obj )
        {
            // Using an object on the trap behaves the same as a plain interaction.
            return Interact( player );
        }
        

        private bool InteractTrap( IPlayer player )
        {
            // If a trap has been set by the player...
            if( _trapSet )
            {
                // ...If there has been something trapped...
                if( HasTrapped )
                {
                    // ...Add the trapped item to the player's inventory...
                    if( MPExtensions.IsMaster( Game.Mode ) )
                    {
                        // Only the master creates the networked fish item. It goes into the
                        // player's storage if it fits; otherwise it is placed at the player's
                        // position.
                        Interactive_FISH trappedFish = MultiplayerMng.Instantiate<Interactive_FISH>( _currentTrappable.FishingData.FishPrefab.PrefabId, MiniGuid.New(), null );

                        if( player.Holder.Storage.CanPush( trappedFish, true ) )
                        {
                            player.Holder.Storage.ReplicatedPush( trappedFish );
                        }
                        else
                        {
                            trappedFish.transform.position = player.transform.position;
                        }

                        LocalizedNotification.Post( player, NotificationPriority.Low, 4.0f, "TRAP_FISH_NTF_CAUGHT_FISH_DESC", trappedFish.DisplayName );
                    }

                    // Give the player some hunting XP...
                    EventManager.RaiseEvent( new ExperienceEvent( player.Id, PlayerSkills.Skills.HUNTING, ExpSource.SMALL_KILL ) );
                    // Update animal stats
                    EventManager.RaiseEvent( new AddStatsEvent( player.Id, new Stats { AnimalsTrapped = 1 } ) );

                    // The trap stays set after collection; only the catch and its proxy are
                    // cleared. The XP and stats events above are raised whether or not this peer
                    // is the master.
                    ResetTrap();
                }
                else
                {
                    // ...Otherwise, dismantle and pick up the trap.
                    DismantleTrap();
                }

                return true;
            }

            // If no trap has been set and the trapping location is valid...
            if( ValidatePosition() )
            {
                SetTrap();

                return true;
            }
            else
            {
                LocalizedNotification.Post( player, NotificationPriority.Low, 4.0f, "TRAP_FISH_NTF_CANT_SET_HERE_DESC" );
                return false;
            }
        }
        
        
        private bool ValidatePosition()
        {
            // A world height below zero counts as being in water; a speed under 0.5 and no
            // dragging count as resting.
            bool waterTouched = transform.position.y < 0;
            bool lowVelocity = rigidbody.velocity.magnitude < 0.5f;

            if( waterTouched && lowVelocity && !IsDragging )
            {
                return true;
            }
            
            return false;
        }


        
        public override JObject Save()
        {
            JObject obj = base.Save();
            
            obj.AddField( "TrapSet",          JSerializer.Serialize( _trapSet ) );
            obj.AddField( "LastCaughtTime",   JSerializer.Serialize( _lastCaughtTime ) );

            if( _currentTrappable != null )
            {
                // The catch is stored as a float prefab id; Load converts it with
                // ConvertLegacyPrefabId before looking it up.
                obj.AddField( "TrappableID",   (float)_currentTrappable.FishingData.FishPrefab.PrefabId );
            }

            return obj;
        }


        
        public override void Load( JObject data )
        {
            base.Load( data );
            
            JObject field = data.GetField( "LastCaughtTime" );
            
            // SetTrap, which runs next for a saved set trap, itself sets the clock to the current
            // game time.
            if( field )
            {
                _lastCaughtTime = JSerializer.Deserialize<DateTime>( field );
            }
            
            JObject p = data.GetField( "TrapSet" );
            
            // A save without the TrapSet field loads as dismantled.
            if( p != null )
            {
                if( p.GetValue<bool>() )
                    SetTrap();
                else
                    DismantleTrap();
            }
            else
                DismantleTrap();
                
            JObject m = data.GetField( "TrappableID" );

            if( m != null )
            {
                uint prefabID = Serialization.Prefabs.ConvertLegacyPrefabId( m );
                FishBase prefab = GetFishPrefab( prefabID );

                // An id that no longer matches any spawner entry leaves the trap empty.
                if( prefab != null )
                {
                    _currentTrappable = prefab;

                    CreateProxy( prefab.FishTemplate.Renderable );
                }
            }

            // Polling starts here because Start skips it during level loading.
            StartPollingOnOwner();
        }
    }
}
