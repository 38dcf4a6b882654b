// The game's sun shafts post effect: light streaks from the sun (or, for SunshaftsEffect2, the moon) blurred radially over the bright sky.
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace Prinelix.PostEffects
{
    /// <summary>
    /// Finds the light of the scene's sun on screen, masks the sky around it at reduced
    /// resolution, blurs the mask towards that point BlurIterations times and adds it back over
    /// the image with Intensity. Nothing is added while the light is behind the camera.
    /// </summary>
    public class SunshaftsEffect : PostProcessEffectRenderer<SunshaftsSettings>
    {
        private enum Pass
        {
            Mask = 0,
            RadialBlur = 1,
            Composite = 2
        }

        public override void Render(PostProcessRenderContext context)
        {
            CommandBuffer cb = context.command;
            cb.BeginSample("SunshaftsPostEffect");

            Camera camera = Camera.main;
            Light sun = RenderSettings.sun;
            Vector3 viewportPoint = new Vector3(0.5f, 0.5f, -1f);
            if (camera != null && sun != null)
            {
                viewportPoint = camera.WorldToViewportPoint(camera.transform.position - sun.transform.forward * camera.farClipPlane);
            }

            if (viewportPoint.z < 0f)
            {
                // The light is behind the camera: the image passes through unchanged.
                cb.BlitFullscreenTriangle(context.source, context.destination);
                cb.EndSample("SunshaftsPostEffect");
                return;
            }

            int divider = Mathf.Max(1, (int)settings.Downsampling);
            int rtW = context.width / divider;
            int rtH = context.height / divider;
            float radius = settings.BlurRadius / 768f;

            PropertySheet sheet = context.propertySheets.Get(Shader.Find("BravaNia/Post Effects/Sunshafts"));
            sheet.properties.SetVector("_SunPosition", new Vector4(viewportPoint.x, viewportPoint.y, viewportPoint.z, settings.DistanceFalloff));
            sheet.properties.SetFloat("_Intensity", settings.Intensity);

            int maskA = Shader.PropertyToID("_SunshaftsMaskA");
            int maskB = Shader.PropertyToID("_SunshaftsMaskB");
            cb.GetTemporaryRT(maskA, rtW, rtH, 0, FilterMode.Bilinear);
            cb.GetTemporaryRT(maskB, rtW, rtH, 0, FilterMode.Bilinear);

            cb.BlitFullscreenTriangle(context.source, maskA, sheet, (int)Pass.Mask);

            for (int i = 0; i < settings.BlurIterations; i++)
            {
                // Each iteration blurs twice, widening the radius, so the streaks grow longer.
                float offset = radius * ((i * 2f) + 1f) * 6f;
                sheet.properties.SetVector("_BlurRadius", new Vector4(offset, offset, 0f, 0f));
                cb.BlitFullscreenTriangle(maskA, maskB, sheet, (int)Pass.RadialBlur);

                offset = radius * ((i * 2f) + 2f) * 6f;
                sheet.properties.SetVector("_BlurRadius", new Vector4(offset, offset, 0f, 0f));
                cb.BlitFullscreenTriangle(maskB, maskA, sheet, (int)Pass.RadialBlur);
            }

            cb.SetGlobalTexture("_SunshaftsTex", maskA);
            cb.BlitFullscreenTriangle(context.source, context.destination, sheet, (int)Pass.Composite);

            cb.ReleaseTemporaryRT(maskA);
            cb.ReleaseTemporaryRT(maskB);
            cb.EndSample("SunshaftsPostEffect");
        }
    }
}
