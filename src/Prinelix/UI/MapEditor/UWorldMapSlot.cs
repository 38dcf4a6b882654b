/*
 * A world map slot that displays a map's small preview and a status icon. It reports click, hover
 * enter, hover leave and drop through events, each with this slot as sender. SetMap stores the
 * map, copies its preview image and derives the status icon from its state. Subscribers are
 * dropped in OnDestroy.
 */
using Prinelix.Terrain;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI.MapEditor
{
	public class UWorldMapSlot : ViewAdapterBase, IWorldMapSlot, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IDropHandler
	{
		[SerializeField]
		private UTextureViewAdapter _previewImage;

		[SerializeField]
		private GameObject _statusIcon;

		[SerializeField]
		private UButtonViewAdapter _button;

		public Map Map { get; private set; }

		public ITextureViewAdapter PreviewImage => _previewImage;

		public IButtonViewAdapter Button => _button;

		// Click
		public event MapSlotHandler Click;
		protected virtual void OnClick(IWorldMapSlot sender, PointerEventData eventData)
		{
			Click?.Invoke(sender, eventData);
		}

		// Enter
		public event MapSlotHandler Enter;
		protected virtual void OnEnter(IWorldMapSlot sender, PointerEventData eventData)
		{
			Enter?.Invoke(sender, eventData);
		}

		// Leave
		public event MapSlotHandler Leave;
		protected virtual void OnLeave(IWorldMapSlot sender, PointerEventData eventData)
		{
			Leave?.Invoke(sender, eventData);
		}

		// Drop
		public event MapSlotHandler Drop;
		/// <summary>
		/// Ignores the sender parameter and always raises with this slot.
		/// </summary>
		protected virtual void OnDrop(IWorldMapSlot sender, PointerEventData eventData)
		{
			Drop?.Invoke(this, eventData);
		}

		void IDropHandler.OnDrop(PointerEventData eventData)
		{
			OnDrop(this, eventData);
		}

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			OnClick(this, eventData);
		}

		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
		{
			OnEnter(this, eventData);
		}

		void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
		{
			OnLeave(this, eventData);
		}

		protected void OnDestroy()
		{
			Click = null;
			Enter = null;
			Leave = null;
			Drop = null;
		}

		public void SetMap(Map map)
		{
			Map = map;
			// Requires a non-null map with EditorData.
			PreviewImage.Texture = map.EditorData.SmallPreviewImage;
			SetState(map.EditorData.State);
		}

		public void SetState(MapEditorData.EMapState state)
		{
			// The icon shows for any state other than the enum's default value, and hides for the
			// default.
			var showStatus = state != default(MapEditorData.EMapState);
			_statusIcon.SetActive(showStatus);
		}
	}
}
