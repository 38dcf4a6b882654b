/*
 * Runs the menu for hosting an online session. The visibility and region option buttons are filled
 * from the Description attributes of their enums, and each selection change is written straight
 * back to the static Game session settings. Create first goes through the main menu's online
 * check. It then disables the menu's buttons, replaces a blank name with the localized default,
 * masks listed words, and starts an asynchronous chain: authenticate, connect to the cloud region,
 * then connect to the session. A join dialog covers the wait. Success hides this menu and opens
 * the new game menu; an error or timeout shows a single dialog whose acceptance disconnects and
 * re-enables the buttons.
 */
using Prinelix.AccountServices;
using Prinelix.Language;
using UnityEngine;
using Prinelix.Serialization.Json;
using Rewired;
using System;
using System.Linq;
using Prinelix.Mods;
using Prinelix.Terrain;
using Prinelix;
using Prinelix.UI;
using Prinelix.Utilities;
using Prinelix.Utilities.Reflection;
using UnityEngine.EventSystems;
using Renmelia;
using Random = UnityEngine.Random;
using System.Text.RegularExpressions;
using Sirenix.Utilities;

namespace Prinelix.UI
{
    using Player = global::Rewired.Player;
    public class CreateSessionMenuPresenter : MonoBehaviour
    {
        [SerializeField]
        private CreateSessionMenuViewAdapterBase _view;
        [SerializeField]
        private MainMenuPresenter _mainMenuPresenter;
        private Player _currentPlayerInput;
        /// <summary>
        /// Holds the error dialog currently shown, so a timeout and an error for the same attempt
        /// produce only one dialog.
        /// </summary>
        private DialogueBoxViewAdapter errorDialog;
        
        private IViewAdapter _parent;

        public Action<GameSettings> CreateCallback;

        /// <summary>
        /// Parsed once in Awake. Each child is one list of words that ValidateText masks in session
        /// names. It is null when the resource is missing or parses to a null value.
        /// </summary>
        private Prinelix.Serialization.Json.JObject _badWordsData;

        public event Action ShowView;
        public event Action HideView;
        /// <summary>
        /// Member order matters. HostVisiblityButton_Click compares the selected index with the
        /// numeric value of Private, so Public must stay at 0 and Private at 1; index 1 makes the
        /// session private.
        /// </summary>
        public enum HostVisibility
        {
            [Description("PLAY_ONLINE_MENU_BUTTON_HOST_VISIBILITY_PUBLIC", "PLAY_ONLINE_MENU_BUTTON_HOST_VISIBILITY_PUBLIC_DESC")]
            Public,

            [Description("PLAY_ONLINE_MENU_BUTTON_HOST_VISIBILITY_PRIVATE", "PLAY_ONLINE_MENU_BUTTON_HOST_VISIBILITY_PRIVATE_DESC")]
            Private
        }

        /// <summary>
        /// From here on, hiding the parent also hides this menu. Player 0 becomes the input used
        /// for dialogs until Show passes a different player.
        /// </summary>
        public void Initialize(IViewAdapter parent)
        {
                  
                   _parent = parent;
                   if (!_parent.IsNullOrDestroyed())
                   {
                       _parent.HideView += Hide;
                   }

                   Player input = ReInput.players.GetPlayer(0);
                    _currentPlayerInput = input;
        }

        private void Awake()
        {
            // Options are loaded before selections are set, so the indices set next refer to
            // populated entries. The view is hidden at the end of Awake so the menu starts closed.
            PopulateControls();
            SetControlsSelections();
            
            _view.ShowView += View_ShowView;
            _view.HideView += View_HideView;
            _view.CreateButton.Click += CreateButton_Click;
            _view.BackButton.Click += BackButton_Click;
            // Each option button gets two SelectionChanged handlers. These two write the choice
            // into the Game settings, and WireButtonEvents adds a second one that refreshes the
            // tooltip.
            _view.VisibilityOptionButton.SelectionChanged += HostVisiblityButton_Click;
            _view.RegionOptionButton.SelectionChanged += HostRegionButton_Click;

            WireButtonEvents(_view.VisibilityOptionButton);
            WireButtonEvents(_view.RegionOptionButton);

            _badWordsData = LoadBadWordsData();
            
            _view.Hide();
        }

        private void OnDestroy()
        {
            if (!_parent.IsNullOrDestroyed())
            {
                _parent.HideView -= Hide;
            }

            _view.ShowView -= View_ShowView;
            _view.HideView -= View_HideView;
            _view.CreateButton.Click -= CreateButton_Click;
            _view.BackButton.Click -= BackButton_Click;

            UnwireButtonEvents(_view.VisibilityOptionButton);
            UnwireButtonEvents(_view.RegionOptionButton);

            ShowView = null;
            HideView = null;

            CreateCallback = null;
        }

        private void PopulateControls()
        {
            _view.VisibilityOptionButton.Initialize(Reflection.GetAttributes<DescriptionAttribute>(typeof(HostVisibility)));
            _view.RegionOptionButton.Initialize(Reflection.GetAttributes<DescriptionAttribute>(typeof(CloudRegion)));
            
        }

        private void SetControlsSelections()
        {
            _view.VisibilityOptionButton.SelectedIndex = Game.MultiplayerSessionPrivate
                ? Reflection.GetIndex(HostVisibility.Private)
                : Reflection.GetIndex(HostVisibility.Public);

            // The stored region index and the CloudRegion enum index are different numberings. The
            // value is converted here and converted back in HostRegionButton_Click.
            _view.RegionOptionButton.SelectedIndex = MPExtensions.RegionIndexToCloudRegionEnumIndex(Game.MultiplayerSessionRegionIndex);
        }

        private void WireWidgetEvents(IOptionWidgetViewAdapter widget)
        {
            widget.Selected += OptionWidget_Selected;
            widget.MouseEnter += OptionWidget_MouseEnter;
            widget.MouseLeave += OptionWidget_MouseLeave;
        }

        private void WireButtonEvents(IOptionButtonViewAdapter button)
        {
            button.SelectionChanged += OptionButton_SelectionChanged;
            WireWidgetEvents(button);
        }

        private void UnwireWidgetEvents(IOptionWidgetViewAdapter widget)
        {
            widget.Selected -= OptionWidget_Selected;
            widget.MouseEnter -= OptionWidget_MouseEnter;
            widget.MouseLeave -= OptionWidget_MouseLeave;
        }

        private void UnwireButtonEvents(IOptionButtonViewAdapter button)
        {
            button.SelectionChanged -= OptionButton_SelectionChanged;
            UnwireWidgetEvents(button);
        }

        /// <summary>
        /// Each Show resets the region to index 0 and refills the name with the default, so only
        /// the visibility choice carries over from a previous visit. The input field is selected so
        /// typing can begin at once.
        /// </summary>
        public void Show(Player input)
        {
            ControllerFocus.Instance?.Subscribe(_view);
            
            _currentPlayerInput = input;
            Game.MultiplayerSessionRegionIndex = 0;
            _view.RegionOptionButton.SelectedIndex = MPExtensions.RegionIndexToCloudRegionEnumIndex(Game.MultiplayerSessionRegionIndex);

            var defaultSessionName = GetDefaultSessionName();
            _view.InputField.Text = defaultSessionName;
            _view.Show();
            _view.InputField.Select();
        }

        public void Hide()
        {
            ControllerFocus.Instance?.Unsubscribe(_view);
            _view.Hide();
        }

        private void View_ShowView()
        {
            ShowView?.Invoke();
        }

        private void View_HideView()
        {
            HideView?.Invoke();
        }

        private void Update()
        {
            var playerInput = ReInput.players.GetPlayer(0);
            if (playerInput.GetButtonDown((int)MapActions.UI_Cancel) || playerInput.GetButtonDown((int)MapActions.UI_Back))
            {
                if (_view.Visible)
                {
                    BackButton_Click(null);
                }
            }

            // While the name field has focus, Tab moves selection to the visibility button, which
            // gives input a way out of the text field.
            if (EventSystem.current.currentSelectedGameObject == _view.InputField.transform.gameObject)
            {
                if (playerInput.GetButtonDown((int)MapActions.UI_Tab))
                {
                    _view.VisibilityOptionButton.Select();
                }
            }
        }

        private string GetDefaultSessionName()
        {
            return Localization.GetLanguageHandler().Localize("HOST_GAME_MENU_TEXT_LOBBY_NAME", GAccountService.Get().LocalUser.UserInfo.DisplayName);
        }

        private void CreateButton_Click(object sender)
        {
            _mainMenuPresenter.CheckOnlineAvailable(new Action(CreateSession), new Action(_view.SelectFirstButton));
        }

        private void CreateSession()
        {
            // Buttons stay disabled for the whole attempt. They are re-enabled only when an error
            // or timeout dialog is accepted.
            _view.SetAllButtonInteractability(false);
            string sessionName = _view.InputField.Text;
            ValidateSessionName(sessionName);
        }

        private void ValidateSessionName(string sessionName)
        {
            // A whitespace-only name falls back to the default. There is no rejecting path, so
            // validation always continues to OnValidateSessionNameSucceeded.
            if (string.IsNullOrWhiteSpace(sessionName))
            {
                sessionName = GetDefaultSessionName();
            }

            sessionName = ValidateText(sessionName);
            // The masked name is written back to the field. The field's text, not the local
            // variable, is what gets used from here on.
            _view.InputField.Text = sessionName;
            OnValidateSessionNameSucceeded(_view.InputField.Text);
        }

        private void OnValidateSessionNameSucceeded(string sessionName)
        {
            // The session is flagged as containing user content if any map in the world map list
            // is a user map.
            bool containsUGC = Terrain.World.MapList.Any(map => map.IsUserMap());
            MultiplayerMng.ClearBlockedClientList();
            Game.Mode = GameMode.MULTI;
            // A fresh GUID becomes the session id stored in Game.MultiplayerSessionName. The name
            // the player typed travels separately in the token's Name.
            Game.MultiplayerSessionName = Guid.NewGuid().ToString();

            var token = new MultiplayerTokens.Session()
            {
                SessionId = Game.MultiplayerSessionName,
                Name = sessionName,
                IsPrivate = Game.MultiplayerSessionPrivate,
                HasUgc = containsUGC
            };

            // Each step starts the next one from its success callback. The token's region is taken
            // from the region actually connected to, once the cloud connection succeeds. Every
            // failure ends in OnJoinError, and an authentication failure passes a fixed text
            // constant.
            MultiplayerMng.AuthenticateUser(() =>
            {
                MultiplayerMng.ConnectToCloud(Game.MultiplayerSessionRegionIndex, () =>
                {
                    token.RegionIndex = MultiplayerMng.GetCloudRegionIndex();
                    MultiplayerMng.ConnectToSession(token.SessionId, token, OnJoin, OnJoinError);
                }, OnJoinError);
            }, () =>
            {
                OnJoinError(TextConstants.AUTH_TOKEN_USER_FAILED);
            });

            // The join dialog is shown as soon as the chain starts, without waiting for it, and is
            // given OnJoinTimeout as its callback.
            _mainMenuPresenter.ShowJoinSessionDialog(OnJoinTimeout);
        }

        private void OnJoin()
        {
            MultiplayerMng.UpdateSessionToken_Player(SaveManager.ValidateSaveFile(GameMode.MULTI) ? SaveManager.LoadSaveFile(GameMode.MULTI) : null);
            _mainMenuPresenter.HideJoinSessionDialog();
            Hide();
            _mainMenuPresenter.ShowNewGameMenuPresenter();
        }

        private void OnJoinTimeout()
        {
            // An existing dialog means a failure is already being reported, so any further
            // timeouts or errors are ignored.
            if (!errorDialog.IsNullOrDestroyed())
                return;

            _mainMenuPresenter.HideJoinSessionDialog();
            errorDialog = DialogueBox.Show(_currentPlayerInput, "PLAY_ONLINE_MENU_CREATE_SESSION_CREATING_TIMEOUT", "PLAY_ONLINE_MENU_CREATE_SESSION_CREATING_ERROR_CONNECTING", DialogueButton.Ok, DialogueIcon.Warning);
            // Accepting disconnects the local peer as an intended disconnect and re-enables the
            // menu so that another attempt can be made.
            errorDialog.Accept += () =>
            {
                PlayerRegistry.LocalPeer.ReplicatedDisconnect(DisconnectDetail.Intended);
                _view.SetAllButtonInteractability(true);
            };
        }

        private void OnJoinError(string error)
        {
            if (!errorDialog.IsNullOrDestroyed())
                return;

            _mainMenuPresenter.HideJoinSessionDialog();
            errorDialog = DialogueBox.Show(_currentPlayerInput, "PLAY_ONLINE_MENU_CREATE_SESSION_CREATING_ERROR", error, DialogueButton.Ok, DialogueIcon.Warning);
            errorDialog.Accept += () =>
            {
                PlayerRegistry.LocalPeer.ReplicatedDisconnect(DisconnectDetail.Intended);
                _view.SetAllButtonInteractability(true);
            };
        }

        private void BackButton_Click(object sender)
        {
            // Back is ignored while a dialogue box is notifying, so Cancel cannot close the menu
            // behind an open dialog.
            if (DialogueBox.Notifying)
                return;

            Hide();
        }

        private void OptionWidget_Selected(ISelectableViewAdapter selectable)
        {
            IOptionWidgetViewAdapter widget = selectable as IOptionWidgetViewAdapter;
            if (!widget.IsNullOrDestroyed())
            {
                string tooltip = widget.GetTooltip();
                _view.SetTooltip(tooltip);
            }
        }

        private void OptionWidget_MouseEnter(ISelectableViewAdapter selectable)
        {
            IOptionWidgetViewAdapter widget = selectable as IOptionWidgetViewAdapter;
            if (!widget.IsNullOrDestroyed())
            {
                string tooltip = widget.GetTooltip();
                _view.SetTooltip(tooltip);
            }
        }

        private void OptionWidget_MouseLeave(ISelectableViewAdapter selectable)
        {
            // Leaving a widget with the mouse clears the tooltip rather than restoring the tooltip
            // of the selected widget.
            _view.SetTooltip(string.Empty);
        }

        private void OptionButton_SelectionChanged(IOptionButtonViewAdapter button)
        {
            _view.SetTooltip(button.GetTooltip());
        }

        private void HostVisiblityButton_Click(object obj)
        {
            Game.MultiplayerSessionPrivate = _view.VisibilityOptionButton.SelectedIndex == (int)HostVisibility.Private;
        }

        private void HostRegionButton_Click(object obj)
        {
            Game.MultiplayerSessionRegionIndex = MPExtensions.CloudRegionEnumIndexToRegionIndex(_view.RegionOptionButton.SelectedIndex);
        }
        
        /// <summary>
        /// For each word in each list, a case-insensitive substring test decides whether to run the
        /// regex. The regex then replaces only whole-word matches, bounded by \b, with as many
        /// asterisks as the word has characters. With the word "foo", "Foo bar" becomes "*** bar".
        /// "foobar" passes the substring test but stays unchanged, because no word boundary follows
        /// the match.
        /// </summary>
        private string ValidateText(string value)
        {
                        // Loop until full _badWordsData Json value is looped through.
                        for( int iJson = 0; iJson < _badWordsData.Children.Count; iJson++)
                        {
                            var badWordsList = _badWordsData.Children[iJson];
              
                            for (int iWords = 0; iWords < badWordsList.Children.Count; iWords++)
                            {
              
                                var targetWord = _badWordsData.Children[iJson].Children[iWords].Data.ToString();
                                int targetWordLength = targetWord.Length;
           
                                if (value.Contains(targetWord, StringComparison.OrdinalIgnoreCase))
                                {
                                    string _tempStars = "";
                                    for (int i = 0; i < targetWordLength; i++)
                                    {
                                        _tempStars += "*";
                                    }

                                    string _pattern = @"\b" + targetWord + @"\b";
                                    value = Regex.Replace(value, _pattern, _tempStars, RegexOptions.IgnoreCase);
                                }
                            }
                        }      
                    return value;
            }
          
        /// Loads in text file from resources.
        private Prinelix.Serialization.Json.JObject LoadBadWordsData()
        {
          // Reads the bad-words text asset from Resources and parses it. The asset is unloaded
          // once its text has been parsed. A missing asset, or a parse result that is null, logs
          // an error and returns null.
          TextAsset badWordsdataAsset = Resources.Load<TextAsset>("bad-words");

          if (badWordsdataAsset != null)
          {
              Prinelix.Serialization.Json.JObject badWordsData = new Prinelix.Serialization.Json.JObject(badWordsdataAsset.ToString());
              Resources.UnloadAsset(badWordsdataAsset);
              if (!badWordsData.IsNull())
                  return badWordsData;

              Debug.LogError("CreateSessionMenuPresenter:: badWordsData data was empty");
              return null;
              
          }
            
            Debug.LogError("CreateSessionMenuPresenter:: Error loading badWords file.");
        return null;
  
      }
     }
}
