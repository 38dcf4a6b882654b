/*
 * Fuelled vehicle built directly on BaseObject. It implements interaction, selection, dragging,
 * physics and the fuel icon itself rather than inheriting them. A held jerrycan refuels, and any
 * other interaction toggles operation through VehicleMovementBase. The Operated event keeps
 * _operating current and, on the server, updates the session's busy flag. Kinematic state is set
 * up in Awake, Attached and OnCustomMapLoaded. Save stores rigidbody state and fuel; Load queues
 * the rigidbody restore and refills fuel at once.
 */
using System;

using Prinelix.Serialization.Json;
using Prinelix.Utilities;

using Renmelia;

using UnityEngine;

namespace Prinelix.Crafting
{
    public class Interactive_GYROCOPTER : BaseObject, IInteractable, ISelectable, IDraggable, IPhysical, IVehicle, IHaveAttribute
    {
        [PREFAB_PROCESSOR_GetComponentAttribute]
        [SerializeField]
        private Selecting _selecting;

        [PREFAB_PROCESSOR_GetComponentAttribute]
        [SerializeField]
        private VehicleMovementBase _vehicleMovement;

        [PREFAB_PROCESSOR_GetComponentAttribute]
        [SerializeField]
        private Rigidbody _rigidbody;

        private IHaveFuel _movementFuel;
        /// <summary>
        /// Mirrors the last Operated event value; the overturn check reads it.
        /// </summary>
        private bool _operating;
        /// <summary>
        /// True while this object holds the session busy flag, so that stopping can clear it later.
        /// </summary>
        private bool _markedBusy;

        /// <summary>
        /// Both default to true.
        /// </summary>
        public bool CanInteract { get; set; } = true;

        public bool CanDrag { get; set; } = true;

        public Selecting Selecting => _selecting;

        public IconType Type => IconType.Fuel;

        public float GetValue() => _movementFuel.Fuel / _movementFuel.FuelCapacity;

        public string GetInteractionDescription(int playerId, IBase obj)
        {
            // Uses _operating from the Operated event, while the engine prompt below reads
            // VehicleMovement.Operating.
            if (_vehicleMovement.IsOverturned() && !_operating)
            {
                return string.Empty;
            }
            if (!obj.IsNullOrDestroyed() && (obj.CraftingType.InteractiveType == InteractiveType.TOOLS_JERRYCAN))
            {
                if (_movementFuel.CanRefill())
                {
                    var jerrycan = obj as InteractiveObject_FUELCAN;
                    if ((jerrycan != null) && (jerrycan.Fuel > 0))
                    {
                        return "ITEM_INTERACTION_DESCRIPTION_REFUEL";
                    }
                }
                return string.Empty;
            }
            var player = PlayerUtilities.GetPlayerFromId(playerId);
            if (VehicleMovement.Operating)
            {
                // Unlike the boat motor there is no fuel check: the prompt is start or stop engine
                // whatever the tank holds.
                return player == VehicleMovement.Operator ? "ITEM_INTERACTION_DESCRIPTION_STOP_ENGINE" : 
                    string.Empty;
            }
            return "ITEM_INTERACTION_DESCRIPTION_START_ENGINE";
        }

        /// <summary>
        /// Getter-only with no initializer, so it is always false when passed to the kinematic
        /// setup calls.
        /// </summary>
        public bool IsKinematic { get; }

        CollisionDetectionMode IPhysical.CollisionDetectionMode { get; set; }

        public bool IsDragging { get; set; } = false;

        public float CurrentDrag { get; set; }

        public float CurrentAngularDrag { get; set; }
        
        public void EnablePhysics() { }

        public void DisablePhysics() { }

        public VehicleMovementBase VehicleMovement => _vehicleMovement;

        public Rigidbody rigidbody => _rigidbody;

        public IPlayer Operator { get; set; }

        /// <summary>
        /// Raised with this object once BeginDrag or EndDrag is called.
        /// </summary>
        public event Action<IDraggable> BeginDragged;
        public virtual void BeginDrag() { BeginDragged?.Invoke(this); }

        public event Action<IDraggable> EndDragged;
        public virtual void EndDrag() { EndDragged?.Invoke(this); }

        protected override void Awake()
        {
            base.Awake();
            // Rigidbody and fuel interface are set before Start subscribes to Operated and before
            // any interaction reads them.
            _vehicleMovement.Rigidbody = _rigidbody;
            _movementFuel = (IHaveFuel)VehicleMovement;
            (this as IPhysical).InitializeKinematic(IsKinematic, Game.Mode.IsMaster());
        }

        public override void Attached()
        {
            base.Attached();
            (this as IPhysical).InitializeKinematic(IsKinematic, IsOwner);
        }

        public override void OnCustomMapLoaded()
        {
            base.OnCustomMapLoaded();
            (this as IPhysical).SetKinematic(IsKinematic, IsOwner);
        }

        protected override void Start()
        {
            base.Start();
            _vehicleMovement.Operated += VehicleMovement_Operated;
        }

        private void OnDestroy()
        {
            _vehicleMovement.Operated -= VehicleMovement_Operated;
        }

        private void VehicleMovement_Operated(bool value)
        {
            // Server only. The busy flag follows operation while some peers are missing, e.g.
            // start with a peer absent sets busy and _markedBusy. A later stop clears it even if
            // all peers have since arrived. Starting with all peers present changes nothing.
            if (Game.Mode.IsServer() && (!PlayerUtilities.AllPeersPresent() || (!value && _markedBusy)))
            {
                MultiplayerMng.UpdateSessionToken_IsBusy(value);
                _markedBusy = value;
            }

            // Updated on every event, whether or not the busy flag changed.
            _operating = value;
        }

        public bool Interact(IPlayer player)
        {
            // Start is tried first, then stop, so one call toggles operation.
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

        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            // A jerrycan never starts the engine: a full tank or an empty can returns false.
            if (!obj.IsNullOrDestroyed() && (obj.CraftingType.InteractiveType == InteractiveType.TOOLS_JERRYCAN))
            {
                if (_movementFuel.CanRefill())
                {
                    var jerrycan = obj as InteractiveObject_FUELCAN;
                    if ((jerrycan != null) && (jerrycan.Fuel > 0))
                    {
                        jerrycan.Fill(_movementFuel);
                        return true;
                    }
                }
                return false;
            }
            return Interact(player);
        }

        public override JObject Save()
        {
            var value = base.Save();
            // Stored under "Rigidbody"; Load reads it back through LoadRigidbody from the same
            // data.
            var rigidbodyData = JSerializer.Serialize(_rigidbody);
            value.AddField("Rigidbody", rigidbodyData);
            value.AddField("Fuel", _movementFuel.Fuel);
            return value;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            // The rigidbody restore waits for the loader's PhysicalLoading pass, while fuel below
            // is applied immediately.
            LevelLoader.CurrentLoader.PhysicalLoading.Add(delegate
            {
                (this as IPhysical).LoadRigidbody(data);
            });
            var movementData = data.GetField("Fuel");
            if (movementData != null)
            {
                var fuel = movementData.GetValue<float>();
                _movementFuel.Refill(fuel);
            }
        }
    }
}
