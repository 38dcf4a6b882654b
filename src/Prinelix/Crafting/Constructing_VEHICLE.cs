/*
 * Base for placed structures that a player operates. Interact toggles operation on the
 * VehicleMovementBase and points the player's Movement.Vehicle at this structure or clears it.
 * Place and Load hand the structure's rigidbody to the movement component, and Destroy releases
 * the operator before base teardown. Start subscribes to ServerJoinInProgressStarted and OnDestroy
 * unsubscribes; when such a join starts, Interact is called again for a local player who operates
 * this vehicle.
 */
using Prinelix.Events;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;

using Renmelia;

using UnityEngine;
using UnityEngine.Serialization;

namespace Prinelix.Crafting
{
    public class Constructing_VEHICLE : Constructing, IVehicle, IInteractable
    {
        /// <summary>
        /// Serialized in the prefab and exposed read-write through CanInteract.
        /// </summary>
        [SerializeField]
        private bool _canInteract;

        [PREFAB_PROCESSOR_GetComponentAttribute]
        [FormerlySerializedAs("_vehicle")]
        [SerializeField]
        private VehicleMovementBase _vehicleMovement;

        [SerializeField]
        private Collider _wallCollider;

        public bool CanInteract
        {
            get => _canInteract;
            set => _canInteract = value;
        }

        public virtual string GetInteractionDescription(int playerId, IBase obj)
        {
            // An overturned vehicle gets no prompt unless someone is still operating it, so that
            // player can still get out.
            if (_vehicleMovement.IsOverturned() && !VehicleMovement.Operating)
            {
                return string.Empty;
            }
            return "ITEM_INTERACTION_DESCRIPTION_OPERATE";
        }

        public VehicleMovementBase VehicleMovement => _vehicleMovement;

        /// <summary>
        /// StartOperating is tried first and StopOperating only when starting fails, so one call
        /// toggles. It returns false when neither changes anything.
        /// </summary>
        public virtual bool Interact(IPlayer player)
        {
            if (_vehicleMovement.StartOperating(player))
            {
                player.Movement.Vehicle = this;
                return true;
            }
            if (_vehicleMovement.StopOperating(player))
            {
                player.Movement.Vehicle = null;
                return true;
            }
            return false;
        }

        public virtual bool InteractWithObject(IPlayer player, IBase obj) => Interact(player);

        public override void Place()
        {
            // The optional wall collider is on only while base.Place runs and is switched off
            // again right after.
            if (_wallCollider)
            {
                _wallCollider.enabled = true;
            }
            base.Place();
            if (_wallCollider)
            {
                _wallCollider.enabled = false;
            }
            // Set after base.Place so the movement gets Structure.rigidbody as it is once placing
            // has finished.
            VehicleMovement.Rigidbody = Structure.rigidbody;
        }

        public override void Destroy()
        {
            // The operator goes through Interact so their Movement.Vehicle is cleared before the
            // structure is torn down.
            if (_vehicleMovement.Operator.IsValid())
            {
                Interact(_vehicleMovement.Operator);
            }
            // Unlike in Place, the wall collider is left enabled for destruction.
            if (_wallCollider)
            {
                _wallCollider.enabled = true;
            }
            base.Destroy();
        }

        /// <summary>
        /// Any placement is accepted unchanged.
        /// </summary>
        protected override Placement CheckPlacement(Placement placement)
        {
            return placement;
        }

        protected override void Start()
        {
            base.Start();
            EventManager.AddListener<ServerJoinInProgressStarted>(OnServerJoinInProgressStarted);
        }

        private void OnDestroy()
        {
            EventManager.RemoveListener<ServerJoinInProgressStarted>(OnServerJoinInProgressStarted);
        }

        private void OnServerJoinInProgressStarted(ServerJoinInProgressStarted @event)
        {
            // Each guard returns silently: no local player, not yet initialized, no movement, no
            // vehicle movement, or this vehicle operated by someone else.
            if (PlayerRegistry.LocalPlayer.IsNullOrDestroyed())
            {
                return;
            }
            if (!PlayerRegistry.LocalPlayer.IsInitialized)
            {
                return;
            }
            if (PlayerRegistry.LocalPlayer.Movement.IsNullOrDestroyed())
            {
                return;
            }
            if (_vehicleMovement.IsNullOrDestroyed())
            {
                return;
            }
            if (_vehicleMovement.Operator != PlayerRegistry.LocalPlayer)
            {
                return;
            }
            Interact(PlayerRegistry.LocalPlayer);
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            // Queued on the loader's DeferredLoading list rather than run during Load, so the
            // rigidbody is assigned in that later pass.
            LevelLoader.CurrentLoader.DeferredLoading.Add(delegate
            {
                VehicleMovement.Rigidbody = Structure.rigidbody;
            });
        }
    }
}
