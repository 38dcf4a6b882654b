/*
 * A proximity check that never reports nearby constructions, whatever the inputs.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class NoConstructingProximityCheck : IConstructingProximityCheck
    {
        public bool CheckProximity(Constructing constructing, Transform ghost, float distance)
        {
            return false;
        }
    }
}
