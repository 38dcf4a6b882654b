using Prinelix.Obfuscated.Items;
using UnityEngine;
using Prinelix;

/*****************************************************
* @module - Event
* @class -  Event_Data
* @desc -   Wrapper class used for passing data with an event
*****************************************************/
[System.Serializable]
public class FloatUnityEvent : UnityEngine.Events.UnityEvent<float>
{
}

/// <summary>
/// Payload for damage events: the amount dealt and the object that dealt it.
/// </summary>
[System.Serializable]
public class DamageUnityEventArgs
{
    public float Damage;
    public IBase Damager;

    public DamageUnityEventArgs(float damage, IBase damager)
    {
        this.Damage = damage;
        this.Damager = damager;
    }
}
