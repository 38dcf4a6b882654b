/*
 * Builds and runs one player's screen UI. Create instantiates the prefab from Resources, and
 * SetPlayer then stores the player, builds the UI, listens for menu and dialogue events and
 * registers the canvas for input raycasts. CreateUI uses the shared persistent UserInterface in
 * multiplayer or for player 0, and its own instance otherwise. It instantiates each configured
 * view under the canvas and binds it to its controller. It then hands the player to every
 * INeedPlayerComponent under the canvas and collects the ICloseOnFallthrough ones, which are
 * closed when the fallthrough fires.
 */
using System;
using System.Collections.Generic;
using Prinelix.Events;
using Prinelix.UI;
using Renmelia;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Prinelix
{
    /// <summary>
    /// Pairs a controller with the view prefab it drives; serializable so the list can be edited in
    /// the inspector.
    /// </summary>
    [Serializable]
    public class UiThing
    {
        public ControllerBase Controller;
        public ViewAdapterBase ViewPrefab;
    }

    public class PlayerUI : MonoBehaviour, INeedPlayerComponent
    {
        [SerializeField]
        private UserInterfaceProvider m_pxUserInterfacePrefab;
        private UserInterface m_userInterface;
        public UserInterface UserInterface { get { return m_userInterface; } }

        [SerializeField] private Camera _uiCamera;
        /// <summary>
        /// FormerlySerializedAs keeps data saved under the old field name; the same applies to
        /// _controllerViews.
        /// </summary>
        [FormerlySerializedAs("_uiCanvas")]
        [SerializeField] private Canvas _canvas;
        public Canvas Canvas { get { return _canvas; } }

        [SerializeField] private UIFallthrough _uiFallthrough;
        [SerializeField] private StorageMenuPresenter _storagePresenter;
        public StorageMenuPresenter StoragePresenter { get { return _storagePresenter; } }

        [FormerlySerializedAs("_things")]
        [SerializeField] private List<UiThing> _controllerViews;

        #region INeedPlayerComponent
        private IPlayer _player;
        IPlayer INeedPlayerComponent.Player { get { return _player; } }
        #endregion

        /// <summary>
        /// Returns a fresh instance of the Resources prefab, or null with a logged error if it is
        /// missing; the UI itself is built later by SetPlayer.
        /// </summary>
        public static PlayerUI Create(IPlayer player)
        {
	        PlayerUI prefab = Resources.Load<PlayerUI>("Prefabs/Player/PlayerUI");
	        if (prefab == null)
	        {
		        Debug.LogError("PlayerUI::Create:: No UI prefab found!");
		        return null;
	        }

            return Instantiate(prefab);
        }

        void Start()
        {
	        // OnDestroy removes this handler, checking first that _uiFallthrough still exists.
	        _uiFallthrough.FellThrough += UIFallthrough_FellThrough;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;

            CreateUI();

            EventManager.AddListener<MainMenuOpenedEvent>(EventManager_MainMenuOpenedEvent);
            EventManager.AddListener<DialogueOpenedEvent>(EventManager_DialogueOpenedEvent);
            
            // Register the player's canvas so that raycasts function correctly for this camera.
            RewiredUtilities.RegisterCanvasForPlayer(_canvas, Game.Mode.IsMultiplayer() ? 0 : _player.Id);
        }

        void OnDestroy()
        {
            EventManager.RemoveListener<MainMenuOpenedEvent>(EventManager_MainMenuOpenedEvent);
            EventManager.RemoveListener<DialogueOpenedEvent>(EventManager_DialogueOpenedEvent);
            // Uses the same id rule as registration so the matching entry is removed. The
            // disconnect listener is removed even on clients, where it was never added.
            RewiredUtilities.UnregisterCanvasForPlayer(_canvas, Game.Mode.IsMultiplayer() ? 0 : _player.Id);
            
            EventManager.RemoveListener<PlayerDisconnectedEvent>(OnDisconnect);

            if (_uiFallthrough != null)
            {
	            _uiFallthrough.FellThrough -= UIFallthrough_FellThrough;
	        }
        }

        void CreateUI()
        {
	        // Multiplayer and player 0 share the persistent UserInterface, while other local
	        // players get their own instance parented to this object.
	        m_userInterface = Game.Mode.IsMultiplayer() || _player.Id == 0 
		        ? PersistentUserInterfaceProvider.Instance.GetUserInterface()
		        : Instantiate(m_pxUserInterfacePrefab, transform, false).GetUserInterface();

            // Views are instantiated while the chosen UserInterface is the active context.
            using (new UserInterfaceContext(m_userInterface))
            {
                for (int i = 0; i < _controllerViews.Count; i++)
                {
                    UiThing component = _controllerViews[i];

                    // Entries without a view prefab are skipped; a view whose entry has no
                    // controller is still created but left unbound.
                    if (component.ViewPrefab == null)
                        continue;

                    ViewAdapterBase view = Instantiate(component.ViewPrefab);

                    view.transform.SetParent(_canvas.transform, false);
                    // Placed last among the canvas children so it draws over earlier views, then
                    // its local position and rotation are reset.
                    view.transform.SetAsLastSibling();

                    view.transform.localPosition = Vector3.zero;
                    view.transform.localRotation = Quaternion.identity;

	                component.Controller?.SetView(view);	                
                }
            }

            // Runs after the views exist so their components receive the player too; this call
            // does not find inactive children.
            foreach (MonoBehaviour m in _canvas.GetComponentsInChildren<MonoBehaviour>())
            {
                (m as INeedPlayerComponent)?.SetPlayer(_player);

                ICloseOnFallthrough f = m as ICloseOnFallthrough;
                if (f != null)
                {
                	fallthroughs.Add(f);
                }
            }

            // Matches the UI camera's viewport to the player camera so the split-screen UI covers
            // only that player's area.
            _uiCamera.rect = _player.PlayerCamera.Camera.rect;

            // For split-screen, scaling leans 0.7 toward height and the reference height doubles
            // (1920×1080 becomes 1920×2160, for example), so UI elements appear smaller in each
            // half.
            if (Game.Mode.GetLocalPlayersCount() > 1)
            {
                CanvasScaler scaler = _canvas.transform.GetComponent<CanvasScaler>();
                scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
                scaler.matchWidthOrHeight = 0.7f;

                Vector2 res = scaler.referenceResolution;
                res.y *= 2;
                scaler.referenceResolution = res;
            }

            if (_player.Id > 0 && Game.Mode.IsLocalCoop())
            {
                // In local co-op, only player 0's canvas keeps raycasting.
                _canvas.GetComponent<GraphicRaycaster>().enabled = false;
            }

            if (Game.Mode.IsServer())
            {
                EventManager.AddListener<PlayerDisconnectedEvent>(OnDisconnect);
            }
        }

        public void Suspend(bool suspend)
        {
            GetController<HudPresenter>()?.Suspend(suspend);
            GetController<RadialBarPresenter>()?.Suspend(suspend);
        }

        public void Refresh(RefreshUIMode mode)
        {
            GetController<HudPresenter>()?.Refresh(mode);
            GetController<RadialBarPresenter>()?.Refresh(mode);
        }

        private void EventManager_MainMenuOpenedEvent(MainMenuOpenedEvent e)
        {
            SuspendInput(e.PlayerId, e.Opened);
        }

        private void EventManager_DialogueOpenedEvent(DialogueOpenedEvent e)
        {
            SuspendInput(e.PlayerId, e.Opened);
        }

        /// <summary>
        /// Suspends this UI's input when another player opens a menu or dialogue, and resumes it on
        /// close; this player's own events are ignored.
        /// </summary>
        private void SuspendInput(int playerId, bool suspend)
        {
            if (_player.Id != playerId)
            {
                m_userInterface.EventSystem.Suspend(suspend);
            }
        }

        /// <summary>
        /// Returns the first controller in list order that is a TController, or null when none is.
        /// </summary>
        public TController GetController<TController>() where TController : Component
        {
            TController target = null;
            foreach (UiThing child in _controllerViews)
            {
                TController controller = child.Controller as TController;
                if (controller != null)
                {
                    target = controller;
                    break;
                }
            }

            return target;
        }
        

        private void UIFallthrough_FellThrough()
        {
	        for (int i = 0; i < fallthroughs.Count; i++)
            {
				fallthroughs[i].Close();
            }
        }

        private void OnDisconnect(PlayerDisconnectedEvent @event)
        {
            // Only the server reacts, and only for player id 1 outside scene loads, by posting a
            // four-second localized notice to this UI's player.
            if (Game.Mode.IsServer() &&
                @event.PlayerId == 1 &&
                !LevelLoader.IsLoadingScene())
            {
                LocalizedNotification.Post(_player, NotificationPriority.Immediate, 4f, "CLIENT_DISCONNECTED_NTF");
            }
        }

        /// <summary>
        /// Filled in CreateUI; initialized here so it exists before then.
        /// </summary>
        private List<ICloseOnFallthrough> fallthroughs = new List<ICloseOnFallthrough>();
    }
}
