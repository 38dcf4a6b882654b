using System;
using Epic.OnlineServices.Connect;

namespace Epic.OnlineServices
{
	/// <summary>
	/// MaxCount is capped at 100 per page and 0 means 10; e.g. 250 results take three pages at the
	/// cap, or 25 at the default.
	/// </summary>
	public static class Common
	{
		/// <summary>
		/// Maximum number of items that can be requested in a single page
		/// </summary>
		public const int PagequeryMaxcountMaximum = 100;

		/// <summary>
		/// Default number of items requested in a single page if the PageQuery struct has MaxCount set to 0.
		/// </summary>
		public const int PagequeryMaxcountDefault = 10;

		/// <summary>
		/// The most recent version of the ::EOS_PageQuery struct.
		/// </summary>
		public const int PaginationApiLatest = 1;

		/// <summary>
		/// The most recent version of the ::EOS_PageQuery struct.
		/// </summary>
		public const int PagequeryApiLatest = 1;

		/// <summary>
		/// An invalid notification ID.
		/// </summary>
		public const ulong InvalidNotificationid = 0UL;

		/// <summary>
		/// The maximum length for a <see cref="Epic.OnlineServices.Connect.ProductUserId" />
		/// </summary>
		public const int ProductuseridMaxLength = 128;

		/// <summary>
		/// The maximum length for a <see cref="Epic.OnlineServices.EpicAccountId" />
		/// </summary>
		public const int EpicaccountidMaxLength = 32;
	}

	internal static class Config
	{
		/// <summary>
		/// Name of the native SDK binary; only the Win64 shipping name appears here.
		/// </summary>
		public const string BinaryName = "EOSSDK-Win64-Shipping";
	}

	/// <summary>
	/// Account platform numbers are explicit, so each keeps its value if entries are reordered.
	/// </summary>
	public enum ExternalAccountType
	{
		Epic = 0,
		Steam = 1,
		Psn = 2,
		Xbl = 3,
		Discord = 4,
		Gog = 5,
		Nintendo = 6,
		Uplay = 7,
		Openid = 8,
		Apple = 9
	}

	internal interface ICallbackInfo
	{
		IntPtr ClientDataAddress { get; }
	}

	internal interface IInitializable
	{
		void Initialize();
	}

	/// <summary>
	/// NotLoggedIn, UsingLocalProfile and LoggedIn take 0, 1 and 2 in declaration order.
	/// </summary>
	public enum LoginStatus
	{
		NotLoggedIn,
		UsingLocalProfile,
		LoggedIn
	}
}
