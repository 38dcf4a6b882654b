/*
 * Wraps a Unity Image, passing Color, Sprite and Enabled straight through to it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    [RequireComponent(typeof(Image))]
    public class UImageViewAdapter : ImageViewAdapterBase<Image>
    {
        public override Color Color
        {
            get
            {
                return Image.color;
            }
            set
            {
                Image.color = value;
            }
        }

        public override Sprite Sprite
        {
            get
            {
                return Image.sprite;
            }
            set
            {
                Image.sprite = value;
            }
        }

        /// <summary>
        /// Enabled toggles only the Image component. The GameObject and its children stay active.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return Image.enabled;
            }
            set
            {
                Image.enabled = value;
            }
        }
    }
}
