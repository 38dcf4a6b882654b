/*
 * A single fish whose bounds come from its renderer and whose interest area is a sphere of
 * _interestRadius.
 */
using System.Linq;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix
{
	public class SingleFish : FishBase
	{
		public float _interestRadius = 1f;

		public override bool CheckPositionInBounds( Vector3 position )
		{
			var b = FishRenderer.Bounds;
			return b.Contains( position );
		}

		public override bool CheckPositionInInterestRadius( Vector3 position )
		{
			// Compares squared distances, so a point exactly at the radius is outside.
			return ( transform.position - position ).sqrMagnitude < _interestRadius.Sqr();
		}

		public override Bounds GetBounds()
		{
			return FishRenderer.Bounds;
		}
	}
}
