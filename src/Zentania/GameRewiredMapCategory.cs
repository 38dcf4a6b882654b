// The game's Rewired map categories for the crafting handlers (dragging, fire lighting), see Prinelix.RewiredMapCategory.
namespace Zentania
{
	/// <summary>
	/// Map category ids that the crafting input handlers enable while they hold the input.
	/// Crafting is the dragging map, which Dragger turns on alone while an object is dragged.
	/// </summary>
	public static class GameRewiredMapCategory
	{
		public const int Crafting = Prinelix.RewiredMapCategory.Dragging;
		public const int FireLighting = Prinelix.RewiredMapCategory.Fire_Lighting;
	}
}
