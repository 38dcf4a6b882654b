// Stand-in for SSAO Pro: the ambient occlusion image effect; it holds its settings and renders nothing.
using UnityEngine;

public class SSAOPro : MonoBehaviour
{
    public enum SampleCount
    {
        VeryLow,
        Low,
        Medium,
        High,
        Ultra,
    }

    public enum BlurMode
    {
        None,
        Gaussian,
        HighQualityBilateral,
    }

    public SampleCount Samples = SampleCount.Medium;
    public int Downsampling = 1;
    public BlurMode Blur = BlurMode.None;
}
