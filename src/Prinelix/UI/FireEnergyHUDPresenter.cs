/*
 * Relays the player's fire-lighter events to a HUD view: energy percentage goes to UpdateEnergy
 * and the firing on/off state goes to UpdateFiring. The view is set in the inspector or by
 * SetView, with a null adapter substituted when it is absent, so the handlers call it without
 * checks. SetPlayer subscribes to both events on GameInput.FireLighter, and OnDestroy removes them
 * if a player was set.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class FireEnergyHUDPresenter : ControllerBase, INeedPlayerComponent
	{
		[SerializeField] private FireEnergyHudViewAdapterBase _view = null;

		/// <summary>
		/// This is an explicit interface implementation, so Player is only reachable through an
		/// INeedPlayerComponent reference.
		/// </summary>
		IPlayer INeedPlayerComponent.Player { get { return _player; } }

		private IPlayer _player = null;


		#region Unity Methods

		private void Start()
		{
			if (_view == null)
			{
				Debug.LogError("FireEnergyHUDPresenter:: No view component assigned!");
				_view = NullFireEnergyHudViewAdapter.Instance;
			}
		}

		#endregion


		#region Interface

		public override void SetView(ViewAdapterBase view)
		{
			_view = view as FireEnergyHudViewAdapterBase;

			if (_view == null)
			{
				Debug.LogError("FireEnergyHUDPresenter:: No view component assigned!");
				_view = NullFireEnergyHudViewAdapter.Instance;
			}
		}

		public void SetPlayer(IPlayer player)
		{
			_player = player;

			_player.GameInput.FireLighter.ToggleFiring += FireLighter_ToggleFiring;
			_player.GameInput.FireLighter.EnergyPercentUpdated += FireLighter_EnergyUpdated;
		}

		#endregion


		#region LighterView Events

		private void FireLighter_EnergyUpdated(float energy)
		{
			// The value is forwarded unchanged; its range is whatever the lighter reports.
			_view.UpdateEnergy(energy);
		}

		private void FireLighter_ToggleFiring(bool firing)
		{
			_view.UpdateFiring(firing);
		}

		#endregion


		#region Unity Events

		private void OnDestroy()
		{
			if (_player != null)
			{
				_player.GameInput.FireLighter.ToggleFiring -= FireLighter_ToggleFiring;
				_player.GameInput.FireLighter.EnergyPercentUpdated -= FireLighter_EnergyUpdated;
			}
		}

		#endregion
	}
}
