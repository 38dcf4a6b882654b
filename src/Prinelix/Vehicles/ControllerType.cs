// Who a vehicle's controls go to: the map category a player's input switches to while operating it.
// Kept out of namespace Prinelix, where Rewired.ControllerType is meant.
namespace Prinelix.Vehicles
{
    public static class ControllerType
    {
        /// <summary>
        /// The player drives the vehicle directly with the vehicle maps.
        /// </summary>
        public const int DirectPlayer = RewiredMapCategory.Vehicle;
    }
}
