/*
 * Generic bridge from a vehicle's Operated and Using events to the operator's character
 * animations: Start subscribes and then runs the Initialise hook, and OnDestroy unsubscribes.
 * Operating plays the idle clip, each use plays the use clip, and subclasses add poses or override
 * either reaction.
 */
using UnityEngine;

namespace Prinelix
{
  public class VehicleAnimation<TVehicle> : MonoBehaviour
  where TVehicle : VehicleMovementBase
  {
    [SerializeField]
    [PREFAB_PROCESSOR_GetComponent]
    private TVehicle _vehicleMovement = null;
    [SerializeField]
    private AnimationClip _idle = null;
    [SerializeField]
    private AnimationClip _using = null;

    protected TVehicle VehicleMovement
    {
      get => _vehicleMovement;
    }

    protected virtual void Start()
    {
      if (_vehicleMovement != null)
      {
        _vehicleMovement.Operated += VehicleMovement_Operated;
        _vehicleMovement.Using += VehicleMovement_Using;
      }

      Initialise();
    }

    protected virtual void OnDestroy()
    {
      if (_vehicleMovement != null)
      {
        _vehicleMovement.Operated -= VehicleMovement_Operated;
        _vehicleMovement.Using -= VehicleMovement_Using;
      }
    }

    protected virtual void Initialise()
    {
    }
    protected virtual void VehicleMovement_Operated(bool active)
    {
      // Nothing happens here on release; subclasses reset their own pose.
      if (active && _idle != null)
      {
        _vehicleMovement.Operator.Character.PlayIdleAnimation(_idle.name);
      }
    }
    protected virtual void VehicleMovement_Using()
    {
      // A missing clip skips the use animation.
      if (_using != null)
      {
        _vehicleMovement.Operator.Character.PlayUseAnimation(_using.name, 1.0f);
      }
    }
  } // class VehicleAnimation<TMovement>
} // namespace Prinelix
