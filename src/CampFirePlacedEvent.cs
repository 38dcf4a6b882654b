/*
 * Event carrying the world position where a campfire was placed.
 */
using Prinelix.Events;
using UnityEngine;

public class CampFirePlacedEvent : IEvent
{
	Vector3 _position;
	public Vector3 Position => _position;
	public CampFirePlacedEvent(Vector3 position)
	{
		_position = position;
	}
}
