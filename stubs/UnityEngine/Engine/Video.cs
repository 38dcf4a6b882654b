// Stand-in for UnityEngine.Video: a VideoPlayer prepares at once and "plays" its clip for the clip's length in game time, showing nothing.
using System;

namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
    }

    public sealed class VideoPlayer : Behaviour, ISerializationCallbackReceiver
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        private VideoClip m_Clip;
        private bool m_Prepared;
        private bool m_Playing;
        private bool m_Paused;
        private float m_StartTime;
        private float m_PausedAt;

        internal event EventHandler prepareCompleted;
        internal event EventHandler started;
        internal event EventHandler loopPointReached;
        internal event ErrorEventHandler errorReceived;

        public VideoClip clip
        {
            get => m_Clip;
            set { m_Clip = value; m_Prepared = false; m_Playing = false; m_Paused = false; }
        }
        internal string url { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.AudioSource;
        internal bool isLooping { get; set; }
        internal float playbackSpeed { get; set; } = 1f;
        public bool isPrepared => m_Prepared;
        internal double length => m_Clip != null ? m_Clip.length : 0.0;

        private System.Collections.Generic.Dictionary<ushort, AudioSource> m_Targets = new System.Collections.Generic.Dictionary<ushort, AudioSource>();
        private System.Collections.Generic.HashSet<ushort> m_EnabledTracks = new System.Collections.Generic.HashSet<ushort>();

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        // Instantiate copies a built-in component's fields one to one; this gives the copy its own state instead of the original's.
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            m_Targets = new System.Collections.Generic.Dictionary<ushort, AudioSource>(m_Targets);
            m_EnabledTracks = new System.Collections.Generic.HashSet<ushort>(m_EnabledTracks);
            prepareCompleted = null;
            started = null;
            loopPointReached = null;
            errorReceived = null;
        }

        private double Elapsed => (m_Paused ? m_PausedAt : Time.time) - m_StartTime;

        /// <summary>Plays until the clip's length has passed in game time (a looping player plays on).</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (!isLooping && Elapsed * playbackSpeed >= length)
                {
                    m_Playing = false;
                    loopPointReached?.Invoke(this);
                    return false;
                }
                return true;
            }
        }

        public void Prepare()
        {
            if (m_Clip == null && string.IsNullOrEmpty(url))
            {
                errorReceived?.Invoke(this, "No clip to prepare");
                return;
            }
            m_Prepared = true;
            prepareCompleted?.Invoke(this);
        }

        public void Play()
        {
            if (!m_Prepared) Prepare();
            if (!m_Prepared) return;
            if (m_Paused)
            {
                m_StartTime += Time.time - m_PausedAt;
                m_Paused = false;
                return;
            }
            m_Playing = true;
            m_StartTime = Time.time;
            started?.Invoke(this);
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Prepared = false;
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
            if (enabled) m_EnabledTracks.Add(trackIndex); else m_EnabledTracks.Remove(trackIndex);
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { m_Targets[trackIndex] = source; }
    }
}
