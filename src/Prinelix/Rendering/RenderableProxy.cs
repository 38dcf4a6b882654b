/*
 * Holder for the MeshFilter and Renderer of a pooled copy of a mesh, which dynamic impostors
 * render into their texture.
 */
namespace Prinelix.Rendering
{
    using UnityEngine;

    [System.Serializable]
    public class RenderableProxy : MonoBehaviour
    {
        [SerializeField]
        private MeshFilter _meshFilter;
        [SerializeField]
        private Renderer _renderer;

        public MeshFilter MeshFilter => this._meshFilter;
        public Renderer Renderer => this._renderer;
    }
}
