/*
 * Holds up to five units of fuel for a fuel still's collector and pours it into a jerrycan that a
 * player uses on it. Fuel comes in through IHaveFuel.Refill, which the public Refill forwards to.
 * Fuel leaves through Fill, which offers all current fuel to the target and subtracts what the
 * target reports taking, rounded up to a whole unit. Its reference id is derived from the owning
 * structure's id, and Save and Load carry only the fuel amount.
 */
using Renmelia;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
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
    public class Constructing_FUEL_STILL_COLLECTOR : ReplicableMonoBehaviour, IInteractable, IHasCraftingType, global::IHaveAttribute, IHaveFuel, ISelectable, global::ISaveable
    {
        /// <summary>
        /// Used only to reach the owning structure when the reference id is derived.
        /// </summary>
        [SerializeField]
        private Constructing_FUEL_STILL_BOILER _constructingStillBoiler;
        
        private MiniGuid _referenceId;
        [PREFAB_PROCESSOR_GetComponentAttribute] [SerializeField]
        private global::Selecting _selecting;

        public global::IconType Type { get; } = global::IconType.Water;
        
        public DamageUnityEvent Damaged;
        
        private float _fuel;
        
        /// <summary>
        /// Computed on the first read once the structure is valid; NewFrom with 1 derives the
        /// collector's id from the structure's id. Before that, the default id is returned and the
        /// next read tries again.
        /// </summary>
        public override MiniGuid ReferenceId
        {
            get {
                if (_referenceId.IsDefault() && PrinelixTeam.IsValid(_constructingStillBoiler.Structure))
                {
                    _referenceId = MiniGuid.NewFrom(_constructingStillBoiler.Structure.ReferenceId, 1); // To avoid conflicts, that way no need to do manual deduction
                }
                return _referenceId;
            }
        }

        public global::Selecting Selecting => _selecting;
        
        /// <summary>
        /// Fill ratio against the five-unit capacity; for example, 2.5 fuel gives 0.5.
        /// </summary>
        public float GetValue()
        {
            return _fuel / FuelCapacity;
        }

        public float FuelCapacity => 5;
        public float Fuel => _fuel;
        public bool CanInteract { get; set; } = true;

        /// <summary>
        /// The refill prompt shows only when the collector holds fuel and the held object is a
        /// jerrycan whose CanRefill is true.
        /// </summary>
        public string GetInteractionDescription(int playerId, IBase obj)
        {
            // Obj is null when prototype 

            if (_fuel == 0f || PrinelixTeam.IsNullOrDestroyed(obj))
            {
                return string.Empty;
            }
            
            if (obj.CraftingType.InteractiveType == InteractiveType.TOOLS_JERRYCAN)
            {
                if (obj is InteractiveObject_FUELCAN fuelCan && fuelCan.CanRefill())
                {
                    return "ITEM_INTERACTION_DESCRIPTION_REFILL";
                }
            }
            
            return string.Empty;
        }

        private string _displayName = "";
        /// <summary>
        /// Built from CraftingType on the first read and cached after that.
        /// </summary>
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

        public CraftingType CraftingType { get; } = new CraftingType(AttributeType.None, InteractiveType.CRAFTING_FUEL_STILL_COLLECTOR);
        public RaycastMode RaycastMode { get; }
        public bool IsDamageable => true;

        private void OnDestroy()
        {
            Damaged.RemoveAllListeners();
            Damaged = null;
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
        
        public bool Interact(IPlayer player)
        {
            return false;
        }

        /// <summary>
        /// Returns true for any jerrycan that can refill, even when the collector has no fuel and
        /// nothing moves. Other objects fall through to Interact, which returns false.
        /// </summary>
        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            // Obj is null when prototype 

            if (PrinelixTeam.IsNullOrDestroyed(obj))
            {
                return false;
            }
            
            if (obj is InteractiveObject_FUELCAN fuelCan && fuelCan.CanRefill())
            {
                Fill(fuelCan);
                return true;
            }
            return Interact(player);
        }
        
        public void Refill(float availableFuel)
        {
            ((IHaveFuel)this).Refill(availableFuel);
        }
        
        /// <summary>
        /// Takes the smaller of the free space and the offer; for example, 4 held and 3 offered
        /// takes 1 and returns 1. A non-positive result leaves the fuel unchanged and is returned
        /// as it is.
        /// </summary>
        float IHaveFuel.Refill(float availableFuel)
        {
            var toFill = Mathf.Min(FuelCapacity - _fuel, availableFuel);
            
            if (toFill > 0f)
            {
                _fuel += toFill;
                _fuel = Mathf.Clamp(_fuel,0,FuelCapacity);
            }
            
            return toFill;
        }
        
        /// <summary>
        /// The target's reply is rounded up before it is subtracted; for example, 1.2 accepted
        /// removes 2. The clamp keeps the fuel from going below zero when that rounding exceeds
        /// what was held.
        /// </summary>
        public float Fill(IHaveFuel fuelable)
        {
            var filled = Mathf.CeilToInt(fuelable.Refill(_fuel));

            if (filled > 0)
            {
                _fuel -= filled;
                _fuel = Mathf.Clamp(_fuel,0,FuelCapacity);
            } 
            
            return filled;
        }
        
        /// <summary>
        /// Only the fuel amount is stored; the reference id is derived again from the structure.
        /// </summary>
        public JObject Save() 
        {
            var dataState = new JObject();
            
            dataState.AddField("Fuel", _fuel);
            
            return dataState;
        }
        
        /// <summary>
        /// Requires a Fuel field and reads it as an integer.
        /// </summary>
        public void Load(JObject data) 
        {
            var fuel = data.GetField("Fuel").GetValue<int>();
            _fuel = fuel;
        }
    }
}
