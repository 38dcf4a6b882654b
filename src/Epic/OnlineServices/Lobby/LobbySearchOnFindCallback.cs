/*
 * Lobby search find callbacks: a typed info object publicly and a native pointer internally.
 */
namespace Epic.OnlineServices.Lobby
{
	public delegate void LobbySearchOnFindCallback(LobbySearchFindCallbackInfo data);

	internal delegate void LobbySearchOnFindCallbackInternal(nint messagePtr);
}
