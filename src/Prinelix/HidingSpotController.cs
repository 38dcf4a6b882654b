/*
 * Holds every registered hiding spot and returns the nearest unoccupied one of a species within a
 * maximum distance that also passes an optional predicate.
 */
using System;
using System.Collections.Generic;
using Prinelix;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
	public class HidingSpotController : Singleton<HidingSpotController>
	{
		List<HidingSpot> _hidingSpots = new List<HidingSpot>( 20 );
		public IList<HidingSpot> HidingSpots { get { return _hidingSpots; } }

		// Returns a hiding spot for a given species.
		public HidingSpot FindHidingSpot( LandSpecies species, Vector3 position, float maxDistance, Predicate<HidingSpot> predicate )
		{
			// Strict < means that, among equal distances, the first in list order wins, so
			// shuffling makes that choice random.
			_hidingSpots.Shuffle();

			var result = default( HidingSpot );
			// Compares squared distances; spots exactly at maxDistance are excluded, and null is
			// returned when none match.
			var minDistance = maxDistance.Sqr();

			for(int i = 0; i < _hidingSpots.Count; i++)
			{
				if(_hidingSpots[i].Species == species && !_hidingSpots[i].Occupied)
				{
					if(predicate == null || predicate( _hidingSpots[i] ))
					{
						var distance = ( _hidingSpots[i].transform.position - position ).sqrMagnitude;
						if(distance < minDistance)
						{
							result = _hidingSpots[i];
							minDistance = distance;
						}
					}
				}
			}

			return result;
		}
	}
}
