/*
 * Forwards the player's underwater state and oxygen level to an oxygen HUD view, ignoring both
 * while the player's statistics report Invincible. SetPlayer accepts null and subscribes to the
 * camera's ToggleUnderwater and the statistics' OxygenUpdated only for a non-null player.
 * OnDestroy detaches the same pair. A null adapter replaces a missing view, so the handlers never
 * test the view.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class OxygenHudPresenter : ControllerBase, INeedPlayerComponent
	{
		[SerializeField] private PlayerOxygenHudViewAdapterBase _view = null;


	#region Unity Methods

		private void Start()
		{
			if (_view == null)
			{
				Debug.LogError("OxygenHudPresenter:: No view component assigned!");
				_view = NullPlayerOxygenHudViewAdapter.Instance;
			}
		}

	#endregion


	#region Interface

		public override void SetView(ViewAdapterBase view)
		{
			_view = view as PlayerOxygenHudViewAdapterBase;

			if (_view == null)
			{
				Debug.LogError("OxygenHudPresenter:: No view component assigned!");
				_view = NullPlayerOxygenHudViewAdapter.Instance;
			}
		}


		/// <summary>
		/// This is an explicit interface implementation, so the player is only exposed through
		/// INeedPlayerComponent.
		/// </summary>
		IPlayer INeedPlayerComponent.Player { get { return _player; } }

		private IPlayer _player = null;
		public void SetPlayer(IPlayer player)
		{
			_player = player;

			if (_player != null)
			{
				_player.PlayerCamera.ToggleUnderwater += PlayerCamera_ToggleUnderwater;
				_player.Statistics.OxygenUpdated += Statistics_OxygenUpdated;
			}
		}

		private void OnDestroy()
		{
			if (_player != null)
			{
				_player.PlayerCamera.ToggleUnderwater -= PlayerCamera_ToggleUnderwater;
				_player.Statistics.OxygenUpdated -= Statistics_OxygenUpdated;
			}
		}
	#endregion


	#region Event Handlers
		private void PlayerCamera_ToggleUnderwater(bool underwater)
		{
			// Invincible is read each time an event arrives. Updates sent during invincibility are
			// dropped, and the view keeps whatever it last showed until a later event gets
			// through.
			if(_player != null && _player.Statistics.Invincible)
			{
				return;
			}

			_view.UpdateUnderwater(underwater);
		}

		private void Statistics_OxygenUpdated(float oxygen)
		{
			if (_player != null && _player.Statistics.Invincible)
			{
				return;
			}
			_view.UpdateOxygen(oxygen);
		}
	#endregion
	}
}
