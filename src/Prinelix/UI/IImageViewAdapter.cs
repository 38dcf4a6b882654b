/*
 * View adapter for an image whose tint Color and Sprite can be read and replaced.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public interface IImageViewAdapter : IViewAdapter
	{
		#region Properties

		Color Color { get; set; }
		Sprite Sprite { get; set; }

		#endregion
	}
}
