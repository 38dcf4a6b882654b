/*
 * Lets callers set a graphic's Color through the non-generic base. The generic subclass finds the
 * TGraphic component on the same GameObject on first use and caches it.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public abstract class GraphicViewAdapterBase : ViewAdapterBase
    {
        public abstract Color Color { get; set; }
    }

    public abstract class GraphicViewAdapterBase<TGraphic> : GraphicViewAdapterBase where TGraphic : Component
    {
        TGraphic _graphic;

        protected TGraphic Graphic
        {
            get
            {
                if (!_graphic)
                {
                    _graphic = GetComponent<TGraphic>();
                }
                return _graphic;
            }
        }
    }
}
