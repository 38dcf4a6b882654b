/*
 * Plays 3D sound effects at this object's position for a slot storage's open, close, push and pop
 * events. It subscribes in Awake to the storage returned by the provider and unsubscribes in
 * OnDestroy. Every handler stays silent while LevelLoader reports loading, so items pushed back
 * during a load make no sound.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Prinelix {
	public class SlotStorageAudio : SerializedMonoBehaviour {
		[SerializeField] private Crafting.ISlotStorageProvider<IPickupable> _slotStorageProvider;
		[SerializeField] private AudioClip _openedClip;
		[SerializeField] private AudioClip _closedClip;
		[SerializeField] private AudioClip _storedClip;
		[SerializeField] private AudioClip _poppedClip;
		[SerializeField] private AudioClip _fullClip;

		private ISlotStorage<IPickupable> _slotStorage;

		/// <summary>
		/// If the provider returns null, nothing is subscribed, and OnDestroy skips unsubscribing
		/// for the same reason.
		/// </summary>
		private void Awake() {
			_slotStorage = _slotStorageProvider.GetSlotStorage();
			if(_slotStorage != null) {
				_slotStorage.Opened += SlotStorage_Opened;
				_slotStorage.Closed += SlotStorage_Closed;
				_slotStorage.Pushed += SlotStorage_Pushed;
				_slotStorage.Popped += SlotStorage_Popped;
			}
		}

		private void OnDestroy() {
			if(_slotStorage != null) {
				_slotStorage.Opened -= SlotStorage_Opened;
				_slotStorage.Closed -= SlotStorage_Closed;
				_slotStorage.Pushed -= SlotStorage_Pushed;
				_slotStorage.Popped -= SlotStorage_Popped;
			}
		}

		private void SlotStorage_Opened() {
			if(LevelLoader.IsLoading()) {
				return;
			}
			AudioManager.GetAudioPlayer().Play3D(_openedClip, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.VeryNear);
		}

		private void SlotStorage_Closed() {
			if(LevelLoader.IsLoading()) {
				return;
			}
			AudioManager.GetAudioPlayer().Play3D(_closedClip, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.VeryNear);
		}

		/// <summary>
		/// success is false when CanPush rejects a container or finds no free slot, and that plays
		/// the full clip.
		/// </summary>
		private void SlotStorage_Pushed(IPickupable pickupable, bool success) {
			if(LevelLoader.IsLoading()) {
				return;
			}
			AudioManager.GetAudioPlayer().Play3D(success ? _storedClip : _fullClip, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.VeryNear);
		}

		private void SlotStorage_Popped(IPickupable pickupable) {
			if(LevelLoader.IsLoading()) {
				return;
			}
			AudioManager.GetAudioPlayer().Play3D(_poppedClip, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.VeryNear);
		}
	}
}
