// The game's contract for an object that describes the interaction a player can do with it.
/// <summary>
/// The text shown to a player for interacting with this object, with obj what the player holds.
/// </summary>
public interface IHasInteractionDescription
{
    string GetInteractionDescription(int playerId, Prinelix.IBase obj);
}
