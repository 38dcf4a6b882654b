/*
 * Three IPointSampler implementations turn a world position into a Sample of point and normal,
 * returning false with Sample.Empty when nothing can be sampled. One asks the active terrain
 * through the StrandedWorld singleton, one reads the terrain of a zone picked once in Init, and
 * one casts a physics ray.
 */
using UnityEngine;

public class TerrainPointSampler : IPointSampler
{
    public void Init(Vector3 worldPosition)
    {

    }

    public bool TryGetSample(Vector3 worldPosition, out Sample sample)
    {
        sample = Sample.Empty;

        if (Terrain.activeTerrain != null)
        {
            sample = new Sample()
            {
                Point = Prinelix.Singleton<StrandedWorld>.Instance.GetPoint(worldPosition),
                Normal = Prinelix.Singleton<StrandedWorld>.Instance.GetNormal(worldPosition),
            };

            return true;
        }

        return false;
    }
}

public class ZoneTerrainPointSampler : IPointSampler
{
    private Zone _zone;

    public void Init(Vector3 worldPosition)
    {
        // The zone is fixed here, so TryGetSample returns false until Init has run, and later
        // positions still read this zone's terrain.
        _zone = StrandedWorld.GetZone(worldPosition, false);
    }

    public bool TryGetSample(Vector3 worldPosition, out Sample sample)
    {
        sample = Sample.Empty;

        if (_zone == null)
            return false;

        Terrain terrain = _zone.Terrain;

        if (terrain == null)
            return false;

        sample = new Sample();

        sample.Point = worldPosition;
        // x and z stay as given; y is the sampled height minus 100, so a height of 12 gives -88.
        sample.Point.y = terrain.SampleHeight(worldPosition) + -100f;

        Vector3 localPosition = worldPosition - terrain.transform.position;

        // InverseLerp maps the offset into 0..1 across the terrain, clamping outside it; with
        // size.x 1000, a local x of 250 gives 0.25.
        sample.Normal = terrain.terrainData.GetInterpolatedNormal(Mathf.InverseLerp(0, terrain.terrainData.size.x, localPosition.x),
                                                                  Mathf.InverseLerp(0, terrain.terrainData.size.z, localPosition.z));

        return true;
    }
}

public class RaycastPointSampler : IPointSampler
{
    private readonly Vector3 _direction;
    private readonly float _length;

    private readonly int _mask;

    public RaycastPointSampler(Vector3 direction, float length, int mask)
    {
        _direction = direction;
        _length = length;

        _mask = mask;
    }

    public void Init(Vector3 worldPosition)
    {

    }

    public bool TryGetSample(Vector3 worldPosition, out Sample sample)
    {
        sample = Sample.Empty;

        // Only hits on layers in _mask within _length count.
        if (Physics.Raycast(worldPosition, _direction, out RaycastHit hit, _length, _mask))
        {
            sample = new Sample(hit);
            return true;
        }

        return false;
    }
}
