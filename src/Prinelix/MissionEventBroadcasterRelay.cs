/*
 * Relays mission events to UnityEvents wired in the inspector. Each MissionEventBroadcaster method
 * forwards its call to the matching event. A static lookup finds the relay in the scene and caches
 * it. When no relay exists, it returns a shared null listener whose events never fire and whose
 * methods log errors.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix
{
    [Serializable]
    public class MissionDetailsUnityEvent : UnityEvent<IMissionDetailsProvider> { }

    public class MissionEventBroadcasterRelay : MonoBehaviour, IMissionEventListener
    {
        /// <summary>
        /// This is the cached relay, which OnDestroy clears so the next lookup searches the scene
        /// again.
        /// </summary>
        private static MissionEventBroadcasterRelay _Instance = null;
        /// <summary>
        /// The flag is static and never reset, so only the first missed lookup logs an error.
        /// </summary>
        private static bool _errorShown;
        public static IMissionEventListener GetMissionEventListener()
        {
            if (_Instance == null)
            {
                // The scene search runs only when the cache is empty. After a miss, the fallback
                // is not cached, so every later call searches again.
                _Instance = FindObjectOfType<MissionEventBroadcasterRelay>();
                if (_Instance == null)
                {
                    if (!_errorShown)
                    {
                        _errorShown = true;
                        Debug.LogError($"MissionEventBroadcasterRelay::Get:: No MissionEventBroadcasterRelay found!");
                    }
                    // The null listener is returned instead of null, so callers can subscribe and
                    // call without checks.
                    return NullObject<NullMissionEventListener>.Instance;
                }
            }

            return _Instance;
        }

        [SerializeField]
        private MissionDetailsUnityEvent _missionStarted = null;
        public MissionDetailsUnityEvent MissionStarted { get { return _missionStarted; } }
        /// <summary>
        /// The null-conditional skips the forward when the field is null. The same holds for the
        /// other forwarders.
        /// </summary>
        public void MissionEventBroadcaster_MissionStarted(IMissionDetailsProvider missionData) { _missionStarted?.Invoke(missionData); }

        [SerializeField]
        private MissionDetailsUnityEvent _missionCompleted = null;
        public MissionDetailsUnityEvent MissionCompleted { get { return _missionCompleted; } }
        public void MissionEventBroadcaster_MissionCompleted(IMissionDetailsProvider missionData) { _missionCompleted?.Invoke(missionData); }

        [SerializeField]
        private UnityEvent _missionFailed = null;
        public UnityEvent MissionFailed { get { return _missionFailed; } }
        public void MissionEventBroadcaster_MissionFailed() { _missionFailed?.Invoke(); }

        [SerializeField]
        private UnityEvent _missionEnded = null;
        public UnityEvent MissionEnded { get { return _missionEnded; } }
        public void MissionEventBroadcaster_MissionEnded() { _missionEnded?.Invoke(); }

        [SerializeField]
        private UnityEvent _enteredMissionProximity = null;
        public UnityEvent EnteredMissionProximity { get { return _enteredMissionProximity; } }
        public void MissionEventBroadcaster_EnteredMissionProximity() { _enteredMissionProximity?.Invoke(); }

        [SerializeField]
        private UnityEvent _leftMissionProximity = null;
        public UnityEvent LeftMissionProximity { get { return _leftMissionProximity; } }
        public void MissionEventBroadcaster_LeftMissionProximity() { _leftMissionProximity?.Invoke(); }

        private void OnDestroy()
        {
            // RemoveAllListeners clears only the listeners added from code. Listeners wired in the
            // inspector are untouched.
            _missionStarted.RemoveAllListeners();
            _missionCompleted.RemoveAllListeners();
            _missionFailed.RemoveAllListeners();
            _missionEnded.RemoveAllListeners();
            _enteredMissionProximity.RemoveAllListeners();
            _leftMissionProximity.RemoveAllListeners();
            // The cache is cleared so a later lookup finds a new relay.
            _Instance = null;
        }
    }

    public class NullObject<TNull>
    {
        /// <summary>
        /// Each TNull gets one instance, created through Activator on first use of the type, so
        /// TNull needs a parameterless constructor.
        /// </summary>
        public static TNull Instance { get; } = Activator.CreateInstance<TNull>();
    }

    /// <summary>
    /// Deriving from NullObject of itself makes NullObject&lt;NullMissionEventListener&gt;.Instance
    /// the shared fallback. Its events exist, so subscribing works, but nothing ever invokes them.
    /// </summary>
    public class NullMissionEventListener : NullObject<NullMissionEventListener>, IMissionEventListener
    {
        public MissionDetailsUnityEvent MissionStarted { get; } = new MissionDetailsUnityEvent();
        /// <summary>
        /// This and each forwarder below only log an error and forward nothing.
        /// </summary>
        public void MissionEventBroadcaster_MissionStarted(IMissionDetailsProvider missionData) { Debug.LogError($"NullMissionEventListener:: Not implemented."); }

        public MissionDetailsUnityEvent MissionCompleted { get; } = new MissionDetailsUnityEvent();
        public void MissionEventBroadcaster_MissionCompleted(IMissionDetailsProvider missionData) { Debug.LogError($"NullMissionEventListener:: Not implemented."); }

        public UnityEvent MissionFailed { get; } = new UnityEvent();
        public void MissionEventBroadcaster_MissionFailed() { Debug.LogError($"NullMissionEventListener:: Not implemented."); }

        public UnityEvent MissionEnded { get; } = new UnityEvent();
        public void MissionEventBroadcaster_MissionEnded() { Debug.LogError($"NullMissionEventListener:: Not implemented."); }

        public UnityEvent EnteredMissionProximity { get; } = new UnityEvent();
        public void MissionEventBroadcaster_EnteredMissionProximity() { Debug.LogError($"NullMissionEventListener:: Not implemented."); }

        public UnityEvent LeftMissionProximity { get; } = new UnityEvent();
        public void MissionEventBroadcaster_LeftMissionProximity() { Debug.LogError($"NullMissionEventListener:: Not implemented."); }
    }
}
