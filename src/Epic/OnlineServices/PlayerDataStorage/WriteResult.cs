/*
 * Write outcomes numbered 1 to 4; a default value of 0 matches no member.
 */
namespace Epic.OnlineServices.PlayerDataStorage
{
	public enum WriteResult
	{
		ContinueWriting = 1,
		CompleteRequest,
		FailRequest,
		CancelRequest
	}
}
