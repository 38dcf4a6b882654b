/*
 * Holds up to three attachable items on a shelf. Each slot index pairs an entry in Attachables
 * with the StaticAttachingAnchor at the same index. Attach places an item at the first free slot
 * and subscribes to its DetachedEvent. It also starts a per-frame coroutine that keeps stored
 * items aligned with the shelf while any slot is filled. Detach clears the matching slot and stops
 * the coroutine once every slot is empty. Save writes one reference id per filled slot under
 * Attached, Attached2 and Attached3. Load looks each id up later through the deferred list and
 * reattaches the item to the same index.
 */
using UnityEngine;
using Prinelix.Crafting;
using MEC;
using Renmelia;
using System.Collections.Generic;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
	public class Constructing_CONTAINER_SHELF : Constructing, IInteractable, IAttachingAnchor
	{
		// Editor Listener
		[SerializeField] private bool _canInteract;
		
		[Header("ATTACHING")]
		[SerializeField] private StaticAttachingAnchor _attachingPosition;
		[SerializeField] private StaticAttachingAnchor _attachingPosition2;
		[SerializeField] private StaticAttachingAnchor _attachingPosition3;
		/// <summary>
		/// A null or empty mask accepts every crafting type.
		/// </summary>
		[SerializeField] private List<CraftingType> _attachingMask;
		/// <summary>
		/// A missing rigidbody counts as kinematic.
		/// </summary>
		[SerializeField] private Rigidbody _anchorRigidbody;

		/// <summary>
		/// Slot contents. A null or destroyed entry marks a free slot.
		/// </summary>
		private List<IAttachable> _attachables;
		private List<IAttachingAnchor> _attachableAnchors;
		private CoroutineHandle _followSequence;
		
		public bool CanInteract {
			get => _canInteract;

			set => _canInteract = value;
		}
		
		/// <summary>
		/// Offers the attach text only when a slot is free and the object passes CanAttach. An
		/// object that is not an IAttachable becomes null through the as-cast and fails CanAttach.
		/// </summary>
		string IInteractable.GetInteractionDescription(int playerId, IBase obj) {
			if (obj.IsNullOrDestroyed()) {
				return "";
			}
			
			if(HasFreeSlots()) {
				IAttachable attachable = obj as IAttachable;
				if(CanAttach(attachable)) {
					return "ITEM_INTERACTION_DESCRIPTION_ATTACH";
				}
			}

			return "";
		}
		
		Vector3 IAttachingAnchor.GetPosition() {
			return transform.position + transform.rotation * _attachingPosition.GetPosition();
		}
		
		Quaternion IAttachingAnchor.GetRotation() {
			return transform.rotation * _attachingPosition.GetRotation();
		}

		bool IAttachingAnchor.IsKinematic() {
			return _anchorRigidbody == null || _anchorRigidbody.isKinematic;
		}

		public IAttachingAnchor AttachingPosition => _attachingPosition;
		public IAttachingAnchor AttachingPosition2 => _attachingPosition2;
		public IAttachingAnchor AttachingPosition3 => _attachingPosition3;
		/// <summary>
		/// Created lazily with three null entries, so slot indexes 0 to 2 exist before the first
		/// Attach or Load.
		/// </summary>
		private List<IAttachable> Attachables => _attachables ?? (_attachables = new List<IAttachable>(3) { null, null, null });
		private List<IAttachingAnchor> AttachableAnchors => _attachableAnchors ?? (_attachableAnchors = new List<IAttachingAnchor>(3) { _attachingPosition, _attachingPosition2, _attachingPosition3 });

		public bool Interact(IPlayer player) {
			return false;
		}

		public bool InteractWithObject(IPlayer player, IBase obj) {
			// Passes the holder's DropCurrent as the callback, so the player releases the held
			// item only when the attach succeeds.
			return Attach(obj, player.Holder.DropCurrent);
		}
		
		public bool Attach(IBase obj, System.Action onAttached = null) {
			if(!HasFreeSlots()) {
				return false;
			}
			
			IAttachable attachable = obj as IAttachable;
			if(CanAttach(attachable)) {
				// The callback runs before the private Attach positions the object.
				if(onAttached != null) {
					onAttached();
				}
				Attach(attachable);
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Returns the first null or destroyed slot, or 0 when every slot is full. The public
		/// Attach checks HasFreeSlots before reaching this.
		/// </summary>
		private int GetUnusedPositionIndex() {
			for(int i = 0; i < Attachables.Count; ++i) {
				if(Attachables[i].IsNullOrDestroyed()) {
					return i;
				}
			}
			
			return 0;
		}
		
		private bool HasFreeSlots() {
			for(int i = 0; i < Attachables.Count; ++i) {
				if(Attachables[i].IsNullOrDestroyed()) {
					return true;
				}
			}
			
			return false;
		}
		
		private bool HasContainersStored() {
			for(int i = 0; i < Attachables.Count; ++i) {
				if(!Attachables[i].IsNullOrDestroyed()) {
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// An index of -1 picks the first free slot. Load passes the saved index instead. The
		/// item's rotation is shelf rotation times slot-anchor rotation times the item's own anchor
		/// rotation. Its position is shelf position plus the rotated slot offset plus the item's
		/// anchor offset under that new rotation.
		/// </summary>
		private void Attach(IAttachable attachable, int index = -1) {
			if(index == -1) {
				index = GetUnusedPositionIndex();
			}
			
			IAttachingAnchor anchor = AttachableAnchors[index];
			
			attachable.transform.rotation = transform.rotation * (anchor.GetRotation() * attachable.AttachingAnchor.GetRotation());
			Vector3 localParentOffset = transform.rotation * anchor.GetPosition();
			Vector3 localChildOffset = attachable.transform.rotation * attachable.AttachingAnchor.GetPosition();
			attachable.transform.position = transform.position + localParentOffset + localChildOffset;
			attachable.Attach(this);
			
			attachable.DetachedEvent += Attachable_Detached;

			// The shelf cannot be damaged while it holds items. Detach turns damage back on.
			IsDamageable = false;
			
			Attachables[index] = attachable;

			// Starts the follow coroutine only if none is already running.
			if(!_followSequence.IsRunning && HasContainersStored()) {
				_followSequence = Timing.RunCoroutine(Follow_Sequence());
			}
		}
		
		/// <summary>
		/// A null or destroyed item skips unsubscribing and slot clearing. The coroutine is still
		/// stopped whenever no slot remains filled.
		/// </summary>
		private void Detach(IAttachable attachable) {
			if(!attachable.IsNullOrDestroyed()) {
				attachable.DetachedEvent -= Attachable_Detached;
				
				for(int i = 0; i < Attachables.Count; ++i) {
					if(Attachables[i] == attachable) {
						Attachables[i] = null;
						break;
					}
				}
				
				IsDamageable = true;
				CanInteract = true;
			}
			
			if(!HasContainersStored()) {
				Timing.KillCoroutines(_followSequence);
			}
		}
		
		private void Attachable_Detached(IAttachable attachable) {
			Detach(attachable);
		}

		private bool CanAttach(IAttachable attachable) {
			return !attachable.IsNullOrDestroyed() && 
				attachable.CanAttach &&
				(_attachingMask == null || _attachingMask.Count == 0 || _attachingMask.Contains(attachable.CraftingType));
		}
		
		/// <summary>
		/// Reapplies the placement math from Attach every frame for each filled slot, so stored
		/// items move with the shelf. It ends once all slots are empty.
		/// </summary>
		private IEnumerator<float> Follow_Sequence() {
			while(HasContainersStored()) {
				for(int i = 0; i < Attachables.Count; ++i) {
					IAttachable attachable = Attachables[i];
					IAttachingAnchor myAnchor = AttachableAnchors[i];
					if(!attachable.IsNullOrDestroyed()) {
						attachable.transform.rotation = transform.rotation * (myAnchor.GetRotation() * attachable.AttachingAnchor.GetRotation());
						attachable.transform.position = transform.position + transform.rotation * myAnchor.GetPosition() + attachable.transform.rotation * attachable.AttachingAnchor.GetPosition();
					}
				}
				
				yield return 0.0f;
			}
		}
		
		/// <summary>
		/// The base structure check runs only while the shelf is snapped to a connector.
		/// </summary>
		public override void CheckStructure() {
			if(!SnappedConnector.IsNullOrDestroyed()) {
				base.CheckStructure();
			}
		}
		
		private void OnDestroy() {
			Timing.KillCoroutines(_followSequence);
		}

		public override Serialization.Json.JObject Save() {
			Serialization.Json.JObject data = base.Save();

			// Each key is written only for a filled slot, so an empty slot leaves its key absent
			// and Load skips it.
			if (!Attachables[0].IsNullOrDestroyed()) {
				data.AddField("Attached", Attachables[0].ReferenceId.ToString());
			}
			
			if (!Attachables[1].IsNullOrDestroyed()) {
				data.AddField("Attached2", Attachables[1].ReferenceId.ToString());
			}
			
			if (!Attachables[2].IsNullOrDestroyed()) {
				data.AddField("Attached3", Attachables[2].ReferenceId.ToString());
			}
			
			return data;
		}

		public override void Load(Serialization.Json.JObject data) {
			base.Load(data);

			Serialization.Json.JObject attached = data.GetField("Attached");
			Serialization.Json.JObject attached2 = data.GetField("Attached2");
			Serialization.Json.JObject attached3 = data.GetField("Attached3");
			
			List<Serialization.Json.JObject> attachedData = new List<Serialization.Json.JObject>(3) { attached, attached2, attached3 };

			for (int i = 0; i < attachedData.Count; i++) {
				// Copies the loop index so each deferred lambda reattaches into its own slot
				// rather than the final loop value.
				int index = i;
				Serialization.Json.JObject json = attachedData[index];

				if (json != null) {
					LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
						// Ids that resolve to nothing, or to an object that is not an IAttachable,
						// are skipped silently.
						InteractiveObject interactiveObject = MultiplayerMng.FindObject<InteractiveObject>(json.GetValue<string>().ToMiniGuid(), false);
						if (interactiveObject != null) {
							if (interactiveObject is IAttachable attachable) {
								Attach(attachable, index);
							}
						}
					});
				}
			}
		}
	}
}
