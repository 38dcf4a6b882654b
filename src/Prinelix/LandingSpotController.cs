/*
 * Holds the live list of landing spots and picks a free one for a species near a given position.
 */
using Prinelix.Utilities;
using Renmelia;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix {
	public class LandingSpotController : Singleton<LandingSpotController> {
		private readonly List<LandingSpot> _landingSpots = new List<LandingSpot>(100);

		public void AddLandingSpot(LandingSpot landingSpot) {
			_landingSpots.Add(landingSpot);
		}

		public void RemoveLandingSpot(LandingSpot landingSpot) {
			_landingSpots.Remove(landingSpot);
		}

		/// <summary>
		/// Shuffles the list on each call so equal distances do not favor one spot. Returns the
		/// nearest free spot of that species passing the predicate and strictly within maxDistance,
		/// compared squared (30 becomes 900), or null.
		/// </summary>
		public LandingSpot FindLandingSpot(FlockSpecies species, Vector3 position, float maxDistance, System.Predicate<LandingSpot> predicate) {
			_landingSpots.Shuffle();
			LandingSpot result = null;
			var currentSqrDistance = maxDistance.Sqr();
			for (var i = 0; i < _landingSpots.Count; i++) {
				if (_landingSpots[i].Species == species && !_landingSpots[i].Occupied) {
					if (predicate == null || predicate(_landingSpots[i])) {
						var distance = (_landingSpots[i].transform.position - position).sqrMagnitude;
						if (distance < currentSqrDistance) {
							result = _landingSpots[i];
							currentSqrDistance = distance;
						}
					}
				}
			}
			return result;
		}
	}
}
