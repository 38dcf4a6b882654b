/*
 * A shared, do-nothing fire energy view whose members only log an error. A caller without a real
 * view still has an object to call.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class NullFireEnergyHudViewAdapter : FireEnergyHudViewAdapterBase
	{
		/// <summary>
		/// Built once when the type initializes and handed out through Instance.
		/// </summary>
		private static NullFireEnergyHudViewAdapter _Instance = new NullFireEnergyHudViewAdapter();

		public static NullFireEnergyHudViewAdapter Instance { get { return _Instance; } }

		public override IGameObjectViewAdapter Panel
		{
			get
			{
				Debug.LogError("NullFireEnergyHudViewAdapter::Panel:: Not implemented!");

				// Returning the shared null game object view gives the inherited Show and Hide a
				// panel to read and set instead of a null.
				return NullObject<NullGameObjectViewAdapter>.Instance;
			}
		}

		public override void UpdateEnergy(float value)
		{
			Debug.LogError("NullFireEnergyHudViewAdapter::UpdateEnergy:: Not implemented!");
		}

		public override void UpdateFiring(bool firing)
		{
			Debug.LogError("NullFireEnergyHudViewAdapter::UpdateFiring:: Not implemented!");
		}
	}
}
