/*
 * Marker event with no data, raised for end-game completion.
 */
using Prinelix.Events;
using Prinelix.Missions;
using Prinelix.UI.MissionDocument;
using Renmelia;
using UnityEngine;

public class CompletedEndGameEvent : IEvent
{

}
