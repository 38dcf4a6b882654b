/*
 * Shows the leaderboards menu for one player. Show and Hide pair their subscriptions: view events,
 * the back button, leaderboard handler events and Rewired input delegates are added in Show and
 * removed in Hide. Both return early when the view is already in the requested state. Each
 * downloaded leaderboard becomes a button, and the first one is clicked automatically so its
 * entries load without input. Clicking a leaderboard requires a Steam logon. It shows a
 * placeholder row for the user and requests the leaderboard's entries and the user's own entry,
 * which arrive through the handler events.
 */
using UnityEngine;
using Prinelix.AccountServices;
using Prinelix.Language;
using System;
using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine.EventSystems;
using Rewired;

namespace Prinelix.UI
{
    using Player = global::Rewired.Player;
    public class LeaderboardsMenuPresenter : MonoBehaviour
    {
        [SerializeField]
        private LeaderboardsMenuViewAdapterBase _view;

        private ILeaderboardElement _firstLeaderboardElement;

        private Player _currentPlayerInput;

        public event Action ShowView;
        public event Action HideView;

        private void OnDestroy()
        {
            ShowView = null;
            HideView = null;
        }

        private void View_ShowView()
        {
            ShowView?.Invoke();
        }

        private void View_HideView()
        {
            HideView?.Invoke();
        }

        public void Show(Player input)
        {
            if (_view.Visible)
                return;

            _currentPlayerInput = input;

            _view.ShowView += View_ShowView;
            _view.HideView += View_HideView;
            _view.BackButton.Click += BackButton_Click;
            _view.Show();

            // Without a connection, the menu stays open behind a dialog whose acceptance hides it.
            // Downloads and input delegates are skipped on this path.
            if (!GLeaderboardHandler.Get().Connected)
            {
                DialogueBox.Show(_currentPlayerInput, "LEADERBOARDS_MENU_DB_SORRY_TITLE", "Not connected", DialogueButton.Ok, DialogueIcon.Warning).Accept += Hide;
                return;
            }

            var leaderboardHandler = GLeaderboardHandler.Get();
            leaderboardHandler.LeaderboardDownloaded += LeaderboardHandler_LeaderboardDownloaded;
            leaderboardHandler.LeaderboardEntriesDownloaded += LeaderboardHandler_LeaderboardEntriesDownloaded;
            leaderboardHandler.LeaderboardEntryDownloadedForUser += LeaderboardHandler_LeaderboardEntryDownloadedForUser;
            leaderboardHandler.DownloadLeaderboards();

            SubscribeToInputEvents();
        }

        public void Hide()
        {
            if (!_view.Visible)
                return;

            // Input delegates are removed before _currentPlayerInput is cleared below, because
            // removal goes through that player.
            UnsubscribeFromInputEvents();

            var leaderboardHandler = GLeaderboardHandler.Get();
            leaderboardHandler.LeaderboardDownloaded -= LeaderboardHandler_LeaderboardDownloaded;
            leaderboardHandler.LeaderboardEntriesDownloaded -= LeaderboardHandler_LeaderboardEntriesDownloaded;
            leaderboardHandler.LeaderboardEntryDownloadedForUser -= LeaderboardHandler_LeaderboardEntryDownloadedForUser;

            // The view is hidden before its ShowView and HideView handlers are detached, so the
            // HideView event still reaches this presenter's listeners.
            _view.Hide();

            _view.ShowView -= View_ShowView;
            _view.HideView -= View_HideView;
            _view.BackButton.Click -= BackButton_Click;

            // Clearing the first element lets the next Show auto-click the first leaderboard
            // again.
            _firstLeaderboardElement = null;
            _currentPlayerInput = null;
        }

        private void SubscribeToInputEvents()
        {
            _currentPlayerInput.AddInputEventDelegate(Rewired_BackButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)MapActions.UI_Cancel);
            _currentPlayerInput.AddInputEventDelegate(Rewired_BackButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)MapActions.UI_Back);
        }

        private void UnsubscribeFromInputEvents()
        {
            _currentPlayerInput?.RemoveInputEventDelegate(Rewired_BackButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)MapActions.UI_Cancel);
            _currentPlayerInput?.RemoveInputEventDelegate(Rewired_BackButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, (int)MapActions.UI_Back);
        }

        private void LeaderboardButton_Click(object sender)
        {
            if (Steamworks.SteamUser.BLoggedOn())
            {
                if (sender is ILeaderboardElement element)
                {
                    _view.SetLeaderboard(element.LeaderboardData);
                    // A rank and value of -1 give the local user a placeholder row until
                    // LeaderboardEntryDownloadedForUser replaces it.
                    _view.SetUserLeaderboardEntry(new LeaderboardEntryData { Username = GAccountService.Get().LocalUser.UserInfo.DisplayName, Rank = -1, Value = -1 });

                    var leaderboardHandler = GLeaderboardHandler.Get();
                    leaderboardHandler.DownloadLeaderboardEntries(element.LeaderboardData.Name);
                    leaderboardHandler.DownloadLeaderboardEntryForUser(element.LeaderboardData.Name);
                }
            }
            else
            {
                string title = "TEXT_ERROR";
                string message = Localization.GetLanguageHandler().Localize("LEADERBOARDS_MENU_DB_NO_INTERNET_DESC");
                // Without a Steam logon, the error dialog goes to player 0 rather than the stored
                // player, and accepting it closes the menu.
                DialogueBox.Show(ReInput.players.GetPlayer(0), title, message, DialogueButton.Ok, DialogueIcon.Information).Accept += () => { Hide(); };
            }
        }

        private void Rewired_BackButtonPressed(InputActionEventData data)
        {
            BackButton_Click(null);
        }

        private void BackButton_Click(object sender)
        {
            Hide();
        }

        private void LeaderboardHandler_LeaderboardDownloaded(LeaderboardData leaderboardData)
        {
            _view.CreateLeaderboardButton(leaderboardData).Click += LeaderboardButton_Click;

            // This runs only while no first element is stored: the first button in the view's list
            // is clicked, which loads its entries, and focus moves to the first button.
            if (_firstLeaderboardElement.IsNullOrDestroyed())
            {
                _firstLeaderboardElement = _view.LeaderboardButtons.FirstOrDefault_NonAlloc();
                _firstLeaderboardElement?.PerformClick();
                _view.SelectFirstButton();
            }
        }

        private void LeaderboardHandler_LeaderboardEntriesDownloaded(IEnumerable<LeaderboardEntryData> leaderboardEntries)
        {
            // A null entry set leaves the current rows untouched.
            if (leaderboardEntries == null)
                return;

            _view.CreateLeaderboardEntries(leaderboardEntries);
        }

        private void LeaderboardHandler_LeaderboardEntryDownloadedForUser(LeaderboardEntryData leaderboardEntry)
        {
            _view.SetUserLeaderboardEntry(leaderboardEntry);
        }

        private bool CheckConnection()
        {
            // Only complete unreachability counts as no connection; any other reachability state
            // returns true.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }

            return true;
        }
    }
}
