/*
 * Converts between 257 by 257 height arrays and grayscale textures, and replaces spaces in map
 * names with underscores. Both conversions treat the array's first index as the pixel row, so a
 * texture written by CreateHeightmapTexture reads back in the same layout.
 */
using UnityEngine;

namespace Prinelix
{
	public static class MapTools
	{
		private const int MapLength = 257;
		private const int MapMinHeight = -100;

		public static Texture2D CreateHeightmapTexture(float[,] heightData)
		{
			var map = new Texture2D(MapLength, MapLength, TextureFormat.ARGB32, mipChain:false, linear:false);
			for (var x = 0 ; x < MapLength ; x++)
			{
				for (var y = 0 ; y < MapLength ; y++)
				{
					var color = heightData[x, y];
					var alpha = 1f;
					// Heights under 100 / 150, about 0.667, become transparent black; 0.5 gives 75
					// - 100 = -25, so it is masked.
					if (heightData[x, y] * 150 - Mathf.Abs(MapMinHeight) < 0)
					{
						color = 0;
						alpha = 0;
					}

					Color col = new Color(color, color, color, alpha);
					map.SetPixel(y, x, col);
				}
			}

			map.Apply();
			return map;
		}

		public static float[,] GetHeightsFromTexture(Texture2D heightmap)
		{
			var returnHeight = new float[MapLength, MapLength];
			var heightData = heightmap.GetPixels();

			for ( var x = 0 ; x < MapLength ; x++ )
			{
				for ( var y = 0 ; y < MapLength ; y++ )
				{
					Color col = heightData[y * MapLength + x];
					returnHeight[y, x] = col.grayscale;
				}
			}


			return returnHeight;
		}

		public static string FormatNameForSave(string mapName)
		{
			return mapName.Replace(" ", "_");
		}
	}
}
