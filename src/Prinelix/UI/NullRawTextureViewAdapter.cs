/*
 * A shared no-op texture adapter: Texture and Color are plain auto-properties, so writes reach no
 * RawImage.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.UI
{
    public class NullRawTextureViewAdapter : UTextureViewAdapter
    {
        public static NullRawTextureViewAdapter Instance { get; } = new NullRawTextureViewAdapter();

        public override Texture Texture
        {
            get;
            set;
        }

        public override Color Color
        {
            get;
            set;
        }
    }
}
