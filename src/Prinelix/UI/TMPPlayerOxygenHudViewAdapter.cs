/*
 * Oxygen HUD view that puts the oxygen value on a slider and shows the panel only while
 * underwater.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public class TMPPlayerOxygenHudViewAdapter : PlayerOxygenHudViewAdapterBase
	{
		[SerializeField]
		private GameObjectViewAdapter _panel;

		[SerializeField]
		private TMPSliderViewAdapter _oxygenSlider;

		public override IGameObjectViewAdapter Panel { get { return _panel; } }

		public override void UpdateOxygen(float value)
		{
			// The value is written as the slider's normalized value.
			_oxygenSlider.NormalizedValue = value;
		}

		public override void UpdateUnderwater(bool underwater)
		{
			// Shows only on a change from hidden to underwater and hides only on a change from
			// visible to surfaced.
			if (!Visible & underwater)
			{
				Show();
			}
			else if (Visible && !underwater)
			{
				Hide();
			}
		}
	}
}
