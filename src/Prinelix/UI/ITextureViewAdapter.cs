/*
 * Adapter for a view that shows a Texture with a settable tint Color.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public interface ITextureViewAdapter : IViewAdapter
	{
		#region Properties

		Texture Texture { get; set; }
		Color Color { get; set; }

		#endregion
	}
}
