// The game's placement of zone positions in the world: Poisson disc sampling, so no two zones lie closer than the island spacing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prinelix.Terrain
{
    /// <summary>
    /// Scatters points over a region so that every two points are at least radius apart. The
    /// points are given around the region's centre, the first on it (the origin, where the game
    /// starts); each new point is tried at radius to 1.2 radius
    /// around an active point, up to numSamplesBeforeRejection times before that point is retired.
    /// The narrow ring packs the points closely: the world's 4375 square with radius 500 always
    /// holds well over the 49 zones. The same seed gives the same points.
    /// </summary>
    public static class ZonePositionGenerator
    {
        public static Vector2[] GeneratePoints(int seed, float radius, Vector2 regionSize, int numSamplesBeforeRejection = 30)
        {
            System.Random random = new System.Random(seed);
            float cellSize = radius / Mathf.Sqrt(2f);

            int columns = Mathf.CeilToInt(regionSize.x / cellSize);
            int rows = Mathf.CeilToInt(regionSize.y / cellSize);
            int[,] grid = new int[columns, rows];

            List<Vector2> points = new List<Vector2>();
            List<Vector2> active = new List<Vector2>();

            Vector2 first = regionSize / 2f;
            points.Add(first);
            active.Add(first);
            grid[(int)(first.x / cellSize), (int)(first.y / cellSize)] = points.Count;

            while (active.Count > 0)
            {
                int activeIndex = random.Next(active.Count);
                Vector2 centre = active[activeIndex];
                bool accepted = false;

                for (int i = 0; i < numSamplesBeforeRejection; i++)
                {
                    float angle = (float)(random.NextDouble() * Math.PI * 2.0);
                    float distance = radius * (1f + 0.2f * (float)random.NextDouble());
                    Vector2 candidate = centre + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * distance;

                    if (IsValid(candidate, regionSize, cellSize, radius, points, grid))
                    {
                        points.Add(candidate);
                        active.Add(candidate);
                        grid[(int)(candidate.x / cellSize), (int)(candidate.y / cellSize)] = points.Count;
                        accepted = true;
                        break;
                    }
                }

                if (!accepted)
                {
                    active.RemoveAt(activeIndex);
                }
            }

            return points.Select(p => p - regionSize / 2f).ToArray();
        }

        private static bool IsValid(Vector2 candidate, Vector2 regionSize, float cellSize, float radius, List<Vector2> points, int[,] grid)
        {
            if (candidate.x < 0 || candidate.x >= regionSize.x || candidate.y < 0 || candidate.y >= regionSize.y)
                return false;

            int cellX = (int)(candidate.x / cellSize);
            int cellY = (int)(candidate.y / cellSize);
            int startX = Mathf.Max(0, cellX - 2);
            int endX = Mathf.Min(cellX + 2, grid.GetLength(0) - 1);
            int startY = Mathf.Max(0, cellY - 2);
            int endY = Mathf.Min(cellY + 2, grid.GetLength(1) - 1);
            float sqrRadius = radius * radius;

            for (int x = startX; x <= endX; x++)
            {
                for (int y = startY; y <= endY; y++)
                {
                    int pointIndex = grid[x, y] - 1;
                    if (pointIndex != -1 && (candidate - points[pointIndex]).sqrMagnitude < sqrRadius)
                        return false;
                }
            }

            return true;
        }
    }
}
