/*
 * Floor construction built on the foundation type. It finds connectors on the foundation and panel
 * layers within its colliders. A placement is accepted when a foundation with more than one wall
 * supports it, either directly or through a neighbouring floor that stands over one. Its proximity
 * distance cancels the foundation's +0.30 adjustment.
 */
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_FLOOR : Construction_FOUNDATION, IHaveAttribute
    {
        protected override void Awake()
        {
            base.Awake();
            // Undoes the +0.30 added by Construction_FOUNDATION.Awake, leaving the value set by
            // Constructing.
            ProximityDistance -= 0.30f;
        }

        protected override System.Collections.Generic.IList<Connector> GetConnectorsAtPlacement()
        {
            // The layer mask combines both connector layers.
            return PrinelixPhysics.GetComponentsInBounds<Connector>(Colliders, 1 << Layers.CONNECTOR_FOUNDATION | 1 << Layers.CONNECTOR_PANEL);
        }

        protected override bool CheckPlacementIsSupported(System.Collections.Generic.IList<Connector> connectors)
        {
            foreach (Connector connector in connectors)
            {
                Construction_FOUNDATION foundation = connector.Constructing as Construction_FOUNDATION;
                // Together these two checks accept any foundation with more than one wall, whether
                // or not it is a floor.
                if (foundation != null && foundation.Walls > 1 && foundation as Construction_FLOOR)
                    return true;
                if (foundation != null && foundation.Walls > 1 && !(foundation as Construction_FLOOR))
                    return true;
            }
            return CheckSupportingNeighbors();
        }
        /// <summary>
        /// For each of its own FLOOR connectors, finds floors within 0.30 units and casts a ray 3
        /// units down from each floor's geometry center, looking for a foundation with more than
        /// one wall.
        /// </summary>
        private bool CheckSupportingNeighbors()
        {
            foreach (Connector connector in MyConnectors)
            {
                if (connector.Type == ConnectorType.FLOOR)
                {
                    var floorHits =
                        PrinelixPhysics.GetComponentsInSphere<Construction_FLOOR>(connector.transform.position, 0.30f, 1 << Layers.CONSTRUCTIONS);

                    foreach (Construction_FLOOR floor in floorHits)
                    {
                        Construction_FOUNDATION foundation =
                            PrinelixPhysics.GetComponentRaycastAll<Construction_FOUNDATION>(new Ray(floor.GeometryCenter.position, Vector3.down),
                            3, 1 << Layers.CONSTRUCTIONS);

                        if (foundation != null && foundation.Walls > 1)
                            return true;
                    }
                }
            }
            return false;
        }

        public override void Damage(float damage, IBase damager)
        {
            base.Damage(damage, damager);
        }
    }
}
