// The game's outcomes of a projectile hitting a surface (see PhysicMaterialUtility.GetPenetration and ProjectileMovement).
/// <summary>
/// What a projectile does on a surface: sticks in it, breaks, passes through, or breaks and deals
/// damage.
/// </summary>
public enum PhysicMaterialPenetration
{
    STICK,
    BREAK,
    THROUGH,
    BREAK_DAMAGE
}
