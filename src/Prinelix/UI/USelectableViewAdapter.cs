/*
 * Concrete adapter for any Unity Selectable. It passes Interactable to the component the base
 * class finds and returns that component as the underlying element.
 */
using Prinelix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class USelectableViewAdapter : SelectableViewAdapterBase<Selectable>
    {
        public override bool Interactable
        {
            get
            {
                return Selectable.interactable;
            }
            set
            {
                Selectable.interactable = value;
            }
        }

        public override Selectable GetUnderlyingElement()
        {
            return Selectable;
        }
    }
}
