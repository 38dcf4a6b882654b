/*
 * Renders a 256x256 debug texture of an island's cells and assigns it to the renderer on the scene
 * object named DebugVoronoi, if one exists. For each center and each neighbour whose shared edge
 * has both D0 and D1 and both V0 and V1, the triangle (center, V0, V1) is scan-filled with the
 * center's biome colour. The triangle is projected onto the x/z plane, and the center pixel is
 * then marked red. A Bresenham-style line routine and a static soil-map icon renderer sit
 * alongside.
 */
using Prinelix;
using IslandGen;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IslandDebugTexture {

    public void AttachTexture(Island island) {

        int textureWidth = 256;
        int textureHeight = 256;

        // Centres the island within about 250 pixels. For example, Size 200 gives (250-200)*0.5 =
        // 25 pixels on each side, and a Size above 250 makes the offset negative.
        int textureOffset = (int)((250f - island.Size) * 0.5f);

        Texture2D texture = new Texture2D(textureWidth, textureHeight);
        // Pixels that no triangle covers stay magenta.
        texture.SetPixels(Enumerable.Repeat(Color.magenta, textureWidth * textureHeight).ToArray());

        foreach (Center c in island.Centers) {

            List<Vector2> polygonPoints = new List<Vector2>();

            foreach (Center neighbourCenter in c.Neighbors) {

                List<Vector3> trianglePoints = new List<Vector3>();

                Edge sharedEdge = island.LookUpEdgeFromCenter(c, neighbourCenter);

                if (sharedEdge != null && sharedEdge.D0 != null && sharedEdge.D1 != null) {

                    Center d0 = sharedEdge.D0;
                    Center d1 = sharedEdge.D1;

                    polygonPoints.Add(d0.Point);
                    polygonPoints.Add(d1.Point);
                    polygonPoints.Add(c.Point);

                    // Elevation goes into y and the 2D Point.y into z, which is why
                    // FillTexturePolygon reads x and z as texture coordinates. If V0 or V1 is
                    // null, the list stays empty and nothing is filled.
                    if (sharedEdge != null && sharedEdge.V0 != null && sharedEdge.V1 != null) {
                        trianglePoints.Add(new Vector3(c.Point.x, c.Elevation, c.Point.y));
                        trianglePoints.Add(new Vector3(sharedEdge.V0.Point.x, sharedEdge.V0.Elevation, sharedEdge.V0.Point.y));
                        trianglePoints.Add(new Vector3(sharedEdge.V1.Point.x, sharedEdge.V1.Elevation, sharedEdge.V1.Point.y));
                    }

                    foreach (Vector3 point in trianglePoints) {
                        FillTexturePolygon(texture, trianglePoints.ToArray(), Island.BiomeProperties.Colors[c.Biome], textureOffset);
                    }
                }
            }

            // Set after the neighbour loop, so the red marker overwrites the biome fill at the
            // center.
            texture.SetPixel((int)c.Point.x + textureOffset, (int)c.Point.y + textureOffset, Color.red);
        }

        // SetPixel changes only reach the GPU after Apply, so this must run before the texture is
        // assigned.
        texture.Apply();

        GameObject debugVoronoi = GameObject.Find("DebugVoronoi");

        if (debugVoronoi) {
            debugVoronoi.GetComponent<Renderer>().material.mainTexture = texture;
        }
    }

    void DrawLine(Texture2D texture, float x0, float y0, float x1, float y1, Color color) {
        DrawLines(texture, (int)x0, (int)y0, (int)x1, (int)y1, color);
    }

    void DrawLines(Texture2D tex, int x0, int y0, int x1, int y1, Color col) {
        var dy = (int)(y1 - y0);
        var dx = (int)(x1 - x0);
        int stepx, stepy;

        if (dy < 0) {
            dy = -dy;
            stepy = -1;
        } else {
            stepy = 1;
        }

        if (dx < 0) {
            dx = -dx;
            stepx = -1;
        } else {
            stepx = 1;
        }

        // Doubling both deltas keeps the error term in whole steps. Fraction starts at the minor
        // delta minus half the major delta.
        dy <<= 1; 
        dx <<= 1;

        float fraction = 0;

        tex.SetPixel((int)x0, (int)y0, col);

        if (dx > dy) {
            fraction = dy - (dx >> 1);

            // The loop runs while more than one pixel remains on the major axis. Tracing (0,0) to
            // (4,2) sets (0,0), (1,1), (2,1) and (3,2).
            while (Mathf.Abs(x0 - x1) > 1) {
                if (fraction >= 0) {
                    y0 += stepy;
                    fraction -= dx;
                }
                x0 += stepx;
                fraction += dy;

                tex.SetPixel((int)x0, (int)y0, col);
            }
        } else {
            fraction = dx - (dy >> 1);

            while (Mathf.Abs(y0 - y1) > 1) {
                if (fraction >= 0) {
                    x0 += stepx;
                    fraction -= dy;
                }
                y0 += stepy;
                fraction += dx;
                tex.SetPixel((int)x0, (int)y0, col);
            }
        }
    }

    void FillTexturePolygon(Texture2D texture, Vector3[] points, Color color, int offset) {
        // Scanline polygon filler algorithm

        int max_y = (int)points.Max(p => p.z);
        // Bounds are truncated to int and later clamp the fill span on each row.
        int min_y = (int)points.Min(p => p.z);
        int min_x = (int)points.Min(p => p.x);
        int max_x = (int)points.Max(p => p.x);

        int pointCount = points.Count(); 
        int polyCorners = pointCount;    

        float[] polyY = points.Select(p => p.z).ToArray();
        float[] polyX = points.Select(p => p.x).ToArray();

        int[] nodes = new int[pointCount];

        //  Loop through the rows of the image.
        for (int pixelY = min_y; pixelY <= max_y; pixelY++) {

            //  Build a list of nodes.
            int nodeCount = 0, i = 0, j = polyCorners - 1;

            for (i = 0; i < polyCorners; i++) {

                // An edge counts for a row only if one end is below it and the other at or above
                // it. This keeps a vertex shared by two edges from adding two crossings.
                if ((polyY[i] < pixelY && polyY[j] >= pixelY) || (polyY[j] < pixelY && polyY[i] >= pixelY)) {
                    // X where the edge crosses the row, by linear interpolation. For an edge from
                    // (0,0) to (10,10) at row 5: 0 + 5/10*10 = 5.
                    nodes[nodeCount++] = (int)(polyX[i] + (pixelY - polyY[i]) / (polyY[j] - polyY[i]) * (polyX[j] - polyX[i]));
                }
                j = i;
            }

            // Sort the nodes.
            i = 0;
            int swap;

            // Gnome sort: it swaps an out-of-order pair and steps back one, otherwise it moves
            // forward.
            while (i < nodeCount - 1) {
                if (nodes[i] > nodes[i + 1]) {
                    swap = nodes[i];
                    nodes[i] = nodes[i + 1];
                    nodes[i + 1] = swap;
                    if (i != 0) i--;
                } else {
                    i++;
                }
            }

            //  Fill the pixels between node pairs.
            for (i = 0; i < nodeCount; i += 2) {

                // Each sorted pair is an inside span. The fill covers nodes[i] up to but not
                // including nodes[i+1], clipped to min_x..max_x.
                if (nodes[i] >= max_x)
                    break;
                if (nodes[i + 1] > min_x) {
                    if (nodes[i] < min_x)
                        nodes[i] = min_x;
                    if (nodes[i + 1] > max_x)
                        nodes[i + 1] = max_x;

                    for (j = nodes[i]; j < nodes[i + 1]; j++) {
                        // Interpolate height
                        Vector3 p0 = points[0];
                        Vector3 p1 = points[1];
                        Vector3 p2 = points[2];

                        Triangulation.GetHeightAtPoint(new Vector3(j, 0, pixelY), new Triangle(p0, p1, p2));

                        // The offset moves island coordinates into texture space, and alpha is
                        // forced to 1.
                        texture.SetPixel(j + offset, pixelY + offset, new Color(color.r, color.g, color.b, 1f));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps each soil value from yellow at 0 to green at 1, with Lerp clamping t; an exact 0 is
    /// painted black. The texture is always 256x256, soilmap is indexed [x, y], and the last row
    /// and column of the map are not read.
    /// </summary>
    public static Texture2D RenderSoilMapImageIcon(float[,] soilmap, int heightmapRes) {
        int size = heightmapRes;
        Texture2D icon = new Texture2D(256, 256);

        for (int y = 0; y < size - 1; y++) {
            for (int x = 0; x < size - 1; x++) {
                
                float soilValue = soilmap[x, y];
                Color color = Color.Lerp(Color.yellow, Color.green, soilValue);

                if(soilValue == 0) {
                    color = Color.black;
                }

                icon.SetPixel(x, y, color);
            }
        }

        return icon;
    }
}
