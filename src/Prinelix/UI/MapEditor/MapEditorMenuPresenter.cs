/*
 * Runs the map editor's pause menu. Initialize wires the view and a save submenu. It then either
 * loads the map placed in the static MAP_TO_EDIT or starts a new map with a random island. Update
 * toggles the menu on the escape action, but only while no child panel is open; the save submenu's
 * show and hide events set that flag. A save refreshes the title label. Quitting asks for
 * confirmation, disables input, fades out and loads the main menu scene. OnDestroy clears
 * MAP_TO_EDIT and unhooks the save-menu events only if Initialize ran.
 */
using Prinelix.Intro;
using Prinelix.Language;
using Prinelix.Terrain;
using Prinelix.UI;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prinelix.UI.MapEditor
{
    public class MapEditorMenuPresenter : MonoBehaviour
    {
        /// <summary>
        /// Set by the caller before this scene loads to choose the map to edit; null starts a new
        /// map.
        /// </summary>
        public static Map MAP_TO_EDIT;

        [SerializeField]
        private MapEditorSaveMenuPresenter _saveMenuPresenter;

        private IMapEditorMenuViewAdapter _view;

        private Map _currentMap;

        private bool _initialized;

        private bool _childPanelOpen;

        private void Awake()
        {
            // Sets the global time scale back to 1 when this object awakes, whatever value it held
            // before.
            Time.timeScale = 1f;
        }

        private void Start()
        {
            // Enables and caches the player's input maps for the given id; Quit disables the same
            // set.
            RewiredUtilities.SetAndCacheMapsEnabled(ReInput.players.GetPlayer(0), enabled: true, 11);
        }

        public void Initialize(IMapEditorMenuViewAdapter view)
        {
            Game.State = GameState.MapEditor;
            _view = view;
            // Hiding this menu also hides the save submenu, so an open save panel closes with it.
            _view.HideView += new EmptyEventHandler(_saveMenuPresenter.Hide);
            _saveMenuPresenter.Saved += SaveMenuPresenter_Save;
            _saveMenuPresenter.ShowView += SaveMenuPresenter_ShowView;
            _saveMenuPresenter.HideView += SaveMenuPresenter_HideView;
            CursorUtils.LockState = CursorLockMode.Confined;
            CursorUtils.Visible = true;
            InitializeMap();
            SetControlEvents();
            // Set last, so Update ignores escape until the view and map are ready. OnDestroy also
            // checks it before unsubscribing.
            _initialized = true;
        }

        private void InitializeMap()
        {
            // A new map is an empty Map plus a generated island. An existing map loads its tiles
            // first, then its object data.
            if (MAP_TO_EDIT == null)
            {
                _currentMap = new Map();
                Singleton<LE_LevelEditor.LE_ZoneTileGenerator>.Instance.GenerateRandomIsland();
            }
            else
            {
                _currentMap = MAP_TO_EDIT;
                Singleton<LE_LevelEditor.LE_ZoneTileGenerator>.Instance.LoadMap(_currentMap);
                MapLoader mapLoader = new MapLoader();
                mapLoader.LoadMap(_currentMap.ObjectData);
            }
            // A blank or whitespace-only name shows the localized new-map title instead.
            if (string.IsNullOrWhiteSpace(_currentMap.EditorData.Name))
            {
                _view.MapTitleLabel.Text = Localization.GetLanguageHandler().Localize("MAP_EDITOR_NEW_MAP_TITLE");
            }
            else
            {
                _view.MapTitleLabel.Text = _currentMap.EditorData.Name;
            }
        }

        private void OnDestroy()
        {
            // Cleared on every destroy, so a later editor session starts a new map unless the
            // caller sets it again.
            MAP_TO_EDIT = null;
            if (_initialized)
            {
                _view.HideView -= new EmptyEventHandler(_saveMenuPresenter.Hide);
                _saveMenuPresenter.Saved -= SaveMenuPresenter_Save;
                _saveMenuPresenter.ShowView -= SaveMenuPresenter_ShowView;
                _saveMenuPresenter.HideView -= SaveMenuPresenter_HideView;
            }
        }

        private void SetControlEvents()
        {
            _view.ResumeButton.Click += ResumeButton_Click;
            _view.SaveButton.Click += SaveButton_Click;
            _view.QuitButton.Click += QuitButton_Click;
        }

        private void SaveMenuPresenter_Save()
        {
            // Refreshes the title from the map's editor data after the save menu reports a save.
            _view.MapTitleLabel.Text = _currentMap.EditorData.Name;
        }

        private void SaveMenuPresenter_ShowView()
        {
            _childPanelOpen = true;
        }

        private void SaveMenuPresenter_HideView()
        {
            _childPanelOpen = false;
        }

        private void Update()
        {
            // Escape is ignored while a child panel is open, so it does not toggle this menu
            // underneath that panel.
            if (_initialized && ReInput.players.GetPlayer(0).GetButtonDown(RewiredAction.UI_Escape) && !_childPanelOpen)
            {
                if (_view.Visible)
                {
                    Hide();
                }
                else
                {
                    Show();
                }
            }
        }

        public void Show()
        {
            _view.Show();
        }

        public void Hide()
        {
            _view.Hide();
        }

        private void ResumeButton_Click(object sender)
        {
            Hide();
        }

        public void SaveButton_Click(object sender)
        {
            // Passes the same map instance being edited, so the save menu works on it directly.
            _saveMenuPresenter.CurrentMap = _currentMap;
            _saveMenuPresenter.Show();
        }

        private void QuitButton_Click(object sender)
        {
            var dialogueBox = DialogueBox.Show(ReInput.players.GetPlayer(0), "MAP_EDITOR_MENU_DB_QUIT_TITLE", "MAP_EDITOR_MENU_DB_QUIT_DESC", DialogueButton.YesNo, DialogueIcon.Warning, DialogueType.Base);
            dialogueBox.Accept += delegate
            {
                // Disables the menu's controls so no further clicks arrive during the fade-out.
                _view.CanvasGroup.Interactable = false;
                Quit();
            };
        }

        private void Quit()
        {
            // Disables the input maps enabled in Start. The main menu loads once the 3-second
            // solid fade completes.
            RewiredUtilities.SetAndCacheMapsEnabled(ReInput.players.GetPlayer(0), enabled: false, 11);
            Singleton<Fader>.Instance.FadeOut(3f, FadeMode.Solid, delegate
            {
                SceneManager.LoadScene((int)SceneIndex.MainMenu);
            });
        }
    }
}
