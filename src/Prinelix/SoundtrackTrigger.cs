/*
 * TrackEvent is an immutable message naming a track and whether to play or stop it.
 * SoundtrackTrigger raises one for its Inspector-set track, so scene objects and UnityEvents can
 * drive music without a reference to SoundtrackManager.
 */
using Prinelix.Events;
using UnityEngine;

namespace Prinelix
{
    public class TrackEvent : IEvent
    {
        private readonly TrackType _trackType;
        private readonly TrackEventType _eventType;

        public TrackType TrackType { get { return _trackType; } }
        public TrackEventType EventType { get { return _eventType; } }

        public TrackEvent(TrackType trackType, TrackEventType eventType)
        {
            _trackType = trackType;
            _eventType = eventType;
        }
    }

    public class SoundtrackTrigger : MonoBehaviour
    {
        [SerializeField] private TrackType _trackType = TrackType.None;

        public void Play()
        {
            EventManager.RaiseEvent(new TrackEvent(_trackType, TrackEventType.Play));
        }

        public void Stop()
        {
            // SoundtrackManager ignores this stop unless this trigger's track is the current one.
            EventManager.RaiseEvent(new TrackEvent(_trackType, TrackEventType.Stop));
        }
    }
}
