/*
 * UV index bands with implicit values from Low = 0 to Extreme = 4.
 */
namespace Prinelix
{
	public enum UVIndex
	{
		Low,
		Moderate,
		High,
		VeryHigh,
		Extreme
	}
}
