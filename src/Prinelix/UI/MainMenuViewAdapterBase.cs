/*
 * Declares the main menu contract. It covers the root object and canvas group, the main and pause
 * control groups, and the play, play-online and host submenus, each with its own control group. It
 * also covers their buttons, the version and user detail labels, the lobby code display with a
 * copy button, and the background texture.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public abstract class MainMenuViewAdapterBase : MenuViewAdapterBase
    {
		public abstract GameObject MainMenuGameObject { get; }
		public abstract ICanvasGroupViewAdapter CanvasGroup { get; }
		public abstract GameObject MainMenuControlGroup { get; }
		public abstract GameObject PauseMenuControlGroup { get; }
		/// <summary>
		/// Each submenu has its own GameObject plus a matching control group object, for play, play
		/// online and the online host step.
		/// </summary>
		public abstract GameObject PlaySubMenu { get; }
		public abstract GameObject PlaySubMenuControlGroup { get; }
		public abstract GameObject PlayOnlineSubMenu { get; }
		public abstract GameObject PlayOnlineSubMenuControlGroup { get; }
		public abstract GameObject PlayOnlineHostSubMenu { get; }
		public abstract GameObject PlayOnlineHostSubMenuControlGroup { get; }
		public abstract ILabelButtonViewAdapter PlayButton { get; }
		public abstract ILabelButtonViewAdapter PlaySubMenuBackButton { get; }
		public abstract ILabelButtonViewAdapter PlayOnlineButton { get; }
		public abstract ILabelButtonViewAdapter PlayOnlineContinueButton { get; }
		public abstract ILabelButtonViewAdapter PlayOnlineNewGameButton { get; }
		public abstract ILabelButtonViewAdapter PlayOnlineHostButton { get; }
		public abstract ILabelButtonViewAdapter PlayOnlineJoinButton { get; }
		public abstract ILabelButtonViewAdapter PlayOnlineBackButton { get; }
		public abstract ILabelButtonViewAdapter PlayOnlineHostBackButton { get; }
		public abstract ILabelButtonViewAdapter NewGameButton { get; }
		public abstract ILabelButtonViewAdapter ContinueButton { get; }
		public abstract ILabelButtonViewAdapter ContinueCoopButton { get; }
		public abstract ILabelButtonViewAdapter ChangeSaveSlotButton { get; }
		public abstract ILabelButtonViewAdapter CartographerButton { get; }
		public abstract ILabelButtonViewAdapter LeaderboardsButton { get; }
		public abstract ILabelButtonViewAdapter OptionsButton { get; }
		public abstract ILabelButtonViewAdapter QuitToDesktopButton { get; }
		public abstract ILabelButtonViewAdapter ResumePauseButton { get; }
		public abstract ILabelButtonViewAdapter OptionsPauseButton { get; }
		public abstract ILabelButtonViewAdapter QuitGamePauseButton { get; }
		public abstract ILabelButtonViewAdapter QuitToDesktopPauseButton { get; }
		public abstract ILabelViewAdapter VersionNumberLabel { get; }
		public abstract ILabelViewAdapter VersionTypeLabel { get; }
		/// <summary>
		/// User details and lobby code each come as a GameObject with its labels, so the GameObject
		/// can be shown or hidden as one unit.
		/// </summary>
		public abstract GameObject UserDetailsGroup { get; }
		public abstract ILabelViewAdapter UserNameLabel { get; }
		public abstract ILabelViewAdapter UserDetailsDaysLabel { get; }
		public abstract ILabelViewAdapter UserDetailsHoursLabel { get; }
		public abstract GameObject LobbyCodeGroup { get; }
		public abstract ILabelViewAdapter LobbyCodeLabel { get; }
		/// <summary>
		/// CopyLobbyCodeButton is typed as the concrete UButtonViewAdapter, not an interface like
		/// the other buttons.
		/// </summary>
		public abstract UButtonViewAdapter CopyLobbyCodeButton { get; }
		public abstract ITextureViewAdapter BackgroundTexture { get; }

		/// <summary>
		/// Navigation setup is left wholly to the subclass; this base gives no default.
		/// </summary>
		public abstract void SetNavigation();
	}
}
