/*
 * Marks a spot where an animal of one species can wait inside; it registers with
 * HidingSpotController on Start and unregisters on destroy, and sets an animal waiting in it back
 * to Idle when destroyed.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System.Collections.Generic;

namespace Prinelix
{
	public class HidingSpot : MonoBehaviour
	{
		HidingSpotController _hidingSpotController;

		[SerializeField]
		LandSpecies _species;
		public LandSpecies Species { get { return _species; } }
		public LandAnimal HideChild { get; set; }	// The animal that is waiting inside of this spot.
		public bool Occupied { get; set; }

		public event EmptyEventHandler Hid;
		protected virtual void OnHid()
		{
			Hid?.Invoke();
		}

		void Start()
		{
			_hidingSpotController = HidingSpotController.Instance;
			if(_hidingSpotController != null)
			{
				// Registration happens only if the controller already exists at Start; otherwise
				// the spot is never found.
				_hidingSpotController.HidingSpots.Add( this );
			}
		}

		void OnDestroy()
		{
			if(HideChild)
			{
				HideChild.CurrentState = LandAnimalState.Idle;
			}
			if(_hidingSpotController != null)
			{
				_hidingSpotController.HidingSpots.Remove( this );
			}
			// Dropping subscribers so the destroyed spot keeps no handlers alive.
			Hid = null;
		}

		void OnDrawGizmos()
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere( transform.position, 0.3f );
		}
	}
}
