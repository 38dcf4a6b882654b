/*
 * Arrow projectile that extends the base projectile load by queueing a step on the current level
 * loader's deferred list.
 */
using Prinelix.DataStructures;
using Prinelix.Serialization.Json;
using UnityEngine;

public class Interacting_ARROW : ProjectileObject
{
  public override void Load(JObject data)
  {
    base.Load(data);
    LevelLoader.CurrentLoader.DeferredLoading.Add(delegate
    {
      if (!IsPickedUp)
      {
        var y = transform.position.y;
      }
    });
  }
}
