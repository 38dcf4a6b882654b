using Prinelix.Obfuscated.Users;
using Prinelix.AccountServices;

namespace Prinelix.AccountServices
{
	/// <summary>
	/// Allows platform in layer of service and platform clients.
	/// </summary>
	public interface IAccountService
	{
		/// <summary>
		/// Name of the service.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// If the account is connected properly and service initialized.
		/// </summary>
		bool Initialized { get; }

		/// <summary>
		///	Platform response for the current real user. <br/>
		/// Set to <code>null</code> if not initialized.
		/// </summary> 
		AccountUser LocalUser { get; }

		/// <summary>
		/// Handler for logging into service.
		/// </summary>
		IAuthenticationHandler GetAuthenticationHandler();

		/// <summary>
		/// Handler for achievements on platform.
		/// </summary>
		IAchievementsHandler GetAchievementsHandler();

		/// <summary>
		/// Handler for leaderboards on platform.
		/// </summary>
		ILeaderboardHandler GetLeaderboardsHandler();
	}
}
