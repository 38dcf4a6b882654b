/*
 * Connects the mission's events to the listener returned by the broadcaster relay at Start and
 * disconnects them on destroy.
 */
namespace Prinelix
{
    public class MissionInitializer : MissionInitializerBase
    {
        protected override void WireMission()
        {
            MissionEventBroadcasterRelay.GetMissionEventListener().ListenToBroadcaster(Mission);
        }

        protected override void UnwireMission()
        {
            MissionEventBroadcasterRelay.GetMissionEventListener().UnlistenToBroadcaster(Mission);
        }
    }
}
