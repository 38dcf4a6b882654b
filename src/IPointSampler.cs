// The game's contract for sampling a surface point and normal near a world position (terrain, zone terrain, raycast).
using UnityEngine;

/// <summary>
/// Init fixes whatever the sampler needs for a region (for example its zone); TryGetSample then
/// returns the surface point and normal for a position, or false when there is none.
/// </summary>
public interface IPointSampler
{
    void Init(Vector3 worldPosition);

    bool TryGetSample(Vector3 worldPosition, out Sample sample);
}
