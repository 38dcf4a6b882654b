/*
 * Input provider reporting Unity's Input.anyKey: any key or mouse button held.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class UnityInputAdapter : IInputProvider
	{
		public bool AnyKey
		{
			get
			{
				return Input.anyKey;
			}
		}
	}
}
