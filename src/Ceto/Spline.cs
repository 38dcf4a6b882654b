using UnityEngine;

namespace Ceto
{
    public enum DEPTH_MODE
    {
        USE_OCEAN_DEPTH_PASS, //alternative method that renders the ocean depth on a different pass.
        USE_DEPTH_BUFFER, //request the depth texture and reconstructs ocean depth.
    }

    /// <summary>
    /// Each name gives the grid size and where the transform runs; 256 and 512 exist only as GPU
    /// options.
    /// </summary>
    public enum FOURIER_SIZE
    {
        LOW_32_CPU,
        LOW_32_GPU,
        MEDIUM_64_CPU,
        MEDIUM_64_GPU,
        HIGH_128_CPU,
        HIGH_128_GPU,
        ULTRA_256_GPU,
        EXTREME_512_GPU,
    }

    /// <summary>
    /// Mesh grid group count setting, from SINGLE up to EXTREME.
    /// </summary>
    public enum GRID_GROUPS
    {
        SINGLE,
        LOW,
        MEDIUM,
        HIGH,
        EXTREME,
    }
    /// <summary>
    /// Falloff curve for in-scattering: linear, exponential or squared exponential.
    /// </summary>
    public enum INSCATTER_MODE
    {
        LINEAR,
        EXP,
        EXP2,
    }
    /// <summary>
    /// Pairs an overlay with u and v coordinates from a query.
    /// </summary>
    public struct QueryableOverlayResult
    {
        public WaveOverlay overlay;
        public float u;
        public float v;
    }


    /// <summary>
    /// Ocean mesh resolution levels, numbered 0 to 4 from lowest.
    /// </summary>
    public enum MESH_RESOLUTION
    {
        LOW,
        MEDIUM,
        HIGH,
        ULTRA,
        EXTREME,
    }

    /// <summary>
    /// How overlapping overlays combine: summed, or the larger value kept, matching the ADD and MAX
    /// passes below.
    /// </summary>
    public enum OVERLAY_BLEND_MODE
    {
        ADD,
        MAX,
    }

    public enum OVERLAY_MAP_SIZE
    {
        DOUBLE,
        FULL_HALF,
        FULL,
        HALF,
        QUARTER,
    }

    public enum OVERLAY_MASK_MODE
    {
        WAVES,
        OVERLAY,
        WAVES_AND_OVERLAY,
        WAVES_AND_OVERLAY_BLEND,
    }

    public enum OVERLAY_PASS
    {
        //additive, renders mask in r channel and height in g channel, additive
        HEIGHT_ADD,
        //additive, renders mask in r channel, normal in gb.  normalized in the b/a channel
        NORMAL_ADD,
        //additive, renders mask in r channel and foam amount in g, accumulates biased foam in b channel
        FOAM_ADD,
        //render the clip in r channel additivly.
        CLIP_ADD,
        //render mask in r channel, height in g channel using max.
        HEIGHT_MAX,
        //render mask in r channel, foam cut in g channel using max.
        FOAM_MAX
    }

    public enum QUERY_MODE
    {
        POSITION,	//I assume vectors containing world position
        DISPLACEMENT, //I assume vectors containing world position, then I displace all the points by the waves. 
        CLIP_TEST // I assume vectors containing world position, Then tell you through the valid param which points are clipped.
    }

    /// <summary>
    /// Reflection render resolution as a fraction of full size.
    /// </summary>
    public enum REFLECTION_RESOLUTION
    {
        FULL,
        HALF,
        QUARTER,
    }

    /// <summary>
    /// Refraction render resolution as a fraction of full size.
    /// </summary>
    public enum REFRACTION_RESOLUTION
    {
        FULL,
        HALF,
        QUARTER
    }

    public enum SPECTRUM_DISTRIBUTION
    {
        LINEAR,
        GAUSSIAN,
    }

    /// <summary>
    /// Built-in spectrum models, plus CUSTOM for one not listed.
    /// </summary>
    public enum SPECTRUM_TYPE
    {
        UNIFIED,
        PHILLIPS,
        UNIFIED_PHILLIPS,
        CUSTOM,
    }

    /// <summary>
    /// Explicit int base; values are 0, 1 and 2 in declaration order.
    /// </summary>
    public enum UNDERWATER_MODE : int
    {
        ABOVE_ONLY,
        ABOVE_AND_BELOW,
        BELOW_ONLY
    }

    /// <summary>
    /// Supplies the time value the ocean reads as Now.
    /// </summary>
    public interface IOceanTime
    {
        float Now { get; }
    }

    /// <summary>
    /// Samples overlays to answer the given WaveQuery.
    /// </summary>
    public interface IOverlaySampler
    {
        void QueryWaves(WaveQuery query);
    }

    public interface IProjection
    {
        void UpdateProjection(Camera cam, CameraData data);

        bool IsDouble { get; }

        bool IsFlipped { get; }

        bool TightFit { get; set; }
    }

    /// <summary>
    /// Returns the spectrum value at the point (kx, ky).
    /// </summary>
    public interface ISpectrum
    {
        float Spectrum(float kx, float ky);
    }
}
