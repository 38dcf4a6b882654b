/*
 * Read outcomes numbered from 1, so the default value 0 matches no member.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public enum ReadResult
	{
		ContinueReading = 1,
		FailRequest,
		CancelRequest
	}
}
