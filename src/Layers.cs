// The game's physics and render layer indices (a mask of one layer is 1 << index).
public static class Layers
{
    /// <summary>
    /// Layer indices as Unity numbers them; 0 and 2 are Unity's built-in Default and Ignore Raycast
    /// layers, the latter skipped by raycasts using the default mask.
    /// </summary>
    public const int DEFAULT = 0;
    public const int IGNORE_RAYCAST = 2;
    /// <summary>
    /// Unity reserves layers 0 to 7, so the game's own layers start at 8, and every index must stay
    /// below 32 to fit a layer mask.
    /// </summary>
    public const int TERRAIN = 8;
    public const int TERRAIN_OBJECTS = 9;
    public const int TERRAIN_DETAILS = 10;
    public const int INTERACTIVE_OBJECTS = 11;
    public const int INTERACTIVE_TREES = 12;
    public const int CONSTRUCTIONS = 13;
    public const int CONSTRUCTIONS_SMALL = 14;
    public const int CONSTRUCTIONS_RAFTS = 15;
    public const int CONNECTOR_FOUNDATION = 16;
    public const int CONNECTOR_PANEL = 17;
    public const int PLAYER = 18;
    public const int PROJECTILES = 19;
    public const int PROJECTILE_HITBOXES = 20;
    public const int PARTICLES = 21;
}
