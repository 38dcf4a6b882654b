/*
 * World map slot view that exposes a preview image and a button. Map has no setter, so SetMap is
 * the only way to change it through this interface, and SetState takes a MapEditorData.EMapState.
 * MapSlotHandler passes the slot and the pointer event data.
 */
using Prinelix.Terrain;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI.MapEditor
{
	public delegate void MapSlotHandler(IWorldMapSlot sender, PointerEventData eventData);

	public interface IWorldMapSlot : IViewAdapter
	{
		#region Properties

		GameObject gameObject { get; }
		Map Map { get; }
		ITextureViewAdapter PreviewImage { get; }
		IButtonViewAdapter Button { get; }

		#endregion

		#region Public Methods

		void SetMap(Map map);
		void SetState(MapEditorData.EMapState state);

		#endregion
	}
}
