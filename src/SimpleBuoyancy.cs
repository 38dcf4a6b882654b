/*
 * Keeps an object riding the water surface. While enabled, it is registered with the fixed ticker
 * at quarter rate and with the buoyancy manager. Each tick it feeds its position to a single wave
 * query and takes that query's height.
 */
using Prinelix;
using Ceto;
using System.Collections.Generic;
using UnityEngine;

public class SimpleBuoyancy : MonoBehaviour, IQueryWaves, IFixedTick
{
    WaveQuery _waveQuery = new WaveQuery();
    List<WaveQuery> _waveQueries;
    /// <summary>
    /// Lazily wraps the single query in a list on first access.
    /// </summary>
    IEnumerable<WaveQuery> IQueryWaves.WaveQueries => _waveQueries ?? (_waveQueries = new List<WaveQuery>() { _waveQuery });
    void IQueryWaves.InRange()
    {
    }
    void IQueryWaves.OutOfRange()
    {
    }
    public bool Active => gameObject != null && gameObject.activeInHierarchy;
    public FixedTickRate Rate => FixedTickRate.Quarter;
    void OnEnable()
    {
        FixedTicker.Instance?.Add(this);
        BuoyancyManager.Instance?.Add(this);
    }
    void OnDisable()
    {
        FixedTicker.Instance?.Remove(this);
        BuoyancyManager.Instance?.Remove(this);
    }
    void IFixedTick.FixedTick()
    {
        _waveQuery.posX = transform.position.x;
        _waveQuery.posZ = transform.position.z;

        Vector3 position = transform.position;
        // Only y changes, and it becomes the query's stored result height.
        position.y = _waveQuery.result.height;
        transform.position = position;
    }
}
