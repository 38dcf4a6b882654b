/*
 * Rudder-only steering with no propulsion: each Move eases the rudder input toward the steering,
 * turns the rudder model, and applies torque proportional to forward speed, so it only turns a
 * boat that is already moving.
 */
using Prinelix.Crafting;
using Renmelia;
using UnityEngine;

namespace Prinelix
{
  public class RudderVehicleMovement : VehicleMovementBase
  {
    [SerializeField] private float _rudderDeflection = 1.0f;

    private float _rudderTurningAngle = 0.5f;
    [SerializeField]
    private Transform _handle = null;
    [SerializeField]
    private Transform _rudder = null;
    private float _rudderInput = 0.0f;
    [SerializeField]
    private AnimationCurve _powerCurve = null;
    [SerializeField]
    private AnimationClip _useClip = null;

    public override void Move()
    {
      // Held steering changes the input by the steering per second, limited to -1..1; released, it
      // eases back toward 0. Full input sets the rudder near -30 degrees.
      if (Mathf.Approximately(Steering, 0))
      {
        _rudderInput = Mathf.Lerp(_rudderInput, 0, Time.deltaTime * 3);
      }
      else
      {
        _rudderInput += Time.deltaTime * (Steering * 1);
        _rudderInput = Mathf.Clamp(_rudderInput, -1f, 1f);
      }
      float rudderAngleInRad = (_rudderInput * _rudderTurningAngle) * Mathf.Deg2Rad;
      float rudderAngleInDeg = ((-60 * _rudderInput) / 2 + rudderAngleInRad) % 360;
      _rudder.localEulerAngles = new Vector3(0.0f, rudderAngleInDeg, 0.0f);

      float dot = Vector3.Dot(Rigidbody.velocity, transform.forward);
      Rigidbody.AddTorque(transform.up * dot * _rudderDeflection * _rudderInput);
      OperatingPosition.transform.rotation = Operator.Character.PlayerCharacterPosition.rotation;
      OnUsing();
    }
  }
}
