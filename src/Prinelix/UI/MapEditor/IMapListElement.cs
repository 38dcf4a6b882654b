/*
 * Describes one map entry in a list: it holds a Map with Popular and Featured flags, and exposes
 * labels, a preview image and edit and delete buttons. Edit and delete clicks and the begin, drag
 * and end phases of a drag are all raised through MapListElementHandler, which passes the element
 * itself and the pointer event data.
 */
using Prinelix.Terrain;
using Prinelix.UI.Architecture.IO.Menu.Adapters;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI.MapEditor
{
	/// <summary>
	/// Shared signature for all five events, so one handler method can serve edit, delete and drag
	/// events alike.
	/// </summary>
	public delegate void MapListElementHandler(IMapListElement sender, PointerEventData eventData);

	public interface IMapListElement : IViewAdapter
	{
		#region Properties

		GameObject gameObject { get; }
		Map Map { get; set; }
		bool Popular { get; set; }
		bool Featured { get; set; }
		ILabelViewAdapter NameLabel { get; }
		ILabelViewAdapter DescriptionLabel { get; }
		ILabelViewAdapter AuthorLabel { get; }
		ILabelViewAdapter VersionLabel { get; }
		ITextureViewAdapter PreviewImage { get; }
		ILabelButtonViewAdapter EditButton { get; }
		ILabelButtonViewAdapter DeleteButton { get; }

		#endregion

		#region Events

		event MapListElementHandler EditClick;
		event MapListElementHandler DeleteClick;
		event MapListElementHandler BeginDrag;
		event MapListElementHandler Drag;
		event MapListElementHandler EndDrag;

		#endregion
	}
}
