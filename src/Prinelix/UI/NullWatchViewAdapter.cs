/*
 * Fills the watch view role when no real watch is available, through one shared readonly static
 * instance. Each override only logs an error naming the member and otherwise does nothing, so the
 * calls reach no display. Camera returns null, so callers that use it need a null check.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class NullWatchViewAdapter : WatchViewAdapterBase
	{
		static readonly NullWatchViewAdapter _Instance = new NullWatchViewAdapter();

		/// <summary>
		/// Created once in the static initializer and returned on every read.
		/// </summary>
		public static NullWatchViewAdapter Instance
		{
			get { return _Instance; }
		}

		/// <summary>
		/// The controller is not stored.
		/// </summary>
		public override void SetController(WatchController controller)
		{
			Debug.LogError("NullWatchViewAdapter::SetController:: Not implemented!");
		}

        public override Camera Camera
        {
            // Returns null after logging the error.
            get { Debug.LogError("NullWatchViewAdapter::Camera:: Not implemented!"); return null; }
        }

		/// <summary>
		/// The temperature, units and heatwave setters log and then discard their argument.
		/// </summary>
		public override void SetTemperature(float temperature)
		{
			Debug.LogError("NullWatchViewAdapter::SetTemperature:: Not implemented!");
		}

        public override void SetTemperatureUnits(Temperature temperature)
        {
            Debug.LogError("NullWatchViewAdapter::SetTemperatureUnits:: Not implemented!");
        }

        public override void SetHeatwave(bool heatwave)
        {
            Debug.LogError("NullWatchViewAdapter::SetHeatwave:: Not implemented!");
        }

        public override void SetUVIndex(string uvIndex)
        {
            Debug.LogError("NullWatchViewAdapter::SetUVIndex:: Not implemented!");
        }

		/// <summary>
		/// The clock, date, day and UV strings are dropped after logging.
		/// </summary>
		public override void SetClock(string time)
		{
			Debug.LogError("NullWatchViewAdapter::SetClock:: Not implemented!");
		}

		public override void SetDate(string date)
		{
			Debug.LogError("NullWatchViewAdapter::SetDate:: Not implemented!");
		}

        public override void SetDays(string days)
        {
            Debug.LogError("NullWatchViewAdapter::SetDays:: Not implemented!");
        }

		/// <summary>
		/// The four needs setters and the five skill setters behave the same way: one log line per
		/// call and no change of state.
		/// </summary>
		public override void SetHealth(float health)
		{
			Debug.LogError("NullWatchViewAdapter::SetHealth:: Not implemented!");
		}

		public override void SetHunger(float hunger)
		{
			Debug.LogError("NullWatchViewAdapter::SetHunger:: Not implemented!");
		}

		public override void SetThirst(float thirst)
		{
			Debug.LogError("NullWatchViewAdapter::SetThirst:: Not implemented!");
		}

		public override void SetSleep(float sleep)
		{
			Debug.LogError("NullWatchViewAdapter::SetSleep:: Not implemented!");
		}

        /// <summary>
        /// Mode changes, including both cycle methods, keep no current mode, so cycling never
        /// advances.
        /// </summary>
        public override void SetWatchMode(int mode)
        {
            Debug.LogError("NullWatchViewAdapter::SetWatchMode:: Not implemented!");
        }

		public override void CycleWatchModeForward()
		{
			Debug.LogError("NullWatchViewAdapter::CycleWatchModeForward:: Not implemented!");
		}

		public override void CycleWatchModeBackward()
		{
			Debug.LogError("NullWatchViewAdapter::CycleWatchModeBackward:: Not implemented!");
		}

        public override void SetHunting(float hunting)
        {
            Debug.LogError("NullWatchViewAdapter::SetHunting:: Not implemented!");
        }

        public override void SetCooking(float cooking)
        {
            Debug.LogError("NullWatchViewAdapter::SetCooking:: Not implemented!");
        }

        public override void SetHarvesting(float harvesting)
        {
            Debug.LogError("NullWatchViewAdapter::SetHarvesting:: Not implemented!");
        }

        public override void SetPhysical(float physical)
        {
            Debug.LogError("NullWatchViewAdapter::SetPhysical:: Not implemented!");
        }

        public override void SetCraftsmanship(float craftsmanship)
        {
            Debug.LogError("NullWatchViewAdapter::SetCraftsmanship:: Not implemented!");
        }
	}
}
