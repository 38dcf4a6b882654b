using UnityEngine;
using Prinelix;
using Prinelix.Events;

namespace Renmelia
{
	/// <summary>
	/// Keeps a held item at its hand-relative pose each frame, undoing the world-space position
	/// Bolt interpolation writes on remote clients.
	/// </summary>
	public class MultiplayerPickupableLocalCorrection: MonoBehaviour
	{
		/// <summary>
		/// Null until Set is called, and cleared again when player 1 disconnects; the correction
		/// then does nothing.
		/// </summary>
		private IPickupable _pickupable;

		private void Start()
		{
			EventManager.AddListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
		}

		private void OnDestroy()
		{
			EventManager.RemoveListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
		}

		public void Set(IPickupable pickuable)
		{
			_pickupable = pickuable;
		}

		//	We only need to correct what Bolt messed up due to position adjustments for
		//	the remote client. The position and rotation local to the holder are fine.
		private void CorrectBoltWorldSpaceMovement()
		{
			if (_pickupable.IsNullOrDestroyed())
			{
				return;
			}

			// Only local values are written, so the holder's transform supplies the world
			// position.
			_pickupable.transform.localPosition = _pickupable.LocalHoldingPosition;
			_pickupable.transform.localEulerAngles = _pickupable.LocalHoldingRotation;
		}

		//	Had to do this as using PickupService.OnPreAfterBoltInterpolation was not setting the
		//	position, probably because Bolt was overriding it after. So, we need to run this after
		//	Bolt's interpolation has been applied.
		private void OnPreCull()
		{
			// OnPreCull runs only on a GameObject with a Camera, so this component has to sit on a
			// camera object.
			CorrectBoltWorldSpaceMovement();
		}

		public void EventManager_PlayerDisconnected(PlayerDisconnectedEvent disconnectedEvent)
		{
			// local player disconnected event could trigger
			// FMODUnity.RuntimeManager for unknown reason
			// other players events are not related to FMODUnity.RuntineManager stuff and are safe to trigger
			if (disconnectedEvent.PlayerId != 1)
			{
				return;
			}

			// Dropping the reference stops later frames from touching the item.
			Set(null);
		}
	}
}
