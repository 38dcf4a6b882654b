/*
 * Adds read/write access to an Image's fillAmount, the value SmoothFill eases. Unity clamps it to
 * the 0 to 1 range.
 */
using Prinelix.UI;

namespace Prinelix.UI
{
    public class UFilledImageViewAdapter : UImageViewAdapter, IFilledImageViewAdapter, IImageViewAdapter, IViewAdapter
    {
        public float Fill
        {
            get
            {
                return Image.fillAmount;
            }
            set
            {
                Image.fillAmount = value;
            }
        }
    }
}
