/*
 * Event object that pairs a zone id with that zone's JSON data, for listeners on the event system.
 */
using Prinelix.Events;
using Prinelix.Serialization.Json;

namespace Renmelia
{
    public class ZoneDownloadedEvent : IEvent
    {
        public int ZoneId;
        public JObject Zone;

        public ZoneDownloadedEvent(int zoneId, JObject zone)
        {
            ZoneId = zoneId;
            Zone = zone;
        }
    }
}
