/*
 * Terrain edit modes, from CHANGE_HEIGHT at 0 to PROCEDURAL at 3.
 */
namespace LE_LevelEditor.UI
{
	public enum LE_ETerrainEditMode
	{
		CHANGE_HEIGHT,
		CHANGE_HEIGHT_TO_TARGET_VALUE,
		SMOOTH_HEIGHT,
		PROCEDURAL
	}
}
