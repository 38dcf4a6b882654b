/*
 * Declares the save slot menu contract: an array of slot buttons plus apply and cancel buttons.
 */
namespace Prinelix.UI
{
    public abstract class ChangeSaveSlotViewBase : MenuViewAdapterBase
    {
		public abstract IButtonViewAdapter[] SlotButtons { get; }
		public abstract IButtonViewAdapter ApplyButton { get; }
		public abstract IButtonViewAdapter CancelButton { get; }
	}
}
