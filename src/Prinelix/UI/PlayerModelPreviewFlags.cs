/*
 * Bit flags that can be combined with |; for example, Female | Connected is 2 + 4 = 6.
 */
using System;

namespace Prinelix.UI
{
	[Flags]
	public enum PlayerModelPreviewFlags
	{
		None		= 0,
		Male 		= 1,
		Female 		= 2,
		Connected 	= 4,
		Disconnected = 8
	}
}
