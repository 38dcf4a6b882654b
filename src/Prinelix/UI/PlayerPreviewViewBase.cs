/*
 * Declares the player preview contract: a view whose model is set from PlayerModelPreviewFlags.
 */
using Prinelix.UI.MapEditor;
using Rewired;

namespace Prinelix.UI
{
    public abstract class PlayerPreviewViewBase : ViewAdapterBase
    {
		public abstract void SetState(PlayerModelPreviewFlags flags);
	} // class PlayerPreviewViewBase
} // namespace Prinelix.UI
