/*
 * Mission trigger subtype whose per-frame Update has an empty body.
 */
using UnityEngine;
using Prinelix;

namespace Prinelix
{
	public class ProximityMissionTrigger : MissionTrigger
	{
		private void Update()
		{
		}
	}
}
