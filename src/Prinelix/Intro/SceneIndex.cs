// The game's scenes by build index: boot, main menu, the intro flight of a new game, the home base where games are played, and the map editor.
namespace Prinelix.Intro
{
	/// <summary>
	/// Build indices of the scenes. A new game loads Intro (2), whose end loads HomebaseV2 (3),
	/// the scene that continued and co-op games load directly; the map editor is 4.
	/// </summary>
	public enum SceneIndex
	{
		Boot = 0,
		MainMenu = 1,
		Intro = 2,
		HomebaseV2 = 3,
		MapEditor = 4
	}
}
