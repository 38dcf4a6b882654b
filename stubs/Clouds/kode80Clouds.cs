// Stand-in for kode80 Clouds: the volumetric clouds component; it holds its settings and renders nothing.
using UnityEngine;

namespace kode80.Clouds
{
    public class kode80Clouds : MonoBehaviour
    {
        public enum SubPixelSize
        {
            Sub1x1,
            Sub2x2,
            Sub4x4,
            Sub8x8,
        }

        public SubPixelSize subPixelSize = SubPixelSize.Sub2x2;
        public int maxIterations = 128;
        public Light sunLight;
        public Color cloudTopColor = Color.white;
        public Color cloudBaseColor = Color.white;
        public float sunScalar = 1f;
        public float ambientScalar = 1f;
    }
}
