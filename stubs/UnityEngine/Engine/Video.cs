// Stand-in for UnityEngine.Video: a VideoPlayer prepares at once and "plays" its clip for the clip's length in game time, showing nothing.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
    }

    public sealed class VideoPlayer : Behaviour, ISerializationCallbackReceiver
    {
        private VideoClip m_Clip;
        private bool m_Prepared;
        private bool m_Playing;
        private float m_StartTime;
        private Dictionary<ushort, AudioSource> m_Targets = new Dictionary<ushort, AudioSource>();
        private HashSet<ushort> m_EnabledTracks = new HashSet<ushort>();

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        // Instantiate copies a built-in component's fields one to one; this gives the copy its own state instead of the original's.
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            m_Targets = new Dictionary<ushort, AudioSource>(m_Targets);
            m_EnabledTracks = new HashSet<ushort>(m_EnabledTracks);
        }

        public VideoClip clip
        {
            get => m_Clip;
            set { m_Clip = value; m_Prepared = false; m_Playing = false; }
        }

        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.AudioSource;
        public bool isPrepared => m_Prepared;

        /// <summary>Plays until the clip's length has passed in game time.</summary>
        public bool isPlaying
        {
            get
            {
                if (m_Playing && (m_Clip == null || Time.time - m_StartTime >= m_Clip.length)) m_Playing = false;
                return m_Playing;
            }
        }

        /// <summary>Ready at once when there is a clip.</summary>
        public void Prepare() { m_Prepared = m_Clip != null; }

        public void Play()
        {
            if (!m_Prepared) Prepare();
            if (!m_Prepared) return;
            m_Playing = true;
            m_StartTime = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Prepared = false;
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
            if (enabled) m_EnabledTracks.Add(trackIndex); else m_EnabledTracks.Remove(trackIndex);
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { m_Targets[trackIndex] = source; }
    }
}
