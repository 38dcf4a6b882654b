/*
 * Event carrying the id of a player who connected.
 */
using Prinelix.Events;

namespace Renmelia
{
    public class PlayerConnectedEvent: IEvent
    {
        public int PlayerId;
        public PlayerConnectedEvent(int playerId)
        {
            PlayerId = playerId;
        }
    }
}
