/*
 * Samples the terrain height and surface normal at a world position.
 */
using UnityEngine;

namespace Prinelix
{
    public interface ITerrainProvider
    {
        float GetHeight(Vector3 worldPosition);
        Vector3 GetNormal(Vector3 worldPosition);
    }
}
