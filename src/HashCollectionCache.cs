/*
 * A static registry that groups hash collections by their exact runtime type. An instance uses it
 * to ask whether another instance of the same type already holds a hash. Instances join with Add
 * and leave with Remove, and a type whose list becomes empty is dropped. Unload empties and then
 * nulls the dictionary, so the registry cannot be used afterwards unless the field is reassigned.
 */
using System;
using System.Collections.Generic;
using Prinelix;

public static class HashCollectionCache
{
    public static Dictionary<Type, IList<IHashCollection>> _hashCollections = new Dictionary<Type, IList<IHashCollection>>();

    public static void Unload()
    {
        _hashCollections.Clear();
        _hashCollections = null;
    }

    public static void Add(IHashCollection instance)
    {
        // Keyed by exact runtime type, so a subclass never shares a list with its base class.
        Type instanceType = instance.GetType();
        if (!_hashCollections.TryGetValue(instanceType, out IList<IHashCollection> instances))
        {
            instances = new List<IHashCollection>();
            _hashCollections.Add(instanceType, instances);
        }

        // No duplicate check: an instance added twice is listed twice and needs two Remove calls.
        instances.Add(instance);
    }

    public static void Remove(IHashCollection instance)
    {
        Type instanceType = instance.GetType();
        if (_hashCollections.TryGetValue(instanceType, out IList<IHashCollection> instances))
        {
            instances.Remove(instance);
            if (_hashCollections[instanceType].Count == 0)
            {
                _hashCollections.Remove(instanceType);
            }
        }
    }

    /// <summary>
    /// Scans only instances of the same type. With includeSelf false the asking instance is
    /// skipped, so a hash it holds itself does not count. With includeSelf true it does count.
    /// </summary>
    public static bool HasHash(IHashCollection instance, int hash, bool includeSelf = false)
    {
        Type instanceType = instance.GetType();
        if (_hashCollections.TryGetValue(instanceType, out IList<IHashCollection> instances))
        {
            for (int i = 0; i < instances.Count; i++)
            {
                IHashCollection i_instance = instances[i];
                if (!includeSelf && i_instance == instance)
                {
                    continue;
                }

                if (i_instance.HasHash(hash))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
