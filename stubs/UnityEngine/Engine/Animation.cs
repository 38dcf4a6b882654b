// Stand-in for UnityEngine animation: Animator (parameters and states held), legacy Animation/AnimationState (time runs with game time), AnimationClip. Nothing moves bones.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public sealed class AnimationClip : Object
    {
        private float m_Length;

        public AnimationClip() { }

        /// <summary>The clip's length: the time of the last key of its curves.</summary>
        public float length => m_Length;

        /// <summary>Sets a curve; the clip's length becomes the time of the last key of its curves.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve == null || curve.length == 0) return;
            m_Length = Mathf.Max(m_Length, curve[curve.length - 1].time);
        }

        internal WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        private float m_Time;
        private float m_Stamp;
        private bool m_Enabled;
        private float m_Speed = 1f;

        internal Animation m_Owner;

        internal AnimationState Copy() => (AnimationState)MemberwiseClone();

        internal AnimationClip clip { get; set; }
        internal string name { get; set; }
        internal float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public static implicit operator bool(AnimationState exists) => !ReferenceEquals(exists, null);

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

        internal bool enabled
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

        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] => GetState(name);

        private AnimationState GetState(string name)
        {
            foreach (AnimationState s in m_States) if (s.name == name) return s;
            return null;
        }

        /// <summary>Adds a clip as a state of that name (the first clip added is the default one).</summary>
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

        public bool Play() => Play(PlayMode.StopSameLayer);
        internal bool Play(PlayMode mode) => m_Clip != null && Play(m_Clip.name, mode);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

        internal bool Play(string animation, PlayMode mode)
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
        internal void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

        public void Stop()
        {
            foreach (AnimationState s in m_States) { s.enabled = false; s.time = 0f; s.weight = 0f; }
        }

        public void Sample() { }

        public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();
    }

    public struct AnimatorStateInfo
    {
        internal float m_Length;

        public float length => m_Length;
    }

    /// <summary>A controller asset; the stand-in has no clips in it, so states have no length.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips => new AnimationClip[0];
    }

    /// <summary>Holds parameters, triggers, layer weights and the state each layer last played.</summary>
    public class Animator : Behaviour, ISerializationCallbackReceiver
    {
        private Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        private Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private HashSet<int> m_Triggers = new HashSet<int>();
        private Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        private Dictionary<int, int> m_LayerStates = new Dictionary<int, int>();

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        // Instantiate copies a built-in component's fields one to one; this gives the copy its own state instead of the original's.
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            m_Floats = new Dictionary<int, float>(m_Floats);
            m_Ints = new Dictionary<int, int>(m_Ints);
            m_Bools = new Dictionary<int, bool>(m_Bools);
            m_Triggers = new HashSet<int>(m_Triggers);
            m_LayerWeights = new Dictionary<int, float>(m_LayerWeights);
            m_LayerStates = new Dictionary<int, int>(m_LayerStates);
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }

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

        // ---- parameters ----
        public void SetFloat(string name, float value) { m_Floats[StringToHash(name)] = value; }

        public float GetFloat(string name)
        {
            float v;
            return m_Floats.TryGetValue(StringToHash(name), out v) ? v : 0f;
        }

        public void SetInteger(string name, int value) { m_Ints[StringToHash(name)] = value; }

        public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }

        public bool GetBool(string name)
        {
            bool v;
            return m_Bools.TryGetValue(StringToHash(name), out v) && v;
        }

        public void SetTrigger(string name) { m_Triggers.Add(StringToHash(name)); }
        public void ResetTrigger(string name) { m_Triggers.Remove(StringToHash(name)); }

        // ---- layers and states ----
        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_LayerStates[layer < 0 ? 0 : layer] = stateNameHash;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        /// <summary>Evaluates the animator by deltaTime now; with no clips there is nothing to evaluate.</summary>
        public void Update(float deltaTime) { }

        /// <summary>The state a layer plays; with no clips in the controller its length is 0.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Length = 0f };
    }
}
