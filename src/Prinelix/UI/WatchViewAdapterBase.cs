/*
 * Defines what a watch display must accept: a controller and a camera, temperature and units,
 * clock, date and day strings, needs and skill values, and mode selection with forward and
 * backward cycling. TMPBeepiWatchViewAdapter shows these values, and NullWatchViewAdapter only
 * logs an error for each one.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public abstract class WatchViewAdapterBase : ViewAdapterBase
	{
        public abstract Camera Camera { get; }

		public abstract void SetController(WatchController controller);
		public abstract void SetTemperature(float temperature);
        public abstract void SetTemperatureUnits(Temperature temperature);
        public abstract void SetHeatwave(bool heatwave);
        public abstract void SetUVIndex(string uvIndex);
		public abstract void SetClock(string time);
		public abstract void SetDate(string date);
        public abstract void SetDays(string days);
		/// <summary>
		/// In TMPBeepiWatchViewAdapter, the needs and skill setters write their value straight into
		/// a slider's NormalizedValue.
		/// </summary>
		public abstract void SetHealth(float health);
		public abstract void SetHunger(float hunger);
		public abstract void SetThirst(float thirst);
		public abstract void SetSleep(float sleep);
        public abstract void SetWatchMode(int mode);
		public abstract void CycleWatchModeForward();
		public abstract void CycleWatchModeBackward();
        
        public abstract void SetHunting(float hunting);
        public abstract void SetCooking(float cooking);
        public abstract void SetHarvesting(float harvesting);
        public abstract void SetPhysical(float physical);
        public abstract void SetCraftsmanship(float craftsmanship);
	}
}
