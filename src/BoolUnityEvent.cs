/*
 * UnityEvent with one bool argument, marked Serializable so Unity can store it.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class BoolUnityEvent : UnityEvent<bool>
{
}
