/*
 * Save menu for the map editor: a canvas group, save and back buttons, name and description input
 * fields, and a preview image.
 */
using Prinelix.UI.Architecture.IO.Menu.Adapters;

namespace Prinelix.UI.MapEditor
{
	public interface IMapEditorSaveMenuViewAdapter : IViewAdapter
	{
		#region Properties

		ICanvasGroupViewAdapter CanvasGroup { get; }
		ILabelButtonViewAdapter SaveButton { get; }
		ILabelButtonViewAdapter BackButton { get; }
		IInputFieldViewAdapter NameInputField { get; }
		IInputFieldViewAdapter DescriptionInputField { get; }
		IImageViewAdapter PreviewImage { get; }

		#endregion
	}
}
