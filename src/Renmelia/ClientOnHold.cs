/*
 * Tracks one client's pending requests: its id, when it last asked, in unscaled seconds unaffected
 * by time scaling, and how many requests it has made.
 */
using UnityEngine;

namespace Renmelia
{
    public class ClientOnHold
    {
        string _requestClientId;
        public string RequestClientId { get => _requestClientId; set => _requestClientId = value; }

        float _lastRequestTime;
        public float LastRequestTime { get => _lastRequestTime; set => _lastRequestTime = value; }

        int _requests;
        public int Requests { get => _requests; set => _requests = value; }

        public ClientOnHold(string requestClientId)
        {
            RequestClientId = requestClientId;
            LastRequestTime = Time.unscaledTime;
            // Construction counts as the first request.
            Requests = 1; 
        }
    }
}
