// Stand-in for UnityEngine.Terrain and TerrainData: a heightmap held in an array (flat, height 0, until set); heights and normals are sampled from it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class TerrainData : Object
    {
        private int m_Resolution = 33;
        private float[,] m_Heights = new float[33, 33];
        private Vector3 m_Size = new Vector3(1000f, 600f, 1000f);

        public int heightmapResolution
        {
            get => m_Resolution;
            set
            {
                // Any value of 2 or more is kept here; Unity rounds the resolution to a power of
                // two plus one, between 33 and 4097.
                m_Resolution = Math.Max(2, value);
                m_Heights = new float[m_Resolution, m_Resolution];
            }
        }

        public Vector3 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        internal float MaxHeight
        {
            get
            {
                float max = 0f;
                foreach (float h in m_Heights) if (h > max) max = h;
                return max * m_Size.y;
            }
        }

        /// <summary>Heights in 0..1, indexed [y, x] (rows follow z), as the engine gives them.</summary>
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            var result = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int sy = yBase + y, sx = xBase + x;
                    // Cells outside the heightmap read as 0 here, whereas Unity rejects a region
                    // that reaches out of bounds.
                    if (sy >= 0 && sy < m_Resolution && sx >= 0 && sx < m_Resolution) result[y, x] = m_Heights[sy, sx];
                }
            return result;
        }

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            int h = heights.GetLength(0), w = heights.GetLength(1);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int sy = yBase + y, sx = xBase + x;
                    if (sy >= 0 && sy < m_Resolution && sx >= 0 && sx < m_Resolution) m_Heights[sy, sx] = Mathf.Clamp01(heights[y, x]);
                }
        }

        /// <summary>Height (above the terrain's origin) at normalized coordinates, interpolated.</summary>
        internal float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (m_Resolution - 1), fy = Mathf.Clamp01(y) * (m_Resolution - 1);
            int x0 = (int)fx, y0 = (int)fy;
            int x1 = Math.Min(x0 + 1, m_Resolution - 1), y1 = Math.Min(y0 + 1, m_Resolution - 1);
            float tx = fx - x0, ty = fy - y0;
            float a = Mathf.Lerp(m_Heights[y0, x0], m_Heights[y0, x1], tx);
            float b = Mathf.Lerp(m_Heights[y1, x0], m_Heights[y1, x1], tx);
            return Mathf.Lerp(a, b, ty) * m_Size.y;
        }

        public Vector3 GetInterpolatedNormal(float x, float y)
        {
            float dx = 1f / (m_Resolution - 1), dy = dx;
            float hl = GetInterpolatedHeight(x - dx, y), hr = GetInterpolatedHeight(x + dx, y);
            float hd = GetInterpolatedHeight(x, y - dy), hu = GetInterpolatedHeight(x, y + dy);
            float sx = 2f * dx * m_Size.x, sz = 2f * dy * m_Size.z;
            Vector3 n = new Vector3(-(hr - hl) / (sx > 0f ? sx : 1f), 1f, -(hu - hd) / (sz > 0f ? sz : 1f));
            return n.normalized;
        }

        /// <summary>Slope in degrees at normalized coordinates.</summary>
        public float GetSteepness(float x, float y) => Vector3.Angle(Vector3.up, GetInterpolatedNormal(x, y));
    }

    public sealed class Terrain : Behaviour
    {
        private static readonly List<Terrain> s_All = new List<Terrain>();

        public Terrain()
        {
            s_All.Add(this);
        }

        private static List<Terrain> Live()
        {
            s_All.RemoveAll(t => t == null);
            return s_All.FindAll(t => t.enabled && t.gameObject != null && t.gameObject.IsLive);
        }

        public static Terrain activeTerrain
        {
            get
            {
                List<Terrain> live = Live();
                return live.Count > 0 ? live[0] : null;
            }
        }

        public TerrainData terrainData { get; set; }
        public float heightmapPixelError { get; set; } = 5f;
        public float basemapDistance { get; set; } = 1000f;

        /// <summary>Height of the terrain surface under a world position, from the terrain's own base (as the engine answers).</summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null) return 0f;
            Vector3 local = worldPosition - transform.position;
            Vector3 size = terrainData.size;
            float u = size.x > 0f ? local.x / size.x : 0f, v = size.z > 0f ? local.z / size.z : 0f;
            return terrainData.GetInterpolatedHeight(u, v);
        }
    }
}
