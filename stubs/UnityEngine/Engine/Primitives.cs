// Stand-in for UnityEngine: GameObject.CreatePrimitive (added to core's partial GameObject) with simple meshes and the matching collider.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        private static Material s_DefaultMaterial;

        /// <summary>A GameObject with a MeshFilter, a MeshRenderer (default material) and the primitive's collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            Mesh mesh = PrimitiveMeshes.Build(type);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            if (s_DefaultMaterial == null) s_DefaultMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            go.AddComponent<MeshRenderer>().sharedMaterial = s_DefaultMaterial;
            switch (type)
            {
                case PrimitiveType.Sphere:
                    go.AddComponent<SphereCollider>();
                    break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder:
                    go.AddComponent<CapsuleCollider>();
                    break;
                case PrimitiveType.Cube:
                    go.AddComponent<BoxCollider>();
                    break;
                default:
                    go.AddComponent<MeshCollider>().sharedMesh = mesh;
                    break;
            }
            return go;
        }
    }

    internal static class PrimitiveMeshes
    {
        public static Mesh Build(PrimitiveType type)
        {
            var mesh = new Mesh { name = type.ToString() };
            switch (type)
            {
                case PrimitiveType.Cube: Box(mesh); break;
                // The plane is a single 10 by 10 quad of four vertices, whereas Unity's built-in
                // plane is subdivided into a grid of 10 by 10 cells.
                case PrimitiveType.Plane: Flat(mesh, 10f, true); break;
                case PrimitiveType.Quad: Flat(mesh, 1f, false); break;
                case PrimitiveType.Sphere: Round(mesh, 0.5f, 0f); break;
                case PrimitiveType.Capsule: Round(mesh, 0.5f, 0.5f); break;
                // Cylinder falls through to here and gets the same rounded capsule mesh as
                // Capsule, unlike Unity, whose cylinder has flat caps.
                default: Round(mesh, 0.5f, 0.5f); break;
            }
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        /// <summary>
        /// Box, like Round, sets no UVs, unlike Unity's cube, sphere and capsule meshes, which
        /// carry texture coordinates.
        /// </summary>
        private static void Box(Mesh mesh)
        {
            var v = new List<Vector3>();
            var t = new List<int>();
            Vector3[] n = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
            foreach (Vector3 normal in n)
            {
                Vector3 a = new Vector3(normal.y, normal.z, normal.x), b = Vector3.Cross(normal, a);
                int start = v.Count;
                v.Add((normal - a - b) * 0.5f);
                v.Add((normal - a + b) * 0.5f);
                v.Add((normal + a + b) * 0.5f);
                v.Add((normal + a - b) * 0.5f);
                t.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
            }
            mesh.vertices = v.ToArray();
            mesh.triangles = t.ToArray();
        }

        private static void Flat(Mesh mesh, float size, bool horizontal)
        {
            float h = size * 0.5f;
            mesh.vertices = horizontal
                ? new[] { new Vector3(-h, 0f, -h), new Vector3(-h, 0f, h), new Vector3(h, 0f, h), new Vector3(h, 0f, -h) }
                : new[] { new Vector3(-h, -h, 0f), new Vector3(-h, h, 0f), new Vector3(h, h, 0f), new Vector3(h, -h, 0f) };
            mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
            mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        }

        /// <summary>A coarse sphere of the radius, its halves pulled apart by stretch (capsule, cylinder).</summary>
        private static void Round(Mesh mesh, float radius, float stretch)
        {
            // 8 rings and 12 segments make a mesh far coarser than Unity's built-in sphere and
            // capsule.
            const int rings = 8, segments = 12;
            var v = new List<Vector3>();
            var t = new List<int>();
            for (int r = 0; r <= rings; r++)
            {
                float phi = Mathf.PI * r / rings;
                float y = Mathf.Cos(phi) * radius;
                float ring = Mathf.Sin(phi) * radius;
                float offset = r <= rings / 2 ? stretch : -stretch;
                for (int s = 0; s <= segments; s++)
                {
                    float theta = 2f * Mathf.PI * s / segments;
                    v.Add(new Vector3(Mathf.Cos(theta) * ring, y + offset, Mathf.Sin(theta) * ring));
                }
            }
            for (int r = 0; r < rings; r++)
                for (int s = 0; s < segments; s++)
                {
                    int a = r * (segments + 1) + s, b = a + segments + 1;
                    t.AddRange(new[] { a, b, a + 1, a + 1, b, b + 1 });
                }
            mesh.vertices = v.ToArray();
            mesh.triangles = t.ToArray();
        }
    }
}
