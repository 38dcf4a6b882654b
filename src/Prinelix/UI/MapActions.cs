// The game's UI map action ids, as the menus read them from Rewired (see RewiredAction).
namespace Prinelix.UI
{
	/// <summary>
	/// Actions of the UI map. Cancel and Back are the two actions that close a menu (31 and 39,
	/// UI_Cancel and UI_Escape of RewiredAction). Tab moves focus between fields; its id is one
	/// that RewiredAction leaves free.
	/// </summary>
	public enum MapActions
	{
		UI_Cancel = RewiredAction.UI_Cancel,
		UI_Back = RewiredAction.UI_Escape,
		UI_Tab = 37
	}
}
