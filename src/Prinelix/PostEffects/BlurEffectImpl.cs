/*
 * Blurs the camera image at reduced resolution and blends the result back over the source. Render
 * first downsamples the source into a temporary texture. It then runs BlurIterations rounds of a
 * vertical and a horizontal blur, each writing into a fresh temporary texture. The last texture
 * becomes the global _BlurTex for the composite pass, which also receives the mask and the Alpha
 * fade.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace Prinelix.PostEffects
{
	[Serializable]
	public sealed class BlurModeParameter : ParameterOverride<BlurEffect.Mode> { }

	[Serializable]
	[PostProcess(typeof(BlurEffect), (PostProcessEvent) 3, "Unity/Legacy/Blur", true)]
	public sealed class BlurSettings : PostProcessEffectSettings
	{
		public IntParameter Downsample = new IntParameter { value = 1 };
		public BlurModeParameter Mode = new BlurModeParameter();
		public IntParameter BlurIterations = new IntParameter { value = 1 };
		public FloatParameter BlurSize = new FloatParameter {value = 3f};
		public FloatParameter Alpha = new FloatParameter {value = 0f};
		public TextureParameter BlurMask = new TextureParameter();
	}

	public sealed class BlurEffect : PostProcessEffectRenderer<BlurSettings>
	{
		/// <summary>
		/// These values are shader pass indices; SgxGaussian shifts the two blur passes by 2, to 3
		/// and 4.
		/// </summary>
		public enum Pass
		{
			Downsample = 0,
			BlurVertical = 1,
			BlurHorizontal = 2,
			Composite = 5,
		}

		public enum Mode
		{
			StandardGaussian,
			SgxGaussian,
		}

		public override void Render(PostProcessRenderContext context)
		{
			var cb = context.command;
			cb.BeginSample("BlurPostEffect");

			int divider = settings.Downsample;
			int blurIterations = settings.BlurIterations;
			float blurSpread = settings.BlurSize;

			// Downsample 1 gives a factor of 0.5 and turns a 1920×1080 target into 960×540. The
			// default BlurSize of 3 then gives offsets of ±1.5.
			float widthMod = 1.0f / (1.0f * (1 << divider));

			int rtW = context.width >> divider;
			int rtH = context.height >> divider;

			// Apply blur
			var sheet = context.propertySheets.Get(Shader.Find("BravaNia/Post Effects/Blur"));
			sheet.properties.Clear();
			sheet.properties.SetVector("_Parameter", new Vector4(blurSpread * widthMod, -blurSpread * widthMod, 0.0f, 0.0f));
			// A missing mask falls back to the built-in black texture.
			sheet.properties.SetTexture("_MaskTex", settings.BlurMask.value ?? Texture2D.blackTexture);
			sheet.properties.SetFloat("_Fade", settings.Alpha);

			// downsample
			int rt = Shader.PropertyToID("_BlurPostProcessEffect");
			cb.GetTemporaryRT(rt, rtW, rtH, 0, FilterMode.Bilinear);
			cb.BlitFullscreenTriangle(context.source, rt, sheet, (int) Pass.Downsample);

			int passOffs = settings.Mode.value == Mode.SgxGaussian ? 2 : 0;
			int blurrgImageRenderCounter = 0;
			
			// With zero iterations, the downsampled texture itself is composited.
			for (int i = 0; i < blurIterations; i++)
			{
				// Each round widens the offset by its index: with a base of ±1.5, round 1 uses
				// ±2.5.
				float iterationOffs = (i * 1.0f);
				sheet.properties.SetVector("_Parameter", new Vector4(blurSpread * widthMod + iterationOffs, -blurSpread * widthMod - iterationOffs, 0.0f, 0.0f));

				// vertical blur
				int rt2 = Shader.PropertyToID("_BlurPostProcessEffect" + (blurrgImageRenderCounter++));
				cb.GetTemporaryRT(rt2, rtW, rtH, 0, FilterMode.Bilinear);
				cb.BlitFullscreenTriangle(rt, rt2, sheet, (int) Pass.BlurVertical + passOffs);
				cb.ReleaseTemporaryRT(rt);
				rt = rt2;

				// horizontal blur
				rt2 = Shader.PropertyToID("_BlurPostProcessEffect" + (blurrgImageRenderCounter++));
				cb.GetTemporaryRT(rt2, rtW, rtH, 0, FilterMode.Bilinear);
				cb.BlitFullscreenTriangle(rt, rt2, sheet, (int) Pass.BlurHorizontal + passOffs);
				cb.ReleaseTemporaryRT(rt);
				rt = rt2;
			}

			cb.SetGlobalTexture("_BlurTex", rt);
			cb.BlitFullscreenTriangle(context.source, context.destination, sheet, (int) Pass.Composite);
			cb.ReleaseTemporaryRT(rt);

			cb.EndSample("BlurPostEffect");
		}
	}
}
