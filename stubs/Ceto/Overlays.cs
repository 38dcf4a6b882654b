// Stand-in for Ceto (ocean): wave overlays (AddWaveOverlay and its textures), which hold their settings; the flat sea ignores them.
using UnityEngine;

namespace Ceto
{
    /// <summary>
    /// An empty class in this stub, while Ceto's WaveOverlay holds an overlay's placement, size and
    /// textures.
    /// </summary>
    public class WaveOverlay
    {
    }

    public class OverlayHeightTexture
    {
        public Texture tex;
        public Texture mask;
        public float alpha = 1f;
        public float maskAlpha = 1f;
        public OVERLAY_MASK_MODE maskMode;
    }

    public class OverlayNormalTexture
    {
        public Texture tex;
        public Texture mask;
        public float alpha = 1f;
        public float maskAlpha = 1f;
        public OVERLAY_MASK_MODE maskMode;
    }

    public class OverlayFoamTexture
    {
        public Texture tex;
        public Texture mask;
        public float alpha = 1f;
        public OVERLAY_MASK_MODE maskMode;
    }

    public class OverlayClipTexture
    {
        public Texture tex;
        public bool ignoreQuerys;
    }

    public class AddWaveOverlay : MonoBehaviour
    {
        public float width = 10f;
        public float height = 10f;
        public OverlayHeightTexture heightTexture = new OverlayHeightTexture();
        public OverlayNormalTexture normalTexture = new OverlayNormalTexture();
        public OverlayFoamTexture foamTexture = new OverlayFoamTexture();
        public OverlayClipTexture clipTexture = new OverlayClipTexture();
    }
}
