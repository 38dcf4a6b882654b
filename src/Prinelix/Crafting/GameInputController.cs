// The player's game input controller: owns the input handlers (raycaster, selecter, interacter, user, dragger, fire lighter, skinner, holder) and polls them each frame.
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
        /// Finds the handlers that were not assigned, hands the player to each and initializes
        /// them with this controller. The player's holder and skinner live elsewhere and join here.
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

            _handlers.Clear();
            Add(_raycaster);
            Add(_selecter);
            Add(_interacter);
            Add(_user);
            Add(_dragger);
            Add(_fireLighter);
            if (player != null)
            {
                Add(player.Skinner);
                Add(player.Holder);
            }
            foreach (IGameInputHandler handler in GetComponentsInChildren<IGameInputHandler>(true))
            {
                Add(handler);
            }

            foreach (IGameInputHandler handler in _handlers)
            {
                if (handler is INeedPlayerComponent needPlayer)
                {
                    // The holder gets its player from the player itself.
                    if (!ReferenceEquals(handler, player?.Holder))
                        needPlayer.SetPlayer(player);
                }
            }
            if (_selecter) _selecter.SetPlayer(player);

            foreach (IGameInputHandler handler in _handlers)
            {
                handler.Initialize(this);
            }
        }

        private void Add(IGameInputHandler handler)
        {
            if (handler == null || (handler is Object unityObject && !unityObject))
                return;
            if (!_handlers.Contains(handler))
                _handlers.Add(handler);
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
