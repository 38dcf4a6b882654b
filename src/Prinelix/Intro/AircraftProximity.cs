/*
 * Polls once a second for the player closest to _proximityPosition, and fires EnteredProximity or
 * LeftProximity only when that player crosses the zone boundary. The zone is an upright cylinder
 * of radius 10 around the anchor on the XZ plane. It spans from just above the anchor's height to
 * 8 units above it.
 */
using Prinelix.Serialization;
using Prinelix.Utilities;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Vector3 = UnityEngine.Vector3;

namespace Prinelix.Intro
{
    public class AircraftProximity : MonoBehaviour
    {
        [SerializeField]
        private bool _debug;
        
        private const float PROXIMITY_HEIGHT = 8f;
        private const float PROXIMITY_DISTANCE = 10f;

        [SerializeField] [FormerlySerializedAs("_position")]
        private Transform _proximityPosition;
        
        /// <summary>
        /// Last reported state; events fire only when the new check differs from this value.
        /// </summary>
        private bool _inProximity;

        [Header("EVENTS")]
        public UnityEvent EnteredProximity;
        public UnityEvent LeftProximity;

        private void Start()
        {
            InvokeRepeating(nameof(Update_InvokeRepeating), 0f, 1f);
        }
        
        private void Update_InvokeRepeating()
        {
            // Polling pauses during level loads and server joins, and the last state is kept
            // meanwhile.
            if (LevelLoader.IsLoading() || LevelLoader.IsServerJoinInProgress)
            {
                return;
            }

            // An infinite search radius means a player at any distance is considered.
            var player = PlayerUtilities.FindClosestPlayer(_proximityPosition.position, float.PositiveInfinity);

            if (player.IsNullOrDestroyed())
            {
                return;
            }

            var inProximity = CheckBounds(player.transform.position);

            if (inProximity && !_inProximity)
            {
                EnterProximity();
            }
            else if (!inProximity && _inProximity)
            {
                LeaveProximity();
            }
        }

        private void EnterProximity()
        {
            EnteredProximity?.Invoke();
            _inProximity = true;
        }

        private void LeaveProximity()
        {
            LeftProximity?.Invoke();
            _inProximity = false;
        }

        /// <summary>
        /// Example: an anchor at (0, 0, 0) and a player at (6, 2, 8) give a horizontal squared
        /// distance of 36 + 64 = 100, which is not below 100, so the player is outside; all three
        /// bounds are strict.
        /// </summary>
        private bool CheckBounds(Vector3 position)
        {
            return (Vector3Tools.SqrDistanceOnAxis(_proximityPosition.position, position, Vector3Tools.xz) < (PROXIMITY_DISTANCE).Sqr()
                && position.y > _proximityPosition.position.y && position.y < _proximityPosition.position.y + PROXIMITY_HEIGHT);
        }
    }
}
