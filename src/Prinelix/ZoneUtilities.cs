/*
 * Extension methods that look up ISaveableReference objects by MiniGuid, either across zones' save
 * containers or beneath a Transform. The zone versions return the first non-null result a
 * container gives, in zone order; the Transform versions log an error and return default for a
 * default id.
 */
using System.Linq;

using UnityEngine;

using Renmelia;

using Prinelix.Utilities;

namespace Prinelix
{
    public static class ZoneUtilities
	{
		#region Zone Based Procedural Object Helpers
		/// <summary>
		/// Returns the first match from the zones' save containers, or default(T) when no
		/// zone has a match.
		/// </summary>
		public static T FindObject<T>(this System.Collections.Generic.IEnumerable<Zone> zones, MiniGuid referenceId)
			where T : ISaveableReference
		{
			return zones.Select(z => z.SaveContainer.FindObject<T>(referenceId)).Where(o => o != null).FirstOrDefault_NonAlloc();
		}

        public static T FindObjectRanged<T>(this System.Collections.Generic.IEnumerable<Zone> zones, MiniGuid referenceId, int startIndex, int range = -1)
            where T : ISaveableReference
        {
            return zones.Select(z => z.SaveContainer.FindObjectRanged<T>(referenceId, startIndex, range)).Where(o => o != null).FirstOrDefault_NonAlloc();
        }
        #endregion


        #region Save Container (ZONE GENERATION) Based Procedural Object Helpers
        public static T FindObject<T>(this Transform transform, MiniGuid referenceId, bool includeInactive = false)
			where T : ISaveableReference
		{
			if (referenceId.IsDefault())
			{
				Debug.LogError("FindObject:: Reference id was empty!");

				return default(T);
			}


			// Searches this transform and all its descendants, including inactive ones only when
			// includeInactive is true, and returns the first whose ReferenceId equals the id.
			var objects = transform.GetComponentsInChildren<T>(includeInactive);

			return objects.FirstOrDefault_NonAlloc((obj, id) => obj.ReferenceId.Equals(id), referenceId);
		}

		public static T FindObjectRanged<T>(this Transform transform, MiniGuid referenceId, int startIndex, int range = -1)
			where T : ISaveableReference
		{
			if (referenceId.IsDefault())
			{
				Debug.LogError("FindObjectRanged:: Reference id was empty!");

				return default;
			}

			var childCount = transform.childCount;

			var start = Mathf.Max(0, startIndex);
			// Checks direct children only, one T component each: startIndex 5 with range 3 over 20
			// children checks children 5 to 7, and range -1 runs to the last child.
			var end = range == -1 ? childCount : Mathf.Min(startIndex + range, childCount);
			for (int i = start; i < end; i++)
			{
				var child = transform.GetChild(i);

				var find = child.GetComponent<T>();
				if (find != null)
				{
					if (find.ReferenceId.Equals(referenceId))
						return find;
				}
			}

			return default;
		}
		#endregion
	}
}
