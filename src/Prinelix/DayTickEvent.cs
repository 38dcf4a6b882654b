/*
 * A serializable UnityEvent that carries one int, so listeners can be wired in the Inspector.
 */
using System;
using UnityEngine;

namespace Prinelix
{
    [Serializable]
    public class DayTickEvent : UnityEngine.Events.UnityEvent<int> { };
}
