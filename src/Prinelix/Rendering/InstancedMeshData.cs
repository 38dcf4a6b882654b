/*
 * Immutable value holding a mesh, its materials and per-instance matrices, handed to renderers
 * through the instanced mesh data interface. The getters return the stored arrays themselves, so
 * changing an element through them changes what every copy of the struct sees.
 */
using UnityEngine;

namespace Prinelix.Rendering
{
    [System.Serializable]
    public struct InstancedMeshData : IInstancedMeshData
    {
        private readonly Mesh _mesh;
        private readonly Material[] _materials;
        private readonly Matrix4x4[] _matrices;

        public InstancedMeshData(Mesh mesh, Material[] materials, Matrix4x4[] matrices)
        {
            _mesh = mesh;
            _materials = materials;
            _matrices = matrices;
        }

        public Mesh GetMesh()
        {
            return _mesh;
        }

        public Material[] GetMaterials()
        {
            return _materials;
        }

        public Matrix4x4[] GetMatrices()
        {
            return _matrices;
        }
    }
}
