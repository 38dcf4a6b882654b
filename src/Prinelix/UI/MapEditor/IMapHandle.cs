/*
 * Map handle view with a sprite and a read-only Vector3 Position; SetPosition takes a Vector2
 * screen position, while size and scale are set separately.
 */
using UnityEngine;

namespace Prinelix.UI.MapEditor
{
	public interface IMapHandle : IViewAdapter
	{
		#region Properties

		Vector3 Position { get; }
		ITextureViewAdapter HandleSprite { get; }

		#endregion

		#region Public Methods

		void SetSize(Vector2 size);
		void SetScale(Vector2 scale);
		void SetPosition(Vector2 screenPosition);

		#endregion
	}
}
