/*
 * Maps the adapter's Color onto any Unity UI Graphic, such as an Image, RawImage or Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class UGraphicViewAdapter : GraphicViewAdapterBase<Graphic>
    {
        public override Color Color
        {
            get
            {
                return Graphic.color;
            }
            set
            {
                Graphic.color = value;
            }
        }
    }
}
