// The game's action ids of the held item's buttons (Rewired action ids, see Prinelix.RewiredAction).
/// <summary>
/// Actions that a held item reads: the primary button (use item) and the alternate one, the
/// secondary trigger, whose axis gives a gradual value.
/// </summary>
public static class Buttons
{
    public const int PRIMARY = Prinelix.RewiredAction.Use_Item;
    public const int PRIMARY_ALT = Prinelix.RewiredAction.Drag_Item;
}
