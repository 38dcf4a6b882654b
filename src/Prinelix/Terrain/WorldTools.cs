// The game's world generation tools: a zone's biome, its heightmap and soil map from a seed, and the height and shore textures of a terrain.
using System;
using UnityEngine;

namespace Prinelix.Terrain
{
    /// <summary>
    /// Heightmaps are ZONE_HEIGHTMAP_SIZE square, in the terrain's 0..1 range over
    /// ZONE_HEIGHTMAP_HEIGHT metres from TERRAIN_Y_POSITION, so sea level (y = 0) is 100 / 150.
    /// Every result depends only on the seed and the biome.
    /// </summary>
    public static class WorldTools
    {
        /// <summary>
        /// The normalized height of sea level.
        /// </summary>
        public const float SEA_LEVEL = -StrandedWorld.TERRAIN_Y_POSITION / (float)StrandedWorld.ZONE_HEIGHTMAP_HEIGHT;

        private const float DEEP_SEA_FLOOR = 0.2f;
        private const float SHORE_BAND = 0.02f;

        /// <summary>
        /// RANDOM draws a biome from the seed: mostly islands, some small islands and rocks, and
        /// open deep sea. Any other biome is kept.
        /// </summary>
        public static Zone.BiomeType GenerateZoneBiome(Zone.BiomeType biome, int seed)
        {
            if (biome != Zone.BiomeType.RANDOM)
                return biome;

            double roll = new System.Random(seed).NextDouble();
            if (roll < 0.40) return Zone.BiomeType.ISLAND;
            if (roll < 0.65) return Zone.BiomeType.ISLAND_SMALL;
            if (roll < 0.80) return Zone.BiomeType.ISLAND_ROCK;
            return Zone.BiomeType.DEEP_SEA;
        }

        public static float[,] GenerateZoneHeightmap(Zone.BiomeType biome, int seed)
        {
            return GENERATE_ISLAND_HEIGHTMAP(seed, biome, false);
        }

        /// <summary>
        /// The island's heightmap, or with soilMap its soil map: 0 under water and on bare rock,
        /// up to 1 for rich soil inland.
        /// </summary>
        public static float[,] GENERATE_ISLAND_HEIGHTMAP(int seed, Zone.BiomeType biome, bool soilMap)
        {
            int size = StrandedWorld.ZONE_HEIGHTMAP_SIZE;
            float[,] heights = new float[size, size];

            System.Random random = new System.Random(seed);
            float offsetX = (float)random.NextDouble() * 1000f;
            float offsetY = (float)random.NextDouble() * 1000f;

            float radius;
            float peak;
            float roughness;
            switch (biome)
            {
                case Zone.BiomeType.ISLAND:
                case Zone.BiomeType.MISSION:
                case Zone.BiomeType.CARRIER:
                    radius = 0.38f; peak = 0.25f; roughness = 0.05f; break;
                // Low and wide: the spawn island (tile 0, always this biome) has its beach at the
                // raft and its items (SceneCallbacks.RaftPosition, 85 m from the tile's centre).
                case Zone.BiomeType.ISLAND_SMALL:
                    radius = 0.55f; peak = 0.12f; roughness = 0.03f; break;
                case Zone.BiomeType.ISLAND_ROCK:
                    radius = 0.12f; peak = 0.22f; roughness = 0.08f; break;
                default:
                    radius = 0f; peak = 0f; roughness = 0.02f; break;
            }

            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    float u = x / (float)(size - 1) - 0.5f;
                    float v = y / (float)(size - 1) - 0.5f;
                    float distance = Mathf.Sqrt(u * u + v * v);
                    float noise = Mathf.PerlinNoise(offsetX + x * 0.02f, offsetY + y * 0.02f);

                    float height;
                    if (radius <= 0f)
                    {
                        height = DEEP_SEA_FLOOR + (noise - 0.5f) * roughness;
                    }
                    else
                    {
                        // A dome that falls from its peak to the sea floor past the island radius.
                        float shape = Mathf.Clamp01(1f - distance / (radius * 1.6f));
                        shape = shape * shape * (3f - 2f * shape);
                        float floor = Mathf.Lerp(DEEP_SEA_FLOOR, SEA_LEVEL - 0.05f, Mathf.Clamp01(1f - distance * 1.2f));
                        height = floor + shape * (SEA_LEVEL + peak - floor) + (noise - 0.5f) * roughness * shape;
                        // The shore: land up to SHORE_BAND above the sea is a beach that rises gently from
                        // the waterline; the land beyond keeps its slope above it.
                        float aboveSea = height - SEA_LEVEL;
                        if (aboveSea > 0f)
                            height = SEA_LEVEL + (aboveSea <= SHORE_BAND ? aboveSea * 0.1f : aboveSea - SHORE_BAND * 0.9f);
                    }

                    heights[y, x] = Mathf.Clamp01(height);
                }
            }

            if (!soilMap)
                return heights;

            float[,] soils = new float[size, size];
            float soilOffsetX = (float)random.NextDouble() * 1000f;
            float soilOffsetY = (float)random.NextDouble() * 1000f;
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    float aboveSea = heights[y, x] - SEA_LEVEL;
                    if (aboveSea <= SHORE_BAND || biome == Zone.BiomeType.ISLAND_ROCK)
                    {
                        soils[y, x] = 0f;
                        continue;
                    }
                    float noise = Mathf.PerlinNoise(soilOffsetX + x * 0.05f, soilOffsetY + y * 0.05f);
                    soils[y, x] = Mathf.Clamp01(noise * Mathf.Clamp01(aboveSea / 0.05f));
                }
            }
            return soils;
        }

        /// <summary>
        /// The terrain's heights as a greyscale texture (red, green and blue hold the height).
        /// </summary>
        public static Texture2D CreateHeightMapTexture(TerrainData terrainData)
        {
            int resolution = terrainData.heightmapResolution;
            float[,] heights = terrainData.GetHeights(0, 0, resolution, resolution);
            Texture2D texture = new Texture2D(resolution, resolution);
            for (int y = 0; y < resolution; y++)
            {
                for (int x = 0; x < resolution; x++)
                {
                    float h = heights[y, x];
                    texture.SetPixel(x, y, new Color(h, h, h, 1f));
                }
            }
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// White where the terrain meets the sea (within the shore band of sea level), black
        /// elsewhere, for the wave overlay.
        /// </summary>
        public static Texture2D CreateShoreMaskTexture(TerrainData terrainData)
        {
            int resolution = terrainData.heightmapResolution;
            float[,] heights = terrainData.GetHeights(0, 0, resolution, resolution);
            Texture2D texture = new Texture2D(resolution, resolution);
            for (int y = 0; y < resolution; y++)
            {
                for (int x = 0; x < resolution; x++)
                {
                    float mask = 1f - Mathf.Clamp01(Mathf.Abs(heights[y, x] - SEA_LEVEL) / SHORE_BAND);
                    texture.SetPixel(x, y, new Color(mask, mask, mask, 1f));
                }
            }
            texture.Apply();
            return texture;
        }
    }
}
