/*
 * Connector check that rejects a placement at or below the wave height Ocean.Instance.QueryWaves
 * gives at its x,z position, unless underwater placement is allowed, in which case it passes.
 */
using Ceto;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConnectorCheck_Underwater : ConnectorCheck
    {
        [SerializeField] private bool AllowedUnderwater = false;
        
        public override bool Check(Placement placement, Connector connector)
        {
            if (!AllowedUnderwater)
            {
                float waveHeightAt = Ceto.Ocean.Instance.QueryWaves(placement.Position.x, placement.Position.z);
                return placement.Position.y > waveHeightAt;
            }
            return base.Check(placement, connector);
        }
    }
}
