/*
 * Offers a switch for the proximity check mode and a contract that checks a ghost transform
 * against a construction within a distance.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
	public enum ConstructingProximityCheckMode
	{
		Default,
		None
	}

	public interface IConstructingProximityCheck
	{
		bool CheckProximity(Constructing constructing, Transform ghost, float distance);
	}
}
