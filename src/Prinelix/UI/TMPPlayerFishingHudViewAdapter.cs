/*
 * Fishing HUD view that puts the reel value on a slider and shows the panel only while the reel is
 * requested.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public class TMPPlayerFishingHudViewAdapter : PlayerFishingHudViewAdapterBase
	{
		[SerializeField]
		private GameObjectViewAdapter _panel;

		[SerializeField]
		private TMPSliderViewAdapter _reelSlider;

		public override IGameObjectViewAdapter Panel { get { return _panel; } }

		public override void UpdateReel(float value)
		{
			// The value is written as the slider's normalized value.
			_reelSlider.NormalizedValue = value;
		}

		public override void UpdateReelShow(bool show)
		{
			// Shows only on a change from hidden to shown and hides only on a change from visible
			// to not shown.
			if (!Visible & show)
			{
				Show();
			}
			else if (Visible && !show)
			{
				Hide();
			}
		}
	}
}
