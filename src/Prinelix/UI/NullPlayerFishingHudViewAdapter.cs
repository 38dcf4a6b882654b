/*
 * A shared, do-nothing fishing HUD view whose members only log an error. A caller without a real
 * fishing view still has an object to call.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class NullPlayerFishingHudViewAdapter : PlayerFishingHudViewAdapterBase
	{
		/// <summary>
		/// Built once when the type initializes and handed out through Instance.
		/// </summary>
		private static NullPlayerFishingHudViewAdapter _Instance = new NullPlayerFishingHudViewAdapter();

		public static NullPlayerFishingHudViewAdapter Instance { get { return _Instance; } }

		public override IGameObjectViewAdapter Panel
		{
			get
			{
				Debug.LogError("NullPlayerFishingHudViewAdapter::Panel:: Not implemented!");

				// Returning the shared null game object view gives the inherited Show and Hide a
				// panel to read and set instead of a null.
				return NullObject<NullGameObjectViewAdapter>.Instance;
			}
		}

		public override void UpdateReel(float value)
		{
			Debug.LogError("NullPlayerFishingHudViewAdapter::UpdateReel:: Not implemented!");
		}

		public override void UpdateReelShow(bool show)
		{
			Debug.LogError("NullPlayerFishingHudViewAdapter::UpdateReelShow:: Not implemented!");
		}
	}
}
