/*
 * Marker event with no data, for a scavenged shelter.
 */
using Prinelix.Events;
using UnityEngine;

public class ScavengedShelterEvent : IEvent
{
}
