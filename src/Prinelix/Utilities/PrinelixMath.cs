using UnityEngine;

namespace Prinelix.Utilities
{
	public static class PrinelixMath
	{
		/// <summary>
		/// Fractional part of a value, keeping its sign.
		/// </summary>
		public static float Frac(float value)
		{
			// Truncation goes toward zero, so -2.75 gives -0.75.
			return (float)(value - System.Math.Truncate(value));
		}

		public static float Sqr(this float value)
		{
			return value * value;
		}

		/// <summary>
		/// Returns value between 0 and 1 for a value between min and max.
		/// </summary>
		public static float Normalize(this float value, float min, float max)
		{
			// Not clamped, e.g. 15 in 0..10 gives 1.5. min equal to max divides by zero.
			return (value - min) / (max - min);
		}

		/// <summary>
		/// Returns max if the value is below min, min if the value is above max, otherwise the value itself.
		/// </summary>
		public static int IntWrap(int value, int min, int max)
		{
			// Wraps one step to the far end, e.g. with 0..3, 4 gives 0 and -1 gives 3.
			if (value < min)
				return max;
			if (value > max)
				return min;

			return value;
		}

	}
}
