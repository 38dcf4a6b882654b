/*
 * Integer ids for input map categories. Declaration order differs from value order: Default is 0,
 * Inventory is 1 and Watch is 3, and Dialogue is the largest at 16.
 */
namespace Prinelix
{
    public static class RewiredMapCategory
    {
        public const int Default = 0;
        public const int Crafting_Menu = 4;
        public const int Placing = 15;
        public const int Fire_Lighting = 13;
        public const int Vehicle = 10;
        public const int Map_Editor = 11;
        public const int Intro = 9;
        public const int Watch = 3;
        public const int Inventory = 1;
        public const int Quick_Crafting = 6;
        public const int Menu = 8;
        public const int Dialogue = 16;
        public const int Dragging = 14;
    }
}
