// The game's Rewired ids for the quick crafting menu: its actions and the maps it switches (see RewiredAction, RewiredMapCategory).
// It sits in namespace Prinelix, not Prinelix.Input: a namespace Prinelix.Input would hide UnityEngine.Input from every file in namespace Prinelix.
namespace Prinelix
{
	public static class REInput
	{
		/// <summary>
		/// Action ids.
		/// </summary>
		public static class Action
		{
			public const int Escape = RewiredAction.UI_Escape;
			public const int QuickCraftingCategoryPrevious = RewiredAction.Crafting_Navigate_Left;
			public const int QuickCraftingCategoryNext = RewiredAction.Crafting_Navigate_Right;
			public const int QuickCraftingMenuPinned = RewiredAction.Crafting_Menu_Pin;
		}

		/// <summary>
		/// Map category ids.
		/// </summary>
		public static class Map
		{
			public const int Player = RewiredMapCategory.Default;
			public const int QuickCraftingMenu = RewiredMapCategory.Quick_Crafting;
		}
	}
}
