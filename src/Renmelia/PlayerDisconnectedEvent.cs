using Prinelix;
using Prinelix.Events;

namespace Renmelia
{
    public class PlayerDisconnectedEvent: IEvent
    {
        public int PlayerId;
        public DisconnectPayLoad DisconnectPayload; 
        public PlayerDisconnectedEvent(int playerId, DisconnectPayLoad disconnectPayLoad)
        {
            DisconnectPayload = disconnectPayLoad;
            PlayerId = playerId;
        }

        /// <summary>
        /// True when this machine is the one that lost the connection, rather than a server seeing
        /// a remote client leave.
        /// </summary>
        public bool AmIDisconnected
        {
            get
            {
                if(!Game.Mode.IsMultiplayer())
                {
                    //In single player the player has been disconnected 
                    return true; 
                }

                if(!Game.Mode.IsServer())
                {
                    //I am a client (not the server), and so I must have been disconnected from the server (not a remote client) 
                    return true; 
                }

                //I am the server, and this disconnect message is related to my own id 
                //(otherwise I am the server but a remote client was disconnected) 
                return PlayerId == 0; 
            }
        }

        /// <summary>
        /// Gives no dialog for a remote client leaving; otherwise defers to the payload, whose
        /// dialog may still be suppressed.
        /// </summary>
        public bool TryGetDisconnectDialog(out string title, out string content)
        {
            title = content = string.Empty; 

            if(!AmIDisconnected) return false;
            return DisconnectPayload.TryGetDisconnectDialog(out title, out content); 
        }
    }
}
