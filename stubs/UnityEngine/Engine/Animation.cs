// Stand-in for UnityEngine animation: Animator (parameters and states held), legacy Animation/AnimationState (time runs with game time), AnimationClip, AnimationEvent. Nothing moves bones.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }


    public enum HumanBodyBones
    {
        Hips = 0, LeftUpperLeg = 1, RightUpperLeg = 2, LeftLowerLeg = 3, RightLowerLeg = 4, LeftFoot = 5, RightFoot = 6, Spine = 7, Chest = 8,
        Neck = 9, Head = 10, LeftShoulder = 11, RightShoulder = 12, LeftUpperArm = 13, RightUpperArm = 14, LeftLowerArm = 15, RightLowerArm = 16,
        LeftHand = 17, RightHand = 18, LeftToes = 19, RightToes = 20, LeftEye = 21, RightEye = 22, Jaw = 23, UpperChest = 54, LastBone = 55
    }

    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public SendMessageOptions messageOptions { get; set; } = SendMessageOptions.RequireReceiver;
        public AnimationState animationState { get; internal set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
    }

    public sealed class AnimationClip : Object
    {
        private readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        private float m_Length;

        public AnimationClip() { }

        /// <summary>The clip's length: the time of the last key of its curves.</summary>
        public float length => m_Length;
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool isLooping => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;
        public bool empty => m_Length <= 0f;
        public bool humanMotion => false;
        public Bounds localBounds { get; set; }

        public AnimationEvent[] events
        {
            get => m_Events.ToArray();
            set
            {
                m_Events.Clear();
                if (value != null) m_Events.AddRange(value);
                m_Events.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            if (evt == null) return;
            m_Events.Add(evt);
            m_Events.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve == null || curve.length == 0) return;
            m_Length = Mathf.Max(m_Length, curve[curve.length - 1].time);
        }

        public void ClearCurves() { m_Length = 0f; }
        public void EnsureQuaternionContinuity() { }
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class AnimationState
    {
        private float m_Time;
        private float m_Stamp;
        private bool m_Enabled;
        private float m_Speed = 1f;

        internal Animation m_Owner;

        internal AnimationState Copy() => (AnimationState)MemberwiseClone();

        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public static implicit operator bool(AnimationState exists) => !ReferenceEquals(exists, null);

        public void AddMixingTransform(Transform mix) { }
        public void AddMixingTransform(Transform mix, bool recursive) { }
        public void RemoveMixingTransform(Transform mix) { }

        private WrapMode EffectiveWrap
        {
            get
            {
                if (wrapMode != WrapMode.Default) return wrapMode;
                if (m_Owner != null && m_Owner.wrapMode != WrapMode.Default) return m_Owner.wrapMode;
                return clip != null ? clip.wrapMode : WrapMode.Once;
            }
        }

        /// <summary>Brings the stored time up to now; a state that plays once stops at its end.</summary>
        internal void Advance()
        {
            float now = Time.time;
            if (m_Enabled)
            {
                m_Time += (now - m_Stamp) * m_Speed;
                WrapMode wrap = EffectiveWrap;
                float len = length;
                if ((wrap == WrapMode.Once || wrap == WrapMode.Default) && (m_Speed >= 0f ? m_Time >= len : m_Time <= 0f))
                {
                    m_Enabled = false;
                    m_Time = 0f;
                    weight = 0f;
                }
                else if (wrap == WrapMode.ClampForever && len > 0f)
                {
                    m_Time = Mathf.Clamp(m_Time, 0f, len);
                }
            }
            m_Stamp = now;
        }

        public bool enabled
        {
            get { Advance(); return m_Enabled; }
            set { Advance(); m_Enabled = value; }
        }

        public float speed
        {
            get => m_Speed;
            set { Advance(); m_Speed = value; }
        }

        public float time
        {
            get { Advance(); return m_Time; }
            set { Advance(); m_Time = value; }
        }

        public float normalizedTime
        {
            get { float len = length; return len > 0f ? time / len : 0f; }
            set => time = value * length;
        }

        public float normalizedSpeed
        {
            get { float len = length; return len > 0f ? m_Speed / len : 0f; }
            set => speed = value * length;
        }
    }

    /// <summary>Legacy animation: states by name, each with a time that runs with game time while enabled.</summary>
    public class Animation : Behaviour, IEnumerable, ISerializationCallbackReceiver
    {
        private List<AnimationState> m_States = new List<AnimationState>();

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        // Instantiate copies a built-in component's fields one to one; this gives the copy its own state instead of the original's.
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            var own = new List<AnimationState>();
            foreach (AnimationState s in m_States)
            {
                AnimationState copy = s.Copy();
                copy.m_Owner = this;
                own.Add(copy);
            }
            m_States = own;
        }
        private AnimationClip m_Clip;

        public AnimationClip clip
        {
            get => m_Clip;
            set
            {
                m_Clip = value;
                if (value != null && GetState(value.name) == null) AddClip(value, value.name);
            }
        }

        public WrapMode wrapMode { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public Bounds localBounds { get; set; }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in m_States) if (s.enabled) return true;
                return false;
            }
        }

        public AnimationState this[string name] => GetState(name);

        private AnimationState GetState(string name)
        {
            foreach (AnimationState s in m_States) if (s.name == name) return s;
            return null;
        }

        public int GetClipCount() => m_States.Count;

        public AnimationClip GetClip(string name) => GetState(name)?.clip;

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            AnimationState s = GetState(newName);
            if (s == null)
            {
                s = new AnimationState { name = newName, m_Owner = this };
                m_States.Add(s);
            }
            s.clip = clip;
            if (m_Clip == null) m_Clip = clip;
        }

        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName); }
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame) { AddClip(clip, newName); }

        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }
        public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.clip == clip); }

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) => m_Clip != null && Play(m_Clip.name, mode);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

        public bool Play(string animation, PlayMode mode)
        {
            AnimationState target = GetState(animation);
            if (target == null) return false;
            foreach (AnimationState s in m_States)
            {
                if (s == target) continue;
                if (mode == PlayMode.StopAll || s.layer == target.layer) { s.enabled = false; s.time = 0f; s.weight = 0f; }
            }
            if (!target.enabled) target.time = 0f;
            target.enabled = true;
            target.weight = 1f;
            return true;
        }

        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
        {
            Play(animation, mode);
            return GetState(animation);
        }

        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
        {
            Play(animation, mode);
            return GetState(animation);
        }

        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            AnimationState s = GetState(animation);
            if (s == null) return;
            if (!s.enabled) { s.time = 0f; s.enabled = true; }
            s.weight = targetWeight;
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States) { s.enabled = false; s.time = 0f; s.weight = 0f; }
        }

        public void Stop(string name)
        {
            AnimationState s = GetState(name);
            if (s == null) return;
            s.enabled = false;
            s.time = 0f;
            s.weight = 0f;
        }

        public void Rewind()
        {
            foreach (AnimationState s in m_States) s.time = 0f;
        }

        public void Rewind(string name)
        {
            AnimationState s = GetState(name);
            if (s != null) s.time = 0f;
        }

        public void Sample() { }

        public bool IsPlaying(string name)
        {
            AnimationState s = GetState(name);
            return s != null && s.enabled;
        }

        public void SyncLayer(int layer) { }

        public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal int m_Path;
        internal int m_FullPath;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal float m_Speed;
        internal int m_Tag;
        internal bool m_Loop;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_Name || hash == m_FullPath || hash == m_Path;
        }

        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
        public int fullPathHash => m_FullPath;
        public int nameHash => m_Path;
        public int shortNameHash => m_Name;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => 1f;
        public int tagHash => m_Tag;
        public bool loop => m_Loop;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;

        public AnimationClip clip => m_Clip;
        public float weight => m_Weight;
    }

    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimationClip> m_Clips = new List<AnimationClip>();

        public AnimationClip[] animationClips => m_Clips.ToArray();

        /// <summary>Adds a clip to the controller; a state named like the clip takes its length.</summary>
        public void AddClip(AnimationClip clip)
        {
            if (clip != null) m_Clips.Add(clip);
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip c;
                return m_Overrides.TryGetValue(name, out c) ? c : null;
            }
            set => m_Overrides[name] = value;
        }

        public AnimationClip this[AnimationClip clip]
        {
            get => clip != null ? this[clip.name] : null;
            set { if (clip != null) this[clip.name] = value; }
        }

        public int overridesCount => m_Overrides.Count;
    }

    public class Avatar : Object
    {
        public bool isValid => true;
        public bool isHuman => false;
    }

    /// <summary>Holds parameters, layer weights and the state each layer plays; the states' time runs with game time.</summary>
    public class Animator : Behaviour, ISerializationCallbackReceiver
    {
        private sealed class LayerState
        {
            public int Hash;
            public float Start;
            public float Weight;
            public float Length;
        }

        private Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        private Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private HashSet<int> m_Triggers = new HashSet<int>();
        private Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();
        private Dictionary<int, string> m_HashNames = new Dictionary<int, string>();
        private Dictionary<HumanBodyBones, Transform> m_Bones = new Dictionary<HumanBodyBones, Transform>();

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        // Instantiate copies a built-in component's fields one to one; this gives the copy its own state instead of the original's.
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            m_Floats = new Dictionary<int, float>(m_Floats);
            m_Ints = new Dictionary<int, int>(m_Ints);
            m_Bools = new Dictionary<int, bool>(m_Bools);
            m_Triggers = new HashSet<int>(m_Triggers);
            var layers = new Dictionary<int, LayerState>();
            foreach (var kv in m_Layers) layers[kv.Key] = new LayerState { Hash = kv.Value.Hash, Start = kv.Value.Start, Weight = kv.Value.Weight, Length = kv.Value.Length };
            m_Layers = layers;
            m_HashNames = new Dictionary<int, string>(m_HashNames);
            m_Bones = new Dictionary<HumanBodyBones, Transform>(m_Bones);
        }

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool fireEvents { get; set; } = true;
        public bool logWarnings { get; set; } = true;
        public bool stabilizeFeet { get; set; }
        public float playbackTime { get; set; }
        public Vector3 rootPosition
        {
            get => transform.position;
            set => transform.position = value;
        }
        public Quaternion rootRotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }
        public Vector3 bodyPosition { get; set; }
        public Quaternion bodyRotation { get; set; } = Quaternion.identity;
        public Vector3 deltaPosition => Vector3.zero;
        public Quaternion deltaRotation => Quaternion.identity;
        public Vector3 velocity => Vector3.zero;
        public Vector3 angularVelocity => Vector3.zero;
        public bool isHuman => avatar != null && avatar.isHuman;
        public bool hasRootMotion => false;
        public bool isInitialized => runtimeAnimatorController != null;
        public bool hasBoundPlayables => runtimeAnimatorController != null;
        public float humanScale => 1f;
        public int layerCount => runtimeAnimatorController != null ? Math.Max(1, m_Layers.Count) : 0;
        public int parameterCount => m_Floats.Count + m_Ints.Count + m_Bools.Count;

        public static int StringToHash(string name)
        {
            // The engine's hash of a state or parameter name (CRC-32 of the UTF-8 bytes).
            if (name == null) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        private int Hash(string name)
        {
            int h = StringToHash(name);
            if (name != null) m_HashNames[h] = name;
            return h;
        }

        // ---- parameters ----
        public void SetFloat(string name, float value) { m_Floats[Hash(name)] = value; }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { SetFloat(id, value); }
        public float GetFloat(string name) => GetFloat(Hash(name));
        public float GetFloat(int id)
        {
            float v;
            return m_Floats.TryGetValue(id, out v) ? v : 0f;
        }

        public void SetInteger(string name, int value) { m_Ints[Hash(name)] = value; }
        public void SetInteger(int id, int value) { m_Ints[id] = value; }
        public int GetInteger(string name) => GetInteger(Hash(name));
        public int GetInteger(int id)
        {
            int v;
            return m_Ints.TryGetValue(id, out v) ? v : 0;
        }

        public void SetBool(string name, bool value) { m_Bools[Hash(name)] = value; }
        public void SetBool(int id, bool value) { m_Bools[id] = value; }
        public bool GetBool(string name) => GetBool(Hash(name));
        public bool GetBool(int id)
        {
            bool v;
            return m_Bools.TryGetValue(id, out v) && v;
        }

        public void SetTrigger(string name) { m_Triggers.Add(Hash(name)); }
        public void SetTrigger(int id) { m_Triggers.Add(id); }
        public void ResetTrigger(string name) { m_Triggers.Remove(Hash(name)); }
        public void ResetTrigger(int id) { m_Triggers.Remove(id); }

        /// <summary>Whether a trigger is set and not yet reset (the stand-in has no transitions to consume it).</summary>
        internal bool IsTriggerSet(int id) => m_Triggers.Contains(id);

        public bool IsParameterControlledByCurve(string name) => false;
        public bool IsParameterControlledByCurve(int id) => false;

        // ---- layers and states ----
        private LayerState Layer(int layer)
        {
            LayerState s;
            if (!m_Layers.TryGetValue(layer, out s))
            {
                s = new LayerState { Weight = layer == 0 ? 1f : 0f, Start = Time.time };
                m_Layers[layer] = s;
            }
            return s;
        }

        public float GetLayerWeight(int layerIndex) => Layer(layerIndex).Weight;
        public void SetLayerWeight(int layerIndex, float weight) { Layer(layerIndex).Weight = weight; }
        public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
        public int GetLayerIndex(string layerName)
        {
            if (layerName == "Base Layer") return 0;
            if (layerName != null && layerName.StartsWith("Layer ") && int.TryParse(layerName.Substring(6), out int i)) return i;
            return -1;
        }

        private float LengthOf(int stateHash)
        {
            string name;
            if (runtimeAnimatorController != null && m_HashNames.TryGetValue(stateHash, out name))
            {
                int dot = name.LastIndexOf('.');
                string shortName = dot >= 0 ? name.Substring(dot + 1) : name;
                foreach (AnimationClip c in runtimeAnimatorController.m_Clips)
                    if (c != null && c.name == shortName) return c.length;
            }
            return 0f;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(Hash(stateName), layer, normalizedTime); }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            LayerState s = Layer(layer < 0 ? 0 : layer);
            s.Hash = stateNameHash;
            s.Length = LengthOf(stateNameHash);
            float offset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * s.Length;
            s.Start = Time.time - (speed != 0f ? offset / speed : 0f);
        }

        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            Play(stateName, layer);
            if (!float.IsNegativeInfinity(fixedTime)) Layer(layer < 0 ? 0 : layer).Start = Time.time - fixedTime;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f, float normalizedTransitionTime = 0f)
        {
            Play(stateHashName, layer, normalizedTimeOffset);
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
        {
            PlayInFixedTime(stateName, layer, fixedTimeOffset);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState s = Layer(layerIndex);
            float elapsed = (Time.time - s.Start) * speed;
            string name;
            m_HashNames.TryGetValue(s.Hash, out name);
            int full = name != null && name.IndexOf('.') < 0 ? StringToHash(GetLayerName(layerIndex) + "." + name) : s.Hash;
            int shortHash = s.Hash;
            if (name != null && name.IndexOf('.') >= 0) shortHash = StringToHash(name.Substring(name.LastIndexOf('.') + 1));
            return new AnimatorStateInfo
            {
                m_Name = shortHash,
                m_Path = s.Hash,
                m_FullPath = full,
                m_Length = s.Length,
                m_NormalizedTime = s.Length > 0f ? elapsed / s.Length : 0f,
                m_Speed = speed
            };
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default(AnimatorStateInfo);
        public bool IsInTransition(int layerIndex) => false;

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            LayerState s = Layer(layerIndex);
            string name;
            if (runtimeAnimatorController != null && m_HashNames.TryGetValue(s.Hash, out name))
                foreach (AnimationClip c in runtimeAnimatorController.m_Clips)
                    if (c != null && c.name == name) return new[] { new AnimatorClipInfo { m_Clip = c, m_Weight = 1f } };
            return new AnimatorClipInfo[0];
        }

        public bool HasState(int layerIndex, int stateID) => runtimeAnimatorController != null;

        public void Rebind()
        {
            m_Layers.Clear();
            m_Triggers.Clear();
        }

        public void Update(float deltaTime) { }
        public void StopPlayback() { }
        public void StartPlayback() { }
        public void WriteDefaultValues() { }

        // ---- bones and IK ----
        /// <summary>Binds a bone, as the avatar would; GetBoneTransform answers it.</summary>
        public void SetBoneTransform(HumanBodyBones bone, Transform t) { m_Bones[bone] = t; }

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            Transform t;
            return m_Bones.TryGetValue(humanBoneId, out t) ? t : null;
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight) { }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight = 0f, float eyesWeight = 0f, float clampWeight = 0.5f) { }
    }
}
