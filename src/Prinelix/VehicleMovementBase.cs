/*
 * Runs a driveable vehicle with one operator and several passenger seats. StartOperating places a
 * player as Operator and calls Operate, which starts an input coroutine each frame and a movement
 * coroutine each physics step. Both loop while Operator is set: input fills Throttle and Steering,
 * and movement calls the subclass's Move. Passengers claim a VehicleSeat by writing their id into
 * it. Eject, which also runs for a disconnected operator, ends either role.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using MEC;

using Renmelia;
using Prinelix.Events;
using Prinelix.Vehicles;

namespace Prinelix
{
    public abstract class VehicleMovementBase : MonoBehaviour
    {
        #region Members
        /// <summary>
        /// Transform the operator is placed at; its world position and rotation are also what
        /// GetSeatOrientation reports for the operator.
        /// </summary>
        [SerializeField]
        private Transform _operatingPosition;

        /// <summary>
        /// Seat records; a PlayerId of -1 marks a seat as free, and any other value ties the seat
        /// to that player.
        /// </summary>
        [SerializeField]
        private VehicleSeat[] _passengerSeats;

        /// <summary>
        /// Shared transform every riding passenger is attached to, whichever seat record they hold.
        /// </summary>
        [SerializeField]
        private Transform _passengerSeat;
        #endregion

        /// <summary>
        /// Raised by Operate with true on start and false on stop, while Operator still holds the
        /// player in both cases.
        /// </summary>
        public event Action<bool> Operated;
        public event Action OperatingFailed;
        public event Action Using;

        #region Coroutines
        private CoroutineHandle _inputSequence;
        private CoroutineHandle _movingSequence;
        #endregion

        #region Properties
        public IPlayer Operator { get; set; }

        /// <summary>
        /// Operation is tracked only through Operator, so setting Operator to null directly also
        /// ends both coroutine loops at their next step.
        /// </summary>
        public bool Operating
        {
            get => Operator != null;
        }

        public Transform OperatingPosition => _operatingPosition;
        public VehicleSeat[] PassengerSeats => _passengerSeats;
        public Transform PassengerSeat => _passengerSeat;

        public Rigidbody Rigidbody { get; set; }

        public float Throttle { get; protected set; }
        public float Steering { get; protected set; }
        #endregion

        #region Events
        protected virtual void OnOperated(bool value)
        {
            Operated?.Invoke(value);
        }

        protected virtual void OnOperatingFailed()
        {
            OperatingFailed?.Invoke();
        }

        protected virtual void OnUsing()
        {
            Using?.Invoke();
        }
        #endregion


        #region Methods
        // Start()
        protected virtual void Start()
        {
            EventManager.AddListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
        }

        // OnDestroy()
        protected virtual void OnDestroy()
        {
            Operated = null;
            OperatingFailed = null;
            Using = null;

            EventManager.RemoveListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
        }


        private void EventManager_PlayerDisconnected(PlayerDisconnectedEvent disconnectedEvent)
        {
            // Both a null Operator and a different player id take this branch.
            if (Operator == null || Operator.Id != disconnectedEvent.PlayerId)
            {
                // A disconnected passenger has no player reference here, so only the seat is freed.
                var passengerSeat = GetPassengerSeat(disconnectedEvent.PlayerId);
                if (passengerSeat != null)
                    passengerSeat.PlayerId = -1;
                return;
            }

            if (Operator.Id != disconnectedEvent.PlayerId)
                return;

            // The operator is stepped out through Eject, which runs StopOperating and so stops
            // both coroutines.
            Eject(Operator);
        }


        // Input_Sequence()
        protected IEnumerator<float> Input_Sequence()
        {
            while (Operating)
            {
                Input();

                yield return 0f;
            }

            yield break;
        }

        // Input()
        protected virtual void Input()
        {
            Throttle = GetThrottleInput();
            Steering = GetSteeringInput();

            // Only the owning client publishes its values into the shared multiplayer state; other
            // clients read them back through the input helpers.
            if (Operator.IsOwner)
            {
                Operator.MultiplayerState.VehicleThrottle = Throttle;
                Operator.MultiplayerState.VehicleSteering = Steering;
            }
        }


        // Movement_Sequence()
        protected IEnumerator<float> Movement_Sequence()
        {
            while (Operating)
            {
                Move();

                yield return 0f;
            }
        }

        /// <summary>
        /// Called once per FixedUpdate by the movement coroutine while the vehicle is operated.
        /// </summary>
        public abstract void Move();

        /// <summary>
        /// Returns the first seat whose PlayerId equals id, or null; the default -1 therefore finds
        /// the first free seat, as StartRiding uses it.
        /// </summary>
        public VehicleSeat GetPassengerSeat(int id = -1)
        {
            for (int i = 0; i < _passengerSeats.Length; i++)
            {
                var item = _passengerSeats[i];
                if (item.PlayerId == id)
                {
                    // This sets the seat rotation's w to 1 when it is a zero quaternion, which
                    // turns it into identity.
                    if (item.Rotation.x == 0f && item.Rotation.y == 0f && item.Rotation.z == 0f && item.Rotation.w == 0f)
                        item.Rotation.w = 1f;
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// The operator gets OperatingPosition's world pose; a passenger gets the seat's local
        /// position and rotation mapped into world space through this transform; anyone else gets
        /// default, a zero position and an all-zero quaternion.
        /// </summary>
        public VehicleSeatOrientation GetSeatOrientation(IPlayer player)
        {
            if (Operator?.Equals(player) == true)
            {
                return new VehicleSeatOrientation()
                {
                    Position = OperatingPosition.position,
                    Rotation = OperatingPosition.rotation
                };
            }

            var passengerSeat = GetPassengerSeat(player.Id);
            if (passengerSeat != null)
            {
                return new VehicleSeatOrientation()
                {
                    Position = transform.TransformPoint(passengerSeat.Position),
                    Rotation = transform.rotation * passengerSeat.Rotation,
                };
            }

            return default;
        }
        #endregion


        #region Input Helper
        /// <summary>
        /// The owning client reads live movement input; other clients use the values that Input
        /// published into MultiplayerState.
        /// </summary>
        protected virtual float GetThrottleInput()
        {
            if (!Operator.IsOwner)
                return Operator.MultiplayerState.VehicleThrottle;

            return Operator.Movement.GetVerticalInput();
        }

        protected virtual float GetSteeringInput()
        {
            if (!Operator.IsOwner)
                return Operator.MultiplayerState.VehicleSteering;

            return Operator.Movement.GetHorizontalInput();
        }

        public virtual float GetEngineLoad()
        {
            return Throttle;
        }

        public virtual bool EngineIsRunning()
        {
            return Operating;
        }
        #endregion


        /// <summary>
        /// Operator is set before OnOperated so listeners see the player even on stop, and it is
        /// cleared afterwards. Input runs on the default Update segment and movement on
        /// FixedUpdate. Passing true while already operating would start a second pair of
        /// coroutines and replace the handles, hence StartOperating checks Operator first.
        /// </summary>
        public void Operate(IPlayer player, bool operate)
        {
            Operator = player;

            OnOperated(operate);

            if (operate)
            {
                _inputSequence = Timing.RunCoroutine(Input_Sequence());
                _movingSequence = Timing.RunCoroutine(Movement_Sequence(), Segment.FixedUpdate);
            }
            else
            {
                Operator = null;

                Timing.KillCoroutines(_inputSequence);
                Timing.KillCoroutines(_movingSequence);
            }
        }

        private void TempCollision(IPlayer player, bool state)
        {
            player.Movement.CharacterController.enabled = !state;
        }

        public virtual bool StartOperating(IPlayer player)
        {
            // Requires a free driver position, a player who is not in a vehicle and is standing on
            // ground, and an upright vehicle per IsOverturned.
            if (Operator == null && player.Movement.Vehicle == null && player.Movement.grounded && !IsOverturned())
            {
                TempCollision(player, true);

                // Only the owning client changes its input maps; StopOperating reverses these two
                // calls.
                if (player.IsOwner)
                {
                    RewiredUtilities.SetAndCacheMapsEnabled(player.Input, true, ControllerType.DirectPlayer);
                    RewiredUtilities.SetAndCacheMapsEnabled(player.Input, false);
                }

                player.Holder.SetEnabled(false);

                player.Character.CurrentCharacterPosition = OperatingPosition;
                player.Character.CurrentCharacterPosition.rotation = OperatingPosition.rotation;

                player.Character.HideCurrentItem();

                player.Movement.sprinting = false;

                Operate(player, true);

                return true;
            }

            return false;
        }

        public virtual bool StopOperating(IPlayer player)
        {
            // Only the current operator can stop; any other player gets false, which Eject uses to
            // fall back to StopRiding.
            if (Operator != null && Operator.Equals(player))
            {
                TempCollision(player, false);

                if (player.IsOwner)
                {
                    RewiredUtilities.SetAndCacheMapsEnabled(player.Input, false, ControllerType.DirectPlayer);
                    RewiredUtilities.SetAndCacheMapsEnabled(player.Input);
                }

                player.Holder.SetEnabled(true);

                player.Character.ShowCurrentItem();

                player.Movement.Vehicle = null;

                Operate(player, false);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Rejections are checked in order: a passenger in the air, the current operator, a player
        /// already holding a seat, then no free seat left.
        /// </summary>
        public bool StartRiding(IPlayer passenger)
        {
            if (!passenger.Movement.grounded)
                return false;

            if (Operator?.Equals(passenger) == true)
                return false;

            var passengerSeat = GetPassengerSeat(passenger.Id);
            if (passengerSeat != null)
                return false;

            passengerSeat = GetPassengerSeat();
            if (passengerSeat != null)
            {
                TempCollision(passenger, true);

                if (passenger.IsOwner)
                {
                    RewiredUtilities.SetAndCacheMapsEnabled(passenger.Input, true, ControllerType.DirectPlayer);
                    RewiredUtilities.SetAndCacheMapsEnabled(passenger.Input, false);
                }

                // All passengers use the one shared _passengerSeat transform; the seat record only
                // stores who sits where, and GetSeatOrientation uses its local pose.
                passenger.Character.CurrentCharacterPosition = _passengerSeat;
                passenger.Character.CurrentCharacterPosition.rotation = _passengerSeat.rotation;

                passenger.Holder.SetEnabled(false);

                passenger.Character.HideCurrentItem();
                passenger.Character.SetInteger("Vehicle_Pose", 3);

                passengerSeat.PlayerId = passenger.Id;

                return true;
            }

            return false;
        }

        public bool StopRiding(IPlayer passenger)
        {
            var passengerSeat = GetPassengerSeat(passenger.Id);
            if (passengerSeat != null)
            {
                TempCollision(passenger, false);

                if (passenger.IsOwner)
                {
                    RewiredUtilities.SetAndCacheMapsEnabled(passenger.Input, false, ControllerType.DirectPlayer);
                    RewiredUtilities.SetAndCacheMapsEnabled(passenger.Input);
                }

                passenger.Holder.SetEnabled(true);

                passenger.Character.ShowCurrentItem();
                passenger.Character.SetInteger("Vehicle_Pose", 0);

                passenger.Movement.Vehicle = null;

                passengerSeat.PlayerId = -1;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries the operator role first; if the player is not the operator, it leaves any
        /// passenger seat and clears Vehicle even when no seat was held.
        /// </summary>
        public void Eject(IPlayer player)
        {
            if (!StopOperating(player))
            {
                StopRiding(player);
                player.Movement.Vehicle = null;
            }
        }

        public virtual bool IsOverturned()
        {
            // A dot product of 0.7 is a tilt of about 45.6 degrees from world up; any further tilt
            // counts as overturned, and upside down gives a negative value.
            return Vector3.Dot(transform.up, Vector3.up) < 0.7f;
        }
    }
}
