/*
 * Carries the details an action event passes to its listeners: the owner's position, a value, and
 * the position, crafting type and owner ID of a second object. Empty is one shared instance
 * holding the defaults, and Populate refills an existing instance from an owner and an optional
 * other object.
 */
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix
{
    public class BaseActionEventData : IBaseActionEventData
    {
        public Vector3 Position { get; set; } = Vector3.zero;
        public float Value { get; set; }
        public Vector3 OtherPosition { get; set; } = Vector3.zero;
        public CraftingType OtherType { get; set; } = CraftingType.Empty;
        public int OtherOwnerID { get; set; } = -1;

        public static BaseActionEventData Empty { get; } = new BaseActionEventData();
    }

    [System.Serializable]
    public class BaseActionUnityEvent : UnityEngine.Events.UnityEvent<IBase, IBaseActionEventData> { }

    public static class BaseActionUtilities
    {
        public static void Populate(this BaseActionEventData data, IBase owner, IBase other = null)
        {
            data.Position = owner.transform.position;
            data.Value = 0f;

            InteractiveObject otherObj = other as InteractiveObject;

            // OtherOwnerID is written only when the other object is an InteractiveObject;
            // otherwise the instance keeps whatever ID it already held, which is -1 on a fresh
            // one.
            if (!otherObj.IsNullOrDestroyed())
            {
                data.OtherOwnerID = otherObj.OwnerId;
            }

            if (!other.IsNullOrDestroyed())
            {
                data.OtherPosition = other.transform.position;
                data.OtherType = other.CraftingType;
            }
            else
            {
                data.OtherPosition = BaseActionEventData.Empty.OtherPosition;
                data.OtherType = BaseActionEventData.Empty.OtherType;
            }
        }
    }
}
