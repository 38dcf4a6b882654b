/*
 * A base placement modifier that returns the placement unchanged; subclasses override Modify to
 * adjust it.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class PlacementModifier : MonoBehaviour
    {
        public virtual Placement Modify(Placement placement, PrinelixRay ray)
        {
            return placement;
        }
    }
}
