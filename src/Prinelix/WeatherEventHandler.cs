/*
 * Delegate type for handlers that take one WeatherEvent and return nothing.
 */
namespace Prinelix
{
	public delegate void WeatherEventHandler(WeatherEvent weather);
}
