// Stand-in for UnityEngine audio (AudioSource, AudioClip, AudioListener, AudioLowPassFilter) and UnityEngine.Audio (AudioMixer, groups, snapshots): settings are held, nothing is heard; a clip "plays" for its length in game time.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int m_Samples;
        private int m_Frequency = 44100;

        private AudioClip() { }

        public float length => (float)m_Samples / m_Frequency;

        /// <summary>A silent clip of that many samples.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = Math.Max(0, lengthSamples), m_Frequency = Math.Max(1, frequency) };
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private bool m_Playing;
        private bool m_Paused;
        private float m_StartTime;      // Time.time at which time 0 of the clip was (or will be) heard
        private float m_PausedAt;
        private float m_Pitch = 1f;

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
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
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

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.time;
        }

        public void PlayOneShot(AudioClip clip) { }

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
    }

    public class AudioListener : Behaviour
    {
        private static float s_Volume = 1f;

        static AudioListener()
        {
            EngineLoop.Resetting += () => s_Volume = 1f;
        }

        public static float volume
        {
            get => s_Volume;
            set => s_Volume = Mathf.Clamp01(value);
        }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
        public float lowpassResonanceQ { get; set; } = 1f;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer whose exposed parameters live in a dictionary; groups and snapshots are found by name.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
        private readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();
        internal AudioMixerSnapshot CurrentSnapshot { get; set; }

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

        /// <summary>Groups whose path contains the sub-path; "Master" is the root of every mixer.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var found = new List<AudioMixerGroup>();
            foreach (AudioMixerGroup g in m_Groups)
                if (string.IsNullOrEmpty(subPath) || g.name.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0) found.Add(g);
            return found.ToArray();
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixer m_Mixer;
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixer m_Mixer;

        public void TransitionTo(float timeToReach)
        {
            if (m_Mixer != null) m_Mixer.CurrentSnapshot = this;
        }
    }
}
