// The game's hotkey action ids, as HotkeyController subscribes to them in Rewired (see RewiredAction).
namespace Prinelix.Gui.Events
{
	/// <summary>
	/// Hotkey actions. Hotkey1 is key 1 (67); Hotkey2 is id 68, which no binding uses, so the keys
	/// 2 to 0 are Hotkey3 to Hotkey11 (69 to 77).
	/// </summary>
	public enum Actions
	{
		Hotkey1 = RewiredAction.Hotkey_1,
		Hotkey2 = 68,
		Hotkey3 = RewiredAction.Hotkey_2,
		Hotkey4 = RewiredAction.Hotkey_3,
		Hotkey5 = RewiredAction.Hotkey_4,
		Hotkey6 = RewiredAction.Hotkey_5,
		Hotkey7 = RewiredAction.Hotkey_6,
		Hotkey8 = RewiredAction.Hotkey_7,
		Hotkey9 = RewiredAction.Hotkey_8,
		Hotkey10 = RewiredAction.Hotkey_9,
		Hotkey11 = RewiredAction.Hotkey_0
	}
}
