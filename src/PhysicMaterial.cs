// The game's surface kinds of a collider, named by its physic material (see PhysicMaterialUtility); sent as a number between peers.
/// <summary>
/// Surface kind of a hit collider. NONE is any material that PhysicMaterialUtility does not name.
/// </summary>
public enum PhysicMaterial
{
    WOOD,
    ROCK,
    METAL,
    FLESH,
    FLESH_BREAK,
    LEAVES,
    FEATHERS,
    NONE
}
