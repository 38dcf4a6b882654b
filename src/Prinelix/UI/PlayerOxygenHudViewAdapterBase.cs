/*
 * Base for the oxygen HUD view, where subclasses supply the panel, the oxygen value and the
 * underwater state. Show and Hide set the panel's active flag only when it differs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public abstract class PlayerOxygenHudViewAdapterBase : ViewAdapterBase
	{
		public abstract IGameObjectViewAdapter Panel { get; }

		public abstract void UpdateOxygen(float value);

		public abstract void UpdateUnderwater(bool underwater);

		public override void Show()
		{
			if (!Panel.Active)
			{
				Panel.Active = true;
			}

			// Unlike the sibling HUD bases, this call runs on every Show, even when the panel was
			// already active.
			base.Show();
		}

		public override void Hide()
		{
			if (Panel.Active)
			{
				Panel.Active = false;
			}

			base.Hide();
		}
	}
}
