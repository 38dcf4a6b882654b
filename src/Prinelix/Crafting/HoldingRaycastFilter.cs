/*
 * Accepts every hit unless a holding container is set and ContainsNestedChild reports the hit
 * transform as nested under it.
 */
using Prinelix.Utilities;
using Zentania;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class HoldingRaycastFilter : IRaycastFilter
    {
        readonly Transform _holdingContainer;

        public HoldingRaycastFilter(Transform holdingContainer)
        {
            _holdingContainer = holdingContainer;
        }

        public bool Validate(RaycastHit hit)
        {
            if (_holdingContainer == null)
                return true;
            return !_holdingContainer.ContainsNestedChild(hit.transform);
        }
    }
}
