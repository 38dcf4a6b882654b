/*
 * Menu post effect that takes a mask texture and can be shown or hidden.
 */
using UnityEngine;

namespace Prinelix.PostEffects
{
	public interface IMenuEffectsController
	{
		void SetMaskTexture(Texture2D texture);
		void Show();
		void Hide();
	}
}
