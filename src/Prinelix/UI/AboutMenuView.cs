/*
 * Declares a view for the About menu that exposes a categories container.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public abstract class AboutMenuView : ViewAdapterBase
    {
        public abstract Transform CategoriesContainer { get; }
    }
}
