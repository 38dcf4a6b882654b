/*
 * Bird trap that catches a bird landing on its landing spot, shows a gull proxy and holds a dead
 * reward bird until a player collects it. Only non-client peers subscribe to landings and poll. A
 * landing flows through OnBirdLandedOnTrap, ReplicatedTrap and TrapBird, which runs on every peer.
 * CreateProxy then has the master spawn the reward, which ReplicatedKillNewBird hands to
 * KillNewBird. Collecting calls CollectTrap and ResetTrap, and a repeating poll keeps the spot
 * occupied for CATCH_INTERVAL_HOURS after each catch or reset. Save and Load persist the catch
 * time and trapped flag, and Load rebuilds the proxy and reward.
 */
using System;
using Renmelia;
using UnityEngine;
using UnityEngine.Events;
using Prinelix.Serialization.Json;
using Prinelix.Events;
using Prinelix.UI;
using Prinelix.Obfuscated.Users;
using static Prinelix.PlayerSkills;
using Prinelix;
using Rewired;
using Renmelia.Plat;

namespace Prinelix.Crafting
{
	// This game object is a sturdy version of cobweb-trap that captures and prevents birds from flying away. 
	public class Constructing_TRAP_BIRD : Constructing, IInteractable, IHasCraftingType
	{
		[Header("INTERACTING")]
	    [SerializeField]
	    private bool _canInteract;

        /// <summary>
        /// Game hours after a catch or reset during which ValidateLandingspot keeps the landing
        /// spot occupied.
        /// </summary>
        const float CATCH_INTERVAL_HOURS = 0.05f; // = 3 minutes.

        /// <summary>
        /// Visual gull shown while a bird is trapped; CreateProxy activates it and ResetTrap hides
        /// it.
        /// </summary>
        [SerializeField]
	    private GameObject _proxyGull;

	    /// <summary>
	    /// Its PrefabId is used to spawn the reward, and its DisplayName appears in the catch
	    /// notification.
	    /// </summary>
	    [SerializeField]
	    private Interactive_BIRD _prefabGull; 

	    /// <summary>
	    /// Its Landed event triggers a catch, and its Occupied flag is kept up to date by this
	    /// trap.
	    /// </summary>
	    [SerializeField]
        private LandingSpot _landingSpot;


        // TRAP STATE:
        private bool _hasTrapped;
        /// <summary>
        /// Saved and loaded, so the blocking interval continues across a reload.
        /// </summary>
        private System.DateTime _lastCaughtTime;

	    private Interactive_BIRD _reward; // Replicated for sure

        [HideInInspector]
	    public UnityEvent OnTrapped;

	    public bool CanInteract { get { return _canInteract; } set { _canInteract = value; } }


	    /// <summary>
	    /// Returns an empty description when nothing is trapped, otherwise a localization key.
	    /// </summary>
	    string IInteractable.GetInteractionDescription(int playerId, IBase obj)
	    {
	        if (!_hasTrapped)
	        {
	            return string.Empty;
	        }

	        return "ITEM_INTERACTION_DESCRIPTION_COLLECT";
	    }        

		// Validate start conditions.
		//
		protected override void Start()
		{
            base.Start();

            // CLIENTS DON'T HAVE ANY LOGIC TO DO WITH THIS
            //
            if (MPExtensions.IsClient(Game.Mode))
            {
                // Clients take part only through replicated messages, so they neither subscribe to
                // landings nor poll.
                return;
            }

            _landingSpot.Landed += OnBirdLandedOnTrap;

            // While the trap is being loaded, Load restores _lastCaughtTime and calls Initialize
            // itself, so both are skipped here.
            if (LevelLoader.IsLoading(gameObject))
                return;

            // Bird trap should start catching from when its created
            _lastCaughtTime = GameTime.Now;

            Initialize();
        }

        void Initialize()
        {
            // Mathf.Min(1, 0.05) keeps 0.05, which is multiplied by GameTime.OneGameHour, so the
            // spot is checked about every 3 game minutes, starting 1 second after the call.
            float tolerance = Mathf.Min(1, CATCH_INTERVAL_HOURS) * GameTime.OneGameHour;

            InvokeRepeating("Poll_InvokeRepeating", 1, tolerance);
        }


        void OnDestroy()
        {
            if (MPExtensions.IsClient(Game.Mode))
            {
                return;
            }

            // A reward still held when the trap goes is moved to the landing spot, or to the
            // trap's own position without one, and made non-kinematic so physics acts on it again.
            if (_hasTrapped && _reward)
            {
                _reward.transform.position = _landingSpot?.transform?.position ?? transform.position;
                _reward.GetComponent<Rigidbody>().isKinematic = false;
            }

            CancelInvoke("Poll_InvokeRepeating");
        }

        void Poll_InvokeRepeating()
        {
            ValidateLandingspot();
        }

        void ValidateLandingspot()
        {
            // Example: 2 game minutes after a catch, GetHoursSince is about 0.033, below 0.05, so
            // the spot stays occupied. Once 3 minutes have passed it is freed, unless a bird is
            // still in the trap.
            if (GameTime.GetHoursSince(_lastCaughtTime) < CATCH_INTERVAL_HOURS)
            {
                _landingSpot.Occupied = true;
                return;
            }

            if (!_hasTrapped)
            {
                _landingSpot.Occupied = false;
            }
        }
        

        // Ignore replication for these since this new bird will survive replication!
        
        void OnBirdLandedOnTrap()
	    {
	        // Takes the bird that just landed from the landing spot; nothing happens when none is
	        // set.
	        FlockChild flockChild = _landingSpot.FlockChild;
	        
	        if(flockChild == null)
	        {
	            return;
	        }

	        Interactive_BIRD trappable = flockChild.GetComponent<Interactive_BIRD>();

            // Goes through ReplicatedTrap so other peers run the same catch.
            ReplicatedTrap(trappable);
        }

        /// <summary>
        /// Kills and destroys the caught flock bird, restarts the interval, occupies the spot and
        /// shows the proxy. A null bird still marks the trap as full.
        /// </summary>
        public void TrapBird(Interactive_BIRD trappable)
        {
            if(trappable != null)
            {
                trappable.Kill(-1);
                MultiplayerMng.Destroy(trappable, DestroyDelay.SAFE);
            }            

	        _lastCaughtTime = GameTime.Now;
            _hasTrapped = true;
            _landingSpot.Occupied = true;
            CreateProxy();
            if (OnTrapped != null)
            {
                OnTrapped.Invoke();
            }
        }

        /// <summary>
        /// On the server this posts a ReplicateTrap message so peers call TrapBird, then runs
        /// TrapBird locally; on other peers only the local call happens.
        /// </summary>
        public void ReplicatedTrap(Interactive_BIRD trappable)
        {
            if (MPExtensions.IsServer(Game.Mode))
            {
                new ReplicateTrap()
                {
                    Trap = this,
                    Trappable = trappable
                }.Post();
            }

            TrapBird(trappable);
        }

        /// <summary>
        /// Message carrying the trap and the caught bird; OnPeer replays the catch on the receiving
        /// side.
        /// </summary>
        public class ReplicateTrap : MultiplayerMessage
        {
            [Replicate]
            public Constructing_TRAP_BIRD Trap;
            
            [Replicate]
            public Prinelix.Interactive_BIRD Trappable;

            public override void OnPeer()
            {
                Trap.TrapBird(Trappable);
            }
        }

        /// <summary>
        /// Shows the proxy on every peer. Only the master spawns a fresh reward bird at the origin
        /// with a new MiniGuid and kills it, crediting the local player.
        /// </summary>
        void CreateProxy()
	    {
	        _proxyGull.SetActive(true);

            if (MPExtensions.IsMaster(Game.Mode))
            {
                Interactive_BIRD reward = MultiplayerMng.Instantiate<Interactive_BIRD>(_prefabGull.PrefabId, Vector3.zero, Quaternion.identity, MiniGuid.New());

                ReplicatedKillNewBird(reward, PlayerRegistry.LocalPlayer);
            }
	    }
        
        // IGNORE REPLICATION

        public void KillNewBird(Interactive_BIRD reward, IPlayer player)
        {
            // Stores the reward for CollectTrap; making it kinematic stops physics from moving the
            // dead bird while the trap holds it.
            _reward = reward;
            _reward.Kill(player.Id);
            _reward.GetComponent<Rigidbody>().isKinematic = true;
        }

        /// <summary>
        /// Since the catch time becomes now, the closing ValidateLandingspot keeps the spot
        /// occupied until the first poll after another 0.05 game hours.
        /// </summary>
        void ResetTrap()
        {
            _proxyGull.SetActive(false);
            _reward = null;
            _lastCaughtTime = GameTime.Now;
            _hasTrapped = false;
            ValidateLandingspot();
        }

        /// <summary>
        /// Sends the reward bird and the crediting player so every peer runs KillNewBird with the
        /// same bird.
        /// </summary>
        private class ReplicateKillNewBird : I_MultiplayerMessage
        {
            [Replicate]
            public Constructing_TRAP_BIRD Trap;

            [I_Replicate]
            public Interactive_BIRD Bird;

            [Replicate]
            public IPlayer Player;

            public override void OnPeer()
            {
                Trap.KillNewBird(Bird, Player);
            }
        }

        /// <summary>
        /// Same pattern as ReplicatedTrap: the server posts the message, then every caller applies
        /// the kill locally.
        /// </summary>
        public void ReplicatedKillNewBird(Interactive_BIRD reward, IPlayer player)
        {
            if(MPExtensions.IsServer(Game.Mode))
            {
                new ReplicateKillNewBird()
                {
                    Trap = this,
                    Bird = reward,
                    Player = player
                }.Post();
            }
            KillNewBird(reward, player);
        }     


	    /// <summary>
	    /// Returns true only when a trapped reward was collected.
	    /// </summary>
	    public bool Interact(IPlayer player)
	    {
	        if (CollectTrap(player)) { return true; }

	        // INTERACT WITH LESS PRIO THINGS INSIDE HERE IF NEDDED
	        return false;
	    }

	    public bool InteractWithObject(IPlayer player, IBase obj)
	    {           
	        return Interact(player);
        }

	    bool CollectTrap(IPlayer player)
	    {
	        if (_hasTrapped)
	        {
	            // Trapped but no reward set: collection is refused and the trap stays full.
	            if (_reward == null)
	            {
	                return false;
	            }

	            // The bird goes into the player's storage when it fits. Otherwise it is placed
	            // below the landing spot, offset by SNAPPING_THRESHOLD.
	            if (player.Holder.Storage.CanPush(_reward, true))
	            {                    
	                player.Holder.Storage.Push(_reward);
	            }
	            else
	            {
                    _reward.transform.position = _landingSpot.transform.position + SNAPPING_THRESHOLD * Vector3.down;

                    // Only the server turns physics back on for the dropped bird.
                    if(MPExtensions.IsServer(Game.Mode))
                    {
                        _reward.rigidbody.isKinematic = false;
                    }
	            }

                // The notification, hunting experience and trapped-animal stat are raised whether
                // the bird was stored or dropped, and then the trap resets.
                LocalizedNotification.Post(player, NotificationPriority.Low, 4f, "TRAP_BIRD_NTF_CAUGHT_BIRD_DESC", _prefabGull.DisplayName);                
                
                EventManager.RaiseEvent(new ExperienceEvent(player.Id, PlayerSkills.Skills.HUNTING, ExpSource.SMALL_KILL));

                EventManager.RaiseEvent(new AddStatsEvent(player.Id, new Stats() { AnimalsTrapped = 1 }));
                            
	            ResetTrap();
	            return true;
	        }

	        return false;
	    }

        /// <summary>
        /// Only the catch time and trapped flag are written; the reward bird itself is not saved.
        /// </summary>
        public override JObject Save()
        {
            JObject json = base.Save();

            json.AddField("LastCaughtTime", JSerializer.Serialize(_lastCaughtTime));
            json.AddField("HasTrapped", JSerializer.Serialize(_hasTrapped));

            return json;
        }

        public override void Load(JObject data)
        {
            base.Load(data);

            DateTime lastCaughtTime = JSerializer.Deserialize<System.DateTime>(data.GetField("LastCaughtTime"));
            _lastCaughtTime = lastCaughtTime;

            _hasTrapped = data.GetField("HasTrapped").GetValue<bool>();
            // A trapped state is rebuilt by occupying the spot and calling CreateProxy, which on
            // the master spawns a new reward bird.
            if (_hasTrapped)
            {
                _landingSpot.Occupied = true;
                CreateProxy();
            }

            // Starts polling here, because Start skips Initialize while loading.
            Initialize();
        }
    }
}
