// The game's buoyancy of a small floating body (the life raft): pushes its rigidbody up at sampled points under the waves and lets the current carry it.
using System.Collections.Generic;
using Ceto;
using Prinelix;
using UnityEngine;

/// <summary>
/// Floats a rigidbody on the ocean. The body's collider bounds are cut into a grid of points (the
/// float points), each sampled against the wave height; a submerged point gets an equal share of the
/// lift, growing with depth, plus drag against its own velocity. The current pushes the body while it
/// floats and wind is on. Wave heights come from BuoyancyManager, like the other floaters.
/// </summary>
public class Buoyancy : MonoBehaviour, IQueryWaves
{
    private const float WATER_DENSITY = 1000.0f;
    private const float MAX_DEPTH_RATIO = 7f;

    [SerializeField]
    private Rigidbody _rigidbody;
    [SerializeField]
    private Collider _collider;
    [SerializeField]
    private float _density = 500.0f;
    [SerializeField]
    private int _slicesPerAxis = 2;
    [SerializeField]
    private float _damper = 0.1f;

    private readonly List<Vector3> _points = new List<Vector3>();
    private readonly List<WaveQuery> _waveQueries = new List<WaveQuery>();
    private float _originalDamper;
    private float _pointHalfHeight;
    private bool _wind = true;
    private bool _floating;

    /// <summary>
    /// True after a fixed step in which at least one float point was under water.
    /// </summary>
    public bool Floating => _floating;

    bool IQueryWaves.Active => gameObject != null && gameObject.activeInHierarchy && enabled;
    IEnumerable<WaveQuery> IQueryWaves.WaveQueries => _waveQueries;
    void IQueryWaves.InRange() { }
    void IQueryWaves.OutOfRange() { }

    private void Awake()
    {
        _originalDamper = _damper;
        if (_rigidbody == null)
            _rigidbody = GetComponent<Rigidbody>();
        if (_collider == null)
            _collider = GetComponent<Collider>();
        CreatePoints();
    }

    private void OnEnable()
    {
        BuoyancyManager.Instance?.Add(this);
    }

    private void OnDisable()
    {
        BuoyancyManager.Instance?.Remove(this);
    }

    public void EnableWind(bool enable)
    {
        _wind = enable;
    }

    public void SetDampening(float dampening) => _damper = dampening;

    public void ResetDampening() => _damper = _originalDamper;

    /// <summary>
    /// Asks the ocean at once whether the body's centre is below the wave surface. Used where this
    /// component does not run (peers that do not own the body).
    /// </summary>
    public bool CheckIfInWater()
    {
        Vector3 position = transform.position;
        float height = Ocean.Instance != null ? Ocean.Instance.QueryWaves(position.x, position.z) : 0f;
        return position.y - _pointHalfHeight < height;
    }

    /// <summary>
    /// slicesPerAxis² points at the cell centres of the bounds' x/z grid at mid height, kept in local
    /// space; a body without a collider floats on one point at its origin.
    /// </summary>
    private void CreatePoints()
    {
        _points.Clear();
        _waveQueries.Clear();

        if (_collider == null)
        {
            _points.Add(Vector3.zero);
            _pointHalfHeight = 0f;
        }
        else
        {
            Bounds bounds = _collider.bounds;
            int slices = Mathf.Max(1, _slicesPerAxis);
            _pointHalfHeight = bounds.size.y / 2f;
            for (int x = 0; x < slices; x++)
            {
                for (int z = 0; z < slices; z++)
                {
                    float px = bounds.min.x + (bounds.size.x / slices) * (0.5f + x);
                    float pz = bounds.min.z + (bounds.size.z / slices) * (0.5f + z);
                    _points.Add(transform.InverseTransformPoint(new Vector3(px, bounds.center.y, pz)));
                }
            }
        }

        for (int i = 0; i < _points.Count; i++)
        {
            Vector3 world = transform.TransformPoint(_points[i]);
            _waveQueries.Add(new WaveQuery(world.x, world.z));
        }
    }

    private void FixedUpdate()
    {
        if (_rigidbody == null || !Physics.autoSimulation)
            return;

        float volume = _rigidbody.mass / _density;
        Vector3 liftPerPoint = new Vector3(0f, WATER_DENSITY * Mathf.Abs(Physics.gravity.y) * volume / _points.Count, 0f);
        float halfHeight = Mathf.Max(_pointHalfHeight, 0.01f);

        int pointsFloating = 0;
        for (int i = 0; i < _points.Count; i++)
        {
            Vector3 world = transform.TransformPoint(_points[i]);
            WaveQuery query = _waveQueries[i];
            query.posX = world.x;
            query.posZ = world.z;

            float waterHeight = query.result.height;
            if (world.y - _pointHalfHeight >= waterHeight)
                continue;

            // 0.5 with the water at the point, 1 fully under, more deeper down (capped).
            float depthRatio = Mathf.Clamp((waterHeight - world.y) / (2f * halfHeight) + 0.5f, 0f, MAX_DEPTH_RATIO);

            Vector3 damping = -_rigidbody.GetPointVelocity(world) * _damper * _rigidbody.mass;
            damping.x /= _points.Count;
            damping.z /= _points.Count;

            _rigidbody.AddForceAtPosition(damping + Mathf.Sqrt(depthRatio) * liftPerPoint, world);
            pointsFloating++;
        }

        _floating = pointsFloating > 0;
        if (_floating && _wind)
            _rigidbody.AddForce(Current.GetVelocity(), ForceMode.VelocityChange);
    }
}
