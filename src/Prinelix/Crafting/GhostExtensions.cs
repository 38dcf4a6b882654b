/*
 * Applies one ignore setting between the ghost's active collider and every collider of each given
 * construction. With no active collider, the calls do nothing.
 */
using System.Collections.Generic;

namespace Prinelix.Crafting
{
    public static class GhostExtensions
    {
        public static void SetCollisionForConstructions(this Ghost ghost, IEnumerable<Constructing> constructions, bool ignore)
        {
            foreach (Constructing constructing in constructions)
            {
                foreach (var collider in constructing.Colliders)
                {
                    ghost.IgnoreCollider(collider, ignore);
                }
            }
        }
    }
}
