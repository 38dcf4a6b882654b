/*
 * Raises and lowers a sail that drives its vehicle movement. Interact flips the raised flag and
 * calls Operate with true to raise or false to lower. Place and the deferred step queued by Load
 * point the movement at the structure's rigidbody. When the server starts a join-in-progress while
 * the sail is up and the local player is on this structure, the sail is lowered through Interact.
 * Load also queues the sail animation with false.
 */
using Prinelix.Events;
using UnityEngine;
using Prinelix.Crafting;
using Prinelix.Utilities;
using Renmelia;

namespace Prinelix.Crafting
{
	public class Constructing_SAIL : Constructing, IInteractable, IVehicle
	{
		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField] private VehicleMovementBase _vehicleMovement;
		[SerializeField] private SailVehicleAnimation _sailVehicleAnimation;
		
		private bool _raised;

		public bool CanInteract { get; set; } = true;
		
		string IInteractable.GetInteractionDescription(int playerId, IBase obj) {
			return _raised ? "ITEM_INTERACTION_DESCRIPTION_LOWER" : "ITEM_INTERACTION_DESCRIPTION_RAISE";
		}

		public VehicleMovementBase VehicleMovement => _vehicleMovement;

		public override void Place() {
			base.Place();
			// The movement must drive the structure's rigidbody once the sail is placed.
			_vehicleMovement.Rigidbody = Structure.rigidbody;
		}
		
		/// <summary>
		/// The second branch runs only when the first did not, so one call flips the state exactly
		/// once.
		/// </summary>
		public virtual bool Interact(IPlayer player) {
			if(!_raised) {
				_vehicleMovement.Operate(player, true);
				_raised = true;
				return true;
			}
            
			if(_raised) {
				_vehicleMovement.Operate(player, false);
				_raised = false;
				return true;
			}

			return false;
		}

		public bool InteractWithObject(IPlayer player, IBase obj) {
			return Interact(player);
		}

		protected override void Start() {
			base.Start();

			EventManager.AddListener<ServerJoinInProgressStarted>(OnServerJoinInProgressStarted);
		}

		private void OnDestroy() {
			EventManager.RemoveListener<ServerJoinInProgressStarted>(OnServerJoinInProgressStarted);
		}

		private void OnServerJoinInProgressStarted(ServerJoinInProgressStarted @event) {
			if (!_raised) {
				return;
			}
			
			if (PlayerRegistry.LocalPlayer.IsNullOrDestroyed()) {
				return;
			}
			
			if (!PlayerRegistry.LocalPlayer.IsInitialized) {
				return;
			}
			
			if (PlayerRegistry.LocalPlayer.Movement.IsNullOrDestroyed()) {
				return;
			}
			
			if (Structure.IsNullOrDestroyed()) {
				return;
			}

			if (Structure.transform != PlayerRegistry.LocalPlayer.Movement.ActivePlatform) {
				return;
			}

			// Since _raised is true here, this call always lowers the sail.
			Interact(PlayerRegistry.LocalPlayer);
		}
		
		public override void Load(Serialization.Json.JObject data) {
			base.Load(data);
			
			// Runs after the level loader processes its deferred list. It rebinds the rigidbody
			// and plays the animation with false.
			LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
				VehicleMovement.Rigidbody = Structure.rigidbody;
				
				_sailVehicleAnimation.PlaySailAnimation(false);
			});
		}
	}
}
