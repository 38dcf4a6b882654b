/*
 * Raises the sail by playing its clip forward from the start when operated, and lowers it by
 * playing backwards from the end when released; Initialise starts it lowered.
 */
using Renmelia;
using UnityEngine;

namespace Prinelix
{
  public class SailVehicleAnimation : VehicleAnimation<SailVehicleMovement>
  {
    [SerializeField]
    private Animation _animation = null;

    protected override void Initialise()
    {
      PlaySailAnimation(false);
      base.Initialise();
    }

    protected override void VehicleMovement_Operated(bool active)
    {
      base.VehicleMovement_Operated(active);
      PlaySailAnimation(active);
    }

    public void PlaySailAnimation(bool raised)
    {
      foreach (AnimationState state in _animation)
      {
        state.time = raised ? 0 : 1;
        state.speed = raised ? 1 : -1;
      }

      _animation.Play();
    }

    /// <summary>
    /// Left empty so sailing plays no use animation.
    /// </summary>
    protected override void VehicleMovement_Using()
    {
    }
  }
}
