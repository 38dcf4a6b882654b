/*
 * A set of renderers that switch on and off together, with the distance up to which they are
 * shown. Crossfade writes a fade value into each renderer's property block. A single static
 * MaterialPropertyBlock, created on first use, is shared by every Lod.
 */
namespace Prinelix.Rendering
{
    using UnityEngine;

    [System.Serializable]
    public class Lod
    {
        /// <summary>
        /// Shared by all Lods. Crossfade reads each renderer's own block into it first, so other
        /// per-renderer values are carried over.
        /// </summary>
        private static MaterialPropertyBlock _PropertyBlock;

        public int CullingDistance;
        public Renderer[] Renderers;

        private bool _active;

        protected MaterialPropertyBlock PropertyBlock
        {
            get
            {
                return _PropertyBlock ?? (_PropertyBlock = new MaterialPropertyBlock());
            }
        }
        public bool Active => this._active;
        public bool IsImpostor { get; set; }

        public void SetActive(bool active)
        {
            this._active = active;
            // With Renderers null, the lifted comparison is false and the loop is skipped.
            for (var i = 0; i < this.Renderers?.Length; i++)
                this.Renderers[i].enabled = this._active;
        }

        public void Crossfade(float value)
        {
            for (var i = 0; i < this.Renderers?.Length; i++)
            {
                var renderer = this.Renderers[i];
                renderer.GetPropertyBlock(this.PropertyBlock);
                this.PropertyBlock.SetFloat("Prinelix_LODFade", value);
                renderer.SetPropertyBlock(_PropertyBlock);
            }
        }
    }
}
