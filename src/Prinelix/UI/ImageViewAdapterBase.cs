/*
 * Base for image adapters: it exposes abstract Color and Sprite, and finds the TImage component on
 * the same GameObject the first time Image is read, keeping it for later reads.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public abstract class ImageViewAdapterBase<TImage> : ViewAdapterBase, IImageViewAdapter where TImage : MonoBehaviour
    {
        TImage _image;

        protected TImage Image
        {
            get
            {
                if (_image == null)
                {
                    _image = GetComponent<TImage>();
                }

                return _image;
            }
        }

        public abstract Color Color { get; set; }
        public abstract Sprite Sprite { get; set; }
    }
}
