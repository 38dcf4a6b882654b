// The player's game input controller: owns the input handlers (raycaster, selecter, interacter, user, dragger, fire lighter, skinner), takes the ones that subscribe (the holder) and polls them each frame.
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Gives every input handler the shared state of IGameInputController and polls them once a
    /// frame. The raycaster always runs first so the others read this frame's target; while a
    /// handler holds CurrentHandler, only that handler is polled after the raycaster.
    /// </summary>
    public class GameInputController : MonoBehaviour, IGameInputController, INeedPlayerComponent
    {
        [SerializeField] private Raycaster _raycaster;
        [SerializeField] private Selecter _selecter;
        [SerializeField] private Interacter _interacter;
        [SerializeField] private User _user;
        [SerializeField] private Dragger _dragger;
        [SerializeField] private FireLighter _fireLighter;

        private readonly List<IGameInputHandler> _handlers = new List<IGameInputHandler>();
        private IPlayer _player;

        public Raycaster Raycaster { get { return _raycaster; } }
        public Interacter Interacter { get { return _interacter; } }
        public User User { get { return _user; } }
        public Dragger Dragger { get { return _dragger; } }
        public FireLighter FireLighter { get { return _fireLighter; } }

        /// <summary>
        /// The handler that has taken the input for itself (dragging, using, lighting a fire...),
        /// or null when all handlers are polled.
        /// </summary>
        public IGameInputHandler CurrentHandler { get; set; }

        IPlayer INeedPlayerComponent.Player { get { return _player; } }

        /// <summary>
        /// Finds the handlers of this controller that were not assigned, hands the player to each
        /// and initializes them, and the handlers that subscribed themselves, with this controller.
        /// </summary>
        public void SetPlayer(IPlayer player)
        {
            _player = player;

            if (!_raycaster) _raycaster = GetComponentInChildren<Raycaster>(true);
            if (!_selecter) _selecter = GetComponentInChildren<Selecter>(true);
            if (!_interacter) _interacter = GetComponentInChildren<Interacter>(true);
            if (!_user) _user = GetComponentInChildren<User>(true);
            if (!_dragger) _dragger = GetComponentInChildren<Dragger>(true);
            if (!_fireLighter) _fireLighter = GetComponentInChildren<FireLighter>(true);

            List<IGameInputHandler> own = new List<IGameInputHandler>();
            AddTo(own, _raycaster);
            AddTo(own, _selecter);
            AddTo(own, _interacter);
            AddTo(own, _user);
            AddTo(own, _dragger);
            AddTo(own, _fireLighter);
            if (player != null)
            {
                AddTo(own, player.Skinner);
            }
            foreach (IGameInputHandler handler in GetComponentsInChildren<IGameInputHandler>(true))
            {
                AddTo(own, handler);
            }

            foreach (IGameInputHandler handler in own)
            {
                if (handler is INeedPlayerComponent needPlayer)
                    needPlayer.SetPlayer(player);
            }
            if (_selecter) _selecter.SetPlayer(player);

            // The own handlers come first, in the order above; handlers that subscribed keep
            // their place after them.
            List<IGameInputHandler> subscribed = new List<IGameInputHandler>(_handlers);
            _handlers.Clear();
            _handlers.AddRange(own);
            foreach (IGameInputHandler handler in subscribed)
            {
                AddTo(_handlers, handler);
            }

            foreach (IGameInputHandler handler in _handlers)
            {
                handler.Initialize(this);
            }
        }

        /// <summary>
        /// A handler that lives outside this controller (the holder) joins the polling. Once the
        /// player is set it is initialized at once; before that, SetPlayer initializes it.
        /// </summary>
        public void Subscribe(IGameInputHandler handler)
        {
            if (handler == null || _handlers.Contains(handler))
                return;

            _handlers.Add(handler);
            if (_player != null)
                handler.Initialize(this);
        }

        public void Unsubscribe(IGameInputHandler handler)
        {
            _handlers.Remove(handler);
            if (ReferenceEquals(CurrentHandler, handler))
                CurrentHandler = null;
        }

        private static void AddTo(List<IGameInputHandler> list, IGameInputHandler handler)
        {
            if (handler == null || (handler is Object unityObject && !unityObject))
                return;
            if (!list.Contains(handler))
                list.Add(handler);
        }

        private void Update()
        {
            if (_player == null || _handlers.Count == 0)
                return;

            if (_raycaster)
                ((IGameInputHandler)_raycaster).CheckInput();

            if (CurrentHandler != null)
            {
                if (!ReferenceEquals(CurrentHandler, _raycaster))
                    CurrentHandler.CheckInput();
                return;
            }

            for (int i = 0; i < _handlers.Count; i++)
            {
                IGameInputHandler handler = _handlers[i];
                if (ReferenceEquals(handler, _raycaster))
                    continue;
                handler.CheckInput();
                // A handler that took the input this frame ends the round for the others.
                if (CurrentHandler != null)
                    break;
            }
        }
    }
}
