// Stand-in for UnityEngine.Video: a VideoPlayer prepares at once and "plays" its clip for the clip's length in game time, showing nothing.
using System;

namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }

    public enum VideoSource { VideoClip = 0, Url = 1 }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30.0;
        public uint width { get; set; } = 1920;
        public uint height { get; set; } = 1080;
        public ushort audioTrackCount { get; set; } = 1;
        public string originalPath { get; set; } = "";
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

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public VideoClip clip
        {
            get => m_Clip;
            set { m_Clip = value; m_Prepared = false; m_Playing = false; m_Paused = false; }
        }

        public VideoSource source { get; set; }
        public string url { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.AudioSource;
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.CameraFarPlane;
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public bool isLooping { get; set; }
        public bool skipOnDrop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public bool isPrepared => m_Prepared;
        public bool isPaused => m_Paused;
        public ushort audioTrackCount => m_Clip != null ? m_Clip.audioTrackCount : (ushort)0;
        public ulong frameCount => m_Clip != null ? m_Clip.frameCount : 0;
        public float frameRate => m_Clip != null ? (float)m_Clip.frameRate : 0f;
        public double length => m_Clip != null ? m_Clip.length : 0.0;
        public Texture texture => null;

        private System.Collections.Generic.Dictionary<ushort, AudioSource> m_Targets = new System.Collections.Generic.Dictionary<ushort, AudioSource>();
        private System.Collections.Generic.HashSet<ushort> m_Enabled = new System.Collections.Generic.HashSet<ushort>();

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        // Instantiate copies a built-in component's fields one to one; this gives the copy its own state instead of the original's.
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            m_Targets = new System.Collections.Generic.Dictionary<ushort, AudioSource>(m_Targets);
            m_Enabled = new System.Collections.Generic.HashSet<ushort>(m_Enabled);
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

        public double time
        {
            get
            {
                if (!m_Playing) return 0.0;
                double t = Elapsed * playbackSpeed;
                return isLooping && length > 0 ? t % length : Math.Min(t, length);
            }
            set => m_StartTime = (m_Paused ? m_PausedAt : Time.time) - (float)(value / (playbackSpeed != 0f ? playbackSpeed : 1f));
        }

        public long frame
        {
            get => (long)(time * frameRate);
            set => time = frameRate > 0f ? value / frameRate : 0.0;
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

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_Paused = true;
            m_PausedAt = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Prepared = false;
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
            if (enabled) m_Enabled.Add(trackIndex); else m_Enabled.Remove(trackIndex);
        }

        public bool IsAudioTrackEnabled(ushort trackIndex) => m_Enabled.Contains(trackIndex);

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { m_Targets[trackIndex] = source; }

        public AudioSource GetTargetAudioSource(ushort trackIndex)
        {
            AudioSource s;
            return m_Targets.TryGetValue(trackIndex, out s) ? s : null;
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume) { }
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { }
    }
}
