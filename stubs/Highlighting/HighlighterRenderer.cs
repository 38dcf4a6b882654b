// Stand-in for Highlighting System: HighlighterRenderer, the base of a component that draws a renderer into the highlighting buffer.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace HighlightingSystem
{
    public class HighlighterRenderer : MonoBehaviour
    {
        /// <summary>One draw: the highlighting material, the submesh, and whether it is transparent.</summary>
        public struct Data
        {
            public Material material;
            public int submeshIndex;
            public bool transparent;
        }

        protected List<Data> data = new List<Data>();

        /// <summary>The camera the last fill was made for.</summary>
        protected Camera lastCamera;

        /// <summary>Builds the draws from the renderer's materials.</summary>
        public virtual void Initialize(Material sharedOpaqueMaterial, Shader transparentShader, bool seeThrough)
        {
            data = new List<Data>();
        }

        /// <summary>Adds the draws to the buffer; false when the renderer is gone.</summary>
        public virtual bool FillBuffer(CommandBuffer buffer, bool forceRender)
        {
            return true;
        }

        /// <summary>
        /// The material a source material is highlighted with: the shared opaque one, or (for a
        /// transparent source) a material of the transparent shader.
        /// </summary>
        protected Material GetHighlighterMaterial(Material material, Material sharedOpaqueMaterial, Shader transparentShader, bool seeThrough, out bool transparent)
        {
            transparent = material != null && transparentShader != null && material.renderQueue >= 3000;
            if (!transparent)
                return sharedOpaqueMaterial;
            return new Material(transparentShader);
        }
    }
}
