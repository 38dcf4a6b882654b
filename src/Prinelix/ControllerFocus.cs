/*
 * Keeps a selected UI element on menu panels while any player has a joystick, so controller users
 * always have focus. A persistent single instance subscribes to options save/load and to Rewired
 * connect/disconnect events. Options changes strip every joystick from all players and replay the
 * connect handler, which looks up the saved assignment by device instance GUID, gives the
 * controller to that player and starts the focus coroutine. Each frame the coroutine walks the
 * subscribed panels and selects the first button of an active panel whose player has nothing
 * selected. A disconnect stops the coroutine once no player still has a joystick.
 */
using Prinelix.Events;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using MEC;
using Rewired;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// This component ensures that player's always have a 'currentlySelected' object when a controller is detected.
    /// </summary>
    public class ControllerFocus : MonoBehaviour
    {
        /// <summary>
        /// Set only in Awake and cleared in OnDestroy by the same object, so at most one live
        /// instance is tracked.
        /// </summary>
        private static ControllerFocus _Instance;

        /// <summary>
        /// Handle of the focus coroutine; DoBeginCheck and DoEndCheck test IsRunning on it so only
        /// one copy runs.
        /// </summary>
        private CoroutineHandle _sequence;
        /// <summary>
        /// Panels registered through Subscribe; the coroutine scans them from last to first, so
        /// later subscribers are checked first.
        /// </summary>
        private List<IMenuPanel> _panels = new List<IMenuPanel>();

        public static ControllerFocus Instance
        {
            get
            {
                // During shutdown the getter returns null instead of creating a new object that
                // would outlive the quit.
                if (_Instance == null && !Game.IsQuitting)
                {
                    // AddComponent runs Awake at once on the new active object, which stores it in
                    // _Instance before it is returned.
                    ControllerFocus instance = new GameObject("~ControllerFocus").AddComponent<ControllerFocus>();
                    instance.transform.position = Vector3.zero;
                    instance.transform.rotation = Quaternion.identity;
                    // Places the object first among the scene's root objects.
                    instance.transform.SetAsFirstSibling();

                    return instance;
                }

                return _Instance;
            }
        }

        private void Awake()
        {
			// A duplicate destroys itself. It has not subscribed to anything yet, so its OnDestroy
			// unsubscribes only no-op handlers and leaves _Instance alone.
			if (_Instance != null)
			{
				PrinelixTeam.Destroy(gameObject);
				return;
			}
			_Instance = this;

			// The object survives scene loads, so its event subscriptions and panel list carry
			// across scenes.
			DontDestroyOnLoad(gameObject);

			Options.Saved += Options_Saved;
			Options.Loaded += Options_Loaded;

			ReInput.ControllerConnectedEvent += Rewired_OnControllerConnected;
			ReInput.ControllerDisconnectedEvent += Rewired_OnControllerDisconnected;
        }

        private void Start()
        {
            // Covers joysticks that were assigned before this object existed, since connect events
            // for them have already fired.
            DoBeginCheck();
        }

        private void OnDestroy()
        {
            // The coroutine reads _panels, so it is killed before the list is cleared and set to
            // null.
            Timing.KillCoroutines(_sequence);
            _panels.Clear(); _panels = null;

			Options.Saved -= Options_Saved;
			Options.Loaded -= Options_Loaded;

			ReInput.ControllerConnectedEvent -= Rewired_OnControllerConnected;
			ReInput.ControllerDisconnectedEvent -= Rewired_OnControllerDisconnected;

			if (_Instance == this) _Instance = null;
        }

        /// <summary>
        /// No duplicate check: a panel added twice is scanned twice, and each Unsubscribe removes
        /// one occurrence.
        /// </summary>
        public void Subscribe(IMenuPanel panel)
        {
            _panels.Add(panel);
        }
        public void Unsubscribe(IMenuPanel panel)
        {
            _panels.Remove(panel);
        }

        private void Options_Saved()
        {
            RefreshAssignments();
        }
        private void Options_Loaded(JObject data)
        {
            RefreshAssignments();
        }

        /// <summary>
        /// Unassigning every joystick first means reassignment starts with no player owning any
        /// joystick, so an assignment changed in the options cannot leave a controller on its old
        /// player.
        /// </summary>
        private void RefreshAssignments()
        {
            // Unassign all.
            foreach (Joystick joystick in ReInput.controllers.Joysticks)
                ReInput.controllers.RemoveControllerFromAllPlayers(joystick, true);

            // Reassign all.
            foreach (Joystick joystick in ReInput.controllers.Joysticks)
                Rewired_OnControllerConnected(new ControllerStatusChangedEventArgs(joystick.name, joystick.id, joystick.type));
        }
        /// <summary>
        /// Assigns a controller to the player stored for its GUID. With no stored entry, or a
        /// player id Rewired cannot resolve, it falls through to the error log.
        /// </summary>
        private void RefreshAssignment(Controller controller)
        {
            if (Options.InputSettings.ControllerAssignments.TryGetValue(controller.deviceInstanceGuid.ToString(), out ControllerAssignment assignment))
            {
                Rewired.Player player = ReInput.players.GetPlayer(assignment.PlayerId);
                if (player != null)
                {
                    player.controllers.AddController(controller, true);
                    RewiredUtilities.RefreshMapsEnabled(player, controller.type); // this only seems neccesary for non joysticks,,,
                    // Player ids are zero-based, so player id 0 is logged as P1.
                    Debug.Log($":: Controller [{controller.name}] assigned to P{player.id + 1}");

                    EventManager.RaiseEvent(new RewiredControllerChangedEvent(RewiredControllerChangedEvent.Control_t.Available));

                    // A newly assigned joystick may be the first one, so the focus coroutine is
                    // started if it is not already running.
                    DoBeginCheck();
                    return;
                }
            }

            Debug.LogError($":: Controller [{controller.name}] unassigned.\n{assignment}");
        }
        private void Rewired_OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            if (args.controllerType == ControllerType.Joystick)
            {
                Debug.Log($":: Controller connected [{args.name}] (unassigned).");
                RefreshAssignment(args.controller);
            }
        }
        private void Rewired_OnControllerDisconnected(ControllerStatusChangedEventArgs args)
        {
            Debug.Log($":: Controller disconnected [{args.name}]");
            // Raises the same Available change as a connection, so listeners recheck what controls
            // exist.
            EventManager.RaiseEvent(new RewiredControllerChangedEvent(RewiredControllerChangedEvent.Control_t.Available));

            DoEndCheck();
        }

        /// <summary>
        /// Starts the coroutine only if it is not running and at least one player has a joystick;
        /// stops scanning at the first such player.
        /// </summary>
        private void DoBeginCheck()
        {
            if (_sequence.IsRunning)
                return;

            foreach (Rewired.Player player in RewiredUtilities.Players)
            {
                if (RewiredUtilities.HasJoystick(player))
                {
                    _sequence = Timing.RunCoroutine(CheckSelected_Sequence());
                    return;
                }
            }
        }
        /// <summary>
        /// Stops the coroutine only when it is running and no player has a joystick; the OR
        /// collects the result across every player.
        /// </summary>
        private void DoEndCheck()
        {
            if (!_sequence.IsRunning)
                return;

            bool usingJoystick = false;
            foreach (Rewired.Player player in RewiredUtilities.Players)
                usingJoystick |= RewiredUtilities.HasJoystick(player);

            if (!usingJoystick)
                Timing.KillCoroutines(_sequence);
        }

        /// <summary>
        /// Loops until killed by DoEndCheck or OnDestroy; yielding 0 waits one frame under MEC.
        /// </summary>
        private IEnumerator<float> CheckSelected_Sequence()
        {
            while (true)
            {
                // Stops after the first panel that needed and got a selection, so at most one
                // panel is fixed per frame.
                for (int i = _panels.Count - 1; i >= 0; i--)
                    if (FixNoSelection(_panels[i])) break; // Only one panel should be visible at a time.

                yield return 0;
            }
        }

        /// <summary>
        /// Returns true only when it selected a button. Inactive panels, panels whose input matches
        /// no registered player, and panels whose player already has a selection return false.
        /// </summary>
        private bool FixNoSelection(IMenuPanel panel)
        {
            if (!panel.Active)
                return false;

            foreach (IPlayer player in PlayerRegistry.AllPlayers)
            {
                // Skips players whose input is null or already destroyed before comparing Rewired
                // player ids.
                if (!player.Input.IsNullOrDestroyed() && panel.Input.id == player.Input.id)
                {
                    if (player.PlayerUI.UserInterface.EventSystem.currentSelectedGameObject == null)
                    {
                        panel.SelectFirstButton();
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
