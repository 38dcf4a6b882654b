/*
 * Leaderboard button that stores its data and labels itself with the term GetLeaderboardButtonTerm
 * returns for the data's name.
 */
namespace Prinelix.UI
{
  public class ULeaderboardElement : TMPLabelButtonViewAdapter, ILeaderboardElement
  {
    private LeaderboardData _leaderboardData;
    public LeaderboardData LeaderboardData
    {
      get
      {
        return _leaderboardData;
      }
    }

    public void SetLeaderboardData(LeaderboardData leaderboardData)
    {
      _leaderboardData = leaderboardData;
      Text = Prinelix.Language.LocalizationTerms.GetLeaderboardButtonTerm(_leaderboardData.Name);
    }
  }
}
