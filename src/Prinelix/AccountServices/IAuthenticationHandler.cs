using System;

namespace Prinelix.AccountServices
{
	/// <summary>
	/// Login reports completion only through the callback, and failures arrive inside
	/// AuthCallbackInfo rather than as exceptions.
	/// </summary>
	public interface IAuthenticationHandler
	{
		/// <summary>
		/// If user is logged into platform.
		/// </summary>
		bool LoggedIn { get; }

		/// <summary>
		/// Authroize login to service.
		/// </summary>
		/// <param name="callback">Callback when app is logged in. Response will have error info built in for custom handling.</param>
		void Login(Action<AuthCallbackInfo> callback);
	}
}
