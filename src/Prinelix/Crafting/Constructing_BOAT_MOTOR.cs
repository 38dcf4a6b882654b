/*
 * Gives a constructed vehicle a fuel tank. It reports how full the tank is as the value behind a
 * fuel icon, refuels from a jerrycan the player holds, and picks operate, start engine or stop
 * engine prompts by tank level and who is operating. It also saves the fuel level and restores it
 * on load. Awake must run first, because every other member reads the fuel interface it caches
 * from VehicleMovement.
 */
using Prinelix.Serialization.Json;
using Prinelix.Utilities;

using UnityEngine;

namespace Prinelix.Crafting
{
    public class Constructing_BOAT_MOTOR : Constructing_VEHICLE, IHaveAttribute
    {
        private IHaveFuel _movementFuel;
        
        public IconType Type => IconType.Fuel;

        /// <summary>
        /// Fraction of a full tank, e.g. Fuel 30 with FuelCapacity 120 gives 0.25.
        /// </summary>
        public float GetValue() => _movementFuel.Fuel / _movementFuel.FuelCapacity;

        public override string GetInteractionDescription(int playerId, IBase obj)
        {
            string text = base.GetInteractionDescription(playerId, obj);
            // This only narrows the base prompt: when the base offers nothing, no fuel or engine
            // prompt is shown either.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            if (VehicleMovement.IsOverturned() && !VehicleMovement.Operating)
            {
                return string.Empty;
            }

            // Holding a jerrycan shows a refuel prompt or nothing at all, never the engine
            // prompts. Refuel needs room in the tank and a can with more than zero fuel.
            if (!obj.IsNullOrDestroyed() && (obj.CraftingType.InteractiveType == InteractiveType.TOOLS_JERRYCAN))
            {
                if (_movementFuel.CanRefill())
                {
                    var jerrycan = obj as InteractiveObject_FUELCAN;
                    if ((jerrycan != null) && (jerrycan.Fuel > 0))
                    {
                        return "ITEM_INTERACTION_DESCRIPTION_REFUEL";
                    }
                }
                return string.Empty;
            }

            var player = PlayerUtilities.GetPlayerFromId(playerId);
            if (VehicleMovement.Operating)
            {
                // Only the current operator gets a prompt; with an empty tank (Fuel <= 0) they see
                // operate instead of stop engine.
                return player == VehicleMovement.Operator ?
                    _movementFuel.Fuel <= 0 ? "ITEM_INTERACTION_DESCRIPTION_OPERATE" : "ITEM_INTERACTION_DESCRIPTION_STOP_ENGINE" : 
                    string.Empty;
            }
            return _movementFuel.Fuel <= 0 ? "ITEM_INTERACTION_DESCRIPTION_OPERATE" : "ITEM_INTERACTION_DESCRIPTION_START_ENGINE";
        }

        protected override void Awake()
        {
            // The cast throws if the movement component does not implement IHaveFuel.
            _movementFuel = (IHaveFuel)VehicleMovement;
            base.Awake();
        }

        public override bool InteractWithObject(IPlayer player, IBase obj)
        {
            // A jerrycan never falls through to base interaction: a full tank or an empty can
            // returns false instead of starting the vehicle.
            if (!obj.IsNullOrDestroyed() && (obj.CraftingType.InteractiveType == InteractiveType.TOOLS_JERRYCAN))
            {
                if (_movementFuel.CanRefill())
                {
                    var jerrycan = obj as InteractiveObject_FUELCAN;
                    if ((jerrycan != null) && (jerrycan.Fuel > 0))
                    {
                        jerrycan.Fill(_movementFuel);
                        return true;
                    }
                }
                return false;
            }
            return base.InteractWithObject(player, obj);
        }

        public override JObject Save()
        {
            var data = base.Save();
            data.AddField("Fuel", _movementFuel.Fuel);
            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            // A save without a "Fuel" field leaves the tank as Awake and base loading left it; a
            // saved level is applied through Refill.
            var movementData = data.GetField("Fuel");
            if (movementData != null)
            {
                var fuel = movementData.GetValue<float>();
                _movementFuel.Refill(fuel);
            }
        }
    }
}
