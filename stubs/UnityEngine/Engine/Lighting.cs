// Stand-in for UnityEngine lights and scene render state: Light, ReflectionProbe, Projector, LODGroup, RenderSettings, QualitySettings (held, nothing lit).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum ShadowProjection { CloseFit = 0, StableFit = 1 }

    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public enum SkinWeights { None = 0, OneBone = 1, TwoBones = 2, FourBones = 4, Unlimited = 255 }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float shadowStrength { get; set; } = 1f;
    }

    public class ReflectionProbe : Behaviour
    {
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
    }

    public class Projector : Behaviour
    {
    }

    public class LODGroup : Component
    {
        /// <summary>The level shown, forced (-1: chosen by distance); nothing is drawn either way.</summary>
        public void ForceLOD(int index) { }
    }

    public static class RenderSettings
    {
        static RenderSettings()
        {
            StaticState.Track(typeof(RenderSettings));
        }

        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color ambientSkyColor { get => ambientLight; set => ambientLight = value; }
        public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);
        public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
        public static float ambientIntensity { get; set; } = 1f;
        public static Light sun { get; set; }
    }

    public static class QualitySettings
    {
        private static int s_Level = 5;
        /// <summary>
        /// Fixed names here, unlike Unity, which lists the levels set up in the project.
        /// </summary>
        private static readonly string[] s_Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        static QualitySettings()
        {
            StaticState.Track(typeof(QualitySettings));
            EngineLoop.Resetting += () => s_Level = 5;
        }

        public static string[] names => (string[])s_Names.Clone();

        /// <summary>
        /// Only the index is stored; the other QualitySettings keep their values, unlike Unity,
        /// where switching level applies that level's settings.
        /// </summary>
        public static void SetQualityLevel(int index)
        {
            s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
        }

        public static int pixelLightCount { get; set; } = 4;
        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
        public static int shadowCascades { get; set; } = 4;
        public static float shadowDistance { get; set; } = 150f;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
        public static float shadowCascade2Split { get; set; } = 1f / 3f;
        public static Vector3 shadowCascade4Split { get; set; } = new Vector3(0.067f, 0.2f, 0.467f);
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static float lodBias { get; set; } = 2f;
        public static int maximumLODLevel { get; set; }
        public static int particleRaycastBudget { get; set; } = 4096;
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static bool realtimeReflectionProbes { get; set; } = true;
        public static bool billboardsFaceCameraPosition { get; set; } = true;
        public static SkinWeights skinWeights { get; set; } = SkinWeights.FourBones;
    }
}
