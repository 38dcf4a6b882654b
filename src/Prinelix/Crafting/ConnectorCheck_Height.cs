using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConnectorCheck_Height : ConnectorCheck
    {
        public override bool Check(Placement placement, Connector connector)
        {
            // Check that there is associated terrain below connection
            return Physics.Raycast(new Ray(placement.Position + new Vector3(0,0.01f,0), Vector3.down), 2.5f, 1 << (int)Layers.TERRAIN);
        }
    }
}
