/*
 * Plain value structs: one names a leaderboard and its display type, the other holds one user's
 * rank and value.
 */
using Prinelix.Server;
using Newtonsoft.Json;

namespace Prinelix
{
  public struct LeaderboardData
  {
    public string Name;
    public ELeaderboardDisplayType DisplayType;
  }

  public struct LeaderboardEntryData
  {
    public string Username;
    public int Rank;
    public int Value;
  }
}
