// The game's map preview textures: the part of Map that builds them on the main thread once a map has been read.
using UnityEngine;

namespace Prinelix.Terrain
{
    public partial class Map
    {
        /// <summary>
        /// Builds the small preview from the heightmap and the large one from the preview image
        /// bytes. Textures can only be made on the main thread, so a map read on another thread
        /// calls this afterwards.
        /// </summary>
        public void CreateTextures()
        {
            if (EditorData == null)
                return;

            if (HeightmapData != null && HeightmapData.Length > 0)
            {
                EditorData.SmallPreviewImage = MapTools.CreateHeightmapTexture(HeightmapData);
            }

            byte[] bytes = EditorData.LargePreviewImageBytes;
            if (bytes != null && bytes.Length > 0)
            {
                Texture2D texture = new Texture2D(2, 2);
                if (texture.LoadImage(bytes))
                {
                    EditorData.LargePreviewImage = texture;
                }
            }
        }
    }
}
