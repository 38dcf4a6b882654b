// The game's Rewired action ids that label text names by tag (LabelParser), see RewiredAction.
namespace Prinelix.UI
{
	/// <summary>
	/// Action ids that a label can show the bound key or button of.
	/// </summary>
	public static class RInput
	{
		public static class Action
		{
			/// <summary>
			/// Interacting with what the player looks at (the pick up action).
			/// </summary>
			public const int Activate = RewiredAction.Pickup_Item;
			public const int UIRightShoulder = RewiredAction.Crafting_Navigate_Right;
			public const int LeftShoulderButton = RewiredAction.Crafting_Navigate_Left;
			/// <summary>
			/// The backpack and the inventory open with the same action.
			/// </summary>
			public const int Backpack = RewiredAction.Inventory_Menu;
			public const int Inventory = RewiredAction.Inventory_Menu;
			public const int Jump = RewiredAction.Jump;
			public const int CraftingMenu = RewiredAction.Crafting_Menu;
		}
	}
}
