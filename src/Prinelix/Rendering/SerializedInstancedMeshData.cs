/*
 * Inspector-filled form of instanced mesh data whose matrices come from a separate
 * ScriptableObject asset, so one matrix set can be referenced by several entries. GetMatrices
 * reads through that asset on each call, and both types hand out their stored arrays rather than
 * copies.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Prinelix.Rendering
{
    public struct SerializedInstancedMeshData : IInstancedMeshData
    {
        [SerializeField] private Mesh _mesh;
        [SerializeField] private Material[] _materials;
        [SerializeField] private SerializedMatricesData _matricesData;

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
            return _matricesData.Matrices;
        }
    }

    public class SerializedMatricesData : ScriptableObject
    {
        [SerializeField] private Matrix4x4 [] _matrices;

        public Matrix4x4[] Matrices => _matrices;
    }
}
