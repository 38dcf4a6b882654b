/*
 * Inspector-editable placement rules for one kind of cell object. They cover the prefab to spawn,
 * its distribution type, a cap on instances, a rarity from 0 to 100, an allowed world-height band,
 * per-axis position jitter, and lists of placement modifiers and validators. All values are
 * exposed read-only. The footprint reported through IPlacementSettings comes from the prefab
 * itself, so a prefab must be assigned.
 */
using System;
using UnityEngine;
using Prinelix;

[Serializable]
public class CellObjectSettings<TCellObject> : IPlacementSettings where TCellObject : MonoBehaviour, ICellObject
{
    [SerializeField]
    private TCellObject _prefab;
    [SerializeField]
    private DistributionType _distributionType;
    [SerializeField]
    private int _maximumInstances;
    /// <summary>
    /// The Range attribute only shows this as a 0–100 slider in the inspector; values set from code
    /// are not clamped.
    /// </summary>
    [SerializeField, Range(0, 100)]
    private float _rarity;
    [SerializeField]
    private float _minimumWorldHeight;
    [SerializeField]
    private float _maximumWorldHeight;
    [SerializeField]
    private float _xPositionJitter;
    [SerializeField]
    private float _zPositionJitter;
    [SerializeField]
    private PlacementModifier[] _placementModifiers;
    [SerializeField]
    private PlacementValidator[] _placementValidators;

    public TCellObject Prefab => _prefab;
    public DistributionType DistributionType => _distributionType;
    public int MaximumInstances => _maximumInstances;
    public float Rarity => _rarity;
    public float MinimumWorldHeight => _minimumWorldHeight;
    public float MaximumWorldHeight => _maximumWorldHeight;
    public float XPositionJitter => _xPositionJitter;
    public float ZPositionJitter => _zPositionJitter;
    public PlacementModifier[] PlacementModifiers => _placementModifiers;
    public PlacementValidator[] PlacementValidators => _placementValidators;
    /// <summary>
    /// Read from the prefab's bounds every time it is requested, with no caching.
    /// </summary>
    Vector3 IPlacementSettings.Size => ((ICellObject)_prefab).GetBounds().size;
}
