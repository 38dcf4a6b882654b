// The start: the pieces of a shelter as their prefab files hold them: a foundation with a wall connector on its front edge,
// a wall (a panel) that snaps to it, and the structure that holds the pieces placed together; a bed.
using System.Linq;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;

namespace Host
{
    public static partial class WorldPrefabs
    {
        static partial void Buildings()
        {
            // The project's physics settings: the connectors' layers touch no layer (only the builder's queries find them).
            for (int layer = 0; layer < 32; layer++)
            {
                Physics.IgnoreLayerCollision(Layers.CONNECTOR_FOUNDATION, layer);
                Physics.IgnoreLayerCollision(Layers.CONNECTOR_PANEL, layer);
            }
            var structure = Listed<Construction_STRUCTURE>(Path("Building/STRUCTURE"), 17311, typeof(Rigidbody));
            structure.GetComponent<Rigidbody>().isKinematic = true;
            // A foundation of 3 x 0.5 x 3 m, placed on the ground where it is aimed; a wall snaps to the connector on its edge toward the builder.
            var foundation = Piece<Construction_FOUNDATION>("Building/FOUNDATION", 17312, InteractiveType.BUILDING_FOUNDATION, structure, new Vector3(3, 0.5f, 3), true);
            foundation.Set("_placementModifiers", new Prinelix.Crafting.PlacementModifier[] { foundation.gameObject.AddComponent<PlacementModifier_SnapToTerrain>().Set("_layermask", (LayerMask)(1 << Layers.TERRAIN)) });
            var connector = Child(foundation.transform, "WallConnector");
            connector.localPosition = new Vector3(0, 0.5f, -1.5f);
            connector.gameObject.layer = Layers.CONNECTOR_PANEL;
            var sphere = connector.gameObject.AddComponent<SphereCollider>();
            sphere.radius = Constructing.CONNECTOR_PANEL_DIAMTER / 2;
            sphere.isTrigger = true;
            foundation.Set("_myConnectors", new[] { connector.gameObject.AddComponent<Connector>().Set("_constructing", (Constructing)foundation).Set("_type", ConnectorType.WALL).Set("_isValid", true) });
            // A wall of 3 x 3 x 0.3 m stands only on a foundation's wall connector.
            var wall = Piece<Construction_PANEL>("Building/WALL", 17313, InteractiveType.BUILDING_WALL, structure, new Vector3(3, 3, 0.3f), false)
                .Set("_connectorLayerMask", (LayerMask)(1 << Layers.CONNECTOR_PANEL));
            wall.Set("_myConnectors", new Connector[0]);
            wall.GetComponent<Connector>().Set("_type", ConnectorType.WALL);
            // A bed of 2 x 0.5 x 1 m, placed on the ground where it is aimed and used there (E): sleep or save.
            var bed = Body<ConstructionObject_BED>("Building/BED", 17314, InteractiveType.CRAFTING_BED_SHELTER, body: false).Set("_canInteract", true)
                .Set("_colliderType", GhostCollider.ColliderType.Universal).Set("_canPlace", true);
            bed.GetComponent<BoxCollider>().size = new Vector3(2, 0.5f, 1);
            bed.Set("_placementModifiers", new Prinelix.Crafting.PlacementModifier[] { bed.gameObject.AddComponent<PlacementModifier_SnapToTerrain>().Set("_layermask", (LayerMask)(1 << Layers.TERRAIN)) });
            SceneWiring.Get<Renderer>(bed, "_ghostRenderer").sharedMaterial = new Material((Shader)null);
        }

        /// <summary>A construction of that crafting type on the constructions' layer, with its box collider, its own connector,
        /// the structure it starts, full health and a blank ghost.</summary>
        static T Piece<T>(string name, uint id, InteractiveType type, Construction_STRUCTURE structure, Vector3 size, bool canPlace) where T : Constructing
        {
            T piece = Body<T>(name, id, type, body: false, more: typeof(Connector));
            piece.gameObject.layer = Layers.CONSTRUCTIONS;
            var box = piece.GetComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0, size.y / 2, 0);
            piece.MaximumHealthPoints = piece.HealthPoints = 100;
            SceneWiring.Get<Renderer>(piece, "_ghostRenderer").sharedMaterial = new Material((Shader)null);
            return piece.Set("_colliderType", GhostCollider.ColliderType.Universal).Set("_canPlace", canPlace).Set("_colliders", new Collider[] { box })
                .Set("_structurePrefab", structure.gameObject);
        }
    }
}
