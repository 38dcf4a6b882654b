/*
 * Map editor menu view: a canvas group, resume, save and quit buttons, and a label for the map
 * title.
 */
using Prinelix.UI.Architecture.IO.Menu.Adapters;

namespace Prinelix.UI.MapEditor
{
	public interface IMapEditorMenuViewAdapter : IViewAdapter
	{
		#region Properties

		ICanvasGroupViewAdapter CanvasGroup { get; }
		ILabelButtonViewAdapter ResumeButton { get; }
		ILabelButtonViewAdapter SaveButton { get; }
		ILabelButtonViewAdapter QuitButton { get; }
		ILabelViewAdapter MapTitleLabel { get; }

		#endregion
	}
}
