/*
 * Wind-driven sail movement: Move pushes the rigidbody forward by the wind speed each frame and
 * caps its speed, once Validate finds an upright, unanchored vehicle with an operator. The sail
 * axis is read locally by the owning player and from replicated state for other players.
 */
using Prinelix.Crafting;
using Renmelia;
using Rewired;
using UnityEngine;

namespace Prinelix
{
  public class SailVehicleMovement : VehicleMovementBase
  {
    private float _sailTurningAngle = 0.5f;
    [SerializeField]
    private Transform _sail = null;
    private float _sailInput = 0.0f;
    private Vector3 _velocity;

    public float Sail { get; protected set; }

    private float GetSailInput()
    {
      if (!Operator.IsOwner)
      {
        return Operator.MultiplayerState.VehicleSail;
      }
      return Operator.Input.GetAxis(RewiredAction.Vehicle_Sail);
    }
    [SerializeField]
    private Constructing_SAIL _sailConstruction = (Constructing_SAIL) null;
    private Construction_STRUCTURE_RAFT _raftStructure = (Construction_STRUCTURE_RAFT) null;
    public override bool EngineIsRunning()
    {
      // Always false, so VehicleAudio's pitch loop ends at once and stopping plays the stop clip
      // straight away.
      return false;
    }

    protected override void Input()
    {
      base.Input();
      Sail = GetSailInput();

      if (Operator.IsOwner)
      {
        Operator.MultiplayerState.VehicleSail = Sail;
      }
    }

    public override void Move()
    {
      if (!Validate())
      {
        return;
      }

      // Wind in km/h over 3.6 gives m/s, added as a velocity change scaled by frame time: 18 km/h
      // adds 5 m/s per second, with speed capped at 3.7.
      float velocity = Wind.KmH / 3.6f * Time.deltaTime;
      _velocity = transform.forward * velocity;
      Rigidbody.AddForce(_velocity, ForceMode.VelocityChange);
      Rigidbody.velocity = Vector3.ClampMagnitude(Rigidbody.velocity, 3.7f);
      OnUsing();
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
      if (_sailConstruction != null)
      {
        _raftStructure = _sailConstruction.Structure as Construction_STRUCTURE_RAFT;
      }
    }

    private bool Validate()
    {
      if (Operator == null)
        return false;

      if (IsOverturned())
      {
        Eject(Operator);
        return false;
      }

      if (AnchorsDeployed())
      {
        return false;
      }

      return true;
    }
  }
}
