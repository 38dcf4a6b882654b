// The testing console's Rewired map categories (see RewiredMapCategory).
namespace Prinelix.Developer
{
	/// <summary>
	/// The maps the testing console turns off (World, for every player) and on (UI, for player
	/// one) while it is open. Values are Rewired map category ids.
	/// </summary>
	public enum CategoryFlags
	{
		World = RewiredMapCategory.Default,
		UI = RewiredMapCategory.Menu
	}
}
