/*
 * Provides ways to create and free cell objects. The simple pair instantiate a fresh copy of the
 * prefab and destroy freed objects. CellObjectPool keeps freed objects in one stack per PrefabId,
 * parented under _pooledContainer. It hands back the most recently freed object for a prefab
 * before falling back to instantiation. Its two methods are explicit interface implementations, so
 * callers reach them only through ICreateCellObjects or IFreeCellObjects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prinelix;

public class SimpleCreateCellObjects<TCellObject> : ICreateCellObjects<TCellObject> where TCellObject : UnityEngine.Object, ICellObject
{
    public TCellObject CreateCellObject(TCellObject prefab)
    {
        return UnityEngine.Object.Instantiate(prefab);
    }
}

public class SimpleFreeCellObjects<TCellObject> : IFreeCellObjects<TCellObject> where TCellObject : ICellObject
{
    public void FreeCellObject(TCellObject obj)
    {
        obj.Destroy();
    }
}

[Serializable]
public class CellObjectPool<TCellObject> : ICreateCellObjects<TCellObject>, IFreeCellObjects<TCellObject> where TCellObject : MonoBehaviour, ICellObject
{
    [SerializeField] private Transform _pooledContainer;
    [SerializeField, HideInInspector] private Dictionary<int, Stack<TCellObject>> _pools = new Dictionary<int, Stack<TCellObject>>();

    TCellObject ICreateCellObjects<TCellObject>.CreateCellObject(TCellObject prefab)
    {
        return PopCellObject(prefab);
    }

    void IFreeCellObjects<TCellObject>.FreeCellObject(TCellObject obj)
    {
        PoolCellObject(obj);
    }
    
    private TCellObject PopCellObject(TCellObject prefab)
    {
        TCellObject obj;
        // When the key is missing, TryGetValue leaves stack null, hence the null check.
        _pools.TryGetValue(prefab.PrefabId, out Stack<TCellObject> stack);
        if (stack != null && stack.Count > 0)
        {
            obj = stack.Pop();
            // A reused object is detached to the scene root, and the caller is left to position
            // it.
            obj.transform.SetParent(null);
        }
        else
        {
            obj = UnityEngine.Object.Instantiate(prefab);
        }
        return obj;
    }

    private void PoolCellObject(TCellObject obj)
    {
        if (!_pools.TryGetValue(obj.PrefabId, out Stack<TCellObject> pool))
        {
            pool = new Stack<TCellObject>();
            _pools.Add(obj.PrefabId, pool);
        }

        // Passing false with a zeroed local pose parks every pooled object at the container's
        // origin, whatever its previous world placement.
        obj.transform.SetParent(_pooledContainer, false);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        pool.Push(obj);
    }
}
