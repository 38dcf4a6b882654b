// Stand-in for Rewired: the RewiredConsts constants that Rewired generates from the input configuration (the names the game uses).
namespace RewiredConsts
{
    /// <summary>Action ids (see Prinelix.RewiredAction).</summary>
    public static class Action
    {
        public const int CameraMouseX = 2;
        public const int Craft = 13;
        public const int CraftingBuild = 81;
        public const int CraftingCancelBuild = 82;
    }

    /// <summary>Map category ids (see Prinelix.RewiredMapCategory); placing a crafted object uses the Placing maps.</summary>
    public static class Category
    {
        public const int Default = 0;
        public const int Crafting = 15;
    }

    /// <summary>Map category ids (see Prinelix.RewiredMapCategory).</summary>
    public static class MapCategory
    {
        public const int GameplayCategory = 0;
        public const int MenuCategory = 8;
    }
}
