/*
 * A shared, do-nothing oxygen HUD view whose members only log an error. A caller without a real
 * oxygen view still has an object to call.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class NullPlayerOxygenHudViewAdapter : PlayerOxygenHudViewAdapterBase
	{
		/// <summary>
		/// Built once when the type initializes and handed out through Instance.
		/// </summary>
		private static NullPlayerOxygenHudViewAdapter _Instance = new NullPlayerOxygenHudViewAdapter();

		public static NullPlayerOxygenHudViewAdapter Instance { get { return _Instance; } }

		public override IGameObjectViewAdapter Panel
		{
			get
			{
				Debug.LogError("NullPlayerOxygenHudViewAdapter::Panel:: Not implemented!");

				// Returning the shared null game object view gives the inherited Show and Hide a
				// panel to read and set instead of a null.
				return NullObject<NullGameObjectViewAdapter>.Instance;
			}
		}

		public override void UpdateOxygen(float value)
		{
			Debug.LogError("NullPlayerOxygenHudViewAdapter::UpdateOxygen:: Not implemented!");
		}

		public override void UpdateUnderwater(bool underwater)
		{
			Debug.LogError("NullPlayerOxygenHudViewAdapter::UpdateUnderwater:: Not implemented!");
		}
	}
}
