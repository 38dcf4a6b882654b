/*
 * Fire energy HUD view that puts the energy value on a slider and shows the panel only while
 * firing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public class TMPFireEnergyHudViewAdapter : FireEnergyHudViewAdapterBase
	{
		[SerializeField]
		private GameObjectViewAdapter _panel;

		[SerializeField]
		private TMPSliderViewAdapter _fireEnergySlider;

		public override IGameObjectViewAdapter Panel { get { return _panel; } }

		/// <summary>
		/// The value is written as the slider's normalized value.
		/// </summary>
		public override void UpdateEnergy(float value)
		{
			_fireEnergySlider.NormalizedValue = value;
		}

		public override void UpdateFiring(bool firing)
		{
			// Shows only on a change from hidden to firing and hides only on a change from visible
			// to not firing.
			if (!Visible & firing)
			{
				Show();
			}
			else if (Visible && !firing)
			{
				Hide();
			}
		}
	}
}
