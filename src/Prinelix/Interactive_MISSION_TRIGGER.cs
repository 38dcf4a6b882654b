/*
 * Acts as a selectable mission trigger with the interaction label "VIEW". Every interaction, with
 * or without an object, is forwarded to subscribers of Interacted and always reports success.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;

namespace Prinelix
{
    public class Interactive_MISSION_TRIGGER : BaseObject, IInteractable, ISelectable
    {
        [SerializeField]
        private Selecting _selecting;  
        public Selecting Selecting { get { return _selecting; } }

        public event Action Interacted;

        public bool CanInteract { get; set; } = true;

        private void OnDestroy()
        {
            // The subscribers are cleared so the destroyed trigger keeps no handlers alive.
            Interacted = null;
        }

        public string GetInteractionDescription(int playerId, IBase obj)
        {
            return "VIEW";
        }

        public bool Interact(IPlayer player)
        {
            Interacted?.Invoke();
            return true;
        }

        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            // The object argument is ignored, so this behaves like a plain interaction.
            return Interact(player);
        }
    }
}
