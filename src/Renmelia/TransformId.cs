/*
 * Transform identifiers: Null is 0 and Unknown is 1, followed by four named targets.
 */
namespace Renmelia
{
	public enum TransformId
	{
		Null = 0,
		Unknown = 1,
		ReceivedEntities = 2,
		SaveContainer = 3,
		PiscusManager = 4,
		Zones = 5
	}
}
