/*
 * An aircraft that offers a go-home dialogue to the owning player when the game is not a client.
 * Interact turns away clients and non-owners with a notification. Otherwise DisplayDialogue
 * switches input to UI mode and opens a three-button box. Accept restores input and raises
 * Interacted if ValidateRequirements passes. Decline saves the game and restores input, and Cancel
 * only restores input. Interact always returns false, and the damage, destroy and parent members
 * do nothing.
 */
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Language;
using Prinelix.UI;
using Renmelia;
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.Intro
{
    public class Interactive_AIRCRAFT : ReplicableMonoBehaviour, IInteractable, ISelectable
    {
        [SerializeField]
        [LocalizationTermDropdown]
        [LocalizationTermPreview]
        private string _displayName;

        private MiniGuid _referenceId;

        /// <summary>
        /// Raised only after the player accepts the dialogue and every requirement check passes.
        /// </summary>
        public UnityEvent Interacted;

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Selecting _selecting;

        /// <summary>
        /// Raised by Activate with the flag it receives; this class does nothing else with
        /// activation.
        /// </summary>
        public BoolUnityEvent Activated;

        public string DisplayName { get { return _displayName; } }
        /// <summary>
        /// Always resolves to MiniGuid.INTERACTIVE_AIRCRAFT, which is cached in _referenceId on the
        /// first read; assigning it throws NotSupportedException.
        /// </summary>
        public override MiniGuid ReferenceId
        {
            get
            {
                if (_referenceId.IsDefault())
                    _referenceId = MiniGuid.INTERACTIVE_AIRCRAFT;

                return _referenceId;
            }

            set
            {
                throw new System.NotSupportedException();
            }
        }
        public Selecting Selecting { get { return _selecting; } }
        public Transform TransformParent { get; set; }
        public RaycastMode RaycastMode { get; }
        public bool CanParent { get; set; }
        public bool IsDamageable { get; }
        public CraftingType CraftingType { get; } = CraftingType.Empty;
        public bool CanInteract { get; set; } = true;

        public string GetInteractionDescription(int playerId, IBase obj)
        {
            return "AIRCRAFT_INTERACTION_DESCRIPTION_GO_HOME";
        }

        #region MonoBehaviour

        private void Start()
        {
            // Paired with the removal in OnDestroy, so the event manager does not keep calling
            // this component after it is destroyed.
            EventManager.AddListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
        }

        private void OnDestroy()
        {
            EventManager.RemoveListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
        }

        #endregion

        #region Interactive

        public void Damage(float damage, IBase damager) { }
        public void Destroy() { }
        public void Parent() { }

        #endregion

        #region IInteractable

        public void Activate(bool activate)
        {
            Activated?.Invoke(activate);
        }

        public bool Interact(IPlayer player)
        {
            // Only the owning player can open the dialogue, and only when the game mode is not a
            // client; anyone else gets a notification instead.
            if (Renmelia.MPExtensions.IsClient(Game.Mode) || !player.IsOwner)
            {
                LocalizedNotification.Post(player, NotificationPriority.Immediate, 4, "AIRCRAFT_NTF_CLIENT_INTERACT");
                return false;
            }

            DisplayDialogue(player);

            // Returns false even after the dialogue opens, because the outcome arrives later
            // through the dialogue callbacks.
            return false;
        }

        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            return Interact(player);
        }

        #endregion

        #region API

        /// <summary>
        /// The largest distance, in world units, allowed between the interacting player and each
        /// other player before a multiplayer departure.
        /// </summary>
        private float CHARACTER_MIN_DISTANCE = 3f;

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so the player sees one
        /// notification at a time: storm at full humidity, then starvation, dehydration, broken
        /// bones, bleeding and poison, then how far apart the players are.
        /// </summary>
        private bool ValidateRequirements(IPlayer player)
        {
            // The null-conditional covers a missing storm singleton; with no weather event, the
            // weather check passes.
            WeatherEvent weatherEvent = Singleton<AtmosphereStorm>.Instance?.CurrentWeatherEvent;

            // Blocks only while a started event sits at humidity 100, compared with
            // Mathf.Approximately so that small float error still counts as a match.
            if (weatherEvent != null && weatherEvent.HasStarted && Mathf.Approximately(weatherEvent.Humidity, 100))
            {
                LocalizedNotification.Post(player, NotificationPriority.Immediate, 4, "AIRCRAFT_NTF_WAIT_WEATHER_DESC");
                return false;
            }

            if (player.Statistics.HasStatusEffect(StatusEffect.STARVATION))
            {
                LocalizedNotification.Post(player, NotificationPriority.Immediate, 4, "AIRCRAFT_NTF_EAT_BEFORE_LEAVE_DESC");
                return false;
            }

            if (player.Statistics.HasStatusEffect(StatusEffect.DEHYDRATION))
            {
                LocalizedNotification.Post(player, NotificationPriority.Immediate, 4, "AIRCRAFT_NTF_DRINK_BEFORE_LEAVE_DESC");
                return false;
            }

            if (player.Statistics.HasStatusEffect(StatusEffect.BROKEN_BONES))
            {
                LocalizedNotification.Post(player, NotificationPriority.Immediate, 4, "AIRCRAFT_NTF_FIX_BROKEN_BONES_DESC");
                return false;
            }

            if (player.Statistics.HasStatusEffect(StatusEffect.BLEEDING))
            {
                LocalizedNotification.Post(player, NotificationPriority.Immediate, 4, "AIRCRAFT_NTF_FIX_BLEEDING_DESC");
                return false;
            }

            if (player.Statistics.HasStatusEffect(StatusEffect.POISON))
            {
                LocalizedNotification.Post(player, NotificationPriority.Immediate, 4, "AIRCRAFT_NTF_CURE_POISON_DESC");
                return false;
            }

            if (Renmelia.MPExtensions.IsMultiplayer(Game.Mode) && !CheckAllPlayersInRange(player))
            {
                LocalizedNotification.Post(player, NotificationPriority.Immediate, 4, "AIRCRAFT_NTF_CANT_LEAVE_DESC");
                return false;
            }

            return true;
        }

        private bool CheckAllPlayersInRange(IPlayer player)
        {
            // Fails as soon as any one player is too far away. For example, a player 3.5 units
            // away exceeds 3 and blocks departure, while one at exactly 3 passes.
            foreach (IPlayer otherPlayer in PlayerRegistry.AllPlayers)
            {
                if (((player).transform.position - otherPlayer.transform.position).magnitude > CHARACTER_MIN_DISTANCE)
                    return false;
            }

            return true;
        }

        private void DisplayDialogue(IPlayer player)
        {
            // Input is switched to UI mode before the box appears, so the button presses reach the
            // dialogue.
            ShowDialogue();
            
            // The decline button is the save option and the cancel button is the scared no; they
            // are wired below to save and to simply close.
            DialogueBoxViewAdapter dialogue = DialogueBox.Show(player.Input, "AIRCRAFT_DB_GO_HOME_TITLE", "AIRCRAFT_DB_GO_HOME_DESC", "AIRCRAFT_DB_BUTTON_YES", "AIRCRAFT_DB_BUTTON_SAVE", "AIRCRAFT_DB_BUTTON_NO_SCARED", DialogueIcon.None);
            dialogue.Accept += () =>
            {
                // Input is restored before validation, so after a failed check the player is back
                // in normal control and sees the notification.
                HideDialogue();

                if (ValidateRequirements(player))
                    Interacted?.Invoke();
            };

            dialogue.Decline += () =>
            {
                SaveGame();
                HideDialogue();
            };

            dialogue.Cancel += HideDialogue;
        }

        private void ShowDialogue()
        {
            // Disables the maps selected by 0 for all Rewired players and caches their state, then
            // enables the maps selected by 16 and the cursor for the local player. HideDialogue
            // reverses each of these steps.
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false, 0);

            // Uses the registry's local player, not the player passed to DisplayDialogue.
            IPlayer player = PlayerRegistry.LocalPlayer;
            RewiredUtilities.SetAndCacheMapsEnabled(player.Input, true, 16);
            RewiredUtilities.SetCursorEnabled(player.Input, true);
        }

        private void HideDialogue()
        {
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true, 0);

            IPlayer player = PlayerRegistry.LocalPlayer;
            RewiredUtilities.SetAndCacheMapsEnabled(player.Input, false, 16);
            RewiredUtilities.SetCursorEnabled(player.Input, false);
        }

        /// <summary>
        /// Restores input before SaveManager.Save runs, so the save happens with gameplay maps
        /// enabled again.
        /// </summary>
        private void SaveGame()
        {
            HideDialogue();
            SaveManager.Save(Game.Mode, true);
        }

        #endregion

        #region Events

        private void EventManager_PlayerDisconnected(PlayerDisconnectedEvent disconnectedEvent)
        {
            // On any disconnect, disables the maps selected by 10 for all players; nothing in this
            // class turns them back on.
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false, 10);
        }

        #endregion
    }
}
