/*
 * Cloud region choices, each tagged with two identical display strings through Description; best
 * is 0 and therefore the default.
 */
namespace Renmelia
{
	public enum CloudRegion
	{
		[Description("AUTO", "AUTO")]
		best = 0,
		[Description("ASIA", "ASIA")]
		asia = 1,
		[Description("AUSTRALIA", "AUSTRALIA")]
		au = 2,
		[Description("CANADA", "CANADA")]
		cae = 3,
		[Description("EUROPE", "EUROPE")]
		eu = 5,
		[Description("INDIA", "INDIA")]
		ind = 6,
		[Description("JAPAN", "JAPAN")]
		jp = 7,
		[Description("RUSSIA", "RUSSIA")]
		ru = 8,
		[Description("RUSSIA, EAST", "RUSSIA, EAST")]
		rue = 9,
		[Description("SOUTH AFRICA", "SOUTH AFRICA")]
		za = 10,
		[Description("SOUTH AMERICA", "SOUTH AMERICA")]
		sa = 11,
		[Description("SOUTH KOREA", "SOUTH KOREA")]
		kr = 12,
		/// <summary>
		/// Values 4 and 13 are skipped, so the numbering is not contiguous and casts must use the
		/// listed numbers.
		/// </summary>
		[Description("USA, EAST", "USA, EAST")]
		us = 14,
		[Description("USA, WEST", "USA, WEST")]
		usw = 15
	}
}
