/*
 * Adapts the instanced mesh renderer to the highlighting system: Initialize builds one highlight
 * material per source material, pairing each material index with the same submesh index, and
 * FillBuffer adds one draw per entry to the highlight command buffer. Initialize must run after
 * the instanced renderer has data, since it reads that data's materials.
 */
using Prinelix.PostEffects;
using HighlightingSystem;
using UnityEngine;

namespace Prinelix.Rendering
{
    public class InstancedMeshHighlighterRenderer : HighlighterRenderer
    {
        [SerializeField] private InstancedMeshRenderer _renderer;

        public override void Initialize(Material sharedOpaqueMaterial, Shader transparentShader, bool seeThrough)
        {
            this.data = new System.Collections.Generic.List<Data>();
            Material[] materials = _renderer.Data.GetMaterials();
            for (int i = 0; i < materials.Length; i++)
            {
                Material material = materials[i];
                Data d = new Data();
                d.material = GetHighlighterMaterial(material, sharedOpaqueMaterial, transparentShader, seeThrough, out d.transparent);
                d.submeshIndex = i;
                this.data.Add(d);
            }
        }

        public override bool FillBuffer(UnityEngine.Rendering.CommandBuffer buffer, bool forceRender)
        {
            if (HighlightingBase.IsHighlightingCamera(Camera.current))
                this.lastCamera = Camera.current;

            // Start rendering or continue, if camera is highlighting camera or rendering is forced
            if (lastCamera == Camera.current || forceRender)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    var d = data[i];
                    buffer.DrawRenderer(_renderer, d.material, d.submeshIndex);
                }
            }

            // Cleared after each call, so a later call draws only when the current camera is again
            // a highlighting camera or rendering is forced.
            lastCamera = null;
            return true;
        }


    }
}
