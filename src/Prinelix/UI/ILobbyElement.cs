/*
 * Button adapter holding a read-only Session_Filter, which is replaced through SetLobbyFilter.
 */
using Prinelix.UI;

namespace Prinelix.UI
{
	public interface ILobbyElement : IButtonViewAdapter
	{
		#region Properties

		Session_Filter SessionFilter { get; }

		#endregion

		#region Public Methods

		void SetLobbyFilter(Session_Filter leaderboardData);

		#endregion
	}
}
