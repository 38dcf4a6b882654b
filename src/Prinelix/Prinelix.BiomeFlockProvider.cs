/*
 * Supplies flock data for the zone at this object's position, preferring a list cached under the
 * zone's name and otherwise using the list for the zone's biome. It subscribes to the world's
 * ZoneEntered event in Start and unsubscribes in OnDestroy. GetFlockData flattens every biome list
 * into one lookup keyed by species.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
	public class BiomeFlockProvider : FlockProvider
	{
		private void Start()
		{
			if (Singleton<StrandedWorld>.Instance)
			{
				Singleton<StrandedWorld>.Instance.ZoneEntered += this.StrandedWorld_ZoneEntered;
			}
		}

		private void OnDestroy()
		{
			if (Singleton<StrandedWorld>.Instance)
			{
				Singleton<StrandedWorld>.Instance.ZoneEntered -= this.StrandedWorld_ZoneEntered;
			}
		}

		private void StrandedWorld_ZoneEntered(global::Zone zone)
		{
			if (this._previousZoneName != null && this._cachedFlocks.ContainsKey(this._previousZoneName))
			{
				foreach (FlockData flockData in this._cachedFlocks[this._previousZoneName])
				{
				}
			}
		}

		public override IList<FlockData> GetFlocks()
		{
			global::Zone zone = global::StrandedWorld.GetZone(base.transform.position, false);
			// A list cached under the zone name overrides the biome list. If the biome has no
			// entry in _biomeFlocks, the indexer throws KeyNotFoundException.
			if (this._cachedFlocks.ContainsKey(zone.ZoneName))
			{
				return this._cachedFlocks[zone.ZoneName];
			}
			return this._biomeFlocks[zone.Biome];
		}

		public IDictionary<FlockSpecies, FlockData> GetFlockData()
		{
			Dictionary<FlockSpecies, FlockData> flocksBySpecies = new Dictionary<FlockSpecies, FlockData>();
			foreach (KeyValuePair<global::Zone.BiomeType, List<FlockData>> biomeEntry in this._biomeFlocks)
			{
				foreach (FlockData flockData in biomeEntry.Value)
				{
					// Add throws ArgumentException if a species appears twice, whether in one
					// biome list or in two.
					flocksBySpecies.Add(flockData.Species, flockData);
				}
			}
			return flocksBySpecies;
		}

		private Dictionary<global::Zone.BiomeType, List<FlockData>> _biomeFlocks;

		private Dictionary<string, List<FlockData>> _cachedFlocks = new Dictionary<string, List<FlockData>>();

		private string _previousZoneName;
	}
}
