/*
 * Base placement check that ConnectTo runs per component; it always passes.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConnectorCheck : MonoBehaviour
    {
        public virtual bool Check(Placement placement, Connector connector = null)
        {
            return true;
        }
    }
}
