/*
 * A spot where birds of one species can land, which registers with the LandingSpotController while
 * it exists. Occupied and FlockChild are set from outside. Destroying a spot sends any bird on it
 * into TakingOff and clears Landed subscribers.
 */
using UnityEngine;

namespace Prinelix {
	public class LandingSpot : MonoBehaviour {
		private LandingSpotController _landingSpotController;

		[SerializeField]
		private FlockSpecies _species;

		public FlockSpecies Species {
			get { return _species; }
		}

		public FlockChild FlockChild { get; set; }

		public bool Occupied { get; set; }

		public event EmptyEventHandler Landed;

		/// <summary>
		/// Raises Landed when there are subscribers.
		/// </summary>
		protected virtual void OnLanded() {
			if (Landed != null) {
				Landed();
			}
		}

		public void Land() {
			OnLanded();
		}

		#region MonoBehaviour
		private void Start() {
			_landingSpotController = Singleton<LandingSpotController>.Instance;
			if (_landingSpotController != null) {
				_landingSpotController.AddLandingSpot(this);
			}
		}

		private void OnDestroy() {
			if (FlockChild != null) {
				FlockChild.CurrentState = FlockChildState.TakingOff;
				FlockChild = null;
			}
			if (_landingSpotController != null) {
				_landingSpotController.RemoveLandingSpot(this);
			}
			Landed = null;
		}

		private void OnDrawGizmos() {
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireSphere(transform.position, .3f);
		}
		#endregion
	}
}
