/*
 * Null filled-image adapter; Color, Sprite and Fill merely hold written values, drawing nothing.
 */
using UnityEngine;

namespace Prinelix.UI {
    public class NullFilledImageViewAdapter : NullViewAdapter<NullFilledImageViewAdapter>, IFilledImageViewAdapter {
        public Color Color { get; set; }
        public Sprite Sprite { get; set; }
        public float Fill { get; set; }
    }
}
