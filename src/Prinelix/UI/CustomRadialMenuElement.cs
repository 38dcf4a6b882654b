/*
 * Radial menu element whose Format step is overridden to do nothing.
 */
namespace Prinelix.UI
{
    public class CustomRadialMenuElement : InventoryRadialMenuElement
    {
        protected override void Format()
        {
        }
    }
}
