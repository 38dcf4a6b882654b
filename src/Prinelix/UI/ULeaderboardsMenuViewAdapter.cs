/*
 * Runs the leaderboards menu. It builds one button per leaderboard, fills a scrolling list with
 * entry rows for the chosen board, and fills a separate row for the user. SetLeaderboard stores
 * the board's display type and shows the retrieving label. CreateLeaderboardEntries and
 * SetUserLeaderboardEntry then format their values with that stored type. Buttons are kept in a
 * set so one of them can receive first focus. Hide destroys every generated button and row.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;
using UnityEngine.Assertions;

using Prinelix.Utilities;

namespace Prinelix.UI
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class ULeaderboardsMenuViewAdapter : LeaderboardsMenuViewAdapterBase
    {
        #region Inspector

        [SerializeField] private GameObject                         _panel                          = null;

        [SerializeField] private ULeaderboardElement                _leaderboardButtonPrefab        = null;
        [SerializeField] private LeaderboardEntryElement            _leaderboardEntryElementPrefab  = null;

        [SerializeField] private Transform                          _leaderboardButtonContainer     = null;
        [SerializeField] private UScrollviewViewAdapter             _scrollView                     = null;

        [SerializeField] private Transform                          _leaderboardEntryElementContainer = null;
        [SerializeField] private LeaderboardEntryElement            _userLeaderboardEntryElement      = null;

        [SerializeField] private TMPLabelViewAdapter                _retrievingLabel                  = null;
        [SerializeField] private TMPLabelViewAdapter                _noLeaderboardEntriesLabel        = null;
        [SerializeField] private UButtonViewAdapter                 _backButton                       = null;

        /// <summary>
        /// Set by SetLeaderboard and applied to each row filled afterwards. Rows filled earlier
        /// keep the type they were given.
        /// </summary>
        private ELeaderboardDisplayType _leaderboardDisplayType;

        #endregion Inspector

        #region LeaderboardsMenuViewBase

        public override IButtonViewAdapter                          BackButton                      { get { return _backButton; } }
        public override IEnumerable<ILeaderboardElement>            LeaderboardButtons              { get { return _leaderboardButtons; } }
        /// <summary>
        /// Holds the buttons made by CreateLeaderboardButton. A HashSet keeps no order and ignores
        /// duplicates.
        /// </summary>
        private HashSet<ILeaderboardElement>                        _leaderboardButtons             = new HashSet<ILeaderboardElement>();

        #endregion LeaderboardsMenuViewBase

        #region Unity

        private void Awake()
        {
            // Matches the base Visible state to whether the panel starts active in the scene.
            Visible = _panel.activeSelf;
        }

        #endregion Unity

        #region ViewBase

        /// <summary> Shows the menu by activating the leaderboard panel and executes the internal Show sequence. </summary>
        public override void Show()
        {
            if (!_panel.activeSelf)
            {
                _panel.SetActive(true);              
            }

            base.Show();       
        }
        
        /// <summary> Hides the menu by disabling the leaderboard panel and executes the internal Hide sequence. </summary>
        public override void Hide()
        {            
            if (_panel.activeSelf)
            {
                // Generated buttons and rows are destroyed, and the set is cleared so it stays
                // matched to the empty container.
                _leaderboardButtonContainer.DestroyAllChildren();
                _leaderboardEntryElementContainer.DestroyAllChildren();
                _leaderboardButtons.Clear();
            
                _panel.SetActive(false);
            }

            base.Hide();
        }               

        #endregion ViewBase

        #region LeaderboardsMenuViewBase

        public override ILeaderboardElement CreateLeaderboardButton(LeaderboardData leaderboardData)
        {
            ULeaderboardElement leaderboardButton = Instantiate(_leaderboardButtonPrefab);
            leaderboardButton.transform.SetParent(_leaderboardButtonContainer, worldPositionStays: false);
            leaderboardButton.SetLeaderboardData(leaderboardData);
            // Selecting a button scrolls the list so that button comes into view.
            leaderboardButton.Selected += LeaderboardButton_Selected;
            _leaderboardButtons.Add(leaderboardButton);
            return leaderboardButton;
        }

        private LeaderboardEntryElement CreateLeaderboardEntryElement()
        {
            var entryElement = Instantiate(_leaderboardEntryElementPrefab);
            entryElement.transform.SetParent(_leaderboardEntryElementContainer, worldPositionStays: false);            
            return entryElement;
        }

        public override void CreateLeaderboardEntries(IEnumerable<LeaderboardEntryData> leaderboardEntries)
        {
            // Destruction must be immediate, because plain Destroy waits until the end of the
            // frame. Without it, the childCount check below would still count the old rows.
            _leaderboardEntryElementContainer.DestroyAllChildrenImmediate();
            
            // Rows are ranked by enumeration order starting at 1.
            int rank = 1;  

            foreach (var entry in leaderboardEntries)
            {               
                var entryElement = CreateLeaderboardEntryElement();
                PopulateLeaderboardEntryElement(entryElement, entry);                
                // Runs after the populate step, so it replaces the entry's own Rank: the third
                // entry shows 3 whatever rank it carried.
                entryElement.SetRank(rank++);
            }                       

            // An empty sequence leaves no children, so the list is hidden and the no-entries label
            // is shown. The retrieving label is hidden in both cases.
            bool leaderboardVisible = _leaderboardEntryElementContainer.childCount > 0;
            _leaderboardEntryElementContainer.gameObject.SetActive(leaderboardVisible);
            _noLeaderboardEntriesLabel.transform.gameObject.SetActive(!leaderboardVisible);
            _retrievingLabel.transform.gameObject.SetActive(false);
        }

        public override void SetLeaderboard(LeaderboardData leaderboardData)
        {
            _leaderboardDisplayType = leaderboardData.DisplayType;
            // Hides the list and the no-entries label and shows the retrieving label until
            // CreateLeaderboardEntries runs.
            _leaderboardEntryElementContainer.gameObject.SetActive(false);
            _noLeaderboardEntriesLabel.transform.gameObject.SetActive(false);
            _retrievingLabel.transform.gameObject.SetActive(true);
        }

        public override void SetUserLeaderboardEntry(LeaderboardEntryData leaderboardEntryData)
        {
            // Unlike list rows, the user row keeps the rank carried in the data.
            PopulateLeaderboardEntryElement(_userLeaderboardEntryElement, leaderboardEntryData);
        }

        private void PopulateLeaderboardEntryElement(LeaderboardEntryElement leaderboardEntryElement, LeaderboardEntryData leaderboardEntryData)
        {
            // SetDisplayType comes first because SetValue formats with the stored type.
            leaderboardEntryElement.SetDisplayType(_leaderboardDisplayType);
            leaderboardEntryElement.SetUsername(leaderboardEntryData.Username);
            leaderboardEntryElement.SetRank(leaderboardEntryData.Rank);
            leaderboardEntryElement.SetValue(leaderboardEntryData.Value);
        }

        public override IButtonViewAdapter GetFirstButton()
        {
            // Takes whichever button the set enumerates first. With no buttons, or a destroyed
            // one, focus falls back to the back button.
            var button = _leaderboardButtons.FirstOrDefault_NonAlloc();
            return button.IsNullOrDestroyed() ? (IButtonViewAdapter)_backButton : button;
        }

        #endregion LeaderboardsMenuViewBase

        #region Private        

        private void LeaderboardButton_Selected(ISelectableViewAdapter widget)
        {
            _scrollView.FocusElement(widget.transform);
        }

        #endregion Private
    }
}
