// The map editor's terrain tile: generates a random island or takes a map's heightmap.
using Prinelix;
using Prinelix.Terrain;
using UnityEngine;

namespace LE_LevelEditor
{
    /// <summary>
    /// The one zone tile that the map editor edits. Its terrain takes the heights of a new random
    /// island or of the map being edited.
    /// </summary>
    public class LE_ZoneTileGenerator : Singleton<LE_ZoneTileGenerator>
    {
        public Terrain terrain;

        /// <summary>
        /// Raises an island biome heightmap from a fresh random seed.
        /// </summary>
        public void GenerateRandomIsland()
        {
            int seed = Random.Range(int.MinValue, int.MaxValue);
            float[,] heights = WorldTools.GenerateZoneHeightmap(Zone.BiomeType.ISLAND, seed);
            ApplyHeights(heights);
        }

        public void LoadMap(Map map)
        {
            if (map == null || map.HeightmapData == null)
            {
                Debug.LogError("LE_ZoneTileGenerator::LoadMap:: Map has no heightmap.");
                return;
            }
            ApplyHeights(map.HeightmapData);
        }

        private void ApplyHeights(float[,] heights)
        {
            if (terrain == null || terrain.terrainData == null)
            {
                Debug.LogError("LE_ZoneTileGenerator:: No terrain to apply the heights to.");
                return;
            }
            terrain.terrainData.SetHeights(0, 0, heights);
        }
    }
}
