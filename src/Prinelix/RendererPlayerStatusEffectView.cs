/*
 * Writes a status-effect value into a named float property of the renderer's shared material, so
 * every renderer using that material shows the change.
 */
using UnityEngine;

namespace Prinelix
{
    public class RendererPlayerStatusEffectView : PlayerStatusEffectViewBase
    {
        [SerializeField]
        private Renderer _renderer;

        [SerializeField]
        private string _shaderVariableName;

        public override void DoEffect(float value)
        {
            this._renderer.sharedMaterial.SetFloat(this._shaderVariableName, value);
        }
    }
}
