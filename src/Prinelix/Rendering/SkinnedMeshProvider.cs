/*
 * Reads and writes SkinnedMeshRenderer.sharedMesh, so skinned meshes fit the same MeshProviderBase
 * interface. The renderer on the same GameObject is fetched on first access and then cached.
 */
using UnityEngine;

namespace Prinelix.Rendering
{
    [RequireComponent(typeof(SkinnedMeshRenderer))]
    public class SkinnedMeshProvider : MeshProviderBase
    {
        private SkinnedMeshRenderer skinnedMeshRenderer;

        /// <summary>
        /// Looked up once and reused by both the getter and the setter of SharedMesh.
        /// </summary>
        protected SkinnedMeshRenderer SkinnedMeshRenderer => skinnedMeshRenderer ?? (skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>());

        public override Mesh SharedMesh
        {
            get => SkinnedMeshRenderer.sharedMesh;
            set => SkinnedMeshRenderer.sharedMesh = value;
        }
    }
}
