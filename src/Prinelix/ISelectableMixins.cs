/*
 * Forwards select and deselect to the selectable's Selecting object, and does nothing when that
 * object is null.
 */
namespace Prinelix
{
    public static class ISelectableMixins
    {
        public static void Select(this ISelectable selectable, IPlayer player)
        {
            selectable.Selecting?.Select(player);
        }

        public static void Deselect(this ISelectable selectable)
        {
            selectable.Selecting?.Deselect();
        }
    }
}
