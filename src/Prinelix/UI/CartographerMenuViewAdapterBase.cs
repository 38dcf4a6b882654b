/*
 * Declares the view contract for the cartographer menu. A concrete subclass supplies the canvas
 * group, map handle, world map slot prefab and its container, the local and remote map list
 * containers, a search field, status and info labels, and the action buttons, on top of the
 * MenuViewAdapterBase menu behavior.
 */
using Prinelix.UI.MapEditor;

namespace Prinelix.UI
{
    public abstract class CartographerMenuViewAdapterBase : MenuViewAdapterBase
    {
		public abstract ICanvasGroupViewAdapter CanvasGroup { get; }
		public abstract IMapHandle MapHandle { get; }
		public abstract UWorldMapSlot MapSlotPrefab { get; }
		public abstract UnityEngine.GameObject MapSlotsContainer { get; }
		public abstract UnityEngine.GameObject LocalMapListContainer { get; }
		public abstract UnityEngine.GameObject RemoteMapListContainer { get; }
		public abstract IInputFieldViewAdapter SearchInputField { get; }
		public abstract ILabelViewAdapter RetrievingLabel { get; }
		public abstract ILabelViewAdapter NoMapsLabel { get; }
		public abstract IButtonViewAdapter LocalMapsButton { get; }
		public abstract IButtonViewAdapter RemoteMapsButton { get; }
		public abstract ILabelButtonViewAdapter RandomizeButton { get; }
		public abstract ILabelButtonViewAdapter ApplyButton { get; }
		public abstract ILabelButtonViewAdapter CreateIslandButton { get; }
		public abstract ILabelButtonViewAdapter CancelButton { get; }
		public abstract ILabelViewAdapter WorldSeedLabel { get; }
		public abstract ILabelViewAdapter InfoLabel { get; }

		/// <summary>
		/// Returns a new map list element built under the container transform passed in.
		/// </summary>
		public abstract IMapListElement CreateMapListElement(UnityEngine.Transform container);
	}
}
