// Stand-in for the Epic Online Services C# SDK: the callback info classes that the partial SDK in src/Epic names but lacks.
// Nothing here calls the service: the game runs without an Epic account, so none of these callbacks is ever raised.

namespace Epic.OnlineServices.Achievements
{
	/// <summary>
	/// Every callback info class in this file is empty, while in the EOS SDK each one carries the
	/// data of its call or notification, such as its ClientData and, for a completed call, a
	/// ResultCode.
	/// </summary>
	public class OnAchievementsUnlockedCallbackInfo
	{
	}

	public class OnAchievementsUnlockedCallbackV2Info
	{
	}

	public class OnQueryDefinitionsCompleteCallbackInfo
	{
	}

	public class OnQueryPlayerAchievementsCompleteCallbackInfo
	{
	}

	public class OnUnlockAchievementsCompleteCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.Auth
{
	public class DeletePersistentAuthCallbackInfo
	{
	}

	public class LinkAccountCallbackInfo
	{
	}

	/// <summary>
	/// The SDK's LoginCallbackInfo reports the login's ResultCode and LocalUserId, and this stub
	/// holds neither.
	/// </summary>
	public class LoginCallbackInfo
	{
	}

	public class LoginStatusChangedCallbackInfo
	{
	}

	public class LogoutCallbackInfo
	{
	}

	public class VerifyUserAuthCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.Connect
{
	public class AuthExpirationCallbackInfo
	{
	}

	public class CreateDeviceIdCallbackInfo
	{
	}

	public class CreateUserCallbackInfo
	{
	}

	public class DeleteDeviceIdCallbackInfo
	{
	}

	public class LinkAccountCallbackInfo
	{
	}

	public class LoginCallbackInfo
	{
	}

	public class LoginStatusChangedCallbackInfo
	{
	}

	public class QueryExternalAccountMappingsCallbackInfo
	{
	}

	public class QueryProductUserIdMappingsCallbackInfo
	{
	}

	public class TransferDeviceIdAccountCallbackInfo
	{
	}

	public class UnlinkAccountCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.Ecom
{
	public class CheckoutCallbackInfo
	{
	}

	public class QueryEntitlementsCallbackInfo
	{
	}

	public class QueryOffersCallbackInfo
	{
	}

	public class QueryOwnershipCallbackInfo
	{
	}

	public class QueryOwnershipTokenCallbackInfo
	{
	}

	public class RedeemEntitlementsCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.Friends
{
	public class AcceptInviteCallbackInfo
	{
	}

	public class OnFriendsUpdateInfo
	{
	}

	public class QueryFriendsCallbackInfo
	{
	}

	public class RejectInviteCallbackInfo
	{
	}

	public class SendInviteCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.Leaderboards
{
	public class OnQueryLeaderboardDefinitionsCompleteCallbackInfo
	{
	}

	public class OnQueryLeaderboardRanksCompleteCallbackInfo
	{
	}

	public class OnQueryLeaderboardUserScoresCompleteCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.Lobby
{
	public class CreateLobbyCallbackInfo
	{
	}

	public class DestroyLobbyCallbackInfo
	{
	}

	public class JoinLobbyAcceptedCallbackInfo
	{
	}

	public class JoinLobbyCallbackInfo
	{
	}

	public class KickMemberCallbackInfo
	{
	}

	public class LeaveLobbyCallbackInfo
	{
	}

	public class LobbyInviteAcceptedCallbackInfo
	{
	}

	public class LobbyInviteReceivedCallbackInfo
	{
	}

	public class LobbyMemberStatusReceivedCallbackInfo
	{
	}

	public class LobbyMemberUpdateReceivedCallbackInfo
	{
	}

	public class LobbySearchFindCallbackInfo
	{
	}

	public class LobbyUpdateReceivedCallbackInfo
	{
	}

	public class PromoteMemberCallbackInfo
	{
	}

	public class QueryInvitesCallbackInfo
	{
	}

	public class RejectInviteCallbackInfo
	{
	}

	public class SendInviteCallbackInfo
	{
	}

	public class UpdateLobbyCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.Logging
{
	/// <summary>
	/// Empty in this stub, while the SDK's LogMessage carries a log line's category, message text
	/// and level.
	/// </summary>
	public class LogMessage
	{
	}
}

namespace Epic.OnlineServices.P2P
{
	public class OnIncomingConnectionRequestInfo
	{
	}

	public class OnQueryNATTypeCompleteInfo
	{
	}

	public class OnRemoteConnectionClosedInfo
	{
	}
}

namespace Epic.OnlineServices.PlayerDataStorage
{
	public class DeleteFileCallbackInfo
	{
	}

	public class DuplicateFileCallbackInfo
	{
	}

	/// <summary>
	/// In the SDK this info also reports how many bytes have been transferred and the file's total
	/// size, and here it holds nothing.
	/// </summary>
	public class FileTransferProgressCallbackInfo
	{
	}

	public class QueryFileCallbackInfo
	{
	}

	public class QueryFileListCallbackInfo
	{
	}

	public class ReadFileCallbackInfo
	{
	}

	public class ReadFileDataCallbackInfo
	{
	}

	public class WriteFileCallbackInfo
	{
	}

	public class WriteFileDataCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.Presence
{
	public class JoinGameAcceptedCallbackInfo
	{
	}

	public class PresenceChangedCallbackInfo
	{
	}

	public class QueryPresenceCallbackInfo
	{
	}

	public class SetPresenceCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.Sessions
{
	public class DestroySessionCallbackInfo
	{
	}

	public class EndSessionCallbackInfo
	{
	}

	public class JoinSessionAcceptedCallbackInfo
	{
	}

	public class JoinSessionCallbackInfo
	{
	}

	public class QueryInvitesCallbackInfo
	{
	}

	public class RegisterPlayersCallbackInfo
	{
	}

	public class RejectInviteCallbackInfo
	{
	}

	public class SendInviteCallbackInfo
	{
	}

	public class SessionInviteAcceptedCallbackInfo
	{
	}

	public class SessionInviteReceivedCallbackInfo
	{
	}

	public class SessionSearchFindCallbackInfo
	{
	}

	public class StartSessionCallbackInfo
	{
	}

	public class UnregisterPlayersCallbackInfo
	{
	}

	public class UpdateSessionCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.Stats
{
	public class IngestStatCompleteCallbackInfo
	{
	}

	public class OnQueryStatsCompleteCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.TitleStorage
{
	public class DeleteCacheCallbackInfo
	{
	}

	public class FileTransferProgressCallbackInfo
	{
	}

	public class QueryFileCallbackInfo
	{
	}

	public class QueryFileListCallbackInfo
	{
	}

	public class ReadFileCallbackInfo
	{
	}

	public class ReadFileDataCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.UI
{
	public class HideFriendsCallbackInfo
	{
	}

	public class OnDisplaySettingsUpdatedCallbackInfo
	{
	}

	public class ShowFriendsCallbackInfo
	{
	}
}

namespace Epic.OnlineServices.UserInfo
{
	public class QueryUserInfoByDisplayNameCallbackInfo
	{
	}

	public class QueryUserInfoByExternalAccountCallbackInfo
	{
	}

	public class QueryUserInfoCallbackInfo
	{
	}
}
