// Stand-in for UnityEngine audio (AudioSource, AudioClip, AudioListener, filters) and UnityEngine.Audio (AudioMixer, groups, snapshots): settings are held, nothing is heard; a clip "plays" for its length in game time.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public enum AudioSourceCurveType { CustomRolloff = 0, SpatialBlend = 1, ReverbZoneMix = 2, Spread = 3 }

    public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }

    public sealed class AudioClip : Object
    {
        private float[] m_Data;

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public bool preloadAudioData => true;
        public bool loadInBackground => false;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public AudioClipLoadType loadType => AudioClipLoadType.DecompressOnLoad;
        public bool ambisonic => false;

        private AudioClip() { }

        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream, null, null);
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback)
        {
            return Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            var clip = new AudioClip
            {
                name = name,
                samples = Math.Max(0, lengthSamples),
                channels = Math.Max(1, channels),
                frequency = Math.Max(1, frequency)
            };
            clip.m_Data = new float[clip.samples * clip.channels];
            if (pcmreadercallback != null) pcmreadercallback(clip.m_Data);
            return clip;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data == null || data == null) return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) data[i] = start + i < m_Data.Length ? m_Data[start + i] : 0f;
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data == null || data == null) return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length && start + i < m_Data.Length; i++) m_Data[start + i] = data[i];
            return true;
        }

        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
    }

    public class AudioSource : Behaviour, ISerializationCallbackReceiver
    {
        private AudioClip m_Clip;
        private bool m_Playing;
        private bool m_Paused;
        private float m_StartTime;      // Time.time at which time 0 of the clip was (or will be) heard
        private float m_PausedAt;
        private float m_Pitch = 1f;
        private Dictionary<AudioSourceCurveType, AnimationCurve> m_Curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        // Instantiate copies a built-in component's fields one to one; this gives the copy its own state instead of the original's.
        void ISerializationCallbackReceiver.OnAfterDeserialize() { m_Curves = new Dictionary<AudioSourceCurveType, AnimationCurve>(m_Curves); }

        public AudioClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public float volume { get; set; } = 1f;
        public float pitch
        {
            get => m_Pitch;
            set => m_Pitch = value;
        }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool spatialize { get; set; }
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public int priority { get; set; } = 128;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }

        private float Rate => Mathf.Abs(m_Pitch) > 0f ? Mathf.Abs(m_Pitch) : 0f;

        /// <summary>Playing until a non-looping clip's length has passed in game time (Time.time).</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (!loop && m_Clip != null && Rate > 0f && Time.time - m_StartTime >= m_Clip.length / Rate)
                {
                    m_Playing = false;
                    return false;
                }
                return m_Clip != null;
            }
        }

        public float time
        {
            get
            {
                if (m_Clip == null || m_Clip.length <= 0f) return 0f;
                if (!m_Playing) return 0f;
                float now = m_Paused ? m_PausedAt : Time.time;
                float t = Mathf.Max(0f, now - m_StartTime) * Rate;
                if (loop) return t % m_Clip.length;
                return Mathf.Min(t, m_Clip.length);
            }
            set
            {
                float rate = Rate > 0f ? Rate : 1f;
                float now = m_Paused ? m_PausedAt : Time.time;
                m_StartTime = now - value / rate;
            }
        }

        public int timeSamples
        {
            get => m_Clip != null ? (int)(time * m_Clip.frequency) : 0;
            set { if (m_Clip != null) time = (float)value / m_Clip.frequency; }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.time;
        }

        public void Play(ulong delay) { PlayDelayed(delay / 44100f); }

        public void PlayDelayed(float delay)
        {
            Play();
            m_StartTime = Time.time + Mathf.Max(0f, delay);
        }

        public void PlayScheduled(double time)
        {
            Play();
            float delay = (float)(time - AudioSettingsClock.dspTime);
            m_StartTime = Time.time + Mathf.Max(0f, delay);
        }

        public void SetScheduledStartTime(double time) { PlayScheduled(time); }
        public void SetScheduledEndTime(double time) { }

        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_Paused = true;
            m_PausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_StartTime += Time.time - m_PausedAt;
            m_Paused = false;
        }

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { m_Curves[type] = curve; }

        public AnimationCurve GetCustomCurve(AudioSourceCurveType type)
        {
            AnimationCurve c;
            return m_Curves.TryGetValue(type, out c) ? c : null;
        }

        public void GetOutputData(float[] samples, int channel) { if (samples != null) Array.Clear(samples, 0, samples.Length); }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { if (samples != null) Array.Clear(samples, 0, samples.Length); }
    }

    public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

    /// <summary>The DSP clock that PlayScheduled counts against: game time here.</summary>
    internal static class AudioSettingsClock
    {
        public static double dspTime => Time.time;
    }

    public class AudioListener : Behaviour
    {
        private static float s_Volume = 1f;

        static AudioListener()
        {
            EngineLoop.Resetting += () => { s_Volume = 1f; pause = false; };
        }

        public static float volume
        {
            get => s_Volume;
            set => s_Volume = Mathf.Clamp01(value);
        }

        public static bool pause { get; set; }

        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }

        public static void GetOutputData(float[] samples, int channel) { if (samples != null) Array.Clear(samples, 0, samples.Length); }
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) { if (samples != null) Array.Clear(samples, 0, samples.Length); }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
        public float lowpassResonanceQ { get; set; } = 1f;
        public AnimationCurve customCutoffCurve { get; set; }
    }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
        public float highpassResonanceQ { get; set; } = 1f;
    }
}

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

    /// <summary>A mixer whose exposed parameters live in a dictionary; groups and snapshots are found by name.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
        private readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }
        internal AudioMixerSnapshot CurrentSnapshot { get; set; }

        public AudioMixer() { }

        /// <summary>Adds a group (by its name) to this mixer; the start uses it to lay out a mixer.</summary>
        public AudioMixerGroup AddGroup(string name)
        {
            var group = new AudioMixerGroup { name = name, m_Mixer = this };
            m_Groups.Add(group);
            return group;
        }

        /// <summary>Adds a snapshot (by its name) to this mixer.</summary>
        public AudioMixerSnapshot AddSnapshot(string name)
        {
            var snapshot = new AudioMixerSnapshot { name = name, m_Mixer = this };
            m_Snapshots.Add(snapshot);
            return snapshot;
        }

        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) return false;
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            if (name != null && m_Values.TryGetValue(name, out value)) return true;
            value = 0f;
            return false;
        }

        public bool ClearFloat(string name) => name != null && m_Values.Remove(name);

        /// <summary>Groups whose path contains the sub-path; "Master" is the root of every mixer.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var found = new List<AudioMixerGroup>();
            foreach (AudioMixerGroup g in m_Groups)
                if (string.IsNullOrEmpty(subPath) || g.name.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0) found.Add(g);
            return found.ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            foreach (AudioMixerSnapshot s in m_Snapshots)
                if (string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots == null || snapshots.Length == 0) return;
            int best = 0;
            for (int i = 1; i < snapshots.Length && weights != null && i < weights.Length; i++)
                if (weights[i] > weights[best]) best = i;
            CurrentSnapshot = snapshots[best];
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixer m_Mixer;

        public AudioMixer audioMixer => m_Mixer;
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixer m_Mixer;

        public AudioMixer audioMixer => m_Mixer;

        public void TransitionTo(float timeToReach)
        {
            if (m_Mixer != null) m_Mixer.CurrentSnapshot = this;
        }
    }
}
