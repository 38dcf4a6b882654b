// The game's extension methods on transforms for the projectiles (arrows, spears) stuck in an object and for nested children.
using UnityEngine;

public static partial class ExtensionMethods
{
  /// <summary>
  /// Lets go of every projectile stuck somewhere under this transform (the transform itself, when
  /// it is a projectile, stays): each is unparented where it is and made a free, physical item
  /// again, so it drops when the object it was stuck in is picked up, stored or destroyed.
  /// </summary>
  public static void CheckForProjectilesInChildren(this Transform transform)
  {
    ProjectileObject[] projectiles = transform.GetProjectiles();
    for (int i = 0; i < projectiles.Length; i++)
    {
      ProjectileObject projectile = projectiles[i];
      if (projectile == null || projectile.transform == transform)
        continue;
      projectile.transform.SetParent(null, true);
      projectile.Reset();
    }
  }

  /// <summary>
  /// Removes every projectile stuck somewhere under this transform (not the transform itself).
  /// </summary>
  public static void DestroyProjectilesInChildren(this Transform transform)
  {
    ProjectileObject[] projectiles = transform.GetProjectiles();
    for (int i = 0; i < projectiles.Length; i++)
    {
      ProjectileObject projectile = projectiles[i];
      if (projectile == null || projectile.transform == transform)
        continue;
      Renmelia.MultiplayerMng.Destroy(projectile, Renmelia.DestroyDelay.SAFE);
    }
  }

  /// <summary>
  /// The transform itself when it has the name, else the first descendant with it (depth first).
  /// </summary>
  public static Transform FindNestedChild(this Transform transform, string name)
  {
    if (transform.name == name)
      return transform;
    return transform.FindInChildren(name);
  }

  /// <summary>
  /// True when child is this transform or lies anywhere below it.
  /// </summary>
  public static bool ContainsNestedChild(this Transform transform, Transform child)
  {
    return child != null && child.IsChildOf(transform);
  }
}
