/*
 * A counter that steps through the aircraft launch sequence from the cockpit. Each accepted
 * Interact raises Interacted with the current stage cast to InteractionSequence, then moves to the
 * next stage. On the master side it also deactivates the object. The description maps stages 0 to
 * 5 to their prompts and is empty on clients or for any other stage.
 */
using Prinelix.Crafting;
using Renmelia;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.Intro
{
    public class Interactive_AIRCRAFT_COCKPIT : ReplicableMonoBehaviour, IInteractable, ISelectable
    {
        private MiniGuid _referenceId;

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Selecting _selecting;

        [Header("EVENTS")]
        public InteractionSequenceEvent Interacted;

        public string DisplayName { get; protected set; } = "";
        public override MiniGuid ReferenceId { get { if (_referenceId.IsDefault()) _referenceId = MiniGuid.INTERACTIVE_AIRCRAFT_COCKPIT; return _referenceId; } set { throw new System.NotSupportedException(); } }
        public Selecting Selecting { get { return _selecting; } }
        public Transform TransformParent { get; set; }
        public RaycastMode RaycastMode { get; }
        public bool CanParent { get; set; }
        public bool IsDamageable { get; }
        public CraftingType CraftingType { get; } = CraftingType.Empty;
        public bool CanInteract { get; set; } = true;

        // STAGES

        private int _currentStage = 1;

        public string GetInteractionDescription(int playerId, IBase obj)
        {
            if (Renmelia.MPExtensions.IsClient(Game.Mode))
                return string.Empty;

            string description = "";
            if (_currentStage == 0) description = "AIRCRAFT_COCKPIT_INTERACTION_DESCRIPTION_CHECK_SYSTEMS";
            if (_currentStage == 1) description = "AIRCRAFT_COCKPIT_INTERACTION_DESCRIPTION_START_ENGINE";
            if (_currentStage == 2) description = "AIRCRAFT_COCKPIT_INTERACTION_DESCRIPTION_CLOSE_COCKPIT";
            if (_currentStage == 3) description = "AIRCRAFT_COCKPIT_INTERACTION_DESCRIPTION_ENGAGE_RAIL";
            if (_currentStage == 4) description = "AIRCRAFT_COCKPIT_INTERACTION_DESCRIPTION_THROTTLE_ENGINE";
            if (_currentStage == 5) description = "AIRCRAFT_COCKPIT_INTERACTION_DESCRIPTION_LAUNCH";

            return description;
        }

        #region MonoBehaviour

        private void Start()
        {
            DisplayName = string.Empty;
            CanInteract = true;
        }

        #endregion


        #region Interactive

        public void Damage(float damage, IBase damager) { }
        public void Destroy() { }
        public void Parent() { }

        #endregion

        #region IInteractable

        public void Activate(bool toggle)
        {
            // Unlike the aircraft, activation here sets CanInteract directly.
            CanInteract = toggle;
        }

        public bool Interact(IPlayer player)
        {
            // Rejects the owning player on a client and a non-owning player on a server; other
            // combinations go ahead.
            if ((Renmelia.MPExtensions.IsClient(Game.Mode) && player.IsOwner) || (Renmelia.MPExtensions.IsServer(Game.Mode) && !player.IsOwner))
                return false;

            // Listeners get the stage before the increment, so the first use reports 1, the next
            // 2, and so on.
            Interacted?.Invoke((InteractionSequence)_currentStage);
            _currentStage++;

            // Once hidden here, the object has to be activated again from outside before it can
            // take the next stage.
            if (Renmelia.MPExtensions.IsMaster(Game.Mode))
                gameObject.SetActive(false);
            
            return false;
        }

        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            return Interact(player);
        }

        #endregion
    }

    /// <summary>
    /// A serializable UnityEvent subclass, so listeners that receive the stage can be wired in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class InteractionSequenceEvent : UnityEvent<InteractionSequence>
    { }
}
