/*
 * Declares the atmospheric fog settings with their defaults. It renders them as one fullscreen
 * pass that feeds the shader the reciprocals of height and start distance.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace Prinelix.PostEffects
{
	[Serializable]
	[PostProcess(typeof(AtmosphericFogEffect), PostProcessEvent.BeforeTransparent, "BravaNia/Atmospheric Fog", true)]
	public sealed class AtmosphericFogSettings : PostProcessEffectSettings
	{
		public FloatParameter Height = new FloatParameter { value = 80f };
		public FloatParameter StartDistance = new FloatParameter { value = 200f };
	}

	public class AtmosphericFogEffect : PostProcessEffectRenderer<AtmosphericFogSettings>
	{
		public override void Render(PostProcessRenderContext context)
		{
			CommandBuffer cb = context.command;
			cb.BeginSample("AtmosphericFogPostEffect");
			PropertySheet sheet = context.propertySheets.Get(Shader.Find("BravaNia/Post Effects/Atmospheric Fog"));
			// The defaults give 1/80 = 0.0125 and 1/200 = 0.005. A zero value, or a negative start
			// distance clamped to zero, gives positive infinity.
			sheet.properties.SetFloat("_Height", 1f / settings.Height);
			sheet.properties.SetFloat("_StartDistance", 1f / Mathf.Max(settings.StartDistance, 0f));


			cb.BlitFullscreenQuad(context.source, context.destination, sheet, 0, false);

			cb.EndSample("AtmosphericFogPostEffect");
		}
	}
}
