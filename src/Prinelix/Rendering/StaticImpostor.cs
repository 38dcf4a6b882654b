/*
 * Impostor whose Lod renderers are collected from its own children when the component is reset in
 * the editor, so SetRenderables ignores its input.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Prinelix.Rendering
{
    public class StaticImpostor : ImpostorBase
    {
        private void Reset()
        {
            this.Lod.Renderers = this.GetComponentsInChildren<Renderer>();
        }

        public override void SetRenderables(IEnumerable<Renderer> renderers) { }
    }
}
