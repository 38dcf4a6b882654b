/*
 * Hangs a single attachable item on a hook. Attaching aligns the item's own anchor with the hook's
 * anchor and subscribes to its DetachedEvent. It also turns off damage and interaction until the
 * item reports detaching. Only hooks flagged as light hooks keep the item aligned every frame
 * through a coroutine, and only they run the base structure check. Save stores the attached item's
 * reference id, and Load reattaches it later through the deferred list.
 */
using UnityEngine;
using Prinelix.Crafting;
using MEC;
using Renmelia;
using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine.Events;

namespace Prinelix.Crafting
{
	public class Constructing_HOOK : Constructing, IInteractable, IAttachingAnchor {
		// Editor Listener
		[SerializeField] private bool _canInteract;
		
		[Header("ATTACHING")]
		[SerializeField] private InteractiveObject _anchorParent;
		[SerializeField] private StaticAttachingAnchor _attachingPosition;
		[SerializeField] private List<CraftingType> _attachingMask;
		/// <summary>
		/// Enables the per-frame follow coroutine and the structure check.
		/// </summary>
		[SerializeField] private bool _isLightHook;

		private IAttachable _attached;
		/// <summary>
		/// Offset from the hook to the attached item, recomputed by Attach and by each follow step.
		/// </summary>
		private Vector3 _attachedOffset;
		private CoroutineHandle _followSequence;

		public bool CanInteract {
			get => _canInteract;

			set => _canInteract = value;
		}
		
		
		/// <summary>
		/// Offers attach text when the hook is empty and the object qualifies. Otherwise it offers
		/// detach text whenever something is attached.
		/// </summary>
		string IInteractable.GetInteractionDescription(int playerId, IBase obj) {
			if (obj.IsNullOrDestroyed()) {
				return "";
			}
			
			if (_attached == null) {
				IAttachable attachable = obj as IAttachable;
				if(CanAttach(attachable)) {
					return "ITEM_INTERACTION_DESCRIPTION_ATTACH";
				}
			}

			if (_attached != null) {
				return "ITEM_INTERACTION_DESCRIPTION_DETACH";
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
			return _anchorParent == null || _anchorParent.IsKinematic;
		}
		
		public IAttachingAnchor AttachingPosition => _attachingPosition;
		public IAttachable Attached1 => _attached;

		private IEnumerator<float> Follow_Sequence() {
			// Runs until the attached item is gone or cleared by Detach.
			while(!_attached.IsNullOrDestroyed()) {
				if(!_attached.IsNullOrDestroyed()) {
					Vector3 myPosition = transform.rotation * _attachingPosition.GetPosition();
					Vector3 theirPosition = _attached.transform.rotation * _attached.AttachingAnchor.GetPosition();
					_attachedOffset = myPosition + theirPosition;
					
					_attached.transform.position = transform.position + _attachedOffset;
					_attached.transform.rotation = transform.rotation * _attachingPosition.GetRotation() * _attached.AttachingAnchor.GetRotation();
				}

				yield return 0.0f;
			}
		}
		
		public bool Interact(IPlayer player) {
			return false;
		}

		public bool InteractWithObject(IPlayer player, IBase obj) {
			// Refuses while the player's movement reports a vehicle.
			if (player.Movement.CheckVehicle()) {
				return false;
			}
			
			return Attach(obj, player.Holder.DropCurrent);
		}

		public bool Attach(IBase obj, System.Action onAttached = null) {
			// The hook holds only one item.
			if(!_attached.IsNullOrDestroyed()) {
				return false;
			}
			
			IAttachable attachable = obj as IAttachable;
			if(CanAttach(attachable)) {
				if(onAttached != null) {
					onAttached();
				}

				Attach(attachable);
				return true;
			}

			return false;
		}
		
		private void Attach(IAttachable attachable) {
			_attached = attachable;
			_attached.transform.rotation = transform.rotation * (_attachingPosition.GetRotation() * _attached.AttachingAnchor.GetRotation());
			Vector3 localParentOffset = transform.rotation * _attachingPosition.GetPosition();
			Vector3 localChildOffset = _attached.transform.rotation * _attached.AttachingAnchor.GetPosition();
			_attachedOffset = localParentOffset + localChildOffset;
			_attached.transform.position = transform.position + _attachedOffset;
			
			_attached.Attach(this);
			
			_attached.DetachedEvent += Attachable_Detached;

			IsDamageable = false;
			// Interaction stays off while occupied. Detach turns it back on.
			CanInteract = false;
			
			// Non-light hooks place the item once here and never update it again.
			if (_isLightHook && !_followSequence.IsRunning && !_attached.IsNullOrDestroyed()) {
				_followSequence = Timing.RunCoroutine(Follow_Sequence());
			}
		}
		
		private void Detach() {
			if(!_attached.IsNullOrDestroyed()) {
				_attached.DetachedEvent -= Attachable_Detached;
				_attached = null;
				
				IsDamageable = true;
				CanInteract = true;
			}
		}
		
		private void Attachable_Detached(IAttachable attachable) {
			Detach();
		}
		
		public override void CheckStructure() {
			// Only light hooks that are snapped to a connector run the base check.
			if (_isLightHook && !SnappedConnector.IsNullOrDestroyed()) {
				base.CheckStructure();
			}
		}

		/// <summary>
		/// Containers are always refused, even when the mask lists their crafting type. A null or
		/// empty mask accepts everything else.
		/// </summary>
		private bool CanAttach(IAttachable attachable) {
			return !attachable.IsNullOrDestroyed() && 
				attachable.CanAttach &&
				attachable.CraftingType.InteractiveType != InteractiveType.CONTAINER &&
				(_attachingMask == null || _attachingMask.Count == 0 || _attachingMask.Contains(attachable.CraftingType));
		}

		public override Serialization.Json.JObject Save() {
			Serialization.Json.JObject data = base.Save();

			if (!_attached.IsNullOrDestroyed()) {
				data.AddField("Attached", _attached.ReferenceId.ToString());
			}
			
			return data;
		}

		public override void Load(Serialization.Json.JObject data) {
			base.Load(data);

			Serialization.Json.JObject attachedData = data.GetField("Attached");

			if (attachedData != null) {
				// The lookup is deferred, and an id that does not resolve to an IAttachable is
				// ignored.
				LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
					InteractiveObject interactiveObject = MultiplayerMng.FindObject<InteractiveObject>(attachedData.GetValue<string>().ToMiniGuid(), false);
					if (interactiveObject != null) {
						if (interactiveObject is IAttachable attachable) {
							Attach(attachable);
						}
					}
				});
			}
		}
	}
}
