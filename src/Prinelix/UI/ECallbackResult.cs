// The result codes of an account service callback (AuthCallbackInfo.Result).
namespace Prinelix.UI
{
	/// <summary>
	/// Callback results. OK is zero; any other value is an error code that is shown in hex.
	/// </summary>
	public static class ECallbackResult
	{
		public const int E_CALLBACK_RESULT_OK = 0;
	}
}
