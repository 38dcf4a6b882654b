// Pools of game objects by prefab: CreatePooled reuses an inactive copy of the prefab when one is
// free, DestroyPooled deactivates a copy and keeps it for the next request.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolManager
{
    private static readonly Dictionary<GameObject, Stack<GameObject>> _free = new Dictionary<GameObject, Stack<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// An active copy of the prefab at the position and rotation: a pooled one when free, else a new one.
    /// </summary>
    public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (prefab == null)
            return null;

        GameObject instance = null;
        if (_free.TryGetValue(prefab, out var stack))
        {
            while (stack.Count > 0 && instance == null)
                instance = stack.Pop();
        }

        if (instance == null)
        {
            instance = Object.Instantiate(prefab, position, rotation);
            _prefabOf[instance] = prefab;
        }
        else
        {
            instance.transform.position = position;
            instance.transform.rotation = rotation;
            instance.SetActive(true);
        }
        return instance;
    }

    /// <summary>
    /// Deactivates a pooled copy and keeps it for reuse; an object that did not come from a pool is destroyed.
    /// </summary>
    public static void DestroyPooled(GameObject instance)
    {
        if (instance == null)
            return;

        if (!_prefabOf.TryGetValue(instance, out var prefab))
        {
            Object.Destroy(instance);
            return;
        }

        instance.SetActive(false);
        if (!_free.TryGetValue(prefab, out var stack))
        {
            stack = new Stack<GameObject>();
            _free.Add(prefab, stack);
        }
        if (!stack.Contains(instance))
            stack.Push(instance);
    }
}
