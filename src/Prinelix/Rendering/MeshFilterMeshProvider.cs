/*
 * Reads and writes the shared mesh of the MeshFilter on the same GameObject. GetComponent is
 * called on first access and the result is cached for later calls.
 */
using UnityEngine;

namespace Prinelix.Rendering
{
    [RequireComponent(typeof(MeshFilter))]
    public class MeshFilterMeshProvider : MeshProviderBase
    {
        private MeshFilter meshFilter;

        protected MeshFilter MeshFilter => meshFilter ?? (meshFilter = GetComponent<MeshFilter>());

        public override Mesh SharedMesh
        {
            get => MeshFilter.sharedMesh;
            set => MeshFilter.sharedMesh = value;
        }
    }
}
