/*
 * Base texture adapter that caches the TTexture component on its GameObject and leaves Texture and
 * Color to subclasses.
 */
using UnityEngine;

namespace Prinelix.UI {
    public abstract class TextureViewAdapterBase<TTexture>: ViewAdapterBase, ITextureViewAdapter
        where TTexture : MonoBehaviour {
        private TTexture _rawImage;

        protected TTexture RawImage {
            get {
                if (_rawImage == null) {
                    _rawImage = GetComponent<TTexture>();
                }
                return _rawImage;
            }
        }
        public override bool Enabled {
            get { return RawImage.enabled; }
            // Toggles the component only, so a disabled texture is not drawn while its GameObject
            // stays active.
            set { RawImage.enabled = value; }
        }

        Transform IViewAdapter.transform { get { return base.transform; } }

        public abstract Texture Texture { get; set; }
        public abstract Color Color { get; set; }
    }
}
