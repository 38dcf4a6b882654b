/*
 * Photon Bolt protocol token that also exposes an OnPeer hook.
 */
using Photon.Bolt;

namespace Renmelia
{
	public interface IMultiplayerMessage : IProtocolToken
	{
		void OnPeer();
	}
}
