/*
 * Paddle propulsion for a life raft, done as timed strokes: while input is held, each stroke lasts
 * 1.4 seconds, calls OnUsing once at its start, and scales force and torque by a power curve over
 * that time. Only the liferaft's owner applies physics; other players still time strokes so
 * OnUsing runs for them too. Update also limits the operator's camera view while operating.
 */
using Prinelix.Crafting;
using Renmelia;
using UnityEngine;

namespace Prinelix
{
  public class PaddleVehicleMovement : VehicleMovementBase
  {
    [SerializeField] private float _engineForce = 2.0f;
    [SerializeField] private float _engineTorque = 2.0f;

    [SerializeField]
    private Buoyancy raft = null;
    [SerializeField]
    private InteractiveObject_LIFERAFT _liferaft;
    [SerializeField]
    private AnimationCurve _powerCurve = null;

    private const float POWER_CURVE_DURATION = 1.4f;

    private bool _row = false;
    private float _start = 0;

    private void Update()
    {
      if (Operator != null && Operating)
      {
        if (Operator.PlayerCamera.MouseLook.TimeSinceLastMoved > 3.0f)
        {
          Operator.PlayerCamera.MouseLook.ClampViewToPosUpdate(OperatingPosition.forward, -20.0f, 90.0f, -50.0f, 30.0f, true);
        }
        else
        {
          Operator.PlayerCamera.MouseLook.ClampViewToPosUpdate(OperatingPosition.forward, -80.0f, 130.0f, 0.0f, 0.0f, false);
        }
      }
    }

    public override void Move()
    {
      if (Operator.Statistics.KnockedOut)
      {
        ReplicatedStopOperating(this.Operator);
      }
      // A non-owner only needs the raft in the water, while the owner needs it floating.
      if (!_liferaft.IsOwner && !raft.CheckIfInWater())
      {
        return;
      }

      if (_liferaft.IsOwner && !raft.Floating)
      {
        return;
      }

      // Throttle is clamped to 0..1, so paddling never drives the raft backwards.
      float throttle    = Mathf.Clamp01(Throttle);
      float steering    = Steering;
      Vector2 direction = new Vector2(throttle, steering);
      direction.Normalize();

      // Mostly-forward input drops steering: throttle 1 with steering 0.5 normalizes to (0.89,
      // 0.45), past 0.85, so the stroke goes straight; steering 1 gives 0.71 and keeps the turn.
      if (direction.x > 0.85f || Mathf.Abs(steering) < 0.001f)
      {
        steering = 0;
      }

      Vector3 net = transform.forward * throttle;
      net += transform.right * steering;

      if (net.sqrMagnitude > 0)
      {
        if (!_row)
        {
          OnUsing();
          _start = Time.time;
          _row = true;
        }

        if (_row)
        {
          float elapsed = (Time.time - _start) / POWER_CURVE_DURATION;
          if (_liferaft.IsOwner)
          {
            float factor = _powerCurve.Evaluate(elapsed);
            Rigidbody.AddForce(OperatingPosition.forward * throttle * _engineForce * factor);
            Rigidbody.AddTorque(transform.up * steering * _engineTorque * factor);
          }
          // Once the stroke time has passed, the next Move with input starts a new stroke.
          if (Time.time > (_start + POWER_CURVE_DURATION))
          {
            _row = false;
          }
        }
      }
    }

    private void ReplicatedStopOperating(IPlayer @operator)
    {
      if (Game.Mode.IsMultiplayer())
      {
        new ReplicateStopOperating()
        {
          Player = Operator,
          VehicleMovement = this
        }.Post();
      }

      StopOperating(@operator);
    }

    private class ReplicateStopOperating : MultiplayerMessage
    {
      [Replicate]
      public PaddleVehicleMovement VehicleMovement;
      [Replicate]
      public IPlayer Player;

      public override void OnPeer()
      {
        VehicleMovement.StopOperating(this.Player);
      }
    }
  }
}
