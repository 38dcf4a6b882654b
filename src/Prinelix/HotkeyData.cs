/*
 * Holds one hotkey slot: its number, a referenced id, and observable locked and crafting type
 * values that start locked and Empty.
 */
using Prinelix.Crafting;
using Prinelix.UI;
using Renmelia;

using ReadOnlyHotkey = Prinelix.UI.IPropertyReadOnly<Prinelix.Crafting.CraftingType>;
using Hotkey = Prinelix.ICraftStorage;

namespace Prinelix
{
	public class HotkeyData
	{
		public int Number;
		public MiniGuid ReferenceId;
		public Property<bool> Locked = new Property<bool>(true);
		public Property<CraftingType> CraftingType = new Property<CraftingType>(Crafting.CraftingType.Empty);
	}
}
