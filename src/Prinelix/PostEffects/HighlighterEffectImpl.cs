/*
 * Registers a highlighter effect with no parameters. Its renderer copies the source to the
 * destination through pass 0 of the highlighter composite shader.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace Prinelix.PostEffects
{
	[Serializable]
	[PostProcess(typeof(HighlighterEffect), (PostProcessEvent) 3, "Highlighter", true)]
	public sealed class HighlighterSettings : PostProcessEffectSettings
	{
	}

	public sealed class HighlighterEffect : PostProcessEffectRenderer<HighlighterSettings>
	{
		public override void Render(PostProcessRenderContext context)
		{
			CommandBuffer cb = context.command;
			cb.BeginSample("HighlightingPostEffect");

			var sheet = context.propertySheets.Get(Shader.Find("BravaNia/Post Effects/Highlighter Composite"));
			// Clearing drops any values left on the sheet, which the context reuses for this
			// shader, before the blit.
			sheet.properties.Clear();
			context.command.BlitFullscreenTriangle(context.source, context.destination, sheet, 0);

			cb.EndSample("HighlightingPostEffect");
		}
	}
}
