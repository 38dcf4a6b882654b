using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Floor connectors need a foundation roughly 3 units below; other types pass.
    /// </summary>
    public class ConnectorCheck_FoundationBelow : ConnectorCheck
    {
        public override bool Check(Placement placement, Connector connector)
        {
            // Check connector is really assigned
            if (!connector)
            {
                return false;
            }

            // Don't care if the connector isn't a floor
            if (connector.Type != ConnectorType.FLOOR)
            {
                return true;
            }

            // Check there is a foundation below
            return PrinelixPhysics.CheckComponentInSphere<Construction_FOUNDATION>(connector.transform.position + (Vector3.down * 3.0f), 0.6f, 1 << (int)Layers.CONSTRUCTIONS);
        }
    }
}
