// Stand-in for Ceto (ocean): the Ocean component, a flat sea at its level (0 unless set) with no waves.
using UnityEngine;

namespace Ceto
{
    public class Ocean : MonoBehaviour
    {
        /// <summary>The live ocean, or null.</summary>
        public static Ocean Instance { get; private set; }

        /// <summary>The height of the sea surface.</summary>
        public float level = 0f;
        public float windDir;
        public float foamIntensity = 1f;
        public GameObject m_sun;

        public WaveSpectrum Spectrum => GetComponent<WaveSpectrum>();
        public ProjectedGrid Grid => GetComponent<ProjectedGrid>();
        public UnderWater UnderWater => GetComponent<UnderWater>();

        private void Awake()
        {
            if (Instance == null)
                Instance = this;

            // As the ocean prefab does, the ocean comes with its spectrum, grid and underwater components.
            if (GetComponent<WaveSpectrum>() == null)
                gameObject.AddComponent<WaveSpectrum>();
            if (GetComponent<ProjectedGrid>() == null)
                gameObject.AddComponent<ProjectedGrid>();
            if (GetComponent<UnderWater>() == null)
                gameObject.AddComponent<UnderWater>();
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        /// <summary>The sea height at (x, z): the level, as the sea is flat.</summary>
        public float QueryWaves(float x, float z)
        {
            return level;
        }

        /// <summary>Answers the query: the height is the level.</summary>
        public void QueryWaves(WaveQuery query)
        {
            if (query == null)
                return;
            query.result.height = level;
        }

        /// <summary>The largest wave displacement: none on a flat sea.</summary>
        public float FindMaxDisplacement(bool inculdeOverlays)
        {
            return 0f;
        }
    }
}
