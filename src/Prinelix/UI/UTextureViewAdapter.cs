/*
 * Wraps a RawImage, passing Texture and Color straight through. It draws any Texture rather than a
 * Sprite.
 */
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    [RequireComponent(typeof(RawImage))]
    public class UTextureViewAdapter : TextureViewAdapterBase<RawImage>
    {
        public override Texture Texture
        {
            get
            {
                return RawImage.texture;
            }
            set
            {
                RawImage.texture = value;
            }
        }

        public override Color Color
        {
            get
            {
                return RawImage.color;
            }
            set
            {
                // The color multiplies the texture's pixels, so white shows the texture unchanged.
                RawImage.color = value;
            }
        }
    }
}
