/*
 * Extension that moves a DateTime back by a possibly fractional hour count.
 */
using System;

namespace Prinelix.Utilities
{
	public static class DateTimeTools
	{
		public static DateTime RemoveHours(this DateTime time, float hours)
		{
			return time.AddHours(-hours);
		}
	}
}
