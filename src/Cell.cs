/*
 * A grid cell tied to a Transform that tracks the cell objects placed in it and its level of
 * detail. Each added object is subscribed to the cell and to its Freed and Destroyed events. When
 * either event fires, the cell removes and unsubscribes the object, then re-raises the event with
 * the typed object for its owners. Lod starts at -1 and raises LodChanged only when the value
 * really changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prinelix;

public class Cell<TCellObject> : ICell where TCellObject : class, ICellObject
{
    private readonly Transform _transform;
    private readonly Vector3 _size;
    private int _lod = -1;
    private List<TCellObject> _objects = new List<TCellObject>();

    public int Id
    {
        get
        {
            // Derived from position. For a cell at (10, 0, 10), Atan2 gives 45 degrees, so Id =
            // (int)(10 + 10 + 45) = 65.
            float angle = Mathf.Atan2(Position.z, Position.x) * 180f / Mathf.PI;
            return (int)(Position.x + Position.z + angle);
        }
    }

    public Vector3 Position { get => _transform.position; set => _transform.position = value; }
    public Vector3 Size => _size;
    public int Lod
    {
        get => _lod;
        set
        {
            if (_lod != value)
            {
                _lod = value;
                LodChanged?.Invoke(_lod);
            }
        }
    }
    public IList<TCellObject> Objects => _objects;
    public Transform ObjectContainer { get; set; }
    public bool Generated { get; set; }
    public bool Loaded { get; set; }

    public event Action<int> LodChanged;
    public event Action<TCellObject> CellObjectFreed;
    public event Action<TCellObject> CellObjectDestroyed;

    public Cell(Transform transform, Vector3 size)
    {
        _transform = transform;
        _size = size;
    }

    public void ResetLod()
    {
        // Bypasses the setter, so no LodChanged is raised, and the next assignment of any value
        // other than -1 will raise it.
        _lod = -1;
    }

    public void AddCellObject(TCellObject cellObject)
    {
        // There is no duplicate check: adding the same object twice lists it twice and hooks both
        // handlers twice.
        _objects.Add(cellObject);
        cellObject.Subscribe(this);
        cellObject.Freed += CellObject_Freed;
        cellObject.Destroyed += CellObject_Destroyed;
    }

    public void RemoveCellObject(TCellObject cellObject)
    {
        if (_objects.Remove(cellObject))
        {
            // Only unsubscribe if the object was in the list
            cellObject.Unsubscribe(this);
            cellObject.Freed -= CellObject_Freed;
            cellObject.Destroyed -= CellObject_Destroyed;
        }
    }

    private void CellObject_Freed(ICellObject obj)
    {
        // The cast holds because only TCellObject instances are hooked, through AddCellObject.
        TCellObject cellObj = (TCellObject)obj;
        // Removal happens before the event is re-raised, so handlers already see the object gone
        // from Objects and unhooked.
        RemoveCellObject(cellObj);
        CellObjectFreed?.Invoke(cellObj);
    }

    private void CellObject_Destroyed(ICellObject obj)
    {
        TCellObject cellObj = (TCellObject)obj;
        RemoveCellObject(cellObj);
        CellObjectDestroyed?.Invoke(cellObj);
    }
}
