// Stand-in for the code Photon Bolt generates from the game's assets: BoltPrefabs, the state interfaces and the global events,
// with the members the game's files use.
using System;
using UdpKit;
using UnityEngine;

namespace Photon.Bolt
{
    /// <summary>The prefab ids of the game's Bolt prefabs (every public static field is a PrefabId).</summary>
    public static class BoltPrefabs
    {
        public static readonly PrefabId ENVIRONMENT = new PrefabId(1);
        public static readonly PrefabId GOAL_EEL = new PrefabId(2);
        public static readonly PrefabId GOAL_SHARK = new PrefabId(3);
        public static readonly PrefabId GOAL_SQUID = new PrefabId(4);
        public static readonly PrefabId Peer = new PrefabId(5);
        public static readonly PrefabId Player = new PrefabId(6);
        public static readonly PrefabId PlayerCamera = new PrefabId(7);
        public static readonly PrefabId Player_Ragdoll_Female = new PrefabId(8);
        public static readonly PrefabId Player_Ragdoll_Male = new PrefabId(9);
        // The world's objects that are entities (their scripts keep Bolt state: IInteractiveObject_LIFERAFTState,
        // IInteractive_STORAGEState), named after their prefab files as MultiplayerMng.GetBoltPrefabName names them.
        public static readonly PrefabId LIFERAFT = new PrefabId(10);
        public static readonly PrefabId STARTING_CRATE = new PrefabId(11);
        public static readonly PrefabId STARTING_CRATE_2 = new PrefabId(12);

        internal const int Count = 13;

        internal static string NameOf(PrefabId id)
        {
            foreach (var field in typeof(BoltPrefabs).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if ((PrefabId)field.GetValue(null) == id) return field.Name;
            }
            return "unknown";
        }
    }

    public interface ISaveablePrefabState : IState
    {
        NetworkTransform Transform { get; }
        bool Disabled { get; set; }
        int ParentId { get; set; }
        int TransformSerializationId { get; set; }
    }

    public interface IPeerState : IState
    {
    }

    public interface IPlayerCameraState : IState
    {
        NetworkTransform Transform { get; }
    }

    public interface IPlayerState : IState
    {
        NetworkTransform Transform { get; }
        BoltEntity Platform { get; set; }
        Vector3 PlatformSpacePosition { get; set; }
        Quaternion PlatformSpaceRotation { get; set; }
        bool PlatformSpaceMoving { get; set; }
        bool InWater { get; set; }
        float InWaterOffset { get; set; }
        bool ClimbingLadder { get; set; }
        bool IsTerrainGrounded { get; set; }
        bool IsFloating { get; set; }
        bool IsGrounded { get; set; }
        bool IsCrouched { get; set; }
        float CharacterControllerHeight { get; set; }
        bool ReelingIn { get; set; }
        float VehicleThrottle { get; set; }
        float VehicleSteering { get; set; }
        float VehicleSail { get; set; }
        int VehicleAltitudeInput { get; set; }
        Vector3 CrafterRayOrigin { get; set; }
        Vector3 CrafterRayDirection { get; set; }
        float CrafterRayLength { get; set; }
        float CrafterYRotation { get; set; }
        NetworkArray_Integer CrafterSnappedConnectorConstructing { get; }
        int CrafterSnappedConnectorLocalId { get; set; }
    }

    public interface IPiscus_CreatureState : ISaveablePrefabState
    {
        float CurrentSpeed { get; set; }
        Vector3 MovementPosition { get; set; }
    }

    public interface IPlotState : ISaveablePrefabState
    {
        int Water { get; set; }
        bool Growing { get; set; }
    }

    public interface IInteractive_STORAGEState : ISaveablePrefabState
    {
        bool LootSpawned { get; set; }
    }

    public interface IConstruction_STRUCTURE_RAFTState : ISaveablePrefabState
    {
    }

    public interface IInteractiveObject_LIFERAFTState : ISaveablePrefabState
    {
        bool CreatedItems { get; set; }
    }

    /// <summary>The state object of an attached entity: it answers as any of the state interfaces.</summary>
    internal sealed class GeneratedState : NetworkState, IPeerState, IPlayerCameraState, IPlayerState, IPiscus_CreatureState,
        IPlotState, IInteractive_STORAGEState, IConstruction_STRUCTURE_RAFTState, IInteractiveObject_LIFERAFTState
    {
        private bool _disabled, _platformSpaceMoving, _inWater, _climbingLadder, _isTerrainGrounded, _isFloating, _isGrounded,
            _isCrouched, _reelingIn, _growing, _lootSpawned, _createdItems;
        private int _parentId, _transformSerializationId, _vehicleAltitudeInput, _crafterSnappedConnectorLocalId, _water;
        private float _inWaterOffset, _characterControllerHeight, _vehicleThrottle, _vehicleSteering, _vehicleSail,
            _crafterRayLength, _crafterYRotation, _currentSpeed;
        private Vector3 _platformSpacePosition, _crafterRayOrigin, _crafterRayDirection, _movementPosition;
        private Quaternion _platformSpaceRotation = Quaternion.identity;
        private BoltEntity _platform;

        /// <summary>
        /// This one class implements every state interface, so a GeneratedState casts to any of
        /// them, unlike Photon Bolt, which generates a separate state class for each state asset
        /// and implements only that state's interface.
        /// </summary>
        public GeneratedState()
        {
            CrafterSnappedConnectorConstructing = new NetworkArray_Integer(2);
            CrafterSnappedConnectorConstructing.Changed = () => Raise("CrafterSnappedConnectorConstructing");
        }

        public NetworkTransform Transform { get; } = new NetworkTransform();
        public bool Disabled { get => _disabled; set => Set(ref _disabled, value, "Disabled"); }
        public int ParentId { get => _parentId; set => Set(ref _parentId, value, "ParentId"); }
        public int TransformSerializationId { get => _transformSerializationId; set => Set(ref _transformSerializationId, value, "TransformSerializationId"); }

        public BoltEntity Platform
        {
            get => _platform;
            set
            {
                if (ReferenceEquals(_platform, value)) return;
                _platform = value;
                Raise("Platform");
            }
        }

        public Vector3 PlatformSpacePosition { get => _platformSpacePosition; set => Set(ref _platformSpacePosition, value, "PlatformSpacePosition"); }
        public Quaternion PlatformSpaceRotation { get => _platformSpaceRotation; set => Set(ref _platformSpaceRotation, value, "PlatformSpaceRotation"); }
        public bool PlatformSpaceMoving { get => _platformSpaceMoving; set => Set(ref _platformSpaceMoving, value, "PlatformSpaceMoving"); }
        public bool InWater { get => _inWater; set => Set(ref _inWater, value, "InWater"); }
        public float InWaterOffset { get => _inWaterOffset; set => Set(ref _inWaterOffset, value, "InWaterOffset"); }
        public bool ClimbingLadder { get => _climbingLadder; set => Set(ref _climbingLadder, value, "ClimbingLadder"); }
        public bool IsTerrainGrounded { get => _isTerrainGrounded; set => Set(ref _isTerrainGrounded, value, "IsTerrainGrounded"); }
        public bool IsFloating { get => _isFloating; set => Set(ref _isFloating, value, "IsFloating"); }
        public bool IsGrounded { get => _isGrounded; set => Set(ref _isGrounded, value, "IsGrounded"); }
        public bool IsCrouched { get => _isCrouched; set => Set(ref _isCrouched, value, "IsCrouched"); }
        public float CharacterControllerHeight { get => _characterControllerHeight; set => Set(ref _characterControllerHeight, value, "CharacterControllerHeight"); }
        public bool ReelingIn { get => _reelingIn; set => Set(ref _reelingIn, value, "ReelingIn"); }
        public float VehicleThrottle { get => _vehicleThrottle; set => Set(ref _vehicleThrottle, value, "VehicleThrottle"); }
        public float VehicleSteering { get => _vehicleSteering; set => Set(ref _vehicleSteering, value, "VehicleSteering"); }
        public float VehicleSail { get => _vehicleSail; set => Set(ref _vehicleSail, value, "VehicleSail"); }
        public int VehicleAltitudeInput { get => _vehicleAltitudeInput; set => Set(ref _vehicleAltitudeInput, value, "VehicleAltitudeInput"); }
        public Vector3 CrafterRayOrigin { get => _crafterRayOrigin; set => Set(ref _crafterRayOrigin, value, "CrafterRayOrigin"); }
        public Vector3 CrafterRayDirection { get => _crafterRayDirection; set => Set(ref _crafterRayDirection, value, "CrafterRayDirection"); }
        public float CrafterRayLength { get => _crafterRayLength; set => Set(ref _crafterRayLength, value, "CrafterRayLength"); }
        public float CrafterYRotation { get => _crafterYRotation; set => Set(ref _crafterYRotation, value, "CrafterYRotation"); }
        public NetworkArray_Integer CrafterSnappedConnectorConstructing { get; }
        public int CrafterSnappedConnectorLocalId { get => _crafterSnappedConnectorLocalId; set => Set(ref _crafterSnappedConnectorLocalId, value, "CrafterSnappedConnectorLocalId"); }
        public float CurrentSpeed { get => _currentSpeed; set => Set(ref _currentSpeed, value, "CurrentSpeed"); }
        public Vector3 MovementPosition { get => _movementPosition; set => Set(ref _movementPosition, value, "MovementPosition"); }
        public int Water { get => _water; set => Set(ref _water, value, "Water"); }
        public bool Growing { get => _growing; set => Set(ref _growing, value, "Growing"); }
        public bool LootSpawned { get => _lootSpawned; set => Set(ref _lootSpawned, value, "LootSpawned"); }
        public bool CreatedItems { get => _createdItems; set => Set(ref _createdItems, value, "CreatedItems"); }
    }

    /// <summary>A message sent to every peer; the game wraps its messages in the Envelope token.</summary>
    public class MessageGlobalEvent : Event
    {
        public IProtocolToken Envelope { get; set; }

        public static MessageGlobalEvent Create() => new MessageGlobalEvent();

        public static MessageGlobalEvent Post(IProtocolToken Envelope)
        {
            var evnt = Create();
            evnt.Envelope = Envelope;
            evnt.Send();
            return evnt;
        }

        internal override void Dispatch(GlobalEventListener listener) => listener.OnEvent(this);
    }

    /// <summary>A message that travels with an entity: Instantiated is the entity the message is about.</summary>
    public class I_MessageGlobalEvent : Event
    {
        public BoltEntity Instantiated { get; set; }
        public IProtocolToken Envelope { get; set; }

        public static I_MessageGlobalEvent Create() => new I_MessageGlobalEvent();

        public static I_MessageGlobalEvent Post(BoltEntity Instantiated, IProtocolToken Envelope)
        {
            var evnt = Create();
            evnt.Instantiated = Instantiated;
            evnt.Envelope = Envelope;
            evnt.Send();
            return evnt;
        }

        internal override void Dispatch(GlobalEventListener listener) => listener.OnEvent(this);
    }

    public class GameStateChangeGlobalEvent : Event
    {
        public int FromState { get; set; }
        public int ToState { get; set; }

        public static GameStateChangeGlobalEvent Create() => new GameStateChangeGlobalEvent();

        internal override void Dispatch(GlobalEventListener listener) => listener.OnEvent(this);
    }

    public abstract partial class GlobalEventListener
    {
        public virtual void OnEvent(MessageGlobalEvent evnt) { }
        public virtual void OnEvent(I_MessageGlobalEvent evnt) { }
        public virtual void OnEvent(GameStateChangeGlobalEvent evnt) { }
    }
}
