/*
 * Paired events marking the start and end of a server join; the end event reports whether it
 * succeeded.
 */
using Prinelix.Events;
using UnityEngine.Assertions;

namespace Renmelia
{
    public class ServerJoinInProgressStarted: IEvent
    {
        public ServerJoinInProgressStarted() { }
    }

    public class ServerJoinInProgressEnded: IEvent
    {
        public bool Success; 
        public ServerJoinInProgressEnded(bool success)
        {
            Success = success; 
        }
    }
}
