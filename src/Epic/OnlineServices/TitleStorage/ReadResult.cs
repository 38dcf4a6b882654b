/*
 * Title-storage read outcomes numbered 1 to 3; the default value 0 matches no member.
 */
namespace Epic.OnlineServices.TitleStorage
{
	public enum ReadResult
	{
		RrContinuereading = 1,
		RrFailrequest,
		RrCancelrequest
	}
}
