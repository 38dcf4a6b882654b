/*
 * Extension methods that connect or disconnect all six mission broadcaster events to the matching
 * handlers on a listener.
 */
using Prinelix;

namespace Prinelix
{
    public static class IMissionEventListenerMixins
    {
        /// <summary>
        /// Each call adds one more subscription per event, so calling it twice for the same pair
        /// runs every handler twice per event.
        /// </summary>
        public static void ListenToBroadcaster(this IMissionEventListener listener, IMissionEventBroadcaster broadcaster)
        {
            broadcaster.MissionStarted += listener.MissionEventBroadcaster_MissionStarted;
            broadcaster.MissionCompleted += listener.MissionEventBroadcaster_MissionCompleted;
            broadcaster.MissionFailed += listener.MissionEventBroadcaster_MissionFailed;
            broadcaster.MissionEnded += listener.MissionEventBroadcaster_MissionEnded;
            broadcaster.EnteredMissionProximity += listener.MissionEventBroadcaster_EnteredMissionProximity;
            broadcaster.LeftMissionProximity += listener.MissionEventBroadcaster_LeftMissionProximity;
        }

        /// <summary>
        /// Removes one subscription per event and needs the same listener and broadcaster that were
        /// passed in; removing a handler that was never added does nothing.
        /// </summary>
        public static void UnlistenToBroadcaster(this IMissionEventListener listener, IMissionEventBroadcaster broadcaster)
        {
            broadcaster.MissionStarted -= listener.MissionEventBroadcaster_MissionStarted;
            broadcaster.MissionCompleted -= listener.MissionEventBroadcaster_MissionCompleted;
            broadcaster.MissionFailed -= listener.MissionEventBroadcaster_MissionFailed;
            broadcaster.MissionEnded -= listener.MissionEventBroadcaster_MissionEnded;
            broadcaster.EnteredMissionProximity -= listener.MissionEventBroadcaster_EnteredMissionProximity;
            broadcaster.LeftMissionProximity -= listener.MissionEventBroadcaster_LeftMissionProximity;
        }
    }
}
