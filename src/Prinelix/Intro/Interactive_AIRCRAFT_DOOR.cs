/*
 * A door on the aircraft that opens its set of Door objects through IDoorMixins when used, then
 * raises Opened. Interact always opens the door and returns true, and the description picks the
 * open or close prompt from IsOpened. Save writes only the opened flag, and Load opens the door
 * again when that flag is true.
 */
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using Renmelia;
using UnityEngine;

namespace Prinelix.Intro
{
    public class Interactive_AIRCRAFT_DOOR : ReplicableMonoBehaviour, IInteractable, ISelectable, IDoor
    {
        [SerializeField]
        private Selecting _selecting;
        /// <summary>
        /// Returns the same fixed id for every instance; setting it throws NotSupportedException.
        /// </summary>
        public override MiniGuid ReferenceId { get { return MiniGuid.INTERACTIVE_AIRCRAFT_DOOR; } set { throw new System.NotSupportedException(); } }
        public Selecting Selecting { get { return _selecting; } }

        [SerializeField]
        private Door[] _doors;
        public Door[] Doors { get { return _doors; } }

        [Header("EVENTS")]
        public BaseActionUnityEvent Opened;

        public bool IsOpened { get; set; }
        public bool IsOpening { get; set; }

        public string DisplayName { get { return "INTERACTIVE_TYPE_BUILDING_DOOR"; } }
        public Transform TransformParent { get; set; }
        public RaycastMode RaycastMode { get; }
        public bool CanParent { get; set; }
        public bool IsDamageable { get; }
        public CraftingType CraftingType { get; } = CraftingType.Empty;
        public bool CanInteract { get; set; } = true;

        #region Interactive

        public void Damage(float damage, IBase damager) { }
        public void Destroy() { }
        public void Parent() { }

        #endregion

        #region IInteractable

        public bool Interact(IPlayer player)
        {
            // Every interaction calls Open, even when IsOpened is already true.
            IDoorMixins.Open(this);

            Opened?.Invoke(this, BaseActionEventData.Empty);

            return true;
        }

        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            return Interact(player);
        }

        public string GetInteractionDescription(int playerId, IBase obj)
        {
            if (!IsOpened)
                return "ITEM_INTERACTION_DESCRIPTION_OPEN";
            else
                return "ITEM_INTERACTION_DESCRIPTION_CLOSE";
        }

        #endregion

        #region API

        public override JObject Save()
        {
            JObject data = new JObject();
            data.AddField("opened", IsOpened);

            return data;
        }

        public override void Load(JObject data)
        {
            // The field is read without a presence check, so the data must contain opened as Save
            // writes it.
            bool isOpened = data.GetField("opened").GetValue<bool>();

            // A false value leaves the door as it is; Load never closes it.
            if(isOpened)
                IDoorMixins.Open(this);
        }

        #endregion

    }
}
