/*
 * Reports whether any construction or raft construction lies within the given distance of the
 * ghost's position.
 */
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class DefaultConstructingProximityCheck : IConstructingProximityCheck
    {
        public bool CheckProximity(Constructing constructing, Transform ghost, float distance)
        {
            var constructions = PrinelixPhysics.GetComponentsInSphere<Constructing>(ghost.position, distance, 1 << Layers.CONSTRUCTIONS | 1 << Layers.CONSTRUCTIONS_RAFTS);
            
            // When snapped, only constructions from a structure other than the snapped one count;
            // with nothing snapped, any hit in the sphere counts.
            if (constructing.SnappedConnector)
            {
                for (int i = 0; i < constructions.Count; i++)
                {
                    Constructing conStr = constructions[i];
                    
                    if (constructing.SnappedConnector.Constructing.Structure != conStr.Structure)
                    {
                        return true;
                    }
                }
            }
            else
            {
                return constructions.Count > 0;
            }
            
            // Also reached when every nearby piece belongs to the snapped structure.
            return false;
        }
    }
}
