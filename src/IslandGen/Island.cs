// The island generator's graph: the island with its cells (Center), their corners (Corner) and the edges between them, as IslandDebugTexture draws it.
using System.Collections.Generic;
using UnityEngine;

namespace IslandGen
{
    /// <summary>
    /// An island of Size units square made of polygon cells. Each cell (Center) knows its
    /// neighbours; each Edge joins two cells (D0, D1) and runs between two corners (V0, V1).
    /// </summary>
    public class Island
    {
        /// <summary>
        /// The colour that each biome is drawn with.
        /// </summary>
        public static class BiomeProperties
        {
            public static readonly Dictionary<string, Color> Colors = new Dictionary<string, Color>();
        }

        public float Size;
        public List<Center> Centers = new List<Center>();

        /// <summary>
        /// The edge that the two cells share, or null when they are not neighbours.
        /// </summary>
        public Edge LookUpEdgeFromCenter(Center center, Center neighbor)
        {
            foreach (Edge edge in center.Borders)
            {
                if ((edge.D0 == center && edge.D1 == neighbor) || (edge.D0 == neighbor && edge.D1 == center))
                    return edge;
            }
            return null;
        }
    }

    /// <summary>
    /// A cell of the island: its centre point (in island units), elevation and biome.
    /// </summary>
    public class Center
    {
        public Vector2 Point;
        public float Elevation;
        public string Biome;
        public List<Center> Neighbors = new List<Center>();
        public List<Edge> Borders = new List<Edge>();
    }

    /// <summary>
    /// A corner where cells meet.
    /// </summary>
    public class Corner
    {
        public Vector2 Point;
        public float Elevation;
    }

    /// <summary>
    /// The border between the cells D0 and D1, running from corner V0 to corner V1.
    /// </summary>
    public class Edge
    {
        public Center D0;
        public Center D1;
        public Corner V0;
        public Corner V1;
    }
}
