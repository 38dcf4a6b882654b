/*
 * Runs wave-height queries for every registered IQueryWaves object, and once per second sorts
 * those objects into in range or out of range. Objects register and unregister themselves through
 * Add and Remove. FixedUpdate sends their queries to Ceto.Ocean at most once per rendered frame:
 * DoQueries sets a flag that only LateUpdate clears. The poll uses the horizontal position of each
 * object's first wave query. It counts as in range when within 120 units of any player or inside a
 * zone that is loading or loaded; otherwise OutOfRange is called.
 */
using System.Collections.Generic;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix
{
    public class BuoyancyManager : Singleton<BuoyancyManager>
    {
        private const int POLL_INTERVAL_SECONDS = 1;
        private const float OUT_OF_RANGE_DISTANCE = 120f;

        /// <summary>
        /// A set, so adding the same query object twice registers it once, and Remove drops it
        /// whatever its count.
        /// </summary>
        private readonly HashSet<IQueryWaves> _queries = new HashSet<IQueryWaves>();
        private int _stepCount;
        private bool _queriesDoneThisFrame;

        public void Add(IQueryWaves query)
        {
            _queries.Add(query);
        }

        public void Remove(IQueryWaves query)
        {
            _queries.Remove(query);
        }

        private void Start()
        {
            // The first poll runs one second after Start, then every second after that.
            InvokeRepeating("Poll_InvokeRepeating", POLL_INTERVAL_SECONDS, POLL_INTERVAL_SECONDS);
        }

        protected override void OnDestroy()
        {
            _queries.Clear();
            base.OnDestroy();
        }

        private void FixedUpdate()
        {
            // A frame can contain several physics steps. This check keeps the extra steps from
            // querying the ocean again until LateUpdate resets the flag.
            if(_queriesDoneThisFrame)
                return;
            _stepCount++;
            DoQueries();
            _stepCount = 0;
        }

        private void LateUpdate()
        {
            _queriesDoneThisFrame = false;
        }

        private void DoQueries()
        {
            foreach (IQueryWaves query in _queries)
            {
                // Inactive objects keep their registration but send no queries until they become
                // active again.
                if (!query.Active)
                    continue;
                foreach (Ceto.WaveQuery waveQuery in query.WaveQueries)
                {
                    Ceto.Ocean.Instance.QueryWaves(waveQuery);
                }
            }
            _queriesDoneThisFrame = true;
        }

        private void Poll_InvokeRepeating()
        {
            foreach (IQueryWaves query in _queries)
            {
                if (!query.Active)
                    continue;
                // Only the first wave query is used as the object's position. An object with no
                // queries gets neither InRange nor OutOfRange.
                Ceto.WaveQuery waveQuery = query.WaveQueries.FirstOrDefault_NonAlloc();
                if (waveQuery == null)
                    continue;
                // Y is fixed at 0, so the distance to a player also includes the player's height.
                Vector3 queryPosition = new Vector3(waveQuery.posX, 0f, waveQuery.posZ);
                if (CheckInRangeOfPlayer(queryPosition))
                {
                    query.InRange();
                    continue;
                }
                if (CheckInRangeOfActiveZone(queryPosition))
                {
                    // The zone check runs only for objects that no player is near.
                    query.InRange();
                    continue;
                }
                query.OutOfRange();
            }
        }

        private bool CheckInRangeOfPlayer(Vector3 queryPosition)
        {
            foreach (IPlayer player in PlayerRegistry.AllPlayers)
            {
                // Squared distances avoid a square root. The limit is 120 squared, which is 14400.
                if ((player.transform.position - queryPosition).sqrMagnitude < PrinelixMath.Sqr(OUT_OF_RANGE_DISTANCE))
                    return true;
            }
            return false;
        }

        private bool CheckInRangeOfActiveZone(Vector3 queryPosition)
        {
            Zone zone = StrandedWorld.GetZone(queryPosition, false);
            if (zone != null)
            {
                if (zone.Loading || zone.Loaded)
                    return true;
            }
            return false;
        }
    }
}
