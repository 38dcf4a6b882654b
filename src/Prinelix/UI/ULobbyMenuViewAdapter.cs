/*
 * Drives a Unity lobby menu panel. It shows and hides the panel, builds session-filter buttons and
 * ranked session rows from prefabs, and refreshes existing rows from a session map. The filter
 * buttons are tracked in _lobbyButtons, and rows live as children of _lobbyEntryElementContainer.
 * Hide destroys both containers' children and empties the set, so buttons and rows must be created
 * again after the next Show. CreateLobbydEntries always clears the previous rows before building
 * new ones.
 */
using System;
using System.Collections.Generic;
using Prinelix.Utilities;
using Renmelia;
using static Renmelia.MultiplayerTokens;
using Rewired;
using TMPro;
using UdpKit;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class ULobbyMenuViewAdapter : LobbyMenuViewAdapterBase
    {
        [SerializeField] 
        private GameObject _panel;
        
        [SerializeField] 
        private ULobbyElement _lobbyElementButtonPrefab;

        [SerializeField] 
        private ULobbyEntryElement _lobbyEntryElementPrefab;
        
        [SerializeField] 
        private Transform _lobbyButtonContainer;

        [SerializeField] 
        private UScrollviewViewAdapter _scrollView;

        [SerializeField] 
        private Transform _lobbyEntryElementContainer;

        [SerializeField]
        private TMPLabelViewAdapter _retrievingLabel;
        
        [SerializeField] 
        private TMPLabelViewAdapter _noLobbyEntriesLabel;

        [SerializeField]
        private UButtonViewAdapter _enterCodeButton;
        
        [SerializeField]
        private UButtonViewAdapter _backButton;
        
        [SerializeField] 
        private UButtonViewAdapter _applyButton;

        /// <summary>
        /// Returned by the Scrollview property. It is a separate field from _scrollView, which
        /// SessionFilterButton_Selected uses to bring filter buttons into view.
        /// </summary>
        [SerializeField] 
        private UScrollviewViewAdapter _crollview;

        [SerializeField] 
        private TMPOptionButtonViewAdapter _regionOptionButton;

        [SerializeField] 
        private TMPLabelViewAdapter _regionLabel;
        
        /// <summary>
        /// Filled by CreateLobbyButton and emptied only in Hide. A HashSet has no defined order, so
        /// the button GetFirstButton picks is not tied to creation order.
        /// </summary>
        private HashSet<ILobbyElement> _lobbyButtons = new HashSet<ILobbyElement>();

        public override IButtonViewAdapter EnterCodeButton => _enterCodeButton;
        public override IButtonViewAdapter BackButton => _backButton;

        public override IButtonViewAdapter ApplyButton => _applyButton;

        public override IScrollviewViewAdapter Scrollview => _crollview;

        public override IOptionButtonViewAdapter RegionOptionButton => _regionOptionButton;

        public override ILabelViewAdapter RegionLabel => _regionLabel;

        public override IEnumerable<ILobbyElement> LobyButtons => _lobbyButtons;

        private void Awake()
        {
            // Starts Visible in step with the panel's active state in the scene, so the base class
            // state matches what is on screen.
            Visible = _panel.activeSelf;
        }

        public override void Show()
        {
            if (!_panel.activeSelf)
            {
                _panel.SetActive(true);
            }

            base.Show();
        }

        public override void Hide()
        {
            // Teardown runs only while the panel is active, so a repeated Hide does nothing but
            // the base call.
            if (_panel.activeSelf)
            {
                _lobbyButtonContainer.DestroyAllChildren();
                _lobbyEntryElementContainer.DestroyAllChildren();
                
                _lobbyButtons.Clear();
                _panel.SetActive(false);
            }

            base.Hide();
        }

        public override ILobbyElement CreateLobbyButton(Session_Filter sessionFilter)
        {
            var lobbyButton = Instantiate(_lobbyElementButtonPrefab);
            // Passing false keeps the prefab's local layout instead of its world position under
            // the container.
            lobbyButton.transform.SetParent(_lobbyButtonContainer, false);
            lobbyButton.SetLobbyFilter(sessionFilter);
            // Selecting a filter button scrolls it into view through SessionFilterButton_Selected.
            lobbyButton.Selected += SessionFilterButton_Selected;

            _lobbyButtons.Add(lobbyButton);
            
            return lobbyButton;
        }
        
        private ULobbyEntryElement CreateLobbyEntryElement()
        {
            var lobbyEntryElement = Instantiate(_lobbyEntryElementPrefab);
            
            lobbyEntryElement.transform.SetParent(_lobbyEntryElementContainer, false);
            
            return lobbyEntryElement;
        }

        /// <summary>
        /// Updates rows in place without adding or removing any. A row keeps its old data when it
        /// lacks a ULobbyEntryElement, its guid is not in the map, or the session's token is null
        /// or destroyed.
        /// </summary>
        public override void UpdateLobbydEntries(Map<System.Guid, UdpSession> sessionList)
        {
            foreach (Transform entry in _lobbyEntryElementContainer)
            {
                var refreshedEntry = entry.GetComponent<ULobbyEntryElement>();

                if (!refreshedEntry.IsNullOrDestroyed() &&
                    sessionList.TryFind(refreshedEntry.GetGuid(), out var session) &&
                    !session.GetToken().IsNullOrDestroyed())
                {
                    refreshedEntry.SetSession(refreshedEntry.GetGuid(), session, refreshedEntry.GetSessionFilter());
                }
            }
        }

        public override ULobbyEntryElement CreateLobbydEntries(List<UdpSession> sessionList, Session_Filter selectedFilter, Guid selectedGuid, 
            Action<object> onEntryButtonClick, Action<ISelectableViewAdapter> onEntryButtonSelect)
        {
            CleanButtons();

            // Ranks count only shown sessions. For sessions A (shown), B (not shown) and C
            // (shown), A gets 1 and C gets 2.
            var playerRank = 1;
            ULobbyEntryElement playerEntry = null;

            foreach (var session in sessionList)
            {
                var sessionToken = session.GetToken();
                
                if (sessionToken != null && sessionToken.IsShowable())
                {
                    var entry = CreateLobbyEntryElement();

                    entry.SetSession(session.Id, session, selectedFilter);
                    entry.SetRank(playerRank++);

                    // The first shown row is the default result. A later row whose guid equals
                    // selectedGuid replaces it. If no session is shown, null is returned.
                    if (playerEntry == null)
                    {
                        playerEntry = entry;
                    }

                    if (entry.GetGuid() == selectedGuid)
                    {
                        playerEntry = entry;
                    }

                    // The entry prefab must carry a TMPLabelButtonViewAdapter, because the
                    // caller's click and select handlers are attached to it for each row.
                    var viewAdapter = entry.gameObject.GetComponent<TMPLabelButtonViewAdapter>();
                    viewAdapter.Click += onEntryButtonClick;
                    viewAdapter.Selected += onEntryButtonSelect;
                }
            }

            // Forces layout so the new rows have sizes and positions before the caller uses the
            // returned entry.
            Canvas.ForceUpdateCanvases();

            return playerEntry;
        }

        public override IButtonViewAdapter GetFirstButton()
        {
            var firstLobbyElement = _lobbyButtons.FirstOrDefault_NonAlloc();

            // With no filter buttons, for example after Hide cleared them, navigation falls back
            // to the back button.
            if (firstLobbyElement.IsNullOrDestroyed())
            {
                return _backButton;
            }
            
            return firstLobbyElement;
        }

        public override void CleanButtons()
        {
            foreach (Transform child in _lobbyEntryElementContainer)
            {
                // Destroy takes effect only at the end of the frame, so deactivating first hides
                // the row right away.
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
        }

        private void SessionFilterButton_Selected(ISelectableViewAdapter widget)
        {
            _scrollView.FocusElement(widget.transform);
        }

        public void ToggleNoEntriesFoundLabel(bool value)
        {
            _noLobbyEntriesLabel.transform.gameObject.SetActive(value);
        }
    }
}
