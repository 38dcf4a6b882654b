using System;
using Renmelia;
using Prinelix.Utilities;
using Prinelix.Serialization.Json;
using Prinelix.Logging;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Prinelix
{
	/// <summary>
	/// Any object that holds fuel up to a fixed capacity and can take fuel from another source.
	/// Refill takes the fuel on offer and returns a float; the amount used or left over depends on
	/// FuelCapacity and Fuel.
	/// </summary>
	public interface IHaveFuel
	{
		float FuelCapacity { get; }
		float Fuel { get; }

		/// <summary>
		/// Will add to the actual fueling
		/// </summary>
		/// <param name="availableFuel"> how much fuel do u want to offer</param>
		/// <returns>the amount of fuel used and taken to countain the current fuelable instance</returns>
		float Refill(float availableFuel);
	}

	public static class IHaveFuelMixins
	{
		public static bool CanRefill( this IHaveFuel fuelable )
		{
			// True while there is room left, so a full container reports false.
			return fuelable.Fuel < fuelable.FuelCapacity;
		}
	}

	public class InteractiveObject_FUELCAN : InteractiveObject, IHaveFuel
	{
		#region Variables

		[SerializeField]
		private float _fuel;

		[HideInInspector]
		public UnityEvent Refilled;

		[HideInInspector]
		public UnityEvent Filled;

		#endregion //Variables

		#region IHaveFuel

		/// <summary>
		/// Fixed capacity of 4 for every can.
		/// </summary>
		public float FuelCapacity
		{
			get
			{
				return 4f;
			}
		}

		public float Fuel
		{
			get
			{
				return _fuel;
			}
		}

		#endregion

		#region InteractiveObject

		public override string GetHealthTerm()
		{
			return "ITEM_DISPLAY_HEALTH_FUEL_LABEL";
		}

		public override float GetHealthUnits()
		{
			// Fuel bar from 0 to 1; for example 3 fuel gives 0.75.
			if (!Mathf.Approximately(_fuel, 0f))
			{
				return Mathf.Clamp01(_fuel / FuelCapacity);
			}
			return 0f;
		}

		public override void OnDestroy()
		{
			// Listeners are removed and the events nulled before the base teardown so nothing
			// fires on a destroyed can.
			Refilled.RemoveAllListeners();
			Filled.RemoveAllListeners();

			Refilled = null;
			Filled = null;

			base.OnDestroy();
		}

		public float Refill(float availableFuel)
		{
            // Takes the smaller of the free space and the offered amount; for example with 2.5 in
            // the can and 3 offered, 1.5 is taken. Negative offers give a negative result and
            // change nothing.
            float missingFuel = Mathf.Min(
                FuelCapacity - _fuel, 
                availableFuel
                );

			if (missingFuel > 0f) {
                _fuel += missingFuel;
                _fuel = Mathf.Clamp(_fuel, 0f, FuelCapacity);
				Refilled?.Invoke();
			}

			return missingFuel;
		}

		public float Fill(IHaveFuel fuelable)
		{
			// Offers the whole content and subtracts only what the target took; for example a can
			// holding 4 filling a target that takes 1 keeps 3.
			float fuelUsed = fuelable.Refill(_fuel);

			if (fuelUsed > 0f) {
				_fuel -= fuelUsed;
				_fuel = Mathf.Clamp(_fuel, 0f, FuelCapacity);
				Filled?.Invoke();
			}

			return fuelUsed;
		}

        public override JObject Save()
        {
        	JObject data = base.Save();
        	data.AddField("Fuel", _fuel);
			return data;
        }

        public override void Load(JObject data)
        {
        	base.Load(data);
        	JObject fieldFuel = data.GetField("Fuel");
        	// A missing field keeps the serialized starting fuel.
        	if( fieldFuel != null )
        	{
        		_fuel = fieldFuel.GetValue<float>();
        	}
        }

        #endregion //InteractiveObject
    }

}
