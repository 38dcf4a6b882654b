/*
 * Binds the main and pause menus' Inspector-assigned objects to the base menu's abstract
 * properties and adds tooltip, navigation and visibility behaviour. Awake maps buttons to tooltip
 * strings and hooks their events. Select and hover move the one shared TooltipController beside
 * the triggering button and hand it the mapped text. Leave and back-button events pass an empty
 * text, and a button with no mapped text passes null; either fades the tooltip out. SetNavigation
 * chains up/down links through each menu column, skipping optional buttons that are inactive.
 * GetFirstButton picks the entry point from whichever submenu is active.
 */
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
 public class UMainMenuViewAdapter : MainMenuViewAdapterBase
 {
  /// <summary>
  /// These references are used in Awake, Show, Hide and SetNavigation without null checks, so the
  /// ones read there must be assigned in the scene.
  /// </summary>
  [SerializeField]
  GameObject _mainMenuGameObject;
  [SerializeField]
  Canvas _canvas;
  [SerializeField]
  UCanvasGroupViewAdapter _canvasGroup;
  [SerializeField]
  GameObject _mainMenuControlGroup;
  [SerializeField]
  GameObject _pauseMenuControlGroup;
  [SerializeField]
  GameObject _playSubMenu;
  [SerializeField]
  GameObject _playSubMenuControlGroup;
  [SerializeField]
  GameObject _playOnlineSubMenu;
  [SerializeField]
  GameObject _playOnlineSubMenuControlGroup;
  [SerializeField]
  GameObject _playOnlineHostSubMenu;
  [SerializeField]
  GameObject _playOnlineHostSubMenuControlGroup;
  [SerializeField]
  TMPLabelButtonViewAdapter _playButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _playOnlineButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _playSubMenuBackButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _newGameButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _continueGameButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _continueCoopButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _playOnlineBackButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _playOnlineHostBackButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _playOnlineContinueButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _playOnlineNewGameButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _playOnlineHostButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _playOnlineJoinButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _changeSaveSlotButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _cartographerButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _leaderboardsButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _optionsButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _quitToDesktopButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _resumePauseButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _optionsPauseButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _quitGamePauseButton;
  [SerializeField]
  TMPLabelButtonViewAdapter _quitToDesktopPauseButton;
  [SerializeField]
  TMPLabelViewAdapter _versionNumberLabel;
  [SerializeField]
  TMPLabelViewAdapter _versionTypeLabel;
  [SerializeField]
  GameObject _userDetailsGroup;
  [SerializeField]
  TMPLabelViewAdapter _userNameLabel;
  [SerializeField]
  TMPLabelViewAdapter _userDetailsDayLabel;
  [SerializeField]
  TMPLabelViewAdapter _userDetailsHoursLabel;
  [SerializeField]
  GameObject _lobbyCodeGroup;
  [SerializeField]
  TMPLabelViewAdapter _lobbyCodeLabel;
  [SerializeField]
  UButtonViewAdapter _copyLobbyCodeButton;
  [SerializeField]
  UTextureViewAdapter _backgroundTexture;
  /// <summary>
  /// A single tooltip shared across all submenus; Widget_Selected moves it under the parent of
  /// whichever button raised the event.
  /// </summary>
  [SerializeField]
  TooltipController _tooltipController;

  /// <summary>
  /// Each override returns its serialized field as is, typed as the adapter interface or object the
  /// base menu works with.
  /// </summary>
  public override GameObject MainMenuGameObject
  {
   get { return _mainMenuGameObject; }
  }

  public override ICanvasGroupViewAdapter CanvasGroup
  {
   get { return _canvasGroup; }
  }

  public override GameObject MainMenuControlGroup
  {
   get { return _mainMenuControlGroup; }
  }

  public override GameObject PauseMenuControlGroup
  {
   get { return _pauseMenuControlGroup; }
  }

  public override GameObject PlaySubMenu
  {
   get { return _playSubMenu; }
  }

  public override GameObject PlaySubMenuControlGroup
  {
   get { return _playSubMenuControlGroup; }
  }

  public override GameObject PlayOnlineSubMenu
  {
   get { return _playOnlineSubMenu; }
  }

  public override GameObject PlayOnlineSubMenuControlGroup
  {
   get { return _playOnlineSubMenuControlGroup; }
  }

  public override GameObject PlayOnlineHostSubMenu
  {
   get { return _playOnlineHostSubMenu; }
  }

  public override GameObject PlayOnlineHostSubMenuControlGroup
  {
   get { return _playOnlineHostSubMenuControlGroup; }
  }

  public override ILabelButtonViewAdapter PlayButton
  {
   get { return _playButton; }
  }

  public override ILabelButtonViewAdapter PlayOnlineButton
  {
   get { return _playOnlineButton; }
  }

  public override ILabelButtonViewAdapter PlaySubMenuBackButton
  {
   get { return _playSubMenuBackButton; }
  }

  public override ILabelButtonViewAdapter NewGameButton
  {
   get { return _newGameButton; }
  }

  /// <summary>
  /// Backed by _continueGameButton, which is also the key used for this button in the tooltip map
  /// and in navigation.
  /// </summary>
  public override ILabelButtonViewAdapter ContinueButton
  {
   get { return _continueGameButton; }
  }
  public override ILabelButtonViewAdapter ContinueCoopButton
  {
   get { return _continueCoopButton; }
  }

  public override ILabelButtonViewAdapter PlayOnlineBackButton
  {
   get { return _playOnlineBackButton; }
  }

  public override ILabelButtonViewAdapter PlayOnlineHostBackButton
  {
   get { return _playOnlineHostBackButton; }
  }

  public override ILabelButtonViewAdapter PlayOnlineContinueButton
  {
   get { return _playOnlineContinueButton; }
  }

  public override ILabelButtonViewAdapter PlayOnlineNewGameButton
  {
   get { return _playOnlineNewGameButton; }
  }

  public override ILabelButtonViewAdapter PlayOnlineHostButton
  {
   get { return _playOnlineHostButton; }
  }

  public override ILabelButtonViewAdapter PlayOnlineJoinButton
  {
   get { return _playOnlineJoinButton; }
  }

  public override ILabelButtonViewAdapter ChangeSaveSlotButton
  {
   get { return _changeSaveSlotButton; }
  }

  public override ILabelButtonViewAdapter CartographerButton
  {
   get { return _cartographerButton; }
  }

  public override ILabelButtonViewAdapter LeaderboardsButton
  {
   get { return _leaderboardsButton; }
  }

  public override ILabelButtonViewAdapter OptionsButton
  {
   get { return _optionsButton; }
  }

  public override ILabelButtonViewAdapter QuitToDesktopButton
  {
   get { return _quitToDesktopButton; }
  }

  public override ILabelButtonViewAdapter ResumePauseButton
  {
   get { return _resumePauseButton; }
  }

  public override ILabelButtonViewAdapter OptionsPauseButton
  {
   get { return _optionsPauseButton; }
  }

  public override ILabelButtonViewAdapter QuitGamePauseButton
  {
   get { return _quitGamePauseButton; }
  }

  public override ILabelButtonViewAdapter QuitToDesktopPauseButton
  {
   get { return _quitToDesktopPauseButton; }
  }

  public override ILabelViewAdapter VersionNumberLabel
  {
   get { return _versionNumberLabel; }
  }

  public override ILabelViewAdapter VersionTypeLabel
  {
   get { return _versionTypeLabel; }
  }

  public override GameObject UserDetailsGroup
  {
   get { return _userDetailsGroup; }
  }

  public override ILabelViewAdapter UserNameLabel
  {
   get { return _userNameLabel; }
  }

  public override ILabelViewAdapter UserDetailsDaysLabel
  {
   get { return _userDetailsDayLabel; }
  }

  public override ILabelViewAdapter UserDetailsHoursLabel
  {
   get { return _userDetailsHoursLabel; }
  }

  public override GameObject LobbyCodeGroup
  {
   get { return _lobbyCodeGroup; }
  }

  public override ILabelViewAdapter LobbyCodeLabel
  {
   get { return _lobbyCodeLabel; }
  }

  public override UButtonViewAdapter CopyLobbyCodeButton
  {
   get { return _copyLobbyCodeButton; }
  }

  public override ITextureViewAdapter BackgroundTexture
  {
   get { return _backgroundTexture; }
  }

  /// <summary>
  /// Maps a button adapter to the text its tooltip shows. It is filled in Awake and looked up by
  /// event sender, so a button missing from it yields a null text.
  /// </summary>
  System.Collections.Generic.Dictionary<object, string> _tooltips;

  void Awake()
  {
   // Syncs the base class's visible state with whether the menu object starts active in the
   // hierarchy.
   Visible = _mainMenuGameObject.activeInHierarchy;
   // The collection initializer calls Add. An unassigned button (null key), or one adapter
   // assigned to two of these fields, throws here and stops the rest of Awake, including event
   // hookup.
   _tooltips = new System.Collections.Generic.Dictionary<object, string>()
   {
    { _playButton, "MAIN_MENU_BUTTON_PLAY_DESC"},
    {_playOnlineButton, "MAIN_MENU_BUTTON_PLAY_ONLINE_DESC"},
    {_cartographerButton, "MAIN_MENU_BUTTON_CARTOGRAPHER_DESC"},
    {_leaderboardsButton, "MAIN_MENU_BUTTON_LEADERBOARDS_DESC"},
    {_continueGameButton, "MAIN_MENU_BUTTON_CONTINUE_DESC" },
    {_continueCoopButton, "MAIN_MENU_BUTTON_CONTINUE_COOP_DESC"},
    {_newGameButton, "MAIN_MENU_BUTTON_NEW_GAME_DESC"},
    {_playOnlineContinueButton, "PLAY_ONLINE_MENU_BUTTON_CONTINUE_DESC" },
    {_playOnlineHostButton, "PLAY_ONLINE_MENU_BUTTON_HOST_DESC" },
    {_playOnlineJoinButton, "PLAY_ONLINE_MENU_BUTTON_JOIN_DESC" },
    {_playOnlineNewGameButton, "PLAY_ONLINE_MENU_BUTTON_NEW_GAME_DESC"}
   };
   // Starts at alpha 0 with no stored text, so the first hover's fade-out takes 0 × 0.15 = 0 s and
   // the text fades straight in.
   _tooltipController.ClearTooltip();
   // Buttons in the tooltip map listen to Selected, MouseEnter and MouseLeave. The enter path
   // reuses Widget_Selected, and the leave path fades out.
   _playButton.Selected += Widget_Selected;
   _playButton.MouseEnter += Widget_MouseEnter;
   _playButton.MouseLeave += Widget_MouseLeave;
   _playOnlineButton.Selected += Widget_Selected;
   _playOnlineButton.MouseEnter += Widget_MouseEnter;
   _playOnlineButton.MouseLeave += Widget_MouseLeave;
   // Change save slot has no map entry and no hover handlers. Selecting it passes a null text,
   // which fades out whatever tooltip was showing instead of showing a new one.
   _changeSaveSlotButton.Selected += Widget_Selected;
   _cartographerButton.Selected += Widget_Selected;
   _cartographerButton.MouseEnter += Widget_MouseEnter;
   _cartographerButton.MouseLeave += Widget_MouseLeave;
   _leaderboardsButton.Selected += Widget_Selected;
   _leaderboardsButton.MouseEnter += Widget_MouseEnter;
   _leaderboardsButton.MouseLeave += Widget_MouseLeave;
   // Options and quit to desktop work the same way: Selected only, no map entry, so selecting them
   // hides the tooltip.
   _optionsButton.Selected += Widget_Selected;
   _quitToDesktopButton.Selected += Widget_Selected;
   _continueGameButton.Selected += Widget_Selected;
   _continueGameButton.MouseEnter += Widget_MouseEnter;
   _continueGameButton.MouseLeave += Widget_MouseLeave;
   _continueCoopButton.Selected += Widget_Selected;
   _continueCoopButton.MouseEnter += Widget_MouseEnter;
   _continueCoopButton.MouseLeave += Widget_MouseLeave;
   _newGameButton.Selected += Widget_Selected;
   _newGameButton.MouseEnter += Widget_MouseEnter;
   _newGameButton.MouseLeave += Widget_MouseLeave;
   // Back buttons clear the tooltip when selected instead of looking up a text, and they have no
   // hover handlers.
   _playSubMenuBackButton.Selected += Widget_Clear_Tooltip;
   _playOnlineContinueButton.Selected += Widget_Selected;
   _playOnlineContinueButton.MouseEnter += Widget_MouseEnter;
   _playOnlineContinueButton.MouseLeave += Widget_MouseLeave;
   _playOnlineHostButton.Selected += Widget_Selected;
   _playOnlineHostButton.MouseEnter += Widget_MouseEnter;
   _playOnlineHostButton.MouseLeave += Widget_MouseLeave;
   _playOnlineJoinButton.Selected += Widget_Selected;
   _playOnlineJoinButton.MouseEnter += Widget_MouseEnter;
   _playOnlineJoinButton.MouseLeave += Widget_MouseLeave;
   _playOnlineBackButton.Selected += Widget_Clear_Tooltip;
   _playOnlineNewGameButton.Selected += Widget_Selected;
   _playOnlineNewGameButton.MouseEnter += Widget_MouseEnter;
   _playOnlineNewGameButton.MouseLeave += Widget_MouseLeave;
   _playOnlineHostBackButton.Selected += Widget_Clear_Tooltip;
  }

  /// <summary>
  /// Removes handlers from the buttons so they stop calling into this menu after it is destroyed. A
  /// subscription added in Awake needs its matching removal here.
  /// </summary>
  void OnDestroy()
  {
   _playButton.Selected -= Widget_Selected;
   _playButton.MouseEnter -= Widget_MouseEnter;
   _playButton.MouseLeave -= Widget_MouseLeave;
   _playOnlineButton.Selected -= Widget_Selected;
   _playOnlineButton.MouseEnter -= Widget_MouseEnter;
   _playOnlineButton.MouseLeave -= Widget_MouseLeave;
   _cartographerButton.Selected -= Widget_Selected;
   _cartographerButton.MouseEnter -= Widget_MouseEnter;
   _cartographerButton.MouseLeave -= Widget_MouseLeave;
   _leaderboardsButton.Selected -= Widget_Selected;
   _leaderboardsButton.MouseEnter -= Widget_MouseEnter;
   _leaderboardsButton.MouseLeave -= Widget_MouseLeave;
   _optionsButton.Selected -= Widget_Selected;
   _quitToDesktopButton.Selected -= Widget_Selected;
   _continueGameButton.Selected -= Widget_Selected;
   _continueGameButton.MouseEnter -= Widget_MouseEnter;
   _continueGameButton.MouseLeave -= Widget_MouseLeave;
   _continueCoopButton.Selected -= Widget_Selected;
   _continueCoopButton.MouseEnter -= Widget_MouseEnter;
   _continueCoopButton.MouseLeave -= Widget_MouseLeave;
   _newGameButton.Selected -= Widget_Selected;
   _newGameButton.MouseEnter -= Widget_MouseEnter;
   _newGameButton.MouseLeave -= Widget_MouseLeave;
   _playSubMenuBackButton.Selected -= Widget_Clear_Tooltip;
   _playOnlineContinueButton.Selected -= Widget_Selected;
   _playOnlineContinueButton.MouseEnter -= Widget_MouseEnter;
   _playOnlineContinueButton.MouseLeave -= Widget_MouseLeave;
   _playOnlineHostButton.Selected -= Widget_Selected;
   _playOnlineHostButton.MouseEnter -= Widget_MouseEnter;
   _playOnlineHostButton.MouseLeave -= Widget_MouseLeave;
   _playOnlineJoinButton.Selected -= Widget_Selected;
   _playOnlineJoinButton.MouseEnter -= Widget_MouseEnter;
   _playOnlineJoinButton.MouseLeave -= Widget_MouseLeave;
   _playOnlineBackButton.Selected -= Widget_Clear_Tooltip;
   _playOnlineNewGameButton.Selected -= Widget_Selected;
   _playOnlineNewGameButton.MouseEnter -= Widget_MouseEnter;
   _playOnlineNewGameButton.MouseLeave -= Widget_MouseLeave;
   _playOnlineHostBackButton.Selected -= Widget_Clear_Tooltip;
  }

  /// <summary>
  /// Looks up the sender's text, which is null when absent. It then parents the tooltip to the
  /// sender's parent without keeping world position, so the tooltip keeps its local layout within
  /// the button's group. SetAsLastSibling makes it the last child, which Unity UI draws above its
  /// siblings. The sender must implement IButtonViewAdapter, or the cast throws.
  /// </summary>
  private void Widget_Selected(object sender)
  {
   string tooltip;
   _tooltips.TryGetValue(sender, out tooltip);
   _tooltipController.transform.SetParent(((IButtonViewAdapter)sender).transform.parent, false);
   _tooltipController.transform.SetAsLastSibling();
   _tooltipController.SetTooltip(tooltip);
  }

  /// <summary>
  /// Hover takes the same path as selection, so the ISelectableViewAdapter sender must also be an
  /// IButtonViewAdapter for the cast in Widget_Selected.
  /// </summary>
  private void Widget_MouseEnter(ISelectableViewAdapter sender)
  {
   Widget_Selected(sender);
  }

  /// <summary>
  /// An empty text fades the tooltip out with no fade-in. The label keeps its old text at alpha 0
  /// until the next tooltip is written.
  /// </summary>
  private void Widget_MouseLeave(ISelectableViewAdapter sender)
  {
   _tooltipController.SetTooltip(string.Empty);
  }

  /// <summary>
  /// Gives the back buttons the same fade-out as leaving a hovered button.
  /// </summary>
  private void Widget_Clear_Tooltip(ISelectableViewAdapter sender)
  {
   _tooltipController.SetTooltip(string.Empty);
  }

  /// <summary>
  /// Clearing before activation stops a tooltip that was visible when the menu was last hidden from
  /// reappearing. Hide leaves the tooltip untouched, so the reset for a reopened menu happens here.
  /// </summary>
  public override void Show()
  {
   _tooltipController.ClearTooltip();
   _mainMenuGameObject.SetActive(true);
   _canvas.enabled = true;
   _canvasGroup.Interactable = true;
   base.Show();
  }

  public override void Hide()
  {
   // Deactivating the object, disabling the canvas and turning off interactability all happen
   // before base.Hide runs, so the menu stops drawing and responding before the base state
   // changes.
   _mainMenuGameObject.SetActive(false);
   _canvas.enabled = false;
   _canvasGroup.Interactable = false;
   base.Hide();
  }

  public override void SetInput(Rewired.Player input)
  {
   // The null check reads Input after the base call, so a null player skips the interface setup.
   base.SetInput(input);

   if (Input == null)
    return;

   // Passing true includes inactive children, so submenus that are hidden right now are also set
   // up for this player.
   RewiredUtilities.SetUserInterfaceFromInput(GetComponentsInChildren<Selectable>(true), Input);
  }

  /// <summary>
  /// Targets are chosen from each button's own activeSelf at call time, so call this again whenever
  /// play online, leaderboards or co-op continue is shown or hidden. Only links between neighbours
  /// in a column are written; the top button's Up and the bottom button's Down are left as they
  /// were.
  /// </summary>
  public override void SetNavigation()
  {
   // The main column runs play, play online, change save slot, cartographer, leaderboards,
   // options, quit to desktop, with play online and leaderboards optional. For example, with play
   // online inactive, play goes down to change save slot and change save slot goes up to play.
   var target1 = _playOnlineButton.gameObject.activeSelf ? _playOnlineButton.transform : _changeSaveSlotButton.transform;

   _playButton.transform.SetNavigation(NavigationDirection.Down, target1);

   // Links from an optional button are written even while it is inactive. Its neighbours point to
   // it only after this method runs again with it active.
   _playOnlineButton.transform.SetNavigation(NavigationDirection.Up, _playButton.transform);
   _playOnlineButton.transform.SetNavigation(NavigationDirection.Down, _changeSaveSlotButton.transform);

   var target2 = _playOnlineButton.gameObject.activeSelf ? _playOnlineButton.transform : _playButton.transform;

   _changeSaveSlotButton.transform.SetNavigation(NavigationDirection.Up, target2);
   _changeSaveSlotButton.transform.SetNavigation(NavigationDirection.Down, _cartographerButton.transform);

   // With leaderboards inactive, cartographer goes down to options and options goes up to
   // cartographer.
   var target3 = _leaderboardsButton.gameObject.activeSelf ? _leaderboardsButton.transform : _optionsButton.transform;

   _cartographerButton.transform.SetNavigation(NavigationDirection.Up, _changeSaveSlotButton.transform);
   _cartographerButton.transform.SetNavigation(NavigationDirection.Down, target3);

   _leaderboardsButton.transform.SetNavigation(NavigationDirection.Up, _cartographerButton.transform);
   _leaderboardsButton.transform.SetNavigation(NavigationDirection.Down, _optionsButton.transform);

   var target4 = _leaderboardsButton.gameObject.activeSelf ? _leaderboardsButton.transform : _cartographerButton.transform;

   _optionsButton.transform.SetNavigation(NavigationDirection.Up, target4);
   _optionsButton.transform.SetNavigation(NavigationDirection.Down, _quitToDesktopButton.transform);

   _quitToDesktopButton.transform.SetNavigation(NavigationDirection.Up, _optionsButton.transform);

   // The play submenu column is continue, optional co-op continue, new game, back, with the same
   // skip applied to co-op continue.
   var target5 = _continueCoopButton.gameObject.activeSelf ? _continueCoopButton.transform : _newGameButton.transform;

   _continueGameButton.transform.SetNavigation(NavigationDirection.Down, target5);

   _continueCoopButton.transform.SetNavigation(NavigationDirection.Up, _continueGameButton.transform);
   _continueCoopButton.transform.SetNavigation(NavigationDirection.Down, _newGameButton.transform);

   var target6 = _continueCoopButton.gameObject.activeSelf ? _continueCoopButton.transform : _continueGameButton.transform;

   _newGameButton.transform.SetNavigation(NavigationDirection.Up, target6);
   _newGameButton.transform.SetNavigation(NavigationDirection.Down, _playSubMenuBackButton.transform);

   _playSubMenuBackButton.transform.SetNavigation(NavigationDirection.Up, _newGameButton.transform);

   // The two online columns link only within themselves: continue, new game, then the host back
   // button; and host, join, then the online back button.
   _playOnlineContinueButton.transform.SetNavigation(NavigationDirection.Down, _playOnlineNewGameButton.transform);

   _playOnlineNewGameButton.transform.SetNavigation(NavigationDirection.Up, _playOnlineContinueButton.transform);
   _playOnlineNewGameButton.transform.SetNavigation(NavigationDirection.Down, _playOnlineHostBackButton.transform);

   _playOnlineHostBackButton.transform.SetNavigation(NavigationDirection.Up, _playOnlineNewGameButton.transform);

   _playOnlineHostButton.transform.SetNavigation(NavigationDirection.Down, _playOnlineJoinButton.transform);

   _playOnlineJoinButton.transform.SetNavigation(NavigationDirection.Up, _playOnlineHostButton.transform);
   _playOnlineJoinButton.transform.SetNavigation(NavigationDirection.Down, _playOnlineBackButton.transform);
  }

  /// <summary>
  /// Enters the active menu through the child that GetFirstChild(true) returns from its control
  /// group, read as an IButtonViewAdapter. Which button that is depends on sibling order in that
  /// group.
  /// </summary>
  public override IButtonViewAdapter GetFirstButton()
  {
   return GetActiveMenuControlsGroup().GetFirstChild(true).GetInterface<IButtonViewAdapter>();
  }

  /// <summary>
  /// Checks run in priority order: play submenu, then play online, then host, then pause, with the
  /// main group as the fallback. If several are active, the earliest check wins. Submenus are
  /// tested by the submenu object's own active flag, but the pause menu by its control group's.
  /// </summary>
  private Transform GetActiveMenuControlsGroup()
  {
   if (_playSubMenu.activeSelf)
    return _playSubMenuControlGroup.transform;
   if (_playOnlineSubMenu.activeSelf)
    return _playOnlineSubMenuControlGroup.transform;
   if (_playOnlineHostSubMenu.activeSelf)
    return _playOnlineHostSubMenuControlGroup.transform;
   if (_pauseMenuControlGroup.activeSelf)
    return _pauseMenuControlGroup.transform;
   return _mainMenuControlGroup.transform;
  }
 }
}
