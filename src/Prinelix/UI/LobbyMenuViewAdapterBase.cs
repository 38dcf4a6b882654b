/*
 * Declares the lobby menu contract over UdpKit sessions. It covers filter buttons built per
 * Session_Filter, entry creation from a session list, entry updates from a Guid-keyed session map,
 * button cleanup, and the apply button, scroll view and region widgets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
    public abstract class LobbyMenuViewAdapterBase : MenuViewAdapterBase
    {
		public abstract IEnumerable<ILobbyElement> LobyButtons { get; }
		public abstract IButtonViewAdapter EnterCodeButton { get; }
		public abstract IButtonViewAdapter BackButton { get; }
		public abstract IOptionButtonViewAdapter RegionOptionButton { get; }

		public abstract ILobbyElement CreateLobbyButton(Session_Filter sessionFilter);
		/// <summary>
		/// Takes the selected filter and Guid plus two callbacks, one for entry clicks and one for
		/// entry selection, and returns the ULobbyEntryElement it builds.
		/// </summary>
		public abstract ULobbyEntryElement CreateLobbydEntries(List<UdpKit.UdpSession> sessionList, Session_Filter selectedFilter, Guid selectedGuid, Action<object> onEntryButtonClick, Action<ISelectableViewAdapter> onEntrySelect);
		public abstract void UpdateLobbydEntries(UdpKit.Map<Guid, UdpKit.UdpSession> sessionList);
		public abstract void CleanButtons();
		public abstract IButtonViewAdapter ApplyButton { get; }
		public abstract IScrollviewViewAdapter Scrollview { get; }
		public abstract ILabelViewAdapter RegionLabel { get; }
	}
}
