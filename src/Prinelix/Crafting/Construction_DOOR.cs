/*
 * Door construction whose interaction always hands off to IDoorMixins.Open and raises Opened,
 * whatever the player holds. The prompt key follows IsOpened, and the attribute value is the
 * health fraction. Container-type doors switch on a wall collider around placement and on
 * destruction.
 */
using Prinelix.Serialization.Json;
using UnityEngine;
using System.Timers;

namespace Prinelix.Crafting
{
    public class Construction_DOOR : Constructing, IInteractable, IDoor, IHaveAttribute
    {
        [Header("INTERACTING")]

        [SerializeField]
        private bool _canInteract = false;
        public bool CanInteract
        {
            get { return _canInteract; }
            set { _canInteract = value; }
        }

        [SerializeField]
        private string _actionDescription;
        public string ActionDescription { get { return _actionDescription; } }

        [SerializeField]
        private Door[] _doors;
        public Door[] Doors { get { return _doors; } }

        public bool IsOpened { get; set; }
        public bool IsOpening { get; set; }

        /// <summary>
        /// Shows the close prompt once IsOpened is set, and the open prompt otherwise.
        /// </summary>
        string IInteractable.GetInteractionDescription(int playerId, IBase obj)
        {
            if (!IsOpened)
                return "ITEM_INTERACTION_DESCRIPTION_OPEN";
            else
                return "ITEM_INTERACTION_DESCRIPTION_CLOSE";
        }

        [SerializeField]
        private Collider _wallCollider;

        [Header("ATTRIBUTE")]

        [SerializeField]
        private IconType _type = IconType.Construction;
        IconType IHaveAttribute.Type { get { return _type; } }

        float IHaveAttribute.GetValue()
        {
            return (float)HealthPoints / (float)MaximumHealthPoints;
        }

        [HideInInspector]
        public BaseActionUnityEvent Opened;

        /// <summary>
        /// For container types, the wall collider is on only while base placement runs and is
        /// switched off again afterwards.
        /// </summary>
        public override void Place()
        {
            if(this.CraftingType.AttributeType == AttributeType.Container)
            {
                _wallCollider.enabled = true;
                base.Place();
                _wallCollider.enabled = false;
            }
            else
            {
                base.Place();
            }
        }

         /// <summary>
         /// For container types, the wall collider is enabled before base destruction and stays
         /// enabled.
         /// </summary>
         public override void Destroy()
        {
            if (this.CraftingType.AttributeType == AttributeType.Container)
            {
                _wallCollider.enabled = true;
                base.Destroy();
            }
            else
            {
                base.Destroy();
            }
        }

        public bool FirstOpen { get; set; } = true;

        /// <summary>
        /// Always reports success; Opened is raised with empty action data.
        /// </summary>
        public bool Interact(IPlayer player)
        {
            IDoorMixins.Open(this);
            Opened?.Invoke(this, BaseActionEventData.Empty);
            return true;
        }

        /// <summary>
        /// The held object is ignored.
        /// </summary>
        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            return Interact(player);
        }
    }
}
