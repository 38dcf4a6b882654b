/*
 * Returns the inspector-configured flock list itself on every call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix {
	public class SimpleFlockProvider : FlockProvider {
		[SerializeField]
		private List<FlockData> _flocks;

		public override IList<FlockData> GetFlocks() {
			return _flocks;
		}
	}
}
