/*
 * Exposes a typed Photon Bolt state through the MultiplayerState property.
 */
using Photon.Bolt;

namespace Renmelia
{
	public interface IMultiplayerState<T> where T : IState
	{
		T MultiplayerState { get; }
	}
}
