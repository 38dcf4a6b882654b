/*
 * Serializable UnityEvent with an IPlayer argument, for handlers assigned in the inspector.
 */
using System;
using UnityEngine.Events;

namespace Prinelix
{
	[Serializable]
	public class InteracterUnityEvent : UnityEvent<IPlayer> { }
}
