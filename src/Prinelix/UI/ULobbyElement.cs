/*
 * Lobby button that stores a session filter and labels itself by passing the filter's ToString
 * result to GetLeaderboardButtonTerm.
 */
namespace Prinelix.UI
{
  public class ULobbyElement : TMPLabelButtonViewAdapter, ILobbyElement
  {
    private Session_Filter _sessionFilter;
    public Session_Filter SessionFilter
    {
      get
      {
        return _sessionFilter;
      }
    }

    public void SetLobbyFilter(Session_Filter sessionFilter)
    {
      _sessionFilter = sessionFilter;
      Text = Prinelix.Language.LocalizationTerms.GetLeaderboardButtonTerm(SessionFilter.ToString());
    }
  }
}
