/*
 * Paddled raft built on InteractiveObject rather than a placed structure. Interacting empty-handed
 * rides or leaves a passenger seat, and interacting with a paddle operates the raft. On clients
 * that do not own it, Start disables paddle movement, buoyancy and the moving platform, so they
 * run only where IsOwner is true. Starting to operate retrieves a deployed sea anchor and shows
 * the paddle proxy in the operator's hand. Save and Load keep the paddle hook, sea anchor and
 * storage under separate optional fields.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;

using Renmelia;

using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.Crafting
{
    [RequireComponent(typeof(PaddleVehicleMovement))]
    public class InteractiveObject_LIFERAFT : InteractiveObject, IVehicle
    {
        [PREFAB_PROCESSOR_GetComponentAttribute]
        [SerializeField]
        private VehicleMovementBase _vehicleMovement;

        [PREFAB_PROCESSOR_GetComponentAttribute]
        [SerializeField]
        private Buoyancy _buoyancy;

        [PREFAB_PROCESSOR_GetComponentInChildrenAttribute]
        [SerializeField]
        private Constructing_HOOK _paddleHook;

        [PREFAB_PROCESSOR_GetComponentInChildrenAttribute]
        [SerializeField]
        private Interactive_SEA_ANCHOR _seaAnchor;

        [PREFAB_PROCESSOR_GetComponentAttribute]
        [SerializeField]
        private Interactive_RAFT_STORAGE _raftStorage;

        /// <summary>
        /// Hidden in the inspector; invoked after each operate or stop-operate change.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private UnityEvent _onOperated;

        /// <summary>
        /// Hidden in the inspector; invoked before base drag handling begins.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private UnityEvent _onDragged;

        public override string GetInteractionDescription(int playerId, IBase obj)
        {
            // A player who is not grounded gets no prompt at all.
            if (!PlayerUtilities.GetPlayerFromId(playerId).Movement.grounded)
            {
                return string.Empty;
            }
            if (_vehicleMovement.IsOverturned() && !_vehicleMovement.Operating)
            {
                return string.Empty;
            }

            // Holding a paddle always offers operate once the grounded and overturn checks pass.
            if (!obj.IsNullOrDestroyed() && (obj.CraftingType.InteractiveType == InteractiveType.TOOLS_PADDLE))
            {
                return "ITEM_INTERACTION_DESCRIPTION_OPERATE";
            }
            // A seat found for this player id means they already ride, so leaving comes first.
            // Otherwise the query with -1 decides whether ride along is offered.
            if (_vehicleMovement.GetPassengerSeat(playerId) != null)
            {
                return "ITEM_INTERACTION_DESCRIPTION_STOP_RIDING";
            }
            if (_vehicleMovement.GetPassengerSeat(-1) != null)
            {
                return "ITEM_INTERACTION_DESCRIPTION_RIDE_ALONG";
            }
            return string.Empty;
        }

        public VehicleMovementBase VehicleMovement => _vehicleMovement;

        public Buoyancy Buoyancy => _buoyancy;
        
        public Constructing_HOOK PaddleHook => _paddleHook;

        protected override void Awake()
        {
            base.Awake();
            // The raft's own rigidbody is handed over in Awake, not on Place or Load as with
            // Constructing_VEHICLE.
            VehicleMovement.Rigidbody = rigidbody;
        }

        protected override void Start()
        {
            base.Start();
            // Unsubscribed in OnDestroy before base teardown.
            _vehicleMovement.Operated += VehicleMovement_Operated;

            if (!IsOwner)
            {
                var paddle = gameObject.GetComponent<PaddleVehicleMovement>();
                if (paddle)
                {
                    paddle.enabled = false;
                }

                var buoyancy = gameObject.GetComponent<Buoyancy>();
                if (buoyancy)
                {
                    buoyancy.enabled = false;
                }

                var platform = gameObject.GetComponent<MovingPlatform>();
                if (platform)
                {
                    platform.enabled = false;
                }
            }
        }

        public override void OnDestroy()
        {
            _vehicleMovement.Operated -= VehicleMovement_Operated;
            base.OnDestroy();
        }

        public override void BeginDrag()
        {
            _onDragged?.Invoke();
            base.BeginDrag();
        }

        private void VehicleMovement_Operated(bool operated)
        {
            // Only the start of operation retrieves a deployed anchor; stopping leaves it alone.
            if (operated && _seaAnchor.Deployed)
            {
                _seaAnchor.Retrieve();
            }
            ShowPaddle(_vehicleMovement.Operator, operated);
            _onOperated?.Invoke();
        }

        /// <summary>
        /// Empty-handed interaction only rides: StartRiding is tried first, then StopRiding, which
        /// also puts the paddle away.
        /// </summary>
        public override bool Interact(IPlayer player)
        {
            if (_vehicleMovement.StartRiding(player))
            {
                player.Movement.Vehicle = this;
                return true;
            }
            if (_vehicleMovement.StopRiding(player))
            {
                ShowPaddle(player, false);
                player.Movement.Vehicle = null;
                return true;
            }
            return false;
        }

        public override bool InteractWithObject(IPlayer player, IBase obj)
        {
            // Anything that is not an Interactive_PADDLE, null included, is handled as
            // empty-handed riding.
            if ((obj as Interactive_PADDLE) == null)
            {
                return Interact(player);
            }
            // With a paddle the first step that succeeds wins, in this order: start operating,
            // stop operating, start riding, stop riding.
            if (_vehicleMovement.StartOperating(player))
            {
                player.Movement.Vehicle = this;
                return true;
            }
            if (_vehicleMovement.StopOperating(player))
            {
                player.Movement.Vehicle = null;
                ShowPaddle(player, false);
                return true;
            }
            if (_vehicleMovement.StartRiding(player))
            {
                player.Movement.Vehicle = this;
                return true;
            }
            if (_vehicleMovement.StopRiding(player))
            {
                player.Movement.Vehicle = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Swaps the player's held item for the paddle proxy or back again. The activeSelf checks
        /// keep repeated calls from hiding or restoring the held item twice.
        /// </summary>
        private void ShowPaddle(IPlayer player, bool show)
        {
            // A player whose holder has no paddle proxy is left unchanged.
            var paddle = player.Holder.Proxies.GetProxy(new CraftingType(AttributeType.None, InteractiveType.TOOLS_PADDLE));
            if (paddle != null)
            {
                if (show && !paddle.activeSelf)
                {
                    player.Holder.HideCurrent();
                    paddle.SetActive(true);
                }
                else if (!show && paddle.activeSelf)
                {
                    player.Holder.ShowCurrent();
                    paddle.SetActive(false);
                }
            }
        }

        public override JObject Save()
        {
            var data = base.Save();
            // The paddle hook is saved only when something is attached to it.
            if (!_paddleHook.Attached1.IsNullOrDestroyed())
            {
                var paddleData = SavingUtilities.Save(_paddleHook);
                // Null or JSON-null results are left out, so the matching field checks in Load
                // skip them.
                if ((paddleData != null) && (!paddleData.IsNull()))
                {
                    data.AddField("Paddle", paddleData);
                }
            }
            var anchorData = SavingUtilities.Save(_seaAnchor);
            if ((anchorData != null) && (!anchorData.IsNull()))
            {
                data.AddField("Anchor", anchorData);
            }
            var storageData = _raftStorage.Save();
            if ((storageData != null) && (!storageData.IsNull()))
            {
                data.AddField("Storage", storageData);
            }
            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            // Each field is optional; any that is missing leaves that part as it was.
            var paddleData = data.GetField("Paddle");
            if (paddleData != null)
            {
                SavingUtilities.Load(_paddleHook, paddleData);
            }
            var anchorData = data.GetField("Anchor");
            if (anchorData != null)
            {
                SavingUtilities.Load(_seaAnchor, anchorData);
            }
            var storageData = data.GetField("Storage");
            if (storageData != null)
            {
                SavingUtilities.Load(_raftStorage, storageData);
            }
        }
    }
}
