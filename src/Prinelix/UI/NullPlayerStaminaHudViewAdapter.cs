/*
 * A shared, do-nothing stamina HUD view whose members only log an error. StaminaHUDPresenter falls
 * back to Instance when no usable view is assigned.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class NullPlayerStaminaHudViewAdapter : PlayerStaminaHudViewAdapterBase
	{
		/// <summary>
		/// Built once when the type initializes and handed out through Instance.
		/// </summary>
		private static NullPlayerStaminaHudViewAdapter _Instance = new NullPlayerStaminaHudViewAdapter();

		public static NullPlayerStaminaHudViewAdapter Instance { get { return _Instance; } }

		public override IGameObjectViewAdapter Panel
		{
			get
			{
				Debug.LogError("NullPlayerStaminaHudViewAdapter::Panel:: Not implemented!");

				// Returning the shared null game object view gives the inherited Show and Hide a
				// panel to read and set instead of a null.
				return NullObject<NullGameObjectViewAdapter>.Instance;
			}
		}

		public override void UpdateStamina(float value)
		{
			Debug.LogError("NullPlayerStaminaHudViewAdapter::UpdateStamina:: Not implemented!");
		}

		public override void UpdateRunning(bool running)
		{
			Debug.LogError("NullPlayerStaminaHudViewAdapter::UpdateRunning:: Not implemented!");
		}

		public override void OutOfBreath(bool outOfBreath)
		{
			Debug.LogError("NullPlayerStaminaHudViewAdapter::OutOfBreath:: Not implemented!");
		}
	}
}
