// Getters of a session token's published figures, as the lobby rows read them (Prinelix/UI/ULobbyEntryElement.cs).
namespace Renmelia
{
	/// <summary>
	/// Each getter returns one member of the session unchanged, with no conversion, rounding or
	/// default applied here.
	/// </summary>
	public static class SessionTokenExtensions
	{
		/// <summary>
		/// The only getter that calls a method on the session; the others read members directly.
		/// </summary>
		public static string getCosmeticName(this MultiplayerTokens.Session session) => session.GetCosmeticName();

		/// <summary>
		/// Seconds.
		/// </summary>
		public static float getTimePlayed(this MultiplayerTokens.Session session) => session.TimePlayed;

		/// <summary>
		/// A whole count, unlike the two time getters, which return seconds as floats.
		/// </summary>
		public static int getDaysSurvived(this MultiplayerTokens.Session session) => session.DaysSurvived;

		/// <summary>
		/// Seconds.
		/// </summary>
		public static float getQuickestScape(this MultiplayerTokens.Session session) => session.QuickestScape;

		/// <summary>
		/// Hopped and explored come from separate members; neither is derived from the other.
		/// </summary>
		public static int getIslandsHopped(this MultiplayerTokens.Session session) => session.IslandsHopped;

		public static int getIslandsExplored(this MultiplayerTokens.Session session) => session.IslandsExplored;

		public static int getFishFished(this MultiplayerTokens.Session session) => session.FishFished;

		public static int getEnemiesKilled(this MultiplayerTokens.Session session) => session.EnemiesKilled;

		public static int getAnimalsTrapped(this MultiplayerTokens.Session session) => session.AnimalsTrapped;

		/// <summary>
		/// Like the other counts, this is returned as the int the session holds.
		/// </summary>
		public static int getItemsCrafted(this MultiplayerTokens.Session session) => session.ItemsCrafted;
	}
}
