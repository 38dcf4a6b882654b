/*
 * Contract for vehicles, exposing their VehicleMovementBase movement component.
 */
namespace Prinelix
{
    public interface IVehicle : IBase, IHasCraftingType
    {
        VehicleMovementBase VehicleMovement { get; }
    }
}
