/*
 * Holds an AssetBundle with a reference count starting at one; Unload(true) also destroys its
 * loaded assets.
 */
using UnityEngine;

namespace Prinelix
{
	public class Bundle
	{
		public AssetBundle AssetBundle { get; set; }
		public int ReferenceCount { get; set; }

		public Bundle()
		{
			ReferenceCount = 1;
		}

		public void Unload()
		{
			if (AssetBundle != null)
			{
				AssetBundle.Unload(true);
			}
		}
	}
}
