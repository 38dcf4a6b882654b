/*
 * Drives the options menu: it owns five settings panels, a tab button for each, and the back and
 * apply buttons of a shared view. Show binds a Rewired player, opens the first tab and listens for
 * back input. Hide undoes all of this and is also wired to the parent view's HideView. Switching
 * tabs, pressing back and changing players all check the same dirty flag: when unapplied changes
 * exist, a yes/no dialogue asks first, and Accept applies the current panel before continuing. The
 * category header methods act on whichever panel is current.
 */
using System.Collections.Generic;
using Prinelix.Events;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class OptionsMenuPresenter : MonoBehaviour
    {
        #region Inspector Variables
        
        [SerializeField] private GeneralMenuPresenter _generalMenuPresenter;
        [SerializeField] private GraphicsMenuPresenter _graphicsMenuPresenter;
        [SerializeField] private AudioMenuPresenter _audioMenuPresenter;
        [SerializeField] private InputMenuPresenter _inputMenuPresenter;
        [SerializeField] private AboutMenuPresenter _aboutMenuPresenter;

        [SerializeField] private OptionsMenuViewAdapterBase _view;
        
        #endregion

        private IViewAdapter _parent;

        /// <summary>
        /// Lists the five presenters in tab order; ShowPanel walks it to hide every panel except
        /// the chosen one.
        /// </summary>
        private List<IOptionPanel> _menuPanels;
        /// <summary>
        /// Maps each panel to its tab button so SelectPanelButton can select the right tab; built
        /// in Awake from the view's buttons.
        /// </summary>
        private Dictionary<IOptionPanel, IButtonViewAdapter> _panelButtons;
        #region Local Variables

        private Rewired.Player _currentPlayerInput;
        /// <summary>
        /// Set only by ShowPanel and cleared to null by Hide.
        /// </summary>
        private IOptionPanel _currentPanel;

        /// <summary>
        /// True once a setting changed since the last reset. It gates the save-changes dialogues
        /// and whether the Apply button is enabled.
        /// </summary>
        private bool _isDirty;

        #endregion

        #region Public Properties
        public Rewired.Player CurrentPlayerInput => _currentPlayerInput;
        public IOptionPanel CurrentPanel => _currentPanel;

        #endregion

        #region Events

        public event EmptyEventHandler ShowView;
        private void View_ShowView() => ShowView?.Invoke();
        
        public event EmptyEventHandler HideView;
        private void View_HideView() => HideView?.Invoke();

        #endregion

        #region Initialization Methods

        /// <summary>
        /// Remembers the parent view and closes this menu whenever the parent hides; when
        /// PrinelixTeam.IsNullOrDestroyed reports the parent gone, it is stored but not subscribed.
        /// </summary>
        public void Initialize(IViewAdapter parent)
        {
            _parent = parent;
            
            if (PrinelixTeam.IsNullOrDestroyed(_parent) == false)
            {
                _parent.HideView += Hide;
            }
        }
        
        /// <summary>
        /// Builds the panel list and panel-to-button map and wires the tab button clicks. Later
        /// methods assume these collections exist, so Show must not run before this Awake.
        /// </summary>
        private void Awake()
        {
            _view.ShowView += View_ShowView;
            _view.HideView += View_HideView;

            _menuPanels = new List<IOptionPanel>()
            {
                _generalMenuPresenter,
                _graphicsMenuPresenter,
                _audioMenuPresenter,
                _inputMenuPresenter,
                _aboutMenuPresenter,
            };

            _panelButtons = new Dictionary<IOptionPanel, IButtonViewAdapter>()
            {
                {_generalMenuPresenter, _view.GeneralButton},
                {_graphicsMenuPresenter, _view.GraphicsButton},
                {_audioMenuPresenter, _view.AudioButton},
                {_inputMenuPresenter, _view.InputButton},
                {_aboutMenuPresenter, _view.AboutButton},
            };

            SetControlEvents();
        }

        
        /// <summary>
        /// Removes the parent and view subscriptions made in Initialize and Awake, then drops
        /// outside subscribers of this presenter's own events.
        /// </summary>
        private void OnDestroy()
        {
            if (PrinelixTeam.IsNullOrDestroyed(_parent) == false)
            {
                _parent.HideView -= Hide;
            }

            _view.ShowView -= View_ShowView;
            _view.HideView -= View_HideView;

            ShowView = null;
            HideView = null;
        }
        #endregion

        #region Lifecycle Methods
        
        /// <summary>
        /// Focus and input go to the view, then the first button is selected and clicked so its
        /// Click handler opens a panel. Back input is hooked last and uses _currentPlayerInput, so
        /// input must not be null.
        /// </summary>
        public void Show(Rewired.Player input)
        {
            _currentPlayerInput = input;

            ControllerFocus.Instance?.Subscribe(_view);

            _view.SetInput(_currentPlayerInput);
            _view.Show();

            var firstButton = _view.GetFirstButton();
            firstButton.Select();
            firstButton.PerformClick();

            SubscribeToInputEvents();
        }

        public void Hide()
        {
            // Unsubscribes while _currentPlayerInput is still set; the null-conditional calls let
            // Hide run even when Show never did.
            UnsubscribeFromInputEvents();
            
            ControllerFocus.Instance?.Unsubscribe(_view);

            _currentPanel?.Hide();
            _currentPanel = null;

            _view.CurrentPanelButton = null;
            _view.Hide();

            // If changes were still pending, this raises OptionsAppliedEvent before the flag is
            // cleared.
            ResetDirtySettings();

            _currentPlayerInput = null;
        }

        /// <summary>
        /// Moves an open menu to a different player. Nothing happens when no player is bound, when
        /// input has the same id as the current one, or when the view is hidden.
        /// </summary>
        public void ResetControls(Rewired.Player input)
        {
            if (_currentPlayerInput == null)
                return;
            
            if(_currentPlayerInput.id == input.id)
                return;
            
            if(_view.Visible == false)
                return;

            // Captures the panel before Hide nulls it, then rebuilds the menu for the new player,
            // which opens the first tab, and then returns to the captured tab. Navigation is
            // refreshed before SelectPanel so the tab buttons match that panel.
            void ResetControlsCallback()
            {
                var currentPanel = _currentPanel;
                Hide();
                Show(input);

                if (currentPanel == null)
                    return;
                
                UpdateNavigation();
                SelectPanel(currentPanel);
            }

            // With pending changes the dialogue is shown to the new player. Accept applies the
            // current panel before rebuilding, and Decline rebuilds without applying; Hide then
            // clears the dirty flag either way.
            if (_isDirty)
            {
                var dialoguebox = DialogueBox.Show(
                    inputId: input,
                    titleStringKey: "OPTIONS_MENU_DB_SAVE_CHANGES_TITLE",
                    descriptionStringKey: "OPTIONS_MENU_DB_SAVE_CHANGES_DESC",
                    buttons: DialogueButton.YesNo,
                    icon: DialogueIcon.Warning);
                
                dialoguebox.Accept += () => {
                    _currentPanel.Apply();
                    
                    ResetControlsCallback();
                };

                dialoguebox.Decline += () => {
                    ResetControlsCallback();
                };
            }
            else
            {
                ResetControlsCallback();
            }
        }
        #endregion

        #region Free Functions
        
        private void SubscribeToInputEvents()
        {
            // Both Rewired action ids route to the same back handler for ButtonJustPressed in the
            // Update loop; UnsubscribeFromInputEvents removes exactly the same pairs.
            _currentPlayerInput.AddInputEventDelegate(Rewired_BackButtonPressed, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, 39);
            _currentPlayerInput.AddInputEventDelegate(Rewired_BackButtonPressed, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, 31);
        }

        private void UnsubscribeFromInputEvents()
        {
            _currentPlayerInput?.RemoveInputEventDelegate(Rewired_BackButtonPressed, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, 39);
            _currentPlayerInput?.RemoveInputEventDelegate(Rewired_BackButtonPressed, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, 31);
        }
        
        /// <summary>
        /// Persists options through Options.Save, then clears the dirty state, which raises
        /// OptionsAppliedEvent if changes were pending.
        /// </summary>
        public void Save()
        {
            Options.Save();
            ResetDirtySettings();
        }
        #endregion

        #region Panel Methods
        private void SetControlEvents()
        {
            _view.BackButton.Click += BackButton_Click;

            _view.GeneralButton.Click += GeneralButton_Click;
            _view.GraphicsButton.Click += GraphicsButton_Click;
            _view.AudioButton.Click += AudioButton_Click;
            _view.InputButton.Click += InputButton_Click;
            _view.AboutButton.Click += AboutButton_Click;
        }

        /// <summary>
        /// Replaces whatever handled Apply before, so only the given callback runs on the next
        /// Apply click; ShowPanel also clears these handlers on every tab change.
        /// </summary>
        public void SetApplyButtonEvent(System.Action<object> callback)
        {
            _view.ApplyButton.ClearEventSubscribers();
            _view.ApplyButton.Click += callback;
        }

        /// <summary>
        /// Passes the current panel to the view, so a panel must be showing.
        /// </summary>
        public IOptionCategoryHeader CreateOptionCategoryHeader()
        {
            return _view.CreateOptionCategoryHeader(_currentPanel);
        }

        /// <summary>
        /// Destroys every child of the current panel's categories container; requires a current
        /// panel.
        /// </summary>
        public void DestroyOptionCategoryHeaders()
        {
            PrinelixTeam.DestroyAllChildren(_currentPanel.GetCategoriesContainer());
        }
        #endregion

        #region Events
        /// <summary>
        /// Each tab handler refreshes navigation from the still-current panel and then asks
        /// SelectPanel to switch; InputButton_Click only switches.
        /// </summary>
        private void GeneralButton_Click(object sender)
        {
            UpdateNavigation();
            SelectPanel(_generalMenuPresenter);
        }

        private void GraphicsButton_Click(object sender)
        {
            UpdateNavigation();
            SelectPanel(_graphicsMenuPresenter);
        }
        
        private void AudioButton_Click(object sender)
        {
            UpdateNavigation();
            SelectPanel(_audioMenuPresenter);
        }

        private void InputButton_Click(object sender)
        {
            SelectPanel(_inputMenuPresenter);
        }

        private void AboutButton_Click(object sender)
        {
            UpdateNavigation();
            SelectPanel(_aboutMenuPresenter);
        }
        #endregion

        #region Tabs Methods

        /// <summary>
        /// Re-selecting the current panel does nothing. With pending changes the switch waits on
        /// the dialogue: Accept applies the current panel and then shows the new one, while Decline
        /// shows it without applying. Either way ShowPanel resets the dirty flag.
        /// </summary>
        private void SelectPanel(IOptionPanel panel)
        {
            if (_currentPanel == panel)
                return;

            if (_isDirty)
            {
                var dialoguebox = DialogueBox.Show(
                    inputId: _currentPlayerInput,
                    titleStringKey: "OPTIONS_MENU_DB_SAVE_CHANGES_TITLE",
                    descriptionStringKey: "OPTIONS_MENU_DB_SAVE_CHANGES_DESC",
                    buttons: DialogueButton.YesNo,
                    icon: DialogueIcon.Warning);
                
                dialoguebox.Accept += () => {
                    _currentPanel.Apply();
                    
                    ShowPanel(panel);
                };

                dialoguebox.Decline += () => {
                    ShowPanel(panel);
                }; 
            }
            else
            {
                ShowPanel(panel);
            }
            
        }

        /// <summary>
        /// Clears the Apply handlers before the new panel shows, so an Apply click can no longer
        /// reach the previous panel's callback. Example: going from Audio to Graphics hides
        /// General, Audio, Input and About, then shows Graphics, selects its tab, resets the
        /// scrollbar and clears the dirty flag.
        /// </summary>
        private void ShowPanel(IOptionPanel panel)
        {
            _view.ApplyButton.ClearEventSubscribers();
            
            foreach (var menu in _menuPanels)
            {
                if(menu == panel)
                    continue;
                
                menu.Hide();
            }
            
            SetTooltip(string.Empty);
            
            _currentPanel = panel;
            _currentPanel.Show();
            
            SelectPanelButton(_currentPanel);

            ResetScrollbar();
            ResetDirtySettings();
        }

        /// <summary>
        /// A panel missing from _panelButtons leaves the current tab button unchanged.
        /// </summary>
        public void SelectPanelButton(IOptionPanel panel)
        {
            if (_panelButtons.TryGetValue(panel, out var button))
            {
                _view.CurrentPanelButton = button;
                _view.CurrentPanelButton.Select();
            }
        }

        #endregion

        #region Dirty Flag
        /// <summary>
        /// Only the first change after a reset acts, enabling Apply and refreshing navigation;
        /// further calls return at once.
        /// </summary>
        public void SetDirtySettings()
        {
            if (_isDirty == false)
            {
                _view.ApplyButton.Enabled = true;
                UpdateNavigation();
                
                _isDirty = true;
            }
        }

        /// <summary>
        /// Raises OptionsAppliedEvent only when the flag goes from true to false, but always
        /// disables Apply, so calling it while clean just disables Apply.
        /// </summary>
        public void ResetDirtySettings()
        {
            if (_isDirty)
            {
                EventManager.RaiseEvent(new OptionsAppliedEvent());
            }
            
            _view.ApplyButton.Enabled = false;
            _isDirty = false;
        }
        #endregion
        
        #region Input
        /// <summary>
        /// Back input is ignored while DialogueBox.Notifying is true.
        /// </summary>
        private void Rewired_BackButtonPressed(Rewired.InputActionEventData data)
        {
            if(DialogueBox.Notifying)
                return;
            
            BackButton_Click(null);
        }

        /// <summary>
        /// Rewrites controller navigation of the tab buttons. Navigation is a struct in Unity UI,
        /// so each case copies it, edits the copy and assigns it back, because editing the copy
        /// alone changes nothing. With no current panel nothing changes.
        /// </summary>
        public void UpdateNavigation(Selectable target = null)
        {
            if (_currentPanel == null)
                return;
            
            // On the Input panel without a target, only the About tab changes: down leads to Apply
            // when Apply is interactable, otherwise to Back.
            if (_currentPanel.Equals(_inputMenuPresenter) && target == null)
            {
                if (_view.ApplyButton.Interactable)
                {
                    var aboutButtonNavigation = _view.AboutButton.transform.GetComponent<Button>().navigation;

                    aboutButtonNavigation.mode = Navigation.Mode.Explicit;
                    aboutButtonNavigation.selectOnDown = _view.ApplyButton.transform.GetComponent<Button>();

                    _view.AboutButton.transform.GetComponent<Button>().navigation = aboutButtonNavigation;
                }
                else
                {
                    var aboutButtonNavigation = _view.AboutButton.transform.GetComponent<Button>().navigation;

                    aboutButtonNavigation.mode = Navigation.Mode.Explicit;
                    aboutButtonNavigation.selectOnDown = _view.BackButton.transform.GetComponent<Button>();

                    _view.AboutButton.transform.GetComponent<Button>().navigation = aboutButtonNavigation;
                }
            }
            else
            {
                // With a target, every tab uses explicit navigation with right leading to target.
                // The bottom of the tab column is pinned: Input goes down to About, and About goes
                // up to Input and down to Back. Directions not set here keep their previous
                // values.
                if (target != null)
                {
                    foreach (var panel in _panelButtons)
                    {
                        var btnNavigation = panel.Value.transform.GetComponent<Button>().navigation;

                        btnNavigation.mode = Navigation.Mode.Explicit;
                        btnNavigation.selectOnRight = target;

                        if (panel.Value.Equals(_view.InputButton))
                        {
                            btnNavigation.selectOnDown = _view.AboutButton.transform.GetComponent<Button>();
                        }

                        if (panel.Value.Equals(_view.AboutButton))
                        {
                            btnNavigation.selectOnUp = _view.InputButton.transform.GetComponent<Button>();
                            btnNavigation.selectOnDown = _view.BackButton.transform.GetComponent<Button>();
                        }

                        panel.Value.transform.GetComponent<Button>().navigation = btnNavigation;
                    }
                }
                else
                {
                    // Without a target, the tabs return to Unity's automatic navigation.
                    foreach (var panel in _panelButtons)
                    {
                        var btnNavigation = panel.Value.transform.GetComponent<Button>().navigation;
                        
                        btnNavigation.mode = Navigation.Mode.Automatic;
                        
                        panel.Value.transform.GetComponent<Button>().navigation = btnNavigation;
                    }
                }
            }
        }
        

        /// <summary>
        /// With pending changes the exit dialogue decides. Accept clicks Apply, which runs whatever
        /// SetApplyButtonEvent registered, then hides. Decline clears the flag first, so Hide's
        /// ResetDirtySettings does not raise OptionsAppliedEvent for discarded changes.
        /// </summary>
        private void BackButton_Click(object sender)
        {
            if (_isDirty)
            {
                var dialoguebox = DialogueBox.Show(
                    inputId: _currentPlayerInput,
                    titleStringKey: "OPTIONS_MENU_DB_SAVE_CHANGES_TITLE",
                    descriptionStringKey: "OPTIONS_MENU_DB_SAVE_CHANGES_EXIT_DESC",
                    buttons: DialogueButton.YesNo,
                    icon: DialogueIcon.Warning);
                
                dialoguebox.Accept += () => {
                    _view.ApplyButton.PerformClick();

                    Hide();
                };

                dialoguebox.Decline += () => {
                    _isDirty = false;
                    Hide();
                };
            }
            else
            {
                Hide();
            }
        }
        #endregion
        
        /// <summary>
        /// Puts the view's scrollbar back at value 1 each time a panel is shown.
        /// </summary>
        private void ResetScrollbar()
        {
            _view.Scrollbar.Value = 1f;
        }

        /// <summary>
        /// ShowPanel clears the tooltip with an empty string on every tab change.
        /// </summary>
        public void SetTooltip(string tooltip)
        {
            _view.SetTooltip(tooltip);
        }
    }
}
