/*
 * Image adapter whose Color and Sprite only store the values assigned.
 */
using Prinelix.UI;
using UnityEngine;

public class NullImageViewAdapter : NullViewAdapter<NullImageViewAdapter>, IImageViewAdapter
{
    public Color Color { get; set; }
    public Sprite Sprite { get; set; }
}
