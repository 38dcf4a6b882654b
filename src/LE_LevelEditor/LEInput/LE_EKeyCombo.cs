/*
 * Key combo bit flags with no zero member; combining FOCUS | DUPLICATE gives 3.
 */
using System;

namespace LE_LevelEditor.LEInput
{
	[Flags]
	public enum LE_EKeyCombo
	{
		FOCUS = 0x1,
		DUPLICATE = 0x2
	}
}
