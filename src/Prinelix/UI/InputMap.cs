// The game's input maps by Rewired map category id, as the menus enable and compare them (see RewiredMapCategory).
namespace Prinelix.UI
{
	/// <summary>
	/// Rewired map categories that the UI switches between. The values are the category ids of
	/// the input configuration (RewiredMapCategory): World is the default map, Crafting the
	/// crafting menu, Dialogue the dialogue map that never becomes the current map.
	/// </summary>
	public enum InputMap
	{
		World = RewiredMapCategory.Default,
		Crafting = RewiredMapCategory.Crafting_Menu,
		Dialogue = RewiredMapCategory.Dialogue
	}
}
