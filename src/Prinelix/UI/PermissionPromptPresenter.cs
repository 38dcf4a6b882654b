/*
 * Shows a timed prompt that asks the host to admit a joining client over Photon Bolt. Show stores
 * the requesting client id, fills the timer image, switches the local player's input to the
 * Dialogue map with a cursor, and starts a coroutine that refuses the request after _acceptTimeout
 * seconds. Hide(true) accepts the endpoint with the current game state. Hide(false), the timeout,
 * Hide() with a request pending, and an EndGameSequenceEvent all refuse it. Every close path
 * deactivates the prompt and restores input maps, cursor and crafting selection. endpoint must be
 * set before closing, because both accept and refuse pass it to BoltNetwork.
 */
using System.Collections;
using Prinelix.Events;
using static Prinelix.Player;
using Prinelix.UI.Crafting;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public class PermissionPromptPresenter : MonoBehaviour
	{
		[SerializeField] private TMPLabelViewAdapter _title = null;
		[SerializeField] private TMPLabelViewAdapter _message = null;
		[SerializeField] private Image _timer = null;
		[SerializeField] private Button _button = null;
		
		private float _acceptTimeout = 8f;
		private bool _reduceTime;
		/// <summary>
		/// Holds the absolute Time.time at which the timeout ends; Show sets it to the current time
		/// plus _acceptTimeout.
		/// </summary>
		private float _helpTimer = 10f;
		private Coroutine _hideCoroutine;
		public UdpKit.UdpEndPoint endpoint;
		public Photon.Bolt.IProtocolToken joinToken;
		private string _currentClientId;
		/// <summary>
		/// Records whether the Dialogue map was enabled before Show, so closing can put it back.
		/// </summary>
		private bool DialogueMapState;

		private void Start()
		{
			 EventManager.AddListener<EndGameSequenceEvent>(AbortConnection);
		}
		
		public void Update()
		{
			if (_reduceTime)
			{
				// The fill is remaining time over total time: with _acceptTimeout 8 and 2 seconds
				// elapsed, (10 - 8) / 8 gives 0.75 when _helpTimer is 10 and Time.time is 8. The
				// countdown stops once Time.time reaches _helpTimer.
				_timer.fillAmount = (_helpTimer - Time.time) / _acceptTimeout;
				
				if (Time.time >= _helpTimer)
				{
					_reduceTime = false;
				}
			}

			// Update only runs while the prompt is active. Whenever the cursor is found locked
			// during that time, the current map is disabled again, the cursor is re-enabled and
			// the player UI is cleared, so the prompt stays operable.
			if (CursorUtils.LockState == CursorLockMode.Locked)
			{
				PlayerRegistry.LocalPlayer.Input.SetAndCacheMapsEnabled(false, PlayerRegistry.LocalPlayer.Input.GetCurrentMapId());
				PlayerRegistry.LocalPlayer.Input.SetCursorEnabled(true);
				PlayerRegistry.LocalPlayer.PlayerUI.Refresh(RefreshUIMode.Clear);
			}
		}

		public void Show(string nameClient, string requestClientId = "")
		{
			_currentClientId = requestClientId;
			_timer.fillAmount = 1f;
			_reduceTime = true;
			_helpTimer = Time.time + _acceptTimeout;

			_title.Text = "PERMISSION_PROMPT_TITLE";
			_message.Text = nameClient + " PERMISSION_PROMPT_MESSAGE";
			gameObject.SetActive(true);

			// The Dialogue state is read before any map is changed, so Hide restores the state
			// from before the prompt.
			DialogueMapState = PlayerRegistry.LocalPlayer.Input.isMapEnabled((int)InputMap.Dialogue);
			PlayerRegistry.LocalPlayer.Input.SetAndCacheMapsEnabled(false, PlayerRegistry.LocalPlayer.Input.GetCurrentMapId());
			PlayerRegistry.LocalPlayer.Input.SetAndCacheMapsEnabled(true, (int)InputMap.Dialogue);
			PlayerRegistry.LocalPlayer.Input.SetCursorEnabled(true);
			_button.Select();
			PlayerRegistry.LocalPlayer.PlayerUI.Refresh(RefreshUIMode.Refresh);
			// The coroutine handle lets Hide(true) cancel the timeout. Hide() and AbortConnection
			// use it to tell whether a request is still unanswered.
			_hideCoroutine = StartCoroutine(hideAfterSeconds());
		}

		private IEnumerator hideAfterSeconds()
		{
			yield return new WaitForSeconds(_acceptTimeout);
			Hide(false);
		}

		public void Hide(bool admited)
		{
			if (admited)
			{
				// The timeout is stopped first so it cannot later call Hide(false) and refuse a
				// client that was just accepted.
				StopCoroutine(_hideCoroutine);
				Photon.Bolt.BoltNetwork.Accept(endpoint, new Renmelia.MultiplayerTokens.Accept
				{
					ServerGameState = Game.State
				});
				
				Renmelia.MultiplayerMng.ListenForSuccesfulClientConnection();
				Renmelia.MultiplayerMng.RemoveClientOnHold(_currentClientId);
			}
			else
			{
				Photon.Bolt.BoltNetwork.Refuse(endpoint);
				Renmelia.MultiplayerMng.UpdateClientOnHold(_currentClientId);
			}


			gameObject.SetActive(false);
			_reduceTime = false;
			_hideCoroutine = null;

			// After closing, the World map hides the cursor again. The Crafting map reselects the
			// crafter's subcategory button so controller navigation has a focus.
			if (PlayerRegistry.LocalPlayer.Input.GetCurrentMapId() == (int)InputMap.World)
			{
				PlayerRegistry.LocalPlayer.Input.SetCursorEnabled(false);
			}
			else if (PlayerRegistry.LocalPlayer.Input.GetCurrentMapId() == (int)InputMap.Crafting)
			{
				PlayerRegistry.LocalPlayer.PlayerUI.GetController<CrafterMenuPresenter>().GetSubcategoryButton().Select();
			}

			// The Dialogue map goes back to its saved state before the current map is re-enabled.
			// If the current map is Dialogue, the second call therefore leaves it enabled.
			PlayerRegistry.LocalPlayer.Input.SetAndCacheMapsEnabled(DialogueMapState, (int)InputMap.Dialogue);
			PlayerRegistry.LocalPlayer.Input.SetAndCacheMapsEnabled(true, PlayerRegistry.LocalPlayer.Input.GetCurrentMapId());
			
			PlayerRegistry.LocalPlayer.PlayerUI.Refresh(RefreshUIMode.Refresh);
		}

		/// <summary>
		/// Closes the prompt without accepting the request. Deactivating stops the timeout
		/// coroutine, so a pending request is refused here instead.
		/// </summary>
		public void Hide()
		{
			// A non-null handle means the request was neither accepted nor refused, so it is
			// refused here before closing.
			if (_hideCoroutine != null)
			{
				_hideCoroutine = null;
				_reduceTime = false;
				Photon.Bolt.BoltNetwork.Refuse(endpoint);
				Renmelia.MultiplayerMng.UpdateClientOnHold(_currentClientId);
			}
			gameObject.SetActive(false);
			if (PlayerRegistry.LocalPlayer.Input.GetCurrentMapId() == (int)InputMap.World)
			{
				PlayerRegistry.LocalPlayer.Input.SetCursorEnabled(false);
			}
			else if (PlayerRegistry.LocalPlayer.Input.GetCurrentMapId() == (int)InputMap.Crafting)
			{
				PlayerRegistry.LocalPlayer.PlayerUI.GetController<CrafterMenuPresenter>().GetSubcategoryButton().Select();
			}

			PlayerRegistry.LocalPlayer.Input.SetAndCacheMapsEnabled(DialogueMapState, (int)InputMap.Dialogue);
			PlayerRegistry.LocalPlayer.Input.SetAndCacheMapsEnabled(true, PlayerRegistry.LocalPlayer.Input.GetCurrentMapId());
			
			PlayerRegistry.LocalPlayer.PlayerUI.Refresh(RefreshUIMode.Refresh);
		}

		public void AbortConnection(EndGameSequenceEvent e)
		{
			// Without this check, an end-of-game event after the prompt closed would refuse the
			// endpoint again and rerun all the close steps.
			if (_hideCoroutine == null)
			{
				return;
			}
			Hide(false);
		}
	}
}
