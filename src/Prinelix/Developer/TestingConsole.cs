/*
 * A single-player in-game spawner panel toggled with the slash key. Initialize must be called with
 * a view first: it wires the view's buttons and fills the list with one button per prefab
 * reference, sorted by name. Opening the panel switches input from the world to the UI and frees
 * the cursor. Closing it restores the saved cursor state and re-enables world input. Clicking a
 * list entry selects a prefab, and the create button spawns the selection through the local
 * player's developer mode.
 */
using Prinelix.Developer.UI;
using Prinelix.Serialization;
using Rewired;
using System.Linq;
using UnityEngine;
using IView = Prinelix.Developer.UI.ITestingConsoleViewAdapter;

namespace Prinelix.Developer
{
	/// <summary>
    /// <para>Testing console that allows player to spawn gameobjects (such as items and creatures)</para>
    /// </summary>
    public class TestingConsole : Singleton<TestingConsole>
    {
        /// <summary>
        /// Null until Initialize runs. Show, Hide and the button handlers all use it.
        /// </summary>
        IView _view;
        GameObject _selectedPrefab;
        bool _open;
        CursorLockMode _cursorLockMode;
        bool _cursorVisibility;

        /// <summary>
        /// Starts disabled so Update, and with it the slash toggle, does nothing until something
        /// enables the component.
        /// </summary>
        void Awake()
        {
            enabled = false;
		}

        public void Initialize(ITestingConsoleViewAdapter view)
        {
            _view = view;
			_view.CreatePrefabButton.Click += CreatePrefabButton_Click;
			_view.FlyModeButton.Click += FlyModeButton_Click;

            // initialize and order prefabs (utilizes prefab reference systems, because not all prefabs exist in prefab registry)
            Prefabs.Initialize();
			// Each reference gets its own instantiated list element, parented without keeping
			// world position, labelled with the prefab's name and carrying its GameObject for
			// PrefabElementButton_Click.
			foreach (var pref in Prefabs.PrefabReferences.OrderBy(p => p.Prefab.name))
            {
                var icon = Instantiate(_view.PrefabListElementPrefab);
                icon.transform.SetParent(_view.PrefabListContainer.transform, false);
                icon.Text.text = pref.Prefab.name;
                icon.Prefab = pref.Prefab.gameObject;
                icon.Click += PrefabElementButton_Click;
            }
        }


        void Update()
        {
            // In multiplayer modes the key is ignored entirely, so the panel can neither open nor
            // close from here.
            if (Renmelia.MPExtensions.IsMultiplayer(Game.Mode))
                return;
            if (KeyCode.Slash.IsKeyDown())
            {
                if (!_open)
                    Show();
                else
                    Hide();
            }
        }
        
        void Show()
        {
            _open = true;
            _view.Show();
            // Turns off World-category input maps for all players and turns on UI maps for player
            // one only. Hide reverses both calls in the opposite order.
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false, (int)CategoryFlags.World);
            RewiredUtilities.SetAndCacheMapsEnabled(ReInput.players.GetPlayer((int)Player.One), true, (int)CategoryFlags.UI);
            // The current cursor lock and visibility are saved before they are overridden, so Hide
            // can put back exactly what was there.
            _cursorLockMode = CursorUtils.LockState;
            _cursorVisibility = CursorUtils.Visible;
            CursorUtils.LockState = CursorLockMode.Confined;
            CursorUtils.Visible = true;
        }

        void Hide()
        {
            // Guarded so a second Hide, or a Close while already shut, does not restore stale
            // cursor values.
            if (_open)
            {
                _open = false;
                _view.Hide();
                RewiredUtilities.SetAndCacheMapsEnabled(ReInput.players.GetPlayer((int)Player.One), false, (int)CategoryFlags.UI);
                RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true, (int)CategoryFlags.World);
                CursorUtils.LockState = _cursorLockMode;
                CursorUtils.Visible = _cursorVisibility;
            }
        }

        public static void Close()
        {
            // A static entry point that does nothing when no instance exists or the component is
            // disabled.
            if (Instance && Instance.enabled)
                Instance.Hide();
        }

        public void PrefabElementButton_Click(GameObject prefab)
        {
            _selectedPrefab = prefab;
        }


        #region _UI_
        public void CreatePrefabButton_Click(object sender)
        {
            // Nothing is spawned until a list entry has been clicked. The selection persists
            // across clicks, so repeated presses spawn the same prefab again.
            if(_selectedPrefab != null)
                PlayerRegistry.LocalPlayer.DeveloperMode.Create(_selectedPrefab, 0f);
        }

        void FlyModeButton_Click(object sender)
        {
            // The label is computed from InFlyMode before the toggle call runs.
            _view.FlyModeButton.Text = "FLY MODE " + (PlayerRegistry.LocalPlayer.DeveloperMode.InFlyMode ? "OFF" : "ON");
            PlayerRegistry.LocalPlayer.DeveloperMode.ReplicatedToggleGodMode();
        }
        #endregion _UI_
    }
}
