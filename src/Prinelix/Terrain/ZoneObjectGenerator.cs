/*
 * Samples a zone's terrain on a 256 by 256 grid and returns one GenerationPoints per cell. For
 * each cell it takes the world position, with height rescaled from the heightmap, the surface
 * normal as a rotation, the steepness and a value from a seeded noise map. Every point starts
 * unoccupied, so placement code can mark cells as it fills them. A separate debug helper draws a
 * soil map as a textured plane above the zone.
 */
using Renmelia;
using Prinelix.Terrain;
using UnityEngine;

namespace Prinelix.Terrain
{
    public static class ZoneObjectGenerator
    {
        private const int INDEX_SIZE = 256;

        public static GenerationPoints[,] GenerateGridData(Zone zone,int seed)
        {
            // The cell spacing is 250 divided by 256. For example, j = 255 gives an offset of
            // about 249.02 units from the terrain origin.
            var interval = 0.9765625f;// (1 / 256) * 250;
            
            GenerationPoints[,] generationData = new GenerationPoints[INDEX_SIZE, INDEX_SIZE];
            var terrain = zone.Terrain;
            var tData = zone.Terrain.terrainData;
            // Reads the full 257 by 257 heightmap, but only the first 256 rows and columns are
            // sampled. Unity returns it indexed [z, x], which matches i stepping along z and j
            // along x.
            var heights = tData.GetHeights(0,0,257,257);
            var soils = WorldTools.GENERATE_ISLAND_HEIGHTMAP(StrandedWorld.WORLD_SEED - seed,zone.Biome, true);
            for (int i = 0; i < INDEX_SIZE; i++)
            {
                for (int j = 0; j < INDEX_SIZE; j++)
                {
                    // Maps a normalized height h from 0 to 1 onto a world Y of -100 to 50. For
                    // example, h = 0.5 gives -25.
                    var yVal = 150 * heights[i,j] + -100;
                    Vector3 point = new Vector3(terrain.transform.position.x + interval * j, yVal, terrain.transform.position.z + interval * i);
                    var terpos = new Vector3();
                    // Converts back to normalized 0 to 1 terrain coordinates by dividing by 250.
                    // Column 128 gives 125 / 250 = 0.5.
                    terpos.x = (point.x - terrain.transform.position.x) / 250;
                    terpos.z = (point.z - terrain.transform.position.z) / 250;
                    var normal = tData.GetInterpolatedNormal(terpos.x, terpos.z);
                    // Builds a rotation whose up axis follows the terrain normal while forward is
                    // kept as close to world forward as possible.
                    Quaternion rotation = Quaternion.LookRotation(Vector3.forward, normal);
                    var steep = tData.GetSteepness(terpos.x, terpos.z);
                    // The soil value uses the same [i, j] index as the height, so the noise map
                    // must be at least 256 by 256.
                    generationData[i, j] = new GenerationPoints(point, rotation, false, steep,soils[i,j]);
                }
            }
            soils = null;
            heights = null;
            return generationData;
        }

        private static void DebugSoilMap(Zone zone, float[,] soilMap)
        {
            // plane to visualize perlin noise
            var plane = GameObject.CreatePrimitive(PrimitiveType.Plane);
            plane.gameObject.name = "Debug_SoilMap";
            plane.transform.parent = zone.transform;
            plane.transform.position = zone.transform.position + Vector3.up * 50f;
            plane.transform.localRotation = Quaternion.Euler(new Vector3(0f, -90f, 0f));
            // A Unity plane primitive spans 10 units, so a scale of 25 gives 250 units, the same
            // span the sampling grid covers. The negative X scale mirrors the image.
            plane.transform.localScale = new Vector3(-25, 1, 25);

            // The 257 passed here matches the heightmap resolution. Clamp wrapping stops edge
            // pixels from bleeding across the plane's borders, and Apply uploads the pixels before
            // use.
            Texture2D noiseTexture = IslandDebugTexture.RenderSoilMapImageIcon(soilMap,257);
            noiseTexture.wrapMode = TextureWrapMode.Clamp;
            noiseTexture.Apply();

            plane.GetComponent<Renderer>().material.mainTexture = noiseTexture;
        }
    }
}
