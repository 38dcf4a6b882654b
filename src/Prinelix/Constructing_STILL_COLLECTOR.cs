/*
 * Stores up to four units of water for a water still and lets players drink from it or top up a
 * held water container. Drinking removes one unit and passes 100 water to the player's statistics
 * through Eat. Filling a bottle, skin or coconut flask adds one serving per use and removes one
 * unit. Refill adds whole units up to the cap, and the still reads Water against MaxWater before
 * producing. Its reference id is derived from the structure's id, and only the water count is
 * saved.
 */
using Renmelia;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.Events;
using IHasInteractionDescription = global::IHasInteractionDescription;
using IconType = global::IconType;
using InteractiveType = Prinelix.InteractiveType;
using ReplicableMonoBehaviour = Renmelia.ReplicableMonoBehaviour;
using Selecting = global::Selecting;

namespace Prinelix
{
    public class Constructing_STILL_COLLECTOR : ReplicableMonoBehaviour, IInteractable, IHasCraftingType, global::IHaveAttribute, ISelectable, global::ISaveable
    {
        /// <summary>
        /// Used only to reach the owning structure when the reference id is derived.
        /// </summary>
        [SerializeField]
        private Constructing_STILL _constructingStill;

        private MiniGuid _referenceId;
        [PREFAB_PROCESSOR_GetComponentAttribute] [SerializeField]
        private global::Selecting _selecting;

        /// <summary>
        /// Icon set in the inspector, exposed only through the explicit IHaveAttribute.Type.
        /// </summary>
        [HeaderAttribute("ATTRIBUTE")]
        [SerializeField]
        private global::IconType _type;

        global::IconType global::IHaveAttribute.Type => _type;

        public UnityEvent Drank;
        
        private const int MAX_WATER = 4; // 4 times of refills

        /// <summary>
        /// Kept at zero or more because both paths that remove water first return when it is zero
        /// or below.
        /// </summary>
        private int _water;
        
        public UnityEvent WaterRemoved;
        
        public int MaxWater => MAX_WATER;
        
        public DamageUnityEvent Damaged;
        
        /// <summary>
        /// Computed on the first read once the structure is valid, with the id derived from the
        /// structure's id. Before that, the default id is returned and the next read tries again.
        /// </summary>
        public override MiniGuid ReferenceId
        {
            get {
                if (_referenceId.IsDefault() && PrinelixTeam.IsValid(_constructingStill.Structure))
                {
                    _referenceId = MiniGuid.NewFrom(_constructingStill.Structure.ReferenceId, 1); // To avoid conflicts, that way no need to do manual deduction
                }
                return _referenceId;
            }
        }

        public global::Selecting Selecting => _selecting;
        
        /// <summary>
        /// Fill ratio; for example, 3 units give 0.75.
        /// </summary>
        float global::IHaveAttribute.GetValue()
        {
            return _water / (float)MAX_WATER;
        }

        public int Water => _water;
        
        public bool CanInteract { get; set; } = true;

        /// <summary>
        /// Containers get the collect prompt. Everything else, including no object, gets the drink
        /// prompt, whatever the water level.
        /// </summary>
        public string GetInteractionDescription(int playerId, IBase obj)
        {
            // Obj is null when prototype 

            if (PrinelixTeam.IsNullOrDestroyed(obj))
            {
                return "ITEM_INTERACTION_DESCRIPTION_DRINK";
            }
            
            if (IsRefillable(obj))
            {
                return "ITEM_INTERACTION_DESCRIPTION_COLLECT";
            }

            return "ITEM_INTERACTION_DESCRIPTION_DRINK";
        }

        private string _displayName = "";
        public string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(_displayName))
                {
                    _displayName = CraftingType.ToString();
                }

                return _displayName;
            }
        }

        public bool CanParent { get; set; }

        public Transform TransformParent { get; set; }

        public CraftingType CraftingType { get; } = new CraftingType(AttributeType.None, InteractiveType.CRAFTING_WATER_STILL_COLLECTOR);
        public RaycastMode RaycastMode { get; }
        public bool IsDamageable => true;

        /// <summary>
        /// Besides clearing Damaged, Drank and WaterRemoved are nulled; the ?.Invoke calls tolerate
        /// that.
        /// </summary>
        private void OnDestroy()
        {
            Damaged.RemoveAllListeners();
            Damaged = null;
            Drank = null;
            WaterRemoved = null;
        }

        public void Damage(float damage, IBase damager)
        {
            Damaged?.Invoke(new DamageUnityEventArgs(damage, damager));
        }
        
        public void Destroy()
        {
            
        }

        public void Parent() 
        {
            
        }
        
        /// <summary>
        /// An empty collector posts a low-priority notification shown for 4 seconds instead of
        /// letting the player drink.
        /// </summary>
        public bool Interact(IPlayer player)
        {
            if (_water <= 0)
            {
                LocalizedNotification.Post(player, NotificationPriority.Low, 4f, "WATER_STILL_COLLECTOR_NTF_EMPTY_DESC");
                return false;
            }
            Drink(player);
            
            return true;
        }

        /// <summary>
        /// A null object returns false here, so drinking with empty hands goes through Interact.
        /// The empty check comes before the container check, so an empty collector never fills
        /// anything.
        /// </summary>
        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            // Obj is null when prototype 
            
            if (PrinelixTeam.IsNullOrDestroyed(obj))
            {
                return false;
            }
            
            if (_water <= 0)
            {
                LocalizedNotification.Post(player, NotificationPriority.Low, 4f, "WATER_STILL_COLLECTOR_NTF_EMPTY_DESC");
                return false;
            }
            
            if (obj is InteractiveObject_FOOD food && IsRefillable(food))
            {
                // Adds one serving per use; a container already at its original servings gets the
                // full notification and no water is taken.
                if (food.Servings < food.OriginalServings)
                {
                    food.Servings += 1;
                    food.Servings = Mathf.Clamp(food.Servings,0,food.OriginalServings);
                    
                    RemoveWater(1);
                    return true;
                }
                
                LocalizedNotification.Post(player, NotificationPriority.Low, 4f, "WATER_STILL_COLLECTOR_NTF_FULL_DESC");
                return false;
            }
            
            // Objects that are not water containers make the player drink instead.
            return Interact(player);
        }
        
        /// <summary>
        /// Does no bounds check of its own and relies on the callers' empty checks.
        /// </summary>
        private void RemoveWater(int qty)
        {
            _water -= qty;
            WaterRemoved?.Invoke();
        }

        /// <summary>
        /// One unit of water, 100 water to the player's statistics, and every other Eat amount
        /// passed as zero or false.
        /// </summary>
        private void Drink(IPlayer player)
        { 
            RemoveWater(1);

            var water = 100;

            player.Statistics.Eat(InteractiveType.CRAFTING_WATER_STILL, MeatProvenance.Other, 0, 0, 0, 0, water, 0f, false);
            
            Drank?.Invoke();
        }
        
        /// <summary>
        /// The offer is cut to an int first; for example, 3 held and 2.7 offered adds min(1, 2) =
        /// 1, while 0.9 offered adds nothing.
        /// </summary>
        public void Refill(float availableWater)
        {
            var toFill = Mathf.Min(MAX_WATER - _water, (int)availableWater);
            
            if (toFill > 0)
            {
                _water += toFill;
                _water = Mathf.Clamp(_water,0,MAX_WATER);
            }
        }
        
        /// <summary>
        /// Dereferences obj, so callers check for null first.
        /// </summary>
        private bool IsRefillable(IBase obj)
        {
            return obj.CraftingType.InteractiveType == InteractiveType.FOOD_WATER_BOTTLE ||
                   obj.CraftingType.InteractiveType == InteractiveType.FOOD_WATER_SKIN ||
                   obj.CraftingType.InteractiveType == InteractiveType.FOOD_COCONUT_FLASK;
        }
        
        public JObject Save() 
        {
            var dataState = new JObject();
            
            dataState.AddField("Water", _water);
            
            return dataState;
        }
        
        /// <summary>
        /// Requires a Water field and reads it as an integer.
        /// </summary>
        public void Load(JObject data) 
        {
            var water = data.GetField("Water").GetValue<int>();
            
            _water = water;
        }
    }
    
}
