/*
 * Base for the stamina HUD view, where subclasses supply the panel, the stamina value, the running
 * state and the out-of-breath state. Show and Hide flip the panel and call the base only when its
 * active flag changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public abstract class PlayerStaminaHudViewAdapterBase : ViewAdapterBase
	{
		public abstract IGameObjectViewAdapter Panel { get; }

		public abstract void UpdateStamina(float value);

		public abstract void UpdateRunning(bool running);

		public abstract void OutOfBreath(bool outOfBreath);

		public override void Show()
		{
			// Because of this guard, a repeated Show is a no-op, so base.Show runs once per
			// hidden-to-shown change.
			if (!Panel.Active)
			{
				Panel.Active = true;

				base.Show();
			}
		}

		public override void Hide()
		{
			if (Panel.Active)
			{
				Panel.Active = false;

				base.Hide();
			}
		}
	}

}
