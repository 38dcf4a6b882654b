/*
 * A radial menu element whose Format step does nothing; StorageMenuPresenter checks for this type
 * to switch to the inventory menu.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class StorageRadialMenuElement : CustomRadialMenuElement
    {
        protected override void Format() { }
    }
}
