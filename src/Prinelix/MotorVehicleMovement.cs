/*
 * Fuel-powered boat motor: each Move eases the rudder toward the steering input and burns fuel at
 * an idle or running rate. It pushes the rigidbody along the propeller direction unless the raft's
 * anchors are down, and turns it in proportion to forward speed. Refill adds fuel, FuelRanOut
 * fires once each time the tank empties, and EngineIsRunning stays false until fuel is added
 * again.
 */
using System;
using Prinelix.Crafting;
using Renmelia;
using UnityEngine;

namespace Prinelix
{
  public class MotorVehicleMovement : VehicleMovementBase, IHaveFuel
  {
    [SerializeField] private float _engineForce = 2.0f;
    [SerializeField] private float _rudderDeflection = 1.0f;

    /// <summary>
    /// Rates are in fuel units per GameTime.DeltaTimeHour unit; a full 4-unit tank lasts 40 of
    /// those idling and 8.8 at throttle.
    /// </summary>
    private const float IDLE_GAS_PER_HOUR = 0.1f;
    private const float RUNNING_GAS_PER_HOUR = 0.45454544f;

    private float _propellerTurningAngle = 0.5f;
    private float _fuel = 0.0f;
    [SerializeField]
    private Transform _rudder;
    private float _rudderInput = 0.0f;
    [SerializeField]
    private Constructing_BOAT_MOTOR _motorConstruction = (Constructing_BOAT_MOTOR) null;
    private Construction_STRUCTURE_RAFT _raftStructure = (Construction_STRUCTURE_RAFT) null;
    private bool _ranOutOfFuel = false;

    public float FuelCapacity => 4f;

    public float Fuel => _fuel;

    /// <summary>Invoked when the fuel runs out.</summary>
    public event Action FuelRanOut;
    protected virtual void OnFuelRanOut()
    {
      FuelRanOut?.Invoke();
    }

    private void Awake()
    {
      // A tank that starts empty counts as already run out, so FuelRanOut won't fire until it is
      // refilled and drained again.
      _ranOutOfFuel = (_fuel == 0.0f);
    }

    float IHaveFuel.Refill(float availableFuel)
    {
      // Adds only what fits: with 3 in the tank and 2 offered, 1 is added and returned so the
      // caller keeps the rest.
      float amount = Mathf.Min(FuelCapacity - _fuel, availableFuel);

      if (amount > 0.0f)
      {
        _fuel += amount;
        _fuel = Mathf.Clamp(_fuel, 0, FuelCapacity);

        if (_fuel > 0.0f)
        {
          _ranOutOfFuel = false;
        }
      }

      return amount;
    }

    private bool AnchorsDeployed()
    {
      if (_raftStructure == null)
      {
        AssignRaftStructure();
      }

      return _raftStructure != null && _raftStructure.AnchorsDeployed > 0;
    }

    private void AssignRaftStructure()
    {
      if (_motorConstruction != null)
      {
        _raftStructure = _motorConstruction.Structure as Construction_STRUCTURE_RAFT;
      }
    }

    public override bool EngineIsRunning()
    {
      if (_ranOutOfFuel)
        return false;

      return base.EngineIsRunning();
    }

    public override void Move()
    {

      // Held steering moves the rudder input by twice the steering per second, kept between -1 and
      // 1; released, it eases back toward 0.
      if (Mathf.Approximately(Steering, 0))
      {
        _rudderInput = Mathf.Lerp(_rudderInput, 0, Time.deltaTime * 3);
      }
      else
      {
        _rudderInput += Time.deltaTime * (Steering * 2);
        _rudderInput = Mathf.Clamp(_rudderInput, -1f, 1f);
      }

      float propellerAngleInRad = (_rudderInput * _propellerTurningAngle) * Mathf.Deg2Rad;
      float rudderAngleInDeg = ((-65 * _rudderInput) / 2 + propellerAngleInRad) % 360;
      _rudder.localEulerAngles = new Vector3(0.0f, rudderAngleInDeg, 0.0f);

      // Fuel burns even at zero or negative throttle, at the idle rate.
      float gasPerHour = Throttle > 0.0f ? RUNNING_GAS_PER_HOUR : IDLE_GAS_PER_HOUR;
      _fuel -= gasPerHour * GameTime.DeltaTimeHour;

      if (_fuel > 0.0f)
      {
        if (!AnchorsDeployed())
        {
          Vector3 force = transform.forward * Mathf.Cos(propellerAngleInRad) - Rigidbody.transform.right * Mathf.Sin(propellerAngleInRad);
          Rigidbody.AddForce(force * _engineForce * Throttle);
        }
      }
      else
      {
        _fuel = 0.0f;
        if (!_ranOutOfFuel)
        {
          _ranOutOfFuel = true;
          OnFuelRanOut();
        }
      }

      // Turning torque scales with speed along the forward axis, so the rudder only turns a moving
      // boat and reverses when it moves backwards; it applies even with no fuel.
      float dot = Vector3.Dot(Rigidbody.velocity, transform.forward); 
      Rigidbody.AddTorque(transform.up * dot * _rudderDeflection * _rudderInput);
      OperatingPosition.transform.rotation = Operator.Character.PlayerCharacterPosition.rotation;
      OnUsing();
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
      public MotorVehicleMovement VehicleMovement;
      [Replicate]
      public IPlayer Player;

      public override void OnPeer()
      {
        VehicleMovement.StopOperating(this.Player);
      }
    }
  }
}
