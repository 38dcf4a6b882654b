/*
 * Holds one sampled terrain location: world position, surface-aligned rotation, occupancy flag,
 * steepness and soil-map value for object placement.
 */
using UnityEngine;

namespace Prinelix.Terrain
{
    public class GenerationPoints
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public bool Occupied;
        public float steepNess;
        public float Soilmap;

        public GenerationPoints(Vector3 pos, Quaternion rot, bool occupied, float steepness, float soilmap)
        {
            Position = pos;
            Rotation = rot;
            Occupied = occupied;
            steepNess = steepness;
            Soilmap = soilmap;
        }
    }
}
