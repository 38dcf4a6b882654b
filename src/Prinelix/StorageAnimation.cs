/*
 * Plays the storage's open and close animations by setting matching Animator triggers on the
 * storage's Opened and Closed events. It subscribes in Awake to the storage returned by the
 * provider and unsubscribes in OnDestroy.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Prinelix {
	public class StorageAnimation : SerializedMonoBehaviour {
		[SerializeField] private Crafting.ISlotStorageProvider<IPickupable> _slotStorageProvider;
		[SerializeField] private Animator _animator;

		private ISlotStorage<IPickupable> _slotStorage;

		private void Awake() {
			_slotStorage = _slotStorageProvider.GetSlotStorage();
			if(_slotStorage != null) {
				_slotStorage.Opened += SlotStorage_Opened;
				_slotStorage.Closed += SlotStorage_Closed;
			}
		}

		private void OnDestroy() {
			if(_slotStorage != null) {
				_slotStorage.Opened -= SlotStorage_Opened;
				_slotStorage.Closed -= SlotStorage_Closed;
			}
		}

		private void SlotStorage_Opened() {
			TriggerAnimation("Open");
		}

		private void SlotStorage_Closed() {
			TriggerAnimation("Close");
		}

		private void TriggerAnimation(string triggername) {
			if (string.IsNullOrEmpty(triggername)) {
				return;
			}

			// Both triggers are cleared first so that a pending trigger from a quick open and
			// close cannot fire after the new one.
			_animator.ResetTrigger("Open");
			_animator.ResetTrigger("Close");
			_animator.SetTrigger(triggername);
		}
	}
}
