/*
 * Serializable event passing DamageUnityEventArgs to listeners wired up in the Unity Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable] public class DamageUnityEvent : UnityEvent<DamageUnityEventArgs> { }
