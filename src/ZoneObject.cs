/*
 * Pairs a generation object with a rarity weight. The weight defaults to 50, and both values are
 * exposed read-only.
 */
using System;
using UnityEngine;

[Serializable]
public class ZoneObject
{
    public IGenerationObject Obj
    {
        get
        {
            return _obj;
        }
    }

    public float Rarity
    {
        get
        {
            return _rarity;
        }
    }

    [SerializeField] private IGenerationObject _obj = null;
    [SerializeField] private float _rarity = 50.0f;
}
