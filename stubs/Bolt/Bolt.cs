// Stand-in for Photon Bolt (Photon.Bolt): this process is the only peer. Starting makes it the host of a session it
// serves itself; callbacks reach the GlobalEventListeners of this process on the next frames; entities attach locally.
using System;
using System.Collections.Generic;
using UdpKit;
using UnityEngine;

namespace Photon.Bolt
{
    /// <summary>A token: a small object the game writes into a packet and reads back.</summary>
    public interface IProtocolToken
    {
        void Read(UdpPacket packet);
        void Write(UdpPacket packet);
    }

    public struct PrefabId : IEquatable<PrefabId>
    {
        public readonly int Value;

        public PrefabId(int value)
        {
            Value = value;
        }

        public bool Equals(PrefabId other) => Value == other.Value;
        public override bool Equals(object obj) => obj is PrefabId other && Equals(other);
        public override int GetHashCode() => Value;
        public static bool operator ==(PrefabId a, PrefabId b) => a.Value == b.Value;
        public static bool operator !=(PrefabId a, PrefabId b) => a.Value != b.Value;
        public override string ToString() => $"[PrefabId:{Value}]";
    }

    public struct NetworkId : IEquatable<NetworkId>
    {
        public readonly ulong PackedValue;

        public NetworkId(ulong packedValue)
        {
            PackedValue = packedValue;
        }

        public bool Equals(NetworkId other) => PackedValue == other.PackedValue;
        public override bool Equals(object obj) => obj is NetworkId other && Equals(other);
        public override int GetHashCode() => PackedValue.GetHashCode();
        public static bool operator ==(NetworkId a, NetworkId b) => a.PackedValue == b.PackedValue;
        public static bool operator !=(NetworkId a, NetworkId b) => a.PackedValue != b.PackedValue;
        public override string ToString() => $"[NetworkId:{PackedValue}]";
    }

    public enum BoltConnectionAcceptMode
    {
        Auto,
        Manual
    }

    public delegate void AddCallback(Action callback);
    public delegate void PropertyCallbackSimple();

    /// <summary>Settings of a run; the launcher takes a copy.</summary>
    public class BoltConfig
    {
        public bool disableAutoSceneLoading;
        public BoltConnectionAcceptMode serverConnectionAcceptMode = BoltConnectionAcceptMode.Auto;
        /// <summary>Milliseconds.</summary>
        public int connectionTimeout = 10000;

        internal BoltConfig Clone() => (BoltConfig)MemberwiseClone();
    }

    public class BoltRuntimeSettings
    {
        private static BoltRuntimeSettings _instance;
        public static BoltRuntimeSettings instance => _instance ??= new BoltRuntimeSettings();

        public static readonly string[] photonCloudRegions =
        {
            "Best Region", "Asia", "Australia", "Canada, East", "Europe", "India", "Japan", "Russia", "Russia, East",
            "South Africa", "South America", "South Korea", "USA, East", "USA, West"
        };

        public static readonly string[] photonCloudRegionsId =
        {
            "best", "asia", "au", "cae", "eu", "in", "jp", "ru", "rue", "za", "sa", "kr", "us", "usw"
        };

        private readonly BoltConfig _config = new BoltConfig();
        public bool overrideTimeScale;

        public BoltConfig GetConfigCopy() => _config.Clone();

        internal static void Reset()
        {
            _instance = null;
        }
    }

    public static class BoltConsole
    {
        public static void Write(string line)
        {
            Debug.Log(line);
        }
    }

    /// <summary>A connection to a remote peer. This process has none: the lists of connections stay empty.</summary>
    public class BoltConnection
    {
        private readonly Queue<byte[]> _received = new Queue<byte[]>();

        public IProtocolToken AcceptToken { get; internal set; }
        public float PingAliased => 0f;

        public void SendData(byte[] data)
        {
        }

        public bool ReceiveData(out byte[] data)
        {
            data = _received.Count > 0 ? _received.Dequeue() : null;
            return data != null;
        }

        public void StreamBytes(UdpChannelName channel, byte[] data)
        {
        }

        public void Disconnect()
        {
        }
    }

    public interface IPrefabPool
    {
        GameObject Instantiate(PrefabId prefabId, Vector3 position, Quaternion rotation);
        GameObject LoadPrefab(PrefabId prefabId);
        void Destroy(GameObject gameObject);
    }

    /// <summary>The prefabs that Bolt can instantiate, by PrefabId.Value (the start or a test fills Prefabs).</summary>
    public class PrefabDatabase
    {
        private static PrefabDatabase _instance;
        public static PrefabDatabase Instance => _instance ??= new PrefabDatabase();

        public GameObject[] Prefabs = new GameObject[BoltPrefabs.Count];

        internal static void Reset()
        {
            _instance = null;
        }

        public static GameObject Find(PrefabId id)
        {
            var prefabs = Instance.Prefabs;
            if (prefabs == null || id.Value < 0 || id.Value >= prefabs.Length)
            {
                return null;
            }
            return prefabs[id.Value];
        }
    }

    internal class DefaultPrefabPool : IPrefabPool
    {
        public GameObject Instantiate(PrefabId prefabId, Vector3 position, Quaternion rotation)
        {
            return UnityEngine.Object.Instantiate(LoadPrefab(prefabId), position, rotation);
        }

        public GameObject LoadPrefab(PrefabId prefabId) => PrefabDatabase.Find(prefabId);

        public void Destroy(GameObject gameObject)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    /// <summary>A networked transform: the owner simulates it with a Unity Transform.</summary>
    public class NetworkTransform
    {
        public Transform Simulate { get; internal set; }
    }

    /// <summary>An array property of a state.</summary>
    public class NetworkArray_Integer
    {
        private readonly int[] _values;
        internal Action Changed;

        public NetworkArray_Integer(int length)
        {
            _values = new int[length];
        }

        public int this[int index]
        {
            get => _values[index];
            set
            {
                if (_values[index] == value) return;
                _values[index] = value;
                Changed?.Invoke();
            }
        }
    }

    /// <summary>The networked state of an entity.</summary>
    public interface IState
    {
        void SetAnimator(Animator animator);
        void SetTransforms(NetworkTransform transform, Transform simulate);
        void AddCallback(string path, PropertyCallbackSimple callback);
    }

    /// <summary>Base of the state objects: keeps the callbacks and raises them when a property changes.</summary>
    public abstract class NetworkState : IState
    {
        private readonly Dictionary<string, List<PropertyCallbackSimple>> _callbacks = new Dictionary<string, List<PropertyCallbackSimple>>();
        private Animator _animator;

        public void SetAnimator(Animator animator)
        {
            _animator = animator;
        }

        public void SetTransforms(NetworkTransform transform, Transform simulate)
        {
            if (transform != null)
            {
                transform.Simulate = simulate;
            }
        }

        public void AddCallback(string path, PropertyCallbackSimple callback)
        {
            if (callback == null) return;
            if (!_callbacks.TryGetValue(path, out var list))
            {
                _callbacks[path] = list = new List<PropertyCallbackSimple>();
            }
            list.Add(callback);
        }

        /// <summary>Sets a property and raises its callbacks when the value changed.</summary>
        protected void Set<T>(ref T field, T value, string path)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            Raise(path);
        }

        protected void Raise(string path)
        {
            if (!_callbacks.TryGetValue(path, out var list)) return;
            foreach (var callback in list.ToArray())
            {
                callback();
            }
        }
    }

    /// <summary>The network object on a GameObject.</summary>
    public class BoltEntity : MonoBehaviour
    {
        internal NetworkState _state;

        public bool IsAttached { get; internal set; }
        public bool IsOwner => IsAttached;
        public IProtocolToken AttachToken { get; internal set; }
        public NetworkId NetworkId { get; internal set; }
        public PrefabId PrefabId { get; internal set; }

        /// <summary>The connection the entity came from; null, as every entity here is this process's own.</summary>
        public BoltConnection Source => null;

        /// <summary>The state as the interface the caller names; it exists from the first ask, as the entity's scripts may read it before the entity is attached.</summary>
        public TState GetState<TState>() => (TState)(object)(_state ??= new GeneratedState());

        /// <summary>An entity destroyed without BoltNetwork.Destroy (its scene unloading) is detached too.</summary>
        private void OnDestroy()
        {
            if (IsAttached) BoltRuntime.Detach(this);
        }
    }

    /// <summary>Base of the scripts that live on an entity.</summary>
    public abstract class EntityBehaviour : MonoBehaviour
    {
        private BoltEntity _entity;

        public BoltEntity entity
        {
            get
            {
                if (_entity == null)
                {
                    _entity = GetComponentInParent<BoltEntity>();
                }
                return _entity;
            }
            set => _entity = value;
        }

        public virtual void Attached()
        {
        }

        public virtual void Detached()
        {
        }
    }

    public abstract class EntityBehaviour<TState> : EntityBehaviour
    {
        public TState state => entity != null ? entity.GetState<TState>() : default;
    }

    public abstract class EntityEventListener<TState> : EntityBehaviour<TState>
    {
    }
}
