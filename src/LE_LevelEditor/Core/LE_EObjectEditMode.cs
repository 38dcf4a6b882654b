/*
 * Object edit modes; NO_EDIT is 0, so the default value edits nothing.
 */
namespace LE_LevelEditor.Core
{
	public enum LE_EObjectEditMode
	{
		NO_EDIT,
		MOVE,
		ROTATE,
		SCALE
	}
}
