/*
 * Top-level editor modes; TERRAIN is 0 and NONE is last at 2.
 */
namespace LE_LevelEditor.UI
{
	public enum LE_EEditMode
	{
		TERRAIN,
		OBJECT,
		NONE
	}
}
