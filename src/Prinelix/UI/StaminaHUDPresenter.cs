/*
 * Sends the player's running, out-of-breath and stamina events to a stamina HUD view. The
 * presenter substitutes the null view when none is usable. Events are subscribed in SetPlayer and
 * unsubscribed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public class StaminaHUDPresenter : ControllerBase, INeedPlayerComponent
	{
		[SerializeField]
		private PlayerStaminaHudViewAdapterBase _view;

		private IPlayer _player;

		IPlayer INeedPlayerComponent.Player { get { return _player; } }

		/// <summary>
		/// An unassigned serialized view is logged and replaced, so the handlers never call a null
		/// view.
		/// </summary>
		private void Start()
		{
			if (_view == null)
			{
				Debug.LogError("StaminaHudPresenter:: No view component assigned!");
				_view = NullPlayerStaminaHudViewAdapter.Instance;
			}
		}

		public override void SetView(ViewAdapterBase view)
		{
			// The as cast yields null for a view of another type, which then falls back to the
			// null view.
			_view = view as PlayerStaminaHudViewAdapterBase;

			if (_view == null)
			{
				Debug.LogError("StaminaHudPresenter:: No view component assigned!");
				_view = NullPlayerStaminaHudViewAdapter.Instance;
			}
		}

		/// <summary>
		/// A null player is stored but gets no subscriptions.
		/// </summary>
		public void SetPlayer(IPlayer player)
		{
			_player = player;

			if (_player != null)
			{
				_player.PlayerCamera.ToggleRunning += PlayerCamera_ToggleRunning;
				_player.PlayerCamera.OutOfBreath += PlayerCamera_OutOfBreath;
				_player.Statistics.StaminaUpdated += Statistics_StaminaUpdated;
			}
		}

		/// <summary>
		/// Removes the handlers from the player's events when this component is destroyed.
		/// </summary>
		private void OnDestroy()
		{
			if (_player != null)
			{
				_player.PlayerCamera.ToggleRunning -= PlayerCamera_ToggleRunning;
				_player.PlayerCamera.OutOfBreath -= PlayerCamera_OutOfBreath;
				_player.Statistics.StaminaUpdated -= Statistics_StaminaUpdated;
			}
		}

		private void PlayerCamera_ToggleRunning(bool running)
		{
			// While the player is invincible, HUD updates are dropped, and the same check guards
			// each handler.
			if (_player != null && _player.Statistics.Invincible) { return; }

			_view.UpdateRunning(running);
		}

		private void PlayerCamera_OutOfBreath(bool outOfBreath)
		{
			if (_player != null && _player.Statistics.Invincible) { return; }

			_view.OutOfBreath(outOfBreath);
		}

		private void Statistics_StaminaUpdated(float stamina)
		{
			if (_player != null && _player.Statistics.Invincible) { return; }

			_view.UpdateStamina(stamina);
		}
	}

}
