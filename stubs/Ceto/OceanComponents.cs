// Stand-in for Ceto (ocean): the ocean's components (spectrum, grid, underwater) that hold their settings and draw nothing.
using UnityEngine;

namespace Ceto
{
    public class WaveSpectrum : MonoBehaviour
    {
        public FOURIER_SIZE fourierSize = FOURIER_SIZE.MEDIUM_64_CPU;
        public bool disableDisplacements;
        public bool disableReadBack;
        public bool disableFoam;
        public float waveAge = 0.64f;
        public float windSpeed = 8f;
        public float foamAmount = 1f;

        /// <summary>False: a new sea condition is never being built in the background.</summary>
        public bool IsCreatingNewCondition => false;
    }

    public class ProjectedGrid : MonoBehaviour
    {
        public MESH_RESOLUTION resolution = MESH_RESOLUTION.HIGH;
    }

    [System.Serializable]
    public class AbsorptionModifier
    {
        public Color tint = Color.white;
    }

    [System.Serializable]
    public class InscatterModifier
    {
        public Color color = Color.white;
    }

    public class UnderWater : MonoBehaviour
    {
        public AbsorptionModifier aboveAbsorptionModifier = new AbsorptionModifier();
        public InscatterModifier aboveInscatterModifier = new InscatterModifier();
    }

    /// <summary>The per-camera data of the ocean renderer.</summary>
    public class CameraData
    {
    }
}
