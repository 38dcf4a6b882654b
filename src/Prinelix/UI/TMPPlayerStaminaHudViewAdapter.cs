/*
 * Stamina HUD view that puts the stamina value on a slider, shows the panel while running and
 * colors the fill by state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public class TMPPlayerStaminaHudViewAdapter : PlayerStaminaHudViewAdapterBase
	{
		[SerializeField]
		private GameObjectViewAdapter _panel;

		[SerializeField]
		private UImageViewAdapter _fillColor;

		[SerializeField]
		private TMPSliderViewAdapter _staminaSlider;

		public override IGameObjectViewAdapter Panel { get { return _panel; } }

		public override void UpdateStamina(float value)
		{
			_staminaSlider.NormalizedValue = value;
		}

		public override void UpdateRunning(bool running)
		{
			// Starting to run from hidden shows the bar with a yellow fill.
			if (!Visible & running)
			{
				Show();
				_fillColor.Color = Color.yellow;
			}
			else if (Visible && !running)
			{
				Hide();
			}
		}

		/// <summary>
		/// Out of breath shows the bar with a red fill; a false value changes nothing, so hiding
		/// waits for UpdateRunning(false).
		/// </summary>
		public override void OutOfBreath(bool outOfBreath)
		{
			if (outOfBreath)
			{
				Show();

				_fillColor.Color = new Color(255, 0, 0);
			}
		}
	}
}
