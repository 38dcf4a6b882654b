using Prinelix.Terrain;
using System;

namespace Prinelix.AccountServices
{
	/// <summary>
	/// Interface to request mods installed on users platfomr. 
	/// </summary>
	public interface IUserContentProvider
	{
		/// <summary>
		/// Request user content by on-interface event completion 'LoadedUserContent'.
		/// </summary>
		void RequestUserContent();

		/// <summary>
		/// Event to subscribe that will pull 'LoadedContentArgs' information from the interface.
		/// </summary>
		event Action<LoadedContentArgs> LoadedUserContent;
	}
}
