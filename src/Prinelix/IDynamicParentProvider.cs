// Gives the transform that loose objects (dropped or released pickupables) are parented to.
using UnityEngine;

namespace Prinelix
{
    public interface IDynamicParentProvider
    {
        /// <summary>
        /// The parent for an object that leaves a holder or an inventory.
        /// </summary>
        Transform GetParent();
    }
}
